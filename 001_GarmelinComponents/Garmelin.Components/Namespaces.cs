// MemberComboBox imports these namespaces; nothing it uses lives in them.
namespace Garmelin.Models.Account { }
namespace Garmelin.Models.Config { }

// Namespaces some components import and use nothing from (MemberComboBox: Account, Config; PaymentBatchComboBox: Helpers).
namespace Garmelin.Models.Account { }
namespace Garmelin.Models.Config { }
namespace Garmelin.Common.Helpers { }

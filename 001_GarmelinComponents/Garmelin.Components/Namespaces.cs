// Namespaces some components import and use nothing from (MemberComboBox: Account, Config; PaymentBatchComboBox: Helpers;
// MemberMonthlyBalanceDialog: MonthlyBalanceDialogs).
namespace Garmelin.Models.Account { }
namespace Garmelin.Models.Config { }
namespace Garmelin.Common.Helpers { }
namespace Garmelin.Components.MonthlyBalanceDialogs { }

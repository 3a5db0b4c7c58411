// Namespaces some components import and use nothing from (MemberComboBox: Account, Config; PaymentBatchComboBox: Helpers;
// MemberMonthlyBalanceDialog: MonthlyBalanceDialogs; EncounterSubmissionDialog: Components.Common).
namespace Garmelin.Models.Account { }
namespace Garmelin.Models.Config { }
namespace Garmelin.Common.Helpers { }
namespace Garmelin.Components.MonthlyBalanceDialogs { }
namespace Garmelin.Components.Common { }

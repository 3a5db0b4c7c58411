/*
 * Flat record describing one authorization for export, with member, provider, dates, status,
 * categories, average cost, staff and update details. Benefit categories are held as one string,
 * and Notes is typed as object, so it can hold any value.
 */
namespace Garmelin.Models.ViewModels;

public class AuthorizationExportModel
{
    public string AuthNumber { get; set; }
    public string ExternalMemberId { get; set; }
    public string MemberFullName { get; set; }
    public string BillingProviderName { get; set; }
    public DateTime FromDate { get; set; }
    public DateTime ToDate { get; set; }
    public string Status { get; set; }
    public string BenefitCategoryNames { get; set; }
    public decimal AverageCostPerClaim { get; set; }
    public string PaymentGroup { get; set; }
    public string CaseManager { get; set; }
    public string Provider { get; set; }
    public string ProviderId { get; set; }
    public string BenefitPlanName { get; set; }
    public DateTime? UpdatedDate { get; set; }
    public string UpdateBy { get; set; }
    public object Notes { get; set; }
}

using System.Threading.Tasks;

namespace Garmelin.Models;

public enum SecureArea
{
    Member,
    Enrollment,
    Claim,
    Assessment,
    Submission,
    CareStatus,
    Contact,
    Note,
    Authorization,
    AuthorizationHistory,
    CarePlan,
    Administration,
    FileImport,
    MedicationList,
    CapitatedPayment,
    Task,
    Document,
    Provider,
    CareTeam,
    CareSetting,
    Reporting,
    Diagnosis,
    PaymentGroup,
    ProviderMenu,
    Message,
    ProviderInvoice,
    Facility,
    ProviderUser,
    Encounter,
    Raps,
    Medicare,
    FeeSchedule,
    BenefitPlan,
    Medical,
    ClaimReview
}

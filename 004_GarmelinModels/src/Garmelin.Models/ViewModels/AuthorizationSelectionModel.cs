/*
 * Turns four sources into one selectable row with a shared shape: authorization and service
 * authorization entities, and their search models. Each constructor sets AuthorizationType to mark
 * the kind, fills AuthorizedServices from the benefit category names or the code range display,
 * and copies the ids, provider name, dates and authorization number. The constructor for
 * AuthorizationSearchModel has no benefit plan to copy, so BenefitPlan stays null there. There is
 * no parameterless constructor, so every instance comes from one of these sources.
 */
using System.Linq;

namespace Garmelin.Models.ViewModels
{
    public class AuthorizationSelectionModel
    {

        public AuthorizationSelectionModel(AuthorizationSearchModel authorization)
        {
            AuthorizationType = AuthorizationType.Authorization;
            // Null category names give an empty string. Otherwise, for example, ["A", "B"] gives
            // "A, B".
            AuthorizedServices = string.Join(", ", authorization.BenefitCategoryNames ?? new string[] { });
            StopDate = authorization.ToDate;
            Id = authorization.Id;
            ShortId = authorization.IdShort;
            ProviderName = authorization.BillingProviderName;
            StartDate = authorization.FromDate;
            AuthorizationNumber = authorization.AuthorizationNumber;
        }

        public AuthorizationSelectionModel(ServiceAuthorizationSearchModel serviceAuthorization)
        {
            AuthorizationType = AuthorizationType.ServiceAuthorization;
            // CodeRange must be non-null, because it is read without a null check.
            AuthorizedServices = serviceAuthorization.CodeRange.Display;
            StopDate = serviceAuthorization.StopDate;
            Id = serviceAuthorization.Id;
            ShortId = serviceAuthorization.IdShort;
            ProviderName = serviceAuthorization.ProviderName;
            StartDate = serviceAuthorization.StartDate;
            BenefitPlan = serviceAuthorization.BenefitPlan;
            AuthorizationNumber = serviceAuthorization.AuthorizationNumber;
        }
        public AuthorizationSelectionModel(Authorization authorization)
        {
            AuthorizationType = AuthorizationType.Authorization;
            AuthorizedServices = string.Join(", ", authorization.BenefitCategoryNames ?? new System.Collections.Generic.List<string>());
            StopDate = authorization.ToDate;
            Id = authorization.Id;
            ShortId = authorization.IdShort;
            // BillingProvider must be non-null here.
            ProviderName = authorization.BillingProvider.Name;
            StartDate = authorization.FromDate;
            BenefitPlan = authorization.BenefitPlan;
            AuthorizationNumber = authorization.AuthorizationNumber;
        }

        public AuthorizationSelectionModel(ServiceAuthorization serviceAuthorization)
        {
            AuthorizationType = AuthorizationType.ServiceAuthorization;
            AuthorizedServices = serviceAuthorization.CodeRange.Display;
            StopDate = serviceAuthorization.StopDate;
            Id = serviceAuthorization.Id;
            ShortId = serviceAuthorization.IdShort;
            // Provider must be non-null here, unlike in AuthorizationProviderModel, which
            // tolerates a missing provider.
            ProviderName = serviceAuthorization.Provider.Name;
            StartDate = serviceAuthorization.StartDate;
            BenefitPlan = serviceAuthorization.BenefitPlan;
            AuthorizationNumber = serviceAuthorization.AuthorizationNumber;
        }
        public string Id { get; set; }
        public string ShortId { get; set; }
        public AuthorizationType AuthorizationType { get; set; }
        public string ProviderName { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? StopDate { get; set; }
        public string AuthorizedServices { get; set; }
        public BenefitPlanInfo BenefitPlan { get; set; }
        public string AuthorizationNumber { get; set; }
    }
}

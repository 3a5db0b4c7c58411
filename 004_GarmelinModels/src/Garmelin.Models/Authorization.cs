/*
 * Defines a category-level authorization for a member, billing provider and benefit plan, along
 * with AuthorizationInfo, a short reference to any authorization. An AuthorizationInfo can be
 * built from an Authorization, a ServiceAuthorization, any IAuthorization or a bare id. It infers
 * which kind of authorization it points to from the id prefix.
 */
using Garmelin.Common.Extensions;
using Garmelin.Models.DataAnnotations;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models
{
    public class Authorization : BaseEntity, IAuthorization
    {
        [Required(ErrorMessage = "Member is required.")]
        public MemberInfo Member { get; set; }
        [Required(ErrorMessage = "Billing Provider is required.")]
        public BillingProviderInfo BillingProvider { get; set; }
        public ProviderInfo Provider { get; set; }
        public AuthorizationStatus Status { get; set; }
        [Required(ErrorMessage = "Benefit Plan is required.")]
        public BenefitPlanInfo BenefitPlan { get; set; }
        [CannotBeEmpty(ErrorMessage = "Benefit Categories are required.")]
        public List<string> BenefitCategoryNames { get; set; }

        public string AuthorizationNumber { get; set; }
        
        public bool AllowMutlipleClaims { get; set; }
        
        public DateTime FromDate { get; set; }
        
        public DateTime ToDate { get; set; }
        
        public DateTime? ExpectedServiceDate { get; set; }
        
        public string Notes { get; set; }

        /// <summary>
        /// Fixed values: this type always reports itself as a category authorization, never a
        /// service one.
        /// </summary>
        public AuthorizationType AuthorizationType => AuthorizationType.Authorization;
        
        public bool IsCategoryAuthorization() => true;
        public bool IsServiceAuthorization() => false;

        public Authorization()
        {
            BenefitCategoryNames = new List<string>();
        }
    }

    public class AuthorizationInfo
    {
        public string Id { get; set; }
        public string IdShort { get; set; }
        public string AuthorizationNumber { get; set; }

        /// <summary>
        /// Id must be non-null. Prefixes are matched without regard to case: an id starting
        /// "Authorization" maps to Authorization, one starting "ServiceAuthorization" maps to
        /// ServiceAuthorization, and any other id throws.
        /// </summary>
        public AuthorizationType Type
        {
            get
            {
                if (Id.ToLower().StartsWith("authorization")) return AuthorizationType.Authorization;
                if (Id.ToLower().StartsWith("serviceauthorization")) return AuthorizationType.ServiceAuthorization;
                throw new Exception("Unknown authorization type");
            }
        }

        public BenefitPlanInfo BenefitPlan { get; set; }

        public AuthorizationInfo()
        {
        }

        /// <summary>
        /// A null authorization leaves every field null. When the argument is typed as
        /// Authorization or ServiceAuthorization, these exact-type overloads are chosen over the
        /// IAuthorization one.
        /// </summary>
        public AuthorizationInfo(Authorization authorization)
        {
            this.Id = authorization?.Id;
            this.IdShort = authorization?.IdShort;
            this.BenefitPlan = authorization?.BenefitPlan;
            this.AuthorizationNumber = authorization?.AuthorizationNumber;
        }

        public AuthorizationInfo(ServiceAuthorization authorization)
        {
            this.Id = authorization?.Id;
            this.IdShort = authorization?.IdShort;
            this.BenefitPlan = authorization?.BenefitPlan;
            this.AuthorizationNumber = authorization?.AuthorizationNumber;
        }

        /// <summary>
        /// IdShort is derived from Id here rather than copied, unlike in the constructors above.
        /// </summary>
        public AuthorizationInfo(IAuthorization authorization)
        {
            this.Id = authorization?.Id;
            this.IdShort = authorization?.Id.ToShortId();
            this.BenefitPlan = authorization?.BenefitPlan;
            this.AuthorizationNumber = authorization?.AuthorizationNumber;
        }

        public AuthorizationInfo(string Id)
        {
            this.Id = Id;
            this.IdShort = Id?.ToShortId();
        }

        /// <summary>
        /// Always returns a new object, even for a null authorization, in which case all of its
        /// fields are null.
        /// </summary>
        public static explicit operator AuthorizationInfo(Authorization authorization)
        {
            return new AuthorizationInfo(authorization);
        }
    }
}

/*
 * Builds one display row from either an Authorization or a ServiceAuthorization, so both kinds can
 * appear in one list. AuthorizationType records which constructor ran. A plain authorization fills
 * Type from its benefit category names and keeps its notes. A service authorization fills Type,
 * the code details and the frequencies from its code range and latest approved frequency. Neither
 * constructor sets FrequencyList.
 */
using System.Collections.Generic;
using Garmelin.Common.Extensions;

namespace Garmelin.Models.ViewModels;

public class AuthorizationProviderModel
{

    public AuthorizationProviderModel()
    {
    }
    public AuthorizationProviderModel(Authorization auth)
    {
        AuthorizationType = AuthorizationType.Authorization;
        AuthorizationId = auth.Id;
        AuthorizationShortId = auth.Id.ToShortId();
        // Requires Member to be non-null, whereas a missing Provider just leaves ProviderName
        // null.
        MemberNameId = auth.Member.FormatFullNameLastFirstId();
        ProviderName = auth.Provider?.Name;
        Type = (auth.BenefitCategoryNames).ToCommaSeparatedString();
        FromDate = auth.FromDate;
        ToDate = auth.ToDate;
        AuthorizationNumber = auth.AuthorizationNumber;
        Notes = auth.Notes;
    }

    public AuthorizationProviderModel(ServiceAuthorization serviceAuth)
    {
        AuthorizationType = AuthorizationType.ServiceAuthorization;
        AuthorizationId = serviceAuth.Id;
        AuthorizationShortId = serviceAuth.Id.ToShortId();
        MemberNameId = serviceAuth.Member.FormatFullNameLastFirstId();
        ProviderName = serviceAuth.Provider?.Name;
        // Holds HTML: the code range display, a line break tag, then the frequency display. A null
        // code range leaves the first part empty.
        Type = $"{serviceAuth.CodeRange?.Display} <br /> {serviceAuth.LatestApprovedFrequency().GetFrequencyDisplay()}";
        FromDate = serviceAuth.StartDate;
        ToDate = serviceAuth.StopDate;
        AuthorizationNumber = serviceAuth.AuthorizationNumber;
        // Joins three values with pipes, for example "A123 | U1 | R5". Any missing piece leaves an
        // empty slot between its pipes.
        CodeModifierStandardRemark = $"{serviceAuth.CodeRange?.ProcedureCodeStart} | {serviceAuth.CodeRange?.Modifier} | {serviceAuth.LatestApprovedFrequency()?.StandardizedRemark?.Code}";
        // Frequency takes the latest frequency. LatestApprovedFrequency repeats the
        // approved-frequency lookup used in the two lines above.
        Frequency = serviceAuth.LatestFrequency;
        LatestApprovedFrequency = serviceAuth.LatestApprovedFrequency();
	    CodeRange = serviceAuth.CodeRange;
    }

    public string AuthorizationShortId { get; set; }
    public string AuthorizationId { get; set; }
    public AuthorizationType AuthorizationType { get; set; }
    public string MemberNameId { get; set; }
    public string Type { get; set; }
    public string ProviderName { get; set; }
    public DateTime? FromDate { get; set; }
    public DateTime? ToDate { get; set; }
    public string AuthorizationNumber { get; set; }

    public string CodeModifierStandardRemark { get; set; }

    public AuthorizationFrequency Frequency { get; set; }
    public AuthorizationFrequency LatestApprovedFrequency { get; set; }
    public List<AuthorizationFrequency> FrequencyList { get; set; }

    public CodeRange CodeRange { get; set; }
	
    public string Notes { get; set; }
}

/*
 * Extension methods over members, enrollments and care statuses that pick the record in effect on
 * a date and turn it into display text. Most date rules share one pattern: a record counts on a
 * date when its start is on or before that date and its end is either null or on or after it, with
 * both ends inclusive. Enrollment filters such as Active and NotClosed are iterators, so their
 * default of DateTime.Today and their null handling run only when the result is enumerated.
 * Higher-level helpers like ActivePlanWithStatus, CurrentCenterName and
 * GetCurrentCareStatusDisplay chain these filters with ordering by effective date. Guards differ
 * from method to method: some tolerate a null member or null collections and others expect them to
 * be present.
 */
using System.Collections.ObjectModel;
using Garmelin.Common.Extensions;
using Garmelin.Master.Models;

namespace Garmelin.Models;

public static class MemberExtensions
{
    /// <summary>
    /// Finds the member's enrollment in the named plan whose intake date is the latest one on or
    /// before asOf. Plan names are compared exactly, and each enrollment's BenefitPlan must be
    /// non-null. Example: intake dates in February and August, with asOf in May, select the
    /// February enrollment.
    /// </summary>
    public static Enrollment GetEnrollmentByIntakeDateAsOf(this Member member, string benefitPlanName, DateTime asOf)
    {
        // The null-conditional makes intakeDates null only when Enrollments itself is null; an
        // enrollment list with no matches gives an empty sequence instead.
        var intakeDates = member.Enrollments
        ?.Where(e => e.BenefitPlan.Name == benefitPlanName)
        .Where(e => e.IntakeDate != null)
        .Select(e => e.IntakeDate.Value);

        if (intakeDates == null) return null;

        // asOf is cut to its date part before comparing, so an intake on the asOf day counts
        // whatever the time of asOf. If no date qualifies, FirstOrDefault yields
        // default(DateOnly).
        var intakeDate = intakeDates
        .Where(d => d <= DateOnly.FromDateTime(asOf))
        .OrderByDescending(d => d)
        .FirstOrDefault();

        // The chosen date is matched again against the full list, so when two enrollments in the
        // plan share that intake date the first one in list order is returned. When intakeDate is
        // default(DateOnly), only an enrollment whose intake date equals that value can match.
        return member.Enrollments.FirstOrDefault(e => e.BenefitPlan.Name == benefitPlanName && e.IntakeDate == intakeDate);
    }

    /// <summary>
    /// Builds "First "Preferred" Middle Last", with the preferred name in double quotes and the
    /// middle name left out when empty. Example: First Ann, Preferred Annie, Middle Lee, Last Ray
    /// gives Ann "Annie" Lee Ray. The MemberInfo overload below builds the same string, so a format
    /// change needs to be made in both.
    /// </summary>
    public static string FormatFullName(this Member member)
    {
        if (member == null) return null;

        // An empty or null preferred name leaves just the first name. Null first or last names
        // become empty text in the interpolation.
        var result = member.PreferredName.IsNullOrEmpty() ? member.FirstName : $"{member.FirstName} \"{member.PreferredName}\"";

        if (!string.IsNullOrEmpty(member.MiddleName))
        {
            result = $"{result} {member.MiddleName} {member.LastName}";
        }
        else result = $"{result} {member.LastName}";

        return result;
    }

    public static string FormatFullName(this MemberInfo member)
    {
        if (member == null) return null;

        var result = member.PreferredName.IsNullOrEmpty() ? member.FirstName : $"{member.FirstName} \"{member.PreferredName}\"";

        if (!string.IsNullOrEmpty(member.MiddleName))
        {
            result = $"{result} {member.MiddleName} {member.LastName}";
        }
        else result = $"{result} {member.LastName}";

        return result;
    }

    /// <summary>
    /// Last-name-first variant. The same example gives Ray, Ann "Annie" Lee. The MemberInfo
    /// overload below matches it.
    /// </summary>
    public static string FormatFullNameLastFirst(this Member member)
    {
        if (member == null) return null;

        var result = member.PreferredName.IsNullOrEmpty() ? member.FirstName : $"{member.FirstName} \"{member.PreferredName}\"";

        if (!member.MiddleName.IsNullOrEmpty())
        {
            result = $"{member.LastName}, {result} {member.MiddleName}";
        }
        else result = $"{member.LastName}, {result}";

        return result;
    }

    public static string FormatFullNameLastFirst(this MemberInfo member)
    {
        if (member == null) return null;

        var result = member.PreferredName.IsNullOrEmpty() ? member.FirstName : $"{member.FirstName} \"{member.PreferredName}\"";

        if (!member.MiddleName.IsNullOrEmpty())
        {
            result = $"{member.LastName}, {result} {member.MiddleName}";
        }
        else
            result = $"{member.LastName}, {result}";

        return result;
    }

    /// <summary>
    /// Same as the last-first format with the external member id appended in parentheses, e.g. Ray,
    /// Ann "Annie" Lee (ID). The id is written as-is, so a null id leaves empty parentheses.
    /// </summary>
    public static string FormatFullNameLastFirstId(this Member member)
    {
        if (member == null) return null;

        var result = member.PreferredName.IsNullOrEmpty() ? member.FirstName : $"{member.FirstName} \"{member.PreferredName}\"";

        if (!member.MiddleName.IsNullOrEmpty())
        {
            result = $"{member.LastName}, {result} {member.MiddleName} ({member.ExternalMemberId})";
        }
        else
            result = $"{member.LastName}, {result} ({member.ExternalMemberId})";

        return result;
    }

    public static string FormatFullNameLastFirstId(this MemberInfo member)
    {
        if (member == null) return null;

        var result = member.PreferredName.IsNullOrEmpty() ? member.FirstName : $"{member.FirstName} \"{member.PreferredName}\"";

        if (!member.MiddleName.IsNullOrEmpty())
        {
            result = $"{member.LastName}, {result} {member.MiddleName} ({member.ExternalMemberId})";
        }
        else
            result = $"{member.LastName}, {result} ({member.ExternalMemberId})";

        return result;
    }

    /// <summary>
    /// Without masking, the SSN is passed to FormatAsSsn. With masking, only a value of exactly
    /// nine characters is masked; anything else, including null or empty, is returned unchanged.
    /// </summary>
    public static string FormatSsn(this Member member, bool lastFourOnly = false)
    {
        if (member == null) return null;
        if (!lastFourOnly) return member.Ssn.FormatAsSsn();
        if (string.IsNullOrEmpty(member.Ssn) || member.Ssn.Length != 9) return member.Ssn;

        // Ssn[5..] is the last four characters of the nine, so 123456789 becomes ***-**-6789.
        return $"***-**-{member.Ssn[5..]}";
    }

    /// <summary>
    /// Applies the same masking scheme to the Medicare id. Masking needs exactly eleven characters,
    /// and a null Medicare record yields null.
    /// </summary>
    public static string FormatMbi(this Member member, bool lastFourOnly = false)
    {
        if (member == null) return null;
        if (!lastFourOnly) return member.Medicare?.MedicareId.FormatAsMbi();
        if (string.IsNullOrEmpty(member.Medicare?.MedicareId) || member.Medicare.MedicareId.Length != 11) return member.Medicare?.MedicareId;

        // MedicareId[7..] is the last four of the eleven characters, placed after the fixed mask.
        return $"****-***-{member.Medicare.MedicareId[7..]}";
    }

    /// <summary>
    /// Lazily yields up to three phones, in slot order 1, 2, 3, skipping slots whose number is null
    /// or empty. The type is copied along even when it is empty.
    /// </summary>
    public static IEnumerable<Phone> Phones(this Member member)
    {
        if (member == null) yield break;

        if (!string.IsNullOrEmpty(member.Phone1))
            yield return new Phone { Type = member.Phone1Type, Number = member.Phone1 };

        if (!string.IsNullOrEmpty(member.Phone2))
            yield return new Phone { Type = member.Phone2Type, Number = member.Phone2 };

        if (!string.IsNullOrEmpty(member.Phone3))
            yield return new Phone { Type = member.Phone3Type, Number = member.Phone3 };
    }

    /// <summary>
    /// Age in whole years on asOf, or null when the member or the birth date is missing.
    /// </summary>
    public static int? CalculateAge(this Member member, DateTime asOf)
    {
        if (member == null) return null;
        if (member.BirthDate == null) return null;

        // The year difference overcounts by one until the birthday is reached in the asOf year.
        // Example: born 15 June, with asOf on 14 June 24 years later, gives 24, then 23 after the
        // check below.
        var age = asOf.Year - member.BirthDate.Value.Year;
        // Moving the birth date forward by age years and comparing with asOf is that birthday
        // test. Because AddYears maps 29 February to 28 February in non-leap years, a leap-day
        // birthday counts on 28 February. The time part of asOf takes part in the comparison.
        if (asOf < member.BirthDate.Value.AddYears(age)) age--;
        return age;
    }

    public static string ActivePlanWithStatus(this Member member)
    {
        if (member == null) return null;

        // Lists plans active today as "Plan  (Status)" joined by ", ", with two spaces before the
        // parenthesis. Active handles a null enrollment list by yielding nothing, which gives an
        // empty string.
        return string.Join(", ", member.Enrollments.Active().Select(e => e.BenefitPlan.Name + "  (" + e.CurrentStatus + ")"));
    }
    /// <summary>
    /// Same text as ActivePlanWithStatus, but covers enrollments not yet closed today, including
    /// ones whose active date is still ahead. NotClosed has no null guard, so Enrollments must be
    /// non-null here.
    /// </summary>
    public static string NotClosedPlansWithStatus(this Member member)
    {
        if (member == null) return null;

        return string.Join(", ", member.Enrollments.NotClosed().Select(e => e.BenefitPlan.Name + "  (" + e.CurrentStatus + ")"));
    }

    public static string CurrentCareTeamDisplay(this Member member)
    {
        if (member == null) return null;

        var active = member?.Enrollments?.NotClosed();
        // Flattens the care teams of all not-closed enrollments, drops repeats with Distinct using
        // the element type's equality, and writes each as "LastName (Role)". The null-conditionals
        // make a null enrollment list produce an empty string rather than an exception.
        string result = string.Join(", ", active?.Where(e => e.CurrentCareTeam != null).SelectMany(e => e.CurrentCareTeam).Distinct().Select(au => au?.User?.LastName + " (" + au?.Role + ")"));

        return result;
    }

    public static string CurrentCareStatusSubmissionDisplay(this Member member)
    {
        if (member == null) return null;

        // Uses the first active enrollment, in list order, that has a care-status collection, even
        // if that collection is empty. With none, the result is an empty string rather than null.
        var current = member.Enrollments?.Active().FirstOrDefault(e => e.CareStatuses != null);

        if (current == null) return "";

        var status = current.CurrentCareStatusDisplay;

        // Any errored status in that enrollment, current or not, adds the " (Errored)" suffix.
        if (current.CareStatuses.Any(c => c.SubmissionStatus == SubmissionStatus.Error))
        {
            status += " (Errored)";
        }

        return status;
    }

    /// <summary>
    /// Name of the member's center as of a date. Closed enrollments are left out unless
    /// useClosedEnrollments is set, in which case every enrollment is considered. With no asOf,
    /// NotClosed judges closure against today.
    /// </summary>
    public static string CurrentCenterName(this Member member, DateTime? asOf = null, bool useClosedEnrollments = false)
    {
        var enrollments = useClosedEnrollments ? member?.Enrollments : member?.Enrollments?.NotClosed(asOf);

        // Keeps enrollments that have at least one center assignment, passes WhereIf the
        // active-date filter together with whether asOf was given, then takes the enrollment with
        // the latest active date.
        var current = enrollments
            ?.Where(e => e.CenterAssignments != null)
            .Where(e => e.CenterAssignments.Count != 0)
            .WhereIf(asOf != null, e => e.ActiveDate <= asOf)
            .OrderByDescending(e => e.ActiveDate)
            .FirstOrDefault();

        // Within that enrollment, the assignment with the latest effective date is chosen, with
        // the same asOf filter handed to WhereIf. A null result at any step makes the method
        // return null.
        var centerName = current
            ?.CenterAssignments?.WhereIf(asOf != null, ca => ca.EffectiveDate <= asOf).OrderByDescending(ca => ca.EffectiveDate)
            .FirstOrDefault();

        return centerName?.CenterName;
    }

    /// <summary>
    /// Display text for one care status, chosen by its Type; any type not listed gives null. Only
    /// Program statuses carry the extra flags from AdditionalInfo.
    /// </summary>
    public static string GetStatus(this CareStatus careStatus)
    {
        var additionalInfo = string.Join(", ", careStatus.AdditionalInfo());

        return careStatus.Type switch
        {
            CareStatusType.Program => careStatus.ProgramStatus.GetDisplayName() + " " + (additionalInfo != string.Empty ? "- " + additionalInfo : string.Empty),
            CareStatusType.Open => careStatus.OpenStatus.GetDisplayName(),
            CareStatusType.Close => careStatus.CloseStatus.GetDisplayName(),
            CareStatusType.CareSetting => careStatus.CareSettingStatus.GetDisplayName(),
            _ => null
        };
    }

    /// <summary>
    /// Yields the short flag labels in a fixed order: Transition, SD, SMOU, then the MFP display
    /// name whenever an MFP status is set.
    /// </summary>
    private static IEnumerable<string> AdditionalInfo(this CareStatus careStatus)
    {
        if (careStatus.TransitionDiversionStatus == TransitionDiversionStatus.Transition)
            yield return "Transition";
        if (careStatus.SelfDetermination)
            yield return "SD";
        if (careStatus.MouStatus == MouStatus.SMOU)
            yield return "SMOU";
        if (careStatus.MfpStatus != null)
            yield return careStatus.MfpStatus.GetDisplayName();
    }

    /// <summary>
    /// True only for the two submission states that still await sending: waiting and resubmit.
    /// </summary>
    public static bool IsReadyToSubmit(this CareStatus careStatus)
    {
        return careStatus.SubmissionStatus == SubmissionStatus.WaitingToBeSubmitted ||
                careStatus.SubmissionStatus == SubmissionStatus.Resubmit;
    }

    /// <summary>
    /// Lazily yields enrollments that are active on asOf, meaning active on or before it and not
    /// closed before it; a close on asOf itself still counts. An enrollment with no active date
    /// never passes, because the lifted comparison with null is false.
    /// </summary>
    public static IEnumerable<Enrollment> Active(this IEnumerable<Enrollment> enrollments, DateTime? asOf = null)
    {
        if (enrollments == null) yield break;
        // The default is applied at enumeration time, so a query built before midnight and
        // enumerated after it uses the later date.
        asOf ??= DateTime.Today;
        foreach (var e in enrollments)
        {
            DateTime? activeDate = e.ActiveDate;
            DateTime? closedDate = e.ClosedDate;

            if (activeDate <= asOf && (closedDate == null || closedDate >= asOf))
                yield return e;
        }
    }

    /// <summary>
    /// Yields enrollments whose close date is null or on or after asOf, whatever their active date.
    /// Unlike Active it has no null guard, so enumerating a null sequence throws.
    /// </summary>
    public static IEnumerable<Enrollment> NotClosed(this IEnumerable<Enrollment> enrollments, DateTime? asOf = null)
    {
        asOf ??= DateTime.Today;
        foreach (var e in enrollments)
        {
            DateTime? closedDate = e.ClosedDate;

            if (closedDate == null || closedDate >= asOf)
                yield return e;
        }
    }

    /// <summary>
    /// Overlap test against a period. An enrollment passes when it starts on or before endDate (any
    /// start when endDate is null) and does not close before startDate. A null active date fails
    /// once endDate is given.
    /// </summary>
    public static IEnumerable<Enrollment> Active(this IEnumerable<Enrollment> enrollments, DateTime startDate, DateTime? endDate)
    {
        foreach (var e in enrollments)
        {
            DateTime? activeDate = e.ActiveDate;
            DateTime? closedDate = e.ClosedDate;

            if ((endDate == null || activeDate <= endDate) && (closedDate == null || closedDate >= startDate))
                yield return e;
        }
    }

    /// <summary>
    /// Containment test: the enrollment must start on or before startDate and stay open through
    /// endDate. Partial overlaps are excluded.
    /// </summary>
    public static IEnumerable<Enrollment> Contain(this IEnumerable<Enrollment> enrollments, DateTime startDate, DateTime endDate)
    {
        foreach (var e in enrollments)
        {
            DateTime? activeDate = e.ActiveDate;
            DateTime? closedDate = e.ClosedDate;

            if (activeDate <= startDate && (closedDate == null || closedDate >= endDate))
                yield return e;
        }
    }

    #region Acuity

    /// <summary>
    /// Maps an acuity code to its description. Matching ignores case through ToUpper, so "2b" finds
    /// "2B"; a null or unknown code falls to the default arm and gives an empty string.
    /// </summary>
    public static string GetAcuityLevelDescription(this string acuityLevel)
    {
        return acuityLevel?.ToUpper() switch
        {
            "1A" => "This means you cannot be left alone. If your services are not delivered as planned, your backup plan needs to start immediately.",
            "1B" => "This means you cannot be left alone. If your services are not delivered as planned, your family/friends need to be contacted immediately.",
            "1C" => "This means you cannot be left alone. Staff at your place of residence must be available to you as planned or follow established emergency procedures.",
            "2A" => "This means you can be left alone for a short time. If your services are not delivered as planned, your backup plan needs to start within 12 hours.",
            "2B" => "This means you can be left alone for a short time. If your services are not delivered as planned, your family/friends need to be contacted within 12 hours.",
            "2C" => "This means you can be left alone for a short time.  Staff at your place of residence must be available to you periodically each day.  Follow established emergency procedures if no staff are available.",
            "3A" => "This means you can be left alone for a day or two. If your services are not delivered as planned, your backup plan needs to start within a couple days.",
            "3B" => "This means you can be left alone for a day or two. If your services are not delivered as planned, your family/friends need to be contacted within a couple days.",
            _ => "",
        };
    }

    /// <summary>
    /// Maps a submission error code to its text by exact string match, with no trimming or case
    /// folding. An unknown or null code gives an empty string.
    /// </summary>
    public static string GetSubmissionErrorDescription(this string errorCode)
    {
        return errorCode switch
        {
            "1000" => "No Header Record",
            "1001" => "No Trailer Record",
            "1002" => "The number of records does not match the record count specified in the Trailer Record EDI Record Count Field (Index 7)",
            "1003" => "Header or Trailer record fields are missing or contain invalid values",
            "1004" => "Header, Data, or Trailer record is of variable length",
            "1005" => "The data records are out of order. (Example: The Header must be the first record, etc.)",
            "1006" => "Records not separated by carriage return and Line Feed or do not end in %",
            "1007" => "The Header data does not match with the Trailer data. I.e.Items from index 2 - 6 in Header must match with items from index 2 - 6 in the Trailer record.",
            "1008" => "No Data Records found",
            "1009" => "Format Version Code incorrect.",
            "2000" => "Invalid or Missing Record Type (Index 2) This field is required and cannot be blank.  Valid values are: I = Intake S = Screen A = SW Assessment R = RN Assessment M = Medication O = Open Status P = Program Status C = Care Setting Status Z = Close Status",
            "2001" => "Invalid or Missing Record ID (Index 1) This field is required and cannot be blank.  Valid Values are: A = Add new record M = Modify record D = Delete record Intake records cannot be added, Status records cannot be modified.",
            "2004" => "Invalid or Missing Agent Code. For valid values for the Agents refer document Code Tables",
            "2005" => "Invalid or Missing Participant Identifier.  ",
            "2006" => "This field is required and cannot be blank.",
            "2007" => "Invalid Diagnosis Code: RN Assessment ICD – 9 Code (Index 44-49)",
            "2008" => "Record Already Exists – This error will occur when trying to add a new record that is already established. Program Status cannot overlap another Agency For modification of the existing record, that updated record should be submitted with RECORD_ID M (Modification)with the corresponding record types.Note that Status records cannot be modified, but deleted and added.",
            "2009" => "Record Does not Exist – This error will occur when trying to modify or delete a record that is not on file.",
            "2010" => "No corresponding Intake Record – The intake record must be established first.  Participant Identifier must be entered into the COMPASS Intake record.",
            "2011" => "No corresponding RN Assessment Record – The RN assessment record must be established before adding the related Medication Record.",
            "2012" => "No corresponding SW or RN Assessment Record – The assessment requires both SW and RN assessment records in the same file that match based on agent, participant identifier, intake date, and assessment date.   ",
            "2013" => "Record cannot be Deleted because other records exist that are linked to it. This error applies when Deleting an Intake Record (REC_TYPE I, RECORD_ID D). When any record with the same agent code, participant identifier, and intake date exists. Deleting a RN Assessment Record(REC_TYPE R, RECORD_ID D).When Medication records exist that are linked to the RN Assessment Record by having the same Agent Code, Participant Identifier, and RN Assessment Date. The Record ID of the existing record is included in FIELD INDEX 7.Note that a special code E indicates there’s an error due to existing care plan records found.Contact CIM to delete these old records.A special code T indicates there’s an error due to existing NF Transition record.",
            "2014" => "Record was rejected because another record was rejected for the same episode. This applies only to Status records where the dates must be consecutive and have complex interacting rules.",
            "2015" => "Record was rejected because a consecutive record exists with the same status information for the same episode. Duplicate consecutive statuses are not allowed.",
            "2016" => "Record was rejected because the status record dates are not sequential. Start/Stop Dates cannot overlap nor have a gap with another status record. ",
            "3000" => "Invalid or Missing Date. – For any dates fields, the format is MMDDYYYY. For Month, valid values are 1-12. Cannot be a future date.",
            "3001" => "Invalid Code Range – Use Participant Data File Layout for a list of acceptable values.",
            "3002" => "Invalid Phone number – Any phone number fields if the value is present the format is 999-9999. Also, area code and phone number must both be present or both blank.",
            "3003" => "Invalid Value For list of valid range of values Refer the document Code Tables or for Zip Codes refer to USPS. Applies to AGENT CODE, CITY, STATE, ZIP, ZIP + 4, COUNTIES, and TOWNSHIP fields.",
            "3004" => "Invalid Code For a list of valid status codes Refer to the document Code Tables Applies to Open Status, Program Status, Transition/ Diversion Status, Self Determination Status, MFP Status, { S} MOU Status, Care Setting Status, Close Status, Close Reason, Secondary Close Reason fields.",
            "4003" => "This date must be PRIOR to the INTAKE DATE and GREATER than or equal to 01 / 01 / 1880. The Intake Date is Index 6 This Error applies to RECTYPE I – Date of Birth(Index 10) RECTYPE A – Date of Birth(Index 11)",
            "4006" => "This date must be PRIOR TO OR SAME AS INTAKE DATE (Index 6, RECTYPE I). This Error applies to RECTYPE I – Referral Date (Index 23)",
            "4007" => "This date must be PRIOR TO OR SAME AS Date of SW and RN Assessment (Index 7, RECTYPE A, R). This Error applies to RECTYPE A, R – Intake Date (Index 6)",
            "4008" => "Program Status (Index 9) is not WA-Y (value 1) or WA-P (value 2) and MFP (Index 11) is Yes (value 1).",
            "4009" => "Program Status (Index 9) is not WA-Y (value 1) or WA-P (value 2) and MOU/SMOU (Index 13) is MOU (value 1) or SMOU (value 2).",
            "4010" => "MFP(Index 11) is Yes (value 1) and Transition/ Diversion(Index 10) is not Transition(value 1).",
            "4011" => "Program Status (Index 9) is WA-Fin I (value 14) or PACE (value 18) and Transition/Diversion (Index 10) is not No (value 0).",
            "4012" => "Program Status (Index 9) is WA-Y or WA-P (values 1 or 2) and Care Setting Status is Nursing Home (value 3).",
            "4013" => "Care Setting Status (index 9) is Nursing Home (value 3) and Program Status during period is WA-Y or WA-P (values 1 or 2).",
            "4014" => "This date must be PRIOR TO OR SAME AS STATUS START DATE and CLOSED DATE (Index 7, RECTYPE O, P, C AND Index 7, RECTYPE Z). This Error applies to RECTYPE O, P, C, Z – Intake Date (Index 6) RECTYPE O, P, C – Start Date (Index 7)",
            "4015" => "If  STOP DATE  (Index 8, RECTYPE O, P, C) is not space then the following dates must be PRIOR TO OR SAME AS STOP_DATE: This Error applies to",
            "4016" => "The Medicaid Number (Index 49) is invalid or is already in use by another participant.",
            "4017" => "Close Date (Index 7) is not equal to the Intake Date (Index 6) when Close Status (Index 9) is “Closed/Not Assessed” (value 3).",
            "4018" => "Close Status (Index 9) is “Closed/Not Assessed” (value 3) and any RN or SW assessment record exists or Open, Program, or Care Setting Status record exists.",
            "4019" => "Close Status (Index 9) is “Closed / Assessed, Not Opened” (value 2) and more than one RN or SW assessment record exists or Open, Program, or Care Setting Status record exists.",
            "4020" => "Secondary Reason (Index 11) is missing and Close Reason (Index 10) is Nursing Home (value 4) and any Program Status’ MFP (Index 11) for the episode is Yes (value 1).",
            "4021" => "Stop Dates on all other statuses for the episode are missing or exceed the Close Date (Index 7). All max stop dates in each status must equal the Close Date.",
            "4022" => "RN or SW Assessments exist beyond the Close Date (Index 7).",
            "4023" => "If STOP DATE is not space AND the episode has a Close Date, then the Stop Date must be PRIOR TO OR SAME AS CLOSE DATE:This Error applies to RECTYPE O, P, C – STOP DATE (Index 8) ",
            "4024" => "If the episode is not closed, then most recent Status record requires a blank Stop Date.",
            "4025" => "This date must be on or after 10/1/2008 and before or equal to the Close Date. This error applies to RECTYPE A, R – SW / RN ASSESSMENT DATE",
            "4026" => "Height cannot be less than 4’ or more than 7’",
            "4027" => "Developmental Disability Diagnosis must be a space if Developmental Disability is space or 0.",
            "4028" => "Intensity of Pain and Consistency of Pain must be a space or 0 if Pain Frequency is space or 0.",
            "4029" => "Mammogram must be a space or 0 if gender is Male.",
            "4030" => "Referral Date must be greater than or equal to 01/01/1978.",
            "4031" => "Medicare Part B Effective Date must be greater than or equal to 07/30/1965.",
            "4032" => "Weight must be greater than or equal to 40 lbs.",
            "4033" => "Close date must be on or after NFT Transition Results or NFT Transition Results record is missing or has not been sent to MDCH.",
            "4034" => "Medicaid ID missing and is required when adding a WA-Y or OSA/TCM Program Status.",
            _ => "",
        };
    }

    /// <summary>
    /// Convert an acuity level description to a version that says 'the member' instead of 'you'
    /// </summary>
    public static string GetThirdPersonAcuityLevelDescription(this string acuityLevel)
    {
        // Builds on the first-person text. The replacements are case-sensitive and need the
        // trailing space, so "you cannot" becomes "the member cannot" and "your backup" becomes
        // "their backup", while "you" before punctuation or a capitalised "You" stays.
        var firstPerson = acuityLevel.GetAcuityLevelDescription();
        return firstPerson.Replace("you ", "the member ")
                        .Replace("your ", "their ");
    }

    #endregion

    #region Status

    /// <summary>
    /// Returns the payment group name whose effective date is the latest one on or before asOf, or
    /// null when there are no groups or none has started yet.
    /// </summary>
    public static string GetCurrentPaymentGroup(this Enrollment enrollment, DateTime? asOf = null)
    {
        asOf ??= DateTime.Today;

        if (enrollment.AssignedPaymentGroups == null)
            return null;

        return enrollment.AssignedPaymentGroups
            .Where(g => g.EffectiveDate <= asOf)
            .OrderByDescending(g => g.EffectiveDate)
            .Select(g => g.PaymentGroupName)
            .FirstOrDefault();
    }

    /// <summary>
    /// The current program status for the "MI Choice" enrollment on the given date. The enrollment
    /// is found by exact plan name and must be active on that day.
    /// </summary>
    public static ProgramStatus? GetCurrentProgramStatus(this Member member, DateTime? asOfDate = null)
    {
        asOfDate ??= DateTime.Today;

        // When several MI Choice enrollments are active on the date, the first in list order is
        // used, with no ordering.
        var mi_choice = member.Enrollments
            .Where(e => e.BenefitPlan.Name == "MI Choice")
            .Where(e => e.ActiveDate <= asOfDate)
            .Where(e => e.ClosedDate == null || e.ClosedDate >= asOfDate)
            .FirstOrDefault();

        if (mi_choice == null) return null;

        // Skips statuses marked for deletion, keeps program statuses in effect on the date, and
        // takes the one with the latest effective date. The result is null when none is in effect.
        var programStatus = mi_choice.CareStatuses
            .Where(s => s.RecordChangeType != SubmissionRecordChangeType.Delete)
            .Where(s => s.Type == CareStatusType.Program)
            .Where(s => s.EffectiveDate <= asOfDate)
            .Where(s => s.EndDate == null || s.EndDate >= asOfDate)
            .OrderByDescending(s => s.EffectiveDate)
            .FirstOrDefault();

        return programStatus?.ProgramStatus;
    }


    /// <summary>
    /// True when the first MI Choice enrollment overlapping the range has any non-deleted WAY
    /// program status overlapping the same range. Both ends are inclusive, and other overlapping
    /// enrollments are not examined.
    /// </summary>
    public static bool WasWAYDuringRange(this Member member, DateTime startDate, DateTime endDate)
    {
        var mi_choice = member.Enrollments
            .Where(e => e.BenefitPlan.Name == "MI Choice")
            .Where(e => e.ActiveDate <= endDate)
            .Where(e => e.ClosedDate == null || e.ClosedDate >= startDate)
            .FirstOrDefault();

        if (mi_choice == null)
            return false;

        var programStatus = mi_choice.CareStatuses
            .Where(s => s.RecordChangeType != SubmissionRecordChangeType.Delete)
            .Where(s => s.Type == CareStatusType.Program)
            .Where(s => s.ProgramStatus == ProgramStatus.WAY)
            .Where(s => s.EffectiveDate <= endDate)
            .Where(s => s.EndDate == null || s.EndDate >= startDate)
            .Count();

        return (programStatus > 0);

    }

    /// <summary>
    /// Returns the first added Close status that took effect on or before the date, in collection
    /// order. End dates are not checked here, so a close stays current once it has started.
    /// </summary>
    public static CareStatus GetCurrentCloseCareStatus(this ObservableCollection<CareStatus> careStatuses, DateTime? asOfDate = null)
    {
        if (careStatuses == null) return null;

        asOfDate ??= DateTime.Today;

        var result = careStatuses
            .Where(s => s.Type == CareStatusType.Close)
            .Where(s => s.RecordChangeType == SubmissionRecordChangeType.Add)
            .Where(s => s.EffectiveDate <= asOfDate)
            .FirstOrDefault();

        return result;
    }

    /// <summary>
    /// Builds the summary text for a care-status collection, with a close status taking precedence
    /// over everything else. Unlike the close lookup, the other three status types must also be in
    /// effect on the date. Only records whose change type is Add are considered.
    /// </summary>
    public static string GetCurrentCareStatusDisplay(this ObservableCollection<CareStatus> careStatuses, DateTime? asOfDate = null)
    {
        // An empty or null collection short-circuits to "None", before any date is examined.
        if (careStatuses == null || !careStatuses.Any()) return "None";

        asOfDate ??= DateTime.Today;

        var current_care_setting_status = careStatuses?.Where(s => s.Type == CareStatusType.CareSetting)
            .Where(s => s.RecordChangeType == SubmissionRecordChangeType.Add)
            .Where(s => s.EffectiveDate <= asOfDate)
            .Where(s => s.EndDate == null || s.EndDate >= asOfDate)
            .Select(s => s.CareSettingStatus.GetDisplayName())
            .FirstOrDefault();

        var current_close_status = careStatuses.GetCurrentCloseCareStatus(asOfDate);

        // A current close gives "CloseStatus - CloseReason", and the open, program and
        // care-setting statuses are then ignored.
        if (current_close_status != null)
            return current_close_status?.CloseStatus.GetDisplayName() + " - " + current_close_status?.CloseReason.GetDisplayName();

        var current_open_status = careStatuses?.Where(s => s.Type == CareStatusType.Open)
            .Where(s => s.RecordChangeType == SubmissionRecordChangeType.Add)
            .Where(s => s.EffectiveDate <= asOfDate)
            .Where(s => s.EndDate == null || s.EndDate >= asOfDate)
            .Select(s => s.OpenStatus.GetDisplayName())
            .FirstOrDefault();

        // With no open status the care setting is still shown after "None - "; if the setting is
        // also missing the text ends in "None - ".
        if (current_open_status == null)
            return "None - " + current_care_setting_status;

        var current_program_status = careStatuses?.Where(s => s.Type == CareStatusType.Program)
            .Where(s => s.RecordChangeType == SubmissionRecordChangeType.Add)
            .Where(s => s.EffectiveDate <= asOfDate)
            .Where(s => s.EndDate == null || s.EndDate >= asOfDate)
            .Select(s => s.ProgramStatus.GetDisplayName())
            .FirstOrDefault();

        // The remaining cases drop whichever of program or care setting is missing. When all three
        // exist the text is "Open - Program - Setting".
        if (current_program_status == null)
            return current_open_status + " - " + current_care_setting_status;

        if (current_care_setting_status == null)
            return current_open_status + " - " + current_program_status;

        return $"{current_open_status} - {current_program_status} - {current_care_setting_status}";
    }

    #endregion

    #region Demographics

    /// <summary>
    /// True when Medicare Part A or Part B became effective on or before asOf. member.Medicare must
    /// be non-null, because it is dereferenced without a check.
    /// </summary>
    public static bool HasMedicare(this Member member, DateTime? asOf = null)
    {
        asOf ??= DateTime.Today;
        if ((member.Medicare.PartAEffectiveDate != null && member.Medicare.PartAEffectiveDate <= asOf)
            || (member.Medicare.PartBEffectiveDate != null && member.Medicare.PartBEffectiveDate <= asOf))
            return true;

        return false;
    }

    /// <summary>
    /// True once the Medicaid enrolled date is on or before asOf; a null date means no Medicaid.
    /// </summary>
    public static bool HasMedicaid(this Member member, DateTime? asOf = null)
    {
        asOf ??= DateTime.Today;
        return member.MedicaidEnrolledDate != null &&
                member.MedicaidEnrolledDate <= asOf;
    }

    /// <summary>
    /// Dual eligibility means both checks above hold on the same date.
    /// </summary>
    public static bool HasDual(this Member member, DateTime? asOf = null)
    {
        return member.HasMedicaid(asOf) && member.HasMedicare(asOf);
    }
    #endregion
}

/*
 * Defines flat record types for member and category-authorization imports, option types that carry
 * per-import settings, and a FileHelpers converter for currency amounts. Each record holds the
 * parsed input fields plus a Success flag and an ErrorMessage, which are written back out as a
 * result row. Each record's GetCsvHeader names the columns that its ToCsvString fills, so a caller
 * can write the header once and then one line per processed record, with the status shown as "ok"
 * or "errored".
 */
using FileHelpers;

namespace Garmelin.Models;
public class MemberImportRecord : IImportRecord
{
	public string ExternalMemberId { get; set; }
	public string FirstName { get; set; }
	public string LastName { get; set; }
	public string MiddleName { get; set; }
	public string PreferredName { get; set; }
    public string Ssn { get; set; }
    public string OtherId { get; set; }
    public string MedicaidId { get; set; }
	public string MBI { get; set; }
	public DateTime? DateOfBirth { get; set; }
	public Gender Gender { get; set; }
	public string Ethnicity { get; set; }
	public string Race { get; set; }
	public bool Veteran { get; set; }
	public string VeteranId { get; set; }
	public string Home_Address_1 { get; set; }
	public string Home_Address_2 { get; set; }
	public string Home_City { get; set; }
	public string Home_State { get; set; }
	public string Home_Zip { get; set; }
	public string Mailing_Address_1 { get; set; }
	public string Mailing_Address_2 { get; set; }
	public string Mailing_City { get; set; }
	public string Mailing_State { get; set; }
	public string Mailing_Zip { get; set; }
	public DateTime? ReferralDate { get; set; }
	public DateTime? IntakeDate { get; set; }
	public DateTime? ActiveDate { get; set; }
	public DateTime? DisenrollmentDate { get; set; }
	public DateTime? DeathDate { get; set; }
	public DateTime? MedicareADate { get; set; }
	public DateTime? MedicareBDate { get; set; }
	public DateTime? MedicareDDate { get; set; }
	public DateTime? EnrollmentDate { get; set; }
	public string PaymentGroup { get; set; }
	public string Center { get; set; }
    /// <summary>
    /// A record starts out unsuccessful, so a row whose Success is never set reports as errored.
    /// </summary>
    public bool Success { get; set; } = false;
    public string ErrorMessage { get; set; }

    /// <summary>
    /// Builds one comma-separated row in header order. Null dates become empty fields, and present
    /// dates use MM/dd/yyyy. Booleans print as True or False, and Gender prints as its enum name.
    /// Only ErrorMessage is wrapped in quotes, so a message containing commas stays in one column.
    /// EnrollmentDate is not written.
    /// </summary>
    public string ToCsvString() =>
        $"{ExternalMemberId},{FirstName},{LastName},{MiddleName},{PreferredName}," +
        $"{Ssn},{OtherId},{MedicaidId},{MBI},{DateOfBirth:MM/dd/yyyy},{Gender}," +
        $"{Ethnicity},{Race},{Veteran},{VeteranId},{Home_Address_1},{Home_Address_2}," +
        $"{Home_City},{Home_State},{Home_Zip},{Mailing_Address_1},{Mailing_Address_2}," +
        $"{Mailing_City},{Mailing_State},{Mailing_Zip},{ReferralDate:MM/dd/yyyy}," +
        $"{IntakeDate:MM/dd/yyyy},{ActiveDate:MM/dd/yyyy},{DisenrollmentDate:MM/dd/yyyy}," +
        $"{DeathDate:MM/dd/yyyy},{MedicareADate:MM/dd/yyyy},{MedicareBDate:MM/dd/yyyy}," +
        $"{MedicareDDate:MM/dd/yyyy}, " +
        $"{PaymentGroup},{Center},{(Success ? "ok" : "errored")},\"{ErrorMessage}\"";

    /// <summary>
    /// Lists the columns in the same order as ToCsvString, and the two methods must change together
    /// to keep the columns aligned. The last two columns hold the ok/errored word and the quoted
    /// error message.
    /// </summary>
    public string GetCsvHeader() => "ExternalMemberId,FirstName,LastName,MiddleName,PreferredName," +
        "Ssn,OtherId,MedicaidId,MBI,DateOfBirth,Gender," +
        "Ethnicity,Race,Veteran,VeteranId,Home_Address_1,Home_Address_2," +
        "Home_City,Home_State,Home_Zip,Mailing_Address_1,Mailing_Address_2," +
        "Mailing_City,Mailing_State,Mailing_Zip,ReferralDate,IntakeDate,ActiveDate,DisenrollmentDate," +
        "DeathDate,MedicareADate,MedicareBDate,MedicareDDate,PaymentGroup,Center,Status,ErrorMessage";
}

public class CategoryAuthImportRecord : IImportRecord
{
    public string AuthorizationNumber { get; set; }
    public DateTime? FromDate { get; set; }
    public DateTime? ToDate { get; set; }
    public string ExternalMemberId { get; set; }
    public string BillingProviderID { get; set; }
    public string BillingProviderNpi { get; set; }
    public string ProviderID { get; set; }
    public string ProviderNpi { get; set; }
    public string Status { get; set; }
    public string BenefitPlanID { get; set; }
    public string BenefitCategory { get; set; }
    public string ServiceType { get; set; }
    public bool AllowMultipleClaims { get; set; }
    public DateTime? ExpectedServiceDate { get; set; }
    public string Notes { get; set; }
    public bool Success { get; set; } = false;
    public string ErrorMessage { get; set; }

    /// <summary>
    /// Follows the same row pattern as the member record: missing dates print empty,
    /// AllowMultipleClaims prints True or False, and the row ends with the status word and the
    /// quoted error message.
    /// </summary>
    public string ToCsvString() =>
        $"{AuthorizationNumber},{FromDate:MM/dd/yyyy},{ToDate:MM/dd/yyyy},{ExternalMemberId}," +
        $"{BillingProviderID},{BillingProviderNpi},{ProviderID},{ProviderNpi},{Status},{BenefitPlanID}," +
        $"{BenefitCategory},{ServiceType},{AllowMultipleClaims},{ExpectedServiceDate:MM/dd/yyyy},{Notes}," +
        $"{(Success ? "ok" : "errored")},\"{ErrorMessage}\"";

    /// <summary>
    /// Must keep the same column order as ToCsvString above.
    /// </summary>
    public string GetCsvHeader() => "AuthorizationNumber,FromDate,ToDate,ExternalMemberId,BillingProviderID," +
        "BillingProviderNpi,ProviderID,ProviderNpi,Status,BenefitPlanID,BenefitCategory,ServiceType," +
        "AllowMultipleClaims,ExpectedServiceDate,Notes,Status,ErrorMessage";
}

public class ClaimImportFileOptions : IImportFileOptions
{
    public bool AllowEmptyAuthorization { get; set; }
}

public class Edi820ImportFileOptions : IImportFileOptions
{
    public string PaymentSourceId { get; set; }

    public string BenefitPlanId { get; set; }

    public DateTime? AccountingMonth { get; set; }
}

public class CategoryAuthImportFileOptions : IImportFileOptions
{
    public string BenefitPlanId { get; set; }
}

/// <summary>
/// A FileHelpers converter that turns a currency field's text into a decimal, using fixed symbols
/// so that parsing does not follow the machine's culture.
/// </summary>
public class CurrencyConverter : ConverterBase
{
    private readonly System.Globalization.NumberFormatInfo nfi = new();

    public CurrencyConverter()
    {
        nfi.NegativeSign = "-";
        nfi.NumberDecimalSeparator = ".";
        nfi.NumberGroupSeparator = ",";
        nfi.CurrencySymbol = "$";
    }

    public override object StringToField(string from)
    {
        // NumberStyles.Currency accepts the dollar sign, group separators, a leading or trailing
        // minus, and parentheses for negatives. For example, "$1,234.50" gives 1234.50 and
        // "(12.00)" gives -12.00. Empty or non-numeric text throws a FormatException.
        return decimal.Parse(from, System.Globalization.NumberStyles.Currency, nfi);

    }
}

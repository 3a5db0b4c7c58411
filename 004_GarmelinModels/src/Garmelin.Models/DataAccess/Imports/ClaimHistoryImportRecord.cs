/*
 * Describes one comma-separated claim-history row for FileHelpers to parse, and turns a parsed row
 * back into a CSV result line that carries its import outcome. FileHelpers fills the properties
 * from the columns in the order they are declared, skips the file's first line, and converts the
 * date, integer, float and currency columns as the attributes say, while every other column stays
 * text. The FieldHidden properties are not part of that column layout, so after a read they keep
 * their defaults until they are set: the mapped member and providers, Success and ErrorMessage.
 * ToCsvString writes a subset of the parsed columns plus an ok/errored flag and the error text,
 * and GetCsvHeader returns the matching 94 column names in the same order.
 */
using System;

namespace Garmelin.Models
{
    /// <summary>
    /// FileHelpers splits each row on commas only. IgnoreFirst(1) drops exactly one leading line,
    /// so a file whose first line is already data loses that row, and a file with two header lines
    /// passes the second one to the parser as data.
    /// </summary>
    [FileHelpers.DelimitedRecord(",")]
    [FileHelpers.IgnoreFirst(1)]
    public class ClaimHistoryImportRecord : IImportRecord
    {
        /// <summary>
        /// Property order is the column contract, because FileHelpers assigns columns by position
        /// in declaration order. Inserting, removing or reordering any property that is not
        /// FieldHidden shifts every later column in the mapping. AlwaysQuoted marks the value as
        /// enclosed in double quotes in the file, which lets a comma appear inside it without
        /// splitting the row.
        /// </summary>
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string ExternalClaimNumber { get; set; }
        /// <summary>
        /// Sequence is parsed as an int, so a non-numeric value or one outside the int range fails
        /// conversion instead of being kept as text.
        /// </summary>
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public int Sequence { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string ClaimType { get; set; }
        /// <summary>
        /// The M/d/yyyy pattern accepts a one- or two-digit month and day with a four-digit year,
        /// and a value in another shape fails conversion. FromDate, ToDate and ReceivedDate are not
        /// nullable, unlike CheckDate, AdmissionDate and DischargeDate, so these three have no
        /// empty state.
        /// </summary>
        [FileHelpers.FieldConverter(FileHelpers.ConverterKind.Date, "M/d/yyyy")]
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public DateTime FromDate { get; set; }
        [FileHelpers.FieldConverter(FileHelpers.ConverterKind.Date, "M/d/yyyy")]
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public DateTime ToDate { get; set; }
        [FileHelpers.FieldConverter(FileHelpers.ConverterKind.Date, "M/d/yyyy")]
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public DateTime ReceivedDate { get; set; }
        /// <summary>
        /// Status is the claim's own status column, which ToCsvString writes sixth. It is separate
        /// from the ok/errored outcome added near the end of each result line.
        /// </summary>
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string Status { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string ExternalMemberId { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string Center { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string MemberName { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DrgCode { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PatientControlNumber { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string BillingProviderName { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string RenderingProviderName { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string ProviderNetwork { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string ReferringProvider { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string AttendingProvider { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string OperatingProvider { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string AuthNumber { get; set; }

        /// <summary>
        /// DiagCode1 to DiagCode4 are separate columns from DiagnosisCode1 to DiagnosisCode25
        /// below, and ToCsvString writes only the DiagnosisCode series.
        /// </summary>
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagCode1 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagCode2 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagCode3 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagCode4 { get; set; }

        /// <summary>
        /// DiagnosisCode1 to DiagnosisCode25 are 25 consecutive text columns, and ToCsvString
        /// writes all of them in order right after RenderingProviderName.
        /// </summary>
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode1 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode2 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode3 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode4 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode5 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode6 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode7 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode8 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode9 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode10 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode11 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode12 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode13 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode14 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode15 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode16 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode17 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode18 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode19 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode20 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode21 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode22 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode23 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode24 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string DiagnosisCode25 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string Pos { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string ProcedureCode { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string RevenueCode { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string Modifier1 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string Modifier2 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string Modifier3 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string Modifier4 { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string BillType { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string ServiceType { get; set; }
        /// <summary>
        /// BilledAmount is parsed through CurrencyConverter rather than FileHelpers' default
        /// decimal handling, and PaidAmount uses the same converter. ToCsvString writes both back
        /// with no format string, so their output text depends on the current culture.
        /// </summary>
        [FileHelpers.FieldConverter(typeof(CurrencyConverter))]
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public decimal BilledAmount { get; set; }

        /// <summary>
        /// Units is a float, so fractional values parse. It is written back with default float
        /// formatting.
        /// </summary>
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public float Units { get; set; }

        [FileHelpers.FieldConverter(typeof(CurrencyConverter))]
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public decimal PaidAmount { get; set; }

        /// <summary>
        /// AdjudicationRunId through Sequestration are parsed, but ToCsvString writes only
        /// CheckNumber and CheckDate from this stretch of columns.
        /// </summary>
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string AdjudicationRunId { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PayablesBatch { get; set; }

        /// <summary>
        /// InAccountingDate stays raw text with no converter, as do ClaimLineCreatedDate and the
        /// UbProcedureDate columns. Their content passes through unparsed, so none of them can fail
        /// conversion.
        /// </summary>
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string InAccountingDate { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string CheckNumber { get; set; }

        /// <summary>
        /// CheckDate is nullable and uses the same M/d/yyyy pattern. When it holds no value, the
        /// interpolation in ToCsvString writes an empty field for it.
        /// </summary>
        [FileHelpers.FieldConverter(FileHelpers.ConverterKind.Date, "M/d/yyyy")]
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public DateTime? CheckDate { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string ClaimLineCreatedDate { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string Comments { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string EobCode { get; set; }

        /// <summary>
        /// Copay, Deductible and Coinsurance are kept as text, not decimals, so they do not go
        /// through CurrencyConverter.
        /// </summary>
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string Copay { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string Deductible { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string Coinsurance { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string InterestApplied { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string ClaimHeaderStatus { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string Carc { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string Carc1 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string Carc2 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string Carc3 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string Rarc { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string Sequestration { get; set; }

        /// <summary>
        /// ToCsvString writes BillingProviderNpi, RenderingProviderNpi and Tin directly after
        /// CheckDate.
        /// </summary>
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string BillingProviderNpi { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string RenderingProviderNpi { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string Tin { get; set; }
        /// <summary>
        /// InpatientDays is text, not a number, and like ProviderSpecialty it is not written by
        /// ToCsvString.
        /// </summary>
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string InpatientDays { get; set; }
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string ProviderSpecialty { get; set; }

        /// <summary>
        /// PresentOnAdmission1 to PresentOnAdmission25 are read as plain text, and ToCsvString
        /// writes them in numeric order after Tin.
        /// </summary>
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission1 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission2 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission3 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission4 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission5 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission6 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission7 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission8 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission9 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission10 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission11 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission12 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission13 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission14 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission15 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission16 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission17 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission18 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission19 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission20 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission21 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission22 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission23 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission24 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string PresentOnAdmission25 { get; set; }

        /// <summary>
        /// AdmissionDate and DischargeDate are nullable dates in M/d/yyyy form. ToCsvString writes
        /// them back with DateTime's default ToString rather than that pattern, so a present value
        /// comes out in the current culture's general format, time part included.
        /// </summary>
        [FileHelpers.FieldConverter(FileHelpers.ConverterKind.Date, "M/d/yyyy")]
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public DateTime? AdmissionDate { get; set; }
        [FileHelpers.FieldConverter(FileHelpers.ConverterKind.Date, "M/d/yyyy")]
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public DateTime? DischargeDate { get; set; }

        /// <summary>
        /// There are six UbProcedureCode columns followed by six UbProcedureDate columns. Both the
        /// file layout and ToCsvString keep all the codes before all the dates.
        /// </summary>
        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string UbProcedureCode1 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string UbProcedureCode2 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string UbProcedureCode3 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string UbProcedureCode4 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string UbProcedureCode5 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string UbProcedureCode6 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string UbProcedureDate1 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string UbProcedureDate2 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string UbProcedureDate3 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string UbProcedureDate4 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string UbProcedureDate5 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string UbProcedureDate6 { get; set; }

        [FileHelpers.FieldQuoted(FileHelpers.QuoteMode.AlwaysQuoted)]
        public string Ignore { get; set; }

        /// <summary>
        /// FieldHidden keeps this property and the ones below out of the column layout, so
        /// FileHelpers neither reads nor writes them and the parsed column count is unaffected.
        /// After a read, the three Mapped properties are null.
        /// </summary>
        [FileHelpers.FieldHidden]
        public BillingProviderInfo MappedBillingProvider { get; set; }
        [FileHelpers.FieldHidden]
        public ProviderInfo MappedProvider { get; set; }
        [FileHelpers.FieldHidden]
        public MemberInfo MappedMember { get; set; }

        /// <summary>
        /// Success defaults to false, so ToCsvString reports a record as errored unless Success has
        /// been set to true.
        /// </summary>
        [FileHelpers.FieldHidden]
        public bool Success { get; set; }
        /// <summary>
        /// ErrorMessage is written as the last field, wrapped in double quotes. A null value yields
        /// an empty quoted field.
        /// </summary>
        [FileHelpers.FieldHidden]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Builds one result line with plain string building: 92 record values, then the outcome,
        /// then the error text, for 94 fields that line up with GetCsvHeader. It does not go
        /// through FileHelpers, so the AlwaysQuoted and converter attributes above have no effect
        /// on this output.
        /// </summary>
        public string ToCsvString()
        {
            // Only MemberName, BillingProviderName and RenderingProviderName are wrapped in quotes
            // here, and the other values are written as they are. Null strings and empty nullable
            // dates become empty fields. Dates, decimals and Units have no format string, so they
            // use the current culture's default form; FromDate, for example, comes out with a time
            // part rather than as M/d/yyyy.
            string csv = $"{ExternalClaimNumber},{Sequence},{FromDate},{ToDate},{ReceivedDate},{Status},{ExternalMemberId},\"{MemberName}\"," +
                $"{DrgCode},{PatientControlNumber},\"{BillingProviderName}\",\"{RenderingProviderName}\"," +
                $"{DiagnosisCode1},{DiagnosisCode2},{DiagnosisCode3},{DiagnosisCode4},{DiagnosisCode5},{DiagnosisCode6},{DiagnosisCode7},{DiagnosisCode8},{DiagnosisCode9},{DiagnosisCode10}," +
                $"{DiagnosisCode11},{DiagnosisCode12},{DiagnosisCode13},{DiagnosisCode14},{DiagnosisCode15},{DiagnosisCode16},{DiagnosisCode17},{DiagnosisCode18},{DiagnosisCode19},{DiagnosisCode20}," +
                $"{DiagnosisCode21},{DiagnosisCode22},{DiagnosisCode23},{DiagnosisCode24},{DiagnosisCode25},{Pos},{ProcedureCode},{RevenueCode},{Modifier1}," +
                $"{Modifier2},{Modifier3},{Modifier4},{BillType},{BilledAmount},{Units},{PaidAmount},{CheckNumber},{CheckDate}," +
                $"{BillingProviderNpi},{RenderingProviderNpi},{Tin}," +
                $"{PresentOnAdmission1},{PresentOnAdmission2},{PresentOnAdmission3},{PresentOnAdmission4},{PresentOnAdmission5}," +
                $"{PresentOnAdmission6},{PresentOnAdmission7},{PresentOnAdmission8},{PresentOnAdmission9},{PresentOnAdmission10}," +
                $"{PresentOnAdmission11},{PresentOnAdmission12},{PresentOnAdmission13},{PresentOnAdmission14},{PresentOnAdmission15}," +
                $"{PresentOnAdmission16},{PresentOnAdmission17},{PresentOnAdmission18},{PresentOnAdmission19},{PresentOnAdmission20}," +
                $"{PresentOnAdmission21},{PresentOnAdmission22},{PresentOnAdmission23},{PresentOnAdmission24},{PresentOnAdmission25}," +
                $"{AdmissionDate},{DischargeDate}," +
                $"{UbProcedureCode1},{UbProcedureCode2},{UbProcedureCode3},{UbProcedureCode4},{UbProcedureCode5}," +
                $"{UbProcedureCode6},{UbProcedureDate1},{UbProcedureDate2},{UbProcedureDate3},{UbProcedureDate4}," +
                $"{UbProcedureDate5},{UbProcedureDate6}";
            // Turns the Success flag into the literal ok or errored, written as field 93.
            if (Success)
                csv += ",ok"; 
            else
                csv += ",errored";
            // The quoted ErrorMessage closes the line as field 94. No trailing comma or line break
            // is added.
            return csv + ",\"" + ErrorMessage + "\"";
        }

        /// <summary>
        /// Returns the column names for ToCsvString's output in the same order. Keep the two
        /// methods in step when adding or removing a column, because nothing here checks that they
        /// match.
        /// </summary>
        public string GetCsvHeader()
        {
            // Status appears twice: the first is the claim's own Status column and the second,
            // near the end, names the ok/errored outcome. There is no trailing comma after
            // ErrorMessage, so the header has 94 names.
            return "ExternalClaimNumber," +
                "Sequence," +
                "FromDate," +
                "ToDate," +
                "ReceivedDate," +
                "Status," +
                "ExternalMemberId," +
                "MemberName," +
                "DrgCode," +
                "PatientControlNumber," +
                "BillingProviderName," +
                "RenderingProviderName," +
                "DiagnosisCode1," +
                "DiagnosisCode2," +
                "DiagnosisCode3," +
                "DiagnosisCode4," +
                "DiagnosisCode5," +
                "DiagnosisCode6," +
                "DiagnosisCode7," +
                "DiagnosisCode8," +
                "DiagnosisCode9," +
                "DiagnosisCode10," +
                "DiagnosisCode11," +
                "DiagnosisCode12," +
                "DiagnosisCode13," +
                "DiagnosisCode14," +
                "DiagnosisCode15," +
                "DiagnosisCode16," +
                "DiagnosisCode17," +
                "DiagnosisCode18," +
                "DiagnosisCode19," +
                "DiagnosisCode20," +
                "DiagnosisCode21," +
                "DiagnosisCode22," +
                "DiagnosisCode23," +
                "DiagnosisCode24," +
                "DiagnosisCode25," +
                "Pos," +
                "ProcedureCode," +
                "RevenueCode," +
                "Modifier1," +
                "Modifier2," +
                "Modifier3," +
                "Modifier4," +
                "BillType," +
                "BilledAmount," +
                "Units," +
                "PaidAmount," +
                "CheckNumber," +
                "CheckDate," +
                "BillingProviderNpi," +
                "RenderingProviderNpi," +
                "Tin," +
                "PresentOnAdmission1," +
                "PresentOnAdmission2," +
                "PresentOnAdmission3," +
                "PresentOnAdmission4," +
                "PresentOnAdmission5," +
                "PresentOnAdmission6," +
                "PresentOnAdmission7," +
                "PresentOnAdmission8," +
                "PresentOnAdmission9," +
                "PresentOnAdmission10," +
                "PresentOnAdmission11," +
                "PresentOnAdmission12," +
                "PresentOnAdmission13," +
                "PresentOnAdmission14," +
                "PresentOnAdmission15," +
                "PresentOnAdmission16," +
                "PresentOnAdmission17," +
                "PresentOnAdmission18," +
                "PresentOnAdmission19," +
                "PresentOnAdmission20," +
                "PresentOnAdmission21," +
                "PresentOnAdmission22," +
                "PresentOnAdmission23," +
                "PresentOnAdmission24," +
                "PresentOnAdmission25," +
                "AdmissionDate," +
                "DischargeDate," +
                "UbProcedureCode1," +
                "UbProcedureCode2," +
                "UbProcedureCode3," +
                "UbProcedureCode4," +
                "UbProcedureCode5," +
                "UbProcedureCode6," +
                "UbProcedureDate1," +
                "UbProcedureDate2," +
                "UbProcedureDate3," +
                "UbProcedureDate4," +
                "UbProcedureDate5," +
                "UbProcedureDate6," +
                "Status," +
                "ErrorMessage";
        }
    }
    

}

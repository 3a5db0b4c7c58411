/*
 * Comma-delimited record layouts for FileHelpers, with one row shape for providers (15 columns)
 * and one for authorizations (33 columns). FileHelpers maps columns in the order the properties
 * are declared, so reordering or inserting a property shifts every later column. IgnoreFirst skips
 * the first line when reading. Each FieldCaption supplies the column heading when a header line is
 * generated, so the heading text comes from the caption and not from the property name.
 */
using FileHelpers;
using System;

#nullable disable

namespace Garmelin.Models.FileModels
{
    [DelimitedRecord(",")]
    [IgnoreFirst]
    public class HhaxProviderRecord
    {
        /// <summary>
        /// AlwaysQuoted wraps the value in quotes, so a comma inside a name stays in one column.
        /// Unquoted columns such as ProviderId get no such protection, and a comma inside them
        /// splits the row.
        /// </summary>
        [FieldCaption("Provider Name")]
        [FieldQuoted(QuoteMode.AlwaysQuoted)]
        public string ProviderName { get; set; }
        [FieldCaption("Provider ID")]
        public string ProviderId { get; set; }
        [FieldCaption("TIN")]
        public string TIN { get; set; }
        [FieldCaption("NPI")]
        public string NPI { get; set; }
        [FieldCaption("Admin First Name")]
        public string AdminFirstName { get; set; }
        [FieldCaption("Admin Last Name")]
        public string AdminLastName { get; set; }
        [FieldCaption("Admin Email Address")]
        public string AdminEmailAddress { get; set; }
        [FieldCaption("Provider Phone")]
        public string ProviderPhone { get; set; }
        [FieldCaption("MPI Number")]
        public string MpiNumber { get; set; }
        [FieldCaption("MPI Service Location")]
        public string MpiServiceLocation { get; set; }
        /// <summary>
        /// All three address text columns are quoted, while state and zip are written bare.
        /// </summary>
        [FieldCaption("Provider Address 1")]
        [FieldQuoted(QuoteMode.AlwaysQuoted)]
        public string ProviderAddress1 { get; set; }
        [FieldCaption("Provider Address 2")]
        [FieldQuoted(QuoteMode.AlwaysQuoted)]
        public string ProviderAddress2 { get; set; }
        [FieldCaption("Provider Address City")]
        [FieldQuoted(QuoteMode.AlwaysQuoted)]
        public string ProviderAddressCity { get; set; }
        [FieldCaption("Provider Address State")]
        public string ProviderAddressState { get; set; }
        [FieldCaption("Provider Address Zip")]
        public string ProviderAddressZip { get; set; }
    }

    /// <summary>
    /// Apart from FromDate and ToDate, every column is a string. Hours, visit counts and amounts
    /// therefore pass through as text, with no numeric parsing or formatting.
    /// </summary>
    [DelimitedRecord(",")]
    [IgnoreFirst]
    public class HhaxAuthRecord
    {
        [FieldCaption("Payer ID")]
        public string PayerId { get; set; }
        [FieldCaption("Admission ID")]
        public string AdmissionId { get; set; }
        [FieldCaption("Provider ID")]
        public string ProviderId { get; set; }
        [FieldCaption("TIN")]
        public string TIN { get; set; }
        [FieldCaption("NPI")]
        public string NPI { get; set; }
        [FieldCaption("Service Category")]
        public string ServiceCategory { get; set; }
        [FieldCaption("Authorization Number")]
        public string AuthorizationNumber { get; set; }
        [FieldCaption("Billing Service Code")]
        public string BillingServiceCode { get; set; }
        /// <summary>
        /// The date is written as four-digit year, two-digit month and two-digit day, joined by
        /// hyphens. The property is a non-nullable DateTime, so it has no empty state and every row
        /// carries a date here.
        /// </summary>
        [FieldCaption("From Date")]
        [FieldConverter(ConverterKind.Date, "yyyy-MM-dd")]
        public DateTime FromDate { get; set; }
        [FieldCaption("To Date")]
        [FieldConverter(ConverterKind.Date, "yyyy-MM-dd")]
        public DateTime ToDate { get; set; }
        [FieldCaption("Authorization Type")]
        public string AuthorizationType { get; set; }
        /// <summary>
        /// The header shows the caption text "Hour Per Week", not the property name HoursPerWeek.
        /// </summary>
        [FieldCaption("Hour Per Week")]
        public string HoursPerWeek { get; set; }
        [FieldCaption("Hours Per Month")]
        public string HoursPerMonth { get; set; }
        [FieldCaption("Hours Per Auth Period")]
        public string HoursPerAuthPeriod { get; set; }
        /// <summary>
        /// The per-day columns run from Saturday through Friday in declaration order. Moving one
        /// changes which day each column holds.
        /// </summary>
        [FieldCaption("Sat Hours")]
        public string SatHours { get; set; }
        [FieldCaption("Sun Hours")]
        public string SunHours { get; set; }
        [FieldCaption("Mon Hours")]
        public string MonHours { get; set; }
        [FieldCaption("Tue Hours")]
        public string TueHours { get; set; }
        [FieldCaption("Wed Hours")]
        public string WedHours { get; set; }
        [FieldCaption("Thu Hours")]
        public string ThuHours { get; set; }
        [FieldCaption("Fri Hours")]
        public string FriHours { get; set; }
        [FieldCaption("Insurance 1")]
        public string Insurance1 { get; set; }
        /// <summary>
        /// Notes is the only always-quoted column in this record, so free text containing commas
        /// stays in one field. AdditionalRules and the other strings are written without quotes.
        /// </summary>
        [FieldCaption("Notes")]
        [FieldQuoted(QuoteMode.AlwaysQuoted)]
        public string Notes { get; set; }
        [FieldCaption("Additional Rules")]
        public string AdditionalRules { get; set; }
        [FieldCaption("Maximum Visits 1")]
        public string MaximumVisits1 { get; set; }
        [FieldCaption("Per 1")]
        public string Per1 { get; set; }
        [FieldCaption("Of X Hours 1")]
        public string OfXHours1 { get; set; }
        [FieldCaption("DX1")]
        public string DX1 { get; set; } // Diagnosis Codes
        [FieldCaption("DX2")]
        public string DX2 { get; set; }
        [FieldCaption("DX3")]
        public string DX3 { get; set; }
        /// <summary>
        /// Kept as text, so the flag string the caller sets is written as is and not converted from
        /// a bool.
        /// </summary>
        [FieldCaption("Is Deletion")]
        public string IsDeletion { get; set; }
        [FieldCaption("Program Code")]
        public string ProgramCode { get; set; }
        [FieldCaption("Budget Amount")]
        public string BudgetAmount { get; set; }
    }
}

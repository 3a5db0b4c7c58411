
/*
 * Holds one provider validation row and writes it out as comma-separated text. Callers set the
 * Input-prefixed fields, the provider and address fields, fifteen taxonomy codes, an error message
 * and a Success flag. GetCsvHeader yields the column names and ToCsvString yields one data row in
 * the same order. Free-text values pass through SanitizeForCsv, which deletes delimiter characters
 * instead of quoting them, so a sanitized value cannot add cells or lines to the row.
 */
namespace Garmelin.Models.ProviderValidation
{
    public class ProviderValidationRecord : IImportRecord
    {
        // Success is true by default, but can be set to false if the record fails validation.
        public bool Success { get; set; } = true;

        /// <summary>
        /// The Input-prefixed fields make up the first five CSV columns, ahead of the provider
        /// fields. InputNpi is written as stored, while the other four are sanitized.
        /// </summary>
        public string InputProviderLastName { get; set; }
        public string InputProviderFirstName { get; set; }
        public string InputVendorName { get; set; }
        public string InputNpi { get; set; }
        public string InputVendorTin { get; set; }


        /// <summary>
        /// The identifier, code, postal code, LastUpdateDate and taxonomy fields are emitted
        /// exactly as stored. Only the name, credential, organization, address, city and state text
        /// goes through SanitizeForCsv.
        /// </summary>
        public string Npi { get; set; }
        public string EntryTypeCode { get; set; }
        public string ReplacementNpi { get; set; }
        public string Ein { get; set; }
        public string ProviderOrgName { get; set; }
        public string ProviderLastName { get; set; }
        public string ProviderFirstName { get; set; }
        public string ProviderNameSuffix { get; set; }
        public string ProviderCredentialText { get; set; }
        public string ProviderOtherOrganizationName { get; set; }
        public string ProviderOtherOrganizationNameTypeCode { get; set; }
        public string ProviderFirstLineBusinessMailingAddress { get; set; }
        public string ProviderSecondLineBusinessMailingAddress { get; set; }
        public string ProviderBusinessMailingAddressCity { get; set; }
        public string ProviderBusinessMailingAddressState { get; set; }
        public string ProviderBusinessMailingAddressPostalCode { get; set; }
        public string LastUpdateDate { get; set; }
        public string NpiDeactivationDate { get; set; }
        public string NpiDeactivationReasonCode { get; set; }
        public string NpiReactivationDate { get; set; }
        public string HealthCareProviderTaxonomyCode1 { get; set; }
        public string HealthCareProviderTaxonomyCode2 { get; set; }
        public string HealthCareProviderTaxonomyCode3 { get; set; }
        public string HealthCareProviderTaxonomyCode4 { get; set; }
        public string HealthCareProviderTaxonomyCode5 { get; set; }
        public string HealthCareProviderTaxonomyCode6 { get; set; }
        public string HealthCareProviderTaxonomyCode7 { get; set; }
        public string HealthCareProviderTaxonomyCode8 { get; set; }
        public string HealthCareProviderTaxonomyCode9 { get; set; }
        public string HealthCareProviderTaxonomyCode10 { get; set; }
        public string HealthCareProviderTaxonomyCode11 { get; set; }
        public string HealthCareProviderTaxonomyCode12 { get; set; }
        public string HealthCareProviderTaxonomyCode13 { get; set; }
        public string HealthCareProviderTaxonomyCode14 { get; set; }
        public string HealthCareProviderTaxonomyCode15 { get; set; }

        /// <summary>
        /// Sanitized before output, so a multi-line message or one containing commas collapses into
        /// a single CSV cell.
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Builds one data row of 36 comma-separated values that matches GetCsvHeader column for
        /// column. Any property added or moved here must be added or moved at the same position in
        /// the header. Success is rendered by bool.ToString as True or False, and null values
        /// interpolate as empty cells.
        /// </summary>
        public string ToCsvString()
        {
            // Example: an InputProviderLastName of "Smith, Jr." becomes Smith Jr. and leaves the
            // column count unchanged, and a null ProviderOrgName yields an empty cell between two
            // commas.
            return $"{SanitizeForCsv(InputProviderLastName)}, " +
                $"{SanitizeForCsv(InputProviderFirstName)},"+
                $"{SanitizeForCsv(InputVendorName)}," +
                $"{InputNpi}, " +
                $"{SanitizeForCsv(InputVendorTin)},"+
                $"{Npi}," +
                $"{EntryTypeCode}," +
                $"{SanitizeForCsv(ProviderOrgName)}," +
                $"{SanitizeForCsv(ProviderLastName)}," +
                $"{SanitizeForCsv(ProviderFirstName)}," +
                $"{SanitizeForCsv(ProviderNameSuffix)}," +
                $"{SanitizeForCsv(ProviderCredentialText)}," +
                $"{SanitizeForCsv(ProviderOtherOrganizationName)}," +
                $"{ProviderOtherOrganizationNameTypeCode}," +
                $"{SanitizeForCsv(ProviderFirstLineBusinessMailingAddress)}," +
                $"{SanitizeForCsv(ProviderBusinessMailingAddressCity)}," +
                $"{SanitizeForCsv(ProviderBusinessMailingAddressState)}," + 
                $"{ProviderBusinessMailingAddressPostalCode}," +
                $"{LastUpdateDate}," +
                $"{HealthCareProviderTaxonomyCode1}," +
                $"{HealthCareProviderTaxonomyCode2}," +
                $"{HealthCareProviderTaxonomyCode3}," +
                $"{HealthCareProviderTaxonomyCode4}," +
                $"{HealthCareProviderTaxonomyCode5}," +
                $"{HealthCareProviderTaxonomyCode6}," +
                $"{HealthCareProviderTaxonomyCode7}," +
                $"{HealthCareProviderTaxonomyCode8}," +
                $"{HealthCareProviderTaxonomyCode9}," +
                $"{HealthCareProviderTaxonomyCode10}," +
                $"{HealthCareProviderTaxonomyCode11}," +
                $"{HealthCareProviderTaxonomyCode12}," +
                $"{HealthCareProviderTaxonomyCode13}," +
                $"{HealthCareProviderTaxonomyCode14}," +
                $"{HealthCareProviderTaxonomyCode15}," +
                $"{SanitizeForCsv(ErrorMessage)},{Success}";
        }
        /// <summary>
        /// Returns the 36 column names in the order ToCsvString writes its values, for use as the
        /// header line above those rows.
        /// </summary>
        public string GetCsvHeader()
        {
            return "InputProviderLastName, " +
                "InputProviderFirstName, " +
                "InputVendorName, " +
                "InputNpi, " +
                "InputVendorTin, " +
                "Npi, " +
                "EntryTypeCode, " +
                "ProviderOrgName, " +
                "ProviderLastName, " +
                "ProviderFirstName," +
                "ProviderNameSuffix, " +
                "ProviderCredentialText, " +
                "ProviderOtherOrganizationName, " +
                "ProviderOtherOrganizationNameTypeCode, " +
                "ProviderFirstLineBusinessMailingAddress, " +
                "ProviderBusinessMailingAddressCity," +
                "ProviderBusinessMailingAddressState, " + 
                "ProviderBusinessMailingAddressPostalCode," +
                "LastUpdateDate, " +
                "HealthCareProviderTaxonomyCode1," +
                "HealthCareProviderTaxonomyCode2, " +
                "HealthCareProviderTaxonomyCode3, " +
                "HealthCareProviderTaxonomyCode4, " +
                "HealthCareProviderTaxonomyCode5, " +
                "HealthCareProviderTaxonomyCode6, " +
                "HealthCareProviderTaxonomyCode7," +
                "HealthCareProviderTaxonomyCode8, " +
                "HealthCareProviderTaxonomyCode9, " +
                "HealthCareProviderTaxonomyCode10, " +
                "HealthCareProviderTaxonomyCode11, " +
                "HealthCareProviderTaxonomyCode12, " +
                "HealthCareProviderTaxonomyCode13, " +
                "HealthCareProviderTaxonomyCode14, " +
                "HealthCareProviderTaxonomyCode15, " +
                "ErrorMessage, " +
                "Success";
        }

        /// <summary>
        /// Fits a value into one unquoted CSV cell by deleting characters rather than escaping
        /// them. The returned text can differ from the input, so it is suited to output only and
        /// cannot be read back into the original value.
        /// </summary>
        private static string SanitizeForCsv(string input)
        {
            // Null and empty input both map to an empty string, so the Replace chain never runs on
            // null.
            if (string.IsNullOrEmpty(input))
                return string.Empty;

            // Remove commas, quotes, and newlines
            return input.Replace(",", "")
                .Replace("\"", "")
                .Replace("\n", "")
                .Replace("\r", "");
        }
    }

}

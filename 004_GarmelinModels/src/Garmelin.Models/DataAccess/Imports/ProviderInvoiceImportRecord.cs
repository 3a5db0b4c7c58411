/*
 * Holds one provider invoice row, its outcome and a claim number, and formats it as a CSV result
 * line. ToCsvString writes ten values, then the ok/errored flag, then ClaimNumber unquoted, then
 * the quoted ErrorMessage. That gives 13 fields in the same order as GetCsvHeader.
 */
using System;

namespace Garmelin.Models
{
    public class ProviderInvoiceImportRecord : IImportRecord
    {
        public string ExternalMemberId { get; set; }
        public string MemberName { get; set; }
        public string AuthorizationNumber { get; set; }
        public string ProcedureCode { get; set; }
        public string Modifier1 { get; set; }
        public float Units { get; set; }
        public DateTime? DateOfService { get; set; }
        public decimal BilledAmount { get; set; }
        public string ProviderId { get; set; }
        public string ProviderName { get; set; }
        public string StandardizedRemarkCode { get; set; }
        public string Pos { get; set; }
        public bool Success { get; set; }

        public string ErrorMessage { get; set; }
        public string ClaimNumber { get; set; }

        public string ToCsvString()
        {
            string csv = $"{ExternalMemberId},\"{MemberName}\",{AuthorizationNumber},{ProcedureCode},{Modifier1},{DateOfService:MM/dd/yyyy}," +
                $"{Units},{BilledAmount},{StandardizedRemarkCode},{Pos}";
            if (Success)
                csv += ",ok";
            else
                csv += ",errored";
            return csv + "," + ClaimNumber + ",\"" + ErrorMessage + "\"";
        }

        public string GetCsvHeader()
        {
            // These header names use underscores and shorter forms, such as MemberId for
            // ExternalMemberId, so they do not match the property names. ProviderId and
            // ProviderName have no column here and are not written by ToCsvString.
            return "MemberId,Member_Name,Auth_Number,Procedure_Code,Modifier,Date_of_Service,Units,BilledAmount,Standard_Remark_Code,POS,Status,ClaimNumber,ErrorMessage";
        }
    }
}

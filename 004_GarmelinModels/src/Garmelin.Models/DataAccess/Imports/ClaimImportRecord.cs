/*
 * Holds one claim row together with its import outcome and formats it as a CSV result line.
 * ToCsvString writes 15 values, then ok or errored, then the quoted ErrorMessage, giving 17 fields
 * in the same order as GetCsvHeader. Only MemberName, ProviderName and ErrorMessage are quoted,
 * and Success defaults to false, which reads as errored.
 */
using System;

namespace Garmelin.Models
{
    public class ClaimImportRecord : IImportRecord
    {
        public string ExternalMemberId { get; set; }
        public string MemberName { get; set; }
        public string AuthorizationNumber { get; set; }
        public string ProcedureCode { get; set; }
        public string Modifier1 { get; set; }
        public string Modifier2 { get; set; }
        public string Modifier3 { get; set; }
        public string Modifier4 { get; set; }
        public float Units { get; set; }
        public DateTime? DateOfService { get; set; }
        public decimal BilledAmount { get; set; }
        public string ProviderId { get; set; }
        public string ProviderName { get; set; }
        public string PlaceOfServiceCode { get; set; }
        public string StandardizedRemarkCode { get; set; }
        public bool Success { get; set; }

        public string ErrorMessage { get; set; }

        public string ToCsvString()
        {
            // DateOfService is nullable, so a missing date writes an empty field. In the
            // MM/dd/yyyy pattern, each '/' is replaced by the current culture's date separator.
            // BilledAmount and Units have no format string, so they follow the current culture.
            string csv = $"{ExternalMemberId},\"{MemberName}\",{AuthorizationNumber},{ProcedureCode},{Modifier1},{Modifier2},{Modifier3},{Modifier4},{Units},{DateOfService:MM/dd/yyyy},{BilledAmount},{StandardizedRemarkCode},{ProviderId},\"{ProviderName}\",{PlaceOfServiceCode}";
            if (Success)
                csv += ",ok";
            else
                csv += ",errored";
            return csv + ",\"" + ErrorMessage + "\"";
        }

        public string GetCsvHeader()
        {
            return "ExternalMemberId,MemberName,AuthorizationNumber,ProcedureCode,Modifier1,Modifier2,Modifier3,Modifier4,Units,DateOfService,BilledAmount,StandardizedRemarkCode,ProviderId,ProviderName,PlaceOfServiceCode,Status,ErrorMessage";
        }
    }
}

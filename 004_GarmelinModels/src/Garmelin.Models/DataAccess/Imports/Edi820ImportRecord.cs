/*
 * Holds one Edi820 import row with its outcome and warnings, and formats it as a CSV result line.
 * ToCsvString writes 13 values, then imported or errored, then ErrorMessage and Warnings, each in
 * double quotes. That gives 16 fields matching GetCsvHeader; FileDate is not written.
 */
using System;

namespace Garmelin.Models
{
    public class Edi820ImportRecord : IImportRecord
    {
        public string MedicaidId { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public decimal PaymentAmount { get; set; }
        public string Tcn { get; set; }
        public int Age { get; set; }
        public string Program { get; set; }
        public int CountyCode { get; set; }
        public string Gender { get; set; }
        public string ProviderId { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public string Warnings { get; set; }
        public DateTime FileDate { get; set; }

        public string ToCsvString()
        {
            string csv = $"{MedicaidId},{FirstName},{MiddleName},{LastName},{StartDate:MM/dd/yyyy},{EndDate:MM/dd/yyyy},{PaymentAmount},{Tcn},{Age},{Program},{CountyCode},{Gender},{ProviderId}";
            // The success label here is imported rather than ok. StartDate and EndDate are not
            // nullable, so each always prints a MM/dd/yyyy value, and a null ErrorMessage or
            // Warnings becomes an empty quoted field.
            if (Success)
                return csv + "," + "imported" + ",\"" + ErrorMessage + "\",\"" + Warnings + "\"";
            else
                return csv + "," + "errored" + ",\"" + ErrorMessage + "\",\"" + Warnings + "\"";
        }

        public string GetCsvHeader()
        {
            return "MedicaidId,FirstName,MiddleName,LastName,StartDate,EndDate,PaymentAmount,Tcn,Age,Program,CountyCode,Gender,ProviderId,Status,ErrorMessage,Warnings";
        }
    }

}

/*
 * Derives display text, a file extension and a MIME content type from a Document's Name and
 * DocDate.
 */
namespace Garmelin.Models
{
    public static class DocumentExtensions
    {
        public static string GetDisplay(this Document document)
        {
            // A null DocDate leaves a trailing space after the name; the '/' in the format becomes
            // the current culture's date separator, and month and day get no leading zero.
            return document.Name + " " + document.DocDate?.ToString("M/d/yyyy");
        }

        public static string GetExtension(this Document document)
        {
            return System.IO.Path.GetExtension(document.Name);
        }

        public static string GetContentType(this Document document)
        {
            var ext = System.IO.Path.GetExtension(document.Name);
            // The null-conditional guards against a null Name, and lower-casing lets 'Report.PDF'
            // match '.pdf' and return application/pdf.
            switch (ext?.ToLowerInvariant())
            {
                case ".pdf":
                    return "application/pdf";
                case ".txt":
                    return "text/plain";
                case ".doc":
                    return "application/msword";
                case ".docx":
                    return "application/msword";
                case ".xlsx":
                    return "application/vnd.ms-excel";
                case ".xls":
                    return "application/vnd.ms-excel";
                case ".png":
                    return "image/png";
                case ".jpg":
                    return "image/jpeg";
                case ".jpeg":
                    return "image/jpeg";
                case ".gif":
                    return "image/gif";
                // Unknown, empty or missing extensions all fall back to text/plain.
                default:
                    return "text/plain";
            }
        }
    }
}

using System.Runtime.CompilerServices;

namespace Garmelin.Models
{
    /// <summary>
    /// Stores information about the file import itself , but also stores the records of 
    /// the claims created in the file.
    /// </summary>
    public class FileImport : BaseEntity
    {
        public string FileName { get; set; }
        /// <summary>
        /// Not initialised, so this stays null until it is assigned.
        /// </summary>
        public List<IImportRecord> Records { get; set; }
        public FileImportType Type { get; set; }

    }

}

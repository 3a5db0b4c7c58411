namespace Garmelin.Models.ViewModels
{
    public class NoteExportValidationError
    {
        /// <summary>
        /// note must be non-null. A null Signer leaves SignerName null. warningOnly defaults to
        /// false, which marks the entry as an error.
        /// </summary>
        public NoteExportValidationError(Note note, string message, bool warningOnly = false)
        {
            SourceId = note.Id;
            MemberName = note.MemberInfo.FormatFullNameLastFirstId(); // store the memberName in case the note gets removed, no reason to look it up at that point.
            Date = note.NoteDate;
            SignerName = note.Signer?.Name; // again, store the signer name in case the note gets removed, no reason to look it up at that point.
            Message = message;
            WarningOnly = warningOnly;
        }

        public string SourceId { get; set; }
        public string MemberName { get; set; }
        public DateTime? Date { get; set; }
        public string SignerName { get; set; }
        public string Message { get; set; }
        public bool WarningOnly { get; set; }
    }
}

/*
 * File import search row with import type, record and success counts, creation date and file name.
 */
using System;

namespace Garmelin.Models.ViewModels
{
    public class FileImportSearchModel
    {
        public string Id { get; set; }
        public FileImportType Type { get; set; }
        public int RecordCount { get; set; }
        public int SuccessCount { get; set; }
        public DateTime CreatedDate { get; set; }
        public string FileName { get; set; }
    }
}

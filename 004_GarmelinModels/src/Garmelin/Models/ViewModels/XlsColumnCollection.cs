namespace Garmelin.Models.ViewModels
{
    /// <summary>
    /// This class represent one row of actual data in excel workbook
    /// with properties (excel columns) and corresponding values
    /// </summary>
    public class XlsColumnCollection
    {
        /// <summary>
        /// Columns is not initialized, so it is null until assigned.
        /// </summary>
        public List<XlsColumn> Columns { get; set; }
    }
}

/*
 * Pairs a column title with a cell value and, optionally, a width or number-format options for
 * spreadsheet export. The overload chosen decides whether Value keeps its original type.
 */
namespace Garmelin.Models.ViewModels
{
    public class XlsColumn
    {
        public string Title { get; set; }
        public object Value { get; set; }
        public int Width { get; set; }
        public ExcelColumnOptions Options { get; set; }

        public XlsColumn(string title, string value)
        {
            Title = title;
            Value = value;
        }

        public XlsColumn(string title, string value, int width)
        {
            Title = title;
            Value = value;
            Width = width;
        }
        /// <summary>
        /// Stores the value's string form, or null, so an int passed without a width lands here as
        /// text. The width overload below keeps the object itself.
        /// </summary>
        public XlsColumn(string title, object value)
        {
            Title = title;
            Value = value?.ToString();
        }

        public XlsColumn(string title, object value, int width)
        {
            Title = title;
            Value = value;
            Width = width; 
        }

        public XlsColumn(string title, decimal value, ExcelColumnOptions options)
        {
            Title = title;
            Value = value;
            Options = options;
        }

        public XlsColumn(string title, decimal? value, ExcelColumnOptions options)
        {
            Title = title;
            Value = value;
            Options = options;
        }
    }
}

// Stands in for Telerik UI for Blazor (not served by NuGet): what TelerikComboBox hands its OnRead handler.
using System.Collections;
using Telerik.DataSource;

namespace Telerik.Blazor.Components
{
    public class ComboBoxReadEventArgs
    {
        internal ComboBoxReadEventArgs(DataSourceRequest request) => Request = request;
        public DataSourceRequest Request { get; }
        public IEnumerable Data { get; set; }
        public int Total { get; set; }
    }
}

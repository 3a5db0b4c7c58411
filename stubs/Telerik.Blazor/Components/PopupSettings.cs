// Stands in for Telerik UI for Blazor (not served by NuGet): popup size settings of the list components.
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor.Components
{
    public class ComboBoxPopupSettings : ComponentBase
    {
        [CascadingParameter] IPopupHost Host { get; set; }
        [Parameter] public string Width { get; set; }
        protected override void OnParametersSet() => Host?.SetPopup(Width, null);
    }

    public class DropDownListPopupSettings : ComponentBase
    {
        [CascadingParameter] IPopupHost Host { get; set; }
        [Parameter] public string Height { get; set; }
        protected override void OnParametersSet() => Host?.SetPopup(null, Height);
    }

    public class MultiSelectPopupSettings : ComponentBase
    {
        [CascadingParameter] IPopupHost Host { get; set; }
        [Parameter] public string Width { get; set; }
        protected override void OnParametersSet() => Host?.SetPopup(Width, null);
    }
}

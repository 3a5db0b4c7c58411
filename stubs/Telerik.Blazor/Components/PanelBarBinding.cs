// Stands in for Telerik UI for Blazor (not served by NuGet): how TelerikPanelBar shows its items.
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor.Components
{
    public class PanelBarBinding : ComponentBase
    {
        [CascadingParameter] TelerikPanelBar PanelBar { get; set; }
        [Parameter] public RenderFragment<object> ContentTemplate { get; set; }
        [Parameter] public RenderFragment<object> HeaderTemplate { get; set; }
        [Parameter] public string IdField { get; set; }
        [Parameter] public string TextField { get; set; }

        protected override void OnParametersSet() => PanelBar?.SetBinding(this);
    }
}

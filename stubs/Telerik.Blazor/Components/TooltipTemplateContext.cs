// Stands in for Telerik UI for Blazor (not served by NuGet): what TelerikTooltip.Template receives.
namespace Telerik.Blazor.Components
{
    public class TooltipTemplateContext
    {
        public string Title { get; internal set; }
    }
}

// Stand-in for Telerik UI for Blazor (not served by NuGet): TelerikListView<TItem>, the Template once per item of Data,
// then the footer.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor.Components
{
    /// <summary>
    /// Renders one k-listview-item div per Data entry, filled by Template (nothing when Data is
    /// null), then a k-listview-footer div only when Footer or FooterTemplate is set.
    /// </summary>
    public class TelerikListView<TItem> : ComponentBase
    {
        [Parameter] public string Class { get; set; }
        [Parameter] public IEnumerable<TItem> Data { get; set; }
        [Parameter] public RenderFragment Footer { get; set; }
        [Parameter] public RenderFragment FooterTemplate { get; set; }
        [Parameter] public string Height { get; set; }
        [Parameter] public RenderFragment<TItem> Template { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(2, "class", ("k-listview " + Class).Trim());
            if (Height != null) b.AddAttribute(3, "style", $"height:{Height};overflow:auto");
            b.OpenElement(4, "div");
            b.AddAttribute(5, "class", "k-listview-content");
            foreach (var item in Data ?? Enumerable.Empty<TItem>())
            {
                b.OpenElement(6, "div");
                b.AddAttribute(7, "class", "k-listview-item");
                b.AddContent(8, Template?.Invoke(item));
                b.CloseElement();
            }
            b.CloseElement();
            if (Footer != null || FooterTemplate != null)
            {
                b.OpenElement(9, "div");
                b.AddAttribute(10, "class", "k-listview-footer");
                b.AddContent(11, FooterTemplate);
                b.AddContent(12, Footer);
                b.CloseElement();
            }
            b.CloseElement();
        }
    }
}

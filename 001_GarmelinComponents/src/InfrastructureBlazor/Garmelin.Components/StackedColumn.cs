/*
 * Renders a labelled field inside a "col" div wrapped around a "stacked-field" div, or nothing at
 * all when Visible is false. The label div appears only when Label passes IsNotNullOrEmpty. The
 * value div appears only when ChildContent is not null, so a column can show a label alone.
 */
using Garmelin.Common.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Garmelin.Components
{
    public class StackedColumn : ComponentBase
    {
        [Parameter]
        public string Label { get; set; }
        [Parameter]
        public RenderFragment ChildContent { get; set; }
        [Parameter]
        public bool Visible { get; set; } = true;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (Visible)
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "col");
                __builder.OpenElement(2, "div");
                __builder.AddAttribute(3, "class", "stacked-field");
                if (Label.IsNotNullOrEmpty())
                {
                    __builder.OpenElement(4, "div");
                    __builder.AddAttribute(5, "class", "label");
                    // The label is kept on a single line and never wraps inside a narrow column.
                    __builder.AddAttribute(6, "style", "white-space: nowrap;");
                    __builder.AddContent(7, Label);
                    __builder.CloseElement();
                }
                if (ChildContent is not null)
                {
                    __builder.OpenElement(8, "div");
                    __builder.AddAttribute(9, "class", "value");
                    __builder.AddContent(10, ChildContent);
                    __builder.CloseElement();
                }
                // Closes the stacked-field div first and then the outer col div, matching the
                // order in which they were opened.
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
    }
}

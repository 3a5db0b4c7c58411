/*
 * Renders a "stacked-field" div with an optional label div and a value div, or nothing when
 * Visible is false. Label text takes priority over LabelContent: with Label "Name", LabelContent
 * is ignored, and it is used only when Label is null or empty. The value div is always emitted,
 * even when ChildContent is null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Garmelin.Components
{
    public class StackedEditField : ComponentBase
    {
        [Parameter]
        public string Label { get; set; }
        [Parameter]
        public RenderFragment ChildContent { get; set; }
        [Parameter]
        public RenderFragment LabelContent { get; set; }
        [Parameter]
        public bool Visible { get; set; } = true;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (Visible)
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "stacked-field");
                // An empty Label counts the same as a missing one, so passing "" lets LabelContent
                // render instead.
                if (!string.IsNullOrEmpty(Label))
                {
                    __builder.OpenElement(2, "div");
                    __builder.AddAttribute(3, "class", "label");
                    __builder.AddContent(4, Label);
                    __builder.CloseElement();
                }
                else if (LabelContent is not null)
                {
                    __builder.OpenElement(5, "div");
                    __builder.AddAttribute(6, "class", "label");
                    __builder.AddContent(7, LabelContent);
                    __builder.CloseElement();
                }
                // Unlike StackedColumn, there is no null check here, so an empty value div is
                // still rendered.
                __builder.OpenElement(8, "div");
                __builder.AddAttribute(9, "class", "value");
                __builder.AddContent(10, ChildContent);
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
    }
}

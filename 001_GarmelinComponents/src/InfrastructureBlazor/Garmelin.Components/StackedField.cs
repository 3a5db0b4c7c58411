/*
 * Renders a stacked label and value field whose value part can optionally be collapsed. With
 * Collapsible set, clicking the label flips the private isCollapsed flag, swaps the chevron icon
 * and removes or restores the value div. Without it, the field renders as a plain label and value.
 * isCollapsed is seeded from Collapsed only once, in OnInitialized, so after the first render the
 * component owns that state and later changes to Collapsed from a parent have no effect.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;

namespace Garmelin.Components
{
    public class StackedField : ComponentBase
    {
        [Parameter]
        public string Label { get; set; }

        [Parameter]
        public bool Collapsible { get; set; }

        [Parameter]
        public bool Collapsed { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public bool Visible { get; set; } = true;

        /// <summary>
        /// Holds the current open or closed state; the click handler changes it and rendering reads
        /// it.
        /// </summary>
        private bool isCollapsed;

        protected override void OnInitialized()
        {
            // Copies the starting state once; OnParametersSet is not overridden, so this value is
            // not taken again.
            isCollapsed = Collapsed;
            base.OnInitialized();
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (Visible)
            {
                // The two branches use separate sequence numbers (0 to 12 and 13 to 20), so the
                // renderer treats switching Collapsible as different content rather than matching
                // elements across branches.
                if (Collapsible)
                {
                    // Render with collapsible functionality
                    __builder.OpenElement(0, "div");
                    __builder.AddAttribute(1, "class", "stacked-field");

                    // Render label with collapsible indicator and caret
                    if (!string.IsNullOrEmpty(Label))
                    {
                        // The toggle is attached only to this label div; without a Label there is
                        // nothing to click, so the initial collapsed state then stays as it was.
                        __builder.OpenElement(2, "div");
                        __builder.AddAttribute(3, "class", "label");
                        __builder.AddAttribute(4, "style", "cursor: pointer");
                        // Built with this as the receiver, so the component re-renders after the
                        // flag flips and the icon and value update.
                        __builder.AddAttribute(5, "onclick", EventCallback.Factory.Create(this, () => isCollapsed = !isCollapsed));
                        __builder.AddContent(6, Label);
                        __builder.AddMarkupContent(7, "\n                    ");

                        // Display the appropriate caret based on collapsed state
                        __builder.OpenComponent<TelerikSvgIcon>(8);
                        // Collapsed shows ChevronRight and expanded shows ChevronDown.
                        __builder.AddComponentParameter(9, nameof(TelerikSvgIcon.Icon),
                            isCollapsed ? SvgIcon.ChevronRight : SvgIcon.ChevronDown);

                        __builder.CloseComponent(); // End of TelerikSvgIcon component
                        __builder.CloseElement(); // End of label div
                    }

                    // Render the value container only if not collapsed
                    if (!isCollapsed)
                    {
                        // When collapsed, the value div is left out of the render tree rather than
                        // hidden, so components inside ChildContent are removed and rebuilt when
                        // the field is reopened, losing their state.
                        __builder.OpenElement(10, "div");
                        __builder.AddAttribute(11, "class", "value");
                        __builder.AddContent(12, ChildContent);
                        __builder.CloseElement();
                    }

                    __builder.CloseElement();
                }
                else
                {
                    // Render as normal without collapsible functionality
                    __builder.OpenElement(13, "div");
                    // The non-collapsible path ignores Collapsed entirely and always emits the
                    // value div, even when ChildContent is null.
                    __builder.AddAttribute(14, "class", "stacked-field");

                    if (!string.IsNullOrEmpty(Label))
                    {
                        __builder.OpenElement(15, "div");
                        __builder.AddAttribute(16, "class", "label");
                        __builder.AddContent(17, Label);
                        __builder.CloseElement();
                    }

                    __builder.OpenElement(18, "div");
                    __builder.AddAttribute(19, "class", "value");
                    __builder.AddContent(20, ChildContent);
                    __builder.CloseElement();

                    __builder.CloseElement();
                }
            }
        }
    }
}

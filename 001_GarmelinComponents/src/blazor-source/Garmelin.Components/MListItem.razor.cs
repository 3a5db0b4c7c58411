/*
 * Renders its child content inside an li element with an optional CSS class, but only when the
 * inherited HasAccess check passes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Garmelin.Components
{
    public class MListItem : SecureComponentBase
    {
        [Parameter] public string? Class { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // When HasAccess is false, nothing is emitted, not even an empty li.
            if (HasAccess)
            {
                builder.OpenElement(0, "li");
                builder.AddAttribute(1, "class", Class);
                builder.AddContent(2, ChildContent);
                builder.CloseElement();
            }
        }
    }
}

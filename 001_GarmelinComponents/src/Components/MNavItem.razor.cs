/*
 * Renders a navigation link with an optional icon, but only when the inherited HasAccess check
 * passes. The link is a NavLink component whose child content holds the icon span followed by the
 * text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace Garmelin.Components;

public class MNavItem : SecureComponentBase
{
    [Parameter]
    public string Href { get; set; }

    [Parameter]
    public string Text { get; set; }
    
    [Parameter]
    public string IconClass { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // When access is denied the render tree stays empty, so the item is absent from the
        // navigation, not merely disabled.
        if (!HasAccess)
        {
            return;
        }

        builder.OpenComponent<NavLink>(0);
        builder.AddAttribute(1, "class", "nav-link");
        builder.AddAttribute(2, "href", Href);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            // A null IconClass leaves out the whole span, and the text is still rendered after it.
            if (IconClass != null)
            {
                content.OpenElement(0, "span");
                content.AddAttribute(1, "class", "oi " + IconClass);
                content.AddAttribute(2, "aria-hidden", "true");
                content.AddAttribute(3, "style", "color: white;");
                content.AddAttribute(4, "b-fgav9rhcik");
                content.CloseElement();
            }
            content.AddContent(5, Text);
        }));
        builder.CloseComponent();
    }
}

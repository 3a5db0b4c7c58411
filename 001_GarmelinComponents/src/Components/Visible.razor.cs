/*
 * Renders its child content only while IsVisible is true; when it is false, the content is left
 * out of the render tree entirely.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Garmelin.Components;

public class Visible : ComponentBase
{
    [Parameter]
    public bool IsVisible { get; set; }
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (IsVisible)
        {
            builder.AddContent(0, ChildContent);
        }
    }
}

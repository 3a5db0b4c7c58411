/*
 * Renders validation messages as an unordered list, one item per message, and renders nothing at
 * all when the list is empty.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Garmelin.Components;

public class Alert : ComponentBase
{
    [Parameter]
    public List<string> ValidationMessages { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // ValidationMessages must not be null, since Count is read directly; an empty list skips
        // the ul entirely.
        if (ValidationMessages.Count > 0)
        {
            __builder.OpenElement(0, "ul");
            __builder.AddAttribute(1, "class", "validation-errors");
            foreach (string message in ValidationMessages)
            {
                __builder.OpenElement(2, "li");
                __builder.AddAttribute(3, "class", "validation-message");
                __builder.AddContent(4, message);
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }
    }
}

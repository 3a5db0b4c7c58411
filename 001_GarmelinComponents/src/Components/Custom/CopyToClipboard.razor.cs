/*
 * Renders a borderless copy-icon button that sends Text to a JavaScript function named
 * clipboardCopy.copyText and then shows a success notification. The wrapping span stops the click
 * from propagating and suppresses its default action. This lets the button sit inside clickable
 * rows or links without also triggering them.
 */
using Telerik.SvgIcons;
using Telerik.Blazor.Components;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Garmelin.Components;

public class CopyToClipboard : ComponentBase
{
    [Inject] NotificationService NotificationService { get; set; }
    [Inject] IJSRuntime JSRuntime { get; set; }
    [Parameter] public string Text { get; set; }
    [Parameter] public string Title { get; set; } = "Copy to clipboard";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddEventStopPropagationAttribute(1, "onclick", true);
        builder.AddEventPreventDefaultAttribute(2, "onclick", true);
        builder.OpenComponent<TelerikButton>(3);
        builder.AddComponentParameter(4, "Icon", SvgIcon.Copy);
        builder.AddComponentParameter(5, "Class", "borderless-icon-button");
        builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CopyTextToClipboard));
        builder.AddComponentParameter(7, "Title", Title);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private async Task CopyTextToClipboard()
    {
        await JSRuntime.InvokeVoidAsync("clipboardCopy.copyText", Text);
        // Runs only after the interop call completes; if the JavaScript call throws, no
        // notification is shown.
        NotificationService.Show("Text copied to clipboard!", "success");
    }
}

/*
 * Replaces the default error boundary UI. Child content renders until an exception is caught.
 * After that, ErrorContent wins if it is supplied, and a RedirectException shows only
 * "Redirecting..." while JavaScript navigates. Any other exception gets a reload button plus a
 * toggle that lists every exception caught since the last Recover. Non-redirect exceptions are
 * sent to the server's ClientLogEvent endpoint before the base error handling runs.
 */
using System.Net.Http.Json;
using Garmelin.Common;
using Garmelin.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace Garmelin.Components;

public class CustomErrorBoundary : ErrorBoundary
{
    [Inject] IJSRuntime JsRuntime { get; set; }
    [Inject] NavigationManager NavManager { get; set; }
    [Inject] HttpClient HttpClient { get; set; }
    [Inject] ILogger<CustomErrorBoundary> Logger { get; set; }

    /// <summary>
    /// Collects every exception passed to OnErrorAsync, redirects included, until Recover clears
    /// it.
    /// </summary>
    private List<Exception> receivedExceptions = new();

    /// <summary>
    /// Flipped by the "..." button; it only controls whether the exception list is drawn.
    /// </summary>
    private bool showDetail;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (CurrentException == null)
        {
            builder.AddContent(0, ChildContent);
            return;
        }
        if (ErrorContent != null)
        {
            builder.AddContent(1, ErrorContent(CurrentException));
            return;
        }
        if (CurrentException is RedirectException)
        {
            builder.AddContent(2, "Redirecting...");
            return;
        }

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "alert alert-danger");
        builder.AddMarkupContent(5, "An error has occurred. Please ");
        // A plain browser onclick in raw markup, not a Blazor event handler, so it reloads the
        // page without going through the component.
        builder.AddMarkupContent(6, "<button onclick=\"window.location.reload(true)\" class=\"k-button\" style=\"color: red;\"><span class=\"k-icon k-i-reload\"></span>Reload</button><br>");
        builder.OpenElement(7, "div");
        builder.OpenElement(8, "button");
        builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => showDetail = !showDetail));
        builder.AddAttribute(10, "class", "k-button");
        builder.AddAttribute(11, "style", "color: red;");
        builder.AddMarkupContent(12, "<span class=\"k-icon .k-i-more-horizontal\">...</span>");
        builder.CloseElement();
        builder.CloseElement();
        if (showDetail)
        {
            foreach (var receivedException in receivedExceptions)
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "received-exception");
                builder.AddAttribute(15, "style", "background-color: rgba(255,255,255,0.3); margin: 0.5rem; padding: 0.5rem;");
                // This is the render time, not the time of the exception, so it changes on every
                // re-render.
                builder.AddContent(16, DateTime.UtcNow);
                builder.AddContent(17, " - ");
                builder.AddContent(18, receivedException.Message);
                builder.AddMarkupContent(19, " <br>");
                builder.AddContent(20, receivedException.StackTrace);
                builder.CloseElement();
            }
        }
        builder.CloseElement();
    }

    protected override async Task OnErrorAsync(Exception exception)
    {
        receivedExceptions.Add(exception);

        if (exception is RedirectException redirect)
        {
            await JsRuntime.InvokeVoidAsync("redirect", redirect.Url);
        }
        else
        {
            await LogException(exception);
        }
        // The redirect or log call is awaited first; StateHasChanged then re-renders so the error
        // UI replaces the child content.
        await base.OnErrorAsync(exception);
        StateHasChanged();
    }

    private async Task LogException(Exception exception)
    {
        try
        {
            // Everything in the try block, including building the model, is caught below, so a
            // failed log call does not escape OnErrorAsync.
            var model = new ClientLogEvent
            {
                ExceptionMessage = exception.Message,
                StackTrace = exception.StackTrace,
                InnerExceptionMessage = exception.InnerException?.Message,
                CurrentPath = NavManager.Uri.ToString()
            };
            var content = JsonContent.Create(model);
            var response = await HttpClient.PutAsync("System/ClientLogEvent", content);
            Logger.LogInformation(response.Content.ToString());
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Error sending ClientLogEvent");
        }
    }

    /// <summary>
    /// The method is declared with new rather than override, so a caller holding this component as
    /// ErrorBoundary reaches base.Recover directly and the list is not cleared.
    /// </summary>
    public new void Recover()
    {
        receivedExceptions.Clear();
        base.Recover();
    }
}

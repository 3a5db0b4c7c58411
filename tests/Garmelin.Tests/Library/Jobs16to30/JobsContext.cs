using AngleSharp.Dom;
using Bunit;
using Garmelin.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Garmelin.Tests.Library.Jobs16to30;

// What L16–L30 need beyond LibraryTestContext: clicks that wait for their element, Telerik pickers as a user works them,
// a host that saves the member (the library's dialogs edit in place and leave the save to their page).
public abstract class JobsContext(string email = LibraryTestContext.Helen) : LibraryTestContext(email)
{
    /// <summary>Member as the API returns it and the host's save of it (PUT Member), for ChangeConfirmed.</summary>
    protected (Member member, Func<Task> save) Saving(string id)
    {
        var member = Get<Member>(id);
        return (member, () => ApiService.PutAsync(member));
    }

    /// <summary>From now on the injected HttpClient records each request ("METHOD /path body") before the stand-in answers it.</summary>
    protected List<string> RecordRequests()
    {
        var requests = new List<string>();
        Services.AddSingleton(Api.CreateDefaultClient(new Uri("http://localhost/api/"), new Recorder(requests)));
        return requests;
    }

    sealed class Recorder(List<string> requests) : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
        {
            // A request without content is recorded with an empty body, which leaves a trailing
            // space.
            var body = request.Content == null ? "" : await request.Content.ReadAsStringAsync(token);
            // Requests from several components can be in flight at once, so adds to the shared
            // list are serialized.
            lock (requests) requests.Add($"{request.Method} {request.RequestUri!.AbsolutePath} {body}");
            return await base.SendAsync(request, token);
        }
    }

    /// <summary>Clicks without waiting for the handler: it waits on a dialog of the DialogFactory (confirm, alert).</summary>
    protected static void Start(Func<IElement> find) => Fire(find, e => { _ = e.ClickAsync(new()); return Task.CompletedTask; });

    /// <summary>Types the text as a browser reports it: input (when listened to), then change.</summary>
    protected static void Type(Func<IElement> input, string text)
    {
        // bUnit refuses to trigger an event that no handler listens to, so each event is raised
        // only where the element carries its handler.
        Fire(input, e => e.HasAttribute("blazor:oninput") ? e.InputAsync(new() { Value = text }) : Task.CompletedTask);
        Fire(input, e => e.HasAttribute("blazor:onchange") ? e.ChangeAsync(new() { Value = text }) : Task.CompletedTask);
    }

    /// <summary>The button holding this Telerik icon (k-svg-i-{name}).</summary>
    protected static IElement Icon(IElement scope, string name) => scope.QuerySelector(".k-svg-i-" + name)?.Closest("button");

    /// <summary>Opens the drop-down list and picks the item with this text.</summary>
    protected static void Pick(Func<IElement> dropDown, string item)
    {
        // The list items are rendered only once the popup is open, so the item lookup has to come
        // after this click.
        Fire(() => dropDown().QuerySelector("button.k-input-inner"));
        Fire(() => dropDown().QuerySelectorAll("li.k-list-item").FirstOrDefault(li => li.TextContent.Trim() == item));
    }

    /// <summary>The value part of the (last) stacked field with this label.</summary>
    protected static IElement Value<T>(IRenderedComponent<T> cut, string label) where T : IComponent =>
        cut.FindAll(".stacked-field").Last(f => f.QuerySelector(".label")?.TextContent.Trim() == label).QuerySelector(".value");

    /// <summary>The data rows within the element (a grid, a window).</summary>
    protected static List<IElement> RowsOf(IElement scope) => scope.QuerySelectorAll("tr.k-master-row").ToList();

    /// <summary>The row's cells as shown: white space runs made single spaces, icon glyphs left out.</summary>
    protected static List<string> Cells(IElement row) => row.Children.Select(c => System.Text.RegularExpressions.Regex.Replace(
        string.Concat(c.Descendants<IText>().Where(t => t.ParentElement?.ClassList.Contains("k-icon") != true).Select(t => t.Data)), @"\s+", " ").Trim()).ToList();
}

using System.Security.Claims;
using System.Text.Json;
using System.Text.RegularExpressions;
using AngleSharp.Dom;
using Blazored.SessionStorage;
using Bunit;
using Bunit.TestDoubles;
using Garmelin.Services;
using Garmelin.Tests.Portal;
using Garmelin.Tests.Services;
using GarmelinApi;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Telerik.Blazor.Components;

namespace Garmelin.Tests.Library;

// The library host of DESIGN.md over a fresh stand-in API per test (PortalApi, admin side under http://localhost/api/):
// IApiService → ApiService (default HttpClient + "AnonymousClient"), IStateService → StateService, AuthenticationService,
// NotificationService, ValidationService, session storage in memory, a staff AppUser signed in (preferred_username = email),
// JS interop loose. Host renders the component inside TelerikRootComponent (DialogFactory cascades) after StateService.InitAsync.
public abstract class LibraryTestContext : BunitContext
{
    public const string Helen = "helen.carter@garmelin.example";   // AppUser appuser-1, RN, case manager
    public const string James = "james.okafor@garmelin.example";   // AppUser appuser-2, social worker

    protected PortalApi Api { get; }
    protected JsonStore Store => Api.Store;
    protected FakeSessionStorage Session { get; } = new();
    protected BunitAuthorizationContext Auth { get; }
    protected HttpClient Http { get; }
    protected NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();
    protected IStateService State => Services.GetRequiredService<IStateService>();
    protected NotificationService Notifications => Services.GetRequiredService<NotificationService>();
    /// <summary>The host's ApiService, e.g. to load a dialog's model and to save it on ChangeConfirmed as the host does.</summary>
    protected IApiService ApiService => Services.GetRequiredService<IApiService>();

    private bool _initialized;

    protected LibraryTestContext(string email = Helen, bool pace = false)
    {
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        Api = new PortalApi(pace);
        var options = new WebApplicationFactoryClientOptions { BaseAddress = new Uri("http://localhost/api/"), AllowAutoRedirect = false };
        Http = Api.CreateClient(options);
        Services.AddSingleton(Http);
        Services.AddSingleton<IHttpClientFactory>(new FakeClientFactory(Api.CreateClient(options)));
        Services.AddScoped<NotificationService>();
        Services.AddScoped<IApiService, ApiService>();
        Services.AddScoped<IStateService, StateService>();
        Services.AddScoped<AuthenticationService>();
        Services.AddScoped<ValidationService>();
        var session = new SessionStorageService(Session);
        Services.AddSingleton<ISessionStorageService>(session);
        Services.AddSingleton<ISyncSessionStorageService>(session);
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().Build());
        Services.AddTelerikBlazor();
        Auth = AddAuthorization();
        JSInterop.Mode = JSRuntimeMode.Loose;
        if (email != null) SignIn(email);
    }

    /// <summary>Signs in as the sign-in server would for this staff email: preferred_username and name claims; the default HttpClient
    /// carries an access token naming the email (the stand-in reads the caller from it).</summary>
    protected void SignIn(string email)
    {
        var user = Store.All("AppUser").FirstOrDefault(u => string.Equals(Js.Str(u["email"]), email, StringComparison.OrdinalIgnoreCase));
        var name = user == null ? email : $"{Js.Str(user["firstName"])} {Js.Str(user["lastName"])}";
        Auth.SetAuthorized(name);
        Auth.SetClaims(new Claim("preferred_username", email), new Claim("name", name));
        string Part(object o) => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(JsonSerializer.Serialize(o))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        Http.DefaultRequestHeaders.Authorization = new("Bearer", $"{Part(new { alg = "none" })}.{Part(new { email, preferred_username = email, name })}.test");
    }

    /// <summary>Renders the component as a host would: StateService.InitAsync() once (settings, permissions), then the component
    /// inside TelerikRootComponent. Cascading values (Member, Enrollment...) go in the parameters: p.AddCascadingValue(member).
    /// The component itself: cut.FindComponent&lt;T&gt;(); its markup is the root's (dialogs of the DialogFactory too).</summary>
    protected IRenderedComponent<TelerikRootComponent> Host<T>(Action<ComponentParameterCollectionBuilder<T>> parameters = null) where T : IComponent
    {
        Init();
        // bunit's fragment with cascading values can render only once: Once keeps it from rendering again when the root re-renders.
        return Render<TelerikRootComponent>(p => p.AddChildContent<Once>(o => o.Add(x => x.Content, parameters ?? (_ => { }))));
    }

    /// <summary>StateService.InitAsync() as the host calls it on start; Host does it on first use.</summary>
    protected void Init()
    {
        if (_initialized) return;
        State.InitAsync().GetAwaiter().GetResult();
        _initialized = true;
    }

    /// <summary>A stored document read into a model (by the store's JSON, web casing); type name = the model's class name unless given.</summary>
    protected T Stored<T>(string id, string type = null) =>
        Store.Find(type ?? typeof(T).Name, id) is { } doc ? doc.Deserialize<T>(Js.Web) : default;

    /// <summary>The model as the API returns it (GET {Type}/{id} through ApiService), e.g. to pass as a dialog's parameter.</summary>
    protected T Get<T>(string id) where T : class =>
        ApiService.GetAsync<T>(id).GetAwaiter().GetResult();

    /// <summary>Waits until the action can run (its elements are there), then runs it on the renderer's dispatcher.</summary>
    protected static void Act<T>(IRenderedComponent<T> cut, Action action) where T : IComponent =>
        cut.WaitForAssertion(() => cut.InvokeAsync(action).GetAwaiter().GetResult());

    /// <summary>Polls the assertion until it passes (10 s): for what the host's handlers store after the last render.</summary>
    protected static void Eventually(Action assertion)
    {
        for (var until = DateTime.Now.AddSeconds(10); ; Thread.Sleep(20))
            try { assertion(); return; }
            catch (Exception) when (DateTime.Now < until) { }
    }

    protected static T Eventually<T>(Func<T> value)
    {
        for (var until = DateTime.Now.AddSeconds(10); ; Thread.Sleep(20))
            try { return value(); }
            catch (Exception) when (DateTime.Now < until) { }
    }

    /// <summary>The element's text with its white space runs made single spaces.</summary>
    protected static string Text(IElement element) => Regex.Replace(element.TextContent, @"\s+", " ").Trim();

    /// <summary>The open window (k-window) whose title contains this text (the last one when several).</summary>
    protected static IElement Window<T>(IRenderedComponent<T> cut, string title) where T : IComponent =>
        cut.FindAll(".k-window").Last(w => w.QuerySelector(".k-window-title")?.TextContent.Contains(title) == true);

    /// <summary>The button whose text (its icon aside) or title is this, in the whole markup or within an element (a window).</summary>
    protected static IElement Button<T>(IRenderedComponent<T> cut, string textOrTitle) where T : IComponent => FirstButton(cut.FindAll("button"), textOrTitle);

    protected static IElement Button(IElement scope, string textOrTitle) => FirstButton(scope.QuerySelectorAll("button"), textOrTitle);

    private static IElement FirstButton(IEnumerable<IElement> buttons, string textOrTitle) =>
        buttons.First(b => b.GetAttribute("title") == textOrTitle
            || string.Concat(b.ChildNodes.Where(n => n is not IElement e || !e.ClassList.Contains("k-icon")).Select(n => n.TextContent)).Trim() == textOrTitle);

    /// <summary>The button showing this icon (SvgIcon name, e.g. "save", "trash", "pencil"), e.g. a WindowAction.</summary>
    protected static IElement IconButton(IParentNode scope, string icon) =>
        scope.QuerySelectorAll("button").First(b => b.QuerySelector(".k-svg-i-" + icon) != null);

    /// <summary>The value part of the StackedField / StackedEditField with this label (the first one).</summary>
    protected static IElement Field(IParentNode scope, string label) => FirstField(scope.QuerySelectorAll(".stacked-field"), label);

    protected static IElement Field<T>(IRenderedComponent<T> cut, string label) where T : IComponent => FirstField(cut.FindAll(".stacked-field"), label);

    private static IElement FirstField(IEnumerable<IElement> fields, string label) =>
        fields.First(f => f.QuerySelector(".label")?.TextContent.Trim() == label).QuerySelector(".value");

    /// <summary>Picks the item with this text in a TelerikDropDownList or TelerikComboBox (the element or the one inside it):
    /// opens its popup and clicks the item.</summary>
    protected static void Pick<T>(IRenderedComponent<T> cut, Func<IElement> picker, string itemText) where T : IComponent
    {
        Act(cut, () =>
        {
            var p = picker();
            var list = p.Matches(".k-dropdownlist, .k-combobox") ? p : p.QuerySelector(".k-dropdownlist, .k-combobox");
            list.QuerySelector(list.ClassList.Contains("k-combobox") ? "button.k-input-button" : "button.k-input-inner").Click();
        });
        Act(cut, () =>
        {
            var p = picker();
            var list = p.Matches(".k-dropdownlist, .k-combobox") ? p : p.QuerySelector(".k-dropdownlist, .k-combobox");
            list.QuerySelectorAll("li.k-list-item").First(li => li.TextContent.Trim() == itemText).Click();
        });
    }

    /// <summary>The grid whose toolbar holds this text; its own data rows; the first row holding a text.</summary>
    protected static IElement Grid<T>(IRenderedComponent<T> cut, string toolbarText) where T : IComponent =>
        cut.FindAll(".k-grid-toolbar").First(t => t.TextContent.Contains(toolbarText)).Closest(".k-grid");

    protected static List<IElement> Rows(IElement grid) =>
        grid.QuerySelectorAll("tr.k-master-row").Where(r => r.Closest(".k-grid").Equals(grid)).ToList();

    protected static IElement Row(IElement grid, string text) => Rows(grid).First(r => r.TextContent.Contains(text));

    /// <summary>Renders its content on the first render only (the hosted component re-renders itself).</summary>
    private sealed class Once : ComponentBase
    {
        private bool _rendered;
        [Parameter] public RenderFragment Content { get; set; }
        protected override bool ShouldRender() => !_rendered;
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            _rendered = true;
            builder.AddContent(0, Content);
        }
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        Api.Dispose();
    }
}

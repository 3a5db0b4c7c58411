using System.Text.Json;
using AngleSharp.Dom;
using Bunit;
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

// The README's library host over a fresh stand-in API per test (PortalApi, admin side under http://localhost/api/):
// IApiService → ApiService (default HttpClient + "AnonymousClient"), IStateService → StateService, AuthenticationService,
// NotificationService, ValidationService, session storage in memory, a staff AppUser signed in (preferred_username = email),
// JS interop loose. Host renders the component inside TelerikRootComponent (DialogFactory cascades) after StateService.InitAsync.
public abstract class LibraryTestContext : ApiTestContext
{
    public const string Helen = "helen.carter@garmelin.example";   // AppUser appuser-1, RN, case manager
    public const string James = "james.okafor@garmelin.example";   // AppUser appuser-2, social worker

    protected NotificationService Notifications => Services.GetRequiredService<NotificationService>();
    /// <summary>The host's ApiService, e.g. to load a dialog's model and to save it on ChangeConfirmed as the host does.</summary>
    protected IApiService ApiService => Services.GetRequiredService<IApiService>();

    private bool _initialized;

    protected LibraryTestContext(string email = Helen, bool pace = false) : base(pace)
    {
        // The trailing slash on the base address matters: relative paths like "Member/1" then
        // resolve under /api/, and without it Uri resolution would drop the "api" segment. With
        // auto-redirect off, a redirect comes back as the response instead of being followed.
        var options = new WebApplicationFactoryClientOptions { BaseAddress = new Uri("http://localhost/api/"), AllowAutoRedirect = false };
        Http = Api.CreateClient(options);
        Services.AddSingleton(Http);
        // This is a second client, separate from Http, so the Authorization header that SignIn
        // sets on Http is not on it.
        Services.AddSingleton<IHttpClientFactory>(new FakeClientFactory(Api.CreateClient(options)));
        Services.AddScoped<NotificationService>();
        Services.AddScoped<IApiService, ApiService>();
        Services.AddScoped<IStateService, StateService>();
        Services.AddScoped<AuthenticationService>();
        Services.AddScoped<ValidationService>();
        AddSessionStorage();
        // The configuration is empty, so every key the services read comes back null.
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().Build());
        Services.AddTelerikBlazor();
        Auth = AddAuthorization();
        // In loose mode, JS calls that no test planned return default values instead of failing
        // the render.
        JSInterop.Mode = JSRuntimeMode.Loose;
        // A null email leaves Http without an Authorization header, so its requests go out
        // anonymous.
        if (email != null) SignIn(email);
    }

    /// <summary>Signs in as the sign-in server would for this staff email: preferred_username and name claims; the default HttpClient
    /// carries an access token naming the email (the stand-in reads the caller from it).</summary>
    protected void SignIn(string email)
    {
        // This replaces any earlier header, so calling SignIn again switches the caller for all
        // later requests made through Http.
        Http.DefaultRequestHeaders.Authorization = new("Bearer", Authorize("AppUser", email));
    }

    /// <summary>Renders the component as a host would: StateService.InitAsync() once (settings, permissions), then the component
    /// inside TelerikRootComponent. Cascading values (Member, Enrollment...) go in the parameters: p.AddCascadingValue(member).
    /// The component itself: cut.FindComponent&lt;T&gt;(); its markup is the root's (dialogs of the DialogFactory too).</summary>
    protected IRenderedComponent<TelerikRootComponent> Host<T>(Action<ComponentParameterCollectionBuilder<T>> parameters = null) where T : IComponent
    {
        // State is loaded before the first render, so the component sees settings and permissions
        // from the start.
        Init();
        // bunit's fragment with cascading values can render only once: Once keeps it from rendering again when the root re-renders.
        return Render<TelerikRootComponent>(p => p.AddChildContent<Once>(o => o.Add(x => x.Content, parameters ?? (_ => { }))));
    }

    /// <summary>StateService.InitAsync() as the host calls it on start; Host does it on first use.</summary>
    protected void Init()
    {
        // Repeated Host calls in one test reuse the state loaded the first time.
        if (_initialized) return;
        // This blocks until the async load is done, because the render that follows is
        // synchronous.
        State.InitAsync().GetAwaiter().GetResult();
        _initialized = true;
    }

    /// <summary>A stored document read into a model (by the store's JSON, web casing); type name = the model's class name unless given.</summary>
    protected T Stored<T>(string id, string type = null) =>
        Store.Find(type ?? typeof(T).Name, id) is { } doc ? doc.Deserialize<T>(Js.Web) : default;

    /// <summary>The model as the API returns it (GET {Type}/{id} through ApiService), e.g. to pass as a dialog's parameter.</summary>
    protected T Get<T>(string id) where T : class =>
        ApiService.GetAsync<T>(id).GetAwaiter().GetResult();

    /// <summary>The open window (k-window) whose title contains this text (the last one when several).</summary>
    protected static IElement Window<T>(IRenderedComponent<T> cut, string title) where T : IComponent =>
        cut.FindAll(".k-window").Last(w => w.QuerySelector(".k-window-title")?.TextContent.Contains(title) == true);

    /// <summary>The button showing this icon (SvgIcon name, e.g. "save", "trash", "pencil"), e.g. a WindowAction.</summary>
    protected static IElement IconButton(IParentNode scope, string icon) =>
        scope.QuerySelectorAll("button").First(b => b.QuerySelector(".k-svg-i-" + icon) != null);

    /// <summary>The value part of the StackedField / StackedEditField with this label (the first one).</summary>
    protected static IElement Field(IParentNode scope, string label) => FirstField(scope.QuerySelectorAll(".stacked-field"), label);

    /// <summary>
    /// This is the same lookup over the whole rendered markup. First throws when no field has this
    /// label.
    /// </summary>
    protected static IElement Field<T>(IRenderedComponent<T> cut, string label) where T : IComponent => FirstField(cut.FindAll(".stacked-field"), label);

    /// <summary>
    /// The label is matched exactly after trimming. A field without a .value element gives null.
    /// </summary>
    private static IElement FirstField(IEnumerable<IElement> fields, string label) =>
        fields.First(f => f.QuerySelector(".label")?.TextContent.Trim() == label).QuerySelector(".value");

    /// <summary>Picks the item with this text in a TelerikDropDownList or TelerikComboBox (the element or the one inside it):
    /// opens its popup and clicks the item.</summary>
    protected static void Pick<T>(IRenderedComponent<T> cut, Func<IElement> picker, string itemText) where T : IComponent
    {
        // Opening and picking are separate steps because the list items exist only after the
        // render the click causes. The picker is looked up again because that render may replace
        // its element.
        Act(cut, () =>
        {
            var p = picker();
            var list = p.Matches(".k-dropdownlist, .k-combobox") ? p : p.QuerySelector(".k-dropdownlist, .k-combobox");
            // A combo box opens from its arrow button and a drop-down list from its inner button.
            list.QuerySelector(list.ClassList.Contains("k-combobox") ? "button.k-input-button" : "button.k-input-inner").Click();
        });
        Act(cut, () =>
        {
            var p = picker();
            var list = p.Matches(".k-dropdownlist, .k-combobox") ? p : p.QuerySelector(".k-dropdownlist, .k-combobox");
            list.QuerySelectorAll("li.k-list-item").First(li => li.TextContent.Trim() == itemText).Click();
        });
    }

    /// <summary>Types into the combo box and clicks the item with this text in its list.</summary>
    protected static void Choose(Func<IElement> comboBox, string typed, string item)
    {
        Fire(() => comboBox().QuerySelector("input"), e => e.InputAsync(new() { Value = typed }));
        // The list is read again after the input's render, when the filtered items are in the
        // markup.
        Fire(() => comboBox().QuerySelectorAll("li.k-list-item").FirstOrDefault(li => li.TextContent.Trim() == item));
    }

    /// <summary>Renders its content on the first render only (the hosted component re-renders itself).</summary>
    private sealed class Once : ComponentBase
    {
        private bool _rendered;
        [Parameter] public RenderFragment Content { get; set; }
        /// <summary>
        /// Once its first render is done, parent re-renders skip this fragment. The hosted
        /// component still re-renders on its own changes.
        /// </summary>
        protected override bool ShouldRender() => !_rendered;
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            // The flag is set before the content is added, so any render after this one is
            // refused.
            _rendered = true;
            builder.AddContent(0, Content);
        }
    }
}

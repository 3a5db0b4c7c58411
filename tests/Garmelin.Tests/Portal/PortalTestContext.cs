using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using AngleSharp.Dom;
using Blazored.SessionStorage;
using Bunit;
using Bunit.TestDoubles;
using Garmelin.ProviderClientV2;
using Garmelin.ProviderClientV2.Layout;
using Garmelin.Services;
using Garmelin.Tests.Services;
using GarmelinApi;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Garmelin.Tests.Portal;

// stubs/GarmelinApi run in-process; each instance has its own store, seeded from seed.json. Pace: the PACE plan is current.
public class PortalApi(bool pace = false) : WebApplicationFactory<GarmelinApi.Program>
{
    public JsonStore Store => Services.GetRequiredService<JsonStore>();

    protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.UseSetting("Pace", pace.ToString());
}

// The portal as Program.cs joins it, over a fresh stand-in API per test: AddPortalServices, the HttpClient on api/providerclient/
// carrying the signed-in user's token (as AuthorizationMessageHandler does), PublicClient, wwwroot/appsettings.json, session storage
// in memory, bunit's authorization (SignIn) and JS interop in loose mode (JSInterop.Invocations records downloadFileFromStream, blazorOpen, ...).
public abstract class PortalTestContext : BunitContext
{
    public const string Dana = "dana.whitfield@sunrise.example";     // every area, billing provider Sunrise
    public const string Marco = "marco.reyes@sunrise.example";       // some areas, Sunrise
    public const string Priya = "priya.natarajan@lakeside.example";  // every area, billing provider Lakeside
    public const string Tom = "tom.gale@sunrise.example";            // inactive: ProviderPortalUserExists is false

    protected PortalApi Api { get; }
    protected JsonStore Store => Api.Store;
    protected FakeSessionStorage Session { get; } = new();
    protected BunitAuthorizationContext Auth { get; }
    protected NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();
    protected IStateService State => Services.GetRequiredService<IStateService>();

    private readonly HttpClient _http;
    private readonly TokenProvider _tokens = new();

    protected PortalTestContext(bool pace = false)
    {
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        Api = new PortalApi(pace);
        var options = new WebApplicationFactoryClientOptions { BaseAddress = new Uri("http://localhost/api/providerclient/"), AllowAutoRedirect = false };
        _http = Api.CreateClient(options);
        Services.AddPortalServices();
        var session = new SessionStorageService(Session);
        Services.AddSingleton<ISessionStorageService>(session);
        Services.AddSingleton<ISyncSessionStorageService>(session);
        Services.AddSingleton(_http);
        Services.AddSingleton(new PublicClient(Api.CreateClient(options)));
        Services.AddSingleton<IAccessTokenProvider>(_tokens);
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "portal.appsettings.json")).Build());
        Auth = AddAuthorization();
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    /// <summary>Signs in as the sign-in server would for this email: preferred_username and name claims, an access token carrying the email.</summary>
    protected void SignIn(string email)
    {
        var user = Store.All("ProviderUser").FirstOrDefault(u => string.Equals(Js.Str(u["email"]), email, StringComparison.OrdinalIgnoreCase));
        var name = user == null ? email : $"{Js.Str(user["firstName"])} {Js.Str(user["lastName"])}";
        Auth.SetAuthorized(name);
        Auth.SetClaims(new Claim("preferred_username", email), new Claim("name", name));
        Auth.SetPolicies("ProviderPortalUser");
        string Part(object o) => Convert.ToBase64String(Encoding.UTF8.GetBytes(System.Text.Json.JsonSerializer.Serialize(o))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        _tokens.Token = $"{Part(new { alg = "none" })}.{Part(new { email, preferred_username = email, name })}.test";
        _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _tokens.Token);
    }

    /// <summary>Renders the page as the Router would: inside MainLayout (Telerik root, LoginDisplay, the signed-in user flow, the cascaded user),
    /// and waits until the layout has loaded the user. Sign in first.</summary>
    protected IRenderedComponent<MainLayout> RenderPage<TPage>(Action<ComponentParameterCollectionBuilder<TPage>> parameters = null) where TPage : IComponent =>
        WaitForLayout(Render<MainLayout>(p => p.Add(l => l.Body, parameters ?? (_ => { }))));

    /// <summary>Renders the portal's App (Router, AuthorizeRouteView, layouts) at this address; later NavigateTo calls change the page.</summary>
    protected IRenderedComponent<App> RenderApp(string url = "/")
    {
        Navigation.NavigateTo(url);
        return WaitForLayout(Render<App>());
    }

    /// <summary>Waits until the action can run (its elements are there), then runs it on the renderer's dispatcher, so no render
    /// (data arrives asynchronously) slips in between finding an element and firing its event. E.g. Act(cut, () => Button(cut, "Send").Click()).</summary>
    protected static void Act<T>(IRenderedComponent<T> cut, Action action) where T : IComponent =>
        cut.WaitForAssertion(() => cut.InvokeAsync(action).GetAwaiter().GetResult());

    /// <summary>The grid whose toolbar holds this text; its own data rows (not those of grids inside it); the first row holding a text.</summary>
    protected static IElement Grid<T>(IRenderedComponent<T> cut, string toolbarText) where T : IComponent =>
        cut.FindAll(".k-grid-toolbar").First(t => t.TextContent.Contains(toolbarText)).Closest(".k-grid");

    protected static List<IElement> Rows(IElement grid) =>
        grid.QuerySelectorAll("tr.k-master-row").Where(r => r.Closest(".k-grid") == grid).ToList();

    protected static IElement Row(IElement grid, string text) => Rows(grid).First(r => r.TextContent.Contains(text));

    /// <summary>The element's text with its white space runs made single spaces.</summary>
    protected static string Text(IElement element) => System.Text.RegularExpressions.Regex.Replace(element.TextContent, @"\s+", " ").Trim();

    /// <summary>The button whose text (its icon aside) or title is this.</summary>
    protected static IElement Button<T>(IRenderedComponent<T> cut, string textOrTitle) where T : IComponent =>
        cut.FindAll("button").First(b => b.GetAttribute("title") == textOrTitle
            || string.Concat(b.ChildNodes.Where(n => n is not IElement e || !e.ClassList.Contains("k-icon")).Select(n => n.TextContent)).Trim() == textOrTitle);

    private IRenderedComponent<T> WaitForLayout<T>(IRenderedComponent<T> cut) where T : IComponent
    {
        cut.WaitForState(() => !cut.FindAll("main.content > p").Any(p => p.TextContent == "Loading..."));
        return cut;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        Api.Dispose();
    }

    private sealed class TokenProvider : IAccessTokenProvider
    {
        public string Token { get; set; }

        public ValueTask<AccessTokenResult> RequestAccessToken() => new(new AccessTokenResult(
            Token == null ? AccessTokenResultStatus.RequiresRedirect : AccessTokenResultStatus.Success,
            new AccessToken { Value = Token, Expires = DateTimeOffset.Now.AddHours(1), GrantedScopes = [] }, "authentication/login", null));

        public ValueTask<AccessTokenResult> RequestAccessToken(AccessTokenRequestOptions options) => RequestAccessToken();
    }
}

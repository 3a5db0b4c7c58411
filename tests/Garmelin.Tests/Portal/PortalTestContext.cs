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
    /// <summary>
    /// Reading the factory's Services starts the in-process host if it is not running yet.
    /// </summary>
    public JsonStore Store => Services.GetRequiredService<JsonStore>();

    /// <summary>
    /// The flag reaches the API's configuration as "True" or "False". Each factory builds its own
    /// host, so the setting holds for this instance only.
    /// </summary>
    protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.UseSetting("Pace", pace.ToString());
}

// What the portal's and the library's hosts share: a fresh stand-in API per test, session storage in memory, bunit's authorization,
// and finding and working elements as a user does.
public abstract class ApiTestContext : BunitContext
{
    protected PortalApi Api { get; }
    protected JsonStore Store => Api.Store;
    protected FakeSessionStorage Session { get; } = new();
    protected BunitAuthorizationContext Auth { get; init; }
    protected HttpClient Http { get; init; }
    protected NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();
    protected IStateService State => Services.GetRequiredService<IStateService>();

    protected ApiTestContext(bool pace)
    {
        // This matches the 10 s windows of Eventually and Fire, so every wait in a test gives up
        // at about the same time.
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        // One API per context, and so per test. Dispose stops it.
        Api = new PortalApi(pace);
    }

    protected void AddSessionStorage()
    {
        // One service is registered under both interfaces, so async and sync callers read and
        // write the same in-memory items.
        var session = new SessionStorageService(Session);
        Services.AddSingleton<ISessionStorageService>(session);
        Services.AddSingleton<ISyncSessionStorageService>(session);
    }

    /// <summary>Signs in as the sign-in server would for this email (a stored user of this type): preferred_username and name claims;
    /// returns an access token carrying the email.</summary>
    protected string Authorize(string userType, string email)
    {
        // The email is matched case-insensitively. An email with no stored user still signs in,
        // and the email itself is used as the name.
        var user = Store.All(userType).FirstOrDefault(u => string.Equals(Js.Str(u["email"]), email, StringComparison.OrdinalIgnoreCase));
        var name = user == null ? email : $"{Js.Str(user["firstName"])} {Js.Str(user["lastName"])}";
        Auth.SetAuthorized(name);
        Auth.SetClaims(new Claim("preferred_username", email), new Claim("name", name));
        // Base64url without padding, as JWT parts are written. For example, {"alg":"none"} is 14
        // bytes, which encode to 20 characters, and the trailing '=' is dropped.
        string Part(object o) => Convert.ToBase64String(Encoding.UTF8.GetBytes(System.Text.Json.JsonSerializer.Serialize(o))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        // The token has three dot-separated parts, like a JWT. The third is the literal "test",
        // and only the payload carries the user.
        return $"{Part(new { alg = "none" })}.{Part(new { email, preferred_username = email, name })}.test";
    }

    /// <summary>Waits until the action can run (its elements are there), then runs it on the renderer's dispatcher, so no render
    /// (data arrives asynchronously) slips in between finding an element and firing its event. E.g. Act(cut, () => Button(cut, "Send").Click()).</summary>
    protected static void Act<T>(IRenderedComponent<T> cut, Action action) where T : IComponent =>
        cut.WaitForAssertion(() => cut.InvokeAsync(action).GetAwaiter().GetResult());

    /// <summary>Polls the assertion until it passes (10 s): for what handlers store or send after the last render.</summary>
    protected static void Eventually(Action assertion)
    {
        // Exceptions are swallowed only before the deadline. After it, the filter is false and the
        // last failure reaches the test.
        for (var until = DateTime.Now.AddSeconds(10); ; Thread.Sleep(20))
            try { assertion(); return; }
            catch (Exception) when (DateTime.Now < until) { }
    }

    /// <summary>
    /// Returns the first value obtained without throwing. After 10 s the last exception propagates.
    /// </summary>
    protected static T Eventually<T>(Func<T> value)
    {
        for (var until = DateTime.Now.AddSeconds(10); ; Thread.Sleep(20))
            try { return value(); }
            catch (Exception) when (DateTime.Now < until) { }
    }

    /// <summary>Acts on the element once it can be found (null or a throwing find: not yet); a render in between: found again.</summary>
    protected static void Fire(Func<IElement> find, Func<IElement, Task> act = null)
    {
        for (var until = DateTime.Now.AddSeconds(10); ; Thread.Sleep(20))
        {
            IElement element = null;
            // A find that throws or returns null before the deadline means "not yet". After the
            // deadline its exception propagates.
            try { element = find(); } catch (Exception) when (DateTime.Now < until) { }
            if (element == null && DateTime.Now < until) continue;
            // Clicking is the default. UnknownEventHandlerIdException means the element came from
            // an earlier render, so the loop finds it again.
            try { (act ?? (e => e.ClickAsync(new())))(element).GetAwaiter().GetResult(); return; }
            catch (Bunit.Rendering.UnknownEventHandlerIdException) when (DateTime.Now < until) { }
        }
    }

    /// <summary>The grid whose toolbar holds this text; its own data rows (not those of grids inside it); the first row holding a text.</summary>
    protected static IElement Grid<T>(IRenderedComponent<T> cut, string toolbarText) where T : IComponent =>
        cut.FindAll(".k-grid-toolbar").First(t => t.TextContent.Contains(toolbarText)).Closest(".k-grid");

    /// <summary>Equals, not ==: the grid may be bunit's wrapper of the element (cut.Find).</summary>
    protected static List<IElement> Rows(IElement grid) =>
        grid.QuerySelectorAll("tr.k-master-row").Where(r => r.Closest(".k-grid").Equals(grid)).ToList();

    protected static IElement Row(IElement grid, string text) => Rows(grid).First(r => r.TextContent.Contains(text));

    /// <summary>The element's text with its white space runs made single spaces.</summary>
    protected static string Text(IElement element) => System.Text.RegularExpressions.Regex.Replace(element.TextContent, @"\s+", " ").Trim();

    /// <summary>The button whose text (its icon aside) or title is this, in the whole markup or within an element (a window).</summary>
    protected static IElement Button<T>(IRenderedComponent<T> cut, string textOrTitle) where T : IComponent => FirstButton(cut.FindAll("button"), textOrTitle);

    protected static IElement Button(IElement scope, string textOrTitle) => FirstButton(scope.QuerySelectorAll("button"), textOrTitle);

    /// <summary>
    /// The title must match exactly. Text inside k-icon children is skipped, so an icon's glyph
    /// does not spoil the text match. First throws when nothing matches, which Act and Fire treat
    /// as "not yet".
    /// </summary>
    private static IElement FirstButton(IEnumerable<IElement> buttons, string textOrTitle) =>
        buttons.First(b => b.GetAttribute("title") == textOrTitle
            || string.Concat(b.ChildNodes.Where(n => n is not IElement e || !e.ClassList.Contains("k-icon")).Select(n => n.TextContent)).Trim() == textOrTitle);

    protected override void Dispose(bool disposing)
    {
        // The base class disposes the renderer and its services before the API host they were
        // built on is stopped.
        base.Dispose(disposing);
        Api.Dispose();
    }
}

// The portal as Program.cs joins it, over a fresh stand-in API per test: AddPortalServices, the HttpClient on api/providerclient/
// carrying the signed-in user's token (as AuthorizationMessageHandler does), PublicClient, wwwroot/appsettings.json, session storage
// in memory, bunit's authorization (SignIn) and JS interop in loose mode (JSInterop.Invocations records downloadFileFromStream, blazorOpen, ...).
public abstract class PortalTestContext : ApiTestContext
{
    public const string Dana = "dana.whitfield@sunrise.example";     // every area, billing provider Sunrise
    public const string Marco = "marco.reyes@sunrise.example";       // some areas, Sunrise
    public const string Priya = "priya.natarajan@lakeside.example";  // every area, billing provider Lakeside
    public const string Tom = "tom.gale@sunrise.example";            // inactive: ProviderPortalUserExists is false

    private readonly TokenProvider _tokens = new();

    protected PortalTestContext(bool pace = false) : base(pace)
    {
        // AllowAutoRedirect is false, so a 302 from the API reaches the services as a redirect
        // instead of being followed. The portal service answers a redirect by signing out.
        var options = new WebApplicationFactoryClientOptions { BaseAddress = new Uri("http://localhost/api/providerclient/"), AllowAutoRedirect = false };
        Http = Api.CreateClient(options);
        Services.AddPortalServices();
        AddSessionStorage();
        Services.AddSingleton(Http);
        // PublicClient gets a second client from the same options, so the Authorization header
        // that SignIn sets on Http is not on it.
        Services.AddSingleton(new PublicClient(Api.CreateClient(options)));
        Services.AddSingleton<IAccessTokenProvider>(_tokens);
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "portal.appsettings.json")).Build());
        Auth = AddAuthorization();
        // In loose mode, JS calls nobody set up return default values instead of failing the
        // render.
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    /// <summary>Signs in as the sign-in server would for this email: preferred_username and name claims, an access token carrying the email.</summary>
    protected void SignIn(string email)
    {
        // The token is kept twice: for IAccessTokenProvider, and on Http's default header, because
        // Http is registered directly and no message handler adds it.
        _tokens.Token = Authorize("ProviderUser", email);
        // Grants the ProviderPortalUser policy, so authorization checks on that policy pass.
        Auth.SetPolicies("ProviderPortalUser");
        Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _tokens.Token);
    }

    /// <summary>Renders the page as the Router would: inside MainLayout (Telerik root, LoginDisplay, the signed-in user flow, the cascaded user),
    /// and waits until the layout has loaded the user. Sign in first.</summary>
    protected IRenderedComponent<MainLayout> RenderPage<TPage>(Action<ComponentParameterCollectionBuilder<TPage>> parameters = null) where TPage : IComponent =>
        WaitForLayout(Render<MainLayout>(p => p.Add(l => l.Body, parameters ?? (_ => { }))));

    /// <summary>Renders the portal's App (Router, AuthorizeRouteView, layouts) at this address; later NavigateTo calls change the page.</summary>
    protected IRenderedComponent<App> RenderApp(string url = "/")
    {
        // Navigate before rendering, so the Router's first render already uses this address.
        Navigation.NavigateTo(url);
        return WaitForLayout(Render<App>());
    }

    private IRenderedComponent<T> WaitForLayout<T>(IRenderedComponent<T> cut) where T : IComponent
    {
        // Returns as soon as no "Loading..." paragraph is shown. WaitForState throws once
        // DefaultWaitTimeout (10 s) passes.
        cut.WaitForState(() => !cut.FindAll("main.content > p").Any(p => p.TextContent == "Loading..."));
        return cut;
    }

    private sealed class TokenProvider : IAccessTokenProvider
    {
        public string Token { get; set; }

        /// <summary>
        /// Before SignIn the token is null, so requests answer RequiresRedirect to
        /// "authentication/login" and the user counts as signed out. A token expires one hour after
        /// each request.
        /// </summary>
        public ValueTask<AccessTokenResult> RequestAccessToken() => new(new AccessTokenResult(
            Token == null ? AccessTokenResultStatus.RequiresRedirect : AccessTokenResultStatus.Success,
            new AccessToken { Value = Token, Expires = DateTimeOffset.Now.AddHours(1), GrantedScopes = [] }, "authentication/login", null));

        public ValueTask<AccessTokenResult> RequestAccessToken(AccessTokenRequestOptions options) => RequestAccessToken();
    }
}

/*
 * Test doubles for the services under test. FakeApi is an HttpMessageHandler that answers every
 * request through a replaceable Answer function and logs it. FakeSessionStorage keeps
 * sessionStorage getItem/setItem interop calls in an in-memory dictionary. FakeAuthState reports a
 * fixed signed-in username claim, and FakeClientFactory hands back one existing HttpClient. Tests
 * usually wrap FakeApi with Client() and swap Answer per scenario before calling the service.
 */
using System.Net;
using System.Net.Http.Json;
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;

namespace Garmelin.Tests.Services;

// Answers the services' HTTP requests and records them as "METHOD url" (url relative to the API root).
public class FakeApi : HttpMessageHandler
{
    public List<string> Requests { get; } = new();
    /// <summary>
    /// By default every URL gets a 200 response with the JSON body {"success":true}.
    /// </summary>
    public Func<string, HttpResponseMessage> Answer { get; set; } = _ => Json(new { success = true });

    public static HttpResponseMessage Json(object value, HttpStatusCode status = HttpStatusCode.OK) =>
        new(status) { Content = JsonContent.Create(value) };

    /// <summary>
    /// Each call builds a new HttpClient over this same handler, so requests from all clients land
    /// in one Requests list. Relative URLs resolve under /api/, which SendAsync strips again.
    /// </summary>
    public HttpClient Client() => new(this) { BaseAddress = new Uri("http://localhost/api/") };

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // Relies on the request path starting with "/api/" and keeps the query string. For
        // example, "/api/ProviderUser/GetSecureAreaList?email=a@b" becomes
        // "ProviderUser/GetSecureAreaList?email=a@b".
        var url = request.RequestUri.PathAndQuery.Substring("/api/".Length);
        Requests.Add($"{request.Method} {url}");
        // Answer sees only the relative URL, not the HTTP method or the body.
        return Task.FromResult(Answer(url));
    }
}

// The browser's sessionStorage as the session-storage stand-in reaches it through JS interop.
public class FakeSessionStorage : IJSInProcessRuntime
{
    public Dictionary<string, string> Items { get; } = new();

    public TValue Invoke<TValue>(string identifier, params object[] args)
    {
        // Both supported calls pass the storage key as the first argument.
        var key = (string)args[0];
        if (identifier == "sessionStorage.setItem") { Items[key] = (string)args[1]; return default; }
        // Any interop identifier other than setItem or getItem throws, with the identifier as the
        // message.
        if (identifier != "sessionStorage.getItem") throw new InvalidOperationException(identifier);
        // A missing key returns default, which is null for string.
        return Items.TryGetValue(key, out var value) ? (TValue)(object)value : default;
    }

    /// <summary>
    /// Both async overloads complete synchronously, and the cancellation token is ignored.
    /// </summary>
    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args) => ValueTask.FromResult(Invoke<TValue>(identifier, args));

    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args) => InvokeAsync<TValue>(identifier, args);
}

public class FakeAuthState(string email) : AuthenticationStateProvider
{
    /// <summary>
    /// A ClaimsIdentity with a non-empty authentication type ("test") counts as authenticated. Its
    /// only claim is preferred_username.
    /// </summary>
    public override Task<AuthenticationState> GetAuthenticationStateAsync() => Task.FromResult(new AuthenticationState(
        new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim("preferred_username", email) }, "test"))));
}

public class FakeClientFactory(HttpClient client) : IHttpClientFactory
{
    /// <summary>
    /// The client name is ignored, so every caller shares the one client and its handler pipeline.
    /// </summary>
    public HttpClient CreateClient(string name) => client;
}

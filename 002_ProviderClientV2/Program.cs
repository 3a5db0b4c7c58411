/*
 * Starts the WebAssembly portal. It registers the root components, an API HttpClient that attaches
 * the user's access token, a PublicClient without that handler on the same base address, and the
 * portal services. It then sets up OIDC sign-in from the "Oidc" configuration section and a policy
 * that needs a signed-in user, and runs the host.
 */
using Garmelin.ProviderClientV2;
using Garmelin.Services;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

var apiUrl = builder.Configuration["apiUrl"];

// The API client carries the signed-in user's access token to the API (apiUrl and the rest of the API's /api/ paths).
builder.Services.AddScoped(sp =>
{
    var handler = sp.GetRequiredService<AuthorizationMessageHandler>()
        .ConfigureHandler(authorizedUrls: new[] { apiUrl, new Uri(new Uri(apiUrl), "/api/").AbsoluteUri });
    // The authorization handler only delegates, so it needs an inner handler to send the requests.
    handler.InnerHandler = new HttpClientHandler();
    return new HttpClient(handler) { BaseAddress = new Uri(apiUrl) };
});
builder.Services.AddScoped(sp => new PublicClient(new HttpClient { BaseAddress = new Uri(apiUrl) }));

builder.Services.AddPortalServices();

builder.Services.AddOidcAuthentication(options =>
{
    // The default scopes are cleared first so that only the scopes bound from configuration are
    // requested.
    options.ProviderOptions.DefaultScopes.Clear();
    builder.Configuration.Bind("Oidc", options.ProviderOptions);
});
builder.Services.AddAuthorizationCore(options =>
    options.AddPolicy("ProviderPortalUser", policy => policy.RequireAuthenticatedUser()));

await builder.Build().RunAsync();

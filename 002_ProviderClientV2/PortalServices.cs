using Blazored.SessionStorage;
using Garmelin.Services;
using Microsoft.Extensions.DependencyInjection;

namespace Garmelin.ProviderClientV2;

// The portal's services as Program.cs joins them (also used by the tests); the HttpClient, PublicClient and sign-in stay in Program.cs.
public static class PortalServices
{
    public static IServiceCollection AddPortalServices(this IServiceCollection services)
    {
        services.AddScoped<NotificationService>();
        services.AddScoped<IHttpService, HttpService>();
        services.AddScoped<IApiService, ProviderApiService>();
        services.AddScoped<IStateContainer, ProviderStateContainer>();
        services.AddScoped<IProviderAuthenticationService, ProviderAuthenticationService>();
        services.AddScoped<IStateService, ProviderStateServiceV2>();
        services.AddScoped<AuthenticationService>();
        services.AddBlazoredSessionStorage();
        services.AddTelerikBlazor();
        return services;
    }
}

// Stands in for Telerik UI for Blazor (not served by NuGet): the service registration the portal calls.
namespace Microsoft.Extensions.DependencyInjection
{
    public static class TelerikServiceCollectionExtensions
    {
        // The stand-in's components need no services of their own; the call is kept for the callers' wiring.
        public static IServiceCollection AddTelerikBlazor(this IServiceCollection services) => services;
    }
}

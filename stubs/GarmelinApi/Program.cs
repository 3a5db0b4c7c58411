// Stands in for the Garmelin API server (under api/providerclient/ for the portal and api/ for the admin side) and the sign-in server.
// Settings (appsettings.json): Urls (localhost:5080), PortalOrigin (CORS), Pace (the PACE plan is current).

namespace GarmelinApi;

public class Program
{
    public static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var config = builder.Configuration;
        builder.Services.AddSingleton(_ =>
        {
            var store = new JsonStore(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            if (config.GetValue<bool>("Pace"))
                foreach (var plan in store.All("BenefitPlan").Where(p => Js.Str(p["name"]) == "PACE")) plan["endDate"] = null;
            return store;
        });
        builder.Services.AddSingleton<Api>();
        builder.Services.AddSingleton<SignIn>();
        builder.Services.AddCors(o => o.AddDefaultPolicy(p => p.WithOrigins(config["PortalOrigin"] ?? "http://localhost:5000")
            .AllowAnyHeader().AllowAnyMethod().AllowCredentials().WithExposedHeaders("Content-Disposition")));

        var app = builder.Build();
        app.UseCors();
        app.Services.GetRequiredService<SignIn>().Map(app);
        app.MapMethods("/api/{**path}", ["GET", "PUT", "POST", "DELETE"], (HttpContext ctx, string path, Api api) => api.Handle(ctx, path));
        app.MapGet("/", () => Results.Text("Garmelin API and sign-in stand-in. Sign in at the portal; the API is under /api/."));
        app.Run();
    }
}

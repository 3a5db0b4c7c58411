// Stands in for Blazored.SessionStorage: values kept as JSON in the browser's sessionStorage,
// through IJSRuntime (async) and IJSInProcessRuntime (sync, WebAssembly).
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace Blazored.SessionStorage;

public interface ISessionStorageService
{
    ValueTask<T> GetItemAsync<T>(string key);
    ValueTask SetItemAsync<T>(string key, T data);
}

public interface ISyncSessionStorageService
{
    T GetItem<T>(string key);
    void SetItem<T>(string key, T data);
}

public class SessionStorageService : ISessionStorageService, ISyncSessionStorageService
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);
    private readonly IJSRuntime _js;

    public SessionStorageService(IJSRuntime js) => _js = js;

    public async ValueTask<T> GetItemAsync<T>(string key) =>
        Read<T>(await _js.InvokeAsync<string>("sessionStorage.getItem", key));

    /// <summary>
    /// Blazored.SessionStorage throws ArgumentNullException for a null or empty key and raises
    /// Changing and Changed events around each set; this stub does neither.
    /// </summary>
    public ValueTask SetItemAsync<T>(string key, T data) =>
        _js.InvokeVoidAsync("sessionStorage.setItem", key, JsonSerializer.Serialize(data, Json));

    public T GetItem<T>(string key) =>
        Read<T>(((IJSInProcessRuntime)_js).Invoke<string>("sessionStorage.getItem", key));

    public void SetItem<T>(string key, T data) =>
        ((IJSInProcessRuntime)_js).InvokeVoid("sessionStorage.setItem", key, JsonSerializer.Serialize(data, Json));

    private static T Read<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json, Json);
}

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddBlazoredSessionStorage(this IServiceCollection services) => services
        .AddScoped<SessionStorageService>()
        .AddScoped<ISessionStorageService>(sp => sp.GetRequiredService<SessionStorageService>())
        .AddScoped<ISyncSessionStorageService>(sp => sp.GetRequiredService<SessionStorageService>());
}

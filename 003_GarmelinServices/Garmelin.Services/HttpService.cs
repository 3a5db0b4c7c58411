using System.Net.Http.Json;

namespace Garmelin.Services;

// Plain JSON calls on the app's HttpClient (answers that are not wrapped in a Result).
public class HttpService : IHttpService
{
    private readonly HttpClient _httpClient;

    public HttpService(HttpClient httpClient) => _httpClient = httpClient;

    public Task<T> Get<T>(string uri) => _httpClient.GetFromJsonAsync<T>(uri);

    public async Task<T> Post<T>(string uri, object value) => await Read<T>(await _httpClient.PostAsJsonAsync(uri, value));

    public async Task<T> Put<T>(string uri, object value) => await Read<T>(await _httpClient.PutAsJsonAsync(uri, value));

    private static Task<T> Read<T>(HttpResponseMessage response) =>
        response.EnsureSuccessStatusCode().Content.ReadFromJsonAsync<T>();
}

/*
 * Wraps a REST backend behind generic calls that build a relative URL from the entity type's name,
 * plus an optional id, action segment and query string, and return the payload inside the JSON
 * Result envelope (its Data, Id or Success). Nearly every call goes through the core SendRequest,
 * which sends on the injected HttpClient, shows success or error notifications, logs failures and
 * returns null instead of throwing. The one exception is an HTTP 302, which becomes a
 * RedirectException("logout"). CheckConnection and SearchPagedAsyncPublic use the public client
 * instead, and the byte and stream downloads send directly with their own error handling.
 */
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Blazored.SessionStorage;
using Garmelin.Common;
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using Microsoft.Extensions.Logging;

namespace Garmelin.Services
{
    /// <summary>
    /// Holds no mutable state of its own, only injected services, so its methods can be called in
    /// any order and concurrently with each other.
    /// </summary>
    public class ProviderApiService : IApiService
    {
        private readonly HttpClient _httpClient;
        /// <summary>
        /// A second client used only by CheckConnection and SearchPagedAsyncPublic; none of its
        /// responses pass through the core SendRequest, so its requests never trigger the 302
        /// logout path.
        /// </summary>
        private readonly PublicClient _publicClient;
        private readonly NotificationService _notificationService;
        private readonly ILogger<ProviderApiService> _logger;
        private readonly ISessionStorageService _sessionStorageService;

        public ProviderApiService(HttpClient httpClient, PublicClient publicClient, NotificationService notificationService, ILogger<ProviderApiService> logger, ISessionStorageService sessionStorageService)
        {
            _httpClient = httpClient;
            _publicClient = publicClient;
            _notificationService = notificationService;
            _logger = logger;
            _sessionStorageService = sessionStorageService;
        }

        /// <summary>
        /// Runs three requests one after another: "Member/{id}", "Assessment/ByMember" and
        /// "MedicationList", with memberId as the query. Each failure only leaves its own property
        /// null, so callers must check each property separately. An empty id also makes Member null
        /// without sending a request.
        /// </summary>
        public async Task<MemberDownload> DownloadMember(string id)
        {
            var memberDownload = new MemberDownload 
            { 
                Member = await GetAsync<Member>(id), 
                Assessments = await GetListAsync<Assessment>(new Dictionary<string, object> { { "memberId", id } }, "ByMember"),
                MedicationList = await GetAsync<MedicationList>(new Dictionary<string, string> { { "memberId", id } })
            };
            return memberDownload;
        }
        /// <summary>
        /// GET System/Connect: returns true only when the body is exactly "OKAY", whatever the
        /// status code. Exceptions are logged and turned into false without a user notification.
        /// </summary>
        public async Task<bool> CheckConnection()
        {
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Get, $"System/Connect");
                var response = await _publicClient.Client.SendAsync(request);

                return (await response.Content.ReadAsStringAsync() == "OKAY");
            }
            catch (Exception exc)
            {
                _logger.LogError(exc, exc.Message);
                return false;
            }
        }

        /// <summary>
        /// Passes ReadFromJsonAsyncSafe as the reader to the core overload and casts its IResult
        /// back to Result&lt;T&gt;. A null from the core casts to null.
        /// </summary>
        private async Task<Result<T>> SendRequest<T>(HttpRequestMessage request, string successMessage = null, string errorMessage = null) where T : class
        {
            return (Result<T>)await SendRequest(request,
                async response => await ReadFromJsonAsyncSafe<T>(response),
                successMessage,
                errorMessage);
        }

        /// <summary>
        /// Turns a body that fails to deserialize into a failed Result&lt;T&gt; carrying the
        /// exception message and ErrorType.Unknown. The core then reports it through its normal
        /// "not Success" branch, which shows the caller's errorMessage.
        /// </summary>
        private async Task<Result<T>> ReadFromJsonAsyncSafe<T>(HttpResponseMessage response) where T : class
        {
            try
            {
                return await response.Content.ReadFromJsonAsync<Result<T>>();
            }
            catch (Exception exc)
            {
                return new Result<T>
                {
                    Success = false,
                    Message = exc.Message,
                    ErrorType = ErrorType.Unknown
                };
            }
        }

        /// <summary>
        /// The untyped variant reads a plain Result directly, without the safe wrapper. A
        /// deserialization exception here lands in the core's general catch, which logs it,
        /// notifies and returns null.
        /// </summary>
        private async Task<Result> SendRequest(HttpRequestMessage request, string successMessage = null, string errorMessage = null)
        {
            return (Result)await SendRequest(request, async response =>
            {
                return await response.Content.ReadFromJsonAsync<Result>();
            }, successMessage, errorMessage);
        }

        /// <summary>
        /// Core pipeline shared by the typed and untyped overloads. On a 2xx status it lets
        /// responseReader parse the body and notifies based on result.Success. On any other status
        /// or exception it logs, notifies with errorMessage and returns null. Only the 302 case
        /// escapes as an exception.
        /// </summary>
        private async Task<IResult> SendRequest(HttpRequestMessage request, Func<HttpResponseMessage, Task<IResult>> responseReader, string successMessage = null, string errorMessage = null)
        {
            try
            {
                var response = await _httpClient.SendAsync(request);

                if (response.IsSuccessStatusCode)
                {
                    var result = await responseReader(response);
                    // The success text is the caller's message followed by the server's message,
                    // e.g. "Member saved." plus a space and result.Message. When successMessage is
                    // null, a successful call shows nothing.
                    if (result.Success && successMessage != null)
                    {
                        _notificationService.Success($"{successMessage} {result.Message}");
                    }
                    else if (!result.Success)
                    {
                        // A failed Result still gets returned to the caller, unlike transport
                        // failures. The server's own Message is not shown; only the caller's
                        // errorMessage or the generic text appears.
                        _notificationService.Error(errorMessage ?? "An unspecified error occurred.");
                    }
                    return result;
                }
                else
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.Found) //Indicates basic backend role security failed typically, not valid for any/limited backend role
                    {
                        _logger.LogWarning($"{response.StatusCode} - {await response.Content.ReadAsStringAsync()}");
                        _notificationService.Error("Your session has expired.");
                        // Throwing here, rather than returning null, lets the "logout" target
                        // reach callers. The catch clauses below depend on that.
                        throw new RedirectException("logout");
                    }
                    else
                    {
                        _logger.LogWarning($"{response.StatusCode} - {await response.Content.ReadAsStringAsync()}");
                        _notificationService.Error(errorMessage ?? "An unspecified error occurred.");
                    }
                }
            }
            catch (RedirectException rdx) //Pass on
            {
                // This clause must stay ahead of the general catch; otherwise the redirect would
                // be swallowed into a logged error and a null return.
                throw;
            }
            catch (Exception exc)
            {
                _logger.LogError(exc, exc.Message);
                _notificationService.Error(errorMessage ?? "An unspecified error occurred.");
            }
            // Reached after a non-success status other than 302, or after a caught exception.
            return null;
        }
        /// <summary>
        /// Requests "{T}/{id}", e.g. "Member/42" for Member and "42", and returns Data. It returns
        /// null both for an empty id and for any failed request.
        /// </summary>
        public async Task<T> GetAsync<T>(string id) where T : class
        {
            // Only attempt the request when the ID is not NullOrEmpty.
            return string.IsNullOrEmpty(id) ? null :
                (await SendRequest<T>(new HttpRequestMessage(HttpMethod.Get, $"{typeof(T).Name}/{id}")))?.Data;
        }

        /// <summary>
        /// T only names the route, while the body is deserialized as VM. For example, id "42",
        /// action "Summary" and parameters produce "{T}/42/Summary?" followed by
        /// parameters.ToQueryString().
        /// </summary>
        public async Task<VM> GetAsync<T, VM>(string id, string action = null, Dictionary<string, string> parameters = null, string successMessage = null, string errorMessage = null) where VM : class
        {
            var request = new StringBuilder($"{typeof(T).Name}/{id}")
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters.ToQueryString()}").ToString();

            return (await SendRequest<VM>(new HttpRequestMessage(HttpMethod.Get, request), successMessage, errorMessage))?.Data;
        }

        /// <summary>
        /// Same as the id overload, but without an id segment: "{T}[/action][?query]", with the
        /// result deserialized as T itself.
        /// </summary>
        public async Task<T> GetAsync<T>(Dictionary<string, string> parameters = null, string action = null, string successMessage = null, string errorMessage = null) where T : class
        {
            var request = new StringBuilder($"{typeof(T).Name}")
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters.ToQueryString()}").ToString();

            return (await SendRequest<T>(new HttpRequestMessage(HttpMethod.Get, request), successMessage, errorMessage))?.Data;
        }

        /// <summary>
        /// List version with object-valued query parameters. It yields null rather than an empty
        /// list when the request fails.
        /// </summary>
        public async Task<List<T>> GetListAsync<T>(Dictionary<string, object> parameters = null, string action = null, string successMessage = null, string errorMessage = null) where T : class
        {
            var request = new StringBuilder($"{typeof(T).Name}")
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters.ToQueryString()}").ToString();

            return (await SendRequest<List<T>>(new HttpRequestMessage(HttpMethod.Get, request), successMessage, errorMessage))?.Data;
        }

        /// <summary>
        /// Routes to "{T}/{id}[/action][?query]" and deserializes a list of VM. T is used only for
        /// its name.
        /// </summary>
        public async Task<List<VM>> GetListAsync<T, VM>(string id, Dictionary<string, object> parameters = null, string action = null, string successMessage = null, string errorMessage = null) where VM : class
        {
            var request = new StringBuilder($"{typeof(T).Name}/{id}")
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters.ToQueryString()}").ToString();

            return (await SendRequest<List<VM>>(new HttpRequestMessage(HttpMethod.Get, request), successMessage, errorMessage))?.Data;
        }

        /// <summary>
        /// Single-VM lookup on the type-level route, without an id. Failure yields null.
        /// </summary>
        public async Task<VM> GetAsync<T, VM>(Dictionary<string, string> parameters = null, string action = null, string successMessage = null, string errorMessage = null) where VM : class
        {
            var request = new StringBuilder($"{typeof(T).Name}")
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters.ToQueryString()}").ToString();

            return (await SendRequest<VM>(new HttpRequestMessage(HttpMethod.Get, request), successMessage, errorMessage))?.Data;
        }

        /// <summary>
        /// Like the id-less list overload, but the body is read as List&lt;VM&gt;. The new()
        /// constraint on VM is not used by the code here.
        /// </summary>
        public async Task<List<VM>> GetListAsync<T, VM>(Dictionary<string, object> parameters = null, string action = null, string successMessage = null, string errorMessage = null) where VM : class, new()
        {
            var request = new StringBuilder($"{typeof(T).Name}")
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters.ToQueryString()}").ToString();

            return (await SendRequest<List<VM>>(new HttpRequestMessage(HttpMethod.Get, request), successMessage, errorMessage))?.Data;
        }

        /// <summary>
        /// Appends the parameters object through its ToString(), not ToQueryString, so the
        /// IPagedQueryParameters implementation decides the query text.
        /// </summary>
        public async Task<PagedResult<VM>> SearchPagedAsync<T, VM>(IPagedQueryParameters parameters, string action = null, string successMessage = null, string errorMessage = null) where VM : class, new()
        {
            var request = new StringBuilder($"{typeof(T).Name}")
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters}").ToString();

            return (await SendRequest<PagedResult<VM>>(new HttpRequestMessage(HttpMethod.Get, request), successMessage, errorMessage))?.Data;
        }

        /// <summary>
        /// Passes no messages, so a success is silent and a failure shows only the generic error
        /// text.
        /// </summary>
        public async Task<PagedResult<T>> SearchPagedAsync<T>(IPagedQueryParameters parameters, string action = null) where T : class
        {
            var request = new StringBuilder($"{typeof(T).Name}")
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters}").ToString();

            return (await SendRequest<PagedResult<T>>(new HttpRequestMessage(HttpMethod.Get, request)))?.Data;
        }

        /// <summary>
        /// Mirrors the core pipeline over the public client but handles non-success statuses
        /// differently. Any such status, 302 included, becomes a null result with an error
        /// notification and no logging and no logout redirect.
        /// </summary>
        public async Task<PagedResult<VM>> SearchPagedAsyncPublic<T, VM>(IPagedQueryParameters parameters, string action = null, string successMessage = null, string errorMessage = null) where VM : class, new()
        {
            var request = new StringBuilder($"{typeof(T).Name}")
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters}").ToString();

            try
            {
                var response = await _publicClient.Client.SendAsync(new HttpRequestMessage(HttpMethod.Get, request));
                // Body parsing uses the safe reader, so a malformed payload becomes a failed
                // result here instead of an exception.
                var result = response.IsSuccessStatusCode ? await ReadFromJsonAsyncSafe<PagedResult<VM>>(response) : null;
                // Success needs a result with Success == true. A null result (from a bad status)
                // counts as failure and triggers the error notification.
                if (result?.Success == true && successMessage != null)
                    _notificationService.Success($"{successMessage} {result.Message}");
                else if (result?.Success != true)
                    _notificationService.Error(errorMessage ?? "An unspecified error occurred.");
                return result?.Data;
            }
            catch (Exception exc)
            {
                _logger.LogError(exc, exc.Message);
                _notificationService.Error(errorMessage ?? "An unspecified error occurred.");
            }
            return null;
        }

        /// <summary>
        /// Builds the query from the parameters' ToString() and has no action segment. Failure
        /// yields null.
        /// </summary>
        public async Task<List<T>> SearchAsync<T>(IOrderedQueryParameters parameters) where T : class
        {
            var request = new StringBuilder($"{typeof(T).Name}")
                .AppendIf(parameters != null, $"?{parameters}").ToString();

            return (await SendRequest<List<T>>(new HttpRequestMessage(HttpMethod.Get, request)))?.Data;
        }

        /// <summary>
        /// Adds an optional action segment to SearchAsync and deserializes the list as VM.
        /// </summary>
        public async Task<List<VM>> SearchAsync<T, VM>(IOrderedQueryParameters parameters, string action = null) where VM : class
        {
            var request = new StringBuilder($"{typeof(T).Name}")
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters}").ToString();

            return (await SendRequest<List<VM>>(new HttpRequestMessage(HttpMethod.Get, request)))?.Data;
        }

        /// <summary>
        /// Sends the entity as its own body, then copies any Id returned by the server back onto
        /// it. That way an entity created through PUT gets its key without a reload.
        /// </summary>
        public async Task<Result> PutAsync<T>(T entity, string action = null, bool suppressSuccessNotification = false) where T : BaseEntity
        {
            var result = await PutAsync<T, T>(entity, action, suppressSuccessNotification);
            if (result?.Id != null)
                entity.Id = result.Id;
            return result;
        }

        /// <summary>
        /// PUTs the model to "{T}[/action]" with no id in the path, so the body must identify the
        /// record. With suppressSuccessNotification, a null success message is passed, so only
        /// errors notify.
        /// </summary>
        public async Task<Result> PutAsync<T, VM>(VM model, string action = null, bool suppressSuccessNotification = false) where T : BaseEntity
        {
            var entityType = typeof(T).Name;
            var actionRequest = new StringBuilder($"{entityType}")
                .AppendIf(action != null, $"/{action}")
                .ToString();

            var request = new HttpRequestMessage(HttpMethod.Put, actionRequest)
            {
                Content = JsonContent.Create(model)
            };

            // The success text uses the PascalCase form of the type name, e.g. "{Name} saved.".
            // The error text uses the raw type name.
            return await SendRequest(request, !suppressSuccessNotification ? $"{entityType.PascalCase()} saved." : null, $"Error saving {entityType}.");
        }

        /// <summary>
        /// Despite the name, this sends an HTTP PUT to "{T}/{id}[/action][?query]" with
        /// updatedValue as the JSON body. It returns the Result, or null on failure.
        /// </summary>
        public async Task<Result> PatchAsync<T, U>(string id, U updatedValue, string action = null, Dictionary<string, string> parameters = null)
        {
            var entityType = typeof(T).Name;
            var actionRequest = new StringBuilder($"{entityType}/{id}")
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters.ToQueryString()}").ToString();

            var request = new HttpRequestMessage(HttpMethod.Put, actionRequest)
            {
                Content = JsonContent.Create(updatedValue)
            };

            return await SendRequest(request, $"{entityType.PascalCase()} saved.", $"Error saving {entityType}.");
        }

        /// <summary>
        /// POSTs the entity to "{T}". It copies a returned Id onto the entity and returns that Id,
        /// or null when the request fails or no Id comes back.
        /// </summary>
        public async Task<string> PostAsync<T>(T entity) where T : BaseEntity
        {
            var entityType = typeof(T).Name;
            var request = new HttpRequestMessage(HttpMethod.Post, $"{entityType}")
            {
                Content = JsonContent.Create(entity)
            };

            var result = await SendRequest(request, $"{entityType.PascalCase()} saved.", $"Error saving {entityType}.");
            if (result?.Id != null) 
                entity.Id = result.Id;
            return result?.Id;
        }

        /// <summary>
        /// Same as the single-argument POST, with an optional action segment appended.
        /// </summary>
        public async Task<string> PostAsync<T>(T entity, string action) where T : BaseEntity
        {
            var entityType = typeof(T).Name;
            var request = new HttpRequestMessage(HttpMethod.Post, new StringBuilder($"{entityType}")
                .AppendIf(action != null, $"/{action}").ToString())
            {
                Content = JsonContent.Create(entity)
            };

            var result = await SendRequest(request, $"{entityType.PascalCase()} saved.", $"Error saving {entityType}.");
            if (result?.Id != null) 
                entity.Id = result.Id;
            return result?.Id;
        }

        /// <summary>
        /// Unlike the entity POSTs, the model is not updated with the returned Id, and the
        /// notifications are generic rather than type-specific.
        /// </summary>
        public async Task<string> PostAsync<T, VM>(VM model, string action) where T : BaseEntity
        {
            var entityType = typeof(T).Name;
            var actionRequest = new StringBuilder($"{entityType}")
                .AppendIf(action != null, $"/{action}")
                .ToString();

            var request = new HttpRequestMessage(HttpMethod.Post, actionRequest)
            {
                Content = JsonContent.Create(model)
            };

            return (await SendRequest(request, "Completed!", "An error occurred performing his action."))?.Id;
        }

        /// <summary>
        /// Always posts to the fixed "{T}/action" route, with the action object as the body, and
        /// returns the Id from the Result.
        /// </summary>
        public async Task<string> PostActionAsync<T, U>(U action)
        {
            var entityType = typeof(T).Name;
            var request = new HttpRequestMessage(HttpMethod.Post, $"{entityType}/action")
            {
                Content = JsonContent.Create(action)
            };

            return (await SendRequest(request, "Completed!", "An error occurred performing his action."))?.Id;
        }

        /// <summary>
        /// Delegates by entity.Id, so the entity must be non-null.
        /// </summary>
        public async Task<bool> DeleteAsync<T>(T entity) where T : BaseEntity
        {
            return await DeleteAsync<T>(entity.Id);
        }

        /// <summary>
        /// DELETE "{T}/{id}". Returns false both when the server reports failure and when the
        /// request fails outright, since a null result falls back to false.
        /// </summary>
        public async Task<bool> DeleteAsync<T>(string entityId) where T : BaseEntity
        {
            var entityType = typeof(T).Name;
            var request = new HttpRequestMessage(HttpMethod.Delete, $"{entityType}/{entityId}");
            return (await SendRequest(request, $"{entityType.PascalCase()} deleted.", $"Error deleting {entityType}."))?.Success ?? false;
        }

        /// <summary>
        /// The action segment is appended unconditionally, unlike the other builders, and the
        /// request has no body. Only the query string carries data.
        /// </summary>
        public async Task<bool> PostAsync<T>(string action, Dictionary<string, string> parameters) where T : BaseEntity
        {
            var entityType = typeof(T).Name;
            var actionRequest = new StringBuilder($"{entityType}")
                .Append($"/{action}")
                .AppendIf(parameters != null, $"?{parameters.ToQueryString()}").ToString();
            var request = new HttpRequestMessage(HttpMethod.Post, actionRequest);
            return (await SendRequest(request, $"{entityType.PascalCase()} saved.", $"Error saving {entityType}."))?.Success ?? false;
        }

        /// <summary>
        /// Reads the raw body without the Result envelope. Because it bypasses SendRequest, a 302
        /// here is only logged and notified, not turned into a logout redirect.
        /// </summary>
        public async Task<byte[]> GetBytesAsync<T>(string id, string action)
        {
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Get, $"{typeof(T).Name}/{id}/{action}");
                var response = await _httpClient.SendAsync(request);

                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsByteArrayAsync();
                }
                else
                {
                    _logger.LogWarning($"{response.StatusCode} - {await response.Content.ReadAsStringAsync()}");
                    _notificationService.Error("An unspecified error occurred.");
                }
            }
            catch (Exception exc)
            {
                _logger.LogError(exc, exc.Message);
                _notificationService.Error("An unspecified error occurred.");
            }
            return null;
        }

        /// <summary>
        /// Same as GetBytesAsync but returns the response stream unread. The caller then owns the
        /// stream and should dispose it.
        /// </summary>
        public async Task<Stream> GetStreamAsync<T>(string id, string action)
        {
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Get, $"{typeof(T).Name}/{id}/{action}");
                var response = await _httpClient.SendAsync(request);

                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStreamAsync();
                }
                else
                {
                    _logger.LogWarning($"{response.StatusCode} - {await response.Content.ReadAsStringAsync()}");
                    _notificationService.Error("An unspecified error occurred.");
                }
            }
            catch (Exception exc)
            {
                _logger.LogError(exc, exc.Message);
                _notificationService.Error("An unspecified error occurred.");
            }
            return null;
        }
    }
}

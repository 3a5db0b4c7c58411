/*
 * Wraps a REST API behind typed helpers. Each public method builds a relative endpoint from the
 * name of a generic type argument, optionally followed by an id, an action segment and a query
 * string, and hands the request to one of two private send cores. Those cores call the HTTP
 * client, parse the JSON body into a Result envelope, raise success or error notifications through
 * the shared NotificationService, log failures and return null instead of throwing. Requests use
 * the injected HttpClient, except CheckConnection and the Public variants, which use the named
 * anonymous client. The byte and stream helpers skip the envelope and read the raw body.
 */
using System.Net.Http.Json;
using System.Text;
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using Garmelin.Services.Interfaces;
using Microsoft.Extensions.Logging;

namespace Garmelin.Services
{
    public class ApiService : IApiService
    {
        /// <summary>
        /// Client for every Result-based request except the Public variants; endpoints are relative
        /// paths, so they resolve against whatever base address this client was configured with.
        /// </summary>
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Separate client taken from the factory under the name "AnonymousClient"; only
        /// CheckConnection and SendRequestPublic send through it.
        /// </summary>
        private readonly HttpClient _httpAnonymousClient;
        /// <summary>
        /// Shared with the rest of the app; every failed request that reaches a send core ends in
        /// exactly one Error notification here, and successes notify only when a success message is
        /// supplied.
        /// </summary>
        private readonly NotificationService _notificationService;
        private readonly ILogger<ApiService> _logger;

        /// <summary>
        /// The injected HttpClient and the factory-created anonymous client are kept side by side,
        /// so the choice of send core decides which client, and therefore which configuration, a
        /// request uses.
        /// </summary>
        public ApiService(HttpClient http, NotificationService notificationService, ILogger<ApiService> logger, IHttpClientFactory httpClientFactory)
        {
            _httpClient = http;
            _notificationService = notificationService;
            _logger = logger;
            _httpAnonymousClient = httpClientFactory.CreateClient("AnonymousClient");
        }

        #region both members and patients
        /// <summary>
        /// The four requests run one after another, in initializer order, because each await
        /// finishes before the next property is evaluated. Each part fails on its own: a failed
        /// call leaves that property null and raises its own error notification, while the other
        /// parts still load. For id "42" the calls are "Member/42", "Assessment/ByMember?…",
        /// "MedicationList?…" and "Document/Unsigned?…", each with memberId as the query parameter.
        /// </summary>
        public async Task<MemberDownload> DownloadMember(string id)
        {
            return new()
            {
                Member = await GetAsync<Garmelin.Models.Member>(id),
                Assessments = await GetListAsync<Assessment>(new() { { "memberId", id } }, "ByMember"),
                MedicationList = await GetAsync<MedicationList>(new Dictionary<string, string> { { "memberId", id } }),
                UnsignedDocuments = await GetListAsync<Garmelin.Models.Document, UnsignedDocument>(new() { { "memberId", id } }, "Unsigned"),

            };
        }
        #endregion

        /// <summary>
        /// Attempt to connect be connecting to the system check endpoint
        /// </summary>
        public async Task<bool> CheckConnection()
        {
            // Unlike the send cores, this raises no notification; callers only get the boolean.
            try
            {
                var response = await _httpAnonymousClient.SendAsync(new(HttpMethod.Get, "System/Connect"));
                // The status code is not checked. The result is true only when the body text is
                // exactly "OKAY", so an error page or a differently cased reply counts as no
                // connection.
                return await response.Content.ReadAsStringAsync() == "OKAY";
            }
            catch(Exception ex)
            {
                // Any transport or timeout failure is logged and reported as false rather than
                // thrown.
                _logger.LogError(ex, ex.Message);
                return false;
            }
        }

        #region private

        /// <summary>
        /// Adapts the general send core to a typed envelope. The reader deserializes the body as
        /// Result&lt;T&gt;, and the `as` cast turns the IResult back into Result&lt;T&gt;. The cast
        /// yields null when the core returned null because of an HTTP error or an exception.
        /// </summary>
        private async Task<Result<T>> SendRequest<T>(HttpRequestMessage request, string? successMessage = null, string? errorMessage = null) where T : class
        {
            return (await SendRequest(request, async response =>
            {
                // If the body deserializes to null, the `!` only silences the compiler. The core
                // then throws while reading result.Success, and its catch turns that into an error
                // notification and a null return.
                var apiResponse = await response.Content.ReadFromJsonAsync<Result<T>>();
                return apiResponse!;
            }, successMessage, errorMessage)) as Result<T>;
        }

        /// <summary>
        /// Same as SendRequest&lt;T&gt;, but routed through SendRequestPublic, so the request goes
        /// out on the anonymous client.
        /// </summary>
        private async Task<Result<T>> SendRequestPublic<T>(HttpRequestMessage request, string? successMessage = null, string? errorMessage = null) where T : class
        {
            return (await SendRequestPublic(request, async response =>
            {
                var apiResponse = await response.Content.ReadFromJsonAsync<Result<T>>();
                return apiResponse!;
            }, successMessage, errorMessage)) as Result<T>;
        }

        /// <summary>
        /// Untyped variant for requests whose reply carries only status, message and id. The PUT,
        /// PATCH, POST and DELETE helpers use it to read Success and Id.
        /// </summary>
        private async Task<Result> SendRequest(HttpRequestMessage request, string? successMessage = null, string? errorMessage = null)
        {
            return (await SendRequest(request, async response =>
            {
                var apiResponse = await response.Content.ReadFromJsonAsync<Result>();
                return apiResponse!;
            }, successMessage, errorMessage)) as Result;
        }

        /// <summary>
        /// Core pipeline. On a 2xx status the caller's reader parses the body. A successful
        /// envelope with a success message shows "successMessage result.Message". A successful
        /// envelope without one stays silent. A failed envelope shows the server's message, falling
        /// back to errorMessage and then a generic text. In all three cases the envelope is
        /// returned, even when Success is false. Non-2xx statuses and exceptions log, notify and
        /// return null, so null means the transport or HTTP layer failed, not that the server
        /// rejected the request.
        /// </summary>
        private async Task<IResult?> SendRequest(HttpRequestMessage request, Func<HttpResponseMessage, Task<IResult>> responseReader, string? successMessage = null, string? errorMessage = null)
        {
            try
            {
                HttpResponseMessage response = await _httpClient.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var result = await responseReader(response);
                    // Example: successMessage "Member saved." and result.Message "Done" give the
                    // notification "Member saved. Done". If Message is null, the text ends with a
                    // trailing space.
                    if (result.Success && successMessage != null)
                    {
                        _notificationService.Success($"{successMessage} {result.Message}");
                    }
                    else if (!result.Success)
                    {
                        // The server's own message takes priority over the caller's errorMessage
                        // here, unlike in the non-2xx branch below, where no envelope was parsed.
                        _notificationService.Error(result.Message ?? errorMessage ?? "An unspecified error occurred.");
                    }
                    return result;
                }

                // The body is read as text only for the log, so the server's error detail reaches
                // the log but not the user notification.
                _logger.LogWarning("{StatusCode} - {resonse}", response.StatusCode, await response.Content.ReadAsStringAsync());
                _notificationService.Error(errorMessage ?? "An unspecified error occurred.");
            }
            catch (Exception ex)
            {
                // Also catches exceptions thrown by the response reader, such as malformed JSON,
                // so a bad body is reported like a network failure.
                _logger.LogError(ex, ex.Message);
                _notificationService.Error(errorMessage ?? "An unspecified error occurred.");
            }

            return null;
        }

        /// <summary>
        /// Copy of the core pipeline that differs only in sending through _httpAnonymousClient. Any
        /// change to notification or logging rules has to be made in both methods to keep them
        /// matching.
        /// </summary>
        private async Task<IResult?> SendRequestPublic(HttpRequestMessage request, Func<HttpResponseMessage, Task<IResult>> responseReader, string? successMessage = null, string? errorMessage = null)
        {
            try
            {
                HttpResponseMessage response = await _httpAnonymousClient.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    var result = await responseReader(response);
                    if (result.Success && successMessage != null)
                    {
                        _notificationService.Success($"{successMessage} {result.Message}");
                    }
                    else if (!result.Success)
                    {
                        _notificationService.Error(result.Message ?? errorMessage ?? "An unspecified error occurred.");
                    }
                    return result;
                }

                _logger.LogWarning("{StatusCode} - {resonse}", response.StatusCode, await response.Content.ReadAsStringAsync());
                _notificationService.Error(errorMessage ?? "An unspecified error occurred.");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                _notificationService.Error(errorMessage ?? "An unspecified error occurred.");
            }

            return null;
        }
        #endregion

        #region GET
        /// <summary>
        /// Returns an instance for the specified id.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id"></param>
        /// <returns>An instance of the specifed type.</returns>
        public async Task<T?> GetAsync<T>(string id) where T : class
        {
            // A null or empty id returns null at once. No request is sent and no notification is
            // raised.
            if (string.IsNullOrEmpty(id)) return null;
            // The endpoint is the bare type name plus id. For example, GetAsync<Member>("42")
            // requests "Member/42". The class name must therefore match the API route segment.
            var result = await SendRequest<T?>(new(HttpMethod.Get, $"{typeof(T).Name}/{id}"));
            return result?.Data;
        }

        /// <summary>
        /// Returns an instance of the specified view model for the specified id.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id"></param>
        /// <returns>An instance of the specified type.</returns>
        public async Task<VM?> GetAsync<T, VM>(string id, string? action = null, Dictionary<string, string>? parameters = null, string? successMessage = null, string? errorMessage = null) where VM : class
        {
            // Builds "T/id", then "/action" when an action is given, then "?query" when parameters
            // are given. For example, T=Member, id "42" and action "Summary" give
            // "Member/42/Summary". The result is returned as VM, not as T.
            string endpoint = new StringBuilder($"{typeof(T).Name}/{id}")
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters.ToQueryString()}")
                .ToString();

            var result = await SendRequest<VM>(new(HttpMethod.Get, endpoint), successMessage, errorMessage);
            return result?.Data;
        }

        /// <summary>
        /// Returns an instance for the specified action.
        /// </summary>
        /// <typeparam name="T">The entity name type.</typeparam>
        /// <returns>An instance of the entity and type.</returns>
        public async Task<T?> GetAsync<T>(Dictionary<string, string>? parameters = null, string? action = null, string? successMessage = null, string? errorMessage = null) where T : class
        {
            // No id segment here. The type name is followed by an optional action and query, so
            // parameters {memberId: 42} give "MedicationList?…" built from that dictionary.
            string endpoint = new StringBuilder(typeof(T).Name)
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters.ToQueryString()}")
                .ToString();

            var result = await SendRequest<T?>(new(HttpMethod.Get, endpoint), successMessage, errorMessage);
            return result?.Data;
        }

        /// <summary>
        /// Returns null rather than an empty list when the request fails, so callers must treat
        /// null as a failure separate from an empty result.
        /// </summary>
        public async Task<List<T>?> GetListAsync<T>(Dictionary<string, object?>? parameters = null, string? action = null, string? successMessage = null, string? errorMessage = null) where T : class
        {
            string endpoint = new StringBuilder(typeof(T).Name)
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters.ToQueryString()}")
                .ToString();

            var result = await SendRequest<List<T>>(new(HttpMethod.Get, endpoint), successMessage, errorMessage);
            return result?.Data;
        }

        /// <summary>
        /// Route is "T/id", then an optional action, then an optional query. T only names the
        /// route; the items are deserialized as VM.
        /// </summary>
        public async Task<List<VM>?> GetListAsync<T, VM>(string id, Dictionary<string, object?>? parameters = null, string? action = null, string? successMessage = null, string? errorMessage = null)  where VM : class
        {
            string endpoint = new StringBuilder(typeof(T).Name)
                .Append($"/{id}")
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters.ToQueryString()}")
                .ToString();

            var result = await SendRequest<List<VM>>(new(HttpMethod.Get, endpoint), successMessage, errorMessage);
            return result?.Data;
        }

        /// <summary>
        /// Accesses a data view Api get using paged query parameters.
        /// </summary>
        /// <typeparam name="T">The Model related to the endpoint/controller.</typeparam>
        /// <param name="parameters">Includes page size and index as well as optional criterion</param>
        /// <returns>An instance of VM.</returns>
        public async Task<VM?> GetAsync<T, VM>(Dictionary<string, string>? parameters = null, string? action = null, string? successMessage = null, string? errorMessage = null) where VM : class
        {
            // Same route shape as the list variant, but the body's Data is read as a single VM.
            // This suits endpoints that return one aggregate, such as a paged view.
            string endpoint = new StringBuilder(typeof(T).Name)
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters.ToQueryString()}")
                .ToString();

            Result<VM>? result = await SendRequest<VM>(new(HttpMethod.Get, endpoint), successMessage, errorMessage);
            return result?.Data;
        }

        /// <summary>
        /// The new() constraint on VM is not used in the body. It only limits which view models
        /// callers may pass.
        /// </summary>
        public async Task<List<VM>?> GetListAsync<T, VM>(Dictionary<string, object?>? parameters = null, string? action = null, string? successMessage = null, string? errorMessage = null) where VM : class, new()
        {
            string endpoint = new StringBuilder(typeof(T).Name)
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters.ToQueryString()}")
                .ToString();

            var result = await SendRequest<List<VM>>(new(HttpMethod.Get, endpoint), successMessage, errorMessage);
            return result?.Data;
        }

        /// <summary>
        /// Returns a filtered list of model instances.
        /// </summary>
        /// <typeparam name="T">The entity name type.</typeparam>
        /// <param name="parameters">Optional filter criteria ex. Name eq John* and Name in (Joe, Lisa, Kim)</param>
        /// <returns>A paged result representing an Enumerable of T, and optional result Paging Data.</returns>
        public async Task<PagedResult<VM>> SearchPagedAsync<T, VM>(IPagedQueryParameters parameters, string? action = null, string? successMessage = null, string? errorMessage = null) where VM : class, new()
        {
            // The query string comes from the parameters object's own string conversion, not from
            // a dictionary. What reaches the server is whatever that object's ToString produces.
            string endpoint = new StringBuilder(typeof(T).Name)
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters}")
                .ToString();

            var result = await SendRequest<PagedResult<VM>>(new(HttpMethod.Get, endpoint), successMessage, errorMessage);

            // On any failure this returns an empty PagedResult instead of null, so callers can
            // bind the result without a null check. A failed search and an empty search look the
            // same apart from the error notification.
            return result?.Data ?? new PagedResult<VM>();
        }

        /// <summary>
        /// Same as SearchPagedAsync&lt;T, VM&gt;, but sent through the anonymous client via
        /// SendRequestPublic.
        /// </summary>
        public async Task<PagedResult<VM>> SearchPagedAsyncPublic<T, VM>(IPagedQueryParameters parameters, string? action = null, string? successMessage = null, string? errorMessage = null) where VM : class, new()
        {
            string endpoint = new StringBuilder(typeof(T).Name)
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters}")
                .ToString();

            // Failures still raise notifications, because SendRequestPublic shares the same error
            // handling.
            var result = await SendRequestPublic<PagedResult<VM>>(new(HttpMethod.Get, endpoint), successMessage, errorMessage);

            return result?.Data ?? new PagedResult<VM>();
        }

        /// <summary>
        /// Fixed to null messages: success is silent, and errors show the server message or the
        /// generic text.
        /// </summary>
        public async Task<PagedResult<T>> SearchPagedAsync<T>(IPagedQueryParameters parameters, string? action = null) where T : class
        {
            string endpoint = new StringBuilder(typeof(T).Name)
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters}")
                .ToString();

            // The items are deserialized as T itself, so T serves both as the route name and as
            // the row type.
            var result = await SendRequest<PagedResult<T>>(new(HttpMethod.Get, endpoint), null, null);

            return result?.Data ?? new PagedResult<T>();
        }

        /// <summary>
        /// Takes no action segment. The route is the type name plus the parameters' string form. A
        /// failure returns null, not an empty list.
        /// </summary>
        public async Task<List<T>?> SearchAsync<T>(IOrderedQueryParameters parameters) where T : class
        {
            string endpoint = new StringBuilder(typeof(T).Name)
                .AppendIf(parameters != null, $"?{parameters}")
                .ToString();

            var result = await SendRequest<List<T>>(new(HttpMethod.Get, endpoint));
            return result?.Data;
        }

        /// <summary>
        /// Adds an optional action segment and maps rows to VM. No messages are passed, so only
        /// errors are shown.
        /// </summary>
        public async Task<List<VM>?> SearchAsync<T, VM>(IOrderedQueryParameters parameters, string? action = null) where VM : class
        {
            string endpoint = new StringBuilder(typeof(T).Name)
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters}")
                .ToString();

            var result = await SendRequest<List<VM>>(new(HttpMethod.Get, endpoint));
            return result?.Data;
        }
        #endregion

        #region PUT - Update
        /// <summary>
        /// Updates an instance of the specified entity type.
        /// </summary>
        /// <typeparam name="T">An instance of the Entity of the specified entity type.</typeparam>
        /// <param name="entity"></param>
        public async Task<Result> PutAsync<T>(T entity, string? action = null, bool suppressSuccessNotification = false) where T : BaseEntity
        {
            // Reuses the two-type overload with the entity as its own body. Any id returned in the
            // envelope is written back onto the entity, so a caller holding the instance sees the
            // server-assigned id.
            var result = await PutAsync<T, T>(entity, action, suppressSuccessNotification);
            if (result?.Id != null) entity.Id = result.Id;
            // The `!` only satisfies the return type. When the request failed at the HTTP level,
            // callers receive null, not a failed Result.
            return result!;
        }

        /// <summary>
        /// Updates an instance of the specified entity type.
        /// </summary>
        /// <typeparam name="T">An instance of the Entity of the specified entity type.</typeparam>
        /// <param name="model"></param>
        public async Task<Result> PutAsync<T, VM>(VM model, string? action = null, bool suppressSuccessNotification = false) where T : BaseEntity
        {
            // The route has no id segment. The target record is identified by the serialized body,
            // and the optional action is appended to the type name.
            var typeName = typeof(T).Name;
            var endpoint = new StringBuilder(typeName)
                .AppendIf(action != null, $"/{action}")
                .ToString();

            var request = new HttpRequestMessage(HttpMethod.Put, endpoint)
            {
                Content = JsonContent.Create(model)
            };

            // When suppressSuccessNotification is true, the success message is null, so a
            // successful save is silent while failures still notify. The success and error texts
            // are both built from the type name.
            return await SendRequest(request, suppressSuccessNotification? null: $"{typeName.PascalCase()} saved.", $"Error saving {typeName}.");
        }

        /// <summary>
        /// Sends updatedValue as a PUT to "T/id", with optional action and query parts. U can be
        /// any serializable value, not only an entity, and nothing is written back to a caller
        /// object.
        /// </summary>
        public async Task<Result> PatchAsync<T, U>(string id, U updatedValue, string? action = null, Dictionary<string, string>? parameters = null)
        {
            string typeName = typeof(T).Name;
            string endpoint = new StringBuilder($"{typeName}/{id}")
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters.ToQueryString()}")
                .ToString();
            var request = new HttpRequestMessage(HttpMethod.Put, endpoint)
            {
                Content = JsonContent.Create(updatedValue)
            };

            // Always announces success, with no suppression flag, unlike PutAsync.
            return await SendRequest(request, $"{typeName.PascalCase()} saved.", $"Error saving {typeName}.");
        }
        #endregion

        #region POST - Create
        /// <summary>
        /// Creates an instance of the specified entity type.
        /// </summary>
        /// <typeparam name="T">An instance of the Entity of the specified entity type.</typeparam>
        /// <param name="entity"></param>
        /// <returns>The id returned by the create request.</returns>
        public async Task<string?> PostAsync<T>(T entity) where T : BaseEntity
        {
            // Creates at the bare type-name route with the entity as JSON. The returned id is
            // copied onto the entity and also returned. Null means the HTTP call failed or the
            // server sent no id.
            var typeName = typeof(T).Name;
            var request = new HttpRequestMessage(HttpMethod.Post, typeName)
            {
                Content = JsonContent.Create(entity)
            };

            var result = await SendRequest(request, $"{typeName.PascalCase()} saved.", $"Error saving {typeName}.");
            if (result?.Id != null) entity.Id = result.Id;
            return result?.Id;
        }
        /// <summary>
        /// Same as the single-argument overload, but the route gains "/action". For example,
        /// PostAsync(member, "Invite") posts to "Member/Invite". The id write-back also applies
        /// here.
        /// </summary>
        public async Task<string?> PostAsync<T>(T entity, string action) where T : BaseEntity
        {
            var typeName = typeof(T).Name;
            var endpoint = new StringBuilder(typeName)
                .AppendIf(action != null, $"/{action}")
                .ToString();

            var request = new HttpRequestMessage(HttpMethod.Post, endpoint)
            {
                Content = JsonContent.Create(entity)
            };

            var result = await SendRequest(request, $"{typeName.PascalCase()} saved.", $"Error saving {typeName}.");
            if (result?.Id != null) entity.Id = result.Id;
            return result?.Id;
        }

        /// <summary>
        /// Posts to the specified action endpoint with the specified query parameters.
        /// </summary>
        /// <typeparam name="T">The name of the type that the endpoint resides on.</typeparam>
        /// <param name="action"></param>
        /// <param name="parameters"></param>
        /// <returns>Whether the request succeeded.</returns>
        public async Task<bool> PostAsync<T>(string action, Dictionary<string, string> parameters) where T : BaseEntity
        {
            // Sends no body. All input travels in the route and the query string.
            var typeName = typeof(T).Name;
            var endpoint = new StringBuilder(typeName)
                .AppendIf(action != null, $"/{action}")
                .AppendIf(parameters != null, $"?{parameters.ToQueryString()}")
                .ToString();

            var request = new HttpRequestMessage(HttpMethod.Post, endpoint);

            var result = await SendRequest(request, $"{typeName.PascalCase()} saved.", $"Error saving {typeName}.");
            // Collapses the outcome to a boolean: true only for a 2xx reply whose envelope reports
            // Success. A transport failure and a server-side rejection both give false.
            return result?.Success ?? false;
        }

        /// <summary>
        /// Creates an instance of the specified entity type.
        /// </summary>
        /// <typeparam name="T">The name of the type that the endpoint resides on.</typeparam>
        /// <typeparam name="VM">An instance of the view model.</typeparam>
        /// <param name="model"></param>
        /// <returns>The id returned by the create request.</returns>
        public async Task<string?> PostAsync<T, VM>(VM model, string action) where T : BaseEntity
        {
            // The view model is posted as the body. Unlike the entity overloads, no id is written
            // back, because VM need not be a BaseEntity.
            var endpoint = new StringBuilder(typeof(T).Name)
                .AppendIf(action != null, $"/{action}")
                .ToString();

            var request = new HttpRequestMessage(HttpMethod.Post, endpoint)
            {
                Content = JsonContent.Create(model)
            };

            // Uses fixed generic notification texts instead of the type name, since the action may
            // not be a save.
            var result = await SendRequest(request, "Completed!", "An error occurred performing his action.");
            return result?.Id;
        }

        /// <summary>
        /// Posts an action to the action endpoint of the specified type.
        /// </summary>
        /// <typeparam name="T">The name of the type that the endpoint resides on.</typeparam>
        /// <typeparam name="U">The type of the action.</typeparam>
        /// <param name="action"></param>
        /// <returns>The id returned by the request.</returns>
        public async Task<string?> PostActionAsync<T, U>(U action)
        {
            // The route always ends in the literal segment "action". For example,
            // PostActionAsync<Member, X>(x) posts x to "Member/action".
            var typeName = typeof(T).Name;
            var endpoint = $"{typeName}/action";
            var request = new HttpRequestMessage(HttpMethod.Post, endpoint)
            {
                Content = JsonContent.Create(action)
            };

            // Returns only the envelope's id. Success without an id gives null, the same as a
            // failed request.
            var result = await SendRequest(request, "Completed!", "An error occurred performing his action.");
            return result?.Id;
        }

        #endregion

        #region DELETE
        /// <summary>
        /// Deletes an instance of the specified entity type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        public async Task<bool> DeleteAsync<T>(T entity) where T : BaseEntity
        {
            // Deletes by the entity's Id, so an entity that was never saved and has no id yields a
            // request to "T/" followed by an empty segment.
            return await DeleteAsync<T>(entity.Id);
        }

        public async Task<bool> DeleteAsync<T>(string entityId) where T : BaseEntity
        {
            var typeName = typeof(T).Name;
            // Route is "T/entityId", with no body.
            var request = new HttpRequestMessage(HttpMethod.Delete, $"{typeName}/{entityId}");

            var result = await SendRequest(request, $"{typeName.PascalCase()} deleted.", $"Error deleting {typeName}.");
            // True only when the server reply parses and reports Success. Both failure paths have
            // already raised an error notification.
            return result?.Success ?? false;
        }
        #endregion

        #region Bytes
        /// <summary>
        /// Bypasses the Result envelope and the send cores: the route is "T/id/action" on the
        /// authenticated client, and a 2xx reply returns the raw body bytes.
        /// </summary>
        public async Task<byte[]?> GetBytesAsync<T>(string id, string action)
        {
            try
            {
                string endpoint = $"{typeof(T).Name}/{id}/{action}";
                HttpResponseMessage result = await _httpClient.GetAsync(endpoint);
                if (result.IsSuccessStatusCode)
                {
                    return await result.Content.ReadAsByteArrayAsync();
                }
                // Failures use one fixed error text; no caller message can be supplied, and the
                // server's detail only reaches the log.
                _logger.LogWarning("{StatusCode} - {response}", result.StatusCode, await result.Content.ReadAsStringAsync());
                _notificationService.Error("An unspecified error occurred.");
            }
            catch (Exception ex)
            {
                // Exceptions, including transport failures, become a logged error, a notification
                // and a null return, matching the send cores.
                _logger.LogError(ex, ex.Message);
                _notificationService.Error("An unspecified error occurred.");
            }
            return null;
        }

        /// <summary>
        /// Same route and error handling as GetBytesAsync, but returns the body as a stream without
        /// buffering it into an array. The caller owns the returned stream and should dispose it
        /// once read.
        /// </summary>
        public async Task<Stream?> GetStreamAsync<T>(string id, string action)
        {
            try
            {
                string endpoint = $"{typeof(T).Name}/{id}/{action}";
                HttpResponseMessage result = await _httpClient.GetAsync(endpoint);
                if(result.IsSuccessStatusCode)
                {
                    return await result.Content.ReadAsStreamAsync();
                }
                // On a non-success status the body is read as text purely for the log; null is
                // returned to the caller.
                _logger.LogWarning("{StatusCode} - {response}", result.StatusCode, await result.Content.ReadAsStringAsync());
                _notificationService.Error("An unspecified error occurred.");
            }
            catch(Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                _notificationService.Error("An unspecified error occurred.");
            }
            return null;
        }
        #endregion
    }
}

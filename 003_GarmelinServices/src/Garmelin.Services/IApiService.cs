/*
 * Declares the asynchronous contract for a generic data API: a connection check, get, list, search
 * and paged search, create, update, patch, delete, and byte, stream and member downloads. Most
 * members are generic in T, and many also take a VM type that is the shape returned or sent, so
 * one implementation can serve many types. Optional action names, query parameters and message
 * strings let a caller vary a request without adding members.
 */
using Garmelin.Models;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Garmelin.Services
{
    public interface IApiService
    {
        Task<bool> CheckConnection();
        /// <summary>
        /// Delete can take either the entity itself or only its id string; both overloads report
        /// the outcome as a bool.
        /// </summary>
        Task<bool> DeleteAsync<T>(T entity) where T : BaseEntity;
        Task<bool> DeleteAsync<T>(string entityId) where T : BaseEntity;
        /// <summary>
        /// The GetAsync overloads take string-valued parameter dictionaries, while the GetListAsync
        /// overloads below take object-valued ones.
        /// </summary>
        Task<VM> GetAsync<T, VM>(Dictionary<string, string> parameters = null, string action = null, string successMessage = null, string errorMessage = null) where VM : class;
        Task<VM> GetAsync<T, VM>(string id, string action = null, Dictionary<string, string> parameters = null, string successMessage = null, string errorMessage = null) where VM : class;
        Task<T> GetAsync<T>(Dictionary<string, string> parameters = null, string action = null, string successMessage = null, string errorMessage = null) where T : class;
        Task<T> GetAsync<T>(string id) where T : class;
        Task<byte[]> GetBytesAsync<T>(string id, string action);
        Task<MemberDownload> DownloadMember(string id);
        Task<Stream> GetStreamAsync<T>(string id, string action);
        Task<List<VM>> GetListAsync<T, VM>(Dictionary<string, object> parameters = null, string action = null, string successMessage = null, string errorMessage = null) where VM : class, new();
        Task<List<T>> GetListAsync<T>(Dictionary<string, object> parameters = null, string action = null, string successMessage = null, string errorMessage = null) where T : class;
        Task<List<VM>> GetListAsync<T, VM>(string id, Dictionary<string, object> parameters = null, string action = null, string successMessage = null, string errorMessage = null) where VM : class;
        Task<string> PostActionAsync<T, U>(U action);
        /// <summary>
        /// Post returns a string, except the action-plus-parameters overload, which returns a bool.
        /// </summary>
        Task<string> PostAsync<T, VM>(VM model, string action) where T : BaseEntity;
        Task<string> PostAsync<T>(T entity) where T : BaseEntity;
        Task<string> PostAsync<T>(T entity, string action) where T : BaseEntity;
        Task<bool> PostAsync<T>(string action, Dictionary<string, string> parameters) where T : BaseEntity;
        /// <summary>
        /// Put returns a Result rather than a string, and its flag allows the success notification
        /// to be suppressed.
        /// </summary>
        Task<Result> PutAsync<T, VM>(VM model, string action = null, bool suppressSuccessNotification = false) where T : BaseEntity;
        Task<Result> PutAsync<T>(T entity, string action = null, bool suppressSuccessNotification = false) where T : BaseEntity;
        Task<List<VM>> SearchAsync<T, VM>(IOrderedQueryParameters parameters, string action = null) where VM : class;
        Task<List<T>> SearchAsync<T>(IOrderedQueryParameters parameters) where T : class;
        Task<PagedResult<VM>> SearchPagedAsync<T, VM>(IPagedQueryParameters parameters, string action = null, string successMessage = null, string errorMessage = null) where VM : class, new();
        Task<PagedResult<T>> SearchPagedAsync<T>(IPagedQueryParameters parameters, string action = null) where T : class;
        Task<Result> PatchAsync<T, U>(string id, U updatedValue, string action = null, Dictionary<string, string> parameters = null);
        /// <summary>
        /// Has the same parameters as SearchPagedAsync&lt;T, VM&gt;; only the name distinguishes
        /// the two.
        /// </summary>
        Task<PagedResult<VM>> SearchPagedAsyncPublic<T, VM>(IPagedQueryParameters parameters, string action = null, string successMessage = null, string errorMessage = null) where VM : class, new();
    }
}

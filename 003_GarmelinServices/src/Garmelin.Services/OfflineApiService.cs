/*
 * Implements IApiService for offline use: most reads and writes go to the local ClientDbService,
 * and the server is called only to check the connection, download or upload a member's records,
 * fetch a medication list, or run searches for types other than Pharmacy and Prescriber.
 * DownloadMember pulls a member bundle through ApiService and stores the member, assessments,
 * medication list and unsigned documents locally. UploadMember reads them back, pushes them to the
 * server and deletes the local copies only when every upload succeeds. Methods in the Unsupported
 * Methods region throw NotImplementedException.
 */
using Garmelin.Models;
using Garmelin.Services;
using Blazored.SessionStorage;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Garmelin.Models.ViewModels;
using Garmelin.Common.Extensions;

namespace Garmelin.Services;

public class OfflineApiService : IApiService
{
    /// <summary>
    /// The concrete online service, used for every call in this class that goes to the server.
    /// </summary>
    private readonly ApiService apiService;
    private readonly NotificationService notificationService;
    private readonly ILogger<OfflineApiService> logger;
    /// <summary>
    /// The local store that backs all offline reads and writes, and also receives downloads and
    /// supplies uploads.
    /// </summary>
    private readonly ClientDbService clientDbService;
    private readonly AuthenticationStateProvider authenticationStateProvider;

    public OfflineApiService(ApiService apiService, NotificationService notificationService, ILogger<OfflineApiService> logger,
            ClientDbService clientDbService, AuthenticationStateProvider authenticationStateProvider)
    {
        this.apiService = apiService;
        this.notificationService = notificationService;
        this.logger = logger;
        this.clientDbService = clientDbService;
        this.authenticationStateProvider = authenticationStateProvider;
    }

    /// <summary>
    /// Calls ApiService.CheckConnection; this class's own CheckConnection throws, so callers must
    /// use this method instead.
    /// </summary>
    public async Task<bool> IsOnline()
    {
        return await apiService.CheckConnection();
    }

    /// <summary>
    /// Progress arrives through completedStep, and the values it is given here add up to 100 (5,
    /// 15, 20, 40, 20) when the download completes. Any exception is caught, shown as a
    /// notification and logged, so the method returns normally whether or not the download worked.
    /// </summary>
    public async Task DownloadMember(string id, Action<int>? completedStep = null)
    {
        try
        {
            completedStep?.Invoke(5);
            var download = await apiService.DownloadMember(id);
            // A member downloaded without a medication list gets an empty one built from the
            // member info, so a local medication list always exists for UploadMember to read
            // later.
            if (download.MedicationList == null)
            {
                download.MedicationList = new MedicationList { Member = new MemberInfo(download.Member) };
            }
            // The UTC pull time is stamped on every medication list, whether it came from the
            // server or was created just above.
            download.MedicationList.PullDate = DateTime.UtcNow;
            completedStep?.Invoke(15);
            if (download != null)
            {
                await clientDbService.AddUpdate<Member>(download.Member, false, true);
                completedStep?.Invoke(20);
                // Each assessment and unsigned document is stored with its index one at a time,
                // awaiting each write before the next.
                foreach (var a in download.Assessments)
                {
                    await clientDbService.AddUpdateAssessmentWithIndex(a, true, true);
                }
                completedStep?.Invoke(40);
                await clientDbService.AddUpdate<MedicationList>(download.MedicationList, false, true);

                foreach (var a in download.UnsignedDocuments)
                {
                    await clientDbService.AddUpdateUnsignedDocumentWithIndex(a, true, true);
                }
                completedStep?.Invoke(20);
            }
        }
        catch (Exception ex)
        {
            notificationService.Error("Unable to contact the server.");
            logger.LogError(ex, ex.Message);
        }
    }

    public async Task<MedicationList> DownloadMedicationList(string memberId)
    {
        return await apiService.GetAsync<MedicationList>(new Dictionary<string, string> { { "memberId", memberId } });
    }

    public async Task UploadMember(Member member, Action<int>? completedStep = null)
    {
        try
        {
            var authState = await authenticationStateProvider.GetAuthenticationStateAsync();
            completedStep?.Invoke(5);
            // Assessments, the medication list and unsigned documents are all read by the
            // "MemberId" index. Only the first medication list is used.
            var assessments = await clientDbService.Query<Assessment>("MemberId", member.Id);
            completedStep?.Invoke(40);
            var medList = await clientDbService.Query<MedicationList>("MemberId", member.Id);
            var medListLocal = medList.FirstOrDefault();
            completedStep?.Invoke(10);
            var docs = await clientDbService.Query<UnsignedDocument>("MemberId", member.Id);

            // Assessments whose Id starts with "assessment" are skipped. The rest have their Id
            // cleared and their creator set from the "preferred_username" claim before upload. A
            // result without an Id stops the whole upload with an error notification.
            foreach (var a in assessments.Where(a => !a.Id.StartsWith("assessment")))
            {
                a.Id = null;
                a.CreatedByUserName = authState?.User?.Claims.FirstOrDefault(c => c.Type == "preferred_username")?.Value;
                var result = await apiService.PutAsync(a);
                if (result.Id == null)
                {
                    notificationService.Error("An unspecified error occurred attempting to upload assessment.");
                    return;
                }
            }
            // Only documents that carry a member signature are sent, using the "pendingdocument"
            // action. Unsigned ones remain in local storage until the delete further down.
            foreach (var d in docs)
            {
                if (d.Document.MemberSignature != null)
                {
                    var result = await apiService.PutAsync<Document, UnsignedDocument>(d, "pendingdocument");
                    if (result.Id == null)
                    {
                        notificationService.Error("An unspecified error occurred attempting to upload document.");
                        return;
                    }
                }
            }
            completedStep?.Invoke(10);
            // A Guid-shaped Id is cleared before the "merge" upload, while any other Id is kept.
            // For example, "3f2504e0-4f89-11d3-9a0c-0305e82c3301" becomes null, but "ml-42" is
            // sent unchanged.
            medListLocal.Id = Guid.TryParse(medListLocal.Id, out var _) ? null : medListLocal.Id;
            var medResult = await apiService.PutAsync(medListLocal, "merge");
            if (medResult.Id == null)
            {
                notificationService.Error("An unspecified error occurred attempting to upload medication list.");
                return;
            }
            completedStep?.Invoke(5);
            // This runs only after every upload above has returned an Id. Any early return or
            // exception skips it, so the local member data is kept.
            await clientDbService.DeleteMemberAndAssociatedData(member);
            completedStep?.Invoke(20);
        }
        catch (Exception ex)
        {
            notificationService.Error("Unable to contact the server.");
            logger.LogError(ex, ex.Message);
        }
    }
    /// <summary>
    /// Pharmacy and Prescriber searches are answered from local data, and all other types are
    /// forwarded to ApiService. A parameters object of the wrong concrete type throws
    /// InvalidCastException, which ends in the empty result at the bottom.
    /// </summary>
    public async Task<PagedResult<VM>> SearchPagedAsync<T,VM>(Garmelin.Models.Parameters.IPagedQueryParameters parameters, string? action = null, string? successMessage = null,
            string? errorMessage = null) where VM : class, new()
    {
        try
        {
            if(typeof(T) == typeof(Pharmacy))
            {
                var pParams = (Garmelin.Models.ViewModels.PharmacyParameters)parameters;
                var pharm = await clientDbService.GetAll<Pharmacy>();
                // Matches are case-insensitive substrings of Name. A null SearchString becomes "",
                // which matches every pharmacy, so the first 15 stored pharmacies are returned.
                // The total count equals the returned count, so the result never reports more than
                // 15.
                var response =  pharm.Where(p => p.Name.Contains(pParams.SearchString ?? "", StringComparison.InvariantCultureIgnoreCase)).Take(15)
                        .DynamicMap<Pharmacy, VM>((Pharmacy p, dynamic d) =>
                        {
                            d.Name = p.Name;
                            d.Id = p.Id;
                            d.Address = p.Address;
                            d.Phone = p.Phone;
                        }).ToList();
                return PagedResult.Create<VM>(response, response.Count);
            } else if(typeof(T) == typeof(Prescriber))
            {
                var pParams = (Garmelin.Models.ViewModels.PrescriberParameters)parameters;
                var pres = await clientDbService.GetAll<Prescriber>();
                // A prescriber matches if either first or last name contains the search text,
                // ignoring case. The combined name is built as "Ann" + " " + "Lee" = "Ann Lee".
                var response =  pres.Where(p => p.FirstName.Contains(pParams.SearchString ?? "", StringComparison.InvariantCultureIgnoreCase)
                        || p.LastName.Contains(pParams.SearchString ?? "", StringComparison.InvariantCultureIgnoreCase))
                        .Take(15)
                        .DynamicMap<Prescriber, VM>((Prescriber p, dynamic d) =>
                        {
                            d.Id = p.Id;
                            d.Name = p.FirstName + " " + p.LastName;
                            d.Address = p.Address;
                            d.Phone = p.Phone;
                        }).ToList();
                return PagedResult.Create<VM>(response, response.Count);
            }
            // When the caller passes no error message, ApiService is given the same "Unable to
            // contact the server." text used here.
            return await apiService.SearchPagedAsync<T, VM>(parameters, action, successMessage, errorMessage ?? "Unable to contact the server.");
        } catch (Exception ex) {
            notificationService.Error("Unable to contact the server.");
            logger.LogError(ex, ex.Message);
        }
        // Reached only after an exception, and returns an empty page with a total of 0.
        return PagedResult.Create<VM>(Enumerable.Empty<VM>(), 0);
    }

    /// <summary>
    /// Needs exactly one key/value pair, which becomes the index name and value for a local query;
    /// any other count throws ArgumentException. Returns the first match, or null when nothing
    /// matches.
    /// </summary>
    public async Task<T> GetAsync<T>(Dictionary<string, string>? parameters = null, string? action = null, string? successMessage = null,
            string? errorMessage = null) where T :  class
    {
        if(parameters.Count != 1)
        {
            throw new ArgumentException("Offline API Service only supports getting local data by a single index.");
        }
        var key = parameters.Keys.FirstOrDefault();
        var value = parameters[key];
        var res = await clientDbService.Query<T>(key, value);
        return res.FirstOrDefault();
    }

    public async Task<T> GetAsync<T>(string id) where T : class
    {
        return await clientDbService.Get<T>(id);
    }

    /// <summary>
    /// Writes only to local storage and always reports Success with the key returned by AddUpdate.
    /// No server call is made, and nothing is uploaded until UploadMember.
    /// </summary>
    public async Task<Result> PutAsync<T>(T entity, string? action = null, bool suppressSuccessNotification = false) where T  : BaseEntity
    {
        var key = await clientDbService.AddUpdate<T>(entity, suppressSuccessNotification, false);
        return new Result() { Success = true, Id = key };

    }

    public async Task<List<VM>> GetListAsync<T, VM>(Dictionary<string, object>? parameters = null, string? action = null, string? successMessage = null,
            string? errorMessage = null) where VM : class, new()
    {
        // For Assessment, the first parameter is used as index name and value, and the value must
        // be a string or the cast throws. The query runs against the VM type, not Assessment.
        if(typeof(T) == typeof(Assessment))
        {
            var key = parameters.Keys.FirstOrDefault();
            var value = parameters[key];
            return (await clientDbService.Query<VM>(key, (string)value)).ToList();
        } else if(typeof(T) == typeof(Pharmacy)) {
            // Pharmacy and Prescriber lists return every stored record, unfiltered and uncapped,
            // unlike SearchPagedAsync, which filters and stops at 15.
            var pharmData = await clientDbService.GetAll<Pharmacy>();
            return pharmData.DynamicMap<Pharmacy, VM>((Pharmacy p, dynamic d) =>
            {
                d.Id = p.Id;
                d.Name = p.Name;
                d.Address = p.Address;
                d.Phone = p.Phone;
            }).ToList();
        } 
        else if(typeof(T) == typeof(Prescriber)) {
            var presData = await clientDbService.GetAll<Prescriber>();
            return presData.DynamicMap<Prescriber, VM>((Prescriber p, dynamic d) =>
            {
                d.Id = p.Id;
                d.Name = p.FirstName + " " + p.LastName;
                d.Address = p.Address;
                d.Phone = p.Phone;
            }).ToList();
        }
        else
        {
            // Any other entity type has no offline list source.
            throw new ArgumentException("Offline Api Service does not support this search.");
        }
    }



    #region Unsupported Methods
    /// <summary>
    /// Every method from here to the end of the region exists to satisfy IApiService and throws
    /// NotImplementedException when called.
    /// </summary>
    public Task<VM> GetAsync<T,VM>(string id, string? action = null, 
            Dictionary<string,string>? parameters = null, string? successMessage = null, string? errorMessage = null) where VM : class
    {
        throw new NotImplementedException();
    }
    public Task<bool> CheckConnection()
    {
        throw new NotImplementedException();
    }
    /// <summary>
    /// This overload without a progress callback throws; DownloadMember(string, Action&lt;int&gt;?)
    /// above is the one that works offline.
    /// </summary>
    public Task<MemberDownload> DownloadMember(string id)
    {
        throw new NotImplementedException();
    }
    public Task<bool> DeleteAsync<T>(T entity) where T : BaseEntity
    {
        throw new NotImplementedException();
    }
    public Task<bool> DeleteAsync<T>(string entityId) where T : BaseEntity
    {
        throw new NotImplementedException();
    }
    public Task<VM> GetAsync<T, VM>(Dictionary<string, string>? parameters = null, string? action = null, string? successMessage = null, string? errorMessage = null) where VM : class
    {
        throw new NotImplementedException();
    }
    public Task<T> GetAsync<T>(string id, string? action = null, string? successMessage = null, string? errorMessage = null)
    {
        throw new NotImplementedException();
    }
    public Task<List<T>> GetListAsync<T>(Dictionary<string, object>? parameters = null, string? action = null, string? successMessage = null, string? errorMessage = null) where T : class
    {
        throw new NotImplementedException();
    }
    public Task<List<VM>> GetListAsync<T, VM>(string id, Dictionary<string, object>? parameters = null, string? action = null, string? successMessage = null, string? errorMessage = null) where VM : class
    {
        throw new NotImplementedException();
    }
    public Task<string> PostActionAsync<T, U>(U action)
    {
        throw new NotImplementedException();
    }
    public Task<string> PostAsync<T>(T entity) where T : BaseEntity
    {
        throw new NotImplementedException();
    }
    public Task<string> PostAsync<T>(T entity, string action) where T : BaseEntity
    {
        throw new NotImplementedException();
    }
    public Task<Result> PutAsync<T, VM>(VM model, string? action = null, bool suppressSuccessNotification = false) where T : BaseEntity
    {
        throw new NotImplementedException();
    }
    public Task<List<VM>> SearchAsync<T, VM>(Garmelin.Models.Parameters.IOrderedQueryParameters parameters, string? action = null) where VM : class
    {
        throw new NotImplementedException();
    }
    public Task<List<T>> SearchAsync<T>(Garmelin.Models.Parameters.IOrderedQueryParameters parameters) where T : class
    {
        throw new NotImplementedException();
    }
    public Task<PagedResult<T>> SearchPagedAsync<T>(Garmelin.Models.Parameters.IPagedQueryParameters parameters, string? action = null) where T : class
    {
        throw new NotImplementedException();
    }
    public Task<string> PostAsync<T, VM>(VM model, string action) where T : BaseEntity
    {
        throw new NotImplementedException();
    }
    public Task<bool> PostAsync<T>(string action, Dictionary<string, string> parameters) where T : BaseEntity
    {
        throw new NotImplementedException();
    }

    public Task<byte[]> GetBytesAsync<T>(string id, string action)
    {
        throw new NotImplementedException();
    }
    public Task<Result> PatchAsync<T, U>(string id, U updatedValue, string? action = null, Dictionary<string,string>? parameters = null)
    {
        throw new NotImplementedException();
    }
    public Task<Stream> GetStreamAsync<T>(string id, string action)
    {
        throw new NotImplementedException();
    }
    public Task<PagedResult<VM>> SearchPagedAsyncPublic<T,VM>(Garmelin.Models.Parameters.IPagedQueryParameters parameters, string? action = null,
        string? successMessage = null, string? errorMessage = null) where VM : class, new()
    {
        throw new NotImplementedException();
    }
    #endregion
}

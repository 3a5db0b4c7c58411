/*
 * Holds client-side application state. Server-fetched system settings and the user's secure-area
 * access are kept in memory alongside search parameter objects. The selected, recent and pinned
 * members and the selected billing provider live in session storage. Writes go through the async
 * session storage and reads use the sync one, both keyed by nameof of the matching property, so
 * the two views share one store. Each mutating method ends with NotifyStateChanged, which raises
 * OnChange and OnChangeAsync. InitAsync or LoadSettingsFromServer must run before any security
 * check can return true, since the access set starts null.
 */
using Blazored.SessionStorage;
using Garmelin.Common;
using Garmelin.Models;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace Garmelin.Services
{
    public class StateService : IStateService
    {
        private readonly Microsoft.Extensions.Logging.ILogger<StateService> Logger;
        private HttpClient Http { get; set; }
        private ISessionStorageService SessionStorage { get; set; }
        private ISyncSessionStorageService SyncSessionStorage { get; set; }

        public BrowserDimension BrowserDimension { get; set; } = new BrowserDimension { Height = 800, Width = 1000 };
        public SystemSettings Settings { get; private set; }

        /// <summary>
        /// Read from session storage on every access, with an empty model when nothing is stored;
        /// change it through SelectMember or ClearSelectedMember.
        /// </summary>
        public SelectedMemberModel SelectedMember { get => SyncSessionStorage.GetItem<SelectedMemberModel>(nameof(SelectedMember)) ?? new SelectedMemberModel(); }
        /// <summary>
        /// SelectMember resets this to 0 whenever a different member is chosen.
        /// </summary>
        public int SelectedMemberDetailTabIndex { get => SyncSessionStorage.GetItem<int>(nameof(SelectedMemberDetailTabIndex)); set => SyncSessionStorage.SetItem<int>(nameof(SelectedMemberDetailTabIndex), value); }
        /// <summary>
        /// SelectMember caps this at five entries, dropping the earliest enqueued first.
        /// </summary>
        public Queue<SelectedMemberModel> RecentMembers { get => SyncSessionStorage.GetItem<Queue<SelectedMemberModel>>(nameof(RecentMembers)) ?? new Queue<SelectedMemberModel>(); }
        /// <summary>
        /// PinMember caps this at three entries.
        /// </summary>
        public List<SelectedMemberModel> PinnedMembers { get => SyncSessionStorage.GetItem<List<SelectedMemberModel>>(nameof(PinnedMembers)) ?? new List<SelectedMemberModel>(); }
        /// <summary>
        /// Unlike the member properties above, this has no fallback object when nothing is stored.
        /// </summary>
        public SelectedBillingProvider SelectedBillingProvider { get => SyncSessionStorage.GetItem<SelectedBillingProvider>(nameof(SelectedBillingProvider)); }
        public AuthenticatedProviderUser CurrentUser { get; set; }

        public event Action OnChange;
        public event Func<Task> OnChangeAsync;

        /// <summary>
        /// Null until LoadSettingsFromServer runs; every security check treats a null or empty set
        /// as having no access.
        /// </summary>
        private HashSet<SecureAreaAccess> _currentSecureAreaAccessSet;

        /// <summary>
        /// Member search starts with Active set to true.
        /// </summary>
        public MemberParameters MemberParameters { get; set; } = new MemberParameters { Active = true };
        public ProviderParameters ProviderParameters { get; set; } = new ProviderParameters();
        public UserTaskParameters UserTaskParameters { get; set; } = new UserTaskParameters();
        public AssessmentParameters AssessmentParameters { get; set; } = new AssessmentParameters();
        public ClaimParameters ClaimParameters { get; set; } = new ClaimParameters();
        public PaymentBatchParameters PaymentBatchParameters { get; set; } = new PaymentBatchParameters();
        public ClaimBatchParameters ClaimBatchParameters { get; set; } = new ClaimBatchParameters();
        public ServiceAuthorizationSearchParameters ServiceAuthorizationSearchParameters { get; set; } = new ServiceAuthorizationSearchParameters();

        public StateService(HttpClient httpClient, ISessionStorageService sessionStorage, ISyncSessionStorageService syncSessionStorage,
           Microsoft.Extensions.Logging.ILogger<StateService> logger)
        {
            Http = httpClient;
            SessionStorage = sessionStorage;
            SyncSessionStorage = syncSessionStorage;
            Logger = logger;
        }

        public async Task InitAsync()
        {
            await LoadSettingsFromServer();
            NotifyStateChanged();
        }

        /// <summary>
        /// Adds the member only if its Id is not already pinned, then, if that makes four, removes
        /// the entry with the earliest DateAdded so at most three remain.
        /// </summary>
        public async Task PinMember(Member member)
        {
            var pinnedMembers = await SessionStorage.GetItemAsync<List<SelectedMemberModel>>(nameof(PinnedMembers)) ?? new List<SelectedMemberModel>();

            if (pinnedMembers.FirstOrDefault(rm => rm.Id == member.Id) == null)
            {
                pinnedMembers.Add(new SelectedMemberModel(member));
            }

            if (pinnedMembers.Count > 3)
            {
                var item = pinnedMembers.OrderBy(rm => rm.DateAdded).FirstOrDefault();
                pinnedMembers.Remove(item);
            }

            await SessionStorage.SetItemAsync(nameof(PinnedMembers), pinnedMembers);

            NotifyStateChanged();
        }

        /// <summary>
        /// Removes the entry with a matching Id if there is one; the list is written back and
        /// listeners are notified even when nothing changed.
        /// </summary>
        public async Task UnPinMember(Member member)
        {
            var pinnedMembers = await SessionStorage.GetItemAsync<List<SelectedMemberModel>>(nameof(PinnedMembers)) ?? new List<SelectedMemberModel>();

            var rm = pinnedMembers.FirstOrDefault(rm => rm.Id == member.Id);
            if (rm != null)
            {
                pinnedMembers.Remove(rm);
            }

            await SessionStorage.SetItemAsync(nameof(PinnedMembers), pinnedMembers);

            NotifyStateChanged();
        }

        /// <summary>
        /// The current selection is read before it is overwritten so that the tab reset below can
        /// compare the old and new Ids.
        /// </summary>
        public async Task SelectMember(Member member)
        {
            var item = await SessionStorage.GetItemAsync<Queue<SelectedMemberModel>>(nameof(RecentMembers));
            var recentMembers = item ?? new Queue<SelectedMemberModel>();
            var currentSelectedMember = await SessionStorage.GetItemAsync<SelectedMemberModel>(nameof(SelectedMember));
            var newSelectedMember = new SelectedMemberModel(member);

            // A member already in the queue keeps its old position, so reselecting it does not
            // move it to the back.
            if (recentMembers.FirstOrDefault(rm => rm.Id == newSelectedMember.Id) == null)
            {
                recentMembers.Enqueue(newSelectedMember);
            }

            // At most one entry was just added, so one Dequeue is enough; for example, five recent
            // plus a new one makes six, and dropping the front leaves five.
            if (recentMembers.Count > 5)
            {
                recentMembers.Dequeue();
            }

            await SessionStorage.SetItemAsync(nameof(SelectedMember), newSelectedMember);
            await SessionStorage.SetItemAsync(nameof(RecentMembers), recentMembers);

            // Switching to a different member, or selecting one when none was stored, returns the
            // detail view to tab 0; reselecting the same member keeps the current tab.
            if (currentSelectedMember?.Id != newSelectedMember?.Id)
            {
                await SessionStorage.SetItemAsync(nameof(SelectedMemberDetailTabIndex), 0);
            }

            NotifyStateChanged();
        }

        public async Task ClearSelectedMember()
        {
            var newValue = new SelectedMemberModel();
            // Stores an empty model rather than removing the key, the same value the
            // SelectedMember getter falls back to.
            await SessionStorage.SetItemAsync(nameof(SelectedMember), newValue);

            NotifyStateChanged();
        }

        public async Task SelectBillingProvider(BillingProviderInfo billingProvider)
        {
            await SessionStorage.SetItemAsync(nameof(SelectedBillingProvider), new SelectedBillingProvider(billingProvider));

            NotifyStateChanged();
        }

        private void NotifyStateChanged()
        {
            OnChange?.Invoke();
            // The Task returned by OnChangeAsync handlers is not awaited here.
            OnChangeAsync?.Invoke();
        }

        //Security
        public bool SecurityIsLoaded()
        {
            // True only once a non-empty access set has arrived; an empty list from the server
            // counts as not loaded.
            return (_currentSecureAreaAccessSet?.Count ?? 0) > 0;
        }

        public bool HasPermission(SecureArea area, AccessLevel accessLevel)
        {
            // Checks for this area-and-level pair as SecureAreaAccessComparer defines equality;
            // with no access loaded, the answer is false.
            return (_currentSecureAreaAccessSet?.Count ?? 0) > 0
            && _currentSecureAreaAccessSet.Contains(new SecureAreaAccess(area, accessLevel), new SecureAreaAccessComparer());
        }

        public bool HasReadOnly(SecureArea area)
        {
            // True when security is loaded and no entry for the area is above Read; an area with
            // no entries counts as read-only. For example, Read alone gives true, while Read plus
            // any higher level gives false.
            return (_currentSecureAreaAccessSet?.Count ?? 0) > 0
            && !_currentSecureAreaAccessSet.Where(a => a.SecureArea == area).Any(a => a.AccessLevel > AccessLevel.Read);
        }

        /// <summary>
        /// Fetches settings first, then the secure-area list; if the second request throws,
        /// Settings is already replaced but the access set keeps its previous value.
        /// </summary>
        public async Task LoadSettingsFromServer()
        {
            Logger.LogInformation("LoadSettingsFromServer");
            Settings = await Http.GetFromJsonAsync<SystemSettings>("System/GetSettings");
            var response = await Http.GetFromJsonAsync<HashSet<SecureAreaAccess>>("AppUser/GetSecureAreaList");
            _currentSecureAreaAccessSet = response;
        }

        public Task LoadSettingsFromLocal()
        {
            throw new NotImplementedException();
        }
    }
}

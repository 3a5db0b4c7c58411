/*
 * Provider portal state service that draws on three stores. The shared IStateContainer holds the
 * user, settings and search parameters. Browser session storage holds the selected member, the
 * recent members and the selected billing provider. An in-memory set holds the secure area
 * accesses fetched from the server. Session values are written through the async storage service
 * and read through the sync one, under the same keys. InitAsync loads settings and permissions for
 * CurrentUser and then selects that user's primary billing provider. Permission checks return
 * false until a non-empty access set has loaded.
 */
using Blazored.SessionStorage;
using Garmelin.Models;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Garmelin.Services
{
    public class ProviderStateServiceV2 : IStateService
    {

        /// <summary>
        /// Null until LoadSettingsFromServer gets a list for a user who has a username. Each
        /// successful load replaces the whole set.
        /// </summary>
        HashSet<SecureAreaAccess> _secureAreaAccesses;

        private readonly IHttpService _httpService;
        private readonly ISessionStorageService _sessionStorageService;
        private readonly ISyncSessionStorageService _syncSessionStorageService;
        private readonly IProviderAuthenticationService _providerAuthenticationService;
        private readonly IStateContainer _providerStateContainer;

        public SystemSettings Settings { get => _providerStateContainer.Settings; }
        //LocalState
        public BrowserDimension BrowserDimension
        {
            get => _providerStateContainer.BrowserDimension;
            set { 
                _providerStateContainer.BrowserDimension=value;
            }

        }
        /// <summary>
        /// Read synchronously on every access, and a missing key gives a new default model instead
        /// of null. The keys must match those written by SelectMember and SelectBillingProvider.
        /// </summary>
        public SelectedMemberModel SelectedMember { get => _syncSessionStorageService.GetItem<SelectedMemberModel>("SelectedMember") ?? new(); }
        public Queue<SelectedMemberModel> RecentMembers { get => _syncSessionStorageService.GetItem<Queue<SelectedMemberModel>>("RecentMembers") ?? new(); }
        public SelectedBillingProvider SelectedBillingProvider { get => _syncSessionStorageService.GetItem<SelectedBillingProvider>("SelectedBillingProvider") ?? new(); }

        /// <summary>
        /// These pass-through properties read and write the container directly and raise no change
        /// event, either here or in the container.
        /// </summary>
        public MemberParameters MemberParameters
        {
            get => _providerStateContainer.MemberParameters;
            set
            {
                _providerStateContainer.MemberParameters = value;
            }
        }
        public ProviderParameters ProviderParameters
        {
            get => _providerStateContainer.ProviderParameters;
            set
            {
                _providerStateContainer.ProviderParameters = value;
            }
        }
        public UserTaskParameters UserTaskParameters
        {
            get => _providerStateContainer.UserTaskParameters;
            set
            {
                _providerStateContainer.UserTaskParameters = value;
            }
        }
        public AssessmentParameters AssessmentParameters
        {
            get => _providerStateContainer.AssessmentParameters;
            set
            {
                _providerStateContainer.AssessmentParameters = value;
            }
        }
        public ClaimParameters ClaimParameters
        {
            get => _providerStateContainer.ClaimParameters;
            set
            {
                _providerStateContainer.ClaimParameters = value;
            }
        }
        public PaymentBatchParameters PaymentBatchParameters
        {
            get => _providerStateContainer.PaymentBatchParameters;
            set
            {
                _providerStateContainer.PaymentBatchParameters = value;
            }
        }
        public ClaimBatchParameters ClaimBatchParameters
        {
            get => _providerStateContainer.ClaimBatchParameters;
            set
            {
                _providerStateContainer.ClaimBatchParameters = value;
            }
        }
        public ServiceAuthorizationSearchParameters ServiceAuthorizationSearchParameters
        {
            get => _providerStateContainer.ServiceAuthorizationSearchParameters;
            set
            {
                _providerStateContainer.ServiceAuthorizationSearchParameters = value;
            }
        }
        public int SelectedMemberDetailTabIndex
        {
            get => _providerStateContainer.SelectedMemberDetailTabIndex;
            set
            {
                _providerStateContainer.SelectedMemberDetailTabIndex = value;
            }
        }

        /// <summary>
        /// These are separate from the container's events, so subscribers here are told only by
        /// this class's own calls to NotifyStateChanged.
        /// </summary>
        public event Action? OnChange;
        public event Func<Task>? OnChangeAsync;

        public ProviderStateServiceV2(
           IHttpService httpService,
           ISessionStorageService sessionStorageService,
           ISyncSessionStorageService syncSessionStorageService,
            IProviderAuthenticationService providerAuthenticationService,
            IStateContainer providerStateContainer)
        {
            _httpService = httpService;
            _sessionStorageService = sessionStorageService;
            _syncSessionStorageService = syncSessionStorageService;
            _providerAuthenticationService = providerAuthenticationService;
            _providerStateContainer = providerStateContainer;
        }

        public AuthenticatedProviderUser CurrentUser
        {
            get => _providerStateContainer.CurrentUser;
            set
            {
                // The container's setter raises its own events first, and then this service raises
                // its events, so subscribers of both hear of the change.
                _providerStateContainer.CurrentUser = value;
                NotifyStateChanged();
            }
        }

        public async Task InitAsync()
        {

            // Captured before settings load. LoadSettingsFromServer reads CurrentUser again for
            // the access list, so with no user, no permissions load and no billing provider is
            // chosen.
            var user = CurrentUser;

            await LoadSettingsFromServer();
            if (user != null)
            {
                await SelectBillingProvider(user.PrimaryBillingProvider);
            }
            
            // Subscribers are told even when there is no user. When there is a user,
            // SelectBillingProvider has already notified once.
            NotifyStateChanged();
        }

        public async Task SelectMember(Member member)
        {
            // A missing key starts an empty queue.
            var recentMembers = await _sessionStorageService.GetItemAsync<Queue<SelectedMemberModel>>("RecentMembers") ?? new Queue<SelectedMemberModel>();
            var selectedMember = new SelectedMemberModel(member);
            // Matching is by Id only, so selecting a member who is already queued leaves that
            // member's position unchanged.
            if (!recentMembers.Any(m => m.Id == selectedMember.Id))
                recentMembers.Enqueue(selectedMember);
            // Caps the list at five. With A to E stored, selecting F enqueues to six entries and
            // drops A, which leaves B to F.
            if (recentMembers.Count > 5)
                recentMembers.Dequeue();

            // Both keys are written before notifying, so handlers that read SelectedMember or
            // RecentMembers see the new values.
            await _sessionStorageService.SetItemAsync("SelectedMember", selectedMember);
            await _sessionStorageService.SetItemAsync("RecentMembers", recentMembers);

            NotifyStateChanged();
        }

        public async Task SelectBillingProvider(BillingProviderInfo billingProvider)
        {
            var selectedBillingProvider = new SelectedBillingProvider(billingProvider);
            await _sessionStorageService.SetItemAsync("SelectedBillingProvider", selectedBillingProvider);
            NotifyStateChanged();
        }

        public async Task ClearSelectedMember()
        {
            // Stores an empty model instead of removing the key, so SelectedMember then returns
            // that empty model.
            await _sessionStorageService.SetItemAsync("SelectedMember", new SelectedMemberModel());
            NotifyStateChanged();
        }

        private void NotifyStateChanged()
        {
            OnChange?.Invoke();
            OnChangeAsync?.Invoke();
        }

        public bool SecurityIsLoaded()
        {
            // A null set gives a null count, and comparing it is false. An empty set is also
            // treated as not loaded.
            return _secureAreaAccesses?.Count > 0;
        }

        public bool HasPermission(SecureArea area, AccessLevel accessLevel)
        {            
            // Needs an entry equal to the given area and level, with equality decided by
            // SecureAreaAccessComparer.
            return (SecurityIsLoaded() &&
                _secureAreaAccesses
                    .Contains(new SecureAreaAccess(area, accessLevel),
                        new SecureAreaAccessComparer()));
        }

        public bool HasReadOnly(SecureArea area)
        {
            if (SecurityIsLoaded())
            {
                // True when no entry for the area is above Read, which includes an area with no
                // entries at all. Before security loads, the answer is false.
                return !_secureAreaAccesses
                .Where(a => a.SecureArea == area)
                .Any(a => a.AccessLevel > AccessLevel.Read);
            }

            return false;
        }

        public async Task LoadSettingsFromServer()
        {
            try
            {
                var user = CurrentUser;

                // Settings are assigned first. If the access list request then throws, the new
                // settings are kept and the previous access set stays. The empty catch absorbs any
                // exception, so callers never see a failed load.
                _providerStateContainer.Settings = await _httpService.Get<SystemSettings>("System/GetSettings");
                // The username is sent as the email query value. Without a username, the access
                // set keeps whatever it held before.
                if (!string.IsNullOrEmpty(user?.Username))
                    _secureAreaAccesses = await _httpService.Get<HashSet<SecureAreaAccess>>("ProviderUser/GetSecureAreaList?email=" + user?.Username);
            }
            catch
            {
            }
        }

        public Task LoadSettingsFromLocal()
        {
            throw new NotImplementedException();
        }

        public async Task PinMember(Member member)
        {

        }

        public List<SelectedMemberModel> PinnedMembers => throw new NotImplementedException();
    }
}

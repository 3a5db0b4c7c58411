/*
 * Holds client-side portal state in memory: the signed-in user, system settings, browser size and
 * the parameter objects used by searches. Only an assignment to CurrentUser raises OnChange and
 * OnChangeAsync. The other setters store their value silently, so subscribers hear of no other
 * change from this class.
 */
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Garmelin.Services
{
    public class ProviderStateContainer:IStateContainer
    {

        //IdentityService
        private AuthenticatedProviderUser _currentUser;
        public AuthenticatedProviderUser CurrentUser
        {
            get => _currentUser;
            // Notifies on every assignment, even when the same user is assigned again.
            set
            {
                _currentUser = value;
                NotifyStateChanged();
            }
        }
        public SystemSettings Settings { get; set; }

        //LocalState
        public BrowserDimension BrowserDimension { get; set; } = new()
        {
            Height = 800,
            Width = 1000,
        };
        /// <summary>
        /// Each read builds a new default model and nothing is stored. RecentMembers and
        /// SelectedBillingProvider below behave the same way.
        /// </summary>
        public SelectedMemberModel SelectedMember { get => new(); }

        /// <summary>
        /// Starts with Active set to true, while the other parameter objects below start with their
        /// defaults.
        /// </summary>
        public MemberParameters MemberParameters { get; set; } = new MemberParameters()
        {
            Active = true,
        };
        public ProviderParameters ProviderParameters { get; set; } = new ProviderParameters();
        public UserTaskParameters UserTaskParameters { get; set; } = new UserTaskParameters();
        public AssessmentParameters AssessmentParameters { get; set; } = new AssessmentParameters();
        public ClaimParameters ClaimParameters { get; set; } = new ClaimParameters();
        public PaymentBatchParameters PaymentBatchParameters { get; set; } = new PaymentBatchParameters();
        public ClaimBatchParameters ClaimBatchParameters { get; set; } = new ClaimBatchParameters();
        public ServiceAuthorizationSearchParameters ServiceAuthorizationSearchParameters { get; set; } = new ServiceAuthorizationSearchParameters();
        public Queue<SelectedMemberModel> RecentMembers { get=>new(); }
        public SelectedBillingProvider SelectedBillingProvider { get => new(); }

        public int SelectedMemberDetailTabIndex { get; set; }

        public List<SelectedMemberModel> PinnedMembers => throw new NotImplementedException();

        public event Action? OnChange;
        public event Func<Task>? OnChangeAsync;

        /// <summary>
        /// With no subscribers, nothing is called. The Task returned by OnChangeAsync is not
        /// awaited, so this returns before any async handlers finish.
        /// </summary>
        private void NotifyStateChanged()
        {
            OnChange?.Invoke();
            OnChangeAsync?.Invoke();
        }
    }
}

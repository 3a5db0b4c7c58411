/*
 * Code-behind for a Blazor dialog that edits an enrollment's assigned users in a Telerik grid.
 * OpenAssignedUserDialog wraps Enrollment.AssignedUsers in a collection grouped by Role and looks
 * up the roles the benefit plan allows. Adding, deleting and grid edits all work on that
 * collection. Add and delete then copy its Items back into Enrollment.AssignedUsers. Adds and
 * edits that repeat an existing date and role are rejected with a message in validationMessages.
 * Closing and saving both just hide the dialog and raise ChangeCanceled or ChangeConfirmed,
 * because edits are already applied to Enrollment by then.
 */
using Garmelin.Models;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using System.Runtime.CompilerServices;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using static Garmelin.Common.Extensions.DateTimeExtensions;
using static Garmelin.Common.Extensions.StringExtensions;

namespace Garmelin.Components
{
    public partial class AssignedUserDialog
    {
        #region Parameters & Injected Properties
        [Parameter] public Enrollment Enrollment { get; set; }
        [Parameter] public EventCallback<Enrollment> EnrollmentChanged { get; set; }
        [Parameter] public EventCallback OnEnrollmentSavedCallback { get; set; }
        [Parameter] public EventCallback ChangeCanceled { get; set; }
        [Parameter] public EventCallback ChangeConfirmed { get; set; }

        [Inject] IStateService StateService { get; set; }
        #endregion

        #region Local Properties
        private bool Visible { get; set; }
        /// <summary>
        /// Messages for rejected adds or edits. Cleared at the start of each add or update check
        /// and whenever the dialog closes.
        /// </summary>
        private List<string> validationMessages = new List<string>();

        // Table specific
        private AssignedUser newAssignedUser;
        /// <summary>
        /// Working set of assignments keyed by Role. Rebuilt on each open.
        /// </summary>
        private GroupedEffectiveDateCollection<AssignedUser, string> assignedUsers;
        private TelerikGrid<AssignedUser> assignedUserGrid;
        /// <summary>
        /// Stays null when the plan is missing from settings, and keeps its previous value when the
        /// enrollment has no benefit plan.
        /// </summary>
        private List<string> benefitPlanRoles;
        #endregion

        #region Event Handlers
        protected override void OnParametersSet()
        {
        }

        /// <summary>
        /// The enrollment argument is not read; the bound Enrollment parameter is used instead.
        /// </summary>
        private void OpenAssignedUserDialog(Enrollment enrollment)
        {
            if (Enrollment != null)
            {
                // A null AssignedUsers list becomes an empty one, so Count is 0 and a blank new
                // entry is started at once.
                assignedUsers = new GroupedEffectiveDateCollection<AssignedUser, string>(Enrollment.AssignedUsers ?? new(), u => u.Role);
                if (assignedUsers.Count == 0) SelectNewAssignedUser();

                if (Enrollment.BenefitPlan != null)
                {
                    var benefitPlanSettings = StateService.Settings.BenefitPlanList.FirstOrDefault(bp => bp.Id == Enrollment.BenefitPlan.Id);
                    benefitPlanRoles = benefitPlanSettings?.AssignedUserRoles;
                }
            }

            // Set even when Enrollment is null, in which case the collection keeps whatever it
            // held from an earlier open.
            Visible = true;
        }

        async Task CloseDialog()
        {
            validationMessages.Clear();
            Visible = false;
            await ChangeCanceled.InvokeAsync();
        }

        async Task SaveAssignedUsers()
        {
            validationMessages.Clear();
            Visible = false;
            await ChangeConfirmed.InvokeAsync();
        }

        // Table specific
        void OnGridStateInitHandler(GridStateEventArgs<AssignedUser> args)
        {
            // Groups rows by EffectiveDateStatus and shows the newest effective dates first. The
            // member strings must match AssignedUser property names.
            args.GridState = new GridState<AssignedUser>
            {
                GroupDescriptors = new List<GroupDescriptor>()
                {
                    new GroupDescriptor
                    {
                        Member = "EffectiveDateStatus",
                        MemberType = typeof(string)
                    }
                },
                SortDescriptors = new List<SortDescriptor>()
                {
                    new SortDescriptor
                    {
                        Member = "EffectiveDate",
                        SortDirection = ListSortDirection.Descending
                    }
                }
            };
        }

        void SelectNewAssignedUser()
        {
            // Role starts null, so AddNewAssignedUser ignores this entry until a role and a user
            // with an Id are chosen.
            newAssignedUser = new AssignedUser
            {
                EffectiveDate = DateTime.Today.Unspecified(),
                Role = null,
                User = new()
            };
        }

        void CancelAddNewAssignedUser()
        {
            validationMessages.Clear();
            newAssignedUser = null;
        }

        void AddNewAssignedUser()
        {
            // Returns without any message while either choice is missing.
            if (newAssignedUser.User.Id == null || newAssignedUser.Role == null) return;

            validationMessages.Clear();
            // Duplicates are judged by calendar day plus role. Two entries on the same day with
            // the same role clash even if their times differ.
            if (Enrollment.AssignedUsers != null && Enrollment.AssignedUsers.Any(u => u.EffectiveDate.Date == newAssignedUser.EffectiveDate.Date && u.Role == newAssignedUser.Role))
            {
                validationMessages.Add($"There is already a User assignment with a date of {newAssignedUser.EffectiveDate.Date.ToShortDateString()} and role '{newAssignedUser.Role}'.");
                return;
            }

            assignedUsers.Add(newAssignedUser);
            // Rebuilds the enrollment's list so the parent sees the new item. Clearing
            // newAssignedUser ends the add step.
            Enrollment.AssignedUsers = new(assignedUsers?.Items);
            newAssignedUser = null;
        }

        void DeleteHandler(GridCommandEventArgs args)
        {
            // Removal goes through the grouped collection, then the enrollment list is rebuilt
            // from it as in AddNewAssignedUser.
            assignedUsers.Remove(args.Item as AssignedUser);
            Enrollment.AssignedUsers = new(assignedUsers?.Items);
        }

        async Task CloseEditorAndSave()
        {
            // Copies only User and Role onto the original item, found by reference, then clears
            // the edit items so the grid leaves edit mode.
            var state = assignedUserGrid?.GetState();
            if (state.EditItem != null)
            {
                var assignedUser = assignedUsers.FirstOrDefault(s => s == state.OriginalEditItem);
                assignedUser.User = state.EditItem.User;
                assignedUser.Role = state.EditItem.Role;
                state.EditItem = null;
                state.OriginalEditItem = null;

                await assignedUserGrid.SetStateAsync(state);
            }
        }

        void UpdateHandler(GridCommandEventArgs args)
        {
            var item = args.Item as AssignedUser;

            // Check to see if the date/role combination already exists (should be unique)
            var state = assignedUserGrid?.GetState();
            validationMessages.Clear();
            // Excludes the item being edited, so saving an unchanged date and role is not flagged
            // as a duplicate of itself.
            if (Enrollment.AssignedUsers.Any(u => u.EffectiveDate.Date == item.EffectiveDate.Date && u.Role == item.Role && u != state.OriginalEditItem))
            {
                validationMessages.Add($"There is already a User assignment with a date of {item.EffectiveDate.Date.ToShortDateString()} and role '{item.Role}'.");
                return;
            }

            if (state.EditItem != null)
            {
                // Updates the original object in place rather than replacing it. Unlike
                // CloseEditorAndSave, this also copies EffectiveDate.
                var assignedUser = assignedUsers.FirstOrDefault(s => s == state.OriginalEditItem);
                assignedUser.EffectiveDate = item.EffectiveDate;
                assignedUser.User = item.User;
                assignedUser.Role = item.Role;
            }
        }

        private void SetAppUser(AssignedUser assignedUser, string id)
        {
            // A null id gives a fresh empty User; otherwise the matching app user from settings is
            // wrapped in a new User object.
            assignedUser.User = id != null
                ? new(StateService.Settings?.AppUserList.Find(u => u.Id == id))
                : new();
        }
        #endregion
    }
}

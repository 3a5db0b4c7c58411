/*
 * Drives a Blazor dialog for editing a member's demographic details. OpenDialog loads the race and
 * ethnicity choice lists, reads the external-integration setting and shows the dialog. Save runs
 * the form's own validation, then CustomValidate; it hides the dialog and raises ChangeConfirmed
 * only when both pass. CloseDialog hides the dialog and raises ChangeCanceled instead. The
 * validation flags and message fields are set by CustomValidate and kept until a later call passes
 * every check.
 */
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Garmelin.Components
{
    public partial class MemberDemoDialog
    {
        [CascadingParameter] public Member? Member { get; set; }
        [Parameter] public Microsoft.AspNetCore.Components.EventCallback<Member> MemberChanged { get; set; }
        [Inject] private IApiService? ApiService { get; set; }
        [Inject] private IStateService? StateService { get; set; }
        [Parameter] public EventCallback OnMemberSavedCallback { get; set; }
        [Parameter] public EventCallback ChangeCanceled { get; set; }
        [Parameter] public EventCallback ChangeConfirmed { get; set; }

        private bool Visible;
        private EditForm demographicEditForm;
        private ValidationSummary validationSummary;

        private List<string> validationMessages = new List<string>();
        public List<Ethnicity> EthnicityList { get; set; } = new(0);
        public List<Race> RaceList { get; set; } = new(0);

        private async Task OpenDialog() 
        {
            // Each list is sorted by Name, and a null API result becomes an empty list, so the
            // dialog can bind to it without null checks.
            RaceList = (await ApiService.GetListAsync<Member, Race>(null, "racelist", null, null))?.OrderBy(t => t.Name).ToList() ?? new List<Race>() ;
            EthnicityList = (await ApiService.GetListAsync<Member, Ethnicity>(null, "ethnicitylist", null, null))?.OrderBy(t => t.Name).ToList() ?? new List<Ethnicity>();
            // The setting is read again every time the dialog opens, so a changed configuration
            // takes effect on the next open.
            EnableExternalIntegration = StateService.Settings.Configuration.EnableExternalIntegration;
            Visible = true;
        }

        private async Task CloseDialog() 
        { 
            validationMessages.Clear();
            Visible = false;
            await ChangeCanceled.InvokeAsync();
        }

        private async Task Save()
        {
            // Because of short-circuit evaluation, CustomValidate and its API call run only after
            // the built-in form validation has passed.
            if (!demographicEditForm.EditContext.Validate() || !await CustomValidate())
                return;

            validationMessages.Clear();
            Visible = false;

            await ChangeConfirmed.InvokeAsync();
        }

        private string? duplicateEmailMessage;
        private bool phone1TypeInvalid;
        private bool phone2TypeInvalid;
        private bool phone3TypeInvalid;
        private bool EnableExternalIntegration;
        /// <summary>
        /// The checks run in this order: duplicate email, then phone types 1, 2 and 3. The first
        /// failure sets its flag and returns false at once. For example, if Phone1 has a value but
        /// its type is Unspecified, phone1TypeInvalid becomes true and phones 2 and 3 are not
        /// checked. Earlier flags are cleared only when every check passes.
        /// </summary>
        private async Task<bool> CustomValidate()
        {
            if (Member.Email.IsNotNullOrEmpty())
            {
                ServiceResult<string> result =
                    await ApiService.GetAsync<Member, ServiceResult<string>>(new Dictionary<string, string>
                        { { "MemberId", Member.Id }, { "email", Member.Email } }, "emailduplicate", null, "Could not check for duplicate email.");

                // When the check fails, the service's message is kept for display and the
                // remaining checks are skipped.
                if (!result.Successful)
                {
                    duplicateEmailMessage = result.Message;
                    StateHasChanged();
                    return false;
                }
            }

            if (Member.Phone1.IsNotNullOrEmpty() && Member.Phone1Type == PhoneType.Unspecified)
            {
                phone1TypeInvalid = true;
                StateHasChanged();
                return false;
            }

            if (Member.Phone2.IsNotNullOrEmpty() && Member.Phone2Type == PhoneType.Unspecified)
            {
                phone2TypeInvalid = true;
                StateHasChanged();
                return false;
            }

            if (Member.Phone3.IsNotNullOrEmpty() && Member.Phone3Type == PhoneType.Unspecified)
            {
                phone3TypeInvalid = true;
                StateHasChanged();
                return false;
            }

            duplicateEmailMessage = null;
            phone1TypeInvalid = phone2TypeInvalid = phone3TypeInvalid = false;

            return true;
        }


        private void OnMemberGroupChange(object theUserInput)
        {
            // Only a string input can match a group Id. If nothing matches, Member is left
            // unchanged.
            MemberGroup? memberGroup = StateService.Settings.MemberGroupList.Where(d => d.Id == theUserInput as string).FirstOrDefault();
            if (memberGroup != null)
            {
                // Only the name is copied into the member's existing group object; its Id is not
                // updated here.
                Member.MemberGroup.Name = memberGroup.Name;
            }
        }
    }
}

/*
 * Drives a dialog for editing a member's Medicare ID (MBI). OpenDialog shows it only when a
 * cascaded Member exists, then loads that member's Part D ID from the API. Save runs a length
 * check, then form validation, then an MBI pattern check, before it hides the dialog and fires
 * ChangeConfirmed. CloseDialog clears all messages and fires ChangeCanceled. OnMbiValueChange
 * removes the required message from validationMessages once the length check passes.
 */
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.Text.RegularExpressions;
using Telerik.SvgIcons;

namespace Garmelin.Components;

public partial class MedicareDialog
{
    private bool Visible;
    private List<string> validationMessages = [];
    private EditForm? editForm;

    [Inject] private IApiService ApiService { get; set; } = default!;
    [Inject] private IStateService StateService { get; set; } = default!;

    [CascadingParameter] public Member? Member { get; set; }

    [Parameter] public EventCallback<Member> MemberChanged { get; set; }
    [Parameter] public EventCallback OnMemberSavedCallback { get; set; }
    [Parameter] public EventCallback ChangeCanceled { get; set; }
    [Parameter] public EventCallback ChangeConfirmed { get; set; }

    private string? memberPartDId;
    private const string MbiErrorMessage = "MBI is required.";

    private async Task OpenDialog()
    {
        if (Member is not null)
        {
            Visible = true;

            // Visible is set before this await, so the dialog can render while memberPartDId is
            // still null.
            var response = await ApiService.GetAsync<Member, string?>(new Dictionary<string, string> { { "memberId", Member.Id } }, "GetMemberPartDId");
            memberPartDId = response;
        }
    }

    private async Task CloseDialog()
    {
        validationMessages.Clear();
        Visible = false;
        await ChangeCanceled.InvokeAsync();
    }

    private async Task Save()
    {
        // The length check runs before form validation, so an empty or 10-character ID stops here
        // with the required message.
        if (!IsMbiValid(Member!.Medicare.MedicareId))
        {
            AddValidationError(MbiErrorMessage);
            return;
        }

        if (!editForm!.EditContext!.Validate())
        {
            return;
        }

        // Clears stale messages, so after this point only the format error can remain.
        validationMessages.Clear();
        // The pattern needs 11 characters: digits at positions 1, 4, 7, 10 and 11, letters at 2,
        // 5, 8 and 9, and a digit or letter at 3 and 6. The letters S, L, O, I, B and Z are
        // rejected.
        if (Member!.Medicare.MedicareId is not null && !Regex.Match(Member!.Medicare.MedicareId, @"^\d(?![SLOIBZ])[A-Z](?:\d|(?![SLOIBZ])[A-Z])\d(?![SLOIBZ])[A-Z](?:\d|(?![SLOIBZ])[A-Z])\d(?![SLOIBZ])[A-Z](?![SLOIBZ])[A-Z]\d\d$").Success)
        {
            validationMessages.Add("Invalid MBI format.");
            return;
        }

        Visible = false;
        await ChangeConfirmed.InvokeAsync();
    }

    private void OnMbiValueChange(object obj)
    {
        if (IsMbiValid(Member!.Medicare.MedicareId))
        {
            validationMessages.RemoveAll(x => x == MbiErrorMessage);
        }
    }

    private bool IsMbiValid(string? medicareId)
    {
        // Only the length is checked here. For example, "12345678901" passes this check but then
        // fails the pattern in Save.
        return !string.IsNullOrEmpty(medicareId) && medicareId.Length == 11;
    }

    private void AddValidationError(string message)
    {
        // Skipping duplicates means repeated failed saves show the message only once.
        if (validationMessages.Contains(message))
        {
            return;
        }

        validationMessages.Add(message);
        editForm!.EditContext?.NotifyValidationStateChanged();
    }
}

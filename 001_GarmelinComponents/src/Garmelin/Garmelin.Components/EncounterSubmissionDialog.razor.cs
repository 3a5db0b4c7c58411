/*
 * Code-behind for a Blazor dialog that edits one encounter submission in place: its header
 * diagnoses, encounter lines and institutional diagnosis, procedure and occurrence fields. Every
 * edit mutates the shared EncounterSubmission object directly, and nothing reaches the server
 * until a save, void or exclude action sends it with ApiService.PutAsync. Each of those actions
 * asks for confirmation and, after the PUT, raises EncountersUpdated and then CloseRequested. The
 * two save paths run Validate before the PUT. Status and permission checks decide whether the
 * encounter is read-only and whether it can be voided.
 */
using Garmelin.Components.Common;
using Garmelin.Models;
using Garmelin.Services;
using static Garmelin.Models.Claim;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.FontIcons;
using Telerik.SvgIcons;
using static Garmelin.Models.Extensions;
using static Garmelin.Common.Extensions.StringExtensions;

namespace Garmelin.Components;

public partial class EncounterSubmissionDialog : MComponent
{
	/// <summary>
	/// Set by a grid row click and cleared by CloseSelectedEncounterLine; while it is non-null, one
	/// encounter line is being edited.
	/// </summary>
	private EncounterLine? selectedEncounterLine;
	/// <summary>
	/// Snapshot of the encounter's diagnoses, taken when a row is selected; later header diagnosis
	/// edits do not refresh it until another row is clicked.
	/// </summary>
	private List<DiagnosisCodeDescription>? selectedEncounterDiagnoses;
	/// <summary>
	/// Pending picks for the add actions; each Add method clears its own field after storing the
	/// pick.
	/// </summary>
	private DiagnosisCodeDescription? newPatientReasonDiagnosis, newECode, newDiagnosisCode;
	
	/// <summary>
	/// Copied from the submission's status in OnInitialized and not written anywhere else in this
	/// class.
	/// </summary>
	private Edi837SubmissionStatus statusChange;
	private List<EnumModel<EncounterExclusionReason>> encounterExclusionReasons;

	/// <summary>
	/// Every handler dereferences this object without a null check, and OnInitialized reads its
	/// Status, so it must be set before the component initializes.
	/// </summary>
	[Parameter]
	public EncounterSubmission? EncounterSubmission { get; set; }

	/// <summary>
	/// Raised only after a successful PUT and always before CloseRequested, so the parent can
	/// reload while the dialog is still open.
	/// </summary>
	[Parameter]
	public EventCallback EncountersUpdated { get; set; }

	[Parameter]
	public EventCallback CloseRequested { get; set; }

	/// <summary>
	/// Supplied by an ancestor component; all confirm and alert prompts go through it.
	/// </summary>
	[CascadingParameter]
	public DialogFactory Dialogs { get; set; }

	// Properties
	private bool SelectedEncounterReadOnly
	{
		// Editable only when the user has write permission and the status is none of Ready,
		// Generated or Submitted, and is not Complete with a voided encounter. For example,
		// Complete with a non-void encounter is editable, but Complete with a void encounter is
		// read-only. A null StateService makes the permission test null rather than true, so the
		// encounter becomes read-only.
		get
		{
			// Users with the Secure Area permission can edit encounters
			if (StateService?.HasPermission(SecureArea.process_837encounters, AccessLevel.write) == true
				&& EncounterSubmission?.Status != Edi837SubmissionStatus.Ready
				&& EncounterSubmission?.Status != Edi837SubmissionStatus.Generated
				&& EncounterSubmission?.Status != Edi837SubmissionStatus.Submitted
				&& !(EncounterSubmission?.Status == Edi837SubmissionStatus.Complete && EncounterSubmission.Encounter.Void))
			{
				return false;
			}

			return true;
		}
	}

	private bool SelectedEncounterVoidable
	{
		// Voidable requires write permission, a non-void encounter and a status of Ready,
		// Generated or Submitted. Those statuses also make SelectedEncounterReadOnly true, so a
		// voidable encounter is always read-only.
		get
		{
			if (StateService?.HasPermission(SecureArea.process_837encounters, AccessLevel.write) == true)
			{
				// Voidable if not already void and status is Ready, Generated, or Submitted
				if (EncounterSubmission?.Encounter.Void != true
					&& (EncounterSubmission?.Status == Edi837SubmissionStatus.Ready
					|| EncounterSubmission?.Status == Edi837SubmissionStatus.Generated
					|| EncounterSubmission?.Status == Edi837SubmissionStatus.Submitted))
				{
					return true;
				}
			}

			return false;
		}
	}

	protected override void OnInitialized()
	{
		statusChange = EncounterSubmission.Status;
		encounterExclusionReasons = Extensions.GetEnumModels<EncounterExclusionReason>(false);

		base.OnInitialized();
	}

	/// <summary>
	/// Collects every failure message rather than stopping at the first one, and is valid only when
	/// the list is empty. Consolidated claims skip the per-line diagnosis check. The status check
	/// reads the current Status, which is why SaveAndSubmitEncounterSubmission sets the status
	/// before calling this method.
	/// </summary>
	private (bool valid, List<string> messages) Validate()
	{
		List<string> messages = new List<string>();

		if (EncounterSubmission.ClaimType != ClaimType.Consolidated)
		{
			if (EncounterSubmission.ClaimLines().Any(l => !l.Diagnoses().Any()))
			{
				messages.Add("Encounter lines missing diagnosis.");
			}
		}

		if (EncounterSubmission.Status == Edi837SubmissionStatus.Ready || EncounterSubmission.Status == Edi837SubmissionStatus.Generated) //if the status is ready or generated:
		{
			// For example, three lines that are all marked Exclude fail this check in the same way
			// an empty line list does.
			if (EncounterSubmission.ClaimLines().Count() == 0 || EncounterSubmission.ClaimLines().All(l => l.Exclude))
			{
				messages.Add("There are no submittable encounter lines.");
			}
		}

		return (messages.Count == 0, messages);
	}

	private async Task CloseEncounterSubmissionWindow()
	{
		await CloseRequested.InvokeAsync();
	}

	private async Task SaveEncounterSubmission()
	{
		// Validation runs before the confirmation prompt here. If the user cancels the prompt, the
		// edits stay in memory on the shared object, but they are not saved.
		var (valid, messages) = Validate();
		if (!valid)
		{
			await Dialogs.AlertAsync("Encounter is invalid." + Environment.NewLine + string.Join(Environment.NewLine, messages), "Validation");
			return;
		}

		if (await Dialogs.ConfirmAsync("The linked Claim/Note will not be updated with any changes made to this encounter. Do you want to continue?", "Save Confirmation"))
		{
			await ApiService.PutAsync(EncounterSubmission, null, false);
			await EncountersUpdated.InvokeAsync();
			await CloseEncounterSubmissionWindow();
		}
	}

	/// <summary>
	/// Here the confirmation comes first, because the status must change before Validate can check
	/// the submittable-line rule against it.
	/// </summary>
	private async Task SaveAndSubmitEncounterSubmission()
	{
		if (await Dialogs.ConfirmAsync("The linked Claim/Note will not be updated with any changes made to this encounter. Do you want to continue?", "Save Confirmation"))
		{
			Edi837SubmissionStatus previousStatus = EncounterSubmission.Status;
			// The status becomes Ready if any history entry was ever Submitted, otherwise
			// Generated. For example, a first-time submission with no Submitted history becomes
			// Generated.
			EncounterSubmission.Status = EncounterSubmission.History.Any(h => h.Status == Edi837SubmissionStatus.Submitted) ? Edi837SubmissionStatus.Ready : Edi837SubmissionStatus.Generated;

			var (valid, messages) = Validate();
			if (!valid)
			{
				await Dialogs.AlertAsync("Encounter is invalid." + Environment.NewLine + string.Join(Environment.NewLine, messages), "Validation");
				// Restores the earlier status so that a failed validation leaves no status change
				// behind on the shared object.
				EncounterSubmission.Status = previousStatus;
				return;
			}

			await ApiService.PutAsync(EncounterSubmission, null, false);
			await EncountersUpdated.InvokeAsync();
			await CloseEncounterSubmissionWindow();
		}
	}

	private async Task VoidEncounterSubmission()
	{
		if (await Dialogs.ConfirmAsync("This Encounter will be voided, but the linked Claim/Note must be manually voided. Do you want to continue?", "Confirm Void"))
		{
			// The "void" argument selects the void request. Nothing is changed locally and
			// Validate is not run.
			await ApiService.PutAsync(EncounterSubmission, "void", false);
			await EncountersUpdated.InvokeAsync();
			await CloseEncounterSubmissionWindow();
		}
	}

	// Actions
	private async Task IgnoreEncounterSubmission()
	{
		// The status is changed locally before the PUT, so the object that is sent already carries
		// Excluded. This path does not validate.
		if (await Dialogs.ConfirmAsync("Are you sure you want to exclude this encounter?", "Confirm"))
		{
			EncounterSubmission.ChangeStatus(Edi837SubmissionStatus.Excluded);
			await ApiService.PutAsync(EncounterSubmission, null, false);
			await EncountersUpdated.InvokeAsync();
			await CloseEncounterSubmissionWindow();
		}
	}

	private void DeleteDiagnosis(int index)
	{
		DiagnosisCodeDescription? diagnosis;
		// Accepts 1-based slots 1 to 8 only. Any other index, including 9 to 12, returns without
		// changing anything. The chosen slot must be non-null, because its DiagnosisCodeInfo is
		// read before the slot is cleared.
		switch (index)
		{
			case 1:
				diagnosis = EncounterSubmission.Encounter.Diagnosis1.DiagnosisCodeInfo;
				EncounterSubmission.Encounter.Diagnosis1 = null;
				break;
			case 2:
				diagnosis = EncounterSubmission.Encounter.Diagnosis2.DiagnosisCodeInfo;
				EncounterSubmission.Encounter.Diagnosis2 = null;
				break;
			case 3:
				diagnosis = EncounterSubmission.Encounter.Diagnosis3.DiagnosisCodeInfo;
				EncounterSubmission.Encounter.Diagnosis3 = null;
				break;
			case 4:
				diagnosis = EncounterSubmission.Encounter.Diagnosis4.DiagnosisCodeInfo;
				EncounterSubmission.Encounter.Diagnosis4 = null;
				break;
			case 5:
				diagnosis = EncounterSubmission.Encounter.Diagnosis5.DiagnosisCodeInfo;
				EncounterSubmission.Encounter.Diagnosis5 = null;
				break;
			case 6:
				diagnosis = EncounterSubmission.Encounter.Diagnosis6.DiagnosisCodeInfo;
				EncounterSubmission.Encounter.Diagnosis6 = null;
				break;
			case 7:
				diagnosis = EncounterSubmission.Encounter.Diagnosis7.DiagnosisCodeInfo;
				EncounterSubmission.Encounter.Diagnosis7 = null;
				break;
			case 8:
				diagnosis = EncounterSubmission.Encounter.Diagnosis8.DiagnosisCodeInfo;
				EncounterSubmission.Encounter.Diagnosis8 = null;
				break;
			default:
				return;
		}

		// Lines refer to diagnoses by code, so every line pointer (Diagnosis1 to 4) that matches
		// the removed code is cleared. For example, deleting slot 2 with code X clears each line's
		// references to X.
		foreach (EncounterLine encounterLine in this.EncounterSubmission.Encounter.EncounterLines)
		{
			if (encounterLine.Diagnosis1?.Code == diagnosis.Code)
			{
				encounterLine.Diagnosis1 = null;
			}
			if (encounterLine.Diagnosis2?.Code == diagnosis.Code)
			{
				encounterLine.Diagnosis2 = null;
			}
			if (encounterLine.Diagnosis3?.Code == diagnosis.Code)
			{
				encounterLine.Diagnosis3 = null;
			}
			if (encounterLine.Diagnosis4?.Code == diagnosis.Code)
			{
				encounterLine.Diagnosis4 = null;
			}
		}
	}

	private void UpdatePrincipalDiagnosis(DiagnosisCodeDescription diagnosisCodeDescription)
	{
		// Creates the principal diagnosis wrapper when it is missing, so the assignment below
		// always has a target. The admitting diagnosis method follows the same pattern.
		EncounterSubmission.Encounter.InstitutionalFields.PrincipalDiagnosis ??= new ClaimDiagnosis();
		EncounterSubmission.Encounter.InstitutionalFields.PrincipalDiagnosis.DiagnosisCodeInfo = diagnosisCodeDescription;
	}

	private void UpdateAdmittingDiagnosis(DiagnosisCodeDescription diagnosisCodeDescription)
	{
		EncounterSubmission.Encounter.InstitutionalFields.AdmittingDiagnosis ??= new ClaimDiagnosis();
		EncounterSubmission.Encounter.InstitutionalFields.AdmittingDiagnosis.DiagnosisCodeInfo = diagnosisCodeDescription;
	}

	private void AddPatientReasonDiagnosis(DiagnosisCodeDescription diagnosisCodeDescription)
	{
		// Sequence is the count before the add, so it is zero-based: the first entry gets 0 and
		// the third gets 2. The delete methods do not renumber it.
		EncounterSubmission.Encounter.InstitutionalFields.ReasonDiagnoses.Add(new ClaimDiagnosis
		{
			DiagnosisCodeInfo = diagnosisCodeDescription,
			Sequence = EncounterSubmission.Encounter.InstitutionalFields.ReasonDiagnoses.Count
		});
		// Replaces the list with a copy that holds the same items under a new list reference.
		EncounterSubmission.Encounter.InstitutionalFields.ReasonDiagnoses = EncounterSubmission.Encounter.InstitutionalFields.ReasonDiagnoses.ToList();
		newPatientReasonDiagnosis = null;
	}

	private void AddECode(DiagnosisCodeDescription diagnosisCodeDescription)
	{
		EncounterSubmission.Encounter.InstitutionalFields.ECodes.Add(new ClaimDiagnosis
		{
			DiagnosisCodeInfo = diagnosisCodeDescription,
			Sequence = EncounterSubmission.Encounter.InstitutionalFields.ECodes.Count
		});
		EncounterSubmission.Encounter.InstitutionalFields.ECodes = EncounterSubmission.Encounter.InstitutionalFields.ECodes.ToList();
		newECode = null;
	}

	private void AddDiagnosisCode(DiagnosisCodeDescription diagnosisCodeDescription)
	{
		// The new diagnosis goes into the first empty header slot. When all 12 slots are filled,
		// FirstEmptyDiagnosisSlot returns 12, no case matches and nothing is stored, but
		// newDiagnosisCode is still cleared.
		ClaimDiagnosis claimDiagnosis = new ClaimDiagnosis { DiagnosisCodeInfo = diagnosisCodeDescription };

		switch (FirstEmptyDiagnosisSlot())
		{
			case 0:
				EncounterSubmission.Encounter.Diagnosis1 = claimDiagnosis;
				break;
			case 1:
				EncounterSubmission.Encounter.Diagnosis2 = claimDiagnosis;
				break;
			case 2:
				EncounterSubmission.Encounter.Diagnosis3 = claimDiagnosis;
				break;
			case 3:
				EncounterSubmission.Encounter.Diagnosis4 = claimDiagnosis;
				break;
			case 4:
				EncounterSubmission.Encounter.Diagnosis5 = claimDiagnosis;
				break;
			case 5:
				EncounterSubmission.Encounter.Diagnosis6 = claimDiagnosis;
				break;
			case 6:
				EncounterSubmission.Encounter.Diagnosis7 = claimDiagnosis;
				break;
			case 7:
				EncounterSubmission.Encounter.Diagnosis8 = claimDiagnosis;
				break;
			case 8:
				EncounterSubmission.Encounter.Diagnosis9 = claimDiagnosis;
				break;
			case 9:
				EncounterSubmission.Encounter.Diagnosis10 = claimDiagnosis;
				break;
			case 10:
				EncounterSubmission.Encounter.Diagnosis11 = claimDiagnosis;
				break;
			case 11:
				EncounterSubmission.Encounter.Diagnosis12 = claimDiagnosis;
				break;
		}
		newDiagnosisCode = null;
	}

	private int FirstEmptyDiagnosisSlot()
	{
		var encounter = EncounterSubmission.Encounter;
		ClaimDiagnosis?[] slots =
		{
			encounter.Diagnosis1, encounter.Diagnosis2, encounter.Diagnosis3, encounter.Diagnosis4,
			encounter.Diagnosis5, encounter.Diagnosis6, encounter.Diagnosis7, encounter.Diagnosis8,
			encounter.Diagnosis9, encounter.Diagnosis10, encounter.Diagnosis11, encounter.Diagnosis12
		};
		// Returns the zero-based index of the first null slot, or 12 when none is null. For
		// example, with Diagnosis1 and Diagnosis2 filled and Diagnosis3 empty, it returns 2, and
		// AddDiagnosisCode stores the new entry in Diagnosis3.
		int slot = Array.IndexOf(slots, null);
		return slot < 0 ? slots.Length : slot;
	}

	private void UpdatePatientReasonDiagnosis(int index, DiagnosisCodeDescription diagnosisCodeDescription)
	{
		// The index is 1-based. An out-of-range index falls back to the last entry, so index 5 on
		// a three-item list updates item 3. An empty list yields null, and the assignment then
		// throws NullReferenceException. The same lookup appears in the other Update methods that
		// take an index.
		List<ClaimDiagnosis> diagnoses = EncounterSubmission.Encounter.InstitutionalFields.ReasonDiagnoses;
		(diagnoses.ElementAtOrDefault(index - 1) ?? diagnoses.ElementAtOrDefault(diagnoses.Count - 1)).DiagnosisCodeInfo = diagnosisCodeDescription;
	}

	private void UpdateECode(int index, DiagnosisCodeDescription diagnosisCodeDescription)
	{
		List<ClaimDiagnosis> eCodes = EncounterSubmission.Encounter.InstitutionalFields.ECodes;
		(eCodes.ElementAtOrDefault(index - 1) ?? eCodes.ElementAtOrDefault(eCodes.Count - 1)).DiagnosisCodeInfo = diagnosisCodeDescription;
	}

	private void DeletePatientReasonDiagnosis(ClaimDiagnosis claimDiagnosis)
	{
		// List.Remove drops the first entry that equals the argument and does nothing if there is
		// no such entry; the copy below then gives the list a new reference.
		EncounterSubmission.Encounter.InstitutionalFields.ReasonDiagnoses.Remove(claimDiagnosis);
		EncounterSubmission.Encounter.InstitutionalFields.ReasonDiagnoses = EncounterSubmission.Encounter.InstitutionalFields.ReasonDiagnoses.ToList();
	}

	private void DeleteECode(ClaimDiagnosis claimDiagnosis)
	{
		EncounterSubmission.Encounter.InstitutionalFields.ECodes.Remove(claimDiagnosis);
		EncounterSubmission.Encounter.InstitutionalFields.ECodes = EncounterSubmission.Encounter.InstitutionalFields.ECodes.ToList();
	}

	private void UpdateDiagnosis(int index, DiagnosisCodeDescription diagnosisCodeDescription)
	{
		// Slots 1 to 8 only. The old description is captured before it is overwritten, because the
		// line loop below matches on the old code. Matching after the assignment would compare
		// against the new code.
		DiagnosisCodeDescription diagnosis;
		switch (index)
		{
			case 1:
				diagnosis = EncounterSubmission.Encounter.Diagnosis1.DiagnosisCodeInfo;
				EncounterSubmission.Encounter.Diagnosis1.DiagnosisCodeInfo = diagnosisCodeDescription;
				break;
			case 2:
				diagnosis = EncounterSubmission.Encounter.Diagnosis2.DiagnosisCodeInfo;
				EncounterSubmission.Encounter.Diagnosis2.DiagnosisCodeInfo = diagnosisCodeDescription;
				break;
			case 3:
				diagnosis = EncounterSubmission.Encounter.Diagnosis3.DiagnosisCodeInfo;
				EncounterSubmission.Encounter.Diagnosis3.DiagnosisCodeInfo = diagnosisCodeDescription;
				break;
			case 4:
				diagnosis = EncounterSubmission.Encounter.Diagnosis4.DiagnosisCodeInfo;
				EncounterSubmission.Encounter.Diagnosis4.DiagnosisCodeInfo = diagnosisCodeDescription;
				break;
			case 5:
				diagnosis = EncounterSubmission.Encounter.Diagnosis5.DiagnosisCodeInfo;
				EncounterSubmission.Encounter.Diagnosis5.DiagnosisCodeInfo = diagnosisCodeDescription;
				break;
			case 6:
				diagnosis = EncounterSubmission.Encounter.Diagnosis6.DiagnosisCodeInfo;
				EncounterSubmission.Encounter.Diagnosis6.DiagnosisCodeInfo = diagnosisCodeDescription;
				break;
			case 7:
				diagnosis = EncounterSubmission.Encounter.Diagnosis7.DiagnosisCodeInfo;
				EncounterSubmission.Encounter.Diagnosis7.DiagnosisCodeInfo = diagnosisCodeDescription;
				break;
			case 8:
				diagnosis = EncounterSubmission.Encounter.Diagnosis8.DiagnosisCodeInfo;
				EncounterSubmission.Encounter.Diagnosis8.DiagnosisCodeInfo = diagnosisCodeDescription;
				break;
			default:
				return;
		}

		// Each matching line pointer is replaced with the new description object itself, so that
		// line and header share it.
		foreach (EncounterLine encounterLine in this.EncounterSubmission.Encounter.EncounterLines)
		{
			if (encounterLine.Diagnosis1?.Code == diagnosis.Code)
			{
				encounterLine.Diagnosis1 = diagnosisCodeDescription;
			}
			if (encounterLine.Diagnosis2?.Code == diagnosis.Code)
			{
				encounterLine.Diagnosis2 = diagnosisCodeDescription;
			}
			if (encounterLine.Diagnosis3?.Code == diagnosis.Code)
			{
				encounterLine.Diagnosis3 = diagnosisCodeDescription;
			}
			if (encounterLine.Diagnosis4?.Code == diagnosis.Code)
			{
				encounterLine.Diagnosis4 = diagnosisCodeDescription;
			}
		}
	}

	private void SelectEncounterLine(GridRowClickEventArgs args)
	{
		// Takes the diagnosis snapshot before recording the row, so the line editor's choices
		// reflect the header as it is at the moment of the click.
		selectedEncounterDiagnoses = EncounterSubmission.Encounter.Diagnoses().ToList();
		selectedEncounterLine = (EncounterLine)args.Item;
	}

	private void CloseSelectedEncounterLine()
	{
		selectedEncounterLine = null;
	}

	private void DeleteEncounterLine(GridCommandEventArgs args)
	{
		// Removes the row only from the in-memory list. If it is the selected line,
		// selectedEncounterLine still refers to it.
		EncounterSubmission.Encounter.EncounterLines.Remove((EncounterLine)args.Item);
	}

	#region Institutional Procedure Codes

	// Principal Procedure Code
	private void UpdatePrincipalProcedureCode(string? code = null)
	{
		// Clearing the code while no date is set removes the whole principal procedure entry.
		// Otherwise an entry is created if needed and the code is set. For example, an empty code
		// with a date keeps the entry, with an empty Code.
		if (code.IsNullOrEmpty() && EncounterSubmission.Encounter.InstitutionalFields.PrincipalProcedureCode?.Date is null)
		{
			EncounterSubmission.Encounter.InstitutionalFields.PrincipalProcedureCode = null;
		}
		else
		{
			EncounterSubmission.Encounter.InstitutionalFields.PrincipalProcedureCode ??= new ClaimProcedureCode();
			EncounterSubmission.Encounter.InstitutionalFields.PrincipalProcedureCode.Code = code;
		}
	}

	private void UpdatePrincipalProcedureDate(DateTime? date = null)
	{
		// This mirrors UpdatePrincipalProcedureCode: a null date removes the entry only when there
		// is no entry or its code is empty. Otherwise an entry is created if needed and the date
		// is set.
		if (date is null && (EncounterSubmission.Encounter.InstitutionalFields.PrincipalProcedureCode is null || EncounterSubmission.Encounter.InstitutionalFields.PrincipalProcedureCode.Code.IsNullOrEmpty()))
		{
			EncounterSubmission.Encounter.InstitutionalFields.PrincipalProcedureCode = null;
		}
		else
		{
			EncounterSubmission.Encounter.InstitutionalFields.PrincipalProcedureCode ??= new ClaimProcedureCode();
			EncounterSubmission.Encounter.InstitutionalFields.PrincipalProcedureCode.Date = date;
		}
	}

	// Other Procedure Codes
	private void AddOtherProcedureCode()
	{
		// Index is the count before the add, so it is zero-based. A blank entry is added and
		// filled in later through the two Update methods below.
		EncounterSubmission.Encounter.InstitutionalFields.OtherProcedureCodes.Add(new ClaimProcedureCode { Index = EncounterSubmission.Encounter.InstitutionalFields.OtherProcedureCodes.Count });
		EncounterSubmission.Encounter.InstitutionalFields.OtherProcedureCodes = EncounterSubmission.Encounter.InstitutionalFields.OtherProcedureCodes.ToList();
	}

	private void UpdateOtherProcedureCode(int index, string code)
	{
		List<ClaimProcedureCode> codes = EncounterSubmission.Encounter.InstitutionalFields.OtherProcedureCodes;
		(codes.ElementAtOrDefault(index - 1) ?? codes.ElementAtOrDefault(codes.Count - 1)).Code = code;
	}

	private void UpdateOtherProcedureDate(int index, DateTime? date)
	{
		List<ClaimProcedureCode> codes = EncounterSubmission.Encounter.InstitutionalFields.OtherProcedureCodes;
		(codes.ElementAtOrDefault(index - 1) ?? codes.ElementAtOrDefault(codes.Count - 1)).Date = date;
	}

	private void DeleteOtherProcedureCode(ClaimProcedureCode claimProcedureCode)
	{
		EncounterSubmission.Encounter.InstitutionalFields.OtherProcedureCodes.Remove(claimProcedureCode);
		EncounterSubmission.Encounter.InstitutionalFields.OtherProcedureCodes = EncounterSubmission.Encounter.InstitutionalFields.OtherProcedureCodes.ToList();
	}

	#endregion

	#region Institutional Occurrence Information

	// Occurrence Code
	private void UpdateOccurrenceCode(int index, string code)
	{
		// Uses the same 1-based lookup with a fallback to the last entry. With an empty
		// OccurrenceCodes list, the call throws NullReferenceException.
		List<ClaimOccurrenceCode> codes = EncounterSubmission.Encounter.InstitutionalFields.OccurrenceCodes;
		(codes.ElementAtOrDefault(index - 1) ?? codes.ElementAtOrDefault(codes.Count - 1)).Code = code;
	}

	private void UpdateOccurrenceDate(int index, DateTime? date)
	{
		List<ClaimOccurrenceCode> codes = EncounterSubmission.Encounter.InstitutionalFields.OccurrenceCodes;
		(codes.ElementAtOrDefault(index - 1) ?? codes.ElementAtOrDefault(codes.Count - 1)).Date = date;
	}

	private void DeleteOccurrenceCode(ClaimOccurrenceCode occurrenceCode)
	{
		EncounterSubmission.Encounter.InstitutionalFields.OccurrenceCodes.Remove(occurrenceCode);
		EncounterSubmission.Encounter.InstitutionalFields.OccurrenceCodes = EncounterSubmission.Encounter.InstitutionalFields.OccurrenceCodes.ToList();
	}

	private void AddOccurrenceCode()
	{
		// Adds a blank occurrence with no index or sequence set. Its code and date are filled in
		// later through UpdateOccurrenceCode and UpdateOccurrenceDate.
		EncounterSubmission.Encounter.InstitutionalFields.OccurrenceCodes.Add(new ClaimOccurrenceCode());
		EncounterSubmission.Encounter.InstitutionalFields.OccurrenceCodes = EncounterSubmission.Encounter.InstitutionalFields.OccurrenceCodes.ToList();
	}


	// Occurrence Span Code
	private void UpdateOccurrenceSpanCode(int index, string code)
	{
		// The start and end dates of a span are set independently, and nothing here checks that
		// the start comes before the end.
		List<ClaimOccurrenceSpan> codes = EncounterSubmission.Encounter.InstitutionalFields.OccurrenceSpans;
		(codes.ElementAtOrDefault(index - 1) ?? codes.ElementAtOrDefault(codes.Count - 1)).Code = code;
	}

	private void UpdateOccurrenceSpanStartDate(int index, DateTime? date)
	{
		List<ClaimOccurrenceSpan> codes = EncounterSubmission.Encounter.InstitutionalFields.OccurrenceSpans;
		(codes.ElementAtOrDefault(index - 1) ?? codes.ElementAtOrDefault(codes.Count - 1)).StartDate = date;
	}

	private void UpdateOccurrenceSpanEndDate(int index, DateTime? date)
	{
		List<ClaimOccurrenceSpan> codes = EncounterSubmission.Encounter.InstitutionalFields.OccurrenceSpans;
		(codes.ElementAtOrDefault(index - 1) ?? codes.ElementAtOrDefault(codes.Count - 1)).EndDate = date;
	}

	#endregion
}

/*
 * Edits the diagnosis lists held by the Claim parameter, changing the Claim object in place and
 * telling the parent through callbacks. The main diagnosis grid keeps its rows in order by odd
 * Sequence numbers (1, 3, 5…) and letters A, B, C…; moving, adding and deleting adjust these, then
 * renumber, re-sort the grid and raise ClaimDiagnosesChangedCallback. A selector window loads
 * diagnosis codes through ApiService and adds the clicked code as a new row. The institutional
 * section sets or clears the principal and admitting diagnoses and edits the reason-diagnosis,
 * E-code and other-code lists. Closing its window either raises the changed callback (save) or
 * ClaimReloadCallback (cancel).
 */
using Microsoft.AspNetCore.Components;
using Garmelin.Models;
using static Garmelin.Models.Claim;
using System.Threading.Tasks;
using System.Linq;
using Telerik.Blazor.Components;
using Garmelin.Services;
using System.Collections.Generic;

namespace Garmelin.Components;

public partial class ClaimDiagnosisGrid
{
    /// <summary>
    /// Grid instance whose state ResetDiagnosisGridSort reads and writes back with a Sequence sort.
    /// </summary>
    private TelerikGrid<ClaimDiagnosis> diagnosisGrid;

    [Parameter]
    public Claim Claim { get; set; }

    [Parameter]
    public EventCallback ClaimDiagnosesChangedCallback { get; set; }

    [Parameter]
    public EventCallback ClaimReloadCallback { get; set; }

    [Parameter]
    public bool ReadOnly { get; set; }

    /// <summary>
    /// Subtracting 3 moves the row just past its upper neighbour. With A=1, B=3, C=5, moving C
    /// gives 2, so the order is A(1), C(2), B(3). Renumbering then yields A=1, C→B=3, B→C=5. The
    /// first row (Index 'A') is left alone.
    /// </summary>
    private async Task MoveDiagnosisUp(GridCommandEventArgs args)
    {
        var diagnosis = (ClaimDiagnosis)args.Item;
        if (diagnosis.Index == 'A')
        {
            return;
        }

        diagnosis.Sequence -= 3;
        ResetSequenceNumbers();
        await ResetDiagnosisGridSort();
        await ClaimDiagnosesChangedCallback.InvokeAsync();
    }

    /// <summary>
    /// Adding 3 mirrors MoveDiagnosisUp. A=1 becomes 4, landing between B(3) and C(5) before
    /// renumbering. The row holding the largest Sequence is already last, so nothing happens for
    /// it.
    /// </summary>
    private async Task MoveDiagnosisDown(GridCommandEventArgs args)
    {
        var diagnosis = (ClaimDiagnosis)args.Item;
        if (diagnosis.Sequence == Claim.Diagnoses.Select(d => d.Sequence).Max())
        {
            return;
        }

        diagnosis.Sequence += 3;
        ResetSequenceNumbers();
        await ResetDiagnosisGridSort();
        await ClaimDiagnosesChangedCallback.InvokeAsync();
    }

    /// <summary>
    /// Rewrites every diagnosis to odd sequences 1, 3, 5… and letters from 'A' in current Sequence
    /// order. The gaps of 2 let a ±3 shift land strictly between two neighbours. It must run after
    /// any Sequence change or removal so letters stay contiguous.
    /// </summary>
    private void ResetSequenceNumbers()
    {
        var i = 1;
        var c = 'A';
        foreach (var diagnosis in Claim.Diagnoses.OrderBy(d => d.Sequence))
        {
            diagnosis.Sequence = i;
            diagnosis.Index = c++;
            i += 2;
        }
    }

    private void SelectNewDiagnosis()
    {
        diagnosisWindowVisible = true;
    }

    private async Task AddDiagnosis(GridRowClickEventArgs args)
    {
        var diagnosisCode = (DiagnosisCode)args.Item;
        // At most 12 diagnoses. A thirteenth click is ignored, and the window stays open.
        if (Claim.Diagnoses.Count == 12)
        {
            return;
        }

        // '@' is the character just before 'A', so incrementing it gives 'A' for an empty list.
        // Otherwise the next letter follows the highest existing one.
        char? nextIndex = Claim.Diagnoses.Count > 0 ? Claim.Diagnoses.Select(d => d.Index).Max() : '@';
        // The new row gets the highest Sequence plus 2, which places it last. An empty list gives
        // 1 + 2 = 3. No renumbering is done here.
        var nextSequence = Claim.Diagnoses.Count > 0 ? Claim.Diagnoses.Select(d => d.Sequence).Max() : 1;
        Claim.Diagnoses.Add(new ClaimDiagnosis
        {
            DiagnosisCodeInfo = new DiagnosisCodeDescription(diagnosisCode),
            Index = ++nextIndex,
            Sequence = nextSequence + 2
        });

        await ClaimDiagnosesChangedCallback.InvokeAsync();
        diagnosisWindowVisible = false;
        StateHasChanged();
    }

    private async Task DeleteDiagnosis(GridCommandEventArgs args)
    {
        Claim.Diagnoses.Remove((ClaimDiagnosis)args.Item);
        ResetSequenceNumbers();
        await ClaimDiagnosesChangedCallback.InvokeAsync();

        StateHasChanged();
    }

    /// <summary>
    /// Replaces whatever sort the user picked with Sequence ascending, so the grid shows the order
    /// ResetSequenceNumbers just produced.
    /// </summary>
    private async Task ResetDiagnosisGridSort()
    {
        await diagnosisGrid.SetStateAsync(SetDiagnosisGridSortDescriptors(diagnosisGrid.GetState()));
    }

    private void InitializeDiagnosisGridState(GridStateEventArgs<ClaimDiagnosis> args)
    {
        args.GridState = SetDiagnosisGridSortDescriptors(new GridState<ClaimDiagnosis>());
    }

    /// <summary>
    /// Overwrites any existing sort descriptors with a single ascending sort on Sequence and
    /// returns the same state object.
    /// </summary>
    private GridState<ClaimDiagnosis> SetDiagnosisGridSortDescriptors(GridState<ClaimDiagnosis> state)
    {
        state.SortDescriptors = new List<Telerik.DataSource.SortDescriptor> { new() { Member = nameof(ClaimDiagnosis.Sequence), SortDirection = Telerik.DataSource.ListSortDirection.Ascending } };

        return state;
    }

    #region Professional Diagnosis Grid
    private TelerikGrid<ClaimDiagnosis> otherDiagnosisGrid;
    #endregion

    #region Diagnosis Selector Window
    [Inject]
    private IApiService ApiService { get; set; }

    private IEnumerable<DiagnosisCode> codes;

    private bool diagnosisCodesLoaded;

    /// <summary>
    /// The flag is false while the request is awaited and true once codes has been assigned.
    /// </summary>
    private async Task LoadDiagnosisCodes()
    {
        diagnosisCodesLoaded = false;
        codes = await ApiService.GetListAsync<DiagnosisCode>(null, "current", null, "Could not retrieve Codes.");
        diagnosisCodesLoaded = true;
    }
    #endregion


    #region Institutional Fields

    /// <summary>
    /// Creates the principal diagnosis when none exists, then sets its code, leaving any other
    /// fields of an existing one untouched.
    /// </summary>
    private void UpdatePrincipalDiagnosis(DiagnosisCodeDescription diagnosisCodeDescription)
    {
        var institutionalFields = Claim.InstitutionalFields;
        institutionalFields.PrincipalDiagnosis ??= new ClaimDiagnosis();
        Claim.InstitutionalFields.PrincipalDiagnosis.DiagnosisCodeInfo = diagnosisCodeDescription;
    }

    private void DeletePrimaryDiagnosis()
    {
        Claim.InstitutionalFields.PrincipalDiagnosis = null;
    }

    private void UpdateAdmittingDiagnosis(DiagnosisCodeDescription diagnosisCodeDescription)
    {
        var institutionalFields = Claim.InstitutionalFields;
        institutionalFields.AdmittingDiagnosis ??= new ClaimDiagnosis();
        Claim.InstitutionalFields.AdmittingDiagnosis.DiagnosisCodeInfo = diagnosisCodeDescription;
    }

    private void DeleteAdmittingDiagnosis()
    {
        Claim.InstitutionalFields.AdmittingDiagnosis = null;
    }

    private DiagnosisCodeDescription newPatientReasonDiagnosis;
    private DiagnosisCodeDescription newECode;
    private DiagnosisCodeDescription newDiagnosisCode;
    private DiagnosisCodeDescription newOtherCode;

    /// <summary>
    /// Sequence is the list count before adding, so these entries are numbered from 0. The list is
    /// then swapped for a new instance holding the same items, and the input field is cleared.
    /// </summary>
    private void AddPatientReasonDiagnosis(DiagnosisCodeDescription diagnosisCodeDescription)
    { 
        Claim.InstitutionalFields.ReasonDiagnoses.Add(new ClaimDiagnosis
        {
            DiagnosisCodeInfo = diagnosisCodeDescription,
            Sequence = Claim.InstitutionalFields.ReasonDiagnoses.Count
        });

        Claim.InstitutionalFields.ReasonDiagnoses = Claim.InstitutionalFields.ReasonDiagnoses.ToList();
        newPatientReasonDiagnosis = null;
    }

    private void AddECode(DiagnosisCodeDescription diagnosisCodeDescription)
    { 
        Claim.InstitutionalFields.ECodes.Add(new ClaimDiagnosis
        {
            DiagnosisCodeInfo = diagnosisCodeDescription,
            Sequence = Claim.InstitutionalFields.ECodes.Count
        });

        Claim.InstitutionalFields.ECodes = Claim.InstitutionalFields.ECodes.ToList();
        newECode = null;
    }

    /// <summary>
    /// Unlike AddDiagnosis, this gives a zero-based Sequence equal to the count before adding and
    /// assigns no Index letter. The list is then replaced with a new instance of its own type.
    /// </summary>
    private void AddOtherCode(DiagnosisCodeDescription diagnosisCodeDescription)
    {
        Claim.Diagnoses.Add(new ClaimDiagnosis
        {
            DiagnosisCodeInfo = diagnosisCodeDescription,
            Sequence = Claim.Diagnoses.Count
        });

        Claim.Diagnoses = new(Claim.Diagnoses);
        newOtherCode = null;
    }

    /// <summary>
    /// index is 1-based. When it lies outside the list (0, or past the end), the last entry is
    /// updated instead. With three entries, index 2 updates the second and index 5 the third. The
    /// list must hold at least one entry, since diagnosis is dereferenced.
    /// </summary>
    private void UpdatePatientReasonDiagnosis(int index, DiagnosisCodeDescription diagnosisCodeDescription)
    {
        var diagnosisList = Claim.InstitutionalFields.ReasonDiagnoses;
        var diagnosis = diagnosisList.ElementAtOrDefault(index-1) is { } value ? value : diagnosisList.ElementAtOrDefault(diagnosisList.Count-1);
        diagnosis.DiagnosisCodeInfo = diagnosisCodeDescription;
    }

    private void UpdateECode(int index, DiagnosisCodeDescription diagnosisCodeDescription)
    {
        var diagnosisList = Claim.InstitutionalFields.ECodes;
        var diagnosis = diagnosisList.ElementAtOrDefault(index -1) is { } value ? value : diagnosisList.ElementAtOrDefault(diagnosisList.Count - 1);
        diagnosis.DiagnosisCodeInfo = diagnosisCodeDescription;
    }

    private void UpdateOtherCode(int index, DiagnosisCodeDescription diagnosisCodeDescription)
    {
        var diagnosisList = Claim.Diagnoses;
        var diagnosis = diagnosisList.ElementAtOrDefault(index - 1) is { } value ? value : diagnosisList.ElementAtOrDefault(diagnosisList.Count - 1);
        diagnosis.DiagnosisCodeInfo = diagnosisCodeDescription;
    }

    /// <summary>
    /// The list is reassigned as a new copy after removal, matching the add path.
    /// </summary>
    private void DeletePatientReasonDiagnosis(ClaimDiagnosis claimDiagnosis)
    {
        Claim.InstitutionalFields.ReasonDiagnoses.Remove(claimDiagnosis);
        Claim.InstitutionalFields.ReasonDiagnoses = Claim.InstitutionalFields.ReasonDiagnoses.ToList();
    }

    private void DeleteECode(ClaimDiagnosis claimDiagnosis)
    {
        Claim.InstitutionalFields.ECodes.Remove(claimDiagnosis);
        Claim.InstitutionalFields.ECodes = Claim.InstitutionalFields.ECodes.ToList();
    }

    private void DeleteOtherCode(ClaimDiagnosis claimDiagnosis)
    {
        Claim.Diagnoses.Remove(claimDiagnosis);
        Claim.Diagnoses = new(Claim.Diagnoses);
    }

    private void ShowInstitutionalDiagnosisWindow()
    {
        institutionalDiagnosesWindowVisible = true;
    }

    private bool institutionalDiagnosesWindowVisible;

    private async Task SaveInstitutionalDiagnosisChange()
    {
        institutionalDiagnosesWindowVisible = false;
        await ClaimDiagnosesChangedCallback.InvokeAsync();
    }

    /// <summary>
    /// Edits in the institutional window have already been written to Claim, so nothing is undone
    /// here. Discarding them is left to ClaimReloadCallback.
    /// </summary>
    private async Task CancelInstitutionalDiagnosisChange()
    {
        institutionalDiagnosesWindowVisible = false;
        await ClaimReloadCallback.InvokeAsync();
    }

    #endregion

    /// <summary>
    /// Set by SelectNewDiagnosis and cleared by AddDiagnosis after a code is added.
    /// </summary>
    private bool diagnosisWindowVisible;
}

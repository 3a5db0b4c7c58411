/*
 * Lets users view, add, edit, delete and reorder a bound list of diagnoses in a Telerik grid. A
 * row click or AddNewDiagnosis sets selectedDiagnosis, and SaveDiagnosis validates it, appends it
 * if new, clears the selection and raises DiagnosesChanged and then ChangeConfirmed. Order comes
 * from each item's Sequence: moves shift it by 3, ResetSequenceNumbers restores odd numbers, and
 * the grid sorts ascending by Sequence. ReadOnly blocks row selection and switches the grid's CSS
 * classes.
 */
using System.Collections.ObjectModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Garmelin.Models;
using Garmelin.Services;
using Telerik.SvgIcons;

namespace Garmelin.Components;

public partial class DiagnosisGrid
{
    [Inject]
    private IStateService StateService { get; set; }

    [Parameter]
    public ObservableCollection<Diagnosis> Diagnoses { get; set; }

    [Parameter]
    public EventCallback<ObservableCollection<Diagnosis>> DiagnosesChanged { get; set; }

    [Parameter]
    public EventCallback ChangeCanceled { get; set; }

    [Parameter]
    public EventCallback ChangeConfirmed { get; set; }

    [Parameter]
    public bool ReadOnly { get; set; }

    private string gridClass => ReadOnly
        ? "no-scroll no-click"
        : "no-scroll no-headers-grid";

    Diagnosis selectedDiagnosis;
    bool newDiagnosis;
    EditForm diagnosisEditForm;
    TelerikGrid<Diagnosis> diagnosisGrid;
    bool large;
    bool saveInProcess;

    async Task SaveDiagnosis()
    {
        // Returns without touching the list when validation fails, so an invalid diagnosis is
        // never added.
        if (!diagnosisEditForm.EditContext.Validate())
        {
            return;
        }

        saveInProcess = true;

        // A diagnosis picked from the grid is already in Diagnoses, so only a new one is appended.
        if (newDiagnosis)
        {
            Diagnoses.Add(selectedDiagnosis);
        }

        selectedDiagnosis = null;
        newDiagnosis = false;

        // Re-renders with the selection cleared before the parent callbacks are awaited.
        StateHasChanged();

        await DiagnosesChanged.InvokeAsync(Diagnoses);
        await ChangeConfirmed.InvokeAsync();

        saveInProcess = false;
    }

    void CodeSelected(DiagnosisCodeDescription codeDescription)
    {
        selectedDiagnosis.DiagnosisCode = codeDescription;
    }

    void AddNewDiagnosis()
    {
        selectedDiagnosis = new Diagnosis
        {
            Status = DiagnosisStatus.Present,
            OnsetDate = DateTime.Today,
        };

        newDiagnosis = true;
    }

    void SelectCodeRow(GridRowClickEventArgs args)
    {
        // Clicking a row selects nothing in read-only mode.
        if (ReadOnly)
        {
            return;
        }

        var diag = (Diagnosis)args.Item;
        if (diag != null)
        {
            selectedDiagnosis = diag;
        }
    }

    async Task DeleteDiagnosis(GridCommandEventArgs args)
    {
        Diagnoses.Remove((Diagnosis)args.Item);

        await DiagnosesChanged.InvokeAsync(Diagnoses);
        await ChangeConfirmed.InvokeAsync();
    }

    /// <summary>
    /// With items at 1, 3, 5, moving the third up gives 2, which sorts between 1 and 3, so
    /// renumbering puts it second. The first item becomes -2 and stays first.
    /// </summary>
    async Task MoveDiagnosisUp(GridCommandEventArgs args)
    {
        ((Diagnosis)args.Item).Sequence -= 3;

        ResetSequenceNumbers();
        await SetGridSort();

        await ChangeConfirmed.InvokeAsync();
    }

    /// <summary>
    /// With items at 1, 3, 5, moving the first down gives 4, which sorts between 3 and 5, so
    /// renumbering puts it second.
    /// </summary>
    async Task MoveDiagnosisDown(GridCommandEventArgs args)
    {
        ((Diagnosis)args.Item).Sequence += 3;

        ResetSequenceNumbers();
        await SetGridSort();

        await ChangeConfirmed.InvokeAsync();
    }

    async Task SetGridSort()
    {
        var state = diagnosisGrid.GetState();
        state.SortDescriptors = new List<SortDescriptor>
        {
            new SortDescriptor { Member = nameof(Diagnosis.Sequence), SortDirection = Telerik.DataSource.ListSortDirection.Ascending }
        };

        await diagnosisGrid.SetStateAsync(state);
    }

    /// <summary>
    /// Renumbering to 1, 3, 5 leaves gaps of 2, so a shift of 3 passes exactly one neighbour.
    /// </summary>
    void ResetSequenceNumbers()
    {
        var counter = 1;

        foreach (var diag in Diagnoses.OrderBy(d => d.Sequence))
        {
            diag.Sequence = counter;
            counter += 2;
        }
    }

    /// <summary>
    /// Starts the grid sorted by Sequence, so its order matches the reordering logic.
    /// </summary>
    void InitializeGridSort(GridStateEventArgs<Diagnosis> args)
    {
        var state = new GridState<Diagnosis>
        {
            SortDescriptors = new List<SortDescriptor>
            {
                new SortDescriptor { Member = nameof(Diagnosis.Sequence), SortDirection = Telerik.DataSource.ListSortDirection.Ascending }
            }
        };

        args.GridState = state;
    }

    async Task CloseWindow()
    {
        selectedDiagnosis = null;
        await ChangeCanceled.InvokeAsync();
    }
}

/*
 * Shows a modal window where a member's living situations can be listed, added and edited. The
 * parent's LivingSituations list is wrapped in an EffectiveDateCollection each time parameters
 * arrive. While selectedLivingSituation is null the window shows a grid; once a row or Add New is
 * chosen it shows an edit form bound to that object, and the Add and Save actions are hidden. OK
 * validates the form, pushes a fresh ObservableCollection through LivingSituationsChanged and
 * returns to the grid. Save and Cancel close the window and raise ChangeConfirmed or
 * ChangeCanceled.
 */
using Microsoft.AspNetCore.Components;
using Garmelin.Models;
using Garmelin.Models.Parameters;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Telerik.Blazor.Components;
using Garmelin.Services;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.SvgIcons;
using Garmelin.Common.Extensions;
using Garmelin.Models.ViewModels;

namespace Garmelin.Components;

public class LivingSituationDialog : ComponentBase
{
    /// <summary>
    /// Working collection shown in the grid and checked for duplicate dates. It is rebuilt from the
    /// LivingSituations parameter in OnParametersSet and copied back to that parameter after each
    /// grid delete or form save.
    /// </summary>
    private EffectiveDateCollection<LivingSituation>? livingSituations;
    /// <summary>
    /// Options for the Facility dropdown. UpdateFacilities replaces the list whenever a location is
    /// chosen or a row is opened.
    /// </summary>
    private List<Facility> facilities = new();
    /// <summary>
    /// Object the form edits. When it is non-null, the form is shown instead of the grid and the
    /// Add and Save actions are hidden. An existing row is edited in place, because the grid hands
    /// over the same instance held in livingSituations.
    /// </summary>
    private LivingSituation? selectedLivingSituation;
    /// <summary>
    /// True only while the selected item came from Add New, so that SaveSelectedLivingSituation
    /// appends it. Edited rows are already in the collection.
    /// </summary>
    private bool addingNewLivingSituation;

    /// <summary>
    /// Set by Validate and read during rendering to mark fields red or show the duplicate-date
    /// message.
    /// </summary>
    private bool locationInvalid = false;
    private bool facilityInvalid = false;
    private bool effectiveDateInvalid = false;
    /// <summary>
    /// Filled by the reference capture in RenderWindowContent, so it only exists once the form has
    /// rendered. Validate reads its EditContext without a null check.
    /// </summary>
    private EditForm livingSituationForm;

    [Parameter] public ObservableCollection<LivingSituation>? LivingSituations { get; set; }
    [Parameter] public bool Visible { get; set; }
    [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
    [Parameter] public EventCallback<ObservableCollection<LivingSituation>> LivingSituationsChanged { get; set; }
    [Parameter] public EventCallback ChangeCanceled { get; set; }
    [Parameter] public EventCallback ChangeConfirmed { get; set; }

    [Inject] private IApiService ApiService { get; set; }
    [Inject] private IStateService StateService { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikWindow>(0);
        builder.AddAttribute(1, "Width", "50%");
        builder.AddAttribute(2, "Centered", true);
        builder.AddAttribute(3, "Visible", Visible);
        builder.AddAttribute(4, "VisibleChanged", EventCallback.Factory.Create<bool>(this, VisibleChangedHandler));
        builder.AddAttribute(5, "Draggable", false);
        builder.AddAttribute(6, "Modal", true);
        builder.AddAttribute(7, "WindowTitle", (RenderFragment)(title => title.AddContent(0, "Living Situation")));
        builder.AddAttribute(8, "WindowActions", (RenderFragment)RenderWindowActions);
        builder.AddAttribute(9, "WindowContent", (RenderFragment)RenderWindowContent);
        builder.CloseComponent();
    }

    private void RenderWindowActions(RenderTreeBuilder builder)
    {
        // The same flag hides both Add and Save: they disappear while a row is being edited, or
        // when the user lacks write access to Admission.
        bool actionsHidden = selectedLivingSituation != null || !StateService.HasPermission(SecureArea.Admission, AccessLevel.Write);

        builder.OpenComponent<WindowAction>(0);
        builder.AddAttribute(1, "Icon", (object)SvgIcon.Plus);
        builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectNewLivingSituation));
        builder.AddAttribute(3, "Hidden", actionsHidden);
        builder.AddAttribute(4, "Title", "Add New");
        builder.CloseComponent();

        builder.OpenComponent<WindowAction>(5);
        builder.AddAttribute(6, "Icon", (object)SvgIcon.Save);
        builder.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveLivingSituations));
        builder.AddAttribute(8, "Hidden", actionsHidden);
        builder.AddAttribute(9, "Title", "Save");
        builder.CloseComponent();

        // Close has no Hidden attribute, so it stays available in both views and regardless of
        // permission.
        builder.OpenComponent<WindowAction>(10);
        builder.AddAttribute(11, "Name", "Close");
        builder.AddAttribute(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
        builder.AddAttribute(13, "Title", "Cancel");
        builder.CloseComponent();
    }

    private void RenderWindowContent(RenderTreeBuilder builder)
    {
        // The selection decides which view renders. Returning here keeps the grid out of the tree
        // while the form is open.
        if (selectedLivingSituation != null)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddAttribute(1, "Model", selectedLivingSituation);
            // The lambda ignores the EditContext and returns the RenderForm method as the
            // fragment, so the fields bind straight to selectedLivingSituation.
            builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => RenderForm));
            // The form instance is kept so Validate can run DataAnnotations validation on it.
            builder.AddComponentReferenceCapture(3, form => livingSituationForm = (EditForm)form);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "container");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "row");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "col");
        builder.OpenComponent<LivingSituationGrid>(10);
        builder.AddAttribute(11, "LivingSituations", livingSituations);
        builder.AddAttribute(12, "SecureArea", (SecureArea?)SecureArea.Admission);
        // Row clicks open the form only for users with write permission; see
        // SelectLivingSituation.
        builder.AddAttribute(13, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, SelectLivingSituation));
        // After the grid deletes a row, DeleteHandler republishes the working collection to the
        // parent.
        builder.AddAttribute(14, "OnDelete", EventCallback.Factory.Create<GridCommandEventArgs>(this, DeleteHandler));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        builder.OpenComponent<TelerikButton>(1);
        builder.AddAttribute(2, "Class", "float-end");
        builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveSelectedLivingSituation));
        builder.AddAttribute(4, "Icon", (object)SvgIcon.Check);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, "OK")));
        builder.CloseComponent();

        builder.OpenComponent<StackedEditField>(6);
        builder.AddAttribute(7, "Label", "Effective Date");
        builder.AddAttribute(8, "ChildContent", (RenderFragment)RenderEffectiveDate);
        builder.CloseComponent();

        builder.OpenComponent<StackedEditField>(9);
        builder.AddAttribute(10, "Label", "Location");
        builder.AddAttribute(11, "ChildContent", (RenderFragment)RenderLocation);
        builder.CloseComponent();

        builder.OpenComponent<StackedEditField>(12);
        builder.AddAttribute(13, "Label", "Facility");
        builder.AddAttribute(14, "ChildContent", (RenderFragment)RenderFacility);
        builder.CloseComponent();

        builder.OpenComponent<StackedEditField>(15);
        builder.AddAttribute(16, "Label", "Note");
        builder.AddAttribute(17, "ChildContent", (RenderFragment)RenderNote);
        builder.CloseComponent();
    }

    private void RenderEffectiveDate(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikDatePicker<DateTime>>(0);
        builder.AddAttribute(1, "Class", "garmelin-datepicker");
        // Future dates cannot be picked; the latest allowed date is today.
        builder.AddAttribute(2, "Max", DateTime.Today);
        // Revalidates on each committed date so the duplicate-date message appears or clears
        // immediately.
        builder.AddAttribute(3, "OnChange", EventCallback.Factory.Create<object>(this, value => Validate()));
        builder.AddAttribute(4, "Value", selectedLivingSituation.EffectiveDate);
        builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => selectedLivingSituation.EffectiveDate = value));
        builder.AddAttribute(6, "ValueExpression", (Expression<Func<DateTime>>)(() => selectedLivingSituation.EffectiveDate));
        builder.CloseComponent();

        // Set by Validate when another entry in livingSituations already has this exact
        // EffectiveDate.
        if (effectiveDateInvalid)
        {
            builder.AddMarkupContent(7, "<br>");
            builder.AddMarkupContent(8, "<span style=\"color:red;\">Member already has a living situation effective for this date.</span>");
        }
    }

    private void RenderLocation(RenderTreeBuilder builder)
    {
        // The dropdown is bound to this local copy of the Id. Changes reach the model only through
        // the ValueChanged handler below.
        string? selectedLivingSituationLocationId = selectedLivingSituation.LivingSituationLocation?.Id;

        builder.OpenComponent<TelerikDropDownList<LivingSituationLocation, string>>(0);
        builder.AddAttribute(1, "Width", "300px");
        builder.AddAttribute(2, "Data", StateService.Settings?.LivingSituationLocationList);
        builder.AddAttribute(3, "TextField", "Name");
        builder.AddAttribute(4, "ValueField", "Id");
        builder.AddAttribute(5, "Value", selectedLivingSituationLocationId);
        builder.AddAttribute(6, "ValueExpression", (Expression<Func<string>>)(() => selectedLivingSituationLocationId));
        // Resolves the chosen Id back to the location object in the settings list and stores it on
        // the model. If Settings is null, the location becomes null.
        builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value =>
            selectedLivingSituation.LivingSituationLocation = (LivingSituationLocationInfo)StateService.Settings?.LivingSituationLocationList.Find(l => l.Id == value)));
        builder.AddAttribute(8, "Class", locationInvalid ? "garmelin-dropdownlist invalid" : "garmelin-dropdownlist");
        // When the location changes, reloads the facilities for the chosen value; UpdateFacilities
        // may then clear a facility that no longer fits.
        builder.AddAttribute(9, "OnChange", EventCallback.Factory.Create<object>(this, UpdateFacilities));
        builder.CloseComponent();
    }

    private void RenderFacility(RenderTreeBuilder builder)
    {
        string? selectedFacilityId = selectedLivingSituation.Facility?.Id;

        builder.OpenComponent<TelerikDropDownList<Facility, string>>(0);
        builder.AddAttribute(1, "Width", "300px");
        builder.AddAttribute(2, "Data", facilities);
        builder.AddAttribute(3, "TextField", "Name");
        builder.AddAttribute(4, "ValueField", "Id");
        builder.AddAttribute(5, "Value", selectedFacilityId);
        builder.AddAttribute(6, "ValueExpression", (Expression<Func<string>>)(() => selectedFacilityId));
        // An Id not in the current facilities list yields null from FirstOrDefault.
        builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value =>
            selectedLivingSituation.Facility = (FacilityInfo)facilities.FirstOrDefault(l => l.Id == value)));
        builder.AddAttribute(8, "Class", facilityInvalid ? "garmelin-dropdownlist invalid" : "garmelin-dropdownlist");
        // Facility can only be chosen when the chosen location is marked IsFacility; with no
        // location the dropdown stays disabled.
        builder.AddAttribute(9, "Enabled", selectedLivingSituation.LivingSituationLocation?.IsFacility ?? false);
        builder.AddAttribute(10, "DefaultText", "Select Facility");
        builder.CloseComponent();
    }

    private void RenderNote(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MTextArea>(0);
        builder.AddAttribute(1, "Value", selectedLivingSituation.Note);
        builder.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedLivingSituation.Note = value));
        builder.AddAttribute(3, "ValueExpression", (Expression<Func<string>>)(() => selectedLivingSituation.Note));
        builder.CloseComponent();
    }

    /// <summary>
    /// A null parameter keeps the previous wrapper rather than clearing it. A non-null one replaces
    /// it, dropping any unsaved state held only in the old wrapper.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (LivingSituations != null)
        {
            livingSituations = new EffectiveDateCollection<LivingSituation>(LivingSituations);
        }

        base.OnParametersSet();
    }

    /// <summary>
    /// Keeps the local Visible in step when the window itself changes visibility, then notifies the
    /// parent for two-way binding.
    /// </summary>
    private async Task VisibleChangedHandler(bool visible)
    {
        this.Visible = visible;
        await VisibleChanged.InvokeAsync(this.Visible);
    }

    /// <summary>
    /// Clearing the selection here makes the dialog reopen on the grid rather than a half-edited
    /// form.
    /// </summary>
    private async Task CloseDialog()
    {
        this.Visible = false;
        selectedLivingSituation = null;
        addingNewLivingSituation = false;
        await VisibleChanged.InvokeAsync(this.Visible);
        await ChangeCanceled.InvokeAsync();
    }

    /// <summary>
    /// Reachable only from the grid view, since the action is hidden while a row is selected, so no
    /// selection has to be reset.
    /// </summary>
    private async Task SaveLivingSituations()
    {
        this.Visible = false;
        await VisibleChanged.InvokeAsync(this.Visible);
        await ChangeConfirmed.InvokeAsync();
    }

    /// <summary>
    /// Copies the working collection into a new ObservableCollection so the parent receives a new
    /// instance and sees the change.
    /// </summary>
    private async Task DeleteHandler(Telerik.Blazor.Components.GridCommandEventArgs args)
    {
        LivingSituations = new ObservableCollection<LivingSituation>(livingSituations);

        await LivingSituationsChanged.InvokeAsync(LivingSituations);
    }

    /// <summary>
    /// Permission is checked again here, not just through the hidden action. The new item starts at
    /// today's date and is appended only when saved.
    /// </summary>
    private void SelectNewLivingSituation()
    {
        if (StateService.HasPermission(SecureArea.Admission, AccessLevel.Write))
        {
            selectedLivingSituation = new LivingSituation { EffectiveDate = DateTime.Today.Unspecified() };
            addingNewLivingSituation = true;
        }
    }

    /// <summary>
    /// Facilities for the row's location are loaded before selectedLivingSituation is set. During
    /// that load the selection is still null, so UpdateFacilities does not clear the facility, and
    /// Validate returns false without touching the form.
    /// </summary>
    private async Task SelectLivingSituation(GridRowClickEventArgs args)
    {
        if (StateService.HasPermission(SecureArea.Admission, AccessLevel.Write))
        {
            LivingSituation clickedSituation = (LivingSituation)args.Item;

            await UpdateFacilities(clickedSituation.LivingSituationLocation.Id);

            selectedLivingSituation = clickedSituation;
            addingNewLivingSituation = false;
        }
    }

    /// <summary>
    /// Returns to the grid without adding anything; edits already typed into an existing row stay
    /// on that object.
    /// </summary>
    private void CancelSelectedLivingSituation()
    {
        selectedLivingSituation = null;
        addingNewLivingSituation = false;
    }

    /// <summary>
    /// Nothing happens unless Validate passes, so an invalid form stays open with its error markers
    /// shown.
    /// </summary>
    private async Task SaveSelectedLivingSituation()
    {
        if (Validate())
        {
            if (addingNewLivingSituation)
            {
                livingSituations.Add(selectedLivingSituation);
            }

            // A new collection instance is handed to the parent after each save, as in
            // DeleteHandler.
            LivingSituations = new ObservableCollection<LivingSituation>(livingSituations);
            await LivingSituationsChanged.InvokeAsync(LivingSituations);
            // Clearing the selection switches the window back to the grid, and StateHasChanged
            // redraws it.
            selectedLivingSituation = null;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Refreshes the three error flags and then combines them with DataAnnotations validation. For
    /// example, with entries dated D1 and D2, editing the D2 entry passes the date check, because
    /// it is excluded by reference; changing it to D1 fails.
    /// </summary>
    private bool Validate()
    {
        if (selectedLivingSituation is null)
        {
            return false;
        }

        locationInvalid = selectedLivingSituation.LivingSituationLocation == null;
        facilityInvalid = (selectedLivingSituation.LivingSituationLocation?.IsFacility ?? false) && selectedLivingSituation.Facility == null;
        effectiveDateInvalid =
            livingSituations.Where(s => s != selectedLivingSituation)
            .Any(s => s.EffectiveDate == selectedLivingSituation.EffectiveDate);

        // try to force the validator to "touch" each of the form fields. 
        return livingSituationForm.EditContext.Validate()
            && !locationInvalid
            && !facilityInvalid
            && !effectiveDateInvalid;
    }

    /// <summary>
    /// Fetches up to 1000 facilities for a location. The value must be the location Id as a string,
    /// because it is cast directly.
    /// </summary>
    private async Task UpdateFacilities(object value)
    {
        var result = await ApiService.SearchPagedAsync<Facility>(new FacilityParameters
        {
            Take = 1000,
            LivingSituationLocationId = (string)value
        });

        facilities = result.Data.ToList();
        // Drops the chosen facility when the location is not a facility type, or when that
        // facility is absent from the new list. For example, switching to a non-facility location
        // always clears it.
        if (selectedLivingSituation != null
            && (!(selectedLivingSituation.LivingSituationLocation?.IsFacility ?? false)
                || !facilities.Any(f => f.Id == selectedLivingSituation.Facility?.Id)))
        {
            selectedLivingSituation.Facility = null;
        }
        // Called only for its side effect of updating the error flags; the result is ignored.
        Validate();
    }
}

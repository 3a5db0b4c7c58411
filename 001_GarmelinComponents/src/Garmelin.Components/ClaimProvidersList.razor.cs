/*
 * Shows a claim's provider names and NPIs as read-only summaries, with a pencil button that opens
 * a modal window for editing them. The render tree is built by hand: BuildRenderTree emits the
 * summary block and the window, whose actions and content come from BuildWindowActions and
 * BuildWindowContent. Text boxes write edits straight into the bound Claim through setter lambdas.
 * Saving only closes the window and raises ProvidersChangedCallback, while cancelling closes it
 * and raises ClaimReloadCallback, so the parent persists or reloads. Institutional claims add
 * attending, operating, two other providers and a service facility; other claim types show only
 * the referring provider.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;
using Garmelin.Models;

namespace Garmelin.Components;
public class ClaimProvidersList : ComponentBase {
	
	/// <summary>
	/// Must be non-null before the first render, since every summary dereferences it; for
	/// institutional claims InstitutionalFields is dereferenced unchecked as well.
	/// </summary>
	[Parameter] public Claim Claim { get; set; }
	
	[Parameter] public bool ReadOnly { get; set; }
	
	[Parameter] public EventCallback ProvidersChangedCallback { get; set; }
	
	[Parameter] public EventCallback ClaimReloadCallback { get; set; }
	
	/// <summary>
	/// Feeds the window's Visible parameter; ShowWindow, SaveProviderChange, CancelProviderChange
	/// and the window's VisibleChanged callback are the only writers.
	/// </summary>
	private bool windowVisible = false;
	private void ShowWindow() { windowVisible = true; }
	
	/// <summary>
	/// Writes nothing to the claim itself, because the text boxes have already changed it; the
	/// parent's callback is what keeps those edits.
	/// </summary>
	private async Task SaveProviderChange() {
	    windowVisible = false;
	    await ProvidersChangedCallback.InvokeAsync();
	}
	
	/// <summary>
	/// Edits were applied to Claim as they were typed, so discarding them depends on the parent
	/// reloading the claim through this callback.
	/// </summary>
	private async Task CancelProviderChange() {
	    windowVisible = false;
	    await ClaimReloadCallback.InvokeAsync();
	}

	/// <summary>
	/// Sequence numbers are fixed literals per call site so the diff matches frames between
	/// renders; summaries start at 10, 20 … 60 so the +1 and +2 offsets used by AddLabeledField
	/// never collide.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder) {
	    builder.OpenElement(0, "div");
	    builder.AddAttribute(1, "style", "padding:10px;");

	    builder.OpenComponent<MButton>(2);
	    builder.AddComponentParameter(3, "Class", "float-end");
	    builder.AddComponentParameter(4, "Icon", SvgIcon.Pencil);
	    builder.AddComponentParameter(5, "Area", (SecureArea?)SecureArea.Claims);
	    builder.AddComponentParameter(6, "Access", (AccessLevel?)AccessLevel.Write);
	    // In read-only mode the edit button is hidden, so the window cannot be opened from here.
	    builder.AddComponentParameter(7, "Hidden", ReadOnly);
	    builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowWindow));
	    builder.CloseComponent();

	    // Names are joined with a single space, so a provider with no first or last name shows
	    // just " " above the NPI.
	    AddProviderSummary(builder, 10, "Referring Provider",
	        Claim.ReferringProviderFirstName + " " + Claim.ReferringProviderLastName, Claim.ReferringProviderNpi);

	    // A null ClaimType falls back to the enum's default value before the comparison.
	    if (Claim.ClaimType.GetValueOrDefault() == ClaimType.Institutional) {
	        AddProviderSummary(builder, 20, "Attending Provider",
	            Claim.InstitutionalFields.AttendingProviderFirstName + " " + Claim.InstitutionalFields.AttendingProviderLastName,
	            Claim.InstitutionalFields.AttendingProviderNpi);
	        AddProviderSummary(builder, 30, "Operating Provider",
	            Claim.InstitutionalFields.OperatingProviderFirstName + " " + Claim.InstitutionalFields.OperatingProviderLastName,
	            Claim.InstitutionalFields.OperatingProviderNpi);
	        AddProviderSummary(builder, 40, "Other Provider",
	            Claim.InstitutionalFields.OtherProvider1FirstName + " " + Claim.InstitutionalFields.OtherProvider1LastName,
	            Claim.InstitutionalFields.OtherProvider1Npi);
	        AddProviderSummary(builder, 50, "Other Provider 2",
	            Claim.InstitutionalFields.OtherProvider2FirstName + " " + Claim.InstitutionalFields.OtherProvider2LastName,
	            Claim.InstitutionalFields.OtherProvider2Npi);
	        // The service facility reads its name and NPI from Claim directly, not from
	        // InstitutionalFields.
	        AddProviderSummary(builder, 60, "Service Facility", Claim.ServiceFacilityName, Claim.ServiceFacilityNpi);
	    }
	    builder.CloseElement();

	    // Rendered outside the div on every render; only the Visible parameter decides whether it
	    // shows.
	    builder.OpenComponent<TelerikWindow>(70);
	    builder.AddComponentParameter(71, "Width", "800px");
	    builder.AddComponentParameter(72, "Height", "100%");
	    builder.AddComponentParameter(73, "Centered", true);
	    builder.AddComponentParameter(74, "Modal", true);
	    builder.AddComponentParameter(75, "Visible", windowVisible);
	    // Keeps windowVisible in step when the window reports a visibility change itself, so the
	    // next render passes the current value back.
	    builder.AddComponentParameter(76, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { windowVisible = value; }));
	    // The title, actions and content are passed as RenderFragments, each with its own builder
	    // whose sequence numbers restart at 0.
	    builder.AddAttribute(77, "WindowTitle", (RenderFragment)(title => title.AddContent(0, "Edit Providers")));
	    builder.AddAttribute(78, "WindowActions", (RenderFragment)BuildWindowActions);
	    builder.AddAttribute(79, "WindowContent", (RenderFragment)BuildWindowContent);
	    builder.CloseComponent();
	}

	/// <summary>
	/// Two actions: Save runs SaveProviderChange and X runs CancelProviderChange, each closing the
	/// window before calling the parent.
	/// </summary>
	private void BuildWindowActions(RenderTreeBuilder builder) {
	    builder.OpenComponent<WindowAction>(0);
	    builder.AddComponentParameter(1, "Icon", SvgIcon.Save);
	    builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveProviderChange));
	    builder.CloseComponent();

	    builder.OpenComponent<WindowAction>(3);
	    builder.AddComponentParameter(4, "Icon", SvgIcon.X);
	    builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelProviderChange));
	    builder.CloseComponent();
	}

	/// <summary>
	/// Mirrors the summary layout: each provider gets a name field with two text boxes, an NPI
	/// field and a line break, in blocks spaced by 10 so nested offsets stay unique.
	/// </summary>
	private void BuildWindowContent(RenderTreeBuilder builder) {
	    AddLabeledField<StackedEditField>(builder, 0, "Referring Provider", boxes => {
	        AddTextBox(boxes, 0, "First Name", null, Claim.ReferringProviderFirstName,
	            value => Claim.ReferringProviderFirstName = value, () => Claim.ReferringProviderFirstName);
	        AddTextBox(boxes, 10, "Last Name", null, Claim.ReferringProviderLastName,
	            value => Claim.ReferringProviderLastName = value, () => Claim.ReferringProviderLastName);
	    });
	    AddNpiField(builder, 10, Claim.ReferringProviderNpi,
	        value => Claim.ReferringProviderNpi = value, () => Claim.ReferringProviderNpi);
	    builder.AddMarkupContent(20, "<br>");

	    if (Claim.ClaimType.GetValueOrDefault() == ClaimType.Institutional) {
	        AddLabeledField<StackedField>(builder, 30, "Attending Physician", boxes => {
	            AddTextBox(boxes, 0, "First Name", null, Claim.InstitutionalFields.AttendingProviderFirstName,
	                value => Claim.InstitutionalFields.AttendingProviderFirstName = value, () => Claim.InstitutionalFields.AttendingProviderFirstName);
	            AddTextBox(boxes, 10, "Last Name", null, Claim.InstitutionalFields.AttendingProviderLastName,
	                value => Claim.InstitutionalFields.AttendingProviderLastName = value, () => Claim.InstitutionalFields.AttendingProviderLastName);
	        });
	        AddNpiField(builder, 40, Claim.InstitutionalFields.AttendingProviderNpi,
	            value => Claim.InstitutionalFields.AttendingProviderNpi = value, () => Claim.InstitutionalFields.AttendingProviderNpi);
	        builder.AddMarkupContent(50, "<br>");

	        AddLabeledField<StackedField>(builder, 60, "Operating Provider", boxes => {
	            AddTextBox(boxes, 0, "First Name", null, Claim.InstitutionalFields.OperatingProviderFirstName,
	                value => Claim.InstitutionalFields.OperatingProviderFirstName = value, () => Claim.InstitutionalFields.OperatingProviderFirstName);
	            AddTextBox(boxes, 10, "Last Name", null, Claim.InstitutionalFields.OperatingProviderLastName,
	                value => Claim.InstitutionalFields.OperatingProviderLastName = value, () => Claim.InstitutionalFields.OperatingProviderLastName);
	        });
	        AddNpiField(builder, 70, Claim.InstitutionalFields.OperatingProviderNpi,
	            value => Claim.InstitutionalFields.OperatingProviderNpi = value, () => Claim.InstitutionalFields.OperatingProviderNpi);
	        builder.AddMarkupContent(80, "<br>");

	        AddLabeledField<StackedField>(builder, 90, "Other Provider", boxes => {
	            AddTextBox(boxes, 0, "First Name", null, Claim.InstitutionalFields.OtherProvider1FirstName,
	                value => Claim.InstitutionalFields.OtherProvider1FirstName = value, () => Claim.InstitutionalFields.OtherProvider1FirstName);
	            AddTextBox(boxes, 10, "Last Name", null, Claim.InstitutionalFields.OtherProvider1LastName,
	                value => Claim.InstitutionalFields.OtherProvider1LastName = value, () => Claim.InstitutionalFields.OtherProvider1LastName);
	        });
	        AddNpiField(builder, 100, Claim.InstitutionalFields.OtherProvider1Npi,
	            value => Claim.InstitutionalFields.OtherProvider1Npi = value, () => Claim.InstitutionalFields.OtherProvider1Npi);
	        builder.AddMarkupContent(110, "<br>");

	        AddLabeledField<StackedField>(builder, 120, "Other Provider 2", boxes => {
	            AddTextBox(boxes, 0, "First Name", null, Claim.InstitutionalFields.OtherProvider2FirstName,
	                value => Claim.InstitutionalFields.OtherProvider2FirstName = value, () => Claim.InstitutionalFields.OtherProvider2FirstName);
	            AddTextBox(boxes, 10, "Last Name", null, Claim.InstitutionalFields.OtherProvider2LastName,
	                value => Claim.InstitutionalFields.OtherProvider2LastName = value, () => Claim.InstitutionalFields.OtherProvider2LastName);
	        });
	        AddNpiField(builder, 130, Claim.InstitutionalFields.OtherProvider2Npi,
	            value => Claim.InstitutionalFields.OtherProvider2Npi = value, () => Claim.InstitutionalFields.OtherProvider2Npi);
	        builder.AddMarkupContent(140, "<br>");

	        AddLabeledField<StackedField>(builder, 150, "Service Facility", boxes => {
	            AddTextBox(boxes, 0, "First Name", null, Claim.ServiceFacilityName,
	                value => Claim.ServiceFacilityName = value, () => Claim.ServiceFacilityName);
	        });
	        AddNpiField(builder, 160, Claim.ServiceFacilityNpi,
	            value => Claim.ServiceFacilityNpi = value, () => Claim.ServiceFacilityNpi);
	    }
	}

	/// <summary>
	/// Renders the name, a line break and the NPI inside a labelled field, using sequence,
	/// sequence+1 and sequence+2 of the caller's builder.
	/// </summary>
	private void AddProviderSummary(RenderTreeBuilder builder, int sequence, string label, string name, string npi) {
	    AddLabeledField<StackedField>(builder, sequence, label, field => {
	        field.AddContent(0, name);
	        field.AddMarkupContent(1, "<br>");
	        field.AddContent(2, npi);
	    });
	}

	/// <summary>
	/// NPI boxes get no placeholder and a MaxLength of 10; the field label is always "NPI".
	/// </summary>
	private void AddNpiField(RenderTreeBuilder builder, int sequence, string value, Action<string> setValue, Expression<Func<string>> valueExpression) {
	    AddLabeledField<StackedEditField>(builder, sequence, "NPI", field =>
	        AddTextBox(field, 0, null, 10, value, setValue, valueExpression));
	}

	/// <summary>
	/// Consumes sequence, sequence+1 and sequence+2; the content fragment runs later in its own
	/// builder, so its numbers are independent of these.
	/// </summary>
	private static void AddLabeledField<TField>(RenderTreeBuilder builder, int sequence, string label, RenderFragment content) where TField : IComponent {
	    builder.OpenComponent<TField>(sequence);
	    builder.AddComponentParameter(sequence + 1, "Label", label);
	    builder.AddAttribute(sequence + 2, "ChildContent", content);
	    builder.CloseComponent();
	}

	/// <summary>
	/// Uses offsets +1 to +8 from sequence; the two name boxes start at 0 and 10, giving 0–8 and
	/// 10–18 with no overlap.
	/// </summary>
	private void AddTextBox(RenderTreeBuilder builder, int sequence, string placeholder, int? maxLength, string value, Action<string> setValue, Expression<Func<string>> valueExpression) {
	    builder.OpenComponent<TelerikTextBox>(sequence);
	    // Optional parameters are skipped rather than renumbered, so each parameter keeps the same
	    // sequence offset whether or not it is present.
	    if (maxLength.HasValue) {
	        builder.AddComponentParameter(sequence + 1, "MaxLength", maxLength);
	    }
	    // Text boxes stay visible in read-only mode but are disabled.
	    builder.AddComponentParameter(sequence + 2, "Enabled", !ReadOnly);
	    if (placeholder != null) {
	        builder.AddComponentParameter(sequence + 3, "Placeholder", placeholder);
	    }
	    builder.AddComponentParameter(sequence + 4, "Class", "garmelin-textbox");
	    builder.AddComponentParameter(sequence + 5, "Width", "250px");
	    // Value is the field's current content read at build time; the box only shows a change
	    // after the setter runs and this component re-renders.
	    builder.AddComponentParameter(sequence + 6, "Value", value);
	    // Creating the callback with this as receiver makes this component re-render after each
	    // change, which refreshes Value from the claim.
	    builder.AddComponentParameter(sequence + 7, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
	    // ValueExpression names the bound claim property, as Blazor input components expect
	    // alongside Value and ValueChanged.
	    builder.AddComponentParameter(sequence + 8, "ValueExpression", valueExpression);
	    builder.CloseComponent();
	}
}

/*
 * Renders a claim's ambulance pick-up and drop-off addresses as summary fields with a pencil
 * button, plus a modal Telerik window for editing both addresses. The render tree is built by
 * hand, and each helper opens its own region so that its inner sequence numbers can restart at
 * zero. The pencil button calls ShowWindow, which replaces any missing address with an empty one
 * before the window opens. The editors write straight into the claim's address objects. Save
 * closes the window and raises AmbulanceAddressChangedCallback, while Cancel closes it and raises
 * ClaimReloadCallback without undoing edits itself.
 */
using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Garmelin.Models;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;
using System.Threading.Tasks;

namespace Garmelin.Components;

public class ClaimAmbulanceFields : ComponentBase
{
    /// <summary>
    /// Dereferenced with no null check during rendering and in ShowWindow, so a claim must be
    /// supplied before the first render.
    /// </summary>
    [Parameter] public Claim? Claim { get; set; }
    /// <summary>
    /// When true, hides the edit button and disables every text box, the state drop-down and the
    /// zip box.
    /// </summary>
    [Parameter] public bool ReadOnly { get; set; }
    [Parameter] public EventCallback AmbulanceAddressChangedCallback { get; set; }
    [Parameter] public EventCallback ClaimReloadCallback { get; set; }

    /// <summary>
    /// Set by ShowWindow, Save and Cancel, and also written back by the window through
    /// VisibleChanged.
    /// </summary>
    private bool windowVisible = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "padding:10px;");
        builder.OpenComponent<MButton>(2);
        builder.AddComponentParameter(3, "Class", "float-end");
        builder.AddComponentParameter(4, "Icon", SvgIcon.Pencil);
        builder.AddComponentParameter(5, "Area", (SecureArea?)SecureArea.Claims);
        builder.AddComponentParameter(6, "Access", (AccessLevel?)AccessLevel.Edit);
        builder.AddComponentParameter(7, "Hidden", ReadOnly);
        builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowWindow));
        builder.CloseComponent();
        builder.AddMarkupContent(9, "\n\n    ");
        // The summary can render before ShowWindow has run, so the address may still be null here.
        AddSummaryField(builder, 10, "Pick Up Address", Claim.AmbulancePickupAddress);
        builder.AddMarkupContent(11, "\n\n    ");
        AddSummaryField(builder, 12, "Drop Off Address", Claim.AmbulanceDropoffAddress);
        builder.CloseElement();
        builder.AddMarkupContent(13, "\n\n");

        builder.OpenComponent<TelerikWindow>(14);
        builder.AddComponentParameter(15, "Width", "800px");
        builder.AddComponentParameter(16, "Height", "100%");
        builder.AddComponentParameter(17, "Centered", true);
        builder.AddComponentParameter(18, "Modal", true);
        builder.AddComponentParameter(19, "Visible", windowVisible);
        // Together with Visible, this forms a two-way binding, so a close done by the window
        // itself updates the field.
        builder.AddComponentParameter(20, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => windowVisible = value));
        builder.AddAttribute(21, "WindowTitle", (RenderFragment)(title =>
            title.AddMarkupContent(0, "\n        Edit Ambulance Addresses\n    ")));
        builder.AddAttribute(22, "WindowActions", (RenderFragment)(actions =>
        {
            AddWindowAction(actions, 0, SvgIcon.Save, SaveAmbulanceAddressChange);
            actions.AddMarkupContent(1, "\n        ");
            AddWindowAction(actions, 2, SvgIcon.X, CancelAmbulanceAddressChange);
        }));
        builder.AddAttribute(23, "WindowContent", (RenderFragment)(content =>
        {
            // The addresses are read when this fragment runs, so it sees whatever ShowWindow or
            // the editors have put on the claim.
            AddAddressEditor(content, 0, "Pick Up", Claim.AmbulancePickupAddress);
            content.AddMarkupContent(1, "\n\n        <br>\n\n        ");
            AddAddressEditor(content, 2, "Drop Off", Claim.AmbulanceDropoffAddress);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// A null address gives empty child content, because AsSummaryDisplay is reached only through
    /// the null-conditional call.
    /// </summary>
    private static void AddSummaryField(RenderTreeBuilder builder, int sequence, string label, SimpleAddress? address)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<StackedEditField>(0);
        builder.AddComponentParameter(1, "Label", label);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(field =>
            field.AddContent(0, address?.AsSummaryDisplay())));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Because the callback is created with this component as its receiver, Blazor re-renders the
    /// component after onClick completes, and the changed windowVisible takes effect.
    /// </summary>
    private void AddWindowAction(RenderTreeBuilder builder, int sequence, object icon, Func<Task> onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<WindowAction>(0);
        builder.AddComponentParameter(1, "Icon", icon);
        builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Every lambda captures the same address instance, so each edit mutates the claim's address in
    /// place rather than a copy.
    /// </summary>
    private void AddAddressEditor(RenderTreeBuilder builder, int sequence, string caption, SimpleAddress address)
    {
        builder.OpenRegion(sequence);

        builder.OpenComponent<StackedEditField>(0);
        builder.AddComponentParameter(1, "Label", $"{caption} Address Line 1/2");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(lines =>
        {
            // Each text box gets the current value, a setter that writes back to the address, and
            // an expression naming the same property.
            AddTextBox(lines, 0, "250px", address.Address1, value => address.Address1 = value, () => address.Address1);
            lines.AddMarkupContent(1, "\n            ");
            AddTextBox(lines, 2, "250px", address.Address2, value => address.Address2 = value, () => address.Address2);
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n        ");

        builder.OpenComponent<StackedEditField>(4);
        builder.AddComponentParameter(5, "Label", $"{caption} Address City/State/Zip");
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(place =>
        {
            AddTextBox(place, 0, "200px", address.City, value => address.City = value, () => address.City);
            place.AddMarkupContent(1, "\n            ");
            place.OpenComponent<StateDropDown>(2);
            place.AddComponentParameter(3, "Enabled", !ReadOnly);
            place.AddComponentParameter(4, "State", address.State);
            // Unlike the text boxes, the drop-down is given only State and StateChanged, with no
            // value expression.
            place.AddComponentParameter(5, "StateChanged", EventCallback.Factory.Create<string>(this, value => address.State = value));
            place.CloseComponent();
            place.AddMarkupContent(6, "\n            ");
            place.OpenComponent<TelerikMaskedTextBox>(7);
            place.AddComponentParameter(8, "Class", "garmelin-textbox");
            // Nine digits in ZIP+4 layout, for example 12345-6789.
            place.AddComponentParameter(9, "Mask", "00000-0000");
            place.AddComponentParameter(10, "Enabled", !ReadOnly);
            place.AddComponentParameter(11, "Width", "90px");
            place.AddComponentParameter(12, "Value", address.Zip);
            place.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => address.Zip = value));
            // The expression identifies the bound field, which Blazor input components use
            // alongside Value and ValueChanged.
            place.AddComponentParameter(14, "ValueExpression", (Expression<Func<string>>)(() => address.Zip));
            place.CloseComponent();
        }));
        builder.CloseComponent();

        builder.CloseRegion();
    }

    /// <summary>
    /// The caller supplies the value, setter and expression as a set, and all three must refer to
    /// the same property to keep the box and the model in step.
    /// </summary>
    private void AddTextBox(RenderTreeBuilder builder, int sequence, string width, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<TelerikTextBox>(0);
        builder.AddComponentParameter(1, "Class", "garmelin-textbox");
        builder.AddComponentParameter(2, "Enabled", !ReadOnly);
        builder.AddComponentParameter(3, "Width", width);
        builder.AddComponentParameter(4, "Value", value);
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.AddComponentParameter(6, "ValueExpression", valueExpression);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void ShowWindow()
    {
        // Both null addresses are replaced with empty ones before the window is shown, so the
        // editors never receive a null address.
        Claim.AmbulanceDropoffAddress ??= new SimpleAddress();
        Claim.AmbulancePickupAddress ??= new SimpleAddress();
        windowVisible = true;
    }

    private async Task SaveAmbulanceAddressChange()
    {
        // The window is hidden before the parent is notified, so it stays closed whatever the
        // callback does.
        windowVisible = false;
        await AmbulanceAddressChangedCallback.InvokeAsync();
    }

    /// <summary>
    /// Edits are already on the claim at this point; this method only hides the window and raises
    /// ClaimReloadCallback.
    /// </summary>
    private async Task CancelAmbulanceAddressChange()
    {
        windowVisible = false;
        await ClaimReloadCallback.InvokeAsync();
    }
}

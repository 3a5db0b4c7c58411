/*
 * Shows a modal window for viewing or editing a Contact, and builds its render tree in code
 * instead of markup. BuildRenderTree lays out the window, its Save and Cancel actions and an
 * EditForm whose content comes from BuildFormFields. That method lays out labelled rows through
 * AddField and small input helpers; each input binds a value, a setter that writes straight into
 * the Contact (or one of its addresses or phones), and a ValueExpression. Saving hides the window,
 * then raises VisibleChanged, ContactChanged and ChangeConfirmed in that order. Closing clears the
 * local Contact reference and raises ChangeCanceled only when the dialog is editable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Garmelin.Models;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;

namespace Garmelin.Components
{
    public class ContactEditDialog : ComponentBase
    {
        /// <summary>
        /// Role names for the multiselect, copied once in OnInitialized; stays null when
        /// StateService.Settings is null, and is then passed as null Data.
        /// </summary>
        private string[] roles;

        [Inject] private IApiService ApiService { get; set; }
        [Inject] private IStateService StateService { get; set; }

        [Parameter] public Contact Contact { get; set; }
        [Parameter] public bool Visible { get; set; }
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
        [Parameter] public EventCallback<Contact> ContactChanged { get; set; }
        [Parameter] public EventCallback ChangeCanceled { get; set; }
        [Parameter] public EventCallback ChangeConfirmed { get; set; }
        [Parameter] public bool ReadOnly { get; set; }

        /// <summary>
        /// Sequence numbers here are fixed constants per call site because Blazor diffs render
        /// trees by them; new attributes need their own unused numbers, and existing ones should
        /// not be shifted.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikWindow>(0);
            builder.AddAttribute(1, "Width", "90%");
            builder.AddAttribute(2, "Height", "90%");
            builder.AddAttribute(3, "Centered", true);
            builder.AddAttribute(4, "Visible", Visible);
            // Routed through VisibleChangedHandler so the local Visible is updated before the
            // parent hears of the change, keeping two-way binding of Visible consistent.
            builder.AddAttribute(5, "VisibleChanged", EventCallback.Factory.Create<bool>(this, VisibleChangedHandler));
            builder.AddAttribute(6, "Draggable", false);
            builder.AddAttribute(7, "Modal", true);
            builder.AddAttribute(8, "WindowTitle", (RenderFragment)(title => title.AddContent(9, "Contact")));
            builder.AddAttribute(10, "WindowActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<WindowAction>(11);
                actions.AddAttribute(12, "Icon", SvgIcon.Save);
                actions.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveContact));
                // The Save action is hidden when there is no contact, when the user lacks edit
                // access to the Contacts area, or when ReadOnly is set; SaveContact itself checks
                // only ReadOnly, so the permission rule lives here alone.
                actions.AddAttribute(14, "Hidden", Contact == null || !StateService.HasPermission(SecureArea.Contacts, AccessLevel.Edit) || ReadOnly);
                actions.AddAttribute(15, "Title", "Save");
                actions.CloseComponent();
                actions.AddContent(16, " ");
                actions.OpenComponent<WindowAction>(17);
                actions.AddAttribute(18, "Name", "Close");
                actions.AddAttribute(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
                actions.AddAttribute(20, "Title", "Cancel");
                actions.CloseComponent();
            }));
            builder.AddAttribute(21, "WindowContent", (RenderFragment)(content =>
            {
                content.OpenComponent<EditForm>(22);
                // A valid form submit goes through the same SaveContact path as the toolbar
                // button; the parameterless method is accepted because the factory has an overload
                // taking a Func<Task>.
                content.AddAttribute(23, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SaveContact));
                content.AddAttribute(24, "Model", Contact);
                // The EditContext argument is ignored; the lambda returns the BuildFormFields
                // method group as the fragment, and those fields read Contact members directly, so
                // Contact must be non-null whenever this content renders.
                content.AddAttribute(25, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormFields));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Row sequence bases step by 10 (30, 40 … 140) while AddField uses only base to base+2, so
        /// each row keeps spare numbers; numbers inside each row start over because every
        /// ChildContent is a separate fragment.
        /// </summary>
        private void BuildFormFields(RenderTreeBuilder form)
        {
            form.OpenComponent<DataAnnotationsValidator>(26);
            form.CloseComponent();

            AddField(form, 30, "Name", field =>
            {
                AddTextBox(field, 10, "First", Contact.FirstName, value => Contact.FirstName = value, () => Contact.FirstName);
                field.AddContent(20, " ");
                AddTextBox(field, 30, "Middle", Contact.MiddleName, value => Contact.MiddleName = value, () => Contact.MiddleName);
                field.AddContent(40, " ");
                AddTextBox(field, 50, "Last", Contact.LastName, value => Contact.LastName = value, () => Contact.LastName);
            });

            AddField(form, 40, "Company Name", field =>
            {
                AddTextBox(field, 10, "Company Name", Contact.CompanyName, value => Contact.CompanyName = value, () => Contact.CompanyName);
            });

            AddField(form, 50, "Relationship to Member", field =>
            {
                // bindFields is true so the dropdown maps each EnumModel through its DisplayField
                // and ValueField properties.
                AddDropDown<Extensions.EnumModel<ContactRelationship>, ContactRelationship>(field, 10, Extensions.GetEnumModels<ContactRelationship>(true), "200px",
                    Contact.Relationship, value => Contact.Relationship = value, () => Contact.Relationship, true);

                // Because the ValueChanged callback is created with this component as receiver,
                // picking a relationship re-renders the dialog, so this box appears or disappears
                // at once; a value already typed stays on the contact while hidden.
                if (Contact.Relationship == ContactRelationship.Professional)
                {
                    AddTextBox(field, 30, "Service Provided...", Contact.ProfessionalService, value => Contact.ProfessionalService = value, () => Contact.ProfessionalService);
                }
            });

            AddField(form, 60, "Active", field =>
            {
                AddCheckBox(field, 10, Contact.Active, value => Contact.Active = value, () => Contact.Active);
            });

            AddField(form, 70, "Do not show on Backup Plan", field =>
            {
                AddCheckBox(field, 10, Contact.HideFromBackupPlan, value => Contact.HideFromBackupPlan = value, () => Contact.HideFromBackupPlan);
            });

            AddField(form, 80, "Email", field =>
            {
                // A null placeholder makes AddTextBox skip the Placeholder attribute entirely.
                AddTextBox(field, 10, null, Contact.Email, value => Contact.Email = value, () => Contact.Email);
                AddCheckBox(field, 20, Contact.HipaaEmailConsent, value => Contact.HipaaEmailConsent = value, () => Contact.HipaaEmailConsent);
                field.AddContent(30, " HIPAA Consent");
            });

            AddField(form, 90, "NPI", field =>
            {
                AddTextBox(field, 10, "NPI", Contact.Npi, value => Contact.Npi = value, () => Contact.Npi);
            });

            AddField(form, 100, "Roles", field =>
            {
                // Built inline instead of through a helper because the bound value is a
                // List<string> with a separate Data source of role names.
                field.OpenComponent<TelerikMultiSelect<string, string>>(10);
                field.AddAttribute(11, "Class", "garmelin-multiselect");
                field.AddAttribute(12, "Width", "400px");
                field.AddAttribute(13, "Data", (IEnumerable<string>)roles);
                field.AddAttribute(14, "Enabled", !ReadOnly);
                field.AddAttribute(15, "Value", Contact.Roles);
                field.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, value => Contact.Roles = value));
                field.AddAttribute(17, "ValueExpression", (Expression<Func<List<string>>>)(() => Contact.Roles));
                field.CloseComponent();
            });

            AddField(form, 110, "Phones", field =>
            {
                // Phone1 and Phone2 are dereferenced directly, so both must be non-null on the
                // contact; the type list is null when Settings is null.
                AddDropDown<Extensions.EnumModel<PhoneType>, PhoneType>(field, 10, StateService.Settings?.PhoneTypeList, "80px",
                    Contact.Phone1.Type, value => Contact.Phone1.Type = value, () => Contact.Phone1.Type, true);
                field.AddContent(20, " ");
                AddMaskedTextBox(field, 30, "(999) 000-0000", "120px", Contact.Phone1.Number, value => Contact.Phone1.Number = value, () => Contact.Phone1.Number);
                field.AddMarkupContent(40, " <br> ");
                AddDropDown<Extensions.EnumModel<PhoneType>, PhoneType>(field, 50, StateService.Settings?.PhoneTypeList, "80px",
                    Contact.Phone2.Type, value => Contact.Phone2.Type = value, () => Contact.Phone2.Type, true);
                field.AddContent(60, " ");
                AddMaskedTextBox(field, 70, "(999) 000-0000", "120px", Contact.Phone2.Number, value => Contact.Phone2.Number = value, () => Contact.Phone2.Number);
            });

            // Address and MailingAddress share BuildAddress; each call has its own fragment, so
            // its inner sequence numbers do not clash.
            AddField(form, 120, "Address", field => BuildAddress(field, Contact.Address));

            AddField(form, 130, "Mailing Address", field => BuildAddress(field, Contact.MailingAddress));

            AddField(form, 140, "Notes", field =>
            {
                field.OpenComponent<TelerikTextArea>(10);
                field.AddAttribute(11, "Class", "garmelin-textarea");
                field.AddAttribute(12, "Enabled", !ReadOnly);
                field.AddAttribute(13, "Value", Contact.Notes);
                field.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Contact.Notes = value));
                field.AddAttribute(15, "ValueExpression", (Expression<Func<string>>)(() => Contact.Notes));
                field.CloseComponent();
            });
        }

        /// <summary>
        /// Setters close over the address instance passed in, so edits land in that SimpleAddress
        /// object, i.e. whichever one the contact referenced when the row rendered.
        /// </summary>
        private void BuildAddress(RenderTreeBuilder field, SimpleAddress address)
        {
            AddTextBox(field, 10, null, address.Address1, value => address.Address1 = value, () => address.Address1);
            field.AddContent(20, " ");
            AddTextBox(field, 30, null, address.Address2, value => address.Address2 = value, () => address.Address2);
            field.AddMarkupContent(40, " <br> ");
            AddTextBox(field, 50, "City", address.City, value => address.City = value, () => address.City);
            field.AddContent(60, " ");

            // The state picker uses its own State/StateChanged pair instead of the helpers but
            // follows the same ReadOnly rule.
            field.OpenComponent<StateDropDown>(70);
            field.AddAttribute(71, "Enabled", !ReadOnly);
            field.AddAttribute(72, "State", address.State);
            field.AddAttribute(73, "StateChanged", EventCallback.Factory.Create<string>(this, value => address.State = value));
            field.CloseComponent();

            field.AddContent(80, " ");
            AddMaskedTextBox(field, 90, "00000-0000", "95px", address.Zip, value => address.Zip = value, () => address.Zip);
            field.AddMarkupContent(100, " <br> ");
            // County items are plain strings, so bindFields stays false and each item is its own
            // text and value.
            AddDropDown<string, string>(field, 110, StateService.Settings.CountyList, "200px",
                address.County, value => address.County = value, () => address.County);
            field.AddContent(130, " County");
        }

        /// <summary>
        /// Uses sequence through sequence+2; callers must leave at least three numbers before the
        /// next call's base.
        /// </summary>
        private static void AddField(RenderTreeBuilder builder, int sequence, string label, RenderFragment content)
        {
            builder.OpenComponent<StackedEditField>(sequence);
            builder.AddAttribute(sequence + 1, "Label", label);
            builder.AddAttribute(sequence + 2, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses sequence through sequence+7, e.g. base 10 takes 10–17 and the Name row's separator
        /// sits at 20 with the next box at 30; when the placeholder is skipped, +3 is simply
        /// absent, since sequence numbers need not be contiguous. The ValueExpression identifies
        /// the bound field so the DataAnnotationsValidator can attach validation state to this
        /// input.
        /// </summary>
        private void AddTextBox(RenderTreeBuilder builder, int sequence, string placeholder, string value, Action<string> setter, Expression<Func<string>> expression)
        {
            builder.OpenComponent<TelerikTextBox>(sequence);
            builder.AddAttribute(sequence + 1, "Class", "garmelin-textbox");
            builder.AddAttribute(sequence + 2, "Width", "200px");
            if (placeholder != null)
            {
                builder.AddAttribute(sequence + 3, "Placeholder", placeholder);
            }
            builder.AddAttribute(sequence + 4, "Enabled", !ReadOnly);
            builder.AddAttribute(sequence + 5, "Value", value);
            builder.AddAttribute(sequence + 6, "ValueChanged", EventCallback.Factory.Create<string>(this, setter));
            builder.AddAttribute(sequence + 7, "ValueExpression", expression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Same numbering scheme as AddTextBox, with the mask and width chosen by the caller.
        /// </summary>
        private void AddMaskedTextBox(RenderTreeBuilder builder, int sequence, string mask, string width, string value, Action<string> setter, Expression<Func<string>> expression)
        {
            builder.OpenComponent<TelerikMaskedTextBox>(sequence);
            builder.AddAttribute(sequence + 1, "Class", "garmelin-textbox");
            builder.AddAttribute(sequence + 2, "Mask", mask);
            builder.AddAttribute(sequence + 3, "Width", width);
            builder.AddAttribute(sequence + 4, "Enabled", !ReadOnly);
            builder.AddAttribute(sequence + 5, "Value", value);
            builder.AddAttribute(sequence + 6, "ValueChanged", EventCallback.Factory.Create<string>(this, setter));
            builder.AddAttribute(sequence + 7, "ValueExpression", expression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses sequence through sequence+4, so a base of 10 leaves 20 free for the following
        /// element.
        /// </summary>
        private void AddCheckBox(RenderTreeBuilder builder, int sequence, bool value, Action<bool> setter, Expression<Func<bool>> expression)
        {
            builder.OpenComponent<TelerikCheckBox<bool>>(sequence);
            builder.AddAttribute(sequence + 1, "Enabled", !ReadOnly);
            builder.AddAttribute(sequence + 2, "Value", value);
            builder.AddAttribute(sequence + 3, "ValueChanged", EventCallback.Factory.Create<bool>(this, setter));
            builder.AddAttribute(sequence + 4, "ValueExpression", expression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses sequence through sequence+9, which is why callers leave a gap of 10 before the next
        /// item (e.g. 10 then a separator at 20, or 110 then text at 130).
        /// </summary>
        private void AddDropDown<TItem, TValue>(RenderTreeBuilder builder, int sequence, IEnumerable<TItem> data, string width,
            TValue value, Action<TValue> setter, Expression<Func<TValue>> expression, bool bindFields = false)
        {
            builder.OpenComponent<TelerikDropDownList<TItem, TValue>>(sequence);
            builder.AddAttribute(sequence + 1, "Class", "garmelin-dropdownlist");
            builder.AddAttribute(sequence + 2, "Width", width);
            builder.AddAttribute(sequence + 3, "Data", data);
            if (bindFields)
            {
                builder.AddAttribute(sequence + 4, "TextField", "DisplayField");
                builder.AddAttribute(sequence + 5, "ValueField", "ValueField");
            }
            builder.AddAttribute(sequence + 6, "Enabled", !ReadOnly);
            builder.AddAttribute(sequence + 7, "Value", value);
            builder.AddAttribute(sequence + 8, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setter));
            builder.AddAttribute(sequence + 9, "ValueExpression", expression);
            builder.CloseComponent();
        }

        /// <summary>
        /// Stores the new visibility locally first so the next render matches, then completes the
        /// two-way binding with the parent.
        /// </summary>
        private async Task VisibleChangedHandler(bool visible)
        {
            Visible = visible;
            await VisibleChanged.InvokeAsync(Visible);
        }

        protected override void OnInitialized()
        {
            // Taken once, so later changes to the settings' role list do not reach an already
            // initialized dialog.
            roles = StateService.Settings?.ContactRoleList.ToArray();
        }

        /// <summary>
        /// In read-only mode nothing happens and the window stays open. Otherwise the parent learns
        /// of hiding first, then gets the same Contact instance already changed by the bindings,
        /// then the confirmation.
        /// </summary>
        private async Task SaveContact()
        {
            if (ReadOnly)
            {
                return;
            }

            Visible = false;
            await VisibleChanged.InvokeAsync(Visible);
            await ContactChanged.InvokeAsync(this.Contact);
            await ChangeConfirmed.InvokeAsync();
        }

        private async Task CloseDialog()
        {
            Visible = false;
            // Only the local reference is cleared; values already written into the contact object
            // by the input setters are not reverted here.
            Contact = null;
            await VisibleChanged.InvokeAsync(Visible);

            // Read-only viewers closing the dialog raise only VisibleChanged, since nothing could
            // have been edited.
            if (!ReadOnly)
            {
                await ChangeCanceled.InvokeAsync();
            }
        }
    }
}

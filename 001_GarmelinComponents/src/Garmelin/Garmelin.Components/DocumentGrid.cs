/*
 * Shows the documents of one owner (a member, a billing provider or a provider) in a paged,
 * sortable grid that loads each page from the server, with a type filter and a search box above
 * it. ReadDocuments turns the grid's page and sort request and the two filter strings into one
 * search call, and Refresh sends the grid back to page one and rebinds it. The private
 * selectedDocument field drives two modal windows: an upload window while the document has no Id,
 * and an edit form once it has one. Saving, deleting and closing a window clear that selection and
 * refresh the grid. The view command downloads the file and either opens it in a viewer dialog
 * when it counts as a PDF, or passes it to a JavaScript download. OnInitialized must fill docTypes
 * before the first render, because the filter, the Signed column and the edit form all read it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.SvgIcons;

namespace Garmelin.Components
{
    /// <summary>
    /// Keeps all grid, selection and viewer state in private fields. Each handler is wired through
    /// EventCallback.Factory.Create with this as receiver, so Blazor re-renders the component after
    /// the handler finishes, and the windows follow the fields without explicit StateHasChanged
    /// calls.
    /// </summary>
    public class DocumentGrid : MComponent
    {
        [Inject]
        private NotificationService NotificationService { get; set; }
        [Inject]
        private IConfiguration Config { get; set; }
        [Inject]
        private IApiService ApiService { get; set; }
        [Inject]
        private IJSRuntime JsRuntime { get; set; }
        [Inject]
        private HttpClient Http { get; set; }
        /// <summary>
        /// Owner precedence is Member, then BillingProvider, then Provider. OnInitialized,
        /// SelectNewDocument and the OwnerId in ReadDocuments all test them in that order, so when
        /// several are set the member wins.
        /// </summary>
        [CascadingParameter]
        public Member Member { get; set; }
        [Parameter]
        public BillingProvider BillingProvider { get; set; }
        [Parameter]
        public Provider Provider { get; set; }
        [CascadingParameter]
        public DialogFactory Dialogs { get; set; }
        [CascadingParameter]
        public AuthenticatedProviderUser CurrentProviderUser { get; set; }
        [Parameter]
        public bool ShowHeading { get; set; }

        /// <summary>
        /// Assigned by the reference capture while rendering. Refresh dereferences it, so Refresh
        /// can only run once the grid has rendered.
        /// </summary>
        TelerikGrid<DocumentSearchModel> docGrid;
        /// <summary>
        /// Null means no window is open. A document with a null Id shows the upload window, and one
        /// with an Id shows the edit window.
        /// </summary>
        Document selectedDocument;
        /// <summary>
        /// The DocType matching selectedDocument. Only the user-signature label in the edit form
        /// reads it, and it is cleared together with the document.
        /// </summary>
        DocType selectedDocumentType;
        /// <summary>
        /// Captured from the edit window's EditForm so SaveDocument can validate through its
        /// EditContext.
        /// </summary>
        EditForm documentForm;
        /// <summary>
        /// A deferred Where query over the settings list, chosen by owner category in
        /// OnInitialized. The filter dropdown, the edit dropdown, the Signed column and
        /// ViewDocument all enumerate it again on each use.
        /// </summary>
        IEnumerable<DocType> docTypes;

        /// <summary>
        /// One instance is bound to the Status dropdown. LoadStatuses clears and refills it in
        /// place and never replaces it.
        /// </summary>
        ObservableCollection<string> statuses = new ObservableCollection<string>();
        /// <summary>
        /// When true, every input in the edit form is disabled. The Save and Delete actions are
        /// still gated separately by Secure.
        /// </summary>
        bool readOnly;

        /// <summary>
        /// Builds the render tree by hand. Each sequence number is fixed to its position in the
        /// source so Blazor's diff can match frames between renders, including content that appears
        /// only conditionally. New frames need numbers that stay unique and increase in source
        /// order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card-header");
            if (ShowHeading)
            {
                builder.AddContent(4, "Documents");
            }
            // Gated to Create access. The click calls SelectNewDocument, whose new document has no
            // Id, so the upload window opens.
            builder.OpenComponent<MButton>(5);
            builder.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectNewDocument));
            builder.AddAttribute(7, "class", "float-end");
            builder.AddAttribute(8, "Icon", (object)SvgIcon.Plus);
            builder.AddAttribute(9, "Area", (SecureArea?)SecureArea.Document);
            builder.AddAttribute(10, "Access", (AccessLevel?)AccessLevel.Create);
            builder.CloseComponent();
            builder.AddMarkupContent(11, "\n        ");
            builder.OpenElement(12, "span");
            builder.AddAttribute(13, "class", "float-end");
            builder.AddAttribute(14, "style", "padding-left: 6px;");
            // Type filter. ValueChanged stores the chosen Id in docTypeId. OnChange then calls
            // Refresh(true), which rebinds only if the filter text or type actually differs from
            // the last search. The "Any Type" default matches the empty docTypeId the search
            // starts with.
            builder.OpenComponent<TelerikDropDownList<DocType, string>>(15);
            builder.AddAttribute(16, "Class", "garmelin-dropdownlist");
            builder.AddAttribute(17, "Data", docTypes);
            builder.AddAttribute(18, "TextField", "Name");
            builder.AddAttribute(19, "ValueField", "Id");
            builder.AddAttribute(20, "DefaultText", "Any Type");
            builder.AddAttribute(21, "OnChange", EventCallback.Factory.Create<object>(this, () => Refresh(true)));
            builder.AddAttribute(22, "Width", "250px");
            builder.AddAttribute(23, "Value", docTypeId);
            builder.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<string>(this, value => docTypeId = value));
            builder.AddAttribute(25, "ValueExpression", (Expression<Func<string>>)(() => docTypeId));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(26, "\n        ");
            // Typing only updates docSearch through ValueChanged. The grid is rebound from
            // OnChange, and Refresh(true) ignores a change that leaves both filters as they were.
            builder.OpenComponent<TelerikTextBox>(27);
            builder.AddAttribute(28, "Width", "150px");
            builder.AddAttribute(29, "Class", "grid-search-box garmelin-textbox float-end");
            builder.AddAttribute(30, "Placeholder", "Search...");
            builder.AddAttribute(31, "OnChange", EventCallback.Factory.Create<object>(this, () => Refresh(true)));
            builder.AddAttribute(32, "Value", docSearch);
            builder.AddAttribute(33, "ValueChanged", EventCallback.Factory.Create<string>(this, value => docSearch = value));
            builder.AddAttribute(34, "ValueExpression", (Expression<Func<string>>)(() => docSearch));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(35, "\n    ");
            builder.OpenElement(36, "div");
            // OnRead makes paging and sorting server-driven, with 15 rows per page. OnStateInit
            // sets a descending DocDate sort, so even the first ReadDocuments request arrives
            // sorted.
            builder.OpenComponent<TelerikGrid<DocumentSearchModel>>(37);
            builder.AddAttribute(38, "Size", ThemeConstants.Grid.Size.Small);
            builder.AddAttribute(39, "PageSize", 15);
            builder.AddAttribute(40, "Pageable", true);
            builder.AddAttribute(41, "Sortable", true);
            // A row click loads the full document and opens the edit window.
            builder.AddAttribute(42, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, SelectDocument));
            builder.AddAttribute(43, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, ReadDocuments));
            builder.AddAttribute(44, "Class", "no-scroll");
            builder.AddAttribute(45, "OnStateInit", EventCallback.Factory.Create<GridStateEventArgs<DocumentSearchModel>>(this, args =>
            {
                TelerikHelpers.SetInitialGridSort(args, new SortDescriptor("DocDate", ListSortDirection.Descending));
            }));
            builder.AddAttribute(46, "GridColumns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GridColumn>(47);
                columns.AddAttribute(48, "Field", "TypeName");
                columns.AddAttribute(49, "Title", "Type");
                columns.AddAttribute(50, "Width", "200px");
                columns.CloseComponent();
                columns.AddMarkupContent(51, "\n                ");
                columns.OpenComponent<GridColumn>(52);
                columns.AddAttribute(53, "Field", "Name");
                columns.AddAttribute(54, "Title", "Name");
                columns.CloseComponent();
                columns.AddMarkupContent(55, "\n                ");
                columns.OpenComponent<GridColumn>(56);
                columns.AddAttribute(57, "Field", "Status");
                columns.AddAttribute(58, "Title", "Status");
                columns.AddAttribute(59, "Width", "120px");
                columns.CloseComponent();
                columns.AddMarkupContent(60, "\n                ");
                columns.OpenComponent<GridColumn>(61);
                columns.AddAttribute(62, "Field", "DocDate");
                columns.AddAttribute(63, "Title", "Date");
                columns.AddAttribute(64, "Width", "90px");
                columns.AddAttribute(65, "DisplayFormat", "{0:M/d/yyyy}");
                columns.CloseComponent();
                columns.AddMarkupContent(66, "\n                ");
                columns.OpenComponent<GridColumn>(67);
                columns.AddAttribute(68, "Field", "ExpireDate");
                columns.AddAttribute(69, "Title", "Expire Date");
                columns.AddAttribute(70, "Width", "90px");
                columns.AddAttribute(71, "DisplayFormat", "{0:M/d/yyyy}");
                columns.CloseComponent();
                columns.AddMarkupContent(72, "\n                ");
                columns.OpenComponent<GridColumn>(73);
                columns.AddAttribute(74, "Title", "Signed");
                columns.AddAttribute(75, "Width", "90px");
                // The Signed cell looks the row's type up in docTypes. A type missing from the
                // current list renders an empty cell. Each flag gets a disabled checkbox that is
                // ticked when its signed date has a value, and a tooltip with that date as
                // month/day/year.
                columns.AddAttribute(76, "Template", (RenderFragment<object>)(context => cell =>
                {
                    var document = (DocumentSearchModel)context;
                    // A linear search over docTypes for every rendered row. Because docTypes is a
                    // deferred query, the settings list is filtered again on each call.
                    DocType type = docTypes.FirstOrDefault(t => t.Id == document.Type);
                    if (type != null && type.MemberSignable)
                    {
                        cell.OpenElement(77, "span");
                        cell.AddAttribute(78, "title", document.MemberSignedDate.HasValue ? $"Member Signed {document.MemberSignedDate:M/d/yyyy}" : "Needs Member Signature");
                        cell.OpenComponent<TelerikCheckBox<bool>>(79);
                        cell.AddAttribute(80, "Value", document.MemberSignedDate.HasValue);
                        cell.AddAttribute(81, "Enabled", false);
                        cell.CloseComponent();
                        cell.CloseElement();
                    }
                    if (type != null && type.UserSignable)
                    {
                        cell.OpenElement(82, "span");
                        cell.AddAttribute(83, "title", document.UserSignedDate.HasValue ? $"User Signed {document.UserSignedDate:M/d/yyyy}" : "Needs User Signature");
                        cell.OpenComponent<TelerikCheckBox<bool>>(84);
                        cell.AddAttribute(85, "Value", document.UserSignedDate.HasValue);
                        cell.AddAttribute(86, "Enabled", false);
                        cell.CloseComponent();
                        cell.CloseElement();
                    }
                }));
                columns.CloseComponent();
                columns.AddMarkupContent(87, "\n                ");
                columns.OpenComponent<GridColumn>(88);
                columns.AddAttribute(89, "Field", "SharedWithProviders");
                columns.AddAttribute(90, "Title", "Shared");
                columns.AddAttribute(91, "Width", "75px");
                columns.AddAttribute(92, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Center);
                // Read-only display of the shared flag. It can only be changed in the edit form,
                // and only for member documents.
                columns.AddAttribute(93, "Template", (RenderFragment<object>)(context => cell =>
                {
                    cell.OpenComponent<TelerikCheckBox<bool>>(94);
                    cell.AddAttribute(95, "Value", ((DocumentSearchModel)context).SharedWithProviders);
                    cell.AddAttribute(96, "Enabled", false);
                    cell.CloseComponent();
                }));
                columns.CloseComponent();
                columns.AddMarkupContent(97, "\n                ");
                columns.OpenComponent<GridCommandColumn>(98);
                columns.AddAttribute(99, "Width", "45px");
                // Every row reads the single loadingDocument flag. While any document is loading,
                // every View button is disabled and shows a loader instead of the search icon.
                columns.AddAttribute(100, "ChildContent", (RenderFragment<object>)(context => commands =>
                {
                    commands.OpenComponent<GridCommandButton>(101);
                    commands.AddAttribute(102, "Command", "View");
                    commands.AddAttribute(103, "Enabled", !loadingDocument);
                    commands.AddAttribute(104, "Title", "View Document");
                    commands.AddAttribute(105, "OnClick", EventCallback.Factory.Create<GridCommandEventArgs>(this, ViewDocument));
                    commands.AddAttribute(106, "ChildContent", (RenderFragment)(button =>
                    {
                        if (loadingDocument)
                        {
                            button.OpenComponent<TelerikLoader>(107);
                            button.AddAttribute(108, "Size", "sm");
                            button.AddAttribute(109, "Visible", loadingDocument);
                            button.CloseComponent();
                        }
                        else
                        {
                            button.OpenComponent<TelerikSvgIcon>(110);
                            button.AddAttribute(111, "Icon", SvgIcon.Search);
                            button.CloseComponent();
                        }
                    }));
                    commands.CloseComponent();
                }));
                columns.CloseComponent();
            }));
            // Stores the grid instance so Refresh can set CurrentPage and call Rebind.
            builder.AddComponentReferenceCapture(112, grid => docGrid = (TelerikGrid<DocumentSearchModel>)grid);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(113, "\n\n");

            // Upload window, shown only for a selected document whose Id is null, which is the one
            // SelectNewDocument creates.
            builder.OpenComponent<TelerikWindow>(114);
            builder.AddAttribute(115, "Width", "640px");
            builder.AddAttribute(116, "Centered", true);
            builder.AddAttribute(117, "Visible", selectedDocument != null && selectedDocument.Id == null);
            // Closing the window calls VisibleChangedHandler, which clears the selection and
            // rebinds the grid so a new upload appears.
            builder.AddAttribute(118, "VisibleChanged", EventCallback.Factory.Create<bool>(this, VisibleChangedHandler));
            builder.AddAttribute(119, "Modal", true);
            builder.AddAttribute(120, "Draggable", true);
            builder.AddAttribute(121, "WindowTitle", (RenderFragment)(title =>
            {
                title.AddMarkupContent(122, "\n        Upload Document\n    ");
            }));
            builder.AddAttribute(123, "WindowActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<WindowAction>(124);
                actions.AddAttribute(125, "Name", "Close");
                actions.CloseComponent();
            }));
            builder.AddAttribute(126, "WindowContent", (RenderFragment)(content =>
            {
                // The Upload component receives the new Document with its owner info and today's
                // DocDate already set.
                content.OpenComponent<Upload>(127);
                content.AddAttribute(128, "Document", selectedDocument);
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(129, "\n\n");

            // Edit window, shown only while the selected document has an Id, as after a row click.
            builder.OpenComponent<TelerikWindow>(130);
            builder.AddAttribute(131, "Width", "400px");
            builder.AddAttribute(132, "Centered", true);
            builder.AddAttribute(133, "Visible", selectedDocument != null && selectedDocument.Id != null);
            builder.AddAttribute(134, "VisibleChanged", EventCallback.Factory.Create<bool>(this, VisibleChangedHandler));
            builder.AddAttribute(135, "Modal", true);
            builder.AddAttribute(136, "Draggable", true);
            builder.AddAttribute(137, "WindowTitle", (RenderFragment)(title =>
            {
                title.AddMarkupContent(138, "\n        Edit Document\n    ");
            }));
            builder.AddAttribute(139, "WindowActions", (RenderFragment)(actions =>
            {
                // Each action sits inside Secure for the Document area: Save needs Update, Delete
                // needs Delete, and Close needs Read.
                actions.OpenComponent<Secure>(140);
                actions.AddAttribute(141, "Area", SecureArea.Document);
                actions.AddAttribute(142, "Access", AccessLevel.Update);
                actions.AddAttribute(143, "ChildContent", (RenderFragment)(secured =>
                {
                    secured.OpenComponent<WindowAction>(144);
                    secured.AddAttribute(145, "Icon", (object)SvgIcon.Save);
                    secured.AddAttribute(146, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveDocument));
                    secured.CloseComponent();
                }));
                actions.CloseComponent();
                actions.AddMarkupContent(147, "\n        ");
                actions.OpenComponent<Secure>(148);
                actions.AddAttribute(149, "Area", SecureArea.Document);
                actions.AddAttribute(150, "Access", AccessLevel.Delete);
                actions.AddAttribute(151, "ChildContent", (RenderFragment)(secured =>
                {
                    secured.OpenComponent<WindowAction>(152);
                    secured.AddAttribute(153, "Icon", (object)SvgIcon.Trash);
                    secured.AddAttribute(154, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteSelectedDocument));
                    secured.CloseComponent();
                }));
                actions.CloseComponent();
                actions.AddMarkupContent(155, "\n        ");
                actions.OpenComponent<Secure>(156);
                actions.AddAttribute(157, "Area", SecureArea.Document);
                actions.AddAttribute(158, "Access", AccessLevel.Read);
                actions.AddAttribute(159, "ChildContent", (RenderFragment)(secured =>
                {
                    secured.OpenComponent<WindowAction>(160);
                    secured.AddAttribute(161, "Name", "Close");
                    secured.CloseComponent();
                }));
                actions.CloseComponent();
            }));
            builder.AddAttribute(162, "WindowContent", (RenderFragment)(content =>
            {
                // The form edits selectedDocument in place. The DataAnnotationsValidator is what
                // lets SaveDocument's Validate call check the model's data annotations.
                content.OpenComponent<EditForm>(163);
                content.AddAttribute(164, "Model", (object)selectedDocument);
                content.AddAttribute(165, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<DataAnnotationsValidator>(166);
                    form.CloseComponent();
                    form.AddMarkupContent(167, "\n            ");

                    form.OpenComponent<StackedEditField>(168);
                    form.AddAttribute(169, "Label", "Name");
                    form.AddAttribute(170, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<TelerikTextBox>(171);
                        field.AddAttribute(172, "Class", "garmelin-textbox");
                        field.AddAttribute(173, "Width", "100%");
                        field.AddAttribute(174, "Enabled", !readOnly);
                        field.AddAttribute(175, "Value", selectedDocument.Name);
                        field.AddAttribute(176, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedDocument.Name = value));
                        field.AddAttribute(177, "ValueExpression", (Expression<Func<string>>)(() => selectedDocument.Name));
                        field.CloseComponent();
                    }));
                    form.CloseComponent();
                    form.AddMarkupContent(178, "\n            ");

                    form.OpenComponent<StackedEditField>(179);
                    form.AddAttribute(180, "Label", "Type");
                    form.AddAttribute(181, "ChildContent", (RenderFragment)(field =>
                    {
                        // ValueChanged writes the new Id into the current Type object. OnChange
                        // calls ChangeDocumentType, which replaces Type, may recompute ExpireDate
                        // and reloads the status choices.
                        field.OpenComponent<TelerikDropDownList<DocType, string>>(182);
                        field.AddAttribute(183, "Class", "garmelin-dropdownlist");
                        field.AddAttribute(184, "Data", docTypes);
                        field.AddAttribute(185, "OnChange", EventCallback.Factory.Create<object>(this, ChangeDocumentType));
                        field.AddAttribute(186, "TextField", "Name");
                        field.AddAttribute(187, "ValueField", "Id");
                        field.AddAttribute(188, "Enabled", !readOnly);
                        field.AddAttribute(189, "Value", selectedDocument.Type.Id);
                        field.AddAttribute(190, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedDocument.Type.Id = value));
                        field.AddAttribute(191, "ValueExpression", (Expression<Func<string>>)(() => selectedDocument.Type.Id));
                        field.CloseComponent();
                    }));
                    form.CloseComponent();
                    form.AddMarkupContent(192, "\n            ");

                    form.OpenComponent<StackedEditField>(193);
                    form.AddAttribute(194, "Label", "Status");
                    form.AddAttribute(195, "ChildContent", (RenderFragment)(field =>
                    {
                        // Offers only the statuses that LoadStatuses copied from the selected
                        // type. The list is empty when the type defines none.
                        field.OpenComponent<TelerikDropDownList<string, string>>(196);
                        field.AddAttribute(197, "Class", "garmelin-dropdownlist");
                        field.AddAttribute(198, "Data", statuses);
                        field.AddAttribute(199, "Enabled", !readOnly);
                        field.AddAttribute(200, "Value", selectedDocument.Status);
                        field.AddAttribute(201, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedDocument.Status = value));
                        field.AddAttribute(202, "ValueExpression", (Expression<Func<string>>)(() => selectedDocument.Status));
                        field.CloseComponent();
                    }));
                    form.CloseComponent();
                    form.AddMarkupContent(203, "\n            ");

                    form.OpenComponent<StackedEditField>(204);
                    form.AddAttribute(205, "Label", "Date");
                    form.AddAttribute(206, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<TelerikDatePicker<DateTime?>>(207);
                        field.AddAttribute(208, "Class", "garmelin-datepicker");
                        field.AddAttribute(209, "Enabled", !readOnly);
                        field.AddAttribute(210, "Value", selectedDocument.DocDate);
                        field.AddAttribute(211, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => selectedDocument.DocDate = value));
                        field.AddAttribute(212, "ValueExpression", (Expression<Func<DateTime?>>)(() => selectedDocument.DocDate));
                        field.CloseComponent();
                    }));
                    form.CloseComponent();
                    form.AddMarkupContent(213, "\n            ");

                    form.OpenComponent<StackedEditField>(214);
                    form.AddAttribute(215, "Label", "Expire Date");
                    form.AddAttribute(216, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<TelerikDatePicker<DateTime?>>(217);
                        field.AddAttribute(218, "Class", "garmelin-datepicker");
                        field.AddAttribute(219, "Enabled", !readOnly);
                        field.AddAttribute(220, "Value", selectedDocument.ExpireDate);
                        field.AddAttribute(221, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => selectedDocument.ExpireDate = value));
                        field.AddAttribute(222, "ValueExpression", (Expression<Func<DateTime?>>)(() => selectedDocument.ExpireDate));
                        field.CloseComponent();
                    }));
                    form.CloseComponent();
                    form.AddMarkupContent(223, "\n            ");

                    form.OpenComponent<StackedEditField>(224);
                    form.AddAttribute(225, "Label", "Note");
                    form.AddAttribute(226, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<TelerikTextBox>(227);
                        field.AddAttribute(228, "Class", "garmelin-textbox");
                        field.AddAttribute(229, "Width", "100%");
                        field.AddAttribute(230, "Enabled", !readOnly);
                        field.AddAttribute(231, "Value", selectedDocument.Note);
                        field.AddAttribute(232, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedDocument.Note = value));
                        field.AddAttribute(233, "ValueExpression", (Expression<Func<string>>)(() => selectedDocument.Note));
                        field.CloseComponent();
                    }));
                    form.CloseComponent();

                    // Sharing with providers is offered only when the grid belongs to a member.
                    if (Member != null)
                    {
                        form.OpenComponent<StackedEditField>(234);
                        form.AddAttribute(235, "Label", "Share with Providers");
                        form.AddAttribute(236, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<YesNoButton>(237);
                            field.AddAttribute(238, "Enabled", !readOnly);
                            field.AddAttribute(239, "YesNo", selectedDocument.SharedWithProviders);
                            field.AddAttribute(240, "YesNoChanged", EventCallback.Factory.Create<bool>(this, value => selectedDocument.SharedWithProviders = value));
                            field.CloseComponent();
                        }));
                        form.CloseComponent();
                    }

                    // Visible only when the document has a member signature; the text shows that
                    // signature's date.
                    form.OpenComponent<StackedField>(241);
                    form.AddAttribute(242, "Visible", selectedDocument.MemberSignature != null);
                    form.AddAttribute(243, "ChildContent", (RenderFragment)(field =>
                    {
                        field.AddContent(244, $"Member Signed {selectedDocument.MemberSignature.Date:M/d/yyyy}");
                    }));
                    form.CloseComponent();
                    form.AddMarkupContent(245, "\n\n            ");

                    form.OpenComponent<StackedField>(246);
                    form.AddAttribute(247, "Visible", selectedDocument.UserSignature != null);
                    form.AddAttribute(248, "ChildContent", (RenderFragment)(field =>
                    {
                        // Uses the selected type's UserSignerLabel and falls back to "User" when
                        // the label is null.
                        field.AddContent(249, $"{selectedDocumentType.UserSignerLabel ?? "User"} Signed {selectedDocument.UserSignature.Date:M/d/yyyy}");
                    }));
                    form.CloseComponent();
                    form.AddMarkupContent(250, "\n\n            ");

                    // A field without a label that shows the document's created and updated text
                    // from GetCreatedUpdatedText.
                    form.OpenComponent<StackedEditField>(251);
                    form.AddAttribute(252, "ChildContent", (RenderFragment)(field =>
                    {
                        field.AddContent(253, selectedDocument.GetCreatedUpdatedText());
                    }));
                    form.CloseComponent();
                }));
                content.AddComponentReferenceCapture(254, editForm => documentForm = (EditForm)editForm);
                content.CloseComponent();
            }));
            builder.CloseComponent();

            // The viewer dialog exists in the tree only while showDocumentView is true. Its
            // DialogClosed callback resets the flag and refreshes the grid.
            if (showDocumentView)
            {
                builder.OpenComponent<DocumentViewDialog>(255);
                builder.AddAttribute(256, "Document", viewingDocument);
                builder.AddAttribute(257, "DocType", viewingDocType);
                builder.AddAttribute(258, "DocumentData", viewingDocumentData);
                builder.AddAttribute(259, "DialogClosed", EventCallback.Factory.Create(this, CloseDocumentViewDialog));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Runs once before the first render. It reads the read-only flag for the Document area and
        /// narrows the type list to the owner's category, using the same owner precedence as
        /// elsewhere. With no owner, docTypes is empty, so the dropdowns and the Signed column have
        /// nothing to list.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            readOnly = StateService.HasReadOnly(SecureArea.Document);
            if (Member != null)
            {
                docTypes = StateService.Settings?.DocTypeList?.Where(d => d.Category == DocTypeCategory.Member);
            }
            else if (BillingProvider != null)
            {
                docTypes = StateService.Settings?.DocTypeList?.Where(d => d.Category == DocTypeCategory.BillingProvider);
            }
            else if (Provider != null)
            {
                docTypes = StateService.Settings?.DocTypeList?.Where(d => d.Category == DocTypeCategory.Provider);
            }
            else
            {
                docTypes = Enumerable.Empty<DocType>();
            }
        }

        /// <summary>
        /// The current filter values bound to the search box and the type dropdown. Both start
        /// empty, which means no filtering.
        /// </summary>
        string docSearch = "";
        string docTypeId = "";
        /// <summary>
        /// The filter values used by the last rebind. Refresh(true) compares against them to skip
        /// searches that would change nothing.
        /// </summary>
        string docSearchPrev = "";
        string docTypeIdPrev = "";

        #region Document Grid

        /// <summary>
        /// With checkFilterChange true, it returns early when both filters match the last search,
        /// for example when focus leaves the box without an edit. Otherwise it records the filters
        /// and returns to page 1, so a smaller result set cannot leave the grid past its last page.
        /// Rebind then triggers OnRead and ReadDocuments. Calls without an argument always rebind.
        /// </summary>
        public void Refresh(bool checkFilterChange = false)
        {
            if (checkFilterChange && docSearch == docSearchPrev && docTypeId == docTypeIdPrev)
            {
                return;
            }

            docSearchPrev = docSearch;
            docTypeIdPrev = docTypeId;
            docGrid.CurrentPage = 1;

            docGrid.Rebind();
        }

        /// <summary>
        /// Controls whether DocumentViewDialog is rendered. Only ViewDocument sets it, and only for
        /// documents treated as PDFs.
        /// </summary>
        bool showDocumentView;

        /// <summary>
        /// Hides the viewer and rebinds the grid, which also sends it back to page 1.
        /// </summary>
        void CloseDocumentViewDialog()
        {
            showDocumentView = false;
            Refresh();
        }

        /// <summary>
        /// Finds the chosen type in the full settings list. If the type has ExpiresAfterMonths,
        /// ExpireDate becomes DocDate (or today when DocDate is empty) plus that many months.
        /// AddMonths clamps the day, so day 31 plus one month into a 30-day month gives day 30. A
        /// type without the setting leaves ExpireDate as it was. The document's Type is then
        /// replaced and its statuses reloaded.
        /// </summary>
        void ChangeDocumentType(object value)
        {
            var newStatus = StateService.Settings.DocTypeList.Find(dt => dt.Id == (string)value);
            if (newStatus.ExpiresAfterMonths != null)
            {
                selectedDocument.ExpireDate = (selectedDocument.DocDate ?? DateTime.Today).AddMonths(newStatus.ExpiresAfterMonths.Value);
            }
            selectedDocumentType = newStatus;
            selectedDocument.Type = new DocTypeInfo(newStatus);
            LoadStatuses((string)value);
        }

        /// <summary>
        /// The parameter shadows the docTypeId filter field, so loading statuses never touches the
        /// grid filter. The collection is cleared first, and an unknown Id or a type with no
        /// Statuses leaves it empty.
        /// </summary>
        private void LoadStatuses(string docTypeId)
        {
            DocType rule = StateService.Settings.DocTypeList.Find(l => l.Id == docTypeId);
            statuses.Clear();
            if (rule?.Statuses != null)
            {
                rule.Statuses.ForEach(s => statuses.Add(s));
            }
        }

        /// <summary>
        /// Called by the grid for every page, sort or rebind. It builds one search request and
        /// writes the page rows and the total count back into args, which the grid uses for its
        /// pager.
        /// </summary>
        protected async Task ReadDocuments(GridReadEventArgs args)
        {
            string sortBy = "";
            // Only the first sort descriptor is sent, as "Field,asc" or "Field,desc". No sort
            // sends an empty string.
            if (args.Request.Sorts.Count > 0)
            {
                SortDescriptor sort = args.Request.Sorts.FirstOrDefault();
                string sortDirStr = sort.SortDirection == ListSortDirection.Ascending ? "asc" : "desc";
                sortBy = sort.Member + "," + sortDirStr;
            }

            // Skip is counted from the 1-based page: page 3 with a page size of 15 gives Skip 30
            // and Take 15. OwnerId takes the first non-null of member, billing provider and
            // provider Id.
            PagedResult<DocumentSearchModel> curPage = await ApiService.SearchPagedAsync<Document, DocumentSearchModel>(new DocumentParameters
            {
                BillingProviderId = StateService.SelectedBillingProvider?.Id,
                OwnerId = Member?.Id ?? BillingProvider?.Id ?? Provider?.Id,
                SearchString = docSearch,
                DocTypeId = docTypeId,
                Skip = (args.Request.Page - 1) * args.Request.PageSize,
                Take = args.Request.PageSize,
                OrderBy = sortBy
            });

            args.Data = curPage.Data;
            args.Total = curPage.TotalCount;
        }

        /// <summary>
        /// Called when either window reports a visibility change. The visible argument is ignored:
        /// the selection is cleared, which hides both windows, and the grid is rebound.
        /// </summary>
        private void VisibleChangedHandler(bool visible)
        {
            selectedDocument = null;
            selectedDocumentType = null;
            Refresh();
        }

        /// <summary>
        /// Creates an unsaved document for the first owner present, with today's date and no Id,
        /// which opens the upload window. With no owner it sets null and no window opens.
        /// </summary>
        private void SelectNewDocument()
        {
            selectedDocument = Member != null ? new Document { Member = new MemberInfo(Member), DocDate = DateTime.Today }
                : BillingProvider != null ? new Document { BillingProvider = new BillingProviderInfo(BillingProvider), DocDate = DateTime.Today }
                : Provider != null ? new Document { Provider = new ProviderInfo(Provider), DocDate = DateTime.Today }
                : null;
        }

        /// <summary>
        /// Fetches the full document instead of using the row's search model. The type is looked up
        /// in the full settings list, not the category-filtered docTypes, and the status choices
        /// are filled before the edit window renders.
        /// </summary>
        async Task SelectDocument(GridRowClickEventArgs args)
        {
            string docId = ((DocumentSearchModel)args.Item).Id;
            selectedDocument = await ApiService.GetAsync<Document>(docId);
            selectedDocumentType = StateService.Settings.DocTypeList.Find(dt => dt.Id == selectedDocument.Type.Id);
            LoadStatuses(selectedDocument.Type.Id);
        }

        /// <summary>
        /// View state: the loading flag drives the command buttons, and the other three fields are
        /// passed to DocumentViewDialog.
        /// </summary>
        bool loadingDocument;
        Document viewingDocument;
        DocType viewingDocType;
        byte[] viewingDocumentData;

        /// <summary>
        /// Fetches the document, then its content stream. A name with no extension or ending in
        /// .pdf in any letter case counts as a PDF, because the name is uppercased before
        /// Path.GetExtension. The flag set here is rendered when the first await yields, which
        /// disables every View button until it is cleared.
        /// </summary>
        async Task ViewDocument(GridCommandEventArgs args)
        {
            loadingDocument = true;
            viewingDocument = await ApiService.GetAsync<Document>(((DocumentSearchModel)args.Item).Id);
            string viewExtension = Path.GetExtension(viewingDocument.Name.ToUpper());
            bool isPdf = viewExtension.IsNullOrEmpty() || viewExtension == ".PDF";
            viewingDocType = docTypes.FirstOrDefault(t => t.Id == viewingDocument.Type.Id);
            // When a provider user is present, its token is set as a bearer header on the injected
            // HttpClient's default headers, which affects every later request sent through that
            // client.
            if (CurrentProviderUser != null)
            {
                Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", CurrentProviderUser.Token);
            }
            Stream stream = await ApiService.GetStreamAsync<Document>(viewingDocument.Id, "downloadstream");
            // A null, unreadable or zero-length stream ends the view with an error notice, and the
            // loading flag is cleared so the buttons come back.
            if (stream == null || !stream.CanRead || stream.Length == 0)
            {
                NotificationService.Error("Cannot view document.");
                loadingDocument = false;
                return;
            }

            // PDF bytes are kept for the viewer dialog, which renders on the next pass because
            // showDocumentView becomes true.
            if (isPdf)
            {
                viewingDocumentData = stream.ToByteArray();
                showDocumentView = true;
            }
            else
            {
                // Other files are buffered into memory and passed to the JavaScript function
                // downloadFileFromStream with the document name, through a DotNetStreamReference
                // over a MemoryStream.
                byte[] fileData = stream.ToByteArray();
                await JsRuntime.InvokeVoidAsync("downloadFileFromStream", viewingDocument.Name, new DotNetStreamReference(new MemoryStream(fileData)));
            }
            loadingDocument = false;
        }

        /// <summary>
        /// Clears the selection before asking for confirmation, so the edit window closes while the
        /// confirm dialog is awaited. On confirmation the document is deleted by Id and the grid
        /// rebound. On cancel the saved document and type are restored, which reopens the edit
        /// window.
        /// </summary>
        async Task DeleteSelectedDocument()
        {
            Document deletingDocument = selectedDocument;
            DocType deletingDocumentType = selectedDocumentType;
            selectedDocument = null;
            selectedDocumentType = null;
            if (await Dialogs.ConfirmAsync($"Are you sure you want to delete this document?", "Delete Confirmation"))
            {
                await ApiService.DeleteAsync<Document>(deletingDocument.Id);
                Refresh();
            }
            else
            {
                selectedDocument = deletingDocument;
                selectedDocumentType = deletingDocumentType;
            }
        }

        /// <summary>
        /// An invalid form leaves the window open with its validation messages. A valid one is sent
        /// with PutAsync, then the selection is cleared, closing the window, and the grid is
        /// rebound to page 1.
        /// </summary>
        async Task SaveDocument()
        {
            if (documentForm.EditContext.Validate())
            {
                await ApiService.PutAsync(selectedDocument);
                selectedDocument = null;
                selectedDocumentType = null;
                Refresh();
            }
        }
        #endregion
    }
}

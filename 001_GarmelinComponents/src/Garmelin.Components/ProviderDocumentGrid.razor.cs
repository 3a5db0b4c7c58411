/*
 * Renders a card that lists documents for a member or billing provider in a paged, sortable
 * Telerik grid, with a type filter, a search box and an add button in its header. The grid fetches
 * each page through ReadDocuments, which combines the grid's page and sort request with the
 * docTypeId and docSearch fields into one query; Refresh goes back to page one and rebinds to run
 * it again. The selectedDocument field drives two modal windows: a new document with no Id opens
 * the upload window, and a loaded document with an Id opens a read-only details form. The row's
 * View command fetches the file, shows PDFs in DocumentViewDialog through the viewing fields, and
 * hands other files to the browser.
 */
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.SvgIcons;
using Microsoft.JSInterop;
using System.Linq.Expressions;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Components.Authorization;
using System.ComponentModel.DataAnnotations;
using System.Collections.ObjectModel;

namespace Garmelin.Components;

public class ProviderDocumentGrid : MComponent
{
    [Inject] private NotificationService NotificationService { get; set; }
    [Inject] private IConfiguration Config { get; set; }
    [Inject] private IApiService ApiService { get; set; }
    [Inject] private IJSRuntime JsRuntime { get; set; }
    [Inject] private HttpClient Http { get; set; }

    [CascadingParameter] public Member Member { get; set; }

    [CascadingParameter] public AuthenticatedProviderUser CurrentProviderUser { get; set; }

    [CascadingParameter] public DialogFactory Dialogs { get; set; }

    /// <summary>
    /// Assigned by the reference capture while the grid renders, so Refresh can only work after the
    /// first render has taken place.
    /// </summary>
    private TelerikGrid<DocumentSearchModel> docGrid;
    private IEnumerable<DocType> docTypes;
    /// <summary>
    /// Cleared and refilled in place by LoadStatuses rather than replaced, so anything bound to
    /// this instance keeps the same collection object.
    /// </summary>
    private ObservableCollection<string> statuses = new ObservableCollection<string>();

    private string docTypeId = string.Empty;
    private string docSearch = string.Empty;
    /// <summary>
    /// Decides which window is open: null shows neither, an Id of null shows the upload window, and
    /// any other Id shows the details window.
    /// </summary>
    private Document selectedDocument;
    /// <summary>
    /// Captured from the EditForm inside the details window, so it is set only once that window's
    /// content has rendered.
    /// </summary>
    private EditForm documentForm;
    private bool readOnly;
    [Parameter] public BillingProvider BillingProvider { get; set; }
    [Parameter] public bool ShowHeading { get; set; }

    /// <summary>
    /// These three fields feed DocumentViewDialog. ViewDocument fills them and CloseViewDialog
    /// resets them together.
    /// </summary>
    private Document viewingDocument;
    private DocType viewingDocType;
    private byte[] viewingDocumentData;
    /// <summary>
    /// Rendering checks this flag, so the dialog is removed from the tree entirely while it is
    /// false rather than merely hidden.
    /// </summary>
    private bool showDocumentView = false;

    /// <summary>
    /// Hand-written Blazor builder code. The integer sequence numbers must stay constant and unique
    /// within each builder so that diffing can match elements between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card-header");
        // Only the text is conditional. The add button, the type filter and the search box render
        // in the header either way.
        if (ShowHeading)
        {
            builder.AddContent(4, "Documents");
        }

        builder.OpenComponent<MButton>(5);
        // The button has no Visible logic of its own; clicking it sets selectedDocument, and the
        // new document's null Id makes the upload window visible.
        builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectNewDocument));
        builder.AddComponentParameter(7, "class", "float-end");
        builder.AddComponentParameter(8, "Icon", SvgIcon.Plus);
        builder.CloseComponent();

        builder.OpenElement(10, "span");
        builder.AddAttribute(11, "class", "float-end");
        builder.AddAttribute(12, "style", "padding-left: 6px;");
        builder.OpenComponent<TelerikDropDownList<DocType, string>>(13);
        builder.AddComponentParameter(14, "Class", "garmelin-dropdownlist");
        builder.AddComponentParameter(15, "Data", docTypes);
        builder.AddComponentParameter(16, "TextField", "Name");
        builder.AddComponentParameter(17, "ValueField", "Id");
        builder.AddComponentParameter(18, "DefaultText", "Any Type");
        // ValueChanged below stores the new id in docTypeId first, so the refresh triggered here
        // reads the new filter. The change event's value argument is ignored.
        builder.AddComponentParameter(19, "OnChange", EventCallback.Factory.Create<object>(this, Refresh));
        builder.AddComponentParameter(20, "Width", "250px");
        builder.AddComponentParameter(21, "Value", docTypeId);
        builder.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { docTypeId = value; }));
        builder.AddComponentParameter(23, "ValueExpression", (Expression<Func<string>>)(() => docTypeId));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<TelerikTextBox>(25);
        builder.AddComponentParameter(26, "Width", "150px");
        builder.AddComponentParameter(27, "Class", "grid-search-box garmelin-textbox float-end");
        builder.AddComponentParameter(28, "Placeholder", "Search...");
        // ValueChanged keeps docSearch current as it is edited, and only this change event rebinds
        // the grid. The refresh therefore runs when the input is committed, not on every
        // keystroke.
        builder.AddComponentParameter(29, "OnChange", EventCallback.Factory.Create<object>(this, (object value) => { Refresh(); }));
        builder.AddComponentParameter(30, "Value", docSearch);
        builder.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { docSearch = value; }));
        builder.AddComponentParameter(32, "ValueExpression", (Expression<Func<string>>)(() => docSearch));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(34, "div");
        builder.OpenComponent<TelerikGrid<DocumentSearchModel>>(35);
        builder.AddComponentParameter(36, "Class", "no-scroll");
        builder.AddComponentParameter(37, "Size", ThemeConstants.Grid.Size.Small);
        builder.AddComponentParameter(38, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, ReadDocuments));
        builder.AddComponentParameter(39, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, SelectDocument));
        builder.AddComponentParameter(40, "OnStateInit", EventCallback.Factory.Create<GridStateEventArgs<DocumentSearchModel>>(this, (GridStateEventArgs<DocumentSearchModel> args) =>
        {
            // Sets the starting sort to newest DocDate first. ReadDocuments then receives this
            // sort on the first read and sends it as "DocDate,desc".
            TelerikHelpers.SetInitialGridSort(args, new SortDescriptor("DocDate", ListSortDirection.Descending));
        }));
        builder.AddComponentParameter(41, "Pageable", true);
        builder.AddComponentParameter(42, "PageSize", 15);
        builder.AddComponentParameter(43, "Sortable", true);
        builder.AddComponentParameter(44, "GridColumns", (RenderFragment)(columns =>
        {
            columns.OpenComponent<GridColumn>(45);
            columns.AddComponentParameter(46, "Field", "TypeName");
            columns.AddComponentParameter(47, "Title", "Type");
            columns.AddComponentParameter(48, "Width", "200px");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(50);
            columns.AddComponentParameter(51, "Field", "Name");
            columns.AddComponentParameter(52, "Title", "Name");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(54);
            columns.AddComponentParameter(55, "Field", "Status");
            columns.AddComponentParameter(56, "Title", "Status");
            columns.AddComponentParameter(57, "Width", "120px");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(59);
            columns.AddComponentParameter(60, "Field", "DocDate");
            columns.AddComponentParameter(61, "Title", "Date");
            columns.AddComponentParameter(62, "Width", "90px");
            columns.AddComponentParameter(63, "DisplayFormat", "{0:M/d/yyyy}");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(65);
            columns.AddComponentParameter(66, "Field", "ExpireDate");
            columns.AddComponentParameter(67, "Title", "Expire Date");
            columns.AddComponentParameter(68, "Width", "90px");
            columns.AddComponentParameter(69, "DisplayFormat", "{0:M/d/yyyy}");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(71);
            columns.AddComponentParameter(72, "Field", "SharedWithProviders");
            columns.AddComponentParameter(73, "Title", "Shared");
            columns.AddComponentParameter(74, "Width", "75px");
            columns.AddComponentParameter(75, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Center);
            columns.AddComponentParameter(76, "Template", (RenderFragment<object>)(context => cell =>
            {
                cell.OpenComponent<TelerikCheckBox<bool>>(77);
                // The cell context arrives as object and is cast to the grid's row model. The
                // disabled checkbox only displays the flag.
                cell.AddComponentParameter(78, "Value", ((DocumentSearchModel)context).SharedWithProviders);
                cell.AddComponentParameter(79, "Enabled", false);
                cell.CloseComponent();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridCommandColumn>(81);
            columns.AddComponentParameter(82, "Width", "45px");
            columns.AddComponentParameter(83, "ChildContent", (RenderFragment<object>)(context => cell =>
            {
                cell.OpenComponent<GridCommandButton>(84);
                cell.AddComponentParameter(85, "Command", "View");
                cell.AddComponentParameter(86, "Icon", SvgIcon.Search);
                cell.AddComponentParameter(87, "Title", "View Document");
                // Runs ViewDocument for the clicked row, which downloads the file rather than
                // opening either window.
                cell.AddComponentParameter(88, "OnClick", EventCallback.Factory.Create<GridCommandEventArgs>(this, ViewDocument));
                cell.CloseComponent();
            }));
            columns.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(89, component => docGrid = (TelerikGrid<DocumentSearchModel>)component);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<TelerikWindow>(91);
        builder.AddComponentParameter(92, "Width", "640px");
        builder.AddComponentParameter(93, "Centered", true);
        // An Id of null marks a document that has not been saved yet, so this window and the
        // details window below are never visible at the same time.
        builder.AddComponentParameter(94, "Visible", selectedDocument != null && selectedDocument.Id == null);
        // Both windows share this handler. It ignores the bool, so any visibility change,
        // including Close, clears the selection and rebinds the grid.
        builder.AddComponentParameter(95, "VisibleChanged", EventCallback.Factory.Create<bool>(this, VisibleChangedHandler));
        builder.AddComponentParameter(96, "Modal", true);
        builder.AddComponentParameter(97, "Draggable", true);
        builder.AddComponentParameter(98, "WindowTitle", (RenderFragment)(title => title.AddContent(99, "Upload Document")));
        builder.AddComponentParameter(100, "WindowActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<WindowAction>(101);
            actions.AddComponentParameter(102, "Name", "Close");
            actions.CloseComponent();
        }));
        builder.AddComponentParameter(103, "WindowContent", (RenderFragment)(content =>
        {
            content.OpenComponent<ProviderDocumentUpload>(104);
            content.AddComponentParameter(105, "Document", selectedDocument);
            content.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<TelerikWindow>(107);
        builder.AddComponentParameter(108, "Width", "400px");
        builder.AddComponentParameter(109, "Centered", true);
        builder.AddComponentParameter(110, "Visible", selectedDocument != null && selectedDocument.Id != null);
        builder.AddComponentParameter(111, "VisibleChanged", EventCallback.Factory.Create<bool>(this, VisibleChangedHandler));
        builder.AddComponentParameter(112, "Modal", true);
        builder.AddComponentParameter(113, "Draggable", true);
        builder.AddComponentParameter(114, "WindowTitle", (RenderFragment)(title => title.AddContent(115, "Document Details")));
        builder.AddComponentParameter(116, "WindowActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<Secure>(117);
            // Only the Close action is placed inside the Secure component, with the Documents area
            // and Read access. The form content outside it is not wrapped.
            actions.AddComponentParameter(118, "Area", SecureArea.Documents);
            actions.AddComponentParameter(119, "Access", AccessLevel.Read);
            actions.AddComponentParameter(120, "ChildContent", (RenderFragment)(secured =>
            {
                secured.OpenComponent<WindowAction>(121);
                secured.AddComponentParameter(122, "Name", "Close");
                secured.CloseComponent();
            }));
            actions.CloseComponent();
        }));
        builder.AddComponentParameter(123, "WindowContent", (RenderFragment)(content =>
        {
            content.OpenComponent<EditForm>(124);
            content.AddComponentParameter(125, "Model", selectedDocument);
            // Every field only writes text taken from selectedDocument, so the form displays
            // values and edits nothing. The validator is what SaveDocument's Validate call relies
            // on.
            content.AddComponentParameter(126, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<DataAnnotationsValidator>(127);
                form.CloseComponent();

                form.OpenComponent<StackedEditField>(129);
                form.AddComponentParameter(130, "Label", "Name");
                form.AddComponentParameter(131, "ChildContent", (RenderFragment)(field => field.AddContent(132, selectedDocument.Name)));
                form.CloseComponent();

                form.OpenComponent<StackedEditField>(134);
                form.AddComponentParameter(135, "Label", "Type");
                // Relies on a loaded document always having a Type. SelectDocument makes the same
                // assumption when it loads statuses.
                form.AddComponentParameter(136, "ChildContent", (RenderFragment)(field => field.AddContent(137, selectedDocument.Type.Name)));
                form.CloseComponent();

                form.OpenComponent<StackedEditField>(139);
                form.AddComponentParameter(140, "Label", "Status");
                form.AddComponentParameter(141, "ChildContent", (RenderFragment)(field => field.AddContent(142, selectedDocument.Status)));
                form.CloseComponent();

                form.OpenComponent<StackedEditField>(144);
                form.AddComponentParameter(145, "Label", "Date");
                form.AddComponentParameter(146, "ChildContent", (RenderFragment)(field => field.AddContent(147, (object)Garmelin.Models.Extensions.ToDateOnly(selectedDocument.DocDate))));
                form.CloseComponent();

                form.OpenComponent<StackedEditField>(149);
                form.AddComponentParameter(150, "Label", "Expire Date");
                form.AddComponentParameter(151, "ChildContent", (RenderFragment)(field => field.AddContent(152, (object)Garmelin.Models.Extensions.ToDateOnly(selectedDocument.ExpireDate))));
                form.CloseComponent();

                form.OpenComponent<StackedEditField>(154);
                form.AddComponentParameter(155, "Label", "Note");
                // A null note renders as empty text.
                form.AddComponentParameter(156, "ChildContent", (RenderFragment)(field => field.AddContent(157, selectedDocument.Note ?? string.Empty)));
                form.CloseComponent();

                form.OpenComponent<StackedEditField>(159);
                form.AddComponentParameter(160, "Label", "Created");
                form.AddComponentParameter(161, "ChildContent", (RenderFragment)(field => field.AddContent(162, BaseEntityExtensions.GetCreatedUpdatedText(selectedDocument))));
                form.CloseComponent();
            }));
            content.AddComponentReferenceCapture(163, component => documentForm = (EditForm)component);
            content.CloseComponent();
        }));
        builder.CloseComponent();

        // DocumentData is handed over as the complete byte array read in ViewDocument, not as a
        // stream.
        if (showDocumentView)
        {
            builder.OpenComponent<DocumentViewDialog>(164);
            builder.AddComponentParameter(165, "Document", viewingDocument);
            builder.AddComponentParameter(166, "DocType", viewingDocType);
            builder.AddComponentParameter(167, "DocumentData", viewingDocumentData);
            builder.AddComponentParameter(168, "DialogClosed", EventCallback.Factory.Create(this, CloseViewDialog));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Runs once, before the first render, so the dropdown's data is in place when BuildRenderTree
    /// first runs.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();
        readOnly = StateService.HasReadOnly(SecureArea.Documents);

        // Without a BillingProvider parameter the type filter is empty. Otherwise it lists only
        // BillingProvider-category types, and it is null if the settings or the type list are
        // missing.
        docTypes = (BillingProvider == null) ? Enumerable.Empty<DocType>() :
           StateService.Settings?.DocTypeList?.Where(d => d.Category == DocTypeCategory.BillingProvider);
    }

    /// <summary>
    /// Looks up the chosen type and, if it has an expiry period, sets ExpireDate to DocDate (or
    /// today when DocDate is unset) plus that many months. For example, with six months, a DocDate
    /// on the 31st lands on the 30th when the target month is shorter, because AddMonths clamps to
    /// the month's last day.
    /// </summary>
    private void ChangeDocumentType(object value)
    {
        DocType doctype = StateService.Settings.DocTypeList.Find(dt => dt.Id == (string)value);
        if (doctype.ExpiresAfterMonths != null)
        {
            selectedDocument.ExpireDate = (selectedDocument.DocDate ?? DateTime.Today).AddMonths((int)doctype.ExpiresAfterMonths);
        }

        // The Type is set after the expiry is calculated, and the status list is reloaded so it
        // matches the new type.
        selectedDocument.Type = new DocTypeInfo(doctype);
        LoadStatuses((string)value);
    }

    /// <summary>
    /// The parameter shadows the docTypeId field, so the grid filter is left untouched. An id that
    /// matches no type, or a type without statuses, leaves the list empty.
    /// </summary>
    private void LoadStatuses(string docTypeId)
    {
        DocType doctype = StateService.Settings.DocTypeList.Find(l => l.Id == docTypeId);
        statuses.Clear();
        if (doctype?.Statuses != null)
        {
            doctype.Statuses.ForEach(s => statuses.Add(s));
        }
    }

    /// <summary>
    /// Converts the grid's request into a DocumentParameters query and fills args.Data and
    /// args.Total from the paged result. The grid calls this on first load and on every Rebind.
    /// </summary>
    protected async Task ReadDocuments(GridReadEventArgs args)
    {
        string sortBy = "";
        // Get the current sort column and direction from the request
        if (args.Request.Sorts.Count > 0)
        {
            // Get sort info from sort descriptor
            var sortDescriptor = args.Request.Sorts.FirstOrDefault();
            // For example, a request sorted ascending by Name produces "Name,asc". Only the first
            // sort descriptor is sent, so any secondary sorts are dropped.
            string sortDir = (sortDescriptor.SortDirection == Telerik.DataSource.ListSortDirection.Ascending) ? "asc" : "desc";
            sortBy = sortDescriptor.Member + "," + sortDir;
        }

        // OwnerId prefers the cascaded Member over the BillingProvider parameter. An empty
        // docTypeId or docSearch is passed through unchanged.
        var queryParams = new DocumentParameters
        {
            BillingProviderId = StateService.SelectedBillingProvider?.Id,
            OwnerId = Member?.Id ?? BillingProvider?.Id,
            SearchString = docSearch,
            DocTypeId = docTypeId,
            Skip = (args.Request.Page - 1) * args.Request.PageSize,
            Take = args.Request.PageSize,
            OrderBy = sortBy
        };

        PagedResult<DocumentSearchModel> results = await ApiService.SearchPagedAsync<Document, DocumentSearchModel>(queryParams);

        args.Data = results.Data;
        // Total is the server's full count, not the page length. The pager uses it to work out the
        // number of pages.
        args.Total = results.TotalCount;
    }

    private void VisibleChangedHandler(bool visible)
    {
        selectedDocument = null;
        Refresh();
    }

    /// <summary>
    /// Returning to page one means a changed filter cannot leave the grid on a page that no longer
    /// exists. Rebind calls ReadDocuments again.
    /// </summary>
    public void Refresh()
    {
        docGrid.CurrentPage = 1;
        docGrid.Rebind();
    }

    private void SelectNewDocument()
    {
        // Stays null when there is no BillingProvider, so the add button then opens nothing.
        // Otherwise the new document starts dated today and has no Id, which opens the upload
        // window.
        selectedDocument = (BillingProvider != null)
            ? new Document { BillingProvider = new BillingProviderInfo(BillingProvider), DocDate = DateTime.Today } : null;
    }

    private async Task SelectDocument(GridRowClickEventArgs args)
    {
        string id = ((DocumentSearchModel)args.Item).Id;
        // The row's search model is replaced by the full document from the API. Its non-null Id
        // opens the details window.
        selectedDocument = await GetDocument(id);
        LoadStatuses(selectedDocument.Type.Id);
    }

    private async Task<Document> GetDocument(string documentId)
    {
        // Looks the document up by id through the DocumentForProvider endpoint, supplying the
        // error text used when retrieval fails.
        return await ApiService.GetAsync<Document>(new Dictionary<string, string> { { "documentId", documentId } }, "DocumentForProvider", null, "Could not retrieve document.");
    }

    private async Task ViewDocument(GridCommandEventArgs args)
    {
        var itemId = ((DocumentSearchModel)args.Item).Id;
        var document = await GetDocument(itemId);
        // Upper-casing the name before taking the extension makes the PDF check case-insensitive.
        // For example, "scan.pdf" gives ".PDF".
        var extension = Path.GetExtension(document.Name.ToUpper());

        // A name with no extension, such as "report", gives an empty extension and is treated as a
        // PDF. A name like "photo.png" goes down the download branch.
        var isPdf = (extension.IsNullOrEmpty() || extension == ".PDF");

        viewingDocument = document;
        viewingDocType = StateService.Settings.DocTypeList.Find(t => t.Id == document.Type.Id);

        // When a provider user is cascaded, its token is set as the bearer header on the injected
        // HttpClient's default headers before the download request.
        if (CurrentProviderUser != null)
        {
            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", CurrentProviderUser.Token);
        }

        var fileStream = await ApiService.GetStreamAsync<Document>(document.Id, "DownloadStreamForProvider");
        // The checks are ordered so that a null stream returns before CanRead or Length is read.
        // An empty file counts as a failure, and the viewing fields keep the values just assigned.
        if (fileStream == null || !fileStream.CanRead || fileStream.Length == 0)
        {
            NotificationService.Error("Cannot view document.");
            return;
        }

        if (isPdf)
        {
            // The dialog shows only after the bytes are in memory, because it receives the whole
            // array.
            viewingDocumentData = fileStream.ToByteArray();
            showDocumentView = true;
        }
        else
        {
            var fileData = fileStream.ToByteArray();
            // Non-PDF files are copied into a new MemoryStream and streamed to the browser-side
            // downloadFileFromStream function under the document's name. The viewer dialog stays
            // closed.
            await JsRuntime.InvokeVoidAsync("downloadFileFromStream", document.Name, new DotNetStreamReference(new MemoryStream(fileData)));
        }
    }

    /// <summary>
    /// Clearing all four fields removes the dialog from the tree and releases the file bytes.
    /// </summary>
    private void CloseViewDialog()
    {
        showDocumentView = false;
        viewingDocType = null;
        viewingDocument = null;
        viewingDocumentData = null;
    }

    private async Task DeleteSelectedDocument()
    {
        // The selection is cleared before the confirmation, so both windows hide while the dialog
        // is open. Cancelling restores it, which reopens the details window.
        Document deletingDocument = selectedDocument;
        selectedDocument = null;

        if (await Dialogs.ConfirmAsync("Are you sure you want to delete this document?", "Delete Confirmation"))
        {
            // Deletes by the Id of the saved copy, since selectedDocument is already null at this
            // point. The grid is then refreshed from page one.
            await ApiService.DeleteAsync<Document>(deletingDocument.Id);
            Refresh();
        }
        else
        {
            selectedDocument = deletingDocument;
        }
    }

    private async Task SaveDocument()
    {
        // Validates through the details form's EditContext, which depends on the
        // DataAnnotationsValidator inside it. If validation fails, nothing is sent and the window
        // stays open.
        if (documentForm.EditContext.Validate())
        {
            await ApiService.PutAsync<Document>(selectedDocument);
            // Clearing the selection after the PUT closes the details window.
            selectedDocument = null;
            Refresh();
        }
    }
}

/*
 * Lists the invoices of the selected billing provider in a Telerik grid, uploads new invoice
 * files, shows one invoice in a detail window, and downloads invoice, result and EOP files.
 * OnInitializedAsync must run first, because it fills accessToken and currentUser, which the
 * upload and download handlers read. The grid's read event calls LoadInvoices with the shared
 * parameters object. After a successful upload, OnSuccessHandler sets newFileAdded and rebinds, so
 * the next LoadInvoices opens the first returned row in the detail window. Each download fetches
 * the bytes over HttpClient and hands them to the JavaScript function downloadFileFromStream.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;
using Garmelin.Components;
using Garmelin.Models;
using Garmelin.Services;
using Garmelin.Common.Extensions;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using System.Net.Http.Headers;
using Microsoft.Extensions.Configuration;
using System.Linq.Expressions;
using Telerik.DataSource;
using Telerik.FontIcons;
using Microsoft.AspNetCore.Components.Authorization;

namespace Garmelin.ProviderClientV2.Pages;

[Authorize(Policy = "ProviderPortalUser")]
[Route("/invoice")]
public partial class Invoice : ProviderBaseComponent
{
    [Inject] private NavigationManager Navigation { get; set; }
    [Inject] private IAccessTokenProvider AccessTokenProvider { get; set; }
    [Inject] private IConfiguration Configuration { get; set; }
    [Inject] private IProviderAuthenticationService ProviderAuthenticationService { get; set; }
    [Inject] IJSRuntime JsRuntime { get; set; }
    [Inject] HttpClient Http { get; set; }
    [Inject] IApiService ApiService { get; set; }

    /// <summary>
    /// Bearer token used only by OnUploadHandler; the HTTP downloads use currentUser.Token instead.
    /// </summary>
    private AccessToken accessToken;
    private TelerikGrid<ProviderInvoice> providerInvoiceGrid;
    private TelerikGrid<EopFile> eopGrid;
    private ProviderInvoice newInvoice;
    private ProviderInvoice selectedInvoice;
    private string errorMessage;
    /// <summary>
    /// Shared paging and filter state for LoadInvoices: newest first, 10 rows per page.
    /// </summary>
    private ProviderInvoiceParameters parameters = new ProviderInvoiceParameters { OrderBy = "CreatedDate,desc", Take = 10 };
    [CascadingParameter] private AuthenticatedProviderUser CurrentUser { get; set; }
    /// <summary>
    /// Snapshot of StateService.CurrentUser taken at init and in Refresh; its Token authorizes the
    /// downloads.
    /// </summary>
    private AuthenticatedProviderUser currentUser;
    private bool showHelp = false;
    private bool invoiceDetailWindowVisible = false;
    /// <summary>
    /// One-shot flag set by OnSuccessHandler and cleared by the next LoadInvoices.
    /// </summary>
    private bool newFileAdded = false;
    /// <summary>
    /// Falls back to the local zone when the user has no time zone; FindSystemTimeZoneById throws
    /// for an unknown id.
    /// </summary>
    private TimeZoneInfo CurrentUserTimeZone =>
        string.IsNullOrEmpty(CurrentUser?.TimeZone)
        ? TimeZoneInfo.Local
        : TimeZoneInfo.FindSystemTimeZoneById(CurrentUser.TimeZone);

    protected override async Task OnInitializedAsync()
    {
        var tokenResult = await AccessTokenProvider.RequestAccessToken();
        // The bool result of TryGetToken is ignored, so accessToken keeps whatever the provider
        // returns.
        tokenResult.TryGetToken(out accessToken);
        currentUser = StateService.CurrentUser;

        base.OnInitialized();

        // Users without a primary billing provider are sent back to the root page.
        if (StateService.CurrentUser?.PrimaryBillingProvider is null)
        {
            Navigation.NavigateTo("/", false);
        }
    }

    /// <summary>
    /// Forces the grid to refresh its data when the state is changed by another component
    /// </summary>
    public override async Task Refresh()
    {
        currentUser = StateService.CurrentUser;
        // Goes back to page 1, since the previous page number may not exist for a newly selected
        // provider.
        parameters.CurrentPage = 1;
        providerInvoiceGrid?.Rebind();
        eopGrid.Rebind();

    }

    /// <summary>
    /// Loads the Invoices using the parameters
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    protected async Task LoadInvoices(GridReadEventArgs args)
    {
        // The provider id is read on every load, so the grid always follows the current selection.
        parameters.BillingProviderId = StateService.SelectedBillingProvider.Id;
        var result = await ApiService.SearchPagedAsync<ProviderInvoice>(parameters);
        args.Data = result?.Data;
        args.Total = result?.TotalCount ?? 0;
        if (newFileAdded)
        {
            // Because results are sorted by CreatedDate descending and the page was reset to 1,
            // the first row is taken to be the invoice just uploaded. For example, if an upload at
            // 10:05 follows one at 09:00, the 10:05 row comes first.
            selectedInvoice = result != null ? result.Data.First() : null;
            invoiceDetailWindowVisible = true;
            newFileAdded = false;
        }
        StateHasChanged();
    }

    private void VisibleChangedHandler(bool visible)
    {
        // Closing the upload window drops the draft invoice and reloads the list.
        newInvoice = null;
        providerInvoiceGrid.Rebind();
    }

    private void OnSelectHandler(UploadSelectEventArgs args)
    {
        // Only the first selected file's name is stored as the invoice name.
        newInvoice.Name = args.Files[0].Name;
    }

    private void OnClearHandler(UploadClearEventArgs args)
    {
        newInvoice.Name = null;
    }

    private void OnErrorHandler(UploadErrorEventArgs args)
    {
        errorMessage = args.Request.ResponseText;
    }

    /// <summary>
    /// This method completes the upload request before it's sent to the server
    /// </summary>
    /// <param name="args"></param>
    private void OnUploadHandler(UploadEventArgs args)
    {
        // Form fields sent with the file; the status is always posted as "Submitted".
        args.RequestData.Add("name", newInvoice.Name);
        args.RequestData.Add("billingProviderId", StateService.SelectedBillingProvider.Id);
        args.RequestData.Add("status", "Submitted");
        args.RequestData.Add("note", newInvoice.Note);
        args.RequestHeaders.Add("Authorization", "Bearer " + accessToken.Value);
    }

    private void OnSuccessHandler(UploadSuccessEventArgs e)
    {
        // Remove operations are ignored; only a finished upload triggers the reload.
        if (e.Operation == UploadOperationType.Upload) //The other available option is "UploadOperationType.Remove"
        {
            newInvoice = null;
            parameters.CurrentPage = 1;
            newFileAdded = true;
            providerInvoiceGrid.Rebind();
        }
    }

    private async Task DownloadDocument(GridCommandEventArgs args)
    {
        var document = args.Item as ProviderInvoice;

        var apiUrl = Configuration["apiUrl"];
        // Setting the header on DefaultRequestHeaders changes the shared HttpClient for its later
        // requests too.
        Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", currentUser.Token);
        // apiUrl is joined by plain concatenation, so the configured value must end with a
        // separator.
        var stream = await (await Http.GetAsync(apiUrl + "providerinvoice/" + document.Id + "/download")).Content.ReadAsByteArrayAsync();
        var fileName = document.Name ?? "";
        if (stream != null)
        {
            // The whole file is held in memory and wrapped in a DotNetStreamReference for the
            // browser-side save.
            await JsRuntime.InvokeVoidAsync("downloadFileFromStream", fileName, new DotNetStreamReference(new MemoryStream(stream)));
        }
    }

    private async Task DownloadResult()
    {
        var apiUrl = Configuration["apiUrl"];
        Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", currentUser.Token);
        // Fetches the result file of the invoice open in the detail window and saves it under a
        // fixed CSV name.
        var stream = await (await Http.GetAsync(apiUrl + "providerinvoice/" + selectedInvoice.Id + "/downloadResultfile")).Content.ReadAsByteArrayAsync();
        if (stream != null)
        {
            await JsRuntime.InvokeVoidAsync("downloadFileFromStream", "ProviderInvoice-result.csv", new DotNetStreamReference(new MemoryStream(stream)));
        }
    }

    private void ShowDetail(GridRowClickEventArgs args)
    {
        selectedInvoice = args.Item as ProviderInvoice;
        invoiceDetailWindowVisible = true;
    }

    private void OnInvoiceRowRender(GridRowRenderEventArgs args)
    {
        var item = args.Item as ProviderInvoice;
        // Any status other than Accepted marks the row with the "danger" class.
        args.Class = item.Status == ProviderInvoiceStatus.Accepted ? "" : "danger";
    }

    private void OnDetailRowRenderHandler(GridRowRenderEventArgs args)
    {
        var item = args.Item as ProviderInvoiceImportRecord;
        // Failed import records in the detail grid are marked with "danger".
        args.Class = item.Success ? "" : "danger";
    }

    protected async Task ReadEops(GridReadEventArgs args)
    {
        // Asks the "eops" endpoint for EopFile items, passing the selected billing provider id as
        // "id".
        var data = await ApiService.GetListAsync<ProviderInvoice, EopFile>(new()
        {
            { "id", StateService.SelectedBillingProvider?.Id }
        }, "eops");

        args.Data = data;
        // A null response gives an empty grid with a total of 0.
        args.Total = data != null ? data.Count() : 0;
    }

    private async Task DownloadEop(GridRowClickEventArgs args)
    {
        var document = args.Item as EopFile;

        var apiUrl = Configuration["apiUrl"];
        Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", currentUser.Token);
        var stream = await (await Http.GetAsync(apiUrl + $"providerinvoice/{StateService.SelectedBillingProvider?.Id}/downloadEop?paymentBatchId={document.PaymentBatchId}")).Content.ReadAsByteArrayAsync();
        // The PDF is named after its payment batch; for example, batch 123 saves as "123.pdf".
        var fileName = document.PaymentBatchId + ".pdf";
        if (stream != null)
        {
            await JsRuntime.InvokeVoidAsync("downloadFileFromStream", fileName, new DotNetStreamReference(new MemoryStream(stream)));
        }
    }
}

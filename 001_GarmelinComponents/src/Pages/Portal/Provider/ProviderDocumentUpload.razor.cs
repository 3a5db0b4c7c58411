/*
 * Lets a provider user attach an uploaded file to a Document. Initialization gets an access token,
 * builds the upload URL from the apiUrl setting and limits the type choices to state-requirement
 * types when a billing provider is set. Choosing a type fills the type, sharing, expiry and status
 * fields from the shared settings list. The upload control's events keep the name in step with the
 * chosen file and fill the outgoing request, or cancel it when no type is chosen.
 */
using Telerik.Blazor.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Configuration;
using System.Collections.ObjectModel;

namespace Garmelin.Components;
public partial class ProviderDocumentUpload : MComponent
{

    [CascadingParameter]
    AuthenticatedProviderUser CurrentUser { get; set; }
    [Parameter]
    public Document Document { get; set; }

    [Inject]
    IAccessTokenProvider AccessTokenProvider { get; set; }
    [Inject]
    IApiService ApiService { get; set; }
    [Inject]
    IConfiguration Configuration { get; set; }
    [Inject]
    IProviderAuthenticationService ProviderAuthenticationService { get; set; }

    EditContext editContext;
    AccessToken accessToken;
    string errorMessage;

    public string SaveUrl;
    string selectedDocumentTypeId;
    bool missingType;
    bool missingProvider;
    IEnumerable<DocType> docTypes;

    /// <summary>
    /// These are the status choices for the selected document type, cleared and refilled on each
    /// type change.
    /// </summary>
    ObservableCollection<string> statuses = new ObservableCollection<string>();
    protected override async Task OnInitializedAsync()
    {
        (await AccessTokenProvider.RequestAccessToken()).TryGetToken(out accessToken);

        CurrentUser = StateService.CurrentUser;

        SaveUrl = Configuration["apiUrl"] + "Document";
        editContext = new EditContext(Document);

        // With no billing provider no types are offered; otherwise only the StateRequirement
        // category appears.
        var selectedDocType = Document.BillingProvider == null ? Enumerable.Empty<DocType>() :
                   StateService.Settings.DocTypeList.Where(d => d.Category == DocTypeCategory.StateRequirement);
        docTypes = selectedDocType;

        Document.Provider = new();
    }

    private void ChangeDocumentType(string docTypeId)
    {
        var docType = StateService.Settings.DocTypeList.Find(l => l.Id == docTypeId);
        Document.Type = new DocTypeInfo(docType);
        Document.SharedWithProviders = docType.ShareWithProviders;
        if (docType.ExpiresAfterMonths.HasValue)
            Document.ExpireDate = Document.DocDate.GetValueOrDefault(DateTime.Today).AddMonths(docType.ExpiresAfterMonths.Value);
        statuses.Clear();
        if (docType?.Statuses != null)
        {
            docType.Statuses.ForEach(s => statuses.Add(s));
        }
        // A non-empty default status replaces any status already on the document.
        if (!string.IsNullOrEmpty(docType.DefaultStatus))
            Document.Status = docType.DefaultStatus;
    }
    private void OnSelectHandler(UploadSelectEventArgs args)
    {
        // Only the first selected file names the document.
        Document.Name = args.Files[0].Name;
    }
    private void OnClearHandler(UploadClearEventArgs args)
    {
        Document.Name = null;
    }
    private void OnErrorHandler(UploadErrorEventArgs args)
    {
        errorMessage = args.Request.ResponseText;
    }
    private void OnUploadHandler(UploadEventArgs args)
    {
        if (Document.Type == null)
        {
            // Cancelling and setting missingType stops the post so the page can flag the missing
            // type.
            args.IsCancelled = true;
            missingType = true;
            return;
        }
        args.RequestData.Add("name", Document.Name);
        // The owner comes from the billing provider, which must be set by this point.
        args.RequestData.Add("ownerId", Document.BillingProvider.Id);
        args.RequestData.Add("typeId", Document.Type.Id);
        args.RequestData.Add("status", Document.Status);
        args.RequestData.Add("docDate", Document.DocDate);
        args.RequestData.Add("expireDate", Document.ExpireDate);
        args.RequestData.Add("note", Document.Note);
        args.RequestData.Add("sharedWithProviders", Document.SharedWithProviders);

        args.RequestHeaders.Add("Authorization", "Bearer " + accessToken.Value);
    }
}

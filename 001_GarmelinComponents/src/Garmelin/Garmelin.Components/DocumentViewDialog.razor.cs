/*
 * Code-behind for a dialog that shows a document and lets a member and a user each add a
 * signature. Opening a signature window attaches a new signature dated today to Document, and
 * cancelling removes it. Confirming validates that window's form, sends the whole Document through
 * PutAsync, and on success downloads the document stream again and rebinds the PDF viewer. The
 * parent learns of closing through DialogClosed.
 */
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Telerik.Blazor;

namespace Garmelin.Components
{
    public partial class DocumentViewDialog
    {
        /// <summary>
        /// Set only by RefreshDocument, so it stays null until a signature has been saved.
        /// </summary>
        private byte[] refreshedDocumentData;

        [Parameter]
        public Document Document { get; set; }

        [Parameter]
        public DocType DocType { get; set; }

        [Parameter]
        public byte[] DocumentData { get; set; }

        [Parameter]
        public EventCallback DialogClosed { get; set; }

        [CascadingParameter]
        public DialogFactory Dialogs { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        [Inject]
        private IApiService ApiService { get; set; }

        [CascadingParameter]
        public AppUser CurrentUser { get; set; }

        private async Task CloseDialog()
        {
            await DialogClosed.InvokeAsync();
        }

        /// <summary>
        /// The user signature starts with Relationship "None", which is not one of these choices.
        /// </summary>
        string[] relationships = ["Self", "Guardian", "Authorized Representative"];

        private Telerik.Blazor.Components.TelerikPdfViewer pdfViewer;
        private Microsoft.AspNetCore.Components.Forms.EditForm memberSignatureEditForm;
        private Microsoft.AspNetCore.Components.Forms.EditForm userSignatureEditForm;
        private bool memberSignatureWindowVisible;
        private bool userSignatureWindowVisible;

        private void ShowMemberSignatureWindow()
        {
            // Replaces any earlier member signature, so reopening the window drops previous input.
            Document.MemberSignature = new DocumentSignature() { Date = DateTime.Today, Type = DocumentSignatureType.Member };
            memberSignatureWindowVisible = true;
        }

        private void ShowUserSignatureWindow()
        {
            // The name is built from CurrentUser: "First" and "Last" give "First Last".
            // CurrentUser must be set, or this throws.
            Document.UserSignature = new DocumentSignature() { Date = DateTime.Today, Relationship = "None", Type = DocumentSignatureType.User, Name = CurrentUser.FirstName + " " + CurrentUser.LastName };
            userSignatureWindowVisible = true;
        }

        private async Task MemberSignDocument()
        {
            // If validation fails, nothing is sent and the window stays open.
            if (!memberSignatureEditForm.EditContext.Validate())
            {
                return;
            }

            var result = await ApiService.PutAsync(Document);

            // If the update fails, the window stays open and the signature stays on Document.
            if (result.Success)
            {
                await RefreshDocument();

                memberSignatureWindowVisible = false;
            }
        }

        private async Task UserSignDocument()
        {
            if (!userSignatureEditForm.EditContext.Validate())
            {
                return;
            }

            var result = await ApiService.PutAsync(Document);

            if (result.Success)
            {
                await RefreshDocument();

                userSignatureWindowVisible = false;
            }
        }

        private async Task RefreshDocument()
        {
            var docStream = await ApiService.GetStreamAsync<Document>(Document.Id, "downloadstream");
            refreshedDocumentData = docStream.ToByteArray();
            // The first render passes the new data before Rebind, and the second render follows
            // the rebinding.
            StateHasChanged();
            pdfViewer.Rebind();
            await InvokeAsync(StateHasChanged);
        }

        private void CancelMemberSignature()
        {
            // Removing the signature keeps a later PutAsync from sending the abandoned entry.
            Document.MemberSignature = null;
            memberSignatureWindowVisible = false;
        }

        private void CancelUserSignature()
        {
            Document.UserSignature = null;
            userSignatureWindowVisible = false;
        }
    }
}

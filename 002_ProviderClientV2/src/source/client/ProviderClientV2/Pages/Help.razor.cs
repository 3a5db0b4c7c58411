/*
 * Shows the help page: a grid of system documents from the API, configurable help text and a
 * website link, support contact details, the running assembly's version, and a modal
 * version-history window. OnInitializedAsync loads the document list, loads settings from the
 * server if the state service has none, then copies the support name, email and phone into fields
 * that the render reads. Clicking a grid row downloads that document's bytes over HTTP and passes
 * them as a stream to a JavaScript function, which saves the file in the browser.
 */
using Garmelin.Components;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace Garmelin.ProviderClientV2.Pages
{
    [Authorize("ProviderPortalUser")]
    [Route("/help")]
    public partial class Help : MComponent
    {
        [Inject]
        private IStateService StateService { get; set; }
        [Inject]
        private IJSRuntime JsRuntime { get; set; }
        [Inject]
        private HttpClient Http { get; set; }
        [Inject]
        IApiService ApiService { get; set; }
        /// <summary>
        /// Null until the API call in OnInitializedAsync returns, so the grid is bound to whatever
        /// value is current at each render.
        /// </summary>
        IEnumerable<SystemDocument> documents { get; set; }
        /// <summary>
        /// Bound to the Visible parameter of the version-history window.
        /// </summary>
        bool showVersionHistory = false;
        /// <summary>
        /// The three support fields are copied from state service settings in OnInitializedAsync
        /// and stay null if the settings or configuration are missing.
        /// </summary>
        private string supportName;
        private string supportEmail;
        private string supportPhoneNumber;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "card");
            __builder.AddMarkupContent(2, "<div class=\"card-header\"><span>Help Documents</span></div>\n    ");
            __builder.OpenElement(3, "div");
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "card-body");
            __builder.OpenComponent<TelerikGrid<SystemDocument>>(6);
            __builder.AddComponentParameter(7, "Data", documents);
            __builder.AddComponentParameter(8, "Size", ThemeConstants.Grid.Size.Small);
            __builder.AddComponentParameter(9, "Pageable", false);
            __builder.AddComponentParameter(10, "Sortable", false);
            __builder.AddComponentParameter(11, "Groupable", false);
            // Row clicks go to DownloadDocument, which receives the clicked SystemDocument as
            // args.Item.
            __builder.AddComponentParameter(12, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, DownloadDocument));
            __builder.AddComponentParameter(13, "Class", "no-scroll no-headers-grid");
            __builder.AddComponentParameter(14, "GridColumns", (RenderFragment)(columns =>
            {
                // A hidden Category column whose group header template casts the group value to
                // string and shows it as plain text.
                columns.OpenComponent<GridColumn>(15);
                columns.AddComponentParameter(16, "Field", "Category");
                columns.AddComponentParameter(17, "Visible", (bool?)false);
                columns.AddAttribute(18, "GroupHeaderTemplate", (RenderFragment<GridGroupHeaderTemplateContext>)(context => header =>
                {
                    header.AddContent(19, (string)context.Value);
                }));
                columns.CloseComponent();
                columns.AddMarkupContent(20, "\n                    ");
                columns.OpenComponent<GridColumn>(21);
                columns.AddComponentParameter(22, "Field", "Name");
                columns.CloseComponent();
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(23, "\n\n<br>\n");
            __builder.OpenElement(24, "div");
            // Null-conditional access means missing settings or configuration render an empty div
            // rather than throwing.
            __builder.AddContent(25, SystemSettings?.Configuration?.ProviderSiteHelpText);
            __builder.CloseElement();
            __builder.AddMarkupContent(26, "\n<br>\n");
            __builder.OpenElement(27, "div");
            __builder.OpenElement(28, "a");
            // The same website value serves as both the link target and the link text.
            __builder.AddAttribute(29, "href", SystemSettings?.Configuration?.Website);
            __builder.AddAttribute(30, "target", "_blank");
            __builder.AddContent(31, SystemSettings?.Configuration?.Website);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(32, "\n\n\n");
            __builder.OpenElement(33, "div");
            __builder.AddAttribute(34, "class", "card");
            __builder.AddMarkupContent(35, "<div class=\"card-header\"><span>Support Information</span></div>\n    ");
            __builder.OpenElement(36, "div");
            __builder.OpenElement(37, "div");
            __builder.AddAttribute(38, "class", "card-body");
            __builder.OpenElement(39, "div");
            __builder.AddContent(40, supportName);
            __builder.CloseElement();
            __builder.AddMarkupContent(41, "\n            ");
            __builder.OpenElement(42, "div");
            __builder.AddContent(43, "Email: ");
            __builder.OpenElement(44, "a");
            // With no email loaded, the href becomes just "mailto:" and the link text is empty,
            // because concatenating null yields the prefix alone.
            __builder.AddAttribute(45, "href", "mailto:" + supportEmail);
            __builder.AddContent(46, supportEmail);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(47, "\n            ");
            __builder.OpenElement(48, "div");
            __builder.AddContent(49, "Phone Number: ");
            __builder.OpenElement(50, "a");
            __builder.AddAttribute(51, "href", "tel:" + supportPhoneNumber);
            __builder.AddContent(52, supportPhoneNumber);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(53, "\n            ");
            __builder.AddMarkupContent(54, "<div><a target=\"_blank\" href=\"https://vimeo.com/showcase/1234567\">Training Videos</a></div>");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(55, "\n<br>\n");
            __builder.OpenElement(56, "div");
            __builder.OpenComponent<TelerikButton>(57);
            __builder.AddComponentParameter(58, "class", "btn btn-link");
            __builder.AddAttribute(59, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(60, "version: ");
                // Reads the informational version attribute of the executing assembly, and the
                // text is rebuilt on every render.
                content.AddContent(61, Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion);
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(62, "\n\n\n");
            // A modal, non-draggable window whose only action is Close and whose content is a
            // fixed table.
            __builder.OpenComponent<TelerikWindow>(63);
            __builder.AddComponentParameter(64, "Visible", showVersionHistory);
            __builder.AddComponentParameter(65, "Draggable", false);
            __builder.AddComponentParameter(66, "Height", "95%");
            __builder.AddComponentParameter(67, "Modal", true);
            __builder.AddAttribute(68, "WindowTitle", (RenderFragment)(title =>
            {
                title.AddContent(69, "Version History");
            }));
            __builder.AddAttribute(70, "WindowActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<WindowAction>(71);
                actions.AddComponentParameter(72, "Name", "Close");
                actions.CloseComponent();
            }));
            __builder.AddAttribute(73, "WindowContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(74, "<table class=\"table\"><tr><th>Date</th>\n                <th>Version</th>\n                <th>Changes</th></tr>\n            <tr><td>1/28/2022</td>\n                <td>1.0.0</td>\n                <td>Initial Release</td></tr></table>");
            }));
            __builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // Documents are loaded before the settings, and the grid shows no rows until this call
            // completes.
            documents = await ApiService.GetListAsync<SystemDocument>();
            // Settings are fetched from the server only when the state service has none, so later
            // visits reuse the loaded settings.
            if (StateService.Settings == null)
            {
                await StateService.LoadSettingsFromServer();
            }
            supportName = StateService?.Settings?.Configuration?.SupportName;
            supportEmail = StateService?.Settings?.Configuration?.SupportEmail;
            supportPhoneNumber = StateService?.Settings?.Configuration?.SupportPhoneNumber;
        }
        private async Task DownloadDocument(GridRowClickEventArgs args)
        {
            // The grid is typed to SystemDocument, so the row item is cast back to that model.
            var document = (SystemDocument)args.Item;

            // Builds the download path from the document Id, relative to the injected HttpClient's
            // base address.
            var response = await Http.GetAsync("/api/providerclient/systemdocument/" + document.Id + "/download");
            var fileStream = await response.Content.ReadAsByteArrayAsync();
            // Forces a .pdf ending: "Guide" becomes "Guide.pdf" and "Guide.pdf" is unchanged. The
            // check is case-sensitive, so "Guide.PDF" becomes "Guide.PDF.pdf".
            var fileName = document.Name.EndsWith(".pdf") ? document.Name : document.Name + ".pdf";
            if (fileStream != null)
            {
                // Wraps the bytes in a MemoryStream inside a DotNetStreamReference so the
                // downloadFileFromStream JavaScript function can read the stream and save it under
                // fileName.
                await JsRuntime.InvokeVoidAsync("downloadFileFromStream", fileName, new DotNetStreamReference(stream: new MemoryStream(fileStream)));
            }
        }
    }
}

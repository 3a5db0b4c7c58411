// Stands in for Telerik UI for Blazor (not served by NuGet): the toolbar tools of TelerikPdfViewer.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Telerik.Blazor.Components
{
    static class PdfTool
    {
        public static void Button(RenderTreeBuilder b, object owner, string title, string text, Func<Task> click)
        {
            b.OpenElement(0, "button");
            b.AddAttribute(1, "type", "button");
            b.AddAttribute(2, "class", "k-button k-button-flat");
            b.AddAttribute(3, "title", title);
            b.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(owner, click));
            b.AddContent(5, text);
            b.CloseElement();
        }
    }

    public class PdfViewerToolBarDownloadTool : ComponentBase
    {
        [CascadingParameter] TelerikPdfViewer Viewer { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (Viewer?.Base64 == null) return;
            b.OpenElement(0, "a");
            b.AddAttribute(1, "class", "k-button k-button-flat");
            b.AddAttribute(2, "title", "Download");
            // The saved file is always named document.pdf, whereas TelerikPdfViewer takes the
            // download name from its FileName parameter.
            b.AddAttribute(3, "download", "document.pdf");
            b.AddAttribute(4, "href", "data:application/pdf;base64," + Viewer.Base64);
            b.AddContent(5, "Download");
            b.CloseElement();
        }
    }

    public class PdfViewerToolBarPrintTool : ComponentBase
    {
        [CascadingParameter] TelerikPdfViewer Viewer { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder b) => PdfTool.Button(b, this, "Print", "Print", () => Viewer?.Print() ?? Task.CompletedTask);
    }

    public class PdfViewerToolBarSearchTool : ComponentBase
    {
        [CascadingParameter] TelerikPdfViewer Viewer { get; set; }
        /// <summary>
        /// This tool only focuses the viewer and leaves search to the browser; Telerik's search
        /// tool opens its own search box inside the viewer.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder b) => PdfTool.Button(b, this, "Search (Ctrl+F)", "Search", () => Viewer?.Focus() ?? Task.CompletedTask);
    }

    public class PdfViewerToolBarSeparator : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddMarkupContent(0, "<span class=\"k-separator\" style=\"border-left:1px solid;align-self:stretch\"></span>");
    }

    public class PdfViewerToolBarSpacer : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddMarkupContent(0, "<span class=\"k-spacer\" style=\"flex:1\"></span>");
    }

    public class PdfViewerToolBarCustomTool : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddContent(0, ChildContent);
    }
}

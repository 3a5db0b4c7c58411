/*
 * Renders a clickable question-mark icon that opens a modal Telerik window showing the caller's
 * ChildContent. The icon's click sets showHelp to true. The window's Visible is bound two-way to
 * showHelp through VisibleChanged, so when the window closes it writes false back and stays hidden
 * on later renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace Garmelin.Components
{
    public class HelpPopup : ComponentBase
    {
        /// <summary>
        /// Not a parameter: only the icon click and the window's VisibleChanged change it.
        /// </summary>
        public bool showHelp { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "span");
            __builder.AddAttribute(1, "class", "k-icon k-i-question-circle");
            __builder.AddAttribute(2, "style", "cursor: help;");
            __builder.AddAttribute<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(3, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object) this, (Action) (() => showHelp = true)));
            __builder.CloseElement();
            __builder.AddMarkupContent(4, "\n\n");
            __builder.OpenComponent<Telerik.Blazor.Components.TelerikWindow>(5);
            __builder.AddComponentParameter(6, "Modal", (object) true);
            __builder.AddComponentParameter(7, "Visible", (object) showHelp);
            // When the window closes itself, for example through the Close action below, it raises
            // VisibleChanged with false, which updates showHelp so the next render keeps it
            // hidden.
            __builder.AddComponentParameter(8, "VisibleChanged", (object) Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => showHelp = __value, showHelp));
            __builder.AddAttribute(9, "WindowTitle", (RenderFragment) (__builder2 => __builder2.AddContent(10, "Help")));
            __builder.AddAttribute(11, "WindowActions", (RenderFragment) (__builder2 =>
            {
              __builder2.OpenComponent<Telerik.Blazor.Components.WindowAction>(12);
              // Close is a built-in window action name, so no OnClick handler is given.
              __builder2.AddComponentParameter(13, "Name", (object) "Close");
              __builder2.CloseComponent();
            }));
            __builder.AddAttribute(14, "WindowContent", (RenderFragment) (__builder2 => __builder2.AddContent(15, ChildContent)));
            __builder.CloseComponent();
        }
    }
}

// Stands in for Telerik UI for Blazor (not served by NuGet): the predefined dialogs, shown by TelerikRootComponent.
using Telerik.Blazor.Components;

namespace Telerik.Blazor
{
    /// <summary>
    /// Telerik also offers PromptAsync here; this stub lacks it.
    /// </summary>
    public class DialogFactory
    {
        readonly TelerikRootComponent root;
        internal DialogFactory(TelerikRootComponent root) => this.root = root;

        public Task<bool> ConfirmAsync(string text, string title = null) => root.Show(text, title ?? "Confirm", true);

        public Task AlertAsync(string text, string title = null) => root.Show(text, title ?? "Alert", false);
    }
}

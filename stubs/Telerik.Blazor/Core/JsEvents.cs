// Stands in for Telerik UI for Blazor (not served by NuGet): receives the browser's calls for the stand-in components.
using Microsoft.JSInterop;

namespace Telerik.Blazor.Components
{
    internal sealed class JsEvents
    {
        public const string Module = "./_content/Telerik.Blazor/telerik-stub.js";
        public Func<bool, Task> OnMedia;
        public Func<string, double, double, double, double, Task> OnShow;
        public Func<Task> OnHide;

        [JSInvokable] public Task Changed(bool matches) => OnMedia(matches);
        [JSInvokable] public Task Show(string title, double left, double top, double right, double bottom) => OnShow(title, left, top, right, bottom);
        [JSInvokable] public Task Hide() => OnHide();
    }
}

/*
 * Renders nothing and exists only to run a parent-supplied callback once, when the component first
 * initializes. Initialization completes only after that callback's task finishes.
 */
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace Garmelin.Components;

public class RunMethod : ComponentBase
{
    [Parameter]
    public EventCallback OnInitializedCallback { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await OnInitializedCallback.InvokeAsync();
    }
}

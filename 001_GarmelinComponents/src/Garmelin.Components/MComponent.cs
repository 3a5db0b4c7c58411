using Microsoft.AspNetCore.Components;
using Garmelin.Models.ViewModels;
using Garmelin.Services;

namespace Garmelin.Components;


/// <summary>
/// The base component.
/// </summary>
public class MComponent: ComponentBase, IDisposable
{
    /// <summary>
    /// The app state.
    /// </summary>
    [Inject]
    public IStateService StateService { get; set; } = null!;  

    /// <summary>
    /// The system settings.
    /// </summary>
    protected SystemSettings SystemSettings { get; private set; }

    /// <summary>
    /// Called when the component is initialized.
    /// </summary>
    protected override void OnInitialized()
    {
        // Every state change re-renders this component, so Dispose must remove this handler.
        StateService.OnChange += StateHasChanged;
        // Captured once, so a later replacement of StateService.Settings is not seen here.
        SystemSettings = StateService.Settings;  
    }

    /// <summary>
    /// Called when the component is disposed.
    /// </summary>
    public void Dispose()
    {
        StateService.OnChange -= StateHasChanged;
    }
}

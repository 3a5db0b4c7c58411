using Microsoft.AspNetCore.Components;
using Garmelin.Models.ViewModels;
using Garmelin.Services;

namespace Garmelin.Components;

/// <summary>
/// The provider base class.
/// </summary>
/// <remarks>
/// This is a base class for components that need to have access to the system state such as
/// blob storage.
/// </remarks>
public abstract class ProviderBaseComponent: ComponentBase, IDisposable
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
        // Each handler added here must be removed in Dispose, or the service keeps calling a
        // disposed component.
        StateService.OnChange += StateHasChanged;
        // Subclasses reload remote data in Refresh when the state changes asynchronously.
        StateService.OnChangeAsync += Refresh;
        // Read once, so a later replacement of StateService.Settings is not seen.
        SystemSettings = StateService.Settings;  
    }

    /// <summary>
    /// Called when the component is disposed.
    /// </summary>
    public void Dispose()
    {
        // Must mirror the subscriptions in OnInitialized one for one.
        StateService.OnChange -= StateHasChanged;
        StateService.OnChangeAsync -= Refresh;
    }
    
    
    /// <summary>
    /// The refresh method.
    /// </summary>
    /// <remarks>
    /// This method is called when the state has changed asynchronously. <br/>
    /// This is useful for components that need to retrieve remote storage.
    /// </remarks>
    public abstract Task Refresh();   
}

using System;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Garmelin.Models;
using Garmelin.Services;

namespace Garmelin.Components;

/// <summary>
/// A secure component that is used on Pages that need to be protected.
/// </summary>
/// <remarks>
/// The secure component will use the StateService to verify the state of the application such as
/// if the current user has access to this area.
/// </remarks>
public class SecureComponentBase: ComponentBase, IDisposable
{
    /// <summary>
    /// The app state.
    /// </summary>
    [Inject]
    public IStateService StateService { get; set; } = null!;  
  
    /// <summary>
    /// The configuration.
    /// </summary>
    [Inject]
    public IConfiguration Configuration { get; set; } = null!;

    
    /// <summary>
    /// Permissions are checked unless configuration turns this on.
    /// </summary>
    private bool bypassPermissions = false;

    /// <summary>
    /// Indicates if the current user has access to the secure area.
    /// </summary>
    [Parameter]
    public bool HasAccess { get; set; } = true;

    /// <summary>
    /// The secure area being accessed.
    /// </summary>
    [Parameter]
    public SecureArea? Area { get; set; }
    
    /// <summary>
    /// The access level required.
    /// </summary>
    [Parameter]
    public AccessLevel? Access { get; set; }

    /// <summary>
    /// Performs the following initialization steps:
    /// 1. Reads the BypassPermissions setting from the configuration
    /// 2. Sets the Access level for the component
    /// 3. Subscribes to changes in the StateService
    /// </summary>
    protected override void OnInitialized()
    {
        // A missing key counts as false; any value other than true or false (case-insensitive)
        // makes bool.Parse throw.
        bypassPermissions = bool.Parse(Configuration["BypassPermissions"] ?? "false");
        // Computed before subscribing, so the first render already reflects permissions.
        SetAccess();
        StateService.OnChange += StateServiceHasChanged;
    }

    /// <summary>
    /// Handles the StateService.OnChange event. Calls SetAccess() to update the component's access level
    /// and then calls StateHasChanged() to notify the component that its state has changed.
    /// </summary>
    private void StateServiceHasChanged()
    {
        // Must run before StateHasChanged so the re-render sees the new HasAccess.
        SetAccess();
        StateHasChanged();
    }

    /// <summary>
    /// Sets the HasAccess property based on the current state of the application.
    /// </summary>
    private void SetAccess()
    {
        // With bypass on, HasAccess keeps its parameter value, true by default.
        if (!bypassPermissions)
        {
            // If Area or Access is unset, HasAccess is left unchanged.
            if (Area != null && Access != null)
            {
                HasAccess = StateService.HasPermission(Area.Value, Access.Value);
            }
        }
    }

    /// <summary>
    /// Unsubscribes from the StateService.OnChange event when the component is disposed.
    /// </summary>
    public void Dispose()
    {
        StateService.OnChange -= StateServiceHasChanged;
    }
}

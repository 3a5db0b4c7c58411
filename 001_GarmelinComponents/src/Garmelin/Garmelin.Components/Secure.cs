/*
 * Shows its child content only while the state service grants the given access level for the given
 * area. It checks again each time the service raises OnChange, and re-renders with the new result.
 * Dispose removes the handler added in OnInitialized, so the service stops calling into this
 * component once it is removed.
 */
using Garmelin.Models;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace Garmelin.Components;

public class Secure : ComponentBase, IDisposable
{
    [Inject]
    private IStateService StateService { get; set; }

    [Parameter]
    public SecureArea Area { get; set; }

    [Parameter]
    public AccessLevel Access { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    bool isVisible;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (isVisible)
        {
            builder.AddContent(0, ChildContent);
        }
    }

    protected override void OnInitialized()
    {
        // The check runs once here and after that only on OnChange, so changing Area or Access
        // later does not update isVisible until the service raises that event.
        isVisible = StateService.HasPermission(Area, Access);
        StateService.OnChange += StateServiceHasChanged;

        base.OnInitialized();
    }

    void StateServiceHasChanged()
    {
        isVisible = StateService.HasPermission(Area, Access);
        // Raising OnChange does not re-render this component on its own, so an explicit call is
        // needed to show or hide the content.
        this.StateHasChanged();
    }

    public void Dispose()
    {
        StateService.OnChange -= StateServiceHasChanged;
    }

}

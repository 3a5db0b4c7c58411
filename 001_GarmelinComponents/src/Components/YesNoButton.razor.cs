/*
 * Presents a boolean as a single-selection group of two toggle buttons labeled TrueLabel and
 * FalseLabel, bound to YesNo through YesNoChanged. Each toggle's SelectedChanged is turned back
 * into the bound value: the first toggle passes its value on, the second passes the negation. Both
 * handlers then raise OnChange with the same value they sent to YesNoChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace Garmelin.Components;

public class YesNoButton : SecureComponentBase
{
    [Parameter]
    public bool YesNo { get; set; }
    [Parameter]
    public EventCallback<bool> YesNoChanged { get; set; }
    [Parameter]
    public bool Enabled { get; set; } = true;
    [Parameter]
    public string TrueLabel { get; set; } = "Yes";
    [Parameter]
    public string FalseLabel { get; set; } = "No";

    [Parameter]
    public EventCallback<bool> OnChange { get; set; }
    
    private bool yesSelected;
    private bool noSelected;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikButtonGroup>(0);
        builder.AddAttribute(1, "SelectionMode", ButtonGroupSelectionMode.Single);
        builder.AddAttribute(2, "Enabled", Enabled);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(group =>
        {
            // The first toggle is selected exactly when YesNo is true, and the second is selected
            // when it is false.
            AddToggle(group, 0, YesNo, SelectYes, TrueLabel);
            AddToggle(group, 1, !YesNo, SelectNo, FalseLabel);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The region keeps each toggle's inner sequence numbers separate, and each toggle's content
    /// lambda captures its own label.
    /// </summary>
    private void AddToggle(RenderTreeBuilder builder, int sequence, bool selected, Func<bool, Task> onSelectedChanged, string label)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ButtonGroupToggleButton>(0);
        builder.AddAttribute(1, "Selected", selected);
        builder.AddAttribute(2, "SelectedChanged", EventCallback.Factory.Create<bool>(this, onSelectedChanged));
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, label)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    protected override void OnParametersSet()
    {
        yesSelected = YesNo;
        noSelected = !YesNo;
    }

    private async Task SelectYes(bool value)
    {
        yesSelected = value;
        await YesNoChanged.InvokeAsync(value);
        await OnChange.InvokeAsync(value);
    }

    private async Task SelectNo(bool value)
    {
        noSelected = value;
        // For example, selecting No passes true to SelectNo, which reports false to both
        // YesNoChanged and OnChange.
        await YesNoChanged.InvokeAsync(!value);
        await OnChange.InvokeAsync(!value);
    }
}

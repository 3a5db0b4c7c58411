using Telerik.Blazor;
using Telerik.Blazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Garmelin.Components;

/// <summary>
/// Custom button component derived from <see cref="SecureComponentBase"/> with secure rendering.
/// </summary>
public class MButton : SecureComponentBase
{
    /// <summary>
    /// Gets or sets the icon for the button.
    /// </summary>
    [Parameter]
    public object Icon { get; set; }

    /// <summary>
    /// Gets or sets the CSS class name for the button.
    /// </summary>
    [Parameter]
    public string Class { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the button is the primary button.
    /// </summary>
    [Parameter]
    public bool Primary { get; set; }

    /// <summary>
    /// Gets or sets the type of the button (e.g., submit, button).
    /// </summary>
    [Parameter]
    public ButtonType ButtonType { get; set; }

    /// <summary>
    /// Gets or sets the tooltip text for the button.
    /// </summary>
    [Parameter]
    public string Title { get; set; }

    /// <summary>
    /// Event triggered when the button is clicked.
    /// </summary>
    [Parameter]
    public EventCallback<MouseEventArgs> OnClick { get; set; }

    /// <summary>
    /// Gets or sets the content to render inside the button.
    /// </summary>
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the button is hidden.
    /// </summary>
    [Parameter]
    public bool Hidden { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the button is enabled.
    /// </summary>
    [Parameter]
    public bool Enabled { get; set; } = true;

    /// <summary>
    /// Renders the button when the user has access; a disabled button is wrapped so its tooltip still shows.
    /// </summary>
    /// <param name="builder">The render tree builder.</param>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Without access nothing is rendered, not even the disabled wrapper.
        if (!HasAccess)
        {
            return;
        }

        if (Enabled)
        {
            BuildButton(builder, true);
            return;
        }

        builder.OpenElement(0, "div");
        // Class goes on both the wrapper and the inner button, so its styles apply twice when the
        // button is disabled.
        builder.AddAttribute(1, "class", "tooltip-wrapper disabled " + Class);
        builder.AddAttribute(2, "title", Title);
        BuildButton(builder, false);
        builder.CloseElement();
    }

    /// <summary>
    /// Renders the underlying button.
    /// </summary>
    /// <param name="builder">The render tree builder.</param>
    /// <param name="enabled">Whether the button is enabled and carries its own title.</param>
    private void BuildButton(RenderTreeBuilder builder, bool enabled)
    {
        // These sequence numbers start at 10 so they never collide with the wrapper's 0–2. The
        // button can sit at the top level or inside the wrapper.
        builder.OpenComponent<TelerikButton>(10);
        builder.AddComponentParameter(11, "Class", Class);
        // Hidden only hides the button. Unlike missing access, the component is still created.
        builder.AddComponentParameter(12, "Visible", !Hidden);
        builder.AddComponentParameter(13, "Icon", Icon);
        builder.AddComponentParameter(14, "ButtonType", ButtonType);

        // A disabled button gets no Title because the wrapper already carries it. This avoids
        // showing the tooltip twice.
        if (enabled)
        {
            builder.AddComponentParameter(15, "Title", Title);
        }

        builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create(this, OnClick));
        builder.AddComponentParameter(17, "ThemeColor", "base");
        builder.AddComponentParameter(18, "Enabled", enabled);

        // ChildContent is passed only when set, so the button's own default content applies
        // otherwise.
        if (ChildContent != null)
        {
            builder.AddAttribute(19, "ChildContent", ChildContent);
        }

        builder.CloseComponent();
    }
}

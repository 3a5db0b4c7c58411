/*
 * Renders a Blazor text area as a span that holds an InputTextArea, with Width styling the span
 * and Height styling the inner textarea. Value and ValueChanged give two-way binding, and
 * ValueExpression is passed on so the inner input can tie into an edit context. When Enabled is
 * false, the same markup is built with a disabled attribute and no change callback.
 */
using System.Linq.Expressions;
using System.Text;
using Garmelin.Common.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Garmelin.Components;

public class MTextArea : ComponentBase
{
    private string value;

    [Parameter]
    public string Value
    {
        get => value;
        // This setter runs whenever the parent supplies Value, so ValueChanged also fires when an
        // incoming value differs from the stored one, not only after user edits; the returned task
        // is not awaited.
        set {
            if (!EqualityComparer<string>.Default.Equals(value, this.value)) {
                this.value = value;
                ValueChanged.InvokeAsync(value);
            }
        }
    }

    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }

    [Parameter]
    public Expression<Func<string>> ValueExpression { get; set; }

    [Parameter]
    public string Height { get; set; } // 200px 

    [Parameter]
    public string Width { get; set; } // 200px 

    [Parameter]
    public bool? Enabled { get; set; }

    [Parameter]
    public int Rows { get; set; }

    /// <summary>
    /// <textarea id="txt" rows="5" cols="40" style="height: 200px; width: 200px; color: red;" > content </textarea>
    /// FirstChild --> garmelin-textarea-native k-input
    /// </summary>
    private string innerStyle
        => new StringBuilder()
        .AppendIf(Height is not null, $"height: {Height};")
        .ToString();

    /// <summary>
    /// Each style string holds its rule only when that dimension is non-null, so Width "200px"
    /// gives "width: 200px;".
    /// </summary>
    private string outerStyle
        => new StringBuilder()
        .AppendIf(Width is not null, $"width: {Width};")
        .ToString();

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // A null Enabled counts as enabled, so only an explicit false takes the disabled branch.
        if (Enabled.GetValueOrDefault(true)) {
            __builder.OpenElement(0, "span");
            __builder.AddAttribute(1, "class", "k-textarea telerik-blazor");
            __builder.AddAttribute(2, "style", outerStyle);
            __builder.OpenComponent<InputTextArea>(3);
            __builder.AddComponentParameter(4, "Value", Value);
            __builder.AddComponentParameter(5, "ValueExpression", ValueExpression);
            // Edits in the inner input go straight to the parent's callback and are not stored in
            // this component.
            __builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, ValueChanged));
            __builder.AddComponentParameter(7, "class", "garmelin-textarea-native k-input");
            __builder.AddComponentParameter(8, "style", innerStyle);
            __builder.CloseComponent();
            __builder.CloseElement();
        }
        else {// disabled
            // These sequence numbers differ from the enabled branch, so toggling Enabled makes
            // Blazor's diff replace the subtree rather than patch it.
            __builder.OpenElement(9, "span");
            __builder.AddAttribute(10, "class", "k-textarea telerik-blazor");
            __builder.AddAttribute(11, "style", outerStyle);
            __builder.OpenComponent<InputTextArea>(12);
            __builder.AddComponentParameter(13, "Value", Value);
            __builder.AddComponentParameter(14, "ValueExpression", ValueExpression);
            __builder.AddComponentParameter(15, "class", "garmelin-textarea-native k-input");
            __builder.AddComponentParameter(16, "style", innerStyle);
            // InputTextArea has no disabled parameter, so this goes into its additional attributes
            // and is rendered on the textarea element.
            __builder.AddComponentParameter(17, "disabled", true);
            __builder.CloseComponent();
            __builder.CloseElement();
        }
    }
}

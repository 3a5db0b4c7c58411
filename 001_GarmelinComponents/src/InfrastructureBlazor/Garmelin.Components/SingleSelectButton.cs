/*
 * Renders a Telerik button group in single-selection mode with one toggle button per string in
 * Data, each labelled with its own string, and binds the chosen string as Value. Clicking a button
 * raises its SelectedChanged callback, which goes through SelectedChanged into the Value setter.
 * The setter stores the string, raises ValueChanged and notifies the cascaded EditContext when one
 * is present. The selectedValue field is the state shared by rendering and the setter: a button
 * shows as selected exactly when its string equals it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Telerik.Blazor.Components;

namespace Garmelin.Components
{
    public class SingleSelectButton : SecureComponentBase
    {
        private string selectedValue;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // With a null Data nothing is rendered, not even an empty button group.
            if (Data != null)
            {
                __builder.OpenComponent(0, typeof(TelerikButtonGroup));
                __builder.AddComponentParameter(1, "SelectionMode", (object)global::Telerik.Blazor.ButtonGroupSelectionMode.Single);
                __builder.AddComponentParameter(2, "Enabled", (object)(bool)(Enabled));
                __builder.AddAttribute(3, "ChildContent", (RenderFragment)((__builder2) => {
                    foreach (string dataValue in Data)
                    {
                        __builder2.OpenComponent<ButtonGroupToggleButton>(4);
                        // Selection is plain string equality, so if Data holds "A" twice and Value
                        // is "A", both buttons show as selected.
                        __builder2.AddComponentParameter(5, "Selected", (object)(bool)(selectedValue == dataValue));
                        // Each callback captures the current loop value, so clicking the button
                        // labelled "B" calls SelectedChanged(true, "B").
                        __builder2.AddComponentParameter(6, "SelectedChanged", (object)(EventCallback.Factory.Create<bool>(this, (bool b)
                        => SelectedChanged(b, dataValue))));
                        __builder2.AddAttribute(7, "ChildContent", (RenderFragment)((__builder3) => {
                            __builder3.AddContent(8, dataValue);
                        }));
                        __builder2.CloseComponent();        
                    }
                }));
                __builder.CloseComponent();
            }
        }

        [CascadingParameter]
        public EditContext EditContext { get; set; }

        [Parameter]
        public string Value
        {
            get { return selectedValue; }
            set
            {
                // Stores and raises events only on a real change; assigning the same string again,
                // or null over null, does nothing, so a parent passing back the value it just
                // received does not raise ValueChanged a second time.
                if (!EqualityComparer<string>.Default.Equals(value, selectedValue))
                {
                    selectedValue = value;
                    ValueChanged.InvokeAsync(value);
                    EditContext?.NotifyFieldChanged(FieldIdentifier.Create(ValueExpression));
                }
            }
        }

        [Parameter]
        public EventCallback<string> ValueChanged { get; set; }

        [Parameter]
        public Expression<Func<string>> ValueExpression { get; set; }

        [Parameter]
        public IEnumerable<string> Data { get; set; }

        private void SelectedChanged(bool selected, string dataValue)
        {
            // A false event is ignored, so Value keeps the last chosen string and cannot be
            // cleared to null through the buttons.
            if (selected)
            {
                Value = dataValue;
            }
        } 

        [Parameter]
        public bool Enabled { get; set; } = true;
    }
}

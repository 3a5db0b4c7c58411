/*
 * Renders a Yes/No Telerik button group bound to a nullable bool, wrapped in a span whose class
 * marks a required answer that is still missing. Yes stands for true, No for false, and null
 * leaves both buttons unselected. A click goes through SelectedChanged into the Value setter,
 * which stores the value, raises ValueChanged and notifies the cascaded EditContext when one is
 * present. The selectedValue field drives both the selected state of each button and the
 * validation class, so the class is recomputed on every render.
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
    public class SingleSelectButtonBool : SecureComponentBase
    {
        private bool? selectedValue;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "span");
            // The class is computed from the current selectedValue during each render, so choosing
            // Yes or No removes "invalid" on the next render.
            __builder.AddAttribute(1, "class", ApplyValidationClass());
            __builder.OpenComponent(2, typeof(TelerikButtonGroup));
            __builder.AddComponentParameter(3, "SelectionMode", (object)global::Telerik.Blazor.ButtonGroupSelectionMode.Single);
            __builder.AddComponentParameter(4, "Enabled", (object)(bool)(Enabled));
            __builder.AddAttribute(5, "ChildContent", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<ButtonGroupToggleButton>(6);
                // The lifted comparison with a null selectedValue is false, so neither button is
                // selected until an answer is given.
                __builder2.AddComponentParameter(7, "Selected", (object)(bool)(selectedValue == true));
                __builder2.AddComponentParameter(8, "SelectedChanged", (object)(EventCallback.Factory.Create<bool>(this, (bool b)
                    => SelectedChanged(b, true))));
                __builder2.AddAttribute(9, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(10, "Yes");
                }));
                __builder2.CloseComponent();
                // Whitespace between the two buttons, emitted as markup so the rendered spacing
                // stays the same.
                __builder2.AddMarkupContent(11, "\n    ");
                __builder2.OpenComponent<ButtonGroupToggleButton>(12);
                __builder2.AddComponentParameter(13, "Selected", (object)(bool)(selectedValue == false));
                __builder2.AddComponentParameter(14, "SelectedChanged", (object)(EventCallback.Factory.Create<bool>(this, (bool b)
                    => SelectedChanged(b, false))));
                __builder2.AddAttribute(15, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(16, "No");
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
        }

        [CascadingParameter]
        public EditContext EditContext { get; set; }

        [Parameter]
        public bool? Value
        {
            get { return selectedValue; }
            set
            {
                // Stores and raises events only when the value really changes; passing the same
                // true, false or null again does nothing.
                if (!EqualityComparer<bool?>.Default.Equals(value, selectedValue))
                {
                    selectedValue = value;
                    ValueChanged.InvokeAsync(value);
                    EditContext?.NotifyFieldChanged(FieldIdentifier.Create(ValueExpression));
                }
            }
        }
        [Parameter]
        public EventCallback<bool?> ValueChanged { get; set; }


        [Parameter]
        public Expression<Func<bool?>> ValueExpression { get; set; }

        [Parameter]
        public bool Required { get; set; }

        /// <summary>
        /// Each button passes its fixed meaning, true for Yes and false for No, as dataValue.
        /// </summary>
        private void SelectedChanged(bool selected, bool dataValue)
        {
            // A false event is ignored, so once Yes or No is chosen the value cannot return to
            // null through the buttons.
            if (selected)
            {
                Value = dataValue;
            }
        }

        private string ApplyValidationClass()
        {
            // Example: with Required true and Value null the result is "invalid"; with Value false
            // it is the empty string, because false counts as an answer.
            if (Required && selectedValue == null)
            {
                return "invalid";
            }

            return "";
        }

        [Parameter]
        public bool Enabled { get; set; } = true;
    }
}

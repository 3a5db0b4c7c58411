/*
 * Renders one Telerik checkbox with a label for each item in Data, and keeps the string values of
 * the checked items in SelectedValues, which the parent can bind two-way. Each render works out a
 * box's state by checking whether SelectedValues contains that item's value string. A user toggle
 * goes to CheckboxChanged, which edits the collection and raises SelectedValuesChanged, so the
 * next render shows the change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

namespace Garmelin.Components
{
    public class CheckboxList<TItem> : ComponentBase
    {
        [Parameter]
        public IEnumerable<TItem> Data { get; set; }

        [Parameter]
        public Func<TItem, string> TextField { get; set; }

        [Parameter]
        public Func<TItem, object> ValueField { get; set; }

        [Parameter]
        public string Style { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public RenderFragment<TItem> TextContent { get; set; }

        /// <summary>
        /// CheckboxChanged edits this same instance in place, or creates a new one when it is null.
        /// </summary>
        [Parameter]
        public ObservableCollection<string> SelectedValues { get; set; }

        [Parameter]
        public EventCallback<ObservableCollection<string>> SelectedValuesChanged { get; set; }

        [Parameter]
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Sequence numbers are fixed per source position, so every pass of the loop reuses 2 to
        /// 20, as Blazor's diffing expects; keep them constant rather than making them per item.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "style", Style);
            if (Data != null)
            {
                // Pairs each item with its zero-based position, which is used only for the element
                // Id, so the third item gets "checkbox2".
                foreach (var item in Data.Select((d, i) => new { Data = d, Index = i }))
                {
                    var Id = "checkbox" + item.Index;
                    // If ValueField is null, the null-conditional chain gives null, so itemValue
                    // is null for every item.
                    var itemValue = ValueField?.Invoke(item.Data).ToString();
                    // With SelectedValues {"3","7"}, an itemValue of "7" renders checked, while a
                    // null SelectedValues leaves every box unchecked.
                    var isChecked = (SelectedValues != null && SelectedValues.Contains(itemValue));
                    __builder.OpenElement(2, "div");
                    __builder.AddAttribute(3, "class", "row");
                    __builder.OpenElement(4, "div");
                    __builder.AddAttribute(5, "class", "col-1");
                    __builder.OpenComponent<TelerikCheckBox<bool>>(6);
                    __builder.AddComponentParameter(7, "Id", Id);
                    // The lambda captures this pass's itemValue, so each checkbox reports its own
                    // value.
                    __builder.AddComponentParameter(8, "OnChange", EventCallback.Factory.Create<object>(this, value =>    CheckboxChanged(itemValue, value)));
                    __builder.AddComponentParameter(9, "Enabled", Enabled);
                    __builder.AddComponentParameter(10, "Value", isChecked);
                    // This only updates the loop-local copy; the next render takes the checked
                    // state from SelectedValues again.
                    __builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.CreateInferred<bool>(this, __value => isChecked = __value, isChecked));
                    __builder.AddComponentParameter(12, "ValueExpression", (System.Linq.Expressions.Expression<Func<bool>>)(() => isChecked));
                    __builder.CloseComponent();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(13, "\n                ");
                    __builder.OpenElement(14, "div");
                    __builder.AddAttribute(15, "class", "col");
                    __builder.OpenElement(16, "label");
                    __builder.AddAttribute(17, "for", Id);
                    __builder.AddAttribute(18, "style", "font-weight: 400; width: 100%;");
                    // TextContent wins over TextField, and a null TextField leaves the label
                    // empty.
                    if (TextContent != null)
                    {
                        __builder.AddContent(19, TextContent(item.Data));
                    }
                    else
                    {
                        __builder.AddContent(20, TextField?.Invoke(item.Data));
                    }
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
            }
            // Rendered after all the rows, inside the same outer div.
            __builder.AddContent(21, ChildContent);
            __builder.CloseElement();
        }

        /// <summary>
        /// isChecked must be a boxed bool for the cast below. With {"a"}, checking "b" gives
        /// {"a","b"}, then unchecking "a" gives {"b"}, and no value is ever added twice.
        /// </summary>
        public async Task CheckboxChanged(string selectedValue, object isChecked)
        {
            // A collection created here reaches the parent only through SelectedValuesChanged.
            SelectedValues ??= new ObservableCollection<string>();
            if ((bool)isChecked)
            {
                // Add the item to the collection if it is not already there
                if (!SelectedValues.Contains(selectedValue))
                {
                    SelectedValues.Add(selectedValue);
                }
            }
            else
            {
                // Remove the item from the collection when it is unchecked
                if (SelectedValues.Contains(selectedValue))
                {
                    SelectedValues.Remove(selectedValue);
                }
            }

            // Notify that the collection has been updated, so Blazor can react to the change
            StateHasChanged();
            // Await the EventCallback to make sure that Blazor processes the update
            await SelectedValuesChanged.InvokeAsync(SelectedValues);
        }
    }
}

/*
 * Renders an answer editor for one Question, picking the control from the question's Type: a text
 * box, a text area, a numeric box, a date picker, a yes/no button, a drop-down list or a checkbox
 * list. Every editor keeps the answer as a string in Question.Answer, converting numbers, dates
 * and multi-selections to and from that string on each render and on each change. Most editors
 * write the new value straight onto the shared Question object. AnswerChanged is raised only by
 * the yes/no button and the drop-down's OnChange. Each render checks whether a required question
 * is still unanswered and, if so, adds an "invalid" class to the control.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using ComponentBase = Microsoft.AspNetCore.Components.ComponentBase;
using Garmelin.Models;
using Garmelin.Common.Extensions;

namespace Garmelin.Components.Form
{
    public class SimpleQuestionLayout : ComponentBase
    {
        /// <summary>
        /// When null, nothing is rendered. The child controls' change callbacks update this same
        /// instance, so the parent sees edits through its own reference.
        /// </summary>
        [Parameter]
        public Question? Question { get; set; }

        [Parameter]
        public EventCallback<Question> QuestionChanged { get; set; }

        [Parameter]
        public EventCallback<Question> AnswerChanged { get; set; }

        [Parameter]
        public string Class { get; set; }

        /// <summary>
        /// Text, TextArea, Date and non-yes/no Choice show plain text when this is false. Integer,
        /// Decimal, the yes/no button and MultipleChoice keep their controls and receive this value
        /// instead.
        /// </summary>
        [Parameter]
        public bool Enabled { get; set; } = true;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Every ApplyValidationClass call and every callback below depends on Question being
            // non-null at this point.
            if (Question is not null)
            {
                switch (Question.Type)
                {
                    case QuestionType.Text:
                        if (Enabled)
                        {
                            __builder.OpenComponent<TelerikTextBox>(0);
                            __builder.AddComponentParameter(1, "class", ApplyValidationClass("garmelin-textbox"));
                            __builder.AddComponentParameter(2, "Width", "100%");
                            __builder.AddComponentParameter(3, "Value", Question.Answer);
                            // Only Question.Answer is assigned here and AnswerChanged is not
                            // raised, so free-text edits reach the parent only through the shared
                            // object.
                            __builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { Question.Answer = value; }));
                            // The expression points the Telerik input at Question.Answer, so
                            // validation tied to an EditContext can find the field.
                            __builder.AddComponentParameter(5, "ValueExpression", (Expression<Func<string>>)(() => Question.Answer));
                            __builder.CloseComponent();
                        }
                        else
                        {
                            __builder.OpenElement(6, "span");
                            __builder.AddContent(7, Question.Answer);
                            __builder.CloseElement();
                        }
                        break;
                    case QuestionType.TextArea:
                        if (Enabled)
                        {
                            __builder.OpenComponent<TelerikTextArea>(8);
                            __builder.AddComponentParameter(9, "Width", "100%");
                            __builder.AddComponentParameter(10, "AutoSize", true);
                            __builder.AddComponentParameter(11, "Class", ApplyValidationClass("garmelin-textarea"));
                            __builder.AddComponentParameter(12, "Value", Question.Answer);
                            __builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { Question.Answer = value; }));
                            __builder.AddComponentParameter(14, "ValueExpression", (Expression<Func<string>>)(() => Question.Answer));
                            __builder.CloseComponent();
                        }
                        else
                        {
                            __builder.OpenElement(15, "span");
                            // pre-line keeps the line breaks of a multi-line answer when it is
                            // shown read-only.
                            __builder.AddAttribute(16, "style", "white-space: pre-line");
                            __builder.AddContent(17, Question.Answer);
                            __builder.CloseElement();
                        }
                        break;
                    case QuestionType.Integer:
                        // If parsing fails, int.TryParse leaves 0, so a null answer or "abc" shows
                        // as 0. The bad string stays in Answer until the user edits the number.
                        int answer = 0;
                        int.TryParse(Question.Answer, out answer);
                        // A missing Min becomes 0 and a missing Max becomes int.MaxValue. Each
                        // bound that is set goes through an int cast.
                        var minimum = Question.Min is null ? 0 : (int)Question.Min.Value;
                        var maximum = Question.Max is null ? int.MaxValue : (int)Question.Max.Value;
                        __builder.OpenComponent<TelerikNumericTextBox<int>>(18);
                        __builder.AddComponentParameter(19, "Value", answer);
                        // Bound to the parsed local copy rather than to Question.Answer, because
                        // the answer is a string and not an int.
                        __builder.AddComponentParameter(20, "ValueExpression", (Expression<Func<int>>)(() => answer));
                        // Stored back as text, so choosing 42 makes Answer "42".
                        __builder.AddComponentParameter(21, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => { Question.Answer = value.ToString(); }));
                        __builder.AddComponentParameter(22, "Min", minimum);
                        __builder.AddComponentParameter(23, "Max", maximum);
                        __builder.AddComponentParameter(24, "class", ApplyValidationClass("garmelin-textbox"));
                        __builder.AddComponentParameter(25, "Width", "100%");
                        __builder.AddComponentParameter(26, "Enabled", Enabled);
                        __builder.CloseComponent();

                        break;
                    case QuestionType.Decimal:
                        decimal decimalAnswer = 0;
                        // As in the Integer case, an unparseable or null answer displays as 0.
                        decimal.TryParse(Question.Answer, out decimalAnswer);
                        // The bounds are worked out as ints and converted to decimal later. A
                        // missing Max therefore becomes 2147483647m and a missing Min becomes 0m.
                        var minimumd = Question.Min is null ? 0 : (int)Question.Min.Value;
                        var maximumd = Question.Max is null ? int.MaxValue : (int)Question.Max.Value;
                        __builder.OpenComponent<TelerikNumericTextBox<decimal>>(27);
                        __builder.AddComponentParameter(28, "Value", decimalAnswer);
                        __builder.AddComponentParameter(29, "Format", Question.Format);
                        __builder.AddComponentParameter(30, "ValueExpression", (Expression<Func<decimal>>)(() => decimalAnswer));
                        // decimal.ToString() follows the current culture, and the next render
                        // parses the value back with decimal.TryParse in that same culture.
                        __builder.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<decimal>(this, (decimal value) => { Question.Answer = value.ToString(); }));
                        __builder.AddComponentParameter(32, "Min", (decimal)minimumd);
                        __builder.AddComponentParameter(33, "Max", (decimal)maximumd);
                        __builder.AddComponentParameter(34, "class", ApplyValidationClass("garmelin-textbox"));
                        __builder.AddComponentParameter(35, "Width", "100%");
                        __builder.AddComponentParameter(36, "Enabled", Enabled);
                        __builder.CloseComponent();

                        break;
                    case QuestionType.Date:
                        // Converted once per render and shared by the editable and read-only
                        // branches.
                        DateTime? dateTimeAnswer = Question.Answer.ParseDateTimeSafe();
                        if (Enabled)
                        {
                            __builder.OpenComponent<TelerikDatePicker<DateTime?>>(37);
                            __builder.AddComponentParameter(38, "Value", dateTimeAnswer);
                            __builder.AddComponentParameter(39, "ValueExpression", (Expression<Func<DateTime?>>)(() => dateTimeAnswer));
                            // Only the date part is kept, with its time at midnight. Clearing the
                            // picker makes value null, so Answer becomes null.
                            __builder.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, (DateTime? value) => { Question.Answer = value?.Date.ToString(); }));
                            __builder.AddComponentParameter(41, "class", ApplyValidationClass("garmelin-datepicker"));
                            __builder.CloseComponent();
                        }
                        else
                        {
                            __builder.AddContent(42, dateTimeAnswer.ToShortDateString());
                        }
                        break;
                    case QuestionType.Choice:
                        // The button is used only when choices exist and the question counts as
                        // yes/no. In every other case a Choice question falls through to the
                        // drop-down or plain text.
                        if (!Question.Choices.IsNullOrEmpty() && Question.IsYesNo())
                        {
                            // The wrapper span carries the validation class, so an unanswered
                            // required yes/no question is marked around the button as a whole.
                            __builder.OpenElement(43, "span");
                            __builder.AddAttribute(44, "class", ApplyValidationClass(""));
                            __builder.OpenComponent<SingleSelectButton>(45);
                            // The button is given the choices' Value strings in DisplayOrder, not
                            // their Text, so Value is what the user sees and what ends up in
                            // Answer.
                            __builder.AddComponentParameter(46, "Data", Question.Choices
                                                        .OrderBy(c => c.DisplayOrder)
                                                        .Select(c => c.Value));
                            __builder.AddComponentParameter(47, "Value", Question.Answer);
                            __builder.AddComponentParameter(48, "ValueExpression", (Expression<Func<string>>)(() => Question.Answer));
                            // Unlike the free-text editors, this path notifies the parent through
                            // UpdateYesNoValue after Answer is set.
                            __builder.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => UpdateYesNoValue(value)));
                            __builder.AddComponentParameter(50, "Enabled", Enabled);
                            __builder.CloseComponent();
                            __builder.CloseElement();
                        }
                        else if (Enabled)
                        {
                            // The popup gets 100 units of height per choice, so 3 choices give
                            // "300". Null choices give "0".
                            var popupHeight = (Question.Choices?.Count ?? 0) * 100;
                            __builder.OpenComponent<TelerikDropDownList<Choice, string>>(51);
                            __builder.AddComponentParameter(52, "Data", Question.Choices?.OrderBy(c => c.DisplayOrder) ?? Enumerable.Empty<Choice>());
                            __builder.AddComponentParameter(53, "TextField", "Text");
                            __builder.AddComponentParameter(54, "ValueField", "Value");
                            __builder.AddComponentParameter(55, "class", ApplyValidationClass("garmelin-dropdownlist"));
                            // The list stays disabled while the question is cascaded, even when
                            // Enabled is true.
                            __builder.AddComponentParameter(56, "Enabled", Enabled && !Question.IsCurrentlyCascaded);
                            __builder.AddComponentParameter(57, "DefaultText", "Select Answer...");
                            // OnChange only notifies the parent through AnswerChanged. Answer
                            // itself is written by the ValueChanged callback below.
                            __builder.AddComponentParameter(58, "OnChange", EventCallback.Factory.Create<object>(this, SingleSelectChanged));
                            __builder.AddComponentParameter(59, "Value", Question.Answer);
                            __builder.AddComponentParameter(60, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { Question.Answer = value; }));
                            __builder.AddComponentParameter(61, "ValueExpression", (Expression<Func<string>>)(() => Question.Answer));
                            __builder.AddComponentParameter(62, "ChildContent", (RenderFragment)(childBuilder =>
                            {
                                childBuilder.OpenComponent<DropDownListPopupSettings>(63);
                                childBuilder.AddComponentParameter(64, "Height", popupHeight.ToString());
                                childBuilder.CloseComponent();
                            }));
                            __builder.CloseComponent();
                        }
                        else
                        {
                            // The read-only view shows the stored Value, not the matching choice's
                            // Text.
                            __builder.AddContent(65, Question.Answer);
                        }
                        break;
                    case QuestionType.MultipleChoice:
                        __builder.OpenElement(66, "div");
                        __builder.AddAttribute(67, "class", ApplyValidationClass(""));
                        // Selections are stored as one caret-separated string, so "a^b" yields the
                        // set {a, b} and a null answer yields an empty set.
                        var selectedValues = Question.Answer is not null ? new ObservableCollection<string>(Question.Answer.Split('^')) : new ObservableCollection<string>();
                        __builder.OpenComponent<CheckboxList<Choice>>(68);
                        __builder.AddComponentParameter(69, "Data", Question.Choices?.OrderBy(c => c.DisplayOrder) ?? Enumerable.Empty<Choice>());
                        __builder.AddComponentParameter(70, "TextField", new Func<Choice, string>(c => c.Text));
                        __builder.AddComponentParameter(71, "ValueField", new Func<Choice, object>(c => c.Value));
                        __builder.AddComponentParameter(72, "SelectedValues", selectedValues);
                        // Empty entries are dropped before joining, so {a, "", b} is stored as
                        // "a^b". Clearing every box stores "", not null. AnswerChanged is not
                        // raised here.
                        __builder.AddComponentParameter(73, "SelectedValuesChanged", EventCallback.Factory.Create<ObservableCollection<string>>(this, (ObservableCollection<string> list) => { Question.Answer = string.Join('^', list.Where(i => !string.IsNullOrEmpty(i))); }));
                        __builder.AddComponentParameter(74, "Enabled", Enabled);
                        __builder.CloseComponent();
                        __builder.CloseElement();
                        break;
                    // Any other question type renders nothing.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The selected value is ignored. The parent receives the whole Question, whose Answer has
        /// been set by ValueChanged.
        /// </summary>
        private async Task SingleSelectChanged(object value)
        {
            await AnswerChanged.InvokeAsync(Question);
        }

        /// <summary>
        /// Answer is assigned before AnswerChanged is invoked, so the parent's handler already sees
        /// the new value.
        /// </summary>
        private async Task UpdateYesNoValue(string value)
        {
            Question.Answer = value;
            await AnswerChanged.InvokeAsync(Question);
        }

        /// <summary>
        /// Needs a non-null Question, which the render path guarantees. For a required question
        /// with an empty answer, "garmelin-textbox" becomes "garmelin-textbox invalid" and ""
        /// becomes " invalid". Otherwise the class comes back unchanged.
        /// </summary>
        private string ApplyValidationClass(string existingClass = "")
        {
            if (Question.Required && string.IsNullOrEmpty(Question.Answer))
            {
                return existingClass + " invalid";
            }

            return existingClass;
        }
    }
}

/*
 * Renders the form that owns Question, either as one indented list of labeled question editors or
 * as a grid: a header row shows the first section's question texts, and each section then gets a
 * row of editors. The form's FlattenSectionsOnDisplay flag picks the layout, and nothing renders
 * while Question is null. Each editor is a SimpleQuestionLayout that receives the Enabled flag. In
 * the grid, its change callback writes the edited question back into its section's list.
 */
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using System.Linq;

namespace Garmelin.Components.Form
{
    public class ComplexQuestionLayout : ComponentBase
    {

        /// <summary>
        /// Passed unchanged to every SimpleQuestionLayout rendered here; defaults to true.
        /// </summary>
        [Parameter]
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Only Question.Form is read, so Form and its Sections must be non-null whenever Question
        /// is set.
        /// </summary>
        [Parameter]
        public Question Question { get; set; }



        [Parameter]
        public EventCallback<Question> QuestionChanged { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (Question != null)
            {
                if (Question.Form.FlattenSectionsOnDisplay == true)
                {
                    // OrderBy is a stable sort, so equal question DisplayOrder values keep section
                    // order: a question with order 2 in a section with order 0 comes before one
                    // with order 2 in a section with order 1.
                    List<Models.Question> flatQuestions = Question.Form.Sections.OrderBy(s=> s.DisplayOrder).SelectMany(s => s.Questions).OrderBy(q=>q.DisplayOrder).ToList();

                    __builder.OpenElement(1, "div");
                    __builder.AddAttribute(2, "style", "padding-left:25px;");

                    for (int i = 0; i < flatQuestions.Count; i++)
                    {
                        Models.Question q = flatQuestions[i];

                        // Sequence numbers are fixed per call site, so each pass of the loop
                        // reuses them and the renderer matches frames across renders by position.
                        __builder.OpenComponent<StackedEditField>(5);
                        __builder.AddComponentParameter(6, "Label", q.Text);
                        __builder.AddAttribute(7, "ChildContent", (RenderFragment)((__builder2) =>
                        {
                            __builder2.OpenComponent<SimpleQuestionLayout>(8);
                            __builder2.AddAttribute(9, "Enabled", Enabled);
                            __builder2.AddAttribute(10, "Question", q);
                            __builder2.AddAttribute(11, "QuestionChanged", EventCallback.Factory.Create<Question>(this, __value => q = __value));
                            __builder2.CloseComponent();
                        }));


                        __builder.CloseComponent();
                    }

                    __builder.CloseElement();
                }
                else
                {

                    // Sections[0] throws if the form has no sections; its question texts become
                    // the grid's column headers.
                    Section section = Question.Form.Sections[0];

                    __builder.OpenElement(14, "div");
                    __builder.AddAttribute(15, "class", "row");

                    if (section.Name.IsNotNullOrEmpty())
                    {
                        // Named sections render a name cell first in their rows, so this empty
                        // cell keeps the header columns aligned with the question cells below.
                        __builder.AddMarkupContent(17, "<div class=\"col\">&nbsp;</div>");
                    }

                    foreach (Question q in section.Questions.OrderBy(q=>q.DisplayOrder))
                    {
                        __builder.OpenElement(19, "div");
                        __builder.AddAttribute(20, "class", "col value");
                        __builder.AddContent(21, q.Text);
                        __builder.CloseElement();
                    }

                    __builder.CloseElement();

                    foreach (Section subSection in Question.Form.Sections.OrderBy(s => s.DisplayOrder))
                    {
                        __builder.OpenElement(25, "div");
                        __builder.AddAttribute(26, "class", "row");
                        __builder.AddAttribute(27, "style", "padding-bottom: 2px;");

                        if (subSection.Name.IsNotNullOrEmpty())
                        {
                            __builder.OpenElement(29, "div");
                            __builder.AddAttribute(30, "class", "col value");
                            __builder.AddContent(31, subSection.Name);
                            __builder.CloseElement();
                        }

                        // Cells follow the list's index order, since the callback writes back by
                        // index.
                        for (int i = 0; i < subSection.Questions.Count; i++)
                        {
                            // Each callback captures its own copy of the index; capturing i would
                            // make every callback write to slot Count after the loop ends.
                            int index = i;

                            __builder.OpenElement(32, "div");
                            __builder.AddAttribute(33, "class", "col");

                            __builder.OpenComponent<SimpleQuestionLayout>(34);
                            __builder.AddAttribute(35, "Enabled", Enabled);
                            __builder.AddAttribute(36, "Question", subSection.Questions[index]);
                            __builder.AddAttribute(37, "QuestionChanged", EventCallback.Factory.Create<Question>(this, __value => subSection.Questions[index] = __value));
                            __builder.CloseComponent();

                            __builder.CloseElement();
                        }

                        __builder.CloseElement();
                    }
                }
            }


        }
    }
}

/*
 * Renders a print-ready card for a single assessment. It fetches the assessment by id whenever
 * parameters are set and draws nothing until that fetch completes. The layout is a header with the
 * form and member names, a details block, and then every section and question of the form in
 * DisplayOrder. RenderAnswer draws each answer, showing sub-forms either as a flat list or as a
 * grid. After the first render that has data, the browser print function is called exactly once.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.JSInterop;
using Garmelin.Services;
using Garmelin.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Garmelin.Components
{
    public class AssessmentPrintable : MComponent
    {
        [Parameter]
        public string AssessmentId { get; set; }

        [Inject]
        IJSRuntime JsRuntime { get; set; }

        [Inject]
        IApiService ApiService { get; set; }

        /// <summary>
        /// Filled by OnParametersSetAsync; every render path below reads it without null checks, so
        /// it must be set before loaded becomes true.
        /// </summary>
        Assessment assessment;
        bool loaded = false;
        /// <summary>
        /// Set once the print prompt has been issued, so later renders never prompt again.
        /// </summary>
        bool printPrompted = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Renders an empty tree until data arrives; otherwise the assessment dereferences
            // below would hit a null.
            if(!this.loaded)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card-header");
            builder.OpenElement(4, "span");
            builder.AddContent(5, this.assessment.Form.Name + " Assessment for " + this.assessment.Member.FullName);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(6, "\n        ");

            builder.OpenElement(7, "div");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "card-body");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "row");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col");
            builder.OpenComponent<StackedField>(14);
            builder.AddComponentParameter(15, "Label", "Member ID");
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(content => content.AddContent(17, this.assessment.Member.ExternalMemberId)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(18, "\n                    ");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "col");
            builder.OpenComponent<StackedField>(21);
            builder.AddComponentParameter(22, "Label", "Date");
            // Month and day are written without leading zeros, with a four-digit year.
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(content => content.AddContent(24, this.assessment.Date.ToString("M/d/yyyy"))));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(25, "\n                ");

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "row");
            builder.AddAttribute(28, "style", "padding-bottom: 5px;");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "col");
            builder.OpenComponent<StackedField>(31);
            builder.AddComponentParameter(32, "Label", "Signed By");
            // A missing signer leaves the field empty instead of throwing.
            builder.AddAttribute(33, "ChildContent", (RenderFragment)(content => content.AddContent(34, this.assessment.Signer?.NameAndSpecialty())));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(35, "\n            ");

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "card-body");
            // Within a loop, each iteration reuses the same sequence numbers, which is the
            // expected pattern for the render tree diff.
            foreach(Section section in this.assessment.Form.Sections.OrderBy(s => s.DisplayOrder))
            {
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "row");
                builder.AddAttribute(40, "style", "border-top: 2px solid lightgray; padding-top:5px;");
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "col");
                builder.AddAttribute(43, "style", "background-color: lightgray;");
                builder.OpenComponent<StackedField>(44);
                builder.AddComponentParameter(45, "Label", section.Name);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                foreach(Question question in section.Questions.OrderBy(q => q.DisplayOrder))
                {
                    builder.OpenComponent<StackedField>(46);
                    builder.AddComponentParameter(47, "Label", question.Text);
                    // The answer is rendered lazily into the StackedField's child content by
                    // RenderAnswer, which has its own builder and its own sequence numbers (49 to
                    // 71).
                    builder.AddAttribute(48, "ChildContent", (RenderFragment)(content => RenderAnswer(content, question)));
                    builder.CloseComponent();
                }
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Plain questions show their answer text. Sub-form questions show the nested form's
        /// questions either as one flat list or as a grid with a row per section and a column per
        /// question.
        /// </summary>
        void RenderAnswer(RenderTreeBuilder builder, Question question)
        {
            if(question.Type != QuestionType.SubForm)
            {
                builder.AddContent(71, question.Answer);
                return;
            }

            // For the flat case, sections are ordered, flattened, and then re-sorted by question
            // DisplayOrder. Because LINQ OrderBy is stable, questions with equal DisplayOrder keep
            // their section order: two sections each holding orders 1 and 2 yield A1, B1, A2, B2.
            if(question.Form.FlattenSectionsOnDisplay)
            {
                var subQuestions = question.Form.Sections
                    .OrderBy(s => s.DisplayOrder)
                    .SelectMany(s => s.Questions)
                    .OrderBy(q => q.DisplayOrder);

                foreach(Question subQuestion in subQuestions)
                {
                    builder.OpenComponent<StackedField>(49);
                    builder.AddComponentParameter(50, "Label", subQuestion.Text);
                    builder.AddAttribute(51, "ChildContent", (RenderFragment)(content => content.AddContent(52, subQuestion.Answer)));
                    builder.CloseComponent();
                }
                return;
            }

            // Column headings come from the section at index 0, so an empty Sections collection
            // fails here. Headings line up only if every section lists its questions in the same
            // order as this one.
            Section firstSection = question.Form.Sections[0];
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "row");
            // A blank first cell keeps the headings aligned above the section-name column in the
            // rows below.
            builder.AddMarkupContent(55, "<div class=\"col\">&nbsp;</div>");
            foreach(Question header in firstSection.Questions.OrderBy(q => q.DisplayOrder))
            {
                builder.OpenElement(56, "div");
                builder.AddAttribute(57, "class", "col value");
                builder.AddContent(58, header.Text);
                builder.CloseElement();
            }
            builder.CloseElement();

            // Each section becomes one row: its name cell, then one column per sub-question in
            // DisplayOrder.
            foreach(Section section in question.Form.Sections.OrderBy(s => s.DisplayOrder))
            {
                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", "row");
                builder.AddAttribute(61, "style", "padding-bottom: 2px;");
                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "col value");
                builder.AddContent(64, section.Name);
                builder.CloseElement();

                foreach(Question subQuestion in section.Questions.OrderBy(q => q.DisplayOrder))
                {
                    builder.OpenElement(65, "div");
                    builder.AddAttribute(66, "class", "col");
                    builder.OpenComponent<StackedField>(67);
                    builder.AddComponentParameter(68, "Label", subQuestion.Text);
                    builder.AddAttribute(69, "ChildContent", (RenderFragment)(content => content.AddContent(70, subQuestion.Answer)));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Runs on every parameter change and re-fetches each time. A null id leaves loaded false,
        /// so nothing renders.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            if(this.AssessmentId != null)
            {
                this.assessment = await ApiService.GetAsync<Assessment>(this.AssessmentId);
                // loaded is set only after the await completes; the render that follows this
                // method is the first one with content.
                this.loaded = true;
            }
        }

        /// <summary>
        /// The first after-render usually runs before the fetch finishes with assessment still
        /// null. The prompt therefore fires on the later render that follows loading.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if(!printPrompted && this.assessment != null)
            {
                // The flag is set before awaiting the JavaScript call, so a render that completes
                // during the await does not prompt a second time.
                this.printPrompted = true;

                // Calls a page-level JavaScript function named invokePrint, passing true as its
                // only argument.
                await JsRuntime.InvokeVoidAsync("invokePrint", true);
            }
            await base.OnAfterRenderAsync(firstRender);
        }

    }
}

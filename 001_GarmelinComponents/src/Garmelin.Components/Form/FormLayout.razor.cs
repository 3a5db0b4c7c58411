/*
 * Renders a form model in one of two layouts, with sections and questions ordered by DisplayOrder:
 * a single flat list of question fields, or a left-side tab strip with one tab per section. On
 * initialization it builds one action for each question that has cascading rules, keyed by that
 * question's Guid, and runs the rules once for every question so that Hidden and overridden
 * answers match the current answers before the first render. When a simple question's answer
 * changes, the rules for that question run again and a rerender is requested. Switching tabs,
 * through the strip or the next-section button, calls the save callback for the section being
 * left, then the load callback for the new section, then reruns rules for the new section's
 * questions.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace Garmelin.Components.Form;

public class FormLayout : ComponentBase
{
    /// <summary>
    /// Zero-based index of the selected tab. It is fed back to the tab strip, is changed only in
    /// HandleActiveTabChange, and decides whether the Next Section button is enabled.
    /// </summary>
    private int activeTabIndex;

    /// <summary>
    /// When null, nothing is rendered and no cascading rules are built.
    /// </summary>
    [Parameter] public Models.Form? Form { get; set; }
    [Parameter] public bool Enabled { get; set; } = true;

    /// <summary>
    /// Receives the Name of the section being left, or null when Form or the looked-up section is
    /// null.
    /// </summary>
    [Parameter] public EventCallback<string> SaveSectionCallback { get; set; }
    [Parameter] public EventCallback<string> LoadSectionCallback { get; set; }
    
    /// <summary>
    /// Either this or Form.FlattenSectionsOnDisplay selects the flat layout, which has no tabs, no
    /// next button and no save or load calls.
    /// </summary>
    [Parameter] public bool FlattenSections { get; set; }

    /// <summary>
    /// Maps the Guid of each question that has cascading rules to the actions run with that
    /// question's answer. As built here, each list holds one action.
    /// </summary>
    private Dictionary<Guid, List<Action<string>>> cascadingRequirementRules = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Form is null)
        {
            return;
        }

        if (FlattenSections || Form.FlattenSectionsOnDisplay)
        {
            builder.OpenElement(0, "div");
            foreach (var section in Form.Sections.OrderBy(s => s.DisplayOrder))
            {
                var orderedQuestions = section.Questions.OrderBy(q => q.DisplayOrder).ToList();
                foreach (var orderedQuestion in orderedQuestions)
                {
                    // A writable copy is needed because the QuestionChanged handlers assign to it,
                    // and a foreach variable cannot be assigned. The assignment changes only what
                    // this iteration's closures see, not the section's question list.
                    var question = orderedQuestion;
                    builder.OpenComponent<StackedEditField>(1);
                    builder.AddComponentParameter(2, "Label", question.Text);
                    // Visible is the inverse of Hidden, which the cascading rules set.
                    builder.AddComponentParameter(3, "Visible", !question.Hidden);
                    builder.AddAttribute(4, "ChildContent", (RenderFragment)(fieldBuilder =>
                    {
                        // Complex questions get no AnswerChanged callback, so their changes do not
                        // rerun cascading rules from this component.
                        if (question.Type == Models.QuestionType.Complex)
                        {
                            fieldBuilder.OpenComponent<ComplexQuestionLayout>(5);
                            fieldBuilder.AddComponentParameter(6, "Enabled", Enabled);
                            fieldBuilder.AddComponentParameter(7, "Question", question);
                            fieldBuilder.AddComponentParameter(8, "QuestionChanged",
                                EventCallback.Factory.Create<Models.Question>(this, value => question = value));
                            // Keying by Guid lets Blazor match each field component to its
                            // question across rerenders.
                            fieldBuilder.SetKey(question.Guid);
                            fieldBuilder.CloseComponent();
                            return;
                        }

                        fieldBuilder.OpenComponent<SimpleQuestionLayout>(9);
                        // A changed answer reruns the rules whose trigger is this question, which
                        // may hide, show or overwrite other questions.
                        fieldBuilder.AddComponentParameter(10, "AnswerChanged",
                            EventCallback.Factory.Create<Models.Question>(this, q => CheckCascadingRules(q)));
                        fieldBuilder.AddComponentParameter(11, "Enabled", Enabled);
                        fieldBuilder.AddComponentParameter(12, "Question", question);
                        fieldBuilder.AddComponentParameter(13, "QuestionChanged",
                            EventCallback.Factory.Create<Models.Question>(this, value => question = value));
                        fieldBuilder.SetKey(question.Guid);
                        fieldBuilder.CloseComponent();
                    }));
                    builder.CloseComponent();
                }
            }
            builder.CloseElement();
            return;
        }

        // Emitted on every tabbed render before the strip. It widens tab headers to 200px and
        // removes side margins from rows.
        builder.AddMarkupContent(14, "<style>\n            .k-tabstrip-item {\n                width: 200px;\n            }\n\n            .row {\n                margin-left: 0;\n                margin-right: 0;\n            }\n        </style>");
        builder.OpenComponent<TelerikTabStrip>(15);
        builder.AddComponentParameter(16, "TabPosition", TabPosition.Left);
        // The index is passed one way, and changes go through HandleActiveTabChange, so the save
        // and load callbacks run on every switch.
        builder.AddComponentParameter(17, "ActiveTabIndex", activeTabIndex);
        builder.AddComponentParameter(18, "ActiveTabIndexChanged",
            EventCallback.Factory.Create<int>(this, HandleActiveTabChange));
        builder.AddAttribute(19, "ChildContent", (RenderFragment)(tabStripBuilder =>
        {
            foreach (var formSection in Form.Sections.OrderBy(s => s.DisplayOrder))
            {
                tabStripBuilder.OpenComponent<TabStripTab>(20);
                tabStripBuilder.AddComponentParameter(21, "Title", formSection.Name);
                tabStripBuilder.AddAttribute(22, "HeaderTemplate", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddContent(23, formSection.Name);
                }));
                tabStripBuilder.AddAttribute(24, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenComponent<TelerikTooltip>(25);
                    // The tooltip attaches to elements with the tooltip class and a title
                    // attribute, and shows that title.
                    contentBuilder.AddComponentParameter(26, "TargetSelector", ".tooltip[title]");
                    contentBuilder.AddAttribute(27, "Template", (RenderFragment<TooltipTemplateContext>)(context => tooltipBuilder =>
                    {
                        tooltipBuilder.AddContent(28, context.Title);
                    }));
                    contentBuilder.CloseComponent();
                    contentBuilder.AddMarkupContent(29, "\n                        ");
                    contentBuilder.OpenElement(30, "div");
                    var orderedQuestions = formSection.Questions.OrderBy(q => q.DisplayOrder).ToList();
                    foreach (var orderedQuestion in orderedQuestions)
                    {
                        var question = orderedQuestion;
                        contentBuilder.OpenComponent<StackedEditField>(31);
                        contentBuilder.AddComponentParameter(32, "Visible", !question.Hidden);
                        contentBuilder.AddAttribute(33, "LabelContent", (RenderFragment)(labelBuilder =>
                        {
                            labelBuilder.AddContent(34, question.Text);
                            // Adds an info icon whose title carries the instructions, only when
                            // there are instructions.
                            if (!string.IsNullOrEmpty(question.Instructions))
                            {
                                labelBuilder.AddMarkupContent(35, "&nbsp;\n                                                ");
                                labelBuilder.OpenElement(36, "span");
                                labelBuilder.AddAttribute(37, "class", "k-icon k-i-info-circle");
                                labelBuilder.AddAttribute(38, "title", question.Instructions);
                                labelBuilder.CloseElement();
                            }
                            // Adds a clock icon whose title shows the earlier answer, only when
                            // one exists.
                            if (!string.IsNullOrEmpty(question.PreviousAnswer))
                            {
                                labelBuilder.AddMarkupContent(39, "&nbsp;\n                                                ");
                                labelBuilder.OpenElement(40, "span");
                                labelBuilder.AddAttribute(41, "class", "k-icon k-i-clock");
                                labelBuilder.AddAttribute(42, "title", "Previous Answer: " + question.PreviousAnswer);
                                labelBuilder.CloseElement();
                            }
                        }));
                        contentBuilder.AddAttribute(43, "ChildContent", (RenderFragment)(fieldBuilder =>
                        {
                            if (question.Type == Models.QuestionType.Complex)
                            {
                                fieldBuilder.OpenComponent<ComplexQuestionLayout>(44);
                                fieldBuilder.AddComponentParameter(45, "Enabled", Enabled);
                                fieldBuilder.AddComponentParameter(46, "Question", question);
                                fieldBuilder.AddComponentParameter(47, "QuestionChanged",
                                    EventCallback.Factory.Create<Models.Question>(this, value => question = value));
                                fieldBuilder.SetKey(question.Guid);
                                fieldBuilder.CloseComponent();
                                return;
                            }

                            fieldBuilder.OpenComponent<SimpleQuestionLayout>(48);
                            fieldBuilder.AddComponentParameter(49, "AnswerChanged",
                                EventCallback.Factory.Create<Models.Question>(this, q => CheckCascadingRules(q)));
                            fieldBuilder.AddComponentParameter(50, "Enabled", Enabled);
                            fieldBuilder.AddComponentParameter(51, "Question", question);
                            fieldBuilder.AddComponentParameter(52, "QuestionChanged",
                                EventCallback.Factory.Create<Models.Question>(this, value => question = value));
                            fieldBuilder.SetKey(question.Guid);
                            fieldBuilder.CloseComponent();
                        }));
                        contentBuilder.CloseComponent();
                    }
                    contentBuilder.CloseElement();
                    contentBuilder.AddMarkupContent(53, "\n                        ");
                    contentBuilder.OpenElement(54, "div");
                    contentBuilder.AddAttribute(55, "style", "padding: 5px;");
                    contentBuilder.OpenComponent<TelerikButton>(56);
                    // Enabled while the selected tab is not the last one. With 3 sections, tabs 0
                    // and 1 enable it and tab 2 disables it.
                    contentBuilder.AddComponentParameter(57, "Enabled", activeTabIndex < Form.Sections.Count - 1);
                    contentBuilder.AddComponentParameter(58, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, NavigateToNextSection));
                    contentBuilder.AddAttribute(59, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.AddMarkupContent(60, "Next Section >");
                    }));
                    contentBuilder.CloseComponent();
                    contentBuilder.CloseElement();
                }));
                tabStripBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs once per component instance, so the rule map is built from the Form present at that
    /// time.
    /// </summary>
    protected override void OnInitialized()
    {
        if (Form is null)
        {
            base.OnInitialized();
            return;
        }

        BuildCascadingRules();
        // Applies each question's rules using its current answer, walking sections and questions
        // in stored order rather than DisplayOrder. When two source questions target the same
        // question, the one visited later sets the final state.
        foreach (Models.Question question in Form.Sections.SelectMany(s => s.Questions))
        {
            CheckCascadingRules(question);
        }
        
        base.OnInitialized();
    }

    /// <summary>
    /// Form is used without a null check; OnInitialized calls this only when Form is not null.
    /// </summary>
    private void BuildCascadingRules()
    {
        var cascadableQuestions = Form
            .Sections
            .SelectMany(s => s.Questions)
            .Where(q => q.CascadingRules is not null);

        // Each question that has cascading rules is regarded as a cascaded question
        foreach (var cascadedQuestion in cascadableQuestions)
        {
            // Each cascaded question will have an action that controls what happens to the target question
            var cascadedValueInputAction = new List<Action<string>>();
            
            // Each time it runs, the action recomputes Hidden, IsCurrentlyCascaded and possibly
            // Answer on every distinct target, using the given answer. Example: one rule targets T
            // with trigger "Yes" and RequiredVisibility false. Answer "Yes" sets T.Hidden to true.
            // Any other answer sets it to false. Because T has no answer rules, the last step
            // leaves IsCurrentlyCascaded false.
            cascadedValueInputAction.Add(cascadedQuestionAnswer =>
            {
                // Each rule's QuestionGuid is resolved with GetQuestionByGuid. DistinctBy ensures
                // a target named by several rules is handled once per run.
                foreach (var targetQuestion in cascadedQuestion.CascadingRules!
                                                               .Select(r => Form.GetQuestionByGuid(r.QuestionGuid))
                                                               .DistinctBy(q => q.Guid)
                                                               .ToDictionary(q => q.Guid, q => q))
                {
                    // Get any adherence rules which relate to target question and have adherence rules
                    var meetingsVisibilityRequirement = cascadedQuestion.CascadingRules
                        .Where(r => r.QuestionGuid == targetQuestion.Key)
                        .Where(r => r.RequiredVisibility.HasValue)
                        .ToList();

                    // Get any override rules which relate to the target question and have override rules
                    var meetingAnswerRequirement = cascadedQuestion.CascadingRules
                        .Where(r => r.QuestionGuid == targetQuestion.Key)
                        .Where(r => r.RequiredAnswer != null)
                        .ToList();

                    // If there are none, show the question. Probably no longer needed, but better safe than sorry
                    if (meetingsVisibilityRequirement.Count == 0)
                    {
                        targetQuestion.Value.Hidden = false;
                        targetQuestion.Value.IsCurrentlyCascaded = false;
                    }

                    // If there are none, do not override input at all
                    if (meetingAnswerRequirement.Count == 0)
                    {
                        targetQuestion.Value.IsCurrentlyCascaded = false;
                    }

                    // If there are rules with the current answer being the trigger, apply them.
                    if (meetingsVisibilityRequirement
                        .Any(r => r.TriggerAnswer == cascadedQuestionAnswer))
                    {
                        // When several visibility rules share the trigger, the first one wins.
                        // Hidden is the inverse of its RequiredVisibility. Triggers are compared
                        // to the answer with ==.
                        targetQuestion.Value.Hidden = !meetingsVisibilityRequirement
                            .First(r => r.TriggerAnswer == cascadedQuestionAnswer).RequiredVisibility!.Value;
                        targetQuestion.Value.IsCurrentlyCascaded = true;
                    }
                    // Last ditch to make sure the visibility rules work
                    else
                    {
                        targetQuestion.Value.Hidden = false;
                        targetQuestion.Value.IsCurrentlyCascaded = false;
                    }
                    

                    // This step runs after the visibility step, so the IsCurrentlyCascaded value
                    // it sets is the final one for this target.
                    if (meetingAnswerRequirement
                        .Any(r => r.TriggerAnswer == cascadedQuestionAnswer))
                    {
                        // override input answer
                        targetQuestion.Value.Answer = meetingAnswerRequirement
                            .First(r => r.TriggerAnswer == cascadedQuestionAnswer).RequiredAnswer;
                        // Example: a rule targeting T has trigger "No" and RequiredAnswer "N/A".
                        // Answer "No" writes "N/A" into T.Answer.
                        targetQuestion.Value.IsCurrentlyCascaded = true;
                    }
                    else
                    {
                        // last ditch to ensure that the override rules work
                        targetQuestion.Value.IsCurrentlyCascaded = false;
                    }
                }
            });
            
            // Dictionary.Add throws ArgumentException if two questions with rules share a Guid.
            cascadingRequirementRules.Add(cascadedQuestion.Guid, cascadedValueInputAction!);
        }
    }

    /// <summary>
    /// Questions with no entry in the map are a no-op and trigger no rerender.
    /// </summary>
    private void CheckCascadingRules(Models.Question question)
    {
        if(cascadingRequirementRules.TryGetValue(question.Guid, out List<Action<string>>? cascadingRules))
        {
            foreach (var rule in cascadingRules)
            {
                // The answer is passed through as is, so a null answer reaches the rules as null.
                rule(question.Answer!);
            }
            // Queues a rerender so that Hidden and Answer changes made to other questions show up.
            StateHasChanged();
        }
    }

    /// <summary>
    /// The old section's name is read before activeTabIndex is reassigned; otherwise both lookups
    /// would return the new section. Example: going from tab 0 to tab 2 saves the section at 0,
    /// then loads the section at 2.
    /// </summary>
    private async Task HandleActiveTabChange(int newIndex)
    {
        var currentSection = Form?.Sections.GetSectionByIndex(newIndex);
        var oldSectionForSaveCallbackName = Form?.Sections.GetSectionByIndex(activeTabIndex)?.Name;
        activeTabIndex = newIndex;
        // The save completes before the load starts, because each callback is awaited in turn.
        await SaveSectionCallback.InvokeAsync(oldSectionForSaveCallbackName);
        await LoadSectionCallback.InvokeAsync(currentSection?.Name);
        
        // Checks for visibility rules etc
        if (currentSection is not null)
        {
            // These rules run after the load callback, so they see whatever answers it left on the
            // new section's questions.
            foreach (var question in currentSection.Questions)
            {
                CheckCascadingRules(question);
            }
        }
    }

    /// <summary>
    /// Moves to the following index. On the last tab the button is disabled, which keeps the index
    /// in range during normal use.
    /// </summary>
    private async Task NavigateToNextSection()
    {
        await HandleActiveTabChange(activeTabIndex + 1);
        // Calls a page-level JavaScript function by name. If the page does not define it,
        // InvokeVoidAsync throws a JSException.
        await JsRuntime.InvokeVoidAsync("scrollToTop");
    }

    /// <summary>
    /// Set by the framework's injection before lifecycle methods run. The null! value only
    /// suppresses the nullable warning.
    /// </summary>
    [Inject] private IJSRuntime JsRuntime { get; set; } = null!;
}

namespace Garmelin.Models;

using Garmelin.Models.Enumerations;
using System.ComponentModel.DataAnnotations;
using System.Web;

/// <summary>
/// A form is a collection of <see cref="Section"/>s, each with their own question sets.  Questions within
/// the form can be cascaded, that is they have an optional set of rules (<see cref="CascadingRule"/>s) attached
/// to them that define how their presence on a given form is determined, if at all.
/// </summary>
public class Form : BaseEntity
{
    /// <summary>
    /// Lookup caches built on first use and never cleared, so questions, keys or answers changed
    /// after the first lookup are not reflected in them.
    /// </summary>
    private Dictionary<string, Question> keyedQuestions = null;
    private Dictionary<string, string> exportValues = null;
    private Dictionary<string, string[]> exportMultiValues = null;

    /// <summary>
    /// The name of the form displayed in lists and headers
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Detailed instructions on how to complete the form, if needed.
    /// </summary>
    public string Instructions { get; set; }

    /// <summary>
    /// A form is composed of one or more sections, each with their own set of
    /// questions.
    /// </summary>
    public List<Section> Sections { get; set; }

    /// <summary>
    /// Indicates that this is an assessment form.
    /// </summary>
    public bool Assessment { get; set; }

    /// <summary>
    /// Indicates that this form is used as a note
    /// </summary>
    public bool Note { get; set; }

    /// <summary>
    /// When true, the sections within the form are visually separated and the section name is prefixed to the display of the
    /// question.  This allows for multiple question sets to have the same reporting key.
    /// </summary>
    public bool FlattenSectionsOnDisplay { get; set; }

    /// <summary>
    /// When false, the form/asssessment cannot be completed and submitted for review.  If not submittable, the form's completed state
    /// is set to <see cref="Enumerations.FormCompletedState.Unspecified"/>, which means that the form has been created but not completed.
    /// The intent here is to support a form as a guide when performing assessments without requiring that the information on the form
    /// must be entered into the system, or as a doing worksheet for more complex assessments.
    /// </summary>
    public bool Submittable { get; set; }

    /// <summary>
    /// Indicates that the form requires a signature when submitted for review.  This will be
    /// made ineffective if the form is submittable is false.
    /// </summary>
    public bool RequiresSigning { get; set; }

    /// <summary>
    /// Indicates whether or not the form is active and available to the system.
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// Property to get to a question with a given reporting key.  This indexed property uses a cached dictionary to provide the value.  The first call
    /// will construct the dictionary using the values in the sections and questions.
    /// </summary>
    /// <param name="reportingKey">The reporting key of the question to be retrieved</param>
    /// <returns>The question that has the matching reporting key or null</returns>
    public Question this[string reportingKey]
    {
        get
        {
            // Null is handled here because a null key would make the dictionary lookup throw.
            if (reportingKey == null) return null;
            if (keyedQuestions == null)
            {
                // Only top-level questions are indexed, not those inside child forms. When several
                // questions share a reporting key, the first in section order wins.
                keyedQuestions = Sections
                    .SelectMany(s => s.Questions)
                    .Where(q => q.ReportingKey != null)
                    .GroupBy(q => q.ReportingKey)
                    .ToDictionary(g => g.Key, g => g.FirstOrDefault());
            }

            keyedQuestions.TryGetValue(reportingKey, out var question);
            return question;
        }
    }

    /// <summary>
    /// Only single-select questions are included. The export value is the ExportValue of the choice
    /// whose Value equals the answer, fixed when the cache is built. Null comes back when no choice
    /// matches or the key is unknown. Unlike the indexer, a null reportingKey throws.
    /// </summary>
    public string GetExportValue(string reportingKey)
    {
        if (exportValues == null)
        {
            exportValues = Sections
                .SelectMany(s => s.Questions).Where(q => q.ReportingKey != null && q.Type == QuestionType.SingleSelect)
                .GroupBy(q => q.ReportingKey).Select(g => g.First())
                .ToDictionary(q => q.ReportingKey, q => q.Choices.Find(c => c.Value == q.Answer)?.ExportValue);
        }

        return exportValues.TryGetValue(reportingKey, out var value) ? value : null;
    }

    /// <summary>
    /// Not cached; returns the answer of the first top-level question whose text matches exactly,
    /// or null.
    /// </summary>
    public string GetAnswerByQuestionText(string text)
    {
        return Sections
            .SelectMany(s => s.Questions)
            .Where(q => q.Text == text)
            .Select(q => q.Answer)
            .FirstOrDefault();
    }

    /// <summary>
    /// Only multi-select questions are included. The answer is split on '^' and each part is mapped
    /// to its choice's ExportValue, e.g. "a^b" gives [export of a, export of b]. A part with no
    /// matching choice yields a null element, and a null answer yields a null array.
    /// </summary>
    public string[] GetExportValues(string reportingKey)
    {
        if (exportMultiValues == null)
        {
            exportMultiValues = Sections
                .SelectMany(s => s.Questions).Where(q => q.ReportingKey != null && q.Type == QuestionType.MultiSelect)
                .GroupBy(q => q.ReportingKey).Select(g => g.First())
                .ToDictionary(q => q.ReportingKey,
                    q => q.Answer?.Split('^').Select(a => q.Choices.Find(c => c.Value == a)?.ExportValue).ToArray());
        }

        return exportMultiValues.TryGetValue(reportingKey, out var value) ? value : null;
    }

    /// <summary>
    /// Gets a question on this form by it's unique identifier.
    /// </summary>
    /// <param name="guid">The identifier of the <see cref="Question"/></param>
    /// <returns>The first <see cref="Question"/> matching the given GUID</returns>
    public Question GetQuestionByGuid(Guid guid)
    {
        return Sections.SelectMany(s => s.Questions).FirstOrDefault(q => q.Guid == guid);
    }

    /// <summary>
    /// Applies the copy forward behavior of each question in a form, using questions in the same form to do the copy
    /// forward. e.g., when a question on a form signals (hint) whereby it should be copied forward from another on the same
    /// form.
    /// </summary>
    /// <returns>This form, but with copy forward applied</returns>
    public Form ApplyCopyForwardBehavior()
    {
        // A child-form question applies the behavior to its own child form instead of to itself.
        // The form is changed in place and returned for chaining.
        foreach (var q in Sections.SelectMany(s => s.Questions))
        {
            if (q.Form == null)
            {
                q.ApplyCopyForwardBehavior();
            }
            else
            {
                q.Form.ApplyCopyForwardBehavior();
            }
        }

        return this;
    }

    /// <summary>
    /// Applies copy forward behavior using the provided form to see if any questions on that form should be copied forward.
    /// </summary>
    /// <param name="otherForm">The form to search for copy fowards.</param>
    /// <returns>This form, but with copy forward applied</returns>
    public Form ApplyCopyForwardBehavior(Form otherForm)
    {
        // A null source leaves every answer untouched, unlike the parameterless overload, which
        // clears or hints.
        if (otherForm == null) return this;
        foreach (var section in Sections)
        {
            // Sections are paired by name; a section with no namesake in the other form keeps its
            // answers as they are.
            var otherSection = otherForm.Sections.Find(s => s.Name == section.Name);
            if (otherSection == null) continue;

            foreach (var question in section.Questions)
            {
                // The match is tried in this order: reporting key across the whole other form,
                // then exact text within the paired section, then Guid within that section. A null
                // reporting key makes the indexer return null, so such questions fall through to
                // the text and Guid matches.
                var otherQuestion = otherForm[question.ReportingKey] ?? otherSection.Questions.Find(q => q.Text == question.Text) ??
                    otherSection.Questions.Find(q => q.Guid.Equals(question.Guid));

                if (otherQuestion == null) continue;
                // A child-form question is only copied from another child-form question; if the
                // other has no form, this question is left unchanged.
                if (question.Form == null)
                {
                    question.ApplyCopyForwardBehavior(otherQuestion);
                }
                else if (otherQuestion.Form != null)
                {
                    question.Form.ApplyCopyForwardBehavior(otherQuestion.Form);
                }
            }
        }

        return this;
    }
}

public class FormInfo
{
    public string Id { get; set; }

    public string Name { get; set; }

    public FormInfo() { }

    /// <summary>
    /// Copies only Id and Name; form must not be null.
    /// </summary>
    public FormInfo(Form form)
    {
        Id = form.Id;
        Name = form.Name;
    }
}

/// <summary>
/// A named subset of questions on a form, sections can be displayed in a variety of styles.
/// </summary>
public class Section
{
    /// <summary>
    /// The name of the section
    /// </summary>
    public string Name { get; set; }

    public int? DisplayOrder { get; set; }

    /// <summary>
    /// The questions that are a part of this section.
    /// </summary>
    public List<Question> Questions { get; set; }
}

/// <summary>
/// A qustion is an individual piece of information requested by a form.
/// </summary>
public class Question
{
    /// <summary>
    /// The text of the question.
    /// </summary>
    public string Text { get; set; }

    /// <summary>
    /// The type of question, see <see cref="QuestionType"/>.
    /// </summary>
    public QuestionType Type { get; set; }

    /// <summary>
    /// The format of the question, dependant on the question type, e.g, a multiselect question type can have format of "Inline"
    /// or "Dropdown"...
    /// </summary>
    public string Format { get; set; }

    /// <summary>
    /// An answer to the question.  This is a string field and may require converting prior to use, e.g., an answer to a numeric question will
    /// need converting to int to use.
    /// </summary>
    public string Answer { get; set; }

    /// <summary>
    /// Stores the first answer provided for the question to allow copy forward behavior to handle hint content.  (copy forward behavior
    /// allows specific answers to be "copied forward" from one assessment to another).
    /// </summary>
    public string PreviousAnswer { get; set; }

    /// <summary>
    /// Indicates if the question requires a response to be considered as complete.
    /// </summary>
    public bool Required { get; set; }

    /// <summary>
    /// Only valid for free text question types, indicates the maximum lenght of the answer field.
    /// </summary>
    [Range(0, int.MaxValue)]
    public int? MaxLength { get; set; }

    /// <summary>
    /// Determines the display order of the question in a given set of questions
    /// </summary>
    public int? DisplayOrder { get; set; }

    /// <summary>
    /// Indicates the maximum value of a numeric type question.
    /// </summary>
    public float? Max { get; set; }

    /// <summary>
    /// Indicates the minimum value of a numeric type question.
    /// </summary>
    public float? Min { get; set; }

    /// <summary>
    /// Prompts and instructions to be displayed to the user to clarify what is being asked.
    /// </summary>
    public string Instructions { get; set; }

    /// <summary>
    /// A reporting key is used to map question answers into reporting exports and views.
    /// This needs to be a unique key within a given form (or section), that is the
    /// reporting key will be used to translate an answer into a new source, therefore
    /// it needs to be unique within the context of the form to make the reporting meaningful.
    /// </summary>
    public string ReportingKey { get; set; }

    /// <summary>
    /// Determines the copy forward behavior of an answerered question. If the question is
    /// answered, the copy forward behavior dictates what happens when the assessment (form)
    /// is copied and the question has been answered on the original assessment.
    /// </summary>
    public CopyForwardBehavior CopyForwardBehavior { get; set; }

    /// <summary>
    /// Only valid for questions with a type of <see cref="QuestionType.MultiSelect"/> or <see cref="QuestionType.SingleSelect"/> , the
    /// choices allowed to this question.
    /// </summary>
    public List<Choice> Choices { get; set; }

    /// <summary>
    /// Only valid for questions with a type of <see cref="QuestionType.ChildForm"/>, the child form itself.
    /// </summary>
    public Form Form { get; set; }

    /// <summary>
    /// A unique identifier for the question.
    /// </summary>
    public Guid Guid { get; set; }

    /// <summary>
    /// The cascading rules that govern the presence of this question on its form.
    /// </summary>
    public List<CascadingRule> CascadingRules { get; set; }

    /// <summary>
    /// Whether or not the question itself has been hidden by cascading rules.
    /// </summary>
    public bool Hidden { get; set; }

    /// <summary>
    /// Indicates whether or not this question is being cascaded and will not need to be completed.  The question is
    /// not hidden form the form, but its Required validation is suspended while it is in cascaded state.
    /// </summary>
    public bool IsCurrentlyCascaded { get; set; }

    /// <summary>
    /// None clears the answer and Hint moves it into PreviousAnswer. Any other behavior keeps the
    /// answer as it is.
    /// </summary>
    internal void ApplyCopyForwardBehavior()
    {
        switch (CopyForwardBehavior)
        {
            case CopyForwardBehavior.None:
                Answer = null;
                break;
            case CopyForwardBehavior.Hint:
                PreviousAnswer = Answer;
                Answer = null;
                break;
        }
    }

    internal void ApplyCopyForwardBehavior(Question otherQuestion)
    {
        // With no source question the answer is left as it is, not cleared.
        if (otherQuestion == null) return;
        switch (CopyForwardBehavior)
        {
            case CopyForwardBehavior.None:
                Answer = null;
                break;
            case CopyForwardBehavior.Hint:
                PreviousAnswer = otherQuestion.Answer;
                Answer = null;
                break;
            // Every behavior other than None and Hint copies the other question's answer over this
            // one.
            default:
                Answer = otherQuestion.Answer;
                break;
        }
    }

    /// <summary>
    /// Determines if the question is a question that is using a yes or no type answer, e.g. does weakness or
    /// dysphagia interfere with feeding.
    /// </summary>
    /// <returns>True if the question is using a yes or no answer option.</returns>
    public bool IsYesNo()
    {
        if (Type == QuestionType.SingleSelect)
        {
            // The comparison is exact and case-sensitive. A single-select question with an empty
            // choice list returns true, because All is true for an empty sequence.
            return Choices.All(c => c.Text is "Yes" or "No");
        }
        else
        {
            return false;
        }
    }
}

/// <summary>
/// Defines a rule for cascading question presence.  A question itself can have zero to many
/// of these rules attached to it.  The rules act like triggers for cascading.
/// <br/>
/// When a question is answered, if any of the Questions attached to the containing form have cascading rules,
/// those rules are evaluated as follows:  For each question on a given form, the question's rules are
/// processed in the order they are defined (order matters when defining rules).  For each rule, the rule
/// is evaluated to see if the TriggerAnswer matches the current answer.  If it does, the required visibility
/// is applied.  If the answers don't match, visibility behavior is maintained, unless there are no
/// triggering rules for a given state.  Once every rule has been evaluated (TrueVisibility and FalseVisibilty)
/// rules will be considered to provide the complete bilateral cascading behavior for a given question.
/// </summary>
public class CascadingRule
{
    /// <summary>
    /// The unique identifier of the question upon which it is dependant, e.g. the unique identifier of the question
    /// that drives the visible state of the question to which this rule is attached.
    /// </summary>
    public Guid QuestionGuid { get; set; }

    /// <summary>
    /// The answer to the question to which this rule applies that will cause or not cause this question
    /// to be visible.
    /// </summary>
    public string TriggerAnswer { get; set; }

    /// <summary>
    /// The answer that the referenced question is required to have in order to validate against the
    /// TriggerAnswer.  This needs to be used to validate Multi-Select questions, e.g. the main question might store
    /// previous selections as 'cough^shortness of breath^ear pain', but the actual trigger may only be found when
    /// the person cedwriting the cascade behavior wants just 'Check', therefore the required answer is
    /// the value types 'Check' in the RequiredAnswer field.
    /// </summary>
    public string RequiredAnswer { get; set; }

    /// <summary>
    /// Indicates whether or not the question, when triggered by the TriggerAnswer, should be made visible or not.  Should be considered
    /// necessary when <see cref="RequiredAnswer"/> is populated because a particular answer to a question otherwise may not produce
    /// the desired results.  (e.g., multiple choice questions require a combination of trigger and RequiredAnswer to get to
    /// a truth table because the question may have 6 possible answers and maybe you only want a single answer only to cascade
    /// the question, e.g., having a multi-choice diet question with a rule that triggers when "Cake" is found in the diet behavior
    /// may yield results similar to the following;  answer: "Salad^Cake^Dressing^Milk^Butter", "Cake" - Hmm, is what you want in a trigger,
    /// but what you really want is when the answer exactly equals "Cake"!
    /// </summary>
    public bool? RequiredVisibility { get; set; }
}

/// <summary>
/// A choice is a selectable of a multi-select or single-select question.
/// </summary>
public class Choice
{
    /// <summary>
    /// The display text of the choice (the human readable value)
    /// </summary>
    public string Text { get; set; }

    /// <summary>
    /// The backing value of the choice (the stored value).
    /// </summary>
    public string Value { get; set; }

    /// <summary>
    /// The value of the choice when exported to an external system.
    /// </summary>
    public string ExportValue { get; set; }

    /// <summary>
    /// Determines the order of display when presenting choices to a user
    /// </summary>
    public int? DisplayOrder { get; set; }
}

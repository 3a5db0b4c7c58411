/*
 * Covers both ValidationService overloads used here. The Question and Form overloads return
 * validation results with messages, or null when a lone question passes. The care-status overload
 * takes a list of records and returns message strings, so each test asserts on exact texts or
 * their prefixes. The Status helper builds records a set number of days after one fixed date, and
 * each test sets only the field its rule looks at.
 */
using Garmelin.Models;
using Garmelin.Services;
using Xunit;

namespace Garmelin.Tests.Services;

// ValidationService: the assessment-question rules and the care-status history rules.
public class ValidationServiceTests
{
    /// <summary>
    /// Fixed base date. Every history below is built as day offsets from it.
    /// </summary>
    private static readonly DateTime Jan1 = new(2024, 1, 1);

    /// <summary>
    /// RecordChangeType is None and SubmissionStatus is left at its default, so only the fields a
    /// test sets can trigger a rule.
    /// </summary>
    private static CareStatus Status(CareStatusType type, DateTime from, DateTime? to = null) => new() { Type = type, EffectiveDate = from, EndDate = to, RecordChangeType = SubmissionRecordChangeType.None };

    [Fact]
    public void A_required_question_needs_an_answer_unless_hidden()
    {
        Assert.Equal("Required", ValidationService.Validate(new Question { Required = true, Answer = "" }).Message);
        // A hidden required question passes even without an answer.
        Assert.Null(ValidationService.Validate(new Question { Required = true, Hidden = true }));
        Assert.Null(ValidationService.Validate(new Question { Required = true, Answer = "yes" }));
    }

    [Fact]
    public void A_number_answer_stays_within_min_and_max_and_empty_counts_as_zero()
    {
        // Local factory for a number question bounded to 1..5, varying only the answer text.
        Question Number(string answer) => new() { Type = QuestionType.Number, Min = 1, Max = 5, Answer = answer };

        // An empty answer is read as 0, which is below Min 1 and so gives the "at least" message.
        Assert.Equal("Must be at least 1", ValidationService.Validate(Number("")).Message);
        // 6 exceeds Max 5.
        Assert.Equal("Must be at most 5", ValidationService.Validate(Number("6")).Message);
        Assert.Null(ValidationService.Validate(Number("3")));
    }

    [Fact]
    public void A_form_reports_its_questions_and_sub_form_questions_in_display_order()
    {
        // The sub-form's section has no DisplayOrder. Its name shows up as SubSection in the
        // result.
        var subForm = new Form { Sections = new() { new Section { Name = "Meds", Questions = new() { new Question { Text = "Dose", Required = true } } } } };
        // Sections and questions are listed out of display order so that the expected result shows
        // the sorting.
        var form = new Form
        {
            Sections = new()
            {
                new Section { Name = "B", DisplayOrder = 2, Questions = new() { new Question { Text = "Q3", Required = true } } },
                new Section
                {
                    Name = "A", DisplayOrder = 1, Questions = new()
                    {
                        new Question { Text = "Q2", Required = true, DisplayOrder = 2 },
                        new Question { Text = "Q1", Answer = "ok", DisplayOrder = 1, Form = subForm },
                    }
                },
            }
        };

        var results = ValidationService.Validate(form).Select(v => (v.Section, v.SubSection, v.QuestionText));

        // Section A (order 1) comes before B (order 2). In A, Q1 (order 1) is answered and passes,
        // but its sub-form's unanswered required Dose is reported under A/Meds. Then come Q2 under
        // A and Q3 under B, neither with a SubSection.
        Assert.Equal(new[] { ("A", "Meds", "Dose"), ("A", null, "Q2"), ("B", null, "Q3") }, results);
    }

    [Fact]
    public void A_nursing_home_setting_must_sit_under_an_allowed_program()
    {
        // An Open care-setting record in a nursing home, starting on the same date as the program
        // record.
        var nursingHome = Status(CareStatusType.Open, Jan1);
        nursingHome.CareSettingStatus = CareSettingStatus.NursingHome;
        var program = Status(CareStatusType.OpenProgram, Jan1);

        // With ProgramStatus.WAY the nursing-home message appears; with WithinTheNormalThreshold
        // it does not.
        program.ProgramStatus = ProgramStatus.WAY;
        Assert.Contains(ValidationService.Validate(new[] { nursingHome, program }), m => m.StartsWith("Nursing Home Care Settings"));

        program.ProgramStatus = ProgramStatus.WithinTheNormalThreshold;
        Assert.DoesNotContain(ValidationService.Validate(new[] { nursingHome, program }), m => m.StartsWith("Nursing Home Care Settings"));
    }

    [Fact]
    public void A_close_received_in_error_cannot_stand_with_open_records()
    {
        var close = Status(CareStatusType.Close, Jan1);
        close.CloseStatus = CloseStatus.ReceivedInError;

        // Paired with an OpenProgram record, the exact never-opened message is returned. A lone
        // close record yields no messages at all.
        Assert.Contains("Never-opened Close record cannot exist with Program records or Care Settings.",
            ValidationService.Validate(new[] { close, Status(CareStatusType.OpenProgram, Jan1) }));
        Assert.Empty(ValidationService.Validate(new[] { close }));
    }

    [Fact]
    public void Care_setting_history_must_change_status_and_be_continuous()
    {
        // Covers Jan 1 to Jan 31, since AddDays(30) gives Jan 31.
        var first = Status(CareStatusType.Open, Jan1, Jan1.AddDays(30));

        // The next record starts Feb 1, the day after, and is listed first. Its only message is
        // the status-dated one, because both records are Open, so a one-day step counts as
        // continuous. The split on " '" drops the quoted part of the message.
        var adjoining = ValidationService.Validate(new[] { Status(CareStatusType.Open, Jan1.AddDays(31)), first });
        // Starting Feb 3 leaves Feb 1 and 2 uncovered, which breaks continuity.
        var gap = ValidationService.Validate(new[] { first, Status(CareStatusType.Open, Jan1.AddDays(33)) });

        Assert.Equal(new[] { "Care Setting status dated" }, adjoining.Select(m => m.Split(" '")[0]));
        Assert.Contains(gap, m => m.StartsWith("Care Setting history is not continuous at"));
    }

    [Fact]
    public void Program_history_must_be_continuous()
    {
        var first = Status(CareStatusType.OpenProgram, Jan1, Jan1.AddDays(30));

        // A program record starting Feb 1 adjoins the first, and it yields no message even though
        // both records share the OpenProgram type.
        Assert.Empty(ValidationService.Validate(new[] { first, Status(CareStatusType.OpenProgram, Jan1.AddDays(31)) }));
        // Starting Feb 10 leaves a gap after Jan 31.
        Assert.Contains(ValidationService.Validate(new[] { first, Status(CareStatusType.OpenProgram, Jan1.AddDays(40)) }),
            m => m.StartsWith("Program history is not continuous at"));
    }

    [Fact]
    public void Errored_records_must_be_resubmitted()
    {
        var status = Status(CareStatusType.OpenProgram, Jan1);
        // SubmissionStatus Error alone yields exactly one message.
        status.SubmissionStatus = SubmissionStatus.Error;

        Assert.Equal(new[] { "There are errored records that need to be corrected and resubmitted." }, ValidationService.Validate(new[] { status }));
    }
}

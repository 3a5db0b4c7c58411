/*
 * Unit-tests the model and extension methods behind the claim and member screens without rendering
 * anything. A fixed Day and the Line factory build service lines that differ only in the status,
 * amount, date offset or modifiers a test names. Each assertion can therefore isolate one rule:
 * approval rollup, payment sums, duplicate detection, enrollment activity, payment groups, contact
 * display, care status, WAY ranges, center assignment and authorization totals.
 */
using System.Collections.ObjectModel;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Xunit;
using static Garmelin.Models.ClaimServiceStatus;

namespace Garmelin.Tests.Models;

// The rules claim and member screens show: approval state, payment, duplicate lines, enrollments, care status.
public class ClaimAndMemberTests
{
    /// <summary>
    /// Every date in these tests is an offset in days or months from this anchor.
    /// </summary>
    private static readonly DateTime Day = new(2024, 5, 10);

    /// <summary>
    /// By default a line is Approved and unpaid, with a fixed code and provider, spanning FromDate
    /// to the next day. Only the first two modifiers are used, and ElementAtOrDefault leaves any
    /// missing ones null.
    /// </summary>
    private static Claim.ClaimService Line(ClaimServiceStatus status = Approved, decimal paid = 0, int fromDays = 0, params string[] modifiers) => new()
    {
        Status = status, PlanPaid = paid, Code = "T1019", RenderingProvider = new ProviderInfo { Id = "providers/1" },
        FromDate = Day.AddDays(fromDays), ToDate = Day.AddDays(fromDays + 1),
        Modifier1 = modifiers.ElementAtOrDefault(0), Modifier2 = modifiers.ElementAtOrDefault(1)
    };

    [Theory]
    [InlineData("Approved", Approved, Approved)]
    [InlineData("Denied", Denied, Denied)]
    [InlineData("Partial", Approved, Denied)]
    [InlineData("In Process", Approved, Pended)]
    public void Claim_approval_follows_its_lines(string expected, params ClaimServiceStatus[] lines)
    {
        // Two approved lines give Approved and two denied give Denied. Approved plus denied gives
        // Partial, and a pended line gives In Process.
        Assert.Equal(expected, lines.GetApprovalStatus());
    }

    [Theory]
    [InlineData(ClaimStatus.Paid, 30)]
    [InlineData(ClaimStatus.Voided, -30)]
    public void Claim_payment_sums_approved_lines_and_a_void_takes_it_back(ClaimStatus status, decimal expected)
    {
        var claim = new Claim { Status = status };
        // The approved lines sum to 10 + 20 = 30 and the denied 99 is left out. A voided claim
        // returns the same sum negated, -30.
        foreach (var line in new[] { Line(paid: 10), Line(paid: 20), Line(Denied, 99) }) claim.Services.Add(line);

        Assert.Equal(expected, claim.CalculatePayment());
    }

    [Fact]
    public void A_line_duplicates_approved_lines_of_the_same_code_modifiers_provider_and_dates()
    {
        var line = Line(modifiers: new[] { "U1", "TT" });
        var same = Line(fromDays: 1, modifiers: new[] { "TT", "U1" });
        // Only same counts: it overlaps line on Day+1 and its modifiers match once order is
        // ignored. The five-day shift does not overlap, the single modifier differs, and the
        // Pended line is not approved.
        var others = new[] { same, Line(fromDays: 5, modifiers: new[] { "U1", "TT" }), Line(modifiers: "U1"), Line(Pended, modifiers: new[] { "U1", "TT" }) };

        Assert.Equal(new[] { same }, line.Duplicates(others));

        // The span from Day-1 to Day+3 encloses same's span of Day+1 to Day+2, so enclosure counts
        // as a duplicate too.
        var longer = Line(fromDays: -1, modifiers: new[] { "U1", "TT" });
        longer.ToDate = Day.AddDays(3);
        Assert.Equal(new[] { same }, longer.Duplicates(new[] { same }));
    }

    [Fact]
    public void Lines_denied_as_duplicates_are_left_out()
    {
        var kept = Line();
        var duplicate = Line();
        // The CD1 EOP code is what marks this otherwise identical line for removal by
        // NonDuplicate.
        duplicate.EopMessageCodes.Add("CD1");

        Assert.Equal(new[] { kept }, new[] { kept, duplicate }.NonDuplicate());
    }

    [Theory]
    [InlineData(-1, false)]
    [InlineData(0, true)]
    [InlineData(30, true)]
    [InlineData(31, false)]
    public void An_enrollment_is_active_from_its_active_date_to_its_closed_date(int days, bool active)
    {
        var enrollment = new Enrollment();
        enrollment.StatusList.Add(new EnrollmentStatus { Name = "Active", EffectiveDate = Day });
        // Active from Day and Closed at Day+30. The cases show offsets 0 to 30 inclusive as active
        // and 31 as not, so the closing date itself still counts.
        enrollment.StatusList.Add(new EnrollmentStatus { Name = "Closed", EffectiveDate = Day.AddDays(30) });

        Assert.Equal(active, new[] { enrollment }.Active(Day.AddDays(days)).Any());
    }

    [Fact]
    public void Payment_group_is_the_latest_assigned_by_the_date()
    {
        var enrollment = new Enrollment();
        enrollment.AssignedPaymentGroups.Add(new AssignedPaymentGroup { PaymentGroupName = "Dual", EffectiveDate = Day });
        enrollment.AssignedPaymentGroups.Add(new AssignedPaymentGroup { PaymentGroupName = "Medicaid", EffectiveDate = Day.AddMonths(-6) });

        // The group from six months back applies the day before Day, and Dual applies from Day
        // itself. Dual being added first shows that list order does not matter.
        Assert.Equal(("Medicaid", "Dual"), (enrollment.GetCurrentPaymentGroup(Day.AddDays(-1)), enrollment.GetCurrentPaymentGroup(Day)));
    }

    [Fact]
    public void Member_phones_and_name_show_what_is_filled_in()
    {
        var member = new Member { FirstName = "Ann", PreferredName = "Annie", LastName = "Lee", ExternalMemberId = "X9", Phone1 = "5551234567", Phone1Type = PhoneType.Mobile, Phone3 = "5550001111" };

        // Phone2 is empty and skipped. Ten digits format as (555) 123-4567.
        Assert.Equal(new[] { "5551234567", "5550001111" }, member.Phones().Select(p => p.Number));
        Assert.Equal("(555) 123-4567", member.Phones().First().NumberFormatted);
        // The name reads last, first, the preferred name in quotes, then the external id in
        // parentheses.
        Assert.Equal("Lee, Ann \"Annie\" (X9)", member.FormatFullNameLastFirstId());
    }

    [Theory]
    [InlineData(SubmissionStatus.NotSubmitted, true)]
    [InlineData(SubmissionStatus.Resubmit, true)]
    [InlineData(SubmissionStatus.Submitted, false)]
    [InlineData(SubmissionStatus.Accepted, false)]
    public void Care_statuses_waiting_or_sent_back_are_ready_to_submit(SubmissionStatus status, bool ready)
    {
        // Only NotSubmitted and Resubmit count as ready.
        Assert.Equal(ready, new CareStatus { SubmissionStatus = status }.IsReadyToSubmit());
    }

    [Fact]
    public void Current_care_status_reads_open_program_and_setting_unless_closed()
    {
        CareStatus Status(CareStatusType type, int days) => new() { Type = type, EffectiveDate = Day.AddDays(days), RecordChangeType = SubmissionRecordChangeType.Add };
        var open = Status(CareStatusType.Open, -10); open.OpenStatus = OpenStatus.Active;
        var program = Status(CareStatusType.Program, -10); program.ProgramStatus = ProgramStatus.LCM1;
        var setting = Status(CareStatusType.CareSetting, -10); setting.CareSettingStatus = CareSettingStatus.NursingHome;
        var close = Status(CareStatusType.Close, 5); close.CloseStatus = CloseStatus.Closed; close.CloseReason = CloseReason.Deceased;
        var statuses = new ObservableCollection<CareStatus> { open, program, setting, close };

        // At Day, the open, program and setting statuses from ten days earlier combine. From Day+5
        // the close status and its reason replace them.
        Assert.Equal("Active - LCM 1 - Nursing Home", statuses.GetCurrentCareStatusDisplay(Day));
        Assert.Equal("Closed - Deceased", statuses.GetCurrentCareStatusDisplay(Day.AddDays(5)));
    }

    [Fact]
    public void A_member_was_WAY_in_a_range_when_the_WAY_status_and_the_enrollment_began_inside_it()
    {
        var way = new CareStatus { Type = CareStatusType.Program, ProgramStatus = ProgramStatus.WAY, EffectiveDate = Day.AddDays(5), RecordChangeType = SubmissionRecordChangeType.Add };
        var enrollment = new Enrollment { BenefitPlan = new BenefitPlanInfo { Name = "MI Choice" }, CareStatuses = [way] };
        enrollment.StatusList.Add(new EnrollmentStatus { Name = "Active", EffectiveDate = Day.AddDays(3) });
        var member = new Member { Enrollments = [enrollment] };

        // The WAY status starts at Day+5 and the enrollment at Day+3. A range to Day+10 contains
        // both starts, while a range to Day+4 misses the WAY start.
        Assert.True(member.WasWAYDuringRange(Day, Day.AddDays(10)));
        Assert.False(member.WasWAYDuringRange(Day, Day.AddDays(4)));
    }

    [Fact]
    public void The_center_as_of_a_date_is_the_one_assigned_by_then()
    {
        var enrollment = new Enrollment { CenterAssignments = [new() { CenterName = "Northside", EffectiveDate = Day }, new() { CenterName = "Southside", EffectiveDate = Day.AddDays(30) }] };
        enrollment.StatusList.Add(new EnrollmentStatus { Name = "Active", EffectiveDate = Day });
        var member = new Member { Enrollments = [enrollment] };

        // Northside applies from Day and Southside from Day+30, so Day+10 and Day+40 fall on
        // either side of the switch.
        Assert.Equal(("Northside", "Southside"), (member.CurrentCenterName(Day.AddDays(10), true), member.CurrentCenterName(Day.AddDays(40), true)));
    }

    [Fact]
    public void Extra_monthly_hours_count_for_each_month_of_the_span()
    {
        var auth = new ServiceAuthorization
        {
            CodeRange = new CodeRange { UnitDefinition = UnitDefinition.Hour },
            Frequency = [new AuthorizationFrequency { Status = FrequencyStatus.Approved, EffectiveDate = new DateTime(2024, 1, 1), InputInterval = FrequencyInterval.Month,
                InputUnitDefinition = UnitDefinition.Hour, InputUnitCount = 10, InputUnitCountExtraHoursPerMonth = 2, CostPerUnit = 5 }]
        };

        var total = auth.TotalInSpan(new DateTime(2024, 1, 1), new DateTime(2024, 3, 31));

        // Ten hours plus two extra hours make 12 a month, so January to March gives 36 units at 5
        // each, a cost of 180.
        Assert.Equal((36M, 180M), (total.Units, total.Cost));
    }

    [Fact]
    public void A_monthly_frequency_changed_mid_month_keeps_the_months_before_the_change()
    {
        AuthorizationFrequency Monthly(DateTime from, decimal hours) => new() { Status = FrequencyStatus.Approved, EffectiveDate = from, InputInterval = FrequencyInterval.Month,
            InputUnitDefinition = UnitDefinition.Hour, InputUnitCount = hours, CostPerUnit = 5 };
        var auth = new ServiceAuthorization { CodeRange = new CodeRange { UnitDefinition = UnitDefinition.Hour }, Frequency = [Monthly(new(2024, 1, 1), 10), Monthly(new(2024, 3, 15), 20)] };

        // January and February keep 10 hours each, and March counts at the new 20 even though the
        // change starts on the 15th: 10 + 10 + 20 = 40.
        Assert.Equal(40M, auth.TotalInSpan(new DateTime(2024, 1, 1), new DateTime(2024, 3, 31)).Units);
    }
}

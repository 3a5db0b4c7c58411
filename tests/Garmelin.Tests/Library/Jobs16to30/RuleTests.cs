/*
 * Component tests written with xUnit and bUnit, covering the validation rules, edge cases and
 * error paths of the library's dialogs and pickers. Each test renders a component through helpers
 * of JobsContext, drives it by clicking, typing and choosing from lists, then checks both the
 * rendered markup and the records kept in the test store. Where a component finishes its work
 * asynchronously, the assertions are wrapped in WaitForAssertion or Eventually so they are
 * retried. The second class passes null to the JobsContext constructor and signs users in within
 * its own tests, so it can exercise loading that waits for sign-in.
 */
using System.Text.Json;
using AngleSharp.Dom;
using Bunit;
using Garmelin.Common;
using Garmelin.Components;
using Garmelin.Models;
using GarmelinApi;
using Microsoft.AspNetCore.Components;
using Xunit;

namespace Garmelin.Tests.Library.Jobs16to30;

// The rules L16–L30 rest on: their checks, branches and error paths.
public class RuleTests : JobsContext
{
    /// <summary>
    /// A second assignment with the same role on the same date is rejected, and only the first one
    /// is kept.
    /// </summary>
    [Fact]
    public void A_care_team_takes_one_assignment_per_role_and_date()
    {
        var member = Get<Member>("member-1001");
        var cut = Host<AssignedUserDialog>(p => p.Add(d => d.Enrollment, member.Enrollments[0]));
        // One add cycle: open a new row, type a prefix into the combo box and choose the matching
        // user, pick a role, then confirm. Each step looks its element up afresh through a lambda,
        // because the markup re-renders between steps.
        void Add(string typed, string user, string role)
        {
            Fire(() => Button(Window(cut, "Care Team"), "Add New"));
            Choose(() => cut.Find(".new-item .k-combobox"), typed, user);
            Pick(() => cut.Find(".new-item .k-dropdownlist"), role);
            Fire(() => Button(cut.Find(".new-item"), "Add"));
        }

        // The enrollment's master row is clicked first so that the Care Team window can be
        // reached.
        Fire(() => cut.Find("tr.k-master-row"));
        Add("Hel", "Helen Carter", "Social Worker");
        Assert.Empty(cut.FindAll("li.validation-message"));
        Add("Jam", "James Okafor", "Social Worker");
        Assert.Equal($"There is already a User assignment with a date of {DateTime.Today.ToShortDateString()} and role 'Social Worker'.", cut.Find("li.validation-message").TextContent);
        // Of the enrollment's assignments dated today, only the first user's remains.
        Assert.Equal(new[] { "appuser-1" }, member.Enrollments[0].AssignedUsers.Where(u => u.EffectiveDate == DateTime.Today).Select(u => u.User.Id));
    }

    /// <summary>
    /// Two centers are added with their default effective date, which is the same date for both.
    /// Save is then refused with the duplicate-date message, both rows stay in the grid, and the
    /// ChangeConfirmed callback never runs.
    /// </summary>
    [Fact]
    public void Center_assignments_on_one_date_are_refused_on_save()
    {
        var member = Get<Member>("member-1001");
        var saved = 0;
        var cut = Host<CenterAssignmentDialog>(p => p.AddCascadingValue(member).Add(d => d.Enrollment, member.Enrollments[0]).Add(d => d.ChangeConfirmed, () => saved++));
        var window = () => Window(cut, "Center Assignments");

        Fire(() => cut.Find(".stacked-field .link"));
        foreach (var center in new[] { "Northside Center", "Southside Center" })
        {
            Fire(() => Icon(window(), "plus"));
            Pick(() => window().QuerySelector(".k-dropdownlist"), center);
            Fire(() => Button(window(), "OK"));
        }
        Fire(() => Button(window(), "Save"));

        Assert.Equal("There are duplicate effective dates in the center assignment history.", Text(window().QuerySelector(".validation-message")));
        Assert.Equal(2, RowsOf(window()).Count);
        Assert.Equal(0, saved);
    }

    /// <summary>
    /// The collection starts with an Own Home situation dated today. Adding Assisted Living with
    /// the default date must fail twice over: on the shared date, and on the facility that this
    /// location requires.
    /// </summary>
    [Fact]
    public void A_living_situation_needs_a_facility_where_the_location_is_one_and_a_date_of_its_own()
    {
        var situations = new System.Collections.ObjectModel.ObservableCollection<LivingSituation>
            { new() { EffectiveDate = DateTime.Today, LivingSituationLocation = new() { Id = "livingsituationlocation-1", Name = "Own Home" } } };
        var changed = 0;
        var cut = Host<LivingSituationDialog>(p => p.Add(d => d.LivingSituations, situations).Add(d => d.Visible, true).Add(d => d.LivingSituationsChanged, _ => changed++));

        Fire(() => Button(Window(cut, "Living Situation"), "Add New"));
        Pick(() => Value(cut, "Location").QuerySelector(".k-dropdownlist"), "Assisted Living");
        Fire(() => Button(Window(cut, "Living Situation"), "OK"));

        Assert.Equal("Member already has a living situation effective for this date.", Value(cut, "Effective Date").QuerySelector("span").TextContent);
        Assert.Contains("invalid", Value(cut, "Facility").QuerySelector(".k-dropdownlist").ClassName);
        Assert.DoesNotContain("invalid", Value(cut, "Location").QuerySelector(".k-dropdownlist").ClassName);
        // Nothing is added to the collection and LivingSituationsChanged is not raised.
        Assert.Equal((1, 0), (situations.Count, changed));
    }

    /// <summary>
    /// Sequences start at 1 and 3, so the first diagnosis is primary. Moving it down swaps the two
    /// sequence numbers rather than renumbering them, and the swap is written to the store.
    /// </summary>
    [Fact]
    public void Moving_a_diagnosis_down_makes_the_next_one_primary_and_saves_the_order()
    {
        var (member, save) = Saving("member-1001");
        member.Diagnosis.Add(new Diagnosis { DiagnosisCode = new() { Code = "I10", Description = "Essential (primary) hypertension" }, Sequence = 1, Status = DiagnosisStatus.Present });
        member.Diagnosis.Add(new Diagnosis { DiagnosisCode = new() { Code = "E119", Description = "Type 2 diabetes mellitus without complications" }, Sequence = 3, Status = DiagnosisStatus.Present });
        var cut = Host<DiagnosisGrid>(p => p.Add(d => d.Diagnoses, member.Diagnosis).Add(d => d.ChangeConfirmed, save));
        List<string> Shown() => RowsOf(cut.Find(".k-grid")).Select(r => string.Join(" ", Cells(r).Take(3)).Trim()).ToList();

        // Codes are stored without a dot, e.g. E119, and shown with one, e.g. E11.9. The primary
        // row carries the word Primary in its third cell.
        Assert.Equal(new[] { "I10 Essential (primary) hypertension Primary", "E11.9 Type 2 diabetes mellitus without complications" }, Shown());
        Fire(() => Icon(RowsOf(cut.Find(".k-grid"))[0], "arrow-down"));

        cut.WaitForAssertion(() => Assert.Equal(new[] { "E11.9 Type 2 diabetes mellitus without complications Primary", "I10 Essential (primary) hypertension" }, Shown()));
        // Stored reads the persisted member, so this checks the saved order and not just the
        // in-memory one.
        Assert.Equal(new[] { ("E119", 1), ("I10", 3) }, Stored<Member>("member-1001").Diagnosis.OrderBy(d => d.Sequence).Select(d => (d.DiagnosisCode.Code, d.Sequence)));
    }

    /// <summary>
    /// The summary first shows only months with a balance. Clearing the checkbox adds the settled
    /// month as the first row with zero amounts. The footer totals, 1250 and 150 in currency
    /// format, are the same in both views because they cover every month.
    /// </summary>
    [Fact]
    public void Monthly_balance_summaries_hide_settled_months_until_asked_and_total_every_month()
    {
        var member = Get<Member>("member-1001");
        var cut = Host<MemberMonthlyBalanceDialog>(p => p.AddCascadingValue(member).Add(d => d.BenefitPlanId, "benefitplan-1"));
        var summary = () => Window(cut, "Monthly Balances").QuerySelector(".k-grid");

        Fire(() => cut.Find("div.link"));
        cut.WaitForAssertion(() => Assert.Equal(new[] { "5/2026" }, RowsOf(summary()).Select(r => Cells(r)[0])));
        Fire(() => cut.Find("#showNonZeroBalancesOnlyCheckbox"), e => e.ChangeAsync(new() { Value = false }));

        cut.WaitForAssertion(() => Assert.Equal(new[] { "6/2026", $"{0m:C}", $"{0m:C}" }, Cells(RowsOf(summary())[0])));
        Assert.Equal(new[] { "", $"{1250m:C}", $"{150m:C}" }, summary().QuerySelectorAll("tfoot td").Select(c => c.TextContent));
    }

    /// <summary>
    /// Saving without a service marks the service combo box invalid. The store keeps its seven
    /// authorizations and the dialog window stays open.
    /// </summary>
    [Fact]
    public void A_service_authorization_without_a_service_is_not_saved()
    {
        var cut = Host<ServiceAuthNewDialog>(p => p.AddCascadingValue(Get<Member>("member-1001")));

        Fire(() => Button(cut, "New Service Auth"));
        // No provider link is rendered before a service is picked.
        Assert.Empty(Value(cut, "Provider").QuerySelectorAll(".fake-link"));
        Fire(() => Button(Window(cut, "New Service Auth"), "Save"));

        Assert.Contains("k-state-invalid", Value(cut, "Service").QuerySelector(".k-combobox").ClassName);
        Assert.Equal(7, Store.All("ServiceAuthorization").Count);
        Assert.Single(cut.FindAll(".k-window"));
    }

    /// <summary>
    /// The member's earlier linked authorization is still offered, right after "No Auth". Choosing
    /// "No Auth" and saving resets the link text to "Select" and raises AuthorizationChanged
    /// exactly once, with null.
    /// </summary>
    [Fact]
    public void An_earlier_linked_authorization_stays_selectable_and_no_auth_unlinks_it()
    {
        var linked = new AuthorizationInfo("authorization-401") { AuthorizationNumber = "P-40101" };
        var changes = new List<AuthorizationInfo>();
        var cut = Host<AuthorizationSelect>(p => p.Add(a => a.MemberId, "member-1002").Add(a => a.Authorization, linked).Add(a => a.AuthorizationChanged, a => changes.Add(a)));

        Fire(() => cut.Find(".fake-link"));
        Fire(() => Window(cut, "Select Authorization").QuerySelector(".k-dropdownlist button"));
        Assert.Equal(new[] { "No Auth", "[P-40101] Home Care, Transportation", "[P-30101] Home Care" }, cut.FindAll(".k-list-ul li").Take(3).Select(li => (li.QuerySelector("strong") ?? li).TextContent.Trim()));
        Fire(() => cut.FindAll(".k-list-ul li").First());
        Fire(() => Icon(Window(cut, "Select Authorization"), "save"));

        cut.WaitForAssertion(() => Assert.Equal("Select", cut.Find(".fake-link").TextContent));
        Assert.Null(changes.Single());
    }

    /// <summary>
    /// Voiding an accepted submission marks its encounter void and sets the submission to resubmit,
    /// with frequency code 8. Excluding a pending or an accepted submission sets it to Excluded
    /// without voiding the encounter.
    /// </summary>
    [Fact]
    public void Voiding_an_accepted_encounter_resubmits_it_and_excluding_a_pending_or_accepted_one_excludes_it()
    {
        EncounterSubmission Submission(Edi837SubmissionStatus status, bool accepted)
        {
            var s = new EncounterSubmission
            {
                Status = status, IsAccepted = accepted,
                Encounter = new Encounter { MemberFirstName = "Walter", MemberLastName = "Briggs", ExternalMemberId = "M1002", ClaimType = ClaimType.Professional, EncounterLines = [] }
            };
            // The submission is saved to the store as JSON so the dialog works on a stored record,
            // and the returned key becomes its Id.
            s.Id = Store.Put("EncounterSubmission", Js.Obj(s));
            return s;
        }
        void Confirm(EncounterSubmission s, string button, string question)
        {
            var cut = Host<EncounterSubmissionDialog>(p => p.Add(d => d.EncounterSubmission, s));
            // Start clicks without waiting for the handler, since the handler stops at the
            // confirmation dialog until OK is pressed.
            Start(() => Button(cut, button));
            cut.WaitForAssertion(() => Assert.Equal(question, cut.Find(".k-dialog .k-window-content").TextContent));
            Fire(() => Button(cut.Find(".k-dialog"), "OK"));
        }
        var (accepted, pending, acceptedToExclude) = (Submission(Edi837SubmissionStatus.Submitted, true), Submission(Edi837SubmissionStatus.Pending, false),
            Submission(Edi837SubmissionStatus.Accepted, true));

        Confirm(accepted, "Void", "This Encounter will be voided, but the linked Claim/Note must be manually voided. Do you want to continue?");
        Confirm(pending, "Exclude", "Are you sure you want to exclude this encounter?");
        Confirm(acceptedToExclude, "Exclude", "Are you sure you want to exclude this encounter?");

        // Each lambda throws until the stored submission reaches the expected status, so
        // Eventually retries until the dialog's save has landed.
        var (voided, excluded) = (Eventually(() => Stored<EncounterSubmission>(accepted.Id) is { Status: Edi837SubmissionStatus.ToResubmit } v ? v : throw new Exception()),
            Eventually(() => Stored<EncounterSubmission>(pending.Id) is { Status: Edi837SubmissionStatus.Excluded } v ? v : throw new Exception()));
        var excludedAccepted = Eventually(() => Stored<EncounterSubmission>(acceptedToExclude.Id) is { Status: not Edi837SubmissionStatus.Accepted } v ? v : throw new Exception());
        Assert.Equal((true, false), (voided.Encounter.Void, excluded.Encounter.Void));
        Assert.Equal((Edi837SubmissionStatus.Excluded, false), (excludedAccepted.Status, excludedAccepted.Encounter.Void));
        Assert.Equal("8", voided.MapFrequencyCode());
    }

    /// <summary>
    /// An institutional encounter with no admitting diagnosis takes one from the All Codes search.
    /// The code is shown with a dot and stored without it.
    /// </summary>
    [Fact]
    public void An_institutional_encounter_takes_an_admitting_diagnosis_it_had_none_of()
    {
        var submission = new EncounterSubmission
        {
            Status = Edi837SubmissionStatus.Pending,
            Encounter = new Encounter { ClaimType = ClaimType.Institutional, InstitutionalFields = new(), EncounterLines = [] }
        };
        var cut = Host<EncounterSubmissionDialog>(p => p.Add(d => d.EncounterSubmission, submission));

        Fire(() => Value(cut, "Admitting Diagnosis").QuerySelector(".fake-link"));
        Fire(() => cut.FindAll(".k-window li.k-tabstrip-item").Single(t => t.TextContent.Trim() == "All Codes"));
        Type(() => Window(cut, "Select Diagnosis Code").QuerySelector(".k-grid-toolbar input"), "unsteadiness");
        cut.WaitForAssertion(() => Assert.Single(RowsOf(Window(cut, "Select Diagnosis Code"))));
        Fire(() => RowsOf(Window(cut, "Select Diagnosis Code")).Single());

        cut.WaitForAssertion(() => Assert.Equal("R26.81 - Unsteadiness on feet", Text(Value(cut, "Admitting Diagnosis"))));
        Assert.Equal("R2681", submission.Encounter.InstitutionalFields.AdmittingDiagnosis.DiagnosisCodeInfo.Code);
    }

    /// <summary>
    /// A professional line with no diagnosis makes Save show a two-line invalid message. Nothing
    /// reaches the store, and the submission never receives an Id.
    /// </summary>
    [Fact]
    public void An_encounter_line_without_a_diagnosis_keeps_the_submission_from_being_saved()
    {
        var submission = new EncounterSubmission
        {
            Status = Edi837SubmissionStatus.Pending,
            Encounter = new Encounter { ClaimType = ClaimType.Professional, EncounterLines = [new() { Sequence = 1, ProcedureCode = "T1019", Units = 4 }] }
        };
        var cut = Host<EncounterSubmissionDialog>(p => p.Add(d => d.EncounterSubmission, submission));

        Start(() => Button(cut, "Save"));

        cut.WaitForAssertion(() => Assert.Equal($"Encounter is invalid.{Environment.NewLine}Encounter lines missing diagnosis.", cut.Find(".k-dialog .k-window-content").TextContent));
        Fire(() => Button(cut.Find(".k-dialog"), "OK"));
        Assert.Empty(Store.All("EncounterSubmission"));
        Assert.Null(submission.Id);
    }

    /// <summary>
    /// A RedirectException raised while rendering the child is turned into a JS "redirect" call
    /// with the thrown target, plus a "Redirecting..." placeholder. No ClientLogEvent request is
    /// sent for it.
    /// </summary>
    [Fact]
    public void A_redirect_thrown_inside_the_error_boundary_sends_the_browser_away_and_is_not_logged()
    {
        var requests = RecordRequests();
        var cut = Host<CustomErrorBoundary>(p => p.AddChildContent<SignedOut>());

        cut.WaitForAssertion(() => Assert.Equal("Redirecting...", cut.FindComponent<CustomErrorBoundary>().Markup.Trim()));
        Assert.Equal("logout", JSInterop.Invocations["redirect"].Single().Arguments[0]);
        Assert.DoesNotContain(requests, r => r.Contains("ClientLogEvent"));
    }

    /// <summary>
    /// The nav item renders no link until State.InitAsync has loaded the permissions. InitAsync
    /// runs on the renderer's dispatcher, and the test blocks until it finishes.
    /// </summary>
    [Fact]
    public void A_nav_item_appears_once_the_permissions_are_loaded()
    {
        var cut = Render<MNavItem>(p => p.Add(n => n.Href, "claims").Add(n => n.Text, "Claims").Add(n => n.Area, SecureArea.Claim).Add(n => n.Access, AccessLevel.Read));

        Assert.Empty(cut.FindAll("a"));
        cut.InvokeAsync(() => State.InitAsync()).GetAwaiter().GetResult();

        cut.WaitForAssertion(() => Assert.Equal("Claims", cut.Find("a.nav-link[href=claims]").TextContent));
    }

    /// <summary>
    /// A JSON array of objects becomes one table, with headers from the first object's keys and one
    /// row per element. A scalar is printed as text inside a pre element.
    /// </summary>
    [Fact]
    public void Json_lists_are_shown_as_one_table_and_plain_values_as_text()
    {
        var list = Host<JsonDisplay>(p => p.Add(j => j.JsonContent, """[{"code":"I10","primary":true},{"code":"E119","primary":false}]"""));
        var plain = Host<JsonDisplay>(p => p.Add(j => j.JsonContent, "42"));

        Assert.Equal(new[] { "code", "primary" }, list.FindAll("th").Select(h => h.TextContent));
        Assert.Equal(new[] { "I10 True", "E119 False" }, list.FindAll("tbody tr").Select(r => string.Join(" ", Cells(r))));
        Assert.Equal("42", plain.Find("pre").TextContent);
    }

    /// <summary>
    /// The picker lists only the rendering providers that belong to the given billing provider,
    /// read from the grid's second column.
    /// </summary>
    [Fact]
    public void L3_the_rendering_provider_picker_lists_only_the_billing_providers_providers()
    {
        var select = Host<ProviderSelect>(p => p.Add(s => s.BillingProvider, new BillingProviderInfo { Id = "billingprovider-100", Name = "Sunrise Home Care" }));

        Fire(() => select.Find(".fake-link"));
        select.WaitForAssertion(() => Assert.Equal(new[] { "Sunrise Home Care - Chicago", "Sunrise Home Care - Respite Team" },
            RowsOf(select.Find(".k-grid")).Select(r => Cells(r)[1])));
    }

    /// <summary>A page that finds the session over and sends the user to sign out.</summary>
    public class SignedOut : ComponentBase
    {
        protected override void OnInitialized() => throw new RedirectException("logout");
    }
}

// The library host before anyone signs in.
public class SignedOutRuleTests() : JobsContext(null)
{
    /// <summary>
    /// The child content renders before anyone signs in, while security stays unloaded. Signing in
    /// then triggers the load without a further call from the test.
    /// </summary>
    [Fact]
    public void The_initial_data_loader_waits_for_the_sign_in_and_then_loads_the_state()
    {
        var cut = Render<InitialDataLoader>(p => p.AddChildContent("<p>Welcome</p>"));

        Assert.Equal("Welcome", cut.Find("p").TextContent);
        Assert.False(State.SecurityIsLoaded());
        SignIn(Helen);

        Assert.True(Eventually(() => State.SecurityIsLoaded() ? true : throw new Exception("not yet")));
        Assert.True(State.HasPermission(SecureArea.Member, AccessLevel.Read));
    }

    /// <summary>
    /// The first user's roles grant Administration and the second's do not, while both get write
    /// access to members. Init runs after SignIn so that the permissions come from that user.
    /// </summary>
    [Theory]
    [InlineData(Helen, true)]
    [InlineData(James, false)]
    public void S1_permissions_are_the_signed_in_staff_users_roles(string email, bool administration)
    {
        SignIn(email);
        Init();
        var item = Render<MNavItem>(p => p.Add(n => n.Href, "admin").Add(n => n.Text, "Administration")
            .Add(n => n.Area, SecureArea.Administration).Add(n => n.Access, AccessLevel.Read));

        Assert.Equal(administration, item.FindAll("a").Any());
        Assert.True(State.HasPermission(SecureArea.Member, AccessLevel.Write));
    }
}

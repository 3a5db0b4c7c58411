/*
 * Drives library dialogs, grids and pickers end to end. Each test hosts one component, acts on it
 * through the rendered markup (clicks, typed text, list picks) and then checks both what renders
 * and what the store holds. Several edit tests take a member and a save callback from Saving, wire
 * the callback to the dialog's confirm event, and read the record back with Stored once the window
 * closes. Checks that follow a save or a load use WaitForAssertion or Eventually, because the
 * markup changes only after the awaited call completes.
 */
using AngleSharp.Dom;
using Bunit;
using Garmelin.Components;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using System.Text.Json;
using GarmelinApi;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using Xunit;

namespace Garmelin.Tests.Library.Jobs16to30;

// L16–L30 as a host renders them, signed in as Helen (staff, every area), against the stand-in API in-process.
public class JobTests : JobsContext
{
    [Fact]
    public void L16_the_care_team_gets_a_new_care_manager_saved_with_the_enrollment()
    {
        // After the dialog confirms, the member is read back with Stored to check what the save
        // wrote.
        var (member, save) = Saving("member-1001");
        var cut = Host<AssignedUserDialog>(p => p.Add(d => d.Enrollment, member.Enrollments[0]).Add(d => d.ChangeConfirmed, save));
        // Each grid row as its cells joined by " / ", for example "Helen Carter RN / Care
        // Manager".
        List<string> Team() => RowsOf(cut.Find(".k-grid")).Select(r => string.Join(" / ", Cells(r))).ToList();

        Assert.Equal(new[] { "Helen Carter RN / Care Manager", "James Okafor Social Worker / Social Worker" }, Team());
        // Clicking the team row opens the Care Team window, where assignments are edited.
        Fire(() => cut.Find("tr.k-master-row"));
        Fire(() => Button(Window(cut, "Care Team"), "Add New"));
        // Typing Jam narrows the user combo box so James Okafor can be chosen; the role is then
        // picked from the drop-down.
        Choose(() => cut.Find(".new-item .k-combobox"), "Jam", "James Okafor");
        Pick(() => cut.Find(".new-item .k-dropdownlist"), "Care Manager");
        Fire(() => Button(cut.Find(".new-item"), "Add"));
        // The new assignment is the row dated today (MM/dd/yyyy), and it must name James.
        Assert.Contains("James Okafor", RowsOf(Window(cut, "Care Team")).Select(Text).First(r => r.Contains(DateTime.Today.ToString("MM/dd/yyyy"))));
        Fire(() => Button(Window(cut, "Care Team"), "Save"));

        // Save closes the window once the change is confirmed; the later checks wait for that.
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".k-window")));
        // James now fills both roles and Helen's row is gone. Order() sorts the rows because the
        // test does not fix their on-screen order.
        Assert.Equal(new[] { "James Okafor Social Worker / Care Manager", "James Okafor Social Worker / Social Worker" }, Team().Order());
        // Exactly one stored assignment is dated today: appuser-2 as Care Manager.
        var added = Stored<Member>("member-1001").Enrollments[0].AssignedUsers.Single(u => u.EffectiveDate == DateTime.Today);
        Assert.Equal(("appuser-2", "Care Manager"), (added.User.Id, added.Role));
    }

    [Fact]
    public void L17_a_payment_group_is_assigned_and_shows_as_the_current_one()
    {
        var (member, save) = Saving("member-1001");
        var cut = Host<PaymentGroupDialog>(p => p.Add(d => d.Enrollment, member.Enrollments[0]).Add(d => d.ChangeConfirmed, save));

        // With no group assigned, the link reads Set Payment Group; after saving it shows the
        // group's name.
        Assert.Equal("Set Payment Group", cut.Find("div.link").TextContent);
        Fire(() => cut.Find("div.link"));
        Pick(() => cut.Find(".new-item .k-dropdownlist"), "Enhanced Rate");
        Fire(() => Button(cut.Find(".new-item"), "Add"));
        Fire(() => Button(Window(cut, "Payment Group"), "Save"));

        cut.WaitForAssertion(() => Assert.Equal("Enhanced Rate", cut.Find("div.link").TextContent));
        // Single() expects exactly one stored group, the one just added, effective today.
        var group = Stored<Member>("member-1001").Enrollments[0].AssignedPaymentGroups.Single();
        Assert.Equal(("Enhanced Rate", DateTime.Today), (group.PaymentGroupName, group.EffectiveDate));
    }

    [Fact]
    public void L18_a_center_and_its_days_are_assigned_and_saved()
    {
        var (member, save) = Saving("member-1001");
        // The dialog also takes the member as a cascading value, not only the enrollment.
        var cut = Host<CenterAssignmentDialog>(p => p.AddCascadingValue(member).Add(d => d.Enrollment, member.Enrollments[0]).Add(d => d.ChangeConfirmed, save));
        // Field reads the text shown beside a label; Link finds the clickable link inside that
        // value.
        string Field(string label) => Text(Value(cut, label));
        IElement Link(string label) => Value(cut, label).QuerySelector(".link");

        // Both fields read None before anything is assigned.
        Assert.Equal(new[] { "None", "None" }, new[] { Field("Assigned Center"), Field("Center Days") });
        Fire(() => Link("Assigned Center"));
        // In the Center Assignments window, the plus icon starts a new row, OK accepts it and Save
        // confirms the whole change.
        Fire(() => Icon(Window(cut, "Center Assignments"), "plus"));
        Pick(() => Window(cut, "Center Assignments").QuerySelector(".k-dropdownlist"), "Northside Center");
        Fire(() => Button(Window(cut, "Center Assignments"), "OK"));
        Fire(() => Button(Window(cut, "Center Assignments"), "Save"));
        Fire(() => Link("Center Days"));
        // Monday's row holds two inputs: [0] is the start time and [1] the end time. Each lambda
        // finds the row afresh when it is called.
        Type(() => cut.FindAll(".k-window .row").First(r => r.TextContent.Contains("Monday")).QuerySelectorAll("input")[0], "09:00");
        Type(() => cut.FindAll(".k-window .row").First(r => r.TextContent.Contains("Monday")).QuerySelectorAll("input")[1], "15:00");
        Fire(() => Button(Window(cut, "Center Days"), "Save"));

        cut.WaitForAssertion(() => Assert.Equal("Northside Center", Field("Assigned Center")));
        // The summary uses the current culture's h:mm tt, so it is built from Today plus 9 and 15
        // hours, for example "MON 9:00 AM - 3:00 PM" under en-US.
        Assert.Equal($"MON {DateTime.Today.AddHours(9):h:mm tt} - {DateTime.Today.AddHours(15):h:mm tt}", Field("Center Days"));
        var enrollment = Stored<Member>("member-1001").Enrollments[0];
        // The stored center is effective today, and the one center day keeps 09:00 and 15:00 as
        // TimeSpans, with EndTime nullable.
        Assert.Equal(("Northside Center", DateTime.Today), (enrollment.CenterAssignments.Single().CenterName, enrollment.CenterAssignments.Single().EffectiveDate));
        Assert.Equal((DayOfWeek.Monday, TimeSpan.FromHours(9), TimeSpan.FromHours(15)), enrollment.CenterDays.Select(d => (d.DayOfWeek, d.StartTime, d.EndTime.Value)).Single());
    }

    [Fact]
    public void L19_a_living_situation_in_a_facility_is_added_with_a_note_and_saved()
    {
        var (member, save) = Saving("member-1001");
        // LivingSituationsChanged writes the edited list back onto the member, so the save
        // callback stores it.
        var cut = Host<LivingSituationDialog>(p => p.Add(d => d.LivingSituations, member.LivingSituations).Add(d => d.Visible, true)
            .Add(d => d.LivingSituationsChanged, s => member.LivingSituations = s).Add(d => d.ChangeConfirmed, save));

        // The grid shows its empty message before anything is added.
        Assert.Contains("No records available.", Window(cut, "Living Situation").TextContent);
        Fire(() => Button(Window(cut, "Living Situation"), "Add New"));
        // The Facility picker stays disabled until a Location is chosen, so Location is picked
        // first.
        Assert.True(Value(cut, "Facility").QuerySelector("button").HasAttribute("disabled"));
        Pick(() => Value(cut, "Location").QuerySelector(".k-dropdownlist"), "Assisted Living");
        Pick(() => Value(cut, "Facility").QuerySelector(".k-dropdownlist"), "Maple Grove Assisted Living");
        Type(() => Value(cut, "Note").QuerySelector("textarea"), "Moved in after a fall");
        Fire(() => Button(Window(cut, "Living Situation"), "OK"));
        // The row's first two cells are "Location - Facility" and today's date as MM/dd/yyyy.
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Assisted Living - Maple Grove Assisted Living", DateTime.Today.ToString("MM/dd/yyyy") },
            Cells(RowsOf(Window(cut, "Living Situation")).Single()).Take(2)));
        // The note is not a column: it appears as the title (tooltip) of a span in the row.
        Assert.Equal("Moved in after a fall", cut.Find("tr.k-master-row span[title]").GetAttribute("title"));
        Fire(() => Button(Window(cut, "Living Situation"), "Save"));

        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".k-window")));
        var stored = Stored<Member>("member-1001").LivingSituations.Single();
        // The picks are stored as ids: Assisted Living as livingsituationlocation-2, Maple Grove
        // as facility-1.
        Assert.Equal(("livingsituationlocation-2", "facility-1", "Moved in after a fall", DateTime.Today),
            (stored.LivingSituationLocation.Id, stored.Facility.Id, stored.Note, stored.EffectiveDate));
    }

    [Fact]
    public void L20_the_emergency_backup_plan_is_written_and_shown()
    {
        // No save callback here, so the check reads the BackupPlan collection from the store
        // directly.
        var member = Get<Member>("member-1001");
        var cut = Host<BackupPlanDisplay>(p => p.AddCascadingValue(member));

        // Waits for the display to load; the evacuation plan starts blank.
        cut.WaitForAssertion(() => Assert.Equal("", Text(Value(cut, "Evacuation Plan"))));
        Fire(() => Icon(cut.Find(".card"), "pencil"));
        // The date is typed as yyyy-MM-dd; the display later shows it as the culture's short date,
        // under the label Emergency Plan Review Date.
        Type(() => Value(cut, "Last Review Date").QuerySelector("input"), "2026-06-01");
        Type(() => Value(cut, "Evacuation Plan").QuerySelector("input"), "Neighbor drives her to her daughter's home");
        Pick(() => Value(cut, "Advanced Directive").QuerySelector(".k-dropdownlist"), "Yes");
        // The power-backup text box appears only once Yes is pressed for medical equipment that
        // needs power.
        Assert.Empty(Value(cut, "Medical Equipment Requires Power").QuerySelectorAll("input"));
        Fire(() => Button(Value(cut, "Medical Equipment Requires Power"), "Yes"));
        Type(() => Value(cut, "Medical Equipment Requires Power").QuerySelector("input"), "Battery pack for the oxygen concentrator");
        Fire(() => Icon(Window(cut, "Medical"), "save"));

        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".k-window")));
        // The boolean shows as True, and the typed backup text shows under Power Backup System.
        Assert.Equal(new[] { new DateTime(2026, 6, 1).ToShortDateString(), "Neighbor drives her to her daughter's home", "Yes", "True", "Battery pack for the oxygen concentrator" },
            new[] { "Emergency Plan Review Date", "Evacuation Plan", "Advanced Directive", "Medical Equipment Requires Power", "Power Backup System" }.Select(l => Text(Value(cut, l))));
        // Single() requires exactly one stored BackupPlan, owned by member-1001.
        var plan = Store.All("BackupPlan").Single().Deserialize<BackupPlan>(Js.Web);
        Assert.Equal(("member-1001", "Yes", true, new DateTime(2026, 6, 1)), (plan.Member.Id, plan.AdvancedDirective, plan.MedicalEquipmentRequiresPower, plan.LastReviewDate));
    }

    [Fact]
    public void L21_a_diagnosis_found_among_all_codes_is_added_to_the_member()
    {
        var (member, save) = Saving("member-1001");
        var cut = Host<DiagnosisGrid>(p => p.Add(d => d.Diagnoses, member.Diagnosis).Add(d => d.ChangeConfirmed, save));

        // Plus in the card header starts a new diagnosis, and Code's link opens the code picker.
        Fire(() => Icon(cut.Find(".card-header"), "plus"));
        Fire(() => Value(cut, "Code").QuerySelector(".fake-link"));
        // The search below runs in the All Codes tab, so this tab is opened first.
        Fire(() => cut.FindAll(".k-window li.k-tabstrip-item").Single(t => t.TextContent.Trim() == "All Codes"));
        // Typing in the grid toolbar's search box narrows the list to the one matching code.
        Type(() => Window(cut, "Select Diagnosis Code").QuerySelector(".k-grid-toolbar input"), "unsteadiness");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "R26.81", "Unsteadiness on feet" }, Cells(RowsOf(Window(cut, "Select Diagnosis Code")).Single())));
        Fire(() => RowsOf(Window(cut, "Select Diagnosis Code")).Single());
        // Clicking the row fills Code as "code - description".
        cut.WaitForAssertion(() => Assert.Equal("R26.81 - Unsteadiness on feet", Text(Value(cut, "Code"))));
        Type(() => Value(cut, "Onset").QuerySelector("input"), "2026-03-15");
        Fire(() => Icon(Window(cut, "Diagnosis"), "save"));

        // The grid row reads: code, description, Primary, Present and the onset date as
        // MM/dd/yyyy.
        cut.WaitForAssertion(() => Assert.Equal(new[] { "R26.81", "Unsteadiness on feet", "Primary", "Present", "03/15/2026" }, Cells(RowsOf(cut.Find(".k-grid")).Single()).Take(5)));
        var stored = Stored<Member>("member-1001").Diagnosis.Single();
        // The code is stored without its dot (R2681), though it is shown as R26.81.
        Assert.Equal(("R2681", DiagnosisStatus.Present, new DateTime(2026, 3, 15)), (stored.DiagnosisCode.Code, stored.Status, stored.OnsetDate));
    }

    [Fact]
    public void L22_addresses_are_listed_by_status_and_a_deleted_one_leaves_the_member()
    {
        var (member, save) = Saving("member-1001");
        // A 2015 home address is added next to the member's 2020 one, giving one Historical and
        // one Current group.
        member.Addresses.Add(new Address { Type = Address.AddressType.Home, Address1 = "77 W Elm St", City = "Chicago", State = "IL", Zip = "606101234", County = "Cook", EffectiveDate = new(2015, 4, 1) });
        // OnDelete removes the address from the member and returns the save callback's result as
        // the handler's task.
        var cut = Host<AddressGrid>(p => p.Add(g => g.Addresses, new EffectiveDateCollection<Address>(member.Addresses)).Add(g => g.Title, "Home")
            .Add(g => g.OnDelete, a => { member.Addresses.Remove(a); return save(); }));

        Assert.Equal(new[] { "Historical", "Current" }, cut.FindAll("tr.k-grouping-row").Select(Text));
        // A nine-digit zip shows as ZIP+4 (606101234 becomes 60610-1234), while a five-digit one
        // is unchanged. Cells are joined by spaces and trimmed.
        Assert.Equal(new[] { "77 W Elm St Chicago, IL 60610-1234 Cook County 04/01/2015", "2217 N Kedzie Ave Chicago, IL 60647 Cook County 01/01/2020" },
            RowsOf(cut.Find(".k-grid")).Select(r => string.Join(" ", Cells(r)).Trim()));
        // Row 0 is the 2015 address.
        Fire(() => RowsOf(cut.Find(".k-grid"))[0].QuerySelector("button.k-grid-delete"));

        // Only the Current group remains, and the stored member keeps only the Kedzie address.
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Current" }, cut.FindAll("tr.k-grouping-row").Select(Text)));
        Assert.Equal("2217 N Kedzie Ave", Stored<Member>("member-1001").Addresses.Single().Address1);
    }

    [Fact]
    public void L23_balances_are_totalled_by_payment_source_and_a_payment_added_to_a_month_changes_the_totals()
    {
        var member = Get<Member>("member-1001");
        // Amounts use the current culture's currency format (:C), so the expected strings are
        // built the same way.
        var cut = Host<MemberMonthlyBalanceDialog>(p => p.AddCascadingValue(member).Add(d => d.BenefitPlanId, "benefitplan-1"));

        // Reads each payment source and its total from the link's columns, for example "Medicaid
        // $1,250.00 Private Pay $150.00" under en-US.
        string Totals() => string.Join(" ", cut.FindAll("div.link .col").Select(c => c.TextContent));
        cut.WaitForAssertion(() => Assert.Equal($"Medicaid {1250m:C} Private Pay {150m:C}", Totals()));
        Fire(() => cut.Find("div.link"));
        var summary = () => Window(cut, "Monthly Balances").QuerySelector(".k-grid");
        // The summary has one row per month (5/2026) and one column per payment source.
        cut.WaitForAssertion(() => Assert.Equal(new[] { "5/2026", $"{1250m:C}", $"{150m:C}" }, Cells(RowsOf(summary()).Single())));
        Assert.Equal(new[] { "Month", "Medicaid", "Private Pay" }, summary().QuerySelectorAll("th").Select(h => h.TextContent));
        // Children[1] is the Medicaid cell; its link opens that source's balance for the month.
        Fire(() => RowsOf(summary()).Single().Children[1].QuerySelector(".link"));
        var balance = () => Window(cut, "Monthly Balance");
        // The balance has one Projected line of 1250 for 5-2026.
        cut.WaitForAssertion(() => Assert.Equal(new[] { "5-2026", "", "Projected", "", $"{1250m:C}" }, Cells(RowsOf(balance()).Single()).Take(5)));
        Assert.Equal("Medicaid", Text(Value(cut, "Payment Source")));
        Fire(() => Button(balance(), "New"));
        // A -1000 adjustment with a note is added as a second line.
        Type(() => balance().QuerySelector(".new-item .k-numerictextbox input"), "-1000");
        Type(() => balance().QuerySelector(".new-item input.k-textbox"), "State rate correction");
        Fire(() => Button(balance(), "Add"));
        Assert.Equal(new[] { $"{1250m:C}", $"{-1000m:C}" }, RowsOf(balance()).Select(r => Cells(r)[4]));
        Fire(() => Icon(balance(), "save"));

        // After saving, the Medicaid total is 1250 + (-1000) = 250, in both the link and the
        // summary; Private Pay stays 150.
        cut.WaitForAssertion(() => Assert.Equal($"Medicaid {250m:C} Private Pay {150m:C}", Totals()));
        Assert.Equal(new[] { "5/2026", $"{250m:C}", $"{150m:C}" }, Cells(RowsOf(summary()).Single()));
        // The new payment is the last capitated payment on monthlybalance-1, stored as an
        // Adjustment.
        var payment = Stored<MonthlyBalance>("monthlybalance-1").CapitatedPayments.Last();
        Assert.Equal((PaymentType.Adjustment, -1000m, "State rate correction"), (payment.PaymentType, payment.Amount, payment.Note));
    }

    [Fact]
    public void L24_a_service_authorization_is_created_with_a_contracted_provider_and_its_rate()
    {
        var member = Get<Member>("member-1001");
        var created = 0;
        // created counts the raises of NewAuthCreatedCallback; the same dialog is reused for a
        // second authorization below.
        var cut = Host<ServiceAuthNewDialog>(p => p.AddCascadingValue(member).Add(d => d.NewAuthCreatedCallback, () => created++));

        Fire(() => Button(cut, "New Service Auth"));
        // The member's plan, HCBS Waiver, is already filled in.
        Assert.Equal("HCBS Waiver", Value(cut, "Member / Plan").QuerySelector(".k-input-value-text").TextContent);
        // Typing Personal narrows the services so Personal Care (T1019) can be chosen; the
        // provider window's title then names that service.
        Choose(() => Value(cut, "Service").QuerySelector(".k-combobox"), "Personal", "Personal Care (T1019)");
        Fire(() => Value(cut, "Provider").QuerySelector(".fake-link"));
        var providers = () => RowsOf(Window(cut, "Select Provider for Personal Care (T1019)"));
        // Two providers are offered with their rates per unit. Empty cells are dropped before
        // joining, for example "301 Sunrise Home Care - Chicago Cook $6.40/unit".
        cut.WaitForAssertion(() => Assert.Equal(new[] { $"301 Sunrise Home Care - Chicago Cook {6.40m:C}/unit", $"302 Sunrise Home Care - Respite Team Cook,Lake {6.10m:C}/unit" },
            providers().Select(r => string.Join(" ", Cells(r).Where(c => c != "")))));
        // Row 1 is provider 302, whose 6.10 rate becomes the frequency's cost per unit.
        Fire(() => providers()[1]);
        cut.WaitForAssertion(() => Assert.Equal("Sunrise Home Care - Respite Team", Text(Value(cut, "Provider"))));
        // A frequency of 8 is stored as InputUnitCount.
        Type(() => Value(cut, "Frequency").QuerySelector(".k-numerictextbox input"), "8");
        // Only the remark's code, A2, is stored.
        Pick(() => Value(cut, "Standard Remark").QuerySelector(".k-dropdownlist"), "A2 - Weekend visits");
        Type(() => Value(cut, "Notes").QuerySelector("textarea"), "Saturday mornings");
        Fire(() => Button(Window(cut, "New Service Auth"), "Save"));

        cut.WaitForAssertion(() => Assert.Equal(1, created));
        // Last() is read as the authorization just created.
        Assert.Equal(8, Store.All("ServiceAuthorization").Count);
        var auth = Store.All("ServiceAuthorization").Last().Deserialize<ServiceAuthorization>(Js.Web);
        var frequency = auth.Frequency.Single();
        Assert.Equal(("member-1001", "benefitplan-1", "T1019", "provider-302"), (auth.Member.Id, auth.BenefitPlan.Id, auth.CodeRange.ProcedureCodeStart, auth.Provider.Id));
        Assert.Equal((6.10m, 8m, ProviderAuthStatus.Requested, "A2", "Saturday mornings"),
            (frequency.CostPerUnit, frequency.InputUnitCount, frequency.ProviderStatus, frequency.StandardizedRemark.Code, frequency.Notes));
        Assert.Empty(cut.FindAll(".k-window"));

        // A second one from the same dialog, the same service picked again: stored with the member's one plan.
        Fire(() => Button(cut, "New Service Auth"));
        // Only the service is chosen this time, yet the stored plan is still benefitplan-1.
        Choose(() => Value(cut, "Service").QuerySelector(".k-combobox"), "Personal", "Personal Care (T1019)");
        Fire(() => Button(Window(cut, "New Service Auth"), "Save"));
        cut.WaitForAssertion(() => Assert.Equal(2, created));
        var second = Store.All("ServiceAuthorization").Last().Deserialize<ServiceAuthorization>(Js.Web);
        Assert.Equal(("benefitplan-1", "T1019"), (second.BenefitPlan?.Id, second.CodeRange.ProcedureCodeStart));
        // frequency is the first authorization's, read before the second save; both frequencies
        // carry the status Approved.
        Assert.Equal((FrequencyStatus.Approved, FrequencyStatus.Approved), (frequency.Status, second.Frequency.Single().Status));
    }

    [Fact]
    public void L25_a_category_authorization_is_linked_then_opened_and_edited()
    {
        // linked records what AuthorizationChanged raises.
        AuthorizationInfo linked = null;
        var cut = Host<AuthorizationSelect>(p => p.Add(a => a.MemberId, "member-1002").Add(a => a.AuthorizationChanged, a => linked = a));

        Fire(() => cut.Find(".fake-link"));
        Fire(() => Window(cut, "Select Authorization").QuerySelector(".k-dropdownlist button"));
        // No Auth comes first, then each authorization as "[number] name". An item's text is taken
        // from its strong element when it has one.
        Assert.Equal(new[] { "No Auth", "[P-30101] Home Care", "[P-30201] Transportation", "[A-50201] Homemaker (S5130)", "[A-50501] Respite (S5150)" },
            cut.FindAll(".k-list-ul li").Select(li => (li.QuerySelector("strong") ?? li).TextContent.Trim()));
        Fire(() => cut.FindAll(".k-list-ul li").First(li => li.TextContent.Contains("[P-30101]")));
        // Saving the pick raises authorization-301 and shows its number in the link.
        Fire(() => Icon(Window(cut, "Select Authorization"), "save"));
        cut.WaitForAssertion(() => Assert.Equal(("authorization-301", "P-30101"), (linked?.Id, linked?.AuthorizationNumber)));
        Assert.Equal("P-30101", cut.Find(".fake-link").TextContent);

        // The window-restore icon's button opens the linked authorization's own dialog, titled
        // with #P-30101.
        Fire(() => cut.Find(".k-svg-i-window-restore").Closest("button"));
        var dialog = () => Window(cut, "Authorization");
        cut.WaitForAssertion(() => Assert.Contains("#P-30101", dialog().QuerySelector(".k-window-title").TextContent));
        // Walter has two plans: the authorization's own (PACE) is shown, with its categories to add from.
        Assert.Equal("PACE", Value(cut, "Benefit Plan").QuerySelector(".k-input-value-text").TextContent);
        // Focusing the categories input opens its list, and Transportation is clicked from it.
        Fire(() => Value(cut, "Benefit Categories").QuerySelector("input"), e => e.FocusAsync(new()));
        Fire(() => Value(cut, "Benefit Categories").QuerySelectorAll("li.k-list-item").FirstOrDefault(li => li.TextContent.Trim() == "Transportation"));
        Type(() => Value(cut, "Notes").QuerySelector("textarea"), "Up to 25 hours a week");
        Fire(() => Button(dialog(), "Save"));

        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".k-window")));
        // Transportation is stored after the existing Home Care, together with the notes.
        Assert.Equal(("Up to 25 hours a week", "Home Care,Transportation"),
            (Stored<Authorization>("authorization-301").Notes, string.Join(",", Stored<Authorization>("authorization-301").BenefitCategoryNames)));
    }

    [Fact]
    public void L26_service_authorizations_are_picked_and_unpicked_in_a_checkbox_list()
    {
        // Authorizations 501 and 503 are offered as checkboxes. picked starts empty and is edited
        // in place, with no changed callback wired.
        var auths = new List<ServiceAuthorization> { Get<ServiceAuthorization>("serviceauthorization-501"), Get<ServiceAuthorization>("serviceauthorization-503") };
        var picked = new System.Collections.ObjectModel.ObservableCollection<string>();
        var cut = Host<ServiceAuthorizationSelect>(p => p.Add(s => s.ServiceAuthorizations, auths).Add(s => s.SelectedValues, picked));
        IElement Box(int i) => cut.FindAll("input[type=checkbox]")[i];

        // Each label reads "[number] code range display".
        Assert.Equal(auths.Select(a => $"[{a.AuthorizationNumber}] {a.CodeRange.Display}"), cut.FindAll("label").Select(l => l.TextContent));
        // Checking box 1 adds 503 at once; its checked attribute appears only after the re-render.
        Fire(() => Box(1), e => e.ChangeAsync(new() { Value = true }));
        Assert.Equal(new[] { "serviceauthorization-503" }, picked);
        cut.WaitForAssertion(() => Assert.True(Box(1).HasAttribute("checked")));
        // Checking 501 and then unchecking 503 leaves only 501.
        Fire(() => Box(0), e => e.ChangeAsync(new() { Value = true }));
        Fire(() => Box(1), e => e.ChangeAsync(new() { Value = false }));
        Assert.Equal(new[] { "serviceauthorization-501" }, picked);
    }

    [Fact]
    public void L27_an_encounter_line_is_corrected_and_the_submission_saved_after_confirming()
    {
        // A pending submission with one line: 8 units of T1019 on 5/4/2026, charged 50.
        var submission = new EncounterSubmission
        {
            Status = Edi837SubmissionStatus.Pending,
            Encounter = new Encounter
            {
                MemberFirstName = "Evelyn", MemberLastName = "Harper", ExternalMemberId = "M1001", ClaimType = ClaimType.Professional, SourceId = "claim-3002",
                BillingProvider = new() { Id = "billingprovider-100", Name = "Sunrise Home Care" }, SubmittedCharges = 50m, Diagnosis1 = new("I10"),
                EncounterLines = [new() { Sequence = 1, FromDate = new(2026, 5, 4), ToDate = new(2026, 5, 4), ProcedureCode = "T1019", Units = 8, SubmittedCharges = 50m, Diagnosis1 = new() { Code = "I10" } }]
            }
        };
        // Put stores the submission and returns its id, which is kept on the object so Stored can
        // read the record back later.
        submission.Id = Store.Put("EncounterSubmission", Js.Obj(submission));
        var (updated, closed) = (0, 0);
        var cut = Host<EncounterSubmissionDialog>(p => p.Add(d => d.EncounterSubmission, submission).Add(d => d.EncountersUpdated, () => updated++).Add(d => d.CloseRequested, () => closed++));

        // The member shows as "Last, First (external id)".
        Assert.Equal("Harper, Evelyn (M1001)", Text(Value(cut, "Member")));
        // Cells 0 to 6 are the sequence, from date, to date, procedure, an empty cell, the
        // diagnosis and the units.
        Assert.Equal(new[] { "1", "05/04/2026", "05/04/2026", "T1019", "", "I10", "8" }, Cells(RowsOf(cut.Find(".k-grid")).Single()).Take(7));
        Fire(() => RowsOf(cut.Find(".k-grid")).Single());
        // Units go from 8 to 10 in the line window; Close, not a save, puts the new value into the
        // row's seventh cell.
        Type(() => Value(cut, "Units / Charges").QuerySelector(".k-numerictextbox input"), "10");
        Fire(() => Button(Window(cut, "Encounter Line 1"), "Close"));
        cut.WaitForAssertion(() => Assert.Equal("10", Cells(RowsOf(cut.Find(".k-grid")).Single())[6]));
        // Save first shows a confirmation dialog warning that the linked Claim/Note will not be
        // updated.
        Start(() => Button(cut, "Save"));
        cut.WaitForAssertion(() => Assert.Contains("The linked Claim/Note will not be updated", cut.Find(".k-dialog").TextContent));
        Fire(() => Button(cut.Find(".k-dialog"), "OK"));

        // After OK, EncountersUpdated and CloseRequested are each raised once, and the stored line
        // holds 10 units (a float).
        cut.WaitForAssertion(() => Assert.Equal((1, 1), (updated, closed)));
        Assert.Equal(10f, Stored<EncounterSubmission>(submission.Id).Encounter.EncounterLines.Single().Units);
    }

    [Fact]
    public void L28_a_member_is_searched_and_picked_in_the_window_and_in_the_combo_box()
    {
        // Two hosts in one test: the window picker MemberSelect and the type-ahead MemberComboBox.
        MemberInfo member = null;
        MemberSearchModel found = null;
        var select = Host<MemberSelect>(p => p.Add(m => m.MemberChanged, m => member = m));
        var combo = Host<MemberComboBox>(p => p.Add(m => m.MemberSelected, m => found = m));

        Fire(() => select.Find(".fake-link"));
        // The window opens with 5 member rows, and typing Briggs filters them to Walter's row.
        select.WaitForAssertion(() => Assert.Equal(5, RowsOf(select.Find(".k-grid")).Count));
        Type(() => select.Find(".k-window input.k-textbox"), "Briggs");
        select.WaitForAssertion(() => Assert.Equal(new[] { "1002", "Briggs, Walter", "IL1001002" }, Cells(RowsOf(select.Find(".k-grid")).Single()).Take(3)));
        Fire(() => RowsOf(select.Find(".k-grid")).Single());
        // The link shows the pick as "First Last (external id)", while the grid lists "Last,
        // First".
        select.WaitForAssertion(() => Assert.Equal("Walter Briggs (M1002)", select.Find(".fake-link").TextContent));
        Assert.Equal(("member-1002", "M1002"), (member.Id, member.ExternalMemberId));

        // Typing Delgado and choosing "Delgado, Rosa" raises member-1003.
        Choose(() => combo.Find(".k-combobox"), "Delgado", "Delgado, Rosa");
        combo.WaitForAssertion(() => Assert.Equal("member-1003", found?.Id));
    }

    [Fact]
    public void L28_a_rendering_provider_is_picked_in_the_window_and_in_the_combo_box()
    {
        ProviderInfo provider = null;
        string providerId = null;
        var select = Host<ProviderSelect>(p => p.Add(s => s.ProviderChanged, v => provider = v));
        var combo = Host<ProviderComboBox>(p => p.Add(s => s.ProviderSelected, v => providerId = v));

        Fire(() => select.Find(".fake-link"));
        // Column 1 holds the provider names: three rows before filtering.
        select.WaitForAssertion(() => Assert.Equal(new[] { "Lakeside Adult Day Center", "Sunrise Home Care - Chicago", "Sunrise Home Care - Respite Team" },
            RowsOf(select.Find(".k-grid")).Select(r => Cells(r)[1])));
        Type(() => select.Find(".k-window input.k-textbox"), "Respite");
        // Filtering by Respite leaves one row, whose fifth cell reads Sunrise Home Care.
        select.WaitForAssertion(() => Assert.Equal("Sunrise Home Care", Cells(RowsOf(select.Find(".k-grid")).Single())[4]));
        Fire(() => RowsOf(select.Find(".k-grid")).Single());
        // The link shows the pick as "name (number)".
        select.WaitForAssertion(() => Assert.Equal("Sunrise Home Care - Respite Team (302)", select.Find(".fake-link").TextContent));
        Assert.Equal("provider-302", provider.Id);

        Choose(() => combo.Find(".k-combobox"), "Lakeside", "Lakeside Adult Day Center");
        combo.WaitForAssertion(() => Assert.Equal("provider-401", providerId));
    }

    [Fact]
    public void L28_a_billing_provider_is_picked_in_the_window_and_in_the_combo_box()
    {
        BillingProviderInfo billingProvider = null;
        string billingProviderId = null;
        var select = Host<BillingProviderSelect>(p => p.Add(s => s.BillingProviderChanged, v => billingProvider = v));
        var combo = Host<BillingProviderComboBox>(p => p.Add(s => s.BillingProviderIdChanged, v => billingProviderId = v));

        Fire(() => select.Find(".fake-link"));
        Type(() => select.Find(".k-window input.k-textbox"), "Lakeside");
        // The filtered row's first four cells are the number 200, the name, 364598765 (stored as
        // TaxId) and 1902345678. Cell 5 begins with a location and address.
        select.WaitForAssertion(() => Assert.Equal(new[] { "200", "Lakeside Adult Day", "364598765", "1902345678" }, Cells(RowsOf(select.Find(".k-grid")).Single()).Take(4)));
        Assert.StartsWith("Lakeside Evanston Center - 1000 Davis St", Cells(RowsOf(select.Find(".k-grid")).Single())[5]);
        Fire(() => RowsOf(select.Find(".k-grid")).Single());
        // Same "name (number)" link form as the other pickers.
        select.WaitForAssertion(() => Assert.Equal("Lakeside Adult Day (200)", select.Find(".fake-link").TextContent));
        Assert.Equal(("billingprovider-200", "364598765"), (billingProvider.Id, billingProvider.TaxId));

        // Typing Sun and choosing Sunrise Home Care raises billingprovider-100 through
        // BillingProviderIdChanged.
        Choose(() => combo.Find(".k-combobox"), "Sun", "Sunrise Home Care");
        combo.WaitForAssertion(() => Assert.Equal("billingprovider-100", billingProviderId));
    }

    [Fact]
    public void L28_a_benefit_plan_and_a_contact_role_are_picked_from_their_lists()
    {
        BenefitPlanInfo plan = null;
        string role = null;
        var select = Host<PlanSelect>(p => p.Add(s => s.PlanChanged, v => plan = v));
        var combo = Host<ContactRoleComboBox>(p => p.Add(s => s.ContactRoleChanged, v => role = v));

        Fire(() => select.Find(".fake-link"));
        // Each plan row is its cells joined by a space, so the PACE row, whose two cells both read
        // PACE, gives "PACE PACE".
        Assert.Equal(new[] { "HCBS HCBS Waiver", "PACE PACE" }, RowsOf(select.Find(".k-grid")).Select(r => string.Join(" ", Cells(r))));
        // Row 1 is PACE, benefitplan-2.
        Fire(() => RowsOf(select.Find(".k-grid"))[1]);
        select.WaitForAssertion(() => Assert.Equal("PACE", select.Find(".fake-link").TextContent));
        Assert.Equal("benefitplan-2", plan.Id);

        // The combo button opens every stored contact role, in store order.
        Fire(() => combo.Find(".k-combobox button"));
        Assert.Equal(Store.All("ContactRole").Select(r => Js.Str(r["name"])), combo.FindAll("li.k-list-item").Select(li => li.TextContent.Trim()));
        // Typing Emergency narrows the list to the two Emergency Contact roles; clearing the input
        // shows all 4 again.
        Fire(() => combo.Find(".k-combobox input"), e => e.InputAsync(new() { Value = "Emergency" }));
        combo.WaitForAssertion(() => Assert.Equal(new[] { "Emergency Contact 1", "Emergency Contact 2" }, combo.FindAll("li.k-list-item").Select(li => li.TextContent.Trim())));
        Fire(() => combo.Find(".k-combobox input"), e => e.InputAsync(new() { Value = "" }));
        combo.WaitForAssertion(() => Assert.Equal(4, combo.FindAll("li.k-list-item").Count));
        // Clicking Primary Care Provider raises the role name and also fills the input with it.
        Fire(() => combo.FindAll("li.k-list-item").Single(li => li.TextContent.Trim() == "Primary Care Provider"));
        combo.WaitForAssertion(() => Assert.Equal("Primary Care Provider", role));
        Assert.Equal("Primary Care Provider", combo.Find(".k-combobox input").GetAttribute("value"));
    }

    [Fact]
    public void L29_payment_sources_are_added_edited_and_deleted_in_the_generic_grid()
    {
        // The columns come from the type: the headers are the property names, plus a last command
        // column with an empty header.
        var cut = Host<MGrid<PaymentSource>>(p => p.Add(g => g.Title, "Payment Sources"));
        List<string> Names() => RowsOf(cut.Find(".k-grid")).Select(r => Cells(r)[0]).ToList();

        cut.WaitForAssertion(() => Assert.Equal(new[] { "Medicaid", "Private Pay" }, Names()));
        Assert.Equal(new[] { "Name", "ReceivableGlCodeSegment", "RevenueGlCodeSegment", "" }, cut.FindAll("th").Select(h => h.TextContent.Trim()));
        Assert.Contains("Payment Sources", cut.Find(".k-grid-toolbar").TextContent);
        // Add opens a new row; its first input is Name, typed as Medicare A, and save appends the
        // row last.
        Fire(() => cut.Find("button.k-grid-add"));
        Type(() => cut.Find("tr.k-master-row input"), "Medicare A");
        Fire(() => cut.Find("button.k-grid-save"));
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Medicaid", "Private Pay", "Medicare A" }, Names()));
        // Row 1 (Private Pay) is edited; input [2] is the third column, RevenueGlCodeSegment, set
        // to 4100.
        Fire(() => RowsOf(cut.Find(".k-grid"))[1].QuerySelector("button.k-grid-edit"));
        Type(() => cut.FindAll("tr.k-grid-edit-row input")[2], "4100");
        Fire(() => cut.Find("button.k-grid-save"));
        cut.WaitForAssertion(() => Assert.Equal("4100", Cells(RowsOf(cut.Find(".k-grid"))[1])[2]));
        // Row 0, Medicaid, is deleted.
        Fire(() => RowsOf(cut.Find(".k-grid"))[0].QuerySelector("button.k-grid-delete"));

        cut.WaitForAssertion(() => Assert.Equal(new[] { "Private Pay", "Medicare A" }, Names()));
        // Medicare A's revenue segment was never set, which leaves the trailing space; the stored
        // keys are camelCase.
        Assert.Equal(new[] { "Private Pay 4100", "Medicare A " }, Store.All("PaymentSource").Select(d => $"{Js.Str(d["name"])} {Js.Str(d["revenueGlCodeSegment"])}"));
    }

    [Fact]
    public void L29_json_is_shown_as_nested_tables()
    {
        // Three top-level keys: a string, an array of objects and a nested object.
        const string json = """{"member":"Evelyn Harper","visits":[{"date":"2026-05-04","units":8},{"date":"2026-05-11","units":6}],"address":{"city":"Chicago","zip":"60647"}}""";
        var cut = Host<JsonDisplay>(p => p.Add(j => j.JsonContent, json));

        // Only the outer table's own rows, one per top-level key, with the key in cell 0 and the
        // value in cell 1.
        var rows = cut.FindAll("table.display > tbody > tr");
        Assert.Equal(new[] { "member", "visits", "address" }, rows.Select(r => r.Children[0].TextContent));
        Assert.Equal("Evelyn Harper", rows[0].Children[1].TextContent);
        // An array of objects becomes a table headed by the objects' keys, with one row per
        // element; the header row has no td and is skipped.
        Assert.Equal(new[] { "date", "units" }, rows[1].QuerySelectorAll("th").Select(h => h.TextContent));
        Assert.Equal(new[] { "2026-05-04 8", "2026-05-11 6" }, rows[1].QuerySelectorAll("tr").Where(r => r.QuerySelector("td") != null).Select(r => string.Join(" ", Cells(r))));
        // A nested object becomes a table with its keys as headers and its values below: city,
        // zip, Chicago, 60647.
        Assert.Equal(new[] { "city", "zip", "Chicago", "60647" }, rows[2].QuerySelector("table").QuerySelectorAll("th, td").Select(c => c.TextContent));
    }

    [Fact]
    public void L30_alert_help_popup_nav_item_and_list_item_show_what_they_hold()
    {
        Init();
        // The components are built by hand inside TelerikRootComponent, whose style element the
        // glyph check below reads.
        var cut = Render<TelerikRootComponent>(p => p.AddChildContent(b =>
        {
            // Sequence numbers are literal and distinct, as RenderTreeBuilder needs.
            b.OpenComponent<Alert>(0);
            b.AddComponentParameter(1, "ValidationMessages", new List<string> { "Effective date is required.", "Role is required." });
            b.CloseComponent();
            b.OpenComponent<HelpPopup>(2);
            b.AddComponentParameter(3, "ChildContent", (RenderFragment)(h => h.AddContent(0, "Dates are the first of the month.")));
            b.CloseComponent();
            b.OpenComponent<MNavItem>(4);
            b.AddComponentParameter(5, "Href", "members");
            b.AddComponentParameter(6, "Text", "Members");
            b.AddComponentParameter(7, "IconClass", "oi-people");
            // The signed-in user holds Member Read, so the nav link renders.
            b.AddComponentParameter(8, "Area", (SecureArea?)SecureArea.Member);
            b.AddComponentParameter(9, "Access", (AccessLevel?)AccessLevel.Read);
            b.CloseComponent();
            b.OpenComponent<MListItem>(10);
            b.AddComponentParameter(11, "Class", "menu-item");
            b.AddComponentParameter(12, "HasAccess", false);
            b.AddComponentParameter(13, "ChildContent", (RenderFragment)(h => h.AddContent(0, "Reports")));
            b.CloseComponent();
            b.OpenComponent<MListItem>(14);
            b.AddComponentParameter(15, "Class", "menu-item");
            b.AddComponentParameter(16, "ChildContent", (RenderFragment)(h => h.AddContent(0, "Claims")));
            b.CloseComponent();
        }));

        Assert.Equal(new[] { "Effective date is required.", "Role is required." }, cut.FindAll("ul.validation-errors li").Select(li => li.TextContent));
        Assert.Equal(("members", "Members"), (cut.Find("a.nav-link").GetAttribute("href"), cut.Find("a.nav-link").TextContent));
        // Only Claims is listed, because the item with HasAccess false renders nothing.
        Assert.Equal(new[] { "Claims" }, cut.FindAll("li.menu-item").Select(li => li.TextContent));
        Assert.Empty(cut.FindAll(".k-window"));
        // The trigger is drawn: the root's styles give its icon class a glyph.
        Assert.Contains(".k-icon.k-i-question-circle::before { content: \"?\"; }", cut.Find("style").TextContent);
        // Clicking the trigger opens a Help window holding the popup's child content, and Close
        // removes it.
        Fire(() => cut.Find("span.k-i-question-circle"));
        Assert.Equal("Dates are the first of the month.", Window(cut, "Help").QuerySelector(".k-window-content").TextContent);
        Fire(() => Button(Window(cut, "Help"), "Close"));
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".k-window")));
    }

    [Fact]
    public void L30_an_error_in_the_boundarys_child_shows_the_error_content_and_is_logged_to_the_server()
    {
        // Each recorded request begins with its method and path, which the StartsWith below relies
        // on.
        var requests = RecordRequests();
        // Unreadable throws while initializing, inside the boundary.
        var cut = Host<CustomErrorBoundary>(p => p.AddChildContent<Unreadable>());

        cut.WaitForAssertion(() => Assert.Equal("An error has occurred. Please Reload...", Text(cut.Find(".alert-danger"))));
        // The exception's text stays hidden until the button in the alert is pressed.
        Assert.Empty(cut.FindAll(".received-exception"));
        Fire(() => cut.Find(".alert-danger div button"));
        Assert.Contains("The member record could not be read.", cut.Find(".received-exception").TextContent);
        // Eventually retries until exactly one logging PUT has been recorded.
        var logged = Eventually(() => requests.Single(r => r.StartsWith("PUT /api/System/ClientLogEvent ")));
        Assert.Contains("\"exceptionMessage\":\"The member record could not be read.\"", logged);
        // The logged path is the navigation manager's current URI.
        Assert.Contains($"\"currentPath\":\"{Navigation.Uri}\"", logged);
    }

    [Fact]
    public void L30_the_initial_data_loader_loads_settings_and_permissions_for_the_signed_in_user()
    {
        // Rendered with no host; the loader shows its child content once settings and permissions
        // are loaded.
        var cut = Render<InitialDataLoader>(p => p.AddChildContent("<p>Home</p>"));

        // Eventually retries while the lambda throws, so "not yet" is thrown until security is
        // loaded.
        Assert.True(Eventually(() => State.SecurityIsLoaded() ? true : throw new Exception("not yet")));
        Assert.Equal("Home", cut.Find("p").TextContent);
        // The payer name must match the configuration of the single stored SystemSettings
        // document.
        Assert.Equal(Js.Str(Store.All("SystemSettings").Single()["configuration"]!["payerName"]), State.Settings.Configuration.PayerName);
        Assert.True(State.HasPermission(SecureArea.Member, AccessLevel.Write));
    }

    /// <summary>A page whose data cannot be read.</summary>
    public class Unreadable : ComponentBase
    {
        /// <summary>
        /// Throws on its first render, so the error reaches the CustomErrorBoundary in the
        /// error-boundary test above.
        /// </summary>
        protected override void OnInitialized() => throw new InvalidOperationException("The member record could not be read.");
    }
}

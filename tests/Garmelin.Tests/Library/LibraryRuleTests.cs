/*
 * Drives rendered Blazor components through bUnit to check the rules labelled L3 to L15 in the
 * test names, plus a few neighbouring behaviours. Most tests load fixture records with Get, host
 * one component with parameters and cascading values, then click and type through Act. They assert
 * on three things: the rendered markup, the in-memory model, and documents read back with Stored
 * or Store.All. Refusal tests count ChangeConfirmed callbacks, so a count of zero shows the
 * component never reported a change. Checks that depend on a save are wrapped in Eventually or
 * WaitForAssertion, because the write can land after the click returns.
 */
using System.Text.Json;
using Bunit;
using Garmelin.Components;
using Garmelin.Models;
using GarmelinApi;
using Xunit;
using static Garmelin.Models.Claim;

namespace Garmelin.Tests.Library;

// The rules L1–L15 rest on: refusals shown to the user (nothing reaches the host or the store) and the other branches of the jobs.
public class LibraryRuleTests : LibraryTestContext
{
    [Fact]
    public void L3_approving_a_line_without_a_benefit_category_is_refused()
    {
        // The test relies on the first line of claim-3004 having no benefit category, which is
        // what makes Approve fail.
        var claim = Get<Claim>("claim-3004");
        // Counts ChangeConfirmed calls, so a refused approval must leave it at 0.
        var confirmed = 0;
        var cut = Host<ClaimServiceGrid>(p => p.Add(c => c.Claim, claim).Add(c => c.ClaimServices, claim.Services)
            .Add(c => c.Member, Get<Member>("member-1002")).Add(c => c.ChangeConfirmed, () => confirmed++));

        // Clicking the master row opens the line's Claim Service window, where Approve is then
        // pressed.
        Act(cut, () => cut.Find("tr.k-master-row").Click());
        Act(cut, () => Button(Window(cut, "Claim Service"), "Approve").Click());

        // The refusal shows only as an invalid class on the Benefit Category dropdown, while the
        // line keeps its Pended status and no callback fires.
        Assert.Contains("invalid", Field(Window(cut, "Claim Service"), "Benefit Category").QuerySelector(".k-dropdownlist").ClassName);
        Assert.Equal((0, ClaimServiceStatus.Pended), (confirmed, claim.Services[0].Status));
    }

    [Fact]
    public void L3_denies_all_lines_at_zero_with_an_EOP_code()
    {
        var claim = Get<Claim>("claim-3001");
        // Here ChangeConfirmed persists the claim, so the later check against the stored copy can
        // pass only after this callback has run.
        var cut = Host<ClaimServiceGrid>(p => p.Add(c => c.Claim, claim).Add(c => c.ClaimServices, claim.Services)
            .Add(c => c.Member, Get<Member>("member-1003")).Add(c => c.ChangeConfirmed, () => ApiService.PutAsync(claim)));

        Act(cut, () => Button(cut, "Deny all service lines at $0").Click());
        // Focusing the multiselect input is what makes its list items available to the next step's
        // query for E02.
        Act(cut, () => Window(cut, "Deny All Confirm").QuerySelector(".k-multiselect input").Focus());
        Act(cut, () => Window(cut, "Deny All Confirm").QuerySelectorAll("li.k-list-item").First(li => li.TextContent.Contains("E02")).Click());
        Act(cut, () => Button(Window(cut, "Deny All Confirm"), "OK").Click());

        // Every stored line must be Denied with zero plan paid and zero approved units, carry
        // exactly the E02 code, and record the adjudicating username. The codes are joined with
        // commas, so any extra code would fail the check.
        Eventually(() => Assert.All(Stored<Claim>("claim-3001").Services, s =>
            Assert.Equal((ClaimServiceStatus.Denied, 0m, 0f, "E02", Helen), (s.Status, s.PlanPaid, s.ApprovedUnits, string.Join(",", s.EopMessageCodes), s.AdjudicationUpdatedByUsername))));
    }

    [Fact]
    public void Editing_ambulance_addresses_starts_from_the_claims_own()
    {
        var claim = Get<Claim>("claim-3004");
        var cut = Host<ClaimAmbulanceFields>(p => p.Add(c => c.Claim, claim));

        // The pencil icon inside the first div opens the Edit Ambulance Addresses window.
        Act(cut, () => IconButton(cut.Find("div"), "pencil").Click());

        // The dialog inputs start from the claim's pickup address. The claim still holds that
        // address afterwards, so opening the editor leaves the model unchanged.
        Assert.Contains("845 W Belmont Ave", Window(cut, "Edit Ambulance Addresses").QuerySelectorAll("input").Select(i => i.GetAttribute("value")));
        Assert.Equal("845 W Belmont Ave", claim.AmbulancePickupAddress.Address1);
    }

    [Fact]
    public void An_unsigned_care_plan_review_is_signed_before_it_can_be_cosigned()
    {
        // A fresh review has neither signer nor cosigner, which is the unsigned state under test.
        var review = new CarePlanReview { Date = DateTime.Today };
        var cut = Host<CarePlanReviewDialog>(p => p.AddCascadingValue(Get<AppUser>("appuser-1"))
            .Add(c => c.CarePlan, Get<CarePlan>("careplan-801")).Add(c => c.CarePlanReview, review));

        // Before signing, the window offers no Cosign action at all.
        Assert.Empty(cut.FindAll(".k-window-action[title=Cosign]"));
        Act(cut, () => cut.Find(".k-window-action[title=Sign]").Click());
        // The attestation text renders asynchronously after Sign, hence WaitForAssertion.
        cut.WaitForAssertion(() => Assert.Contains("I hereby attest", Window(cut, "Review Attestation").TextContent));
        Act(cut, () => Button(Window(cut, "Review Attestation"), "OK").Click());

        // After OK, the signer is the cascading user and the cosigner stays unset. The
        // null-conditional reads turn a missing user into null.
        cut.WaitForAssertion(() => Assert.Equal(("appuser-1", null), (review.Signer?.Id, review.Cosigner?.Id)));
    }

    [Fact]
    public void L3_shows_the_claim_and_line_repricing_of_the_external_pricer()
    {
        var claim = Get<Claim>("claim-3005");
        // The claim-level JSON holds a total allowed amount, one adjustment, one factor and one
        // message, each of which should surface as its own field.
        claim.ExternalPricingInfo = """{"RepriceSummary":{"TotalAllowedAmount":118.5,"Adjustments":[{"Name":"Rural","Value":4.25}],"Factors":[{"Name":"Wage Index","Value":"1.0213"}]},"Messages":[{"Code":"W12","Comment":"Priced at the fee schedule"}]}""";
        var line = claim.Services[0];
        // The line-level JSON has one data edit, one MUE edit and one message. The other edit
        // arrays are empty and must add nothing.
        line.ExternalPricingInfo = """{"EditDetail":{"DataEdits":[{"DataType":"5","Data":"GT","Comment":"Modifier not allowed"}],"AgeEdits":[],"GenderEdits":[],"MUEs":[{"AllowedUnits":4,"Comment":"Units over MUE","Rationale":"Clinical"}],"CCIEdits":[]},"Messages":[{"Code":"N01","Comment":"Line repriced"}]}""";

        var summary = Host<ClaimRepricingFields>(p => p.Add(c => c.Claim, claim));
        var edits = Host<ClaimServiceRepricingFields>(p => p.Add(c => c.ClaimService, line));

        // Currency follows the current culture, so the expected text is built with ToString("C")
        // rather than written out.
        Assert.Equal(118.5m.ToString("C"), Text(Field(summary, "Total Allowed")));
        Assert.Equal(4.25m.ToString("C"), Text(Field(summary, "Adj - Rural")));
        Assert.Equal("1.0213", Text(Field(summary, "Factor - Wage Index")));
        Assert.Equal("Priced at the fee schedule", Text(Field(summary, "W12")));
        // The texts of the data edit and the MUE edit are joined with no separator between them.
        // The MUE part reads the allowed units as "4 units".
        Assert.Equal("General, Modifier, GT, Modifier not allowedMUE, 4 units, Units over MUE, Clinical", Text(Field(edits, "Edits")));
        Assert.Equal("N01, Line repriced", Text(Field(edits, "Messages")));
    }

    [Fact]
    public void L6_voiding_a_draft_note_leaves_it_read_only()
    {
        var helen = Get<AppUser>("appuser-1");
        // The cascading user is the one the stored void must name.
        var cut = Host<NoteEditDialog>(p => p.Add(c => c.NoteId, "note-1").AddCascadingValue(helen));

        // Void asks for confirmation in a Void Note window, and only OK carries it out.
        Act(cut, () => Button(Window(cut, "Note"), "Void").Click());
        Act(cut, () => Button(Window(cut, "Void Note"), "OK").Click());
        Eventually(() => Assert.Equal("appuser-1", Stored<Note>("note-1").Voider?.Id));

        // A second host loads note-1 again by id, so the read-only checks run against the
        // persisted void rather than the first dialog's state.
        var reopened = Host<NoteEditDialog>(p => p.Add(c => c.NoteId, "note-1").AddCascadingValue(helen));
        var window = Eventually(() => Window(reopened, "Note"));
        // A voided note offers no Save, Sign, Void or Amend, and its Voided field names the user
        // who voided it.
        Assert.Empty(window.QuerySelectorAll("button[title='Save'], button[title='Sign']"));
        Assert.DoesNotContain(window.QuerySelectorAll("button"), b => b.TextContent.Trim() is "Void" or "Amend");
        Assert.Contains("by Helen Carter", Text(Field(window, "Voided")));
    }

    [Fact]
    public void L6_amending_a_signed_note_voids_it_and_saves_the_amendment_apart()
    {
        var cut = Host<NoteEditDialog>(p => p.Add(c => c.NoteId, "note-2").AddCascadingValue(Get<AppUser>("appuser-1")));
        // A signed note renders without a textarea, so nothing is editable until Amend is pressed.
        Assert.Empty(Eventually(() => Window(cut, "Note")).QuerySelectorAll("textarea"));

        Act(cut, () => Button(Window(cut, "Note"), "Amend").Click());
        Assert.Contains("The original note will be voided and the amended note saved separately.", Window(cut, "Note").TextContent);
        Act(cut, () => Field(Window(cut, "Note"), "Narrative").QuerySelector("textarea").Input("Walker delivered and fitted."));
        Act(cut, () => Button(Window(cut, "Note"), "Save").Click());

        Eventually(() => Assert.NotNull(Stored<Note>("note-2").VoidDate));
        // Reads every stored Note with the web JSON options. Single fails if the amendment was
        // saved twice or not at all.
        var amended = Store.All("Note").Select(d => d.Deserialize<Note>(Js.Web)).Single(n => n.Narrative == "Walker delivered and fitted.");
        Assert.NotEqual("note-2", amended.Id);
        // The amendment is a new Draft for the same member, while note-2 keeps its old narrative
        // and gains a void date.
        Assert.Equal(("Draft", "Walker delivered.", "member-1001"), (amended.Status, Stored<Note>("note-2").Narrative, amended.MemberInfo.Id));
    }

    [Fact]
    public void L7_a_task_without_type_or_assignee_is_not_saved()
    {
        // TaskType and AssignedToUserInfo are empty objects rather than null, so the validator has
        // to look inside them to raise both messages.
        var cut = Host<TaskEditDialog>(p => p.Add(c => c.UserTask, new UserTask { TaskType = new TaskTypeInfo(), AssignedToUserInfo = new AppUserInfo(), MemberInfo = new MemberInfo { Id = "member-1001" } }));

        Act(cut, () => Button(Window(cut, "Task"), "Save").Click());

        cut.WaitForAssertion(() => Assert.Equal(new[] { "Must select a Task Type.", "Must assign task to a user or a group." },
            cut.FindAll(".validation-errors li").Select(Text)));
        // The store still holds a single UserTask, so the invalid task was not added.
        Assert.Single(Store.All("UserTask"));
    }

    [Fact]
    public void L8_a_new_medication_without_a_prescriber_is_not_saved()
    {
        var cut = Host<MedicationGrid>(p => p.AddCascadingValue(Get<Member>("member-1001")));
        // Waits for the existing medication row to render before the plus button is used.
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("tr.k-master-row")));
        Act(cut, () => IconButton(cut.Find(".k-grid-toolbar"), "plus").Click());
        var window = Window(cut, "Medication");
        // A new medication starts with the pharmacy filled into the second combobox, which is why
        // only the prescriber is missing.
        Assert.Equal("Kedzie Pharmacy", window.QuerySelectorAll(".k-combobox input")[1].GetAttribute("value"));

        Act(cut, () => IconButton(Window(cut, "Medication"), "save").Click());

        // Only Prescriber is marked invalid, and the stored list still holds its two medications.
        Assert.Contains("invalid", Field(Window(cut, "Medication"), "Prescriber").QuerySelector(".k-combobox").ClassName);
        Assert.DoesNotContain("invalid", Field(Window(cut, "Medication"), "Pharmacy").QuerySelector(".k-combobox").ClassName);
        Assert.Equal(2, Stored<MedicationList>("medicationlist-1001").Medications.Count);
    }

    [Fact]
    public void L9_an_email_another_member_uses_is_refused()
    {
        // Writes the conflicting email straight into the stored document of member-1002 before the
        // dialog loads, so the uniqueness check finds it there.
        Store.Find("Member", "member-1002")!["email"] = "walter.briggs@mail.example";
        var member = Get<Member>("member-1001");
        var confirmed = 0;
        var cut = Host<MemberDemoDialog>(p => p.AddCascadingValue(member).Add(c => c.ChangeConfirmed, () => confirmed++));

        // The .link element opens the Member Demographics window.
        Act(cut, () => cut.Find(".link").Click());
        Act(cut, () => Field(Window(cut, "Member Demographics"), "Email").QuerySelector("input").Input("walter.briggs@mail.example"));
        Act(cut, () => IconButton(Window(cut, "Member Demographics"), "save").Click());

        cut.WaitForAssertion(() => Assert.Contains("The email is already used by Walter Briggs.", Text(Field(Window(cut, "Member Demographics"), "Email"))));
        Assert.Equal(0, confirmed);
    }

    [Fact]
    public void L10_an_empty_MBI_is_refused()
    {
        var member = Get<Member>("member-1001");
        var confirmed = 0;
        var cut = Host<MedicareDialog>(p => p.AddCascadingValue(member).Add(c => c.ChangeConfirmed, () => confirmed++));

        Act(cut, () => cut.Find(".link").Click());
        // Change with an empty string clears the MBI through the bound input.
        Act(cut, () => Field(Window(cut, "Medicare"), "Medicare ID (MBI)").QuerySelector("input").Change(""));
        Act(cut, () => Button(Window(cut, "Medicare"), "Save").Click());

        // The first list item of the window is its validation summary, holding the single required
        // message.
        Assert.Equal("MBI is required.", Text(Window(cut, "Medicare").QuerySelector("li")));
        Assert.Equal(0, confirmed);
    }

    [Fact]
    public void L12_a_member_lacking_CMS_data_cannot_submit_an_enrollment()
    {
        var member = Get<Member>("member-1002");
        var confirmed = 0;
        var cut = Host<MedicareStatusDialog>(p => p.AddCascadingValue(member).Add(c => c.Enrollment, member.Enrollments[1]).Add(c => c.ChangeConfirmed, () => confirmed++));

        // bUnit renders Blazor event handlers as blazor:onclick attributes, so this selector, with
        // its colon escaped, finds the clickable element that opens CMS Status.
        Act(cut, () => cut.Find("div[blazor\\:onclick]").Click());
        // The three missing-data messages must appear in exactly this order.
        cut.WaitForAssertion(() => Assert.Equal(new[]
        {
            "Medicare is required, member must have a Medicare Part A or B Effective Date that is prior to the Effective Date",
            "Member does not have Ethnicity set", "Member does not have Race set"
        }, Window(cut, "CMS Status").QuerySelectorAll("li").Select(Text)));
        Act(cut, () => Button(Window(cut, "CMS Status"), "Submit").Click());

        // Submitting with those issues open fires no callback and adds no Medicare data record to
        // the second enrollment.
        Assert.Equal((0, 0), (confirmed, member.Enrollments[1].MedicareDataRecords.Count));
    }

    [Fact]
    public void L14_a_second_status_on_the_same_date_is_refused()
    {
        var enrollment = Get<Member>("member-1001").Enrollments[0];
        var cut = Host<EnrollmentStatusDialog>(p => p.Add(c => c.Enrollment, enrollment));

        Act(cut, () => cut.Find(".link").Click());
        Act(cut, () => IconButton(Window(cut, "Enrollment Status"), "plus").Click());
        // The new status date of 2024-12-01 collides with one already on the first enrollment.
        Act(cut, () => Window(cut, "Enrollment Status").QuerySelector(".new-item input").Change("2024-12-01"));
        Act(cut, () => Button(Window(cut, "Enrollment Status"), "Add").Click());

        // The message formats the date with ToShortDateString, so the expectation follows the
        // current culture.
        Assert.Equal($"There is already a status with a date of {new DateTime(2024, 12, 1).ToShortDateString()}", Text(Window(cut, "Enrollment Status").QuerySelector("li")));
        // The status list keeps its two entries, so the duplicate was never appended.
        Assert.Equal(2, enrollment.StatusList.Count);
    }

    [Fact]
    public void L15_care_setting_history_breaking_the_rules_is_shown_and_cannot_be_saved()
    {
        var member = Get<Member>("member-1003");
        var confirmed = 0;
        var cut = Host<CareStatusDialog>(p => p.Add(c => c.Member, member).Add(c => c.Enrollment, member.Enrollments[0]).Add(c => c.ChangeConfirmed, () => confirmed++));

        Act(cut, () => cut.Find("div[blazor\\:onclick]").Click());
        // Both rule messages point at this one date in the fixture history.
        var date = new DateTime(2025, 8, 1).ToShortDateString();
        Assert.Equal(new[] { $"Care Setting status dated '{date}' is the same as previous status.", $"Care Setting history is not continuous at '{date}'." },
            Window(cut, "Rosa").QuerySelectorAll("li").Select(Text));
        // Save is pressed while the history still breaks the rules.
        Act(cut, () => Button(Window(cut, "Rosa"), "Save").Click());

        // No callback fires and a window is still rendered, so the refused save did not close the
        // dialog.
        Assert.Equal(0, confirmed);
        Assert.NotEmpty(cut.FindAll(".k-window"));
    }

    [Fact]
    public void L15_cancelling_the_edit_of_a_listed_record_leaves_it_as_it_was()
    {
        var member = Get<Member>("member-1001");
        var cut = Host<CareStatusDialog>(p => p.Add(c => c.Member, member).Add(c => c.Enrollment, member.Enrollments[0]));
        Act(cut, () => cut.Find("div[blazor\\:onclick]").Click());
        Act(cut, () => Button(Window(cut, "Evelyn"), "Add New").Click());
        // Pick chooses the named option in the given field's dropdown.
        Pick(cut, () => Field(Window(cut, "Evelyn"), "Type"), "Care Setting");
        Pick(cut, () => Field(Window(cut, "Evelyn"), "Status"), "Nursing Home");
        Act(cut, () => Field(Window(cut, "Evelyn"), "Notes").QuerySelector("textarea").Input("Moved in on Monday"));
        // OK commits the new Nursing Home record with its first notes.
        Act(cut, () => Button(Window(cut, "Evelyn"), "OK").Click());

        // Clicking the row reopens that record, where the notes are retyped and the x icon
        // cancels.
        Act(cut, () => Row(Window(cut, "Evelyn").QuerySelector(".k-grid"), "Nursing Home").Click());
        Act(cut, () => Field(Window(cut, "Evelyn"), "Notes").QuerySelector("textarea").Input("Typed by mistake"));
        Act(cut, () => IconButton(Window(cut, "Evelyn"), "x").Click());

        // The model keeps a single care status with the first notes, so a cancelled edit never
        // reaches it.
        Assert.Equal("Moved in on Monday", member.Enrollments[0].CareStatuses.Single().Notes);
    }
}

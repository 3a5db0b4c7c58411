/*
 * Each test hosts one component with the parameters and cascading values a page would pass, drives
 * it through its rendered markup, and then checks the markup, JS interop calls, navigation or what
 * the store holds afterwards. Where a component only reports a change through ChangeConfirmed,
 * DeleteConfirmed or a similar callback, the test plays the host's part by calling
 * ApiService.PutAsync on the same model object the component edited, so the stored record reflects
 * the edits made in place. Store reads go through Stored or Store.All and are wrapped in
 * Eventually or WaitForAssertion, because saves and rerenders finish asynchronously.
 */
using System.Collections.ObjectModel;
using System.Text.Json;
using AngleSharp.Dom;
using Bunit;
using Garmelin.Components;
using Garmelin.Models;
using GarmelinApi;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Xunit;
using static Garmelin.Models.Claim;

namespace Garmelin.Tests.Library;

// L1–L15 as a host runs them: the component with its parameters, signed in as Helen Carter (staff), over the stand-in API.
public class LibraryJobTests : LibraryTestContext
{
    [Fact]
    public void L1_lists_the_selected_billing_providers_category_authorizations()
    {
        // The grid takes its billing provider from State, so the provider is selected,
        // synchronously, before rendering.
        State.SelectBillingProvider(new BillingProviderInfo { Id = "billingprovider-100", Name = "Sunrise Home Care" }).GetAwaiter().GetResult();

        var cut = Host<CategoryAuthProviderGrid>();

        // Rows load asynchronously, so the test waits for both before reading their text.
        cut.WaitForAssertion(() => Assert.Equal(2, Rows(Grid(cut, "Category Authorizations")).Count));
        var rows = Rows(Grid(cut, "Category Authorizations")).Select(Text).ToList();
        // Each row carries the member name in Last, First form, the category, its date and its
        // description.
        Assert.Contains(rows, r => r.Contains("Briggs, Walter") && r.Contains("Home Care") && r.Contains("03/01/2026") && r.Contains("Up to 20 hours a week"));
        Assert.Contains(rows, r => r.Contains("Transportation") && r.Contains("12/31/2026") && r.Contains("Clinic visits"));
        // Authorizations not tied to the selected billing provider are left out.
        Assert.DoesNotContain(rows, r => r.Contains("Kim"));
    }

    [Fact]
    public void L2_prints_the_NCQA_enrollment_audit_and_downloads_the_backup_plan()
    {
        // The Type parameter picks which printable is rendered; NCQA gives the enrollment audit.
        var cut = Host<EnrollmentPrintable>(p => p.Add(c => c.MemberId, "member-1001").Add(c => c.BenefitPlanId, "benefitplan-1")
            .Add(c => c.ActiveDate, new DateTime(2024, 12, 1)).Add(c => c.Type, "NCQA"));

        cut.WaitForAssertion(() => Assert.Contains("NCQA Enrollment Audit", cut.Markup));
        Assert.Equal("M1001", Text(Field(cut.Find(".card-body"), "Member ID")));
        Assert.Equal("HCBS Waiver", Text(Field(cut.Find(".card-body"), "Program")));
        Assert.StartsWith("Currently Active", Text(Field(cut.Find(".card-body"), "Status")));
        // The member's RN and SW assessments of the enrollment fill their sections.
        Assert.Equal(new DateTime(2024, 12, 2).ToShortDateString(), Text(Field(cut.Find(".card-body"), "Assessment Date")));
        // Answers from the member's assessments fill the diagnosis and caregiver fields.
        Assert.Equal("Present", Text(Field(cut.Find(".card-body"), "Hypertension")));
        Assert.Equal("Laura Harper (daughter), weekends", Text(Field(cut.Find(".card-body"), "Primary caregiver")));
        // The grid lists one medication and omits the other.
        var medications = Text(cut.Find(".k-grid"));
        Assert.Contains("Lisinopril", medications);
        Assert.DoesNotContain("Metformin", medications);

        // The download icon hands the generated file to the downloadFileFromStream JS function.
        Act(cut, () => IconButton(cut.Find(".card-body"), "download").Click());
        var download = Eventually(() => JSInterop.Invocations["downloadFileFromStream"].Single());
        // The file name is built from the member's external ID.
        Assert.Equal("EmergencyBackupPlan_M1001.pdf", download.Arguments[0]);
        using var pdf = new MemoryStream();
        ((DotNetStreamReference)download.Arguments[1]).Stream.CopyTo(pdf);
        // The streamed bytes begin with the PDF header, so a real PDF document was produced.
        Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(pdf.ToArray(), 0, 4));
    }

    [Fact]
    public void L3_approves_a_pended_service_line_and_the_host_saves_the_claim()
    {
        var claim = Get<Claim>("claim-3004");
        // ChangeConfirmed saves the same claim object the grid edited, so the approval set on it
        // reaches the store.
        var cut = Host<ClaimServiceGrid>(p => p.Add(c => c.Claim, claim).Add(c => c.ClaimServices, claim.Services)
            .Add(c => c.Member, Get<Member>("member-1002")).Add(c => c.ChangeConfirmed, () => ApiService.PutAsync(claim)));

        Act(cut, () => cut.Find("tr.k-master-row").Click());
        // A benefit category must be chosen before the line is approved.
        Pick(cut, () => Field(Window(cut, "Claim Service"), "Benefit Category"), "Home Care");
        Act(cut, () => Button(Window(cut, "Claim Service"), "Approve").Click());

        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".k-window")));
        // The row shows the approving user's name and the approval date.
        Assert.Contains("Approved by helen.carter on", Text(cut.Find("tr.k-master-row")));
        Eventually(() =>
        {
            var line = Stored<Claim>("claim-3004").Services.Single();
            // The stored line records Approved, the picked category, the approving user and
            // today's date.
            Assert.Equal((ClaimServiceStatus.Approved, "Home Care", Helen, DateTime.Today),
                (line.Status, line.BenefitPlanCategoryName, line.AdjudicationUpdatedByUsername, line.AdjudicationUpdatedDate));
        });
    }

    [Fact]
    public void L4_picks_a_claim_batch_and_a_payment_batch_by_part_of_their_names()
    {
        // The selection callbacks only capture the chosen id for the assertions.
        string claimBatch = null, paymentBatch = null;
        var claims = Host<ClaimBatchComboBox>(p => p.Add(c => c.ClaimBatchSelected, id => claimBatch = id));
        // Typing part of a name filters the combo box, and the picked item reports its id rather
        // than its name.
        Choose(() => claims.Find(".k-combobox"), "Oct", "October 2026 Invoices");
        Eventually(() => Assert.Equal("claimbatch-7002", claimBatch));

        var payments = Host<PaymentBatchComboBox>(p => p.Add(c => c.PaymentBatchSelected, id => paymentBatch = id));
        Choose(() => payments.Find(".k-combobox"), "Sept", "September 2026 Payments");
        Eventually(() => Assert.Equal("paymentbatch-9001", paymentBatch));
    }

    [Fact]
    public void L5_starts_an_assessment_copying_the_last_signed_one_forward()
    {
        // The member arrives as a cascading value, so the dialog can find that member's earlier
        // assessments.
        var cut = Host<AssessmentDialog>(p => p.Add(c => c.Visible, true).AddCascadingValue(Get<Member>("member-1001")));

        Pick(cut, () => Window(cut, "New Assessment"), "Home Assessment");
        // Choosing a form for which a signed assessment exists shows that the new one will be a
        // copy of the previous one.
        cut.WaitForAssertion(() => Assert.Contains("copy of previous", Window(cut, "New Assessment").TextContent));
        Act(cut, () => Button(Window(cut, "New Assessment"), "OK").Click());

        // Creating the assessment navigates to its detail page, with origin=member in the query
        // string.
        cut.WaitForAssertion(() => Assert.Contains("assessmentDetail/", Navigation.Uri));
        // The new id is the path segment after assessmentDetail/, stripped of the query string.
        var id = Navigation.Uri.Split("assessmentDetail/")[1];
        Assert.EndsWith("?origin=member", id);
        var created = Stored<Assessment>(id.Split('?')[0]);
        var previous = Stored<Assessment>("assessment-702");
        // The copy belongs to the same member and form, is dated today and starts unsigned.
        Assert.Equal(("member-1001", "Home Assessment", DateTime.Today), (created.Member.Id, created.Form.Name, created.Date));
        Assert.Null(created.SignedDate);
        // The NotNull check keeps this equality from passing on two null answers.
        Assert.Equal(previous.Form["LIVES_ALONE"].Answer, created.Form["LIVES_ALONE"].Answer);
        Assert.NotNull(created.Form["LIVES_ALONE"].Answer);
    }

    [Fact]
    public void L6_writes_and_signs_a_new_case_note()
    {
        var saved = false;
        // The id new makes the dialog start a blank note; the cascading AppUser is the current
        // user.
        var cut = Host<NoteEditDialog>(p => p.Add(c => c.NoteId, "new").Add(c => c.DefaultMember, new MemberInfo(Get<Member>("member-1001")))
            .Add(c => c.OnNoteSavedCallback, () => saved = true).AddCascadingValue(Get<AppUser>("appuser-1")));

        Pick(cut, () => Field(Window(cut, "Note"), "Type"), "Phone Contact");
        Act(cut, () => Field(Window(cut, "Note"), "Narrative").QuerySelector("textarea").Input("Discussed the new walker."));
        // Sign opens a second confirmation window, and the note is saved only once OK is clicked
        // there.
        Act(cut, () => Button(Window(cut, "Note"), "Sign").Click());
        Act(cut, () => Button(Window(cut, "Sign Note"), "OK").Click());

        Eventually(() => Assert.True(saved));
        var note = Store.All("Note").Select(d => d.Deserialize<Note>(Js.Web)).Single(n => n.Narrative == "Discussed the new walker.");
        // The cascaded user is recorded as both creator and signer.
        Assert.Equal(("member-1001", "Phone Contact", "appuser-1", "appuser-1"), (note.MemberInfo.Id, note.NoteTypeFull.Name, note.Signer.Id, note.Creator.Id));
        Assert.Equal("Signed", note.Status);
    }

    [Fact]
    public void L7_creates_a_task_assigned_to_a_colleague()
    {
        var saved = false;
        // Type and assignee start as empty objects that the pickers fill in.
        var task = new UserTask { TaskType = new TaskTypeInfo(), AssignedToUserInfo = new AppUserInfo(), MemberInfo = new MemberInfo(Get<Member>("member-1001")), DueDate = new DateTime(2026, 12, 20) };
        var cut = Host<TaskEditDialog>(p => p.Add(c => c.UserTask, task).Add(c => c.OnUserTaskSavedCallback, () => saved = true));

        Pick(cut, () => Field(Window(cut, "Task"), "Type"), "Follow-up Call");
        Act(cut, () => Field(Window(cut, "Task"), "Description").QuerySelector("input").Input("Check the ramp"));
        Pick(cut, () => Field(Window(cut, "Task"), "Assigned To"), "James Okafor");
        Act(cut, () => Button(Window(cut, "Task"), "Save").Click());

        Eventually(() => Assert.True(saved));
        var stored = Store.All("UserTask").Select(d => d.Deserialize<UserTask>(Js.Web)).Single(t => t.Description == "Check the ramp");
        Assert.Equal(("tasktype-1", "appuser-2", "member-1001"), (stored.TaskType.Id, stored.AssignedToUserInfo.Id, stored.MemberInfo.Id));
        // The creator and the assignee both end up as watchers; Order makes the check independent
        // of their stored order.
        Assert.Equal(new[] { "appuser-1", "appuser-2" }, stored.Watchers.Select(w => w.Id).Order());
    }

    [Fact]
    public void L7_opens_a_linked_task_from_the_task_list_and_completes_it()
    {
        var info = new UserTaskInfo { Id = "usertask-1", TaskType = new TaskTypeInfo { Id = "tasktype-1", Name = "Follow-up Call" }, DueDate = new DateTime(2026, 12, 15), AssignedTo = new AppUserInfo { Id = "appuser-1", FirstName = "Helen", LastName = "Carter" } };
        var cut = Host<UserTaskSelect>(p => p.Add(c => c.SelectedUserTasks, new ObservableCollection<UserTaskInfo> { info }).Add(c => c.MemberUserTasks, new[] { info }).Add(c => c.Enabled, true));

        // Linked tasks are labelled with their due date in M/d/yy form and their type name.
        Assert.Contains("12/15/26 - Follow-up Call", cut.Markup);
        // The open icon sits in the first element node the component renders.
        Act(cut, () => IconButton(cut.FindComponent<UserTaskSelect>().Nodes.OfType<IElement>().First(), "hyperlink-open-sm").Click());
        Act(cut, () => Button(Window(cut, "Task"), "Complete").Click());
        // Complete asks for confirmation before the task is updated.
        Act(cut, () => Button(Window(cut, "Complete Task"), "OK").Click());

        // The task window closes once completion is saved.
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".k-window-title").Where(t => t.TextContent == "Task")));
        var task = Stored<UserTask>("usertask-1");
        // The store records who completed the task and when.
        Assert.Equal(("Completed", "appuser-1"), (task.Status, task.CompletedByUserInfo.Id));
        Assert.NotNull(task.CompletedDate);
    }

    [Fact]
    public void L8_stops_a_current_medication_as_of_today()
    {
        var cut = Host<MedicationGrid>(p => p.AddCascadingValue(Get<Member>("member-1001")));
        // Only the current medication is listed.
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("tr.k-master-row")));
        Assert.Contains("Lisinopril", Text(cut.Find("tr.k-master-row")));

        Act(cut, () => cut.Find("tr.k-master-row").Click());
        // Stop sets the end date in the window, and the save icon commits it.
        Act(cut, () => Button(cut.FindAll(".k-window").Single(), "Stop").Click());
        Act(cut, () => IconButton(cut.FindAll(".k-window").Single(), "save").Click());

        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".k-window")));
        // The row's range now ends today, in M/d/yy form.
        cut.WaitForAssertion(() => Assert.Contains($"1/10/25 - {DateTime.Today:M/d/yy}", Text(cut.Find("tr.k-master-row"))));
        var lisinopril = Stored<MedicationList>("medicationlist-1001").Medications.Single(m => m.Name == "Lisinopril");
        Assert.Equal(DateTime.Today, lisinopril.EndDate);
    }

    [Fact]
    public void L9_edits_demographics_and_the_host_saves_the_member()
    {
        var member = Get<Member>("member-1001");
        var cut = Host<MemberDemoDialog>(p => p.AddCascadingValue(member).Add(c => c.ChangeConfirmed, () => ApiService.PutAsync(member)));

        Act(cut, () => cut.Find(".link").Click());
        // Preferred Name is found by its placeholder rather than by field label.
        Act(cut, () => Window(cut, "Member Demographics").QuerySelector("input[placeholder='Preferred Name']").Input("Evie"));
        Pick(cut, () => Field(Window(cut, "Member Demographics"), "Race"), "Asian");
        Act(cut, () => IconButton(Window(cut, "Member Demographics"), "save").Click());

        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".k-window")));
        Eventually(() => Assert.Equal(("Evie", "Asian"), (Stored<Member>("member-1001").PreferredName, Stored<Member>("member-1001").Race)));
    }

    [Fact]
    public void L10_edits_medicare_data_showing_the_part_D_id_and_copying_the_MBI()
    {
        var member = Get<Member>("member-1001");
        var cut = Host<MedicareDialog>(p => p.AddCascadingValue(member).Add(c => c.ChangeConfirmed, () => ApiService.PutAsync(member)));

        // Copying sends the MBI, in its dashed display form, to the clipboardCopy.copyText JS
        // function.
        Act(cut, () => cut.Find("[title='Copy MBI to clipboard']").Click());
        Assert.Equal("1EG4-TE5-MK73", JSInterop.Invocations["clipboardCopy.copyText"].Single().Arguments[0]);
        Act(cut, () => cut.Find(".link").Click());
        // The edit window shows the Part D company with its ID.
        cut.WaitForAssertion(() => Assert.Contains("RX1001", Text(Field(Window(cut, "Medicare"), "Medicare Part D Company / ID"))));
        Act(cut, () => Field(Window(cut, "Medicare"), "Medicare Part C Company").QuerySelector("input").Input("Prairie Advantage"));
        Act(cut, () => Button(Window(cut, "Medicare"), "Save").Click());

        Eventually(() => Assert.Equal("Prairie Advantage", Stored<Member>("member-1001").Medicare.PartC_CompanyName));
    }

    [Fact]
    public void L11_edits_medicaid_share_of_cost_without_the_Michigan_eligibility_grid()
    {
        var member = Get<Member>("member-1001");
        var cut = Host<MedicaidDialog>(p => p.AddCascadingValue(member).Add(c => c.ChangeConfirmed, () => ApiService.PutAsync(member)));

        // The collapsed link already shows the Medicaid ID.
        Assert.StartsWith("IL1001001", Text(Field(cut.Find(".link"), "Medicaid ID")));
        // The Michigan eligibility grid is not rendered for this member.
        Assert.DoesNotContain("CHAMPS", cut.Markup);
        Act(cut, () => cut.Find(".link").Click());
        // The amount is entered as text with Change and stored as a float, 125.5.
        Act(cut, () => Field(Window(cut, "Medicaid"), "Share of Cost (Private Pay)").QuerySelector("input").Change("125.50"));
        Act(cut, () => Button(Window(cut, "Medicaid"), "Save").Click());

        Eventually(() => Assert.Equal(125.5f, Stored<Member>("member-1001").MedicaidShareOfCost));
    }

    [Fact]
    public void L12_submits_a_CMS_enrollment_record_that_needs_a_retroactive_request()
    {
        var member = Get<Member>("member-1001");
        var cut = Host<MedicareStatusDialog>(p => p.AddCascadingValue(member).Add(c => c.Enrollment, member.Enrollments[0])
            .Add(c => c.ChangeConfirmed, () => ApiService.PutAsync(member)));

        // The clickable div is found by its blazor:onclick attribute, with the colon escaped in
        // the selector.
        Act(cut, () => cut.Find("div[blazor\\:onclick]").Click());
        // No alerts are listed before a signature date is entered.
        cut.WaitForAssertion(() => Assert.Empty(Window(cut, "CMS Status").QuerySelectorAll(".alert li")));
        // The date is typed in yyyy-MM-dd form, the value format of an HTML date input.
        Act(cut, () => Field(Window(cut, "CMS Status"), "Signature Date").QuerySelector("input").Change("2024-11-20"));
        Act(cut, () => Button(Window(cut, "CMS Status"), "Submit").Click());

        Eventually(() =>
        {
            // Submitting creates exactly one Medicare data record on the enrollment.
            var record = Stored<Member>("member-1001").Enrollments[0].MedicareDataRecords.Single();
            // The record takes the enrollment's date and the typed signature date; signing before
            // enrollment starts yields RpcRequired.
            Assert.Equal((MedicareDataRecordTransactionType.ModelPlanEnrollment, MedicareDataRecordStatus.RpcRequired, new DateTime(2024, 12, 1), new DateTime(2024, 11, 20)),
                (record.TransactionType, record.Status, record.EnrollmentDate, record.SignatureDate));
        });
        // The component then shows the RPC Required status.
        cut.WaitForAssertion(() => Assert.Contains("RPC Required (", cut.Markup));
    }

    [Fact]
    public void L13_creates_an_enrollment_in_a_picked_plan()
    {
        var member = Get<Member>("member-1003");
        var enrollment = new Enrollment { IsNew = true };
        // The dialog does not attach a new enrollment to the member; this callback adds it and
        // then saves.
        var cut = Host<EnrollmentDialog>(p => p.Add(c => c.Enrollment, enrollment)
            .Add(c => c.ChangeConfirmed, () => { member.Enrollments.Add(enrollment); return ApiService.PutAsync(member); }));

        Act(cut, () => cut.Find(".fake-link").Click());
        // Picking the plan row closes the Select Plan window and writes the plan name into the
        // link.
        Act(cut, () => Row(Window(cut, "Select Plan").QuerySelector(".k-grid"), "PACE").Click());
        cut.WaitForAssertion(() => Assert.Equal("PACE", Text(cut.Find(".fake-link"))));
        Act(cut, () => Field(Window(cut, "Enrollment"), "External ID").QuerySelector("input").Input("PACE-1003"));
        Act(cut, () => Field(Window(cut, "Enrollment"), "Notes").QuerySelector("textarea").Input("Referred by the hospital"));
        Act(cut, () => Button(Window(cut, "Enrollment"), "Save").Click());

        Eventually(() =>
        {
            // The new enrollment is found by its plan's id.
            var pace = Stored<Member>("member-1003").Enrollments.Single(e => e.BenefitPlan.Id == "benefitplan-2");
            Assert.Equal(("PACE-1003", "Referred by the hospital"), (pace.ExternalId, pace.Note));
        });
    }

    [Fact]
    public void L13_deletes_an_enrollment_after_confirmation()
    {
        var member = Get<Member>("member-1001");
        var closed = member.Enrollments.Single(e => e.BenefitPlan.Name == "PACE");
        var cut = Host<EnrollmentDialog>(p => p.Add(c => c.Enrollment, closed)
            .Add(c => c.DeleteConfirmed, () => { member.Enrollments.Remove(closed); return ApiService.PutAsync(member); }));

        Assert.Equal("PACE", Text(Field(Window(cut, "Enrollment"), "Plan")));
        Act(cut, () => Button(Window(cut, "Enrollment"), "Delete").Click());
        // Delete asks for confirmation naming the plan before anything is removed.
        cut.WaitForAssertion(() => Assert.Contains("Are you sure you want to delete the PACE enrollment?", Window(cut, "Confirmation").TextContent));
        Act(cut, () => Button(Window(cut, "Confirmation"), "OK").Click());

        // Only the other enrollment remains stored.
        Eventually(() => Assert.Equal(new[] { "HCBS Waiver" }, Stored<Member>("member-1001").Enrollments.Select(e => e.BenefitPlan.Name)));
    }

    [Fact]
    public void L14_closes_an_enrollment_by_adding_a_status()
    {
        var member = Get<Member>("member-1001");
        var cut = Host<EnrollmentStatusDialog>(p => p.Add(c => c.Enrollment, member.Enrollments[0]).Add(c => c.ChangeConfirmed, () => ApiService.PutAsync(member)));

        // The Replace removes a space the markup leaves after the opening parenthesis.
        Assert.Equal($"Active ({new DateTime(2024, 12, 1).ToShortDateString()})", Text(cut.Find(".link")).Replace("( ", "("));
        Act(cut, () => cut.Find(".link").Click());
        Act(cut, () => IconButton(Window(cut, "Enrollment Status"), "plus").Click());
        // A new status row defaults to Closed.
        Assert.Equal("Closed", Text(Window(cut, "Enrollment Status").QuerySelector(".new-item .k-input-value-text")));
        Act(cut, () => Button(Window(cut, "Enrollment Status"), "Add").Click());
        Act(cut, () => IconButton(Window(cut, "Enrollment Status"), "save").Click());

        // The new status is appended after the existing ones and takes today as its effective
        // date.
        Eventually(() => Assert.Equal(new[] { "Intake", "Active", "Closed" }, Stored<Member>("member-1001").Enrollments[0].StatusList.Select(s => s.Name)));
        Assert.Equal(DateTime.Today, Stored<Member>("member-1001").Enrollments[0].StatusList.Last().EffectiveDate);
    }

    [Fact]
    public void L14_the_status_grid_adds_and_deletes_statuses_for_the_host()
    {
        var member = Get<Member>("member-1002");
        var enrollment = member.Enrollments[0];
        // StatusListChanged swaps the list onto the enrollment and saves the member, as a host
        // would.
        var cut = Host<EnrollmentStatusGrid>(p => p.Add(c => c.StatusList, enrollment.StatusList).Add(c => c.BenefitPlanId, "benefitplan-1")
            .Add(c => c.StatusListChanged, list => { enrollment.StatusList = list; return ApiService.PutAsync(member); }));

        // New adds a status at once and reports the list, so the stored count goes from two to
        // three.
        Act(cut, () => Button(cut, "New").Click());
        Eventually(() => Assert.Equal(3, Stored<Member>("member-1002").Enrollments[0].StatusList.Count));
        // The trash icon on the Intake row deletes that status.
        Act(cut, () => IconButton(Rows(cut.Find(".k-grid")).First(r => r.TextContent.Contains("Intake")), "trash").Click());

        // Two Active statuses remain: the original one and the one New just added.
        Eventually(() => Assert.Equal(new[] { "Active", "Active" }, Stored<Member>("member-1002").Enrollments[0].StatusList.Select(s => s.Name)));
    }

    [Fact]
    public void L15_adds_a_care_setting_record_and_the_host_saves_it()
    {
        var member = Get<Member>("member-1001");
        var cut = Host<CareStatusDialog>(p => p.Add(c => c.Member, member).Add(c => c.Enrollment, member.Enrollments[0])
            .Add(c => c.ChangeConfirmed, () => ApiService.PutAsync(member)));

        // Before any record exists the summary reads None.
        Assert.Equal("None", Text(cut.Find("div[blazor\\:onclick]")));
        Act(cut, () => cut.Find("div[blazor\\:onclick]").Click());
        Act(cut, () => Button(Window(cut, "Evelyn"), "Add New").Click());
        Pick(cut, () => Field(Window(cut, "Evelyn"), "Type"), "Care Setting");
        Pick(cut, () => Field(Window(cut, "Evelyn"), "Status"), "Nursing Home");
        // OK adds the record to the window's list; only Save hands the change to the host.
        Act(cut, () => Button(Window(cut, "Evelyn"), "OK").Click());
        Act(cut, () => Button(Window(cut, "Evelyn"), "Save").Click());

        Eventually(() =>
        {
            var status = Stored<Member>("member-1001").Enrollments[0].CareStatuses.Single();
            // A new record is marked as an Add with Saved submission status and takes today as its
            // effective date.
            Assert.Equal((CareStatusType.CareSetting, CareSettingStatus.NursingHome, SubmissionRecordChangeType.Add, SubmissionStatus.Saved, DateTime.Today),
                (status.Type, status.CareSettingStatus, status.RecordChangeType, status.SubmissionStatus, status.EffectiveDate));
        });
        // The summary shows the new setting after the None prefix.
        cut.WaitForAssertion(() => Assert.Equal("None - Nursing Home", Text(cut.Find("div[blazor\\:onclick]"))));
    }
}

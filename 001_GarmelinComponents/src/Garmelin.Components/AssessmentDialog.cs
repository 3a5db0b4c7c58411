/*
 * Modal dialog for starting a new assessment. The user picks a member, which is fixed when a
 * Member cascades in, and an active assessment form type. The user can also choose to apply
 * copy-forward from that member's latest signed assessment of the same form type. Choosing a
 * member reloads that member's assessment list, and choosing a form type recomputes whether the
 * copy-forward checkbox appears. Pressing OK loads the form, saves a new Assessment dated today
 * through ApiService and navigates to its detail page. The parent owns visibility through Visible
 * and VisibleChanged.
 */
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;

namespace Garmelin.Components;

public class AssessmentDialog : MComponent
{
    [Parameter]
    public bool Visible { get; set; } = false;

    [Parameter]
    public EventCallback<bool> VisibleChanged { get; set; }

    [Inject]
    IApiService ApiService { get; set; }

    [Inject]
    NavigationManager NavManager { get; set; }

    /// <summary>
    /// When supplied, the dialog is locked to this member: the member picker is disabled and
    /// assessments load during initialization.
    /// </summary>
    [CascadingParameter]
    public Member Member { get; set; }

    MemberInfo memberInfo;
    /// <summary>
    /// Defaults to true, but LoadForm ignores it unless showCopyForwardCheckbox is also true.
    /// </summary>
    bool copyForwardPreviousAssessment = true;
    IEnumerable<AssessmentSearchModel> assessments;
    string selectedFormId;
    /// <summary>
    /// True only when a signed assessment exists for the chosen form type; recomputed by
    /// CheckPreviousAssessments.
    /// </summary>
    bool showCopyForwardCheckbox = false;
    /// <summary>
    /// Blazor re-renders at the handler's first await, so the OK button stays disabled while the
    /// save is in flight.
    /// </summary>
    bool saveInProcess = false;

    bool IsValid
    {
        get
        {
            // Both a member and a form type must be chosen before OK can be enabled.
            return memberInfo != null && selectedFormId != null;
        }
    }

    protected override async Task OnInitializedAsync()
    {
        // Without a cascaded Member nothing loads here, and assessments stay null until the picker
        // raises MemberChangedParentCallback. CheckPreviousAssessments treats null assessments as
        // none, so the checkbox stays hidden.
        if (Member != null)
        {
            memberInfo = new MemberInfo(Member);
            await LookupAssessments();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<TelerikWindow>(0);
        __builder.AddComponentParameter(1, "Draggable", false);
        __builder.AddComponentParameter(2, "Modal", true);
        __builder.AddComponentParameter(3, "Width", "480px");
        __builder.AddComponentParameter(4, "Visible", Visible);
        __builder.AddAttribute(5, "WindowTitle", (RenderFragment)((__builder2) => {
            __builder2.AddContent(6, "New Assessment");
        }));
        __builder.AddAttribute(7, "WindowActions", (RenderFragment)((__builder2) => {
            __builder2.OpenComponent<WindowAction>(8);
            __builder2.AddComponentParameter(9, "Name", "Close");
            // Close only asks the parent to set Visible to false; the window hides once the parent
            // passes that value back in.
            __builder2.AddComponentParameter(10, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () => await VisibleChanged.InvokeAsync(false)));
            __builder2.CloseComponent();
        }));
        __builder.AddAttribute(11, "WindowContent", (RenderFragment)((__builder2) => {
            __builder2.OpenElement(12, "div");
            __builder2.OpenComponent<StackedField>(13);
            __builder2.AddComponentParameter(14, "Label", "Member");
            __builder2.AddAttribute(15, "ChildContent", (RenderFragment)((__builder3) => {
                __builder3.OpenComponent<MemberSelect>(16);
                __builder3.AddComponentParameter(17, "MemberChangedParentCallback", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, LookupAssessments));
                // The picker is editable only when no Member cascaded in; its change callback
                // reloads assessments for the newly chosen member.
                __builder3.AddComponentParameter(18, "Enabled", Member == null);
                __builder3.AddComponentParameter(19, "Member", memberInfo);
                __builder3.AddComponentParameter(20, "MemberChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MemberInfo>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => memberInfo = __value, memberInfo)));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(21, "\n            ");
            __builder2.OpenComponent<StackedField>(22);
            __builder2.AddAttribute(23, "ChildContent", (RenderFragment)((__builder3) => {
                __builder3.OpenComponent<TelerikDropDownList<FormType, string>>(24);
                __builder3.AddComponentParameter(25, "Class", "garmelin-dropdownlist");
                // Only form types flagged both Assessment and Active are offered; if Settings is
                // null the dropdown receives null data.
                __builder3.AddComponentParameter(26, "Data", StateService.Settings?.FormTypeList.Where(f => f.Assessment && f.Active));
                __builder3.AddComponentParameter(27, "TextField", "Name");
                __builder3.AddComponentParameter(28, "ValueField", "Id");
                // OnChange reruns CheckPreviousAssessments against selectedFormId to show or hide
                // the copy-forward checkbox.
                __builder3.AddComponentParameter(29, "OnChange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<object>(this, CheckPreviousAssessments));
                __builder3.AddComponentParameter(30, "Value", selectedFormId);
                __builder3.AddComponentParameter(31, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => selectedFormId = __value, selectedFormId)));
                __builder3.AddComponentParameter(32, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => selectedFormId));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(33, "\n                &nbsp;\n");
                if (showCopyForwardCheckbox)
                {
                    __builder3.OpenComponent<TelerikCheckBox<bool>>(34);
                    __builder3.AddComponentParameter(35, "Id", "myCheckBox");
                    __builder3.AddComponentParameter(36, "Value", copyForwardPreviousAssessment);
                    __builder3.AddComponentParameter(37, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => copyForwardPreviousAssessment = __value, copyForwardPreviousAssessment)));
                    __builder3.AddComponentParameter(38, "ValueExpression", (System.Linq.Expressions.Expression<Func<bool>>)(() => copyForwardPreviousAssessment));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(39, "\n                    ");
                    __builder3.AddMarkupContent(40, "<label for=\"myCheckBox\">copy of previous</label>");
                }
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(41, "\n            ");
            __builder2.OpenComponent<StackedField>(42);
            __builder2.AddAttribute(43, "ChildContent", (RenderFragment)((__builder3) => {
                __builder3.OpenComponent<TelerikButton>(44);
                __builder3.AddComponentParameter(45, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SelectNewAssessment));
                __builder3.AddComponentParameter(46, "Icon", Telerik.SvgIcons.SvgIcon.Check);
                __builder3.AddComponentParameter(47, "Class", "float-end");
                __builder3.AddComponentParameter(48, "Enabled", IsValid && !saveInProcess);
                __builder3.AddAttribute(49, "ChildContent", (RenderFragment)((__builder4) => {
                    __builder4.AddContent(50, "OK");
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
    }

    async Task<Models.Form> LoadForm()
    {
        // Copy-forward applies only when the box is both checked and visible, which means a signed
        // assessment of this form type existed at the last check.
        if (copyForwardPreviousAssessment && showCopyForwardCheckbox)
        {
            // Load the selected form and its type
            Models.Form selectedForm = await ApiService.GetAsync<Models.Form>(selectedFormId);
            FormType selectedFormType = StateService.Settings.FormTypeList.Find(f => f.Id == selectedFormId);

            // Find the most recent assessment for this form type
            string previousAssessmentformId = assessments
                .Where(a => a.FormName == selectedFormType.Name)
                .Where(a => a.SignedDate != null)
                .OrderByDescending(a => a.Date)
                .Select(a => a.Id)
                .FirstOrDefault();

            // The search model only supplies the Id, so the full Assessment is fetched to reach
            // its Form.
            Assessment previousAssessment = await ApiService.GetAsync<Assessment>(previousAssessmentformId);
            Models.Form previousForm = previousAssessment.Form;

            return selectedForm.ApplyCopyForwardBehavior(previousForm);
        }
        else return await ApiService.GetAsync<Models.Form>(selectedFormId);
    }

    async Task LookupAssessments()
    {
        // Reads memberInfo.Id, so memberInfo must be set before this runs. The result replaces
        // assessments as a whole, and checkbox visibility is then recomputed for the current form
        // type.
        List<AssessmentSearchModel> memberAssessments
            = await ApiService.GetListAsync<Assessment, AssessmentSearchModel>(
                new Dictionary<string, object> { { "MemberId", memberInfo.Id } }, "AssessmentSearchModel/ByMember");
        assessments = memberAssessments;
        CheckPreviousAssessments();
    }

    async Task SelectNewAssessment()
    {
        saveInProcess = true;
        // LoadForm is awaited inside the object initializer, so all of its API calls finish before
        // PutAsync is called.
        Result result = await ApiService.PutAsync(new Assessment
        {
            Member = memberInfo,
            Form = await LoadForm(),
            Date = DateTime.Today
        });
        saveInProcess = false;
        // The Id returned by the save identifies the new assessment; origin=member goes to the
        // detail page in the query string.
        NavManager.NavigateTo("assessmentDetail/" + result.Id + "?origin=member");
    }

    void CheckPreviousAssessments()
    {
        // Indicate whether any selected assessments exist for the selected form type
        FormType selectedFormType
            = string.IsNullOrEmpty(selectedFormId)
            ? null
            : StateService.Settings.FormTypeList.Find(f => f.Id == selectedFormId);
        showCopyForwardCheckbox = selectedFormType != null
            && assessments != null
            && assessments.Any(a => a.SignedDate != null && a.FormName == selectedFormType.Name);

    }
}

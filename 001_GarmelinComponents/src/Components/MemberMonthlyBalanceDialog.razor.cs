/*
 * Shows a member's balance totals for one benefit plan and opens a modal window that lists monthly
 * balances. On initialization it loads the payment sources and then the member's totals through
 * the API service. Each total appears only when a payment source with that exact name exists.
 * Clicking the totals sets the flag that shows the window. The window's grid gets the same member,
 * plan and source list, and calls back to refetch the totals after its balances change.
 */
using Garmelin.Components.MonthlyBalanceDialogs;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Blazor.Components;

namespace Garmelin.Components
{
  public class MemberMonthlyBalanceDialog : ComponentBase
  {
    /// <summary>
    /// Fetched once during initialization. It is used both to decide which total rows appear and as
    /// the grid's source list.
    /// </summary>
    private List<PaymentSource> paymentSources;

    [Inject]
    private IApiService ApiService { get; set; }

    [CascadingParameter]
    public Member Member { get; set; }

    [Parameter] 
    public string BenefitPlanId { get; set; }

    /// <summary>
    /// Stays null until the first fetch completes, so nothing in the clickable summary renders
    /// before then.
    /// </summary>
    private TotalMemberBalance totalMemberBalance;

    private bool dialogVisible;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
      // Payment sources are assigned before the totals in OnInitializedAsync, so a non-null total
      // means BalanceRow can safely query paymentSources.
      if (totalMemberBalance != null)
      {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenMonthlyBalancesDialog));
        builder.AddAttribute(2, "class", "link");
        // The "C" format uses the current culture's currency, so 1234.5 becomes "$1,234.50" under
        // en-US.
        builder.AddContent(3, BalanceRow("Medicare A", totalMemberBalance.MedicareATotal.ToString("C")));
        builder.AddContent(4, BalanceRow("Medicare B", totalMemberBalance.MedicareBTotal.ToString("C")));
        builder.AddContent(5, BalanceRow("Medicare D", totalMemberBalance.MedicareDTotal.ToString("C")));
        builder.AddContent(6, BalanceRow("Medicaid", totalMemberBalance.MedicaidTotal.ToString("C")));
        builder.AddContent(7, BalanceRow("Private Pay", totalMemberBalance.PrivatePayTotal.ToString("C")));
        builder.CloseElement();
      }

      // The window is always part of the tree and is shown or hidden only through the Visible
      // parameter.
      builder.OpenComponent<TelerikWindow>(8);
      builder.AddComponentParameter(9, "Width", "750px");
      builder.AddComponentParameter(10, "Height", "450px");
      builder.AddComponentParameter(11, "Centered", true);
      builder.AddComponentParameter(12, "Resizable", false);
      builder.AddComponentParameter(13, "Draggable", false);
      builder.AddComponentParameter(14, "Modal", true);
      builder.AddComponentParameter(15, "Visible", dialogVisible);
      // Keeps the flag in step when the Close action hides the window, so the next click sets it
      // to true again and reopens it.
      builder.AddComponentParameter(16, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => dialogVisible = value));
      builder.AddComponentParameter(17, "WindowTitle", (RenderFragment)(title => title.AddContent(0, "Monthly Balances")));
      builder.AddComponentParameter(18, "WindowActions", (RenderFragment)(actions =>
      {
        actions.OpenComponent<WindowAction>(0);
        actions.AddComponentParameter(1, "Name", "Close");
        actions.CloseComponent();
      }));
      builder.AddComponentParameter(19, "WindowContent", (RenderFragment)(content =>
      {
        content.OpenComponent<MonthlyBalanceSummaryGrid>(0);
        content.AddComponentParameter(1, "Member", Member);
        content.AddComponentParameter(2, "BenefitPlanId", BenefitPlanId);
        content.AddComponentParameter(3, "PaymentSources", paymentSources);
        // The callback is created with this component as its receiver, so the totals re-render
        // once the refetch finishes.
        content.AddComponentParameter(4, "OnMonthlyBalancesUpdated", EventCallback.Factory.Create(this, ReloadTotalMemberBalance));
        content.CloseComponent();
      }));
      builder.CloseComponent();
    }

    private RenderFragment BalanceRow(string paymentSourceName, string total) => builder =>
    {
      // The comparison is an exact, case-sensitive match against the hard-coded label, and a
      // source with no match yields an empty fragment.
      if (!paymentSources.Any(p => p.Name == paymentSourceName))
      {
        return;
      }

      builder.OpenElement(0, "div");
      builder.AddAttribute(1, "class", "row");
      builder.OpenElement(2, "div");
      builder.AddAttribute(3, "class", "col");
      builder.AddContent(4, paymentSourceName);
      builder.CloseElement();
      builder.OpenElement(5, "div");
      builder.AddAttribute(6, "class", "col");
      builder.AddContent(7, total);
      builder.CloseElement();
      builder.CloseElement();
    };

    protected override async Task OnInitializedAsync()
    {
      await base.OnInitializedAsync();

      // A null filter is passed, so the request carries no query values.
      paymentSources = await ApiService.GetListAsync<MonthlyBalance, PaymentSource>(null, "PaymentSources");

      totalMemberBalance = await GetTotalMemberBalance();
    }

    private async Task<TotalMemberBalance> GetTotalMemberBalance()
    {
      // This reads Member.Id, so the cascaded Member must be present before initialization runs.
      return await ApiService.GetAsync<MonthlyBalance, TotalMemberBalance>(
        new Dictionary<string, string>
        {
          { "memberId", Member.Id },
          { "benefitPlanId", BenefitPlanId }
        },
        "TotalMemberBalance");
    }

    private void OpenMonthlyBalancesDialog()
    {
      dialogVisible = true;
    }

    private async Task ReloadTotalMemberBalance()
    {
      totalMemberBalance = await GetTotalMemberBalance();
    }
  }
}

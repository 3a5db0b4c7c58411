/*
 * Shows a checkbox and a paged Telerik grid of monthly balance summaries, with one currency column
 * per payment source and a total in each column footer. The grid's OnRead handler fills the shared
 * search parameters from the component parameters, queries the API, and stores per-source totals
 * for the footers to read. Clicking an amount looks up the matching monthly balance, and when
 * exactly one exists it is stored so the next render shows an edit dialog. Saving, deleting or
 * cancelling clears that selection and rebinds the grid from page one, and save and delete also
 * raise OnMonthlyBalancesUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Garmelin.Models;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace Garmelin.Components;

public class MonthlyBalanceSummaryGrid : ComponentBase
{
    [Inject]
    private IApiService ApiService { get; set; }

    [Parameter]
    public Member Member { get; set; }

    [Parameter]
    public string BenefitPlanId { get; set; }

    [Parameter]
    public bool ShowSearchParameters { get; set; }

    [Parameter]
    public List<PaymentSource> PaymentSources { get; set; } = new();

    [Parameter]
    public int PageSize { get; set; } = 10;
    /// <summary>
    /// Shared query state: the checkbox writes ShowNonZeroBalancesOnly, the pager writes
    /// CurrentPage, and GetMonthlyBalanceSummaries overwrites member, plan, Take and
    /// inactive-member fields before every query.
    /// </summary>
    private MonthlyBalanceSearchParameters parameters = new MonthlyBalanceSearchParameters();

    [Parameter]
    public EventCallback OnMonthlyBalancesUpdated { get; set; }

    [CascadingParameter]
    public DialogFactory Dialogs { get; set; }

    /// <summary>
    /// Set by the reference capture during render and used by ReloadMonthlyBalanceSummaries to
    /// force a new OnRead.
    /// </summary>
    private TelerikGrid<MonthlyBalanceSummary> monthlyBalanceSummaryGrid;

    /// <summary>
    /// Each of these five flags is true only when PaymentSources holds an entry whose Name matches
    /// exactly. A null list gives false. The flags decide which payment source columns are visible.
    /// </summary>
    private bool IsMedicareA
    {
        get
        {
            if (this.PaymentSources is not null)
            {
                return this.PaymentSources.Any(p => p.Name == "Medicare A");
            }

            return false;
        }
    }

    private bool IsMedicareB
    {
        get
        {
            if (this.PaymentSources is not null)
            {
                return this.PaymentSources.Any(p => p.Name == "Medicare B");
            }

            return false;
        }
    }

    private bool IsMedicareD
    {
        get
        {
            if (this.PaymentSources is not null)
            {
                return this.PaymentSources.Any(p => p.Name == "Medicare D");
            }

            return false;
        }
    }

    private bool IsMedicaid
    {
        get
        {
            if (this.PaymentSources is not null)
            {
                return this.PaymentSources.Any(p => p.Name == "Medicaid");
            }

            return false;
        }
    }

    private bool IsPrivatePay
    {
        get
        {
            if (this.PaymentSources is not null)
            {
                return this.PaymentSources.Any(p => p.Name == "Private Pay");
            }

            return false;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card-body");
        builder.OpenComponent<TelerikCheckBox<bool>>(2);
        builder.AddComponentParameter(3, "Id", "showNonZeroBalancesOnlyCheckbox");
        // Resets to page one and rebinds, so the grid queries again using the flag that
        // ValueChanged stores in parameters.
        builder.AddComponentParameter(4, "OnChange", EventCallback.Factory.Create<object>(this, this.ReloadMonthlyBalanceSummaries));
        builder.AddComponentParameter(5, "Value", this.parameters.ShowNonZeroBalancesOnly);
        builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => this.parameters.ShowNonZeroBalancesOnly = value));
        builder.AddComponentParameter(7, "ValueExpression", (Expression<Func<bool>>)(() => this.parameters.ShowNonZeroBalancesOnly));
        builder.CloseComponent();
        builder.AddMarkupContent(8, "<label for=\"showNonZeroBalancesOnlyCheckbox\">non-zero balances only</label>");
        builder.CloseElement();

        builder.OpenComponent<TelerikGrid<MonthlyBalanceSummary>>(10);
        builder.AddComponentParameter(11, "Size", ThemeConstants.Grid.Size.Small);
        builder.AddComponentParameter(12, "Class", "no-click no-scroll");
        builder.AddComponentParameter(13, "Sortable", false);
        builder.AddComponentParameter(14, "Pageable", true);
        // The grid's page size follows parameters.Take, which each read sets from the PageSize
        // parameter.
        builder.AddComponentParameter(15, "PageSize", this.parameters.Take);
        builder.AddComponentParameter(16, "SelectionMode", GridSelectionMode.None);
        builder.AddComponentParameter(17, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, this.GetMonthlyBalanceSummaries));
        builder.AddComponentParameter(18, "Page", this.parameters.CurrentPage);
        // Keeps parameters.CurrentPage in step with the pager, so the next query asks for the page
        // the user moved to.
        builder.AddComponentParameter(19, "PageChanged", EventCallback.Factory.Create<int>(this, value => this.parameters.CurrentPage = value));
        builder.AddAttribute(20, "GridColumns", (RenderFragment)(columns =>
        {
            columns.OpenComponent<GridColumn>(0);
            columns.AddComponentParameter(1, "Field", "ServiceMonth");
            columns.AddComponentParameter(2, "Title", "Month");
            columns.AddComponentParameter(3, "DisplayFormat", "{0:M/yyyy}");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(4);
            columns.AddComponentParameter(5, "Title", "Member");
            // The member name column is shown only when no Member is given, which means rows can
            // belong to different members.
            columns.AddComponentParameter(6, "Visible", (bool?)(this.Member == null));
            columns.AddAttribute(7, "Template", (RenderFragment<object>)(context => memberBuilder =>
                memberBuilder.AddContent(0, MemberExtensions.FormatFullNameLastFirstId(((MonthlyBalanceSummary)context).Member))));
            columns.CloseComponent();

            // Each call wraps its column in its own region numbered 8–12, so the sequence numbers
            // inside the helper can restart at zero.
            this.AddPaymentSourceColumn(columns, 8, "MedicareATotal", "Medicare A", this.IsMedicareA, () => this.medicareATotal);
            this.AddPaymentSourceColumn(columns, 9, "MedicareBTotal", "Medicare B", this.IsMedicareB, () => this.medicareBTotal);
            this.AddPaymentSourceColumn(columns, 10, "MedicareDTotal", "Medicare D", this.IsMedicareD, () => this.medicareDTotal);
            this.AddPaymentSourceColumn(columns, 11, "MedicaidTotal", "Medicaid", this.IsMedicaid, () => this.medicaidTotal);
            this.AddPaymentSourceColumn(columns, 12, "PrivatePayTotal", "Private Pay", this.IsPrivatePay, () => this.privatePayTotal);
        }));
        builder.AddComponentReferenceCapture(21, value => this.monthlyBalanceSummaryGrid = (TelerikGrid<MonthlyBalanceSummary>)value);
        builder.CloseComponent();

        // The dialog exists only while a balance is selected, and each of its callbacks clears the
        // selection.
        if (this.selectedMonthlyBalance != null)
        {
            builder.OpenComponent<MonthlyBalanceDialog>(22);
            builder.AddComponentParameter(23, "MonthlyBalance", this.selectedMonthlyBalance);
            builder.AddComponentParameter(24, "PaymentSources", this.PaymentSources);
            builder.AddComponentParameter(25, "OnUpdate", EventCallback.Factory.Create(this, this.SaveMonthlyBalance));
            builder.AddComponentParameter(26, "OnDelete", EventCallback.Factory.Create(this, this.DeleteMonthlyBalance));
            builder.AddComponentParameter(27, "OnCancel", EventCallback.Factory.Create(this, this.CancelMonthlyBalanceUpdate));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Adds one payment source column. Its cell template comes from GetColumnTemplate(field), so
    /// clicking a cell uses the same field name. The footer calls getTotal only when it renders, so
    /// it shows the total stored by the latest read, formatted as currency in the current culture.
    /// </summary>
    private void AddPaymentSourceColumn(RenderTreeBuilder builder, int sequence, string field, string title, bool visible, Func<decimal> getTotal)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<GridColumn>(0);
        builder.AddComponentParameter(1, "Field", field);
        builder.AddComponentParameter(2, "Template", this.GetColumnTemplate(field));
        builder.AddComponentParameter(3, "Title", title);
        builder.AddComponentParameter(4, "Visible", (bool?)visible);
        builder.AddAttribute(5, "FooterTemplate", (RenderFragment<FooterTemplateContext>)(context => footerBuilder =>
            footerBuilder.AddContent(0, getTotal().ToString("C"))));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private async Task GetMonthlyBalanceSummaries(GridReadEventArgs args)
    {
        // With no Member, MemberId is null and the search is not limited to one member. Inactive
        // members are always included.
        this.parameters.MemberId = this.Member?.Id;
        this.parameters.BenefitPlanId = this.BenefitPlanId;
        this.parameters.Take = this.PageSize;
        this.parameters.ShowInactiveMembers = true;

        var result = await this.ApiService.SearchPagedAsync<MonthlyBalance, MonthlyBalanceSummary>(this.parameters, action: "Summaries");
        args.Data = result.Data;
        args.Total = result.TotalCount;

        // Aggregate names drop the "Total" suffix that the column fields carry. When there is no
        // aggregation, or no entry with that name, the total falls back to 0.
        this.medicareATotal = result.Aggregation?.DecimalAggregates.Find(a => a.FieldName == "MedicareA")?.Value ?? 0;
        this.medicareBTotal = result.Aggregation?.DecimalAggregates.Find(a => a.FieldName == "MedicareB")?.Value ?? 0;
        this.medicareDTotal = result.Aggregation?.DecimalAggregates.Find(a => a.FieldName == "MedicareD")?.Value ?? 0;
        this.medicaidTotal = result.Aggregation?.DecimalAggregates.Find(a => a.FieldName == "Medicaid")?.Value ?? 0;
        this.privatePayTotal = result.Aggregation?.DecimalAggregates.Find(a => a.FieldName == "PrivatePay")?.Value ?? 0;
    }

    /// <summary>
    /// The page is reset before Rebind, because Rebind runs OnRead, and OnRead sends
    /// parameters.CurrentPage with the query.
    /// </summary>
    private void ReloadMonthlyBalanceSummaries()
    {
        this.parameters.CurrentPage = 1;

        this.monthlyBalanceSummaryGrid.Rebind();
    }

    /// <summary>
    /// Turns a column field into a payment source by removing "Total" and comparing against names
    /// with their spaces removed. For example, "MedicareATotal" becomes "MedicareA", which matches
    /// "Medicare A". The search then asks for the balances of that member, source and month.
    /// </summary>
    private async Task SelectMonthlyMemberBalancePaymentSource(string paymentSourceTotalName, MonthlyBalanceSummary monthlyBalanceSummary)
    {
        var paymentSourceName = paymentSourceTotalName.Replace("Total", "");
        var selectedPaymentSource = this.PaymentSources.FirstOrDefault(p => p.Name.Replace(" ", "") == paymentSourceName);

        var result = await this.ApiService.SearchPagedAsync<MonthlyBalance>(new MonthlyBalanceSearchParameters
        {
            MemberId = monthlyBalanceSummary.MemberId,
            PaymentSourceId = selectedPaymentSource.Id,
            ShowNonZeroBalancesOnly = false,
            ServiceMonth = monthlyBalanceSummary.ServiceMonth,
            ShowInactiveMembers = true,
            Take = 2,
        });

        // More than one match or no match only shows an alert. Exactly one match becomes the
        // selection, which opens the dialog.
        if (result.TotalCount > 1)
        {
            await Dialogs.AlertAsync($"Found multiple {monthlyBalanceSummary.ServiceMonth: M-yyyy} {paymentSourceName} monthly balances for this member.");
        }
        else if (result.TotalCount == 0)
        {
            await Dialogs.AlertAsync($"Found no {monthlyBalanceSummary.ServiceMonth: M-yyyy} {paymentSourceName} monthly balances for this member.");
        }
        else
        {
            this.selectedMonthlyBalance = result.Data.FirstOrDefault();
        }
    }

    /// <summary>
    /// While this is non-null, the edit dialog is rendered. Save, delete and cancel reset it to
    /// null.
    /// </summary>
    private MonthlyBalance selectedMonthlyBalance;

    private TotalMemberBalance totalMemberBalance;
    /// <summary>
    /// Written by GetMonthlyBalanceSummaries and read lazily by the footer templates.
    /// </summary>
    private decimal medicareATotal, medicareBTotal, medicareDTotal, medicaidTotal, privatePayTotal;

    /// <summary>
    /// Builds a cell template that uses reflection to read the named property from the row. It
    /// unboxes the value as decimal, so the property must be of type decimal. The value is shown as
    /// currency in a div styled as a link.
    /// </summary>
    public RenderFragment<object> GetColumnTemplate(string propertyName)
    {
        return (context) => builder =>
        {
            var contextType = context.GetType();
            var property = contextType.GetProperty(propertyName);
            var propertyType = property.PropertyType;
            var propertyValue = (decimal)property.GetValue(context);
            var displayValue = propertyValue.ToString("C");

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "link");
            // The click handler captures the field name and the row, so
            // SelectMonthlyMemberBalancePaymentSource can work out which source and month were
            // clicked.
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectMonthlyMemberBalancePaymentSource(propertyName, (MonthlyBalanceSummary)context)));
            builder.AddContent(4, displayValue);
            builder.CloseElement();
        };
    }

    /// <summary>
    /// After the update is stored, the selection is cleared so the dialog disappears. The grid then
    /// reloads from page one and the parent is notified.
    /// </summary>
    private async Task SaveMonthlyBalance()
    {
        await this.ApiService.PutAsync(this.selectedMonthlyBalance);

        this.selectedMonthlyBalance = null;

        this.ReloadMonthlyBalanceSummaries();

        await this.OnMonthlyBalancesUpdated.InvokeAsync();
    }

    /// <summary>
    /// Closes the dialog and reloads the grid without notifying the parent, since nothing was sent
    /// to the API.
    /// </summary>
    private void CancelMonthlyBalanceUpdate()
    {
        this.selectedMonthlyBalance = null;

        this.ReloadMonthlyBalanceSummaries();
    }

    /// <summary>
    /// Mirrors SaveMonthlyBalance, but deletes the selected balance instead of updating it.
    /// </summary>
    private async Task DeleteMonthlyBalance()
    {
        await this.ApiService.DeleteAsync(this.selectedMonthlyBalance);

        this.selectedMonthlyBalance = null;

        this.ReloadMonthlyBalanceSummaries();

        await this.OnMonthlyBalancesUpdated.InvokeAsync();
    }
}

/*
 * Edits a claim's institutional dates and codes in a window: the principal procedure code, other
 * procedure codes, occurrence codes and spans, condition codes and value codes. Each handler
 * writes straight into the Claim parameter rather than into a copy, so the parent sees each edit
 * at once. ShowWindow opens the window, and saving or cancelling closes it and then returns
 * control through one of the two callbacks. Add and delete handlers end by reassigning the
 * collection to a fresh list, while update handlers change the existing items in place.
 */
using System.Linq;
using Garmelin.Models;
using static Garmelin.Models.Claim;
using Garmelin.Common.Extensions;

using Microsoft.AspNetCore.Components;
using Telerik.SvgIcons;

namespace Garmelin.Components;

public partial class ClaimDateAndCodeFields : ComponentBase
{
    [Parameter]
    public Claim Claim { get; set; }

    [Parameter]
    public bool ReadOnly { get; set; }

    [Parameter]
    public EventCallback DatesAndCodesChangedCallback { get; set; }

    [Parameter]
    public EventCallback ClaimReloadCallback { get; set; }

    /// <summary>
    /// Set by ShowWindow and cleared by both the save and cancel handlers before their callbacks
    /// run.
    /// </summary>
    private bool windowVisible = false;

    private void ShowWindow()
    {
        windowVisible = true;
    }

    private async Task SaveDatesAndCodesChange()
    {
        windowVisible = false;
        await DatesAndCodesChangedCallback.InvokeAsync();
    }

    /// <summary>
    /// The edits already sit in Claim, so nothing is undone here; restoring the stored values is
    /// left to whatever handles ClaimReloadCallback.
    /// </summary>
    private async Task CancelDatesAndCodesChange()
    {
        windowVisible = false;
        await ClaimReloadCallback.InvokeAsync();
    }

    /// <summary>
    /// Keeps PrincipalProcedureCode null unless it holds a code or a date: clearing the code when
    /// no date is set drops the whole entry, while clearing it with a date present keeps the entry
    /// with an empty code.
    /// </summary>
    private void UpdatePrincipalProcedureCode(string? code = null)
    {
        if (code.IsNullOrEmpty() && Claim.InstitutionalFields.PrincipalProcedureCode?.Date == null)
        {
            Claim.InstitutionalFields.PrincipalProcedureCode = null;
            return;
        }

        Claim.InstitutionalFields.PrincipalProcedureCode ??= new ClaimProcedureCode();
        Claim.InstitutionalFields.PrincipalProcedureCode.Code = code;
    }

    /// <summary>
    /// Mirrors UpdatePrincipalProcedureCode for the date: a null date with no code left removes the
    /// entry, otherwise the entry is created on demand and its date is set.
    /// </summary>
    private void UpdatePrincipalProcedureDate(DateTime? date = null)
    {
        if (date == null && (Claim.InstitutionalFields.PrincipalProcedureCode == null || Claim.InstitutionalFields.PrincipalProcedureCode.Code.IsNullOrEmpty()))
        {
            Claim.InstitutionalFields.PrincipalProcedureCode = null;
            return;
        }

        Claim.InstitutionalFields.PrincipalProcedureCode ??= new ClaimProcedureCode();
        Claim.InstitutionalFields.PrincipalProcedureCode.Date = date;
    }

    private void AddOtherProcedureCode()
    {
        // Index is the new item's zero-based position, so with two items present the new one gets
        // Index 2; the other Add methods set no Index.
        Claim.InstitutionalFields.OtherProcedureCodes.Add(new ClaimProcedureCode() { Index = Claim.InstitutionalFields.OtherProcedureCodes.Count });
        Claim.InstitutionalFields.OtherProcedureCodes = Claim.InstitutionalFields.OtherProcedureCodes.ToList(); // applies state change
    }

    /// <summary>
    /// The index is one-based, so index 1 edits the first item. An index past the end or below 1
    /// falls back to the last item, and on an empty list both lookups give null and the assignment
    /// throws a NullReferenceException. Every other Update method using this lookup behaves the
    /// same way.
    /// </summary>
    private void UpdateOtherProcedureCode(int index, string code)
    {
        var items = Claim.InstitutionalFields.OtherProcedureCodes;
        (items.ElementAtOrDefault(index - 1) ?? items.ElementAtOrDefault(items.Count - 1)).Code = code;
    }

    private void UpdateOtherProcedureDate(int index, DateTime? date)
    {
        var items = Claim.InstitutionalFields.OtherProcedureCodes;
        (items.ElementAtOrDefault(index - 1) ?? items.ElementAtOrDefault(items.Count - 1)).Date = date;
    }

    private void DeleteOtherProcedureCode(ClaimProcedureCode claimProcedureCode)
    {
        Claim.InstitutionalFields.OtherProcedureCodes.Remove(claimProcedureCode);
        Claim.InstitutionalFields.OtherProcedureCodes = Claim.InstitutionalFields.OtherProcedureCodes.ToList();  // applies state change
    }

    private void UpdateOccurrenceCode(int index, string code)
    {
        var items = Claim.InstitutionalFields.OccurrenceCodes;
        (items.ElementAtOrDefault(index - 1) ?? items.ElementAtOrDefault(items.Count - 1)).Code = code;
    }

    private void UpdateOccurrenceDate(int index, DateTime? date)
    {
        var items = Claim.InstitutionalFields.OccurrenceCodes;
        (items.ElementAtOrDefault(index - 1) ?? items.ElementAtOrDefault(items.Count - 1)).Date = date;
    }

    private void DeleteOccurrenceCode(ClaimOccurrenceCode occurrenceCode)
    {
        Claim.InstitutionalFields.OccurrenceCodes.Remove(occurrenceCode);
        Claim.InstitutionalFields.OccurrenceCodes = Claim.InstitutionalFields.OccurrenceCodes.ToList();  // applies state change
    }

    private void AddOccurrenceCode()
    {
        Claim.InstitutionalFields.OccurrenceCodes.Add(new ClaimOccurrenceCode());
        Claim.InstitutionalFields.OccurrenceCodes = Claim.InstitutionalFields.OccurrenceCodes.ToList(); // applies state change
    }

    private void UpdateOccurrenceSpanCode(int index, string code)
    {
        var items = Claim.InstitutionalFields.OccurrenceSpans;
        (items.ElementAtOrDefault(index - 1) ?? items.ElementAtOrDefault(items.Count - 1)).Code = code;
    }
    private void UpdateOccurrenceSpanStartDate(int index, DateTime? date)
    {
        var items = Claim.InstitutionalFields.OccurrenceSpans;
        (items.ElementAtOrDefault(index - 1) ?? items.ElementAtOrDefault(items.Count - 1)).StartDate = date;
    }

    private void UpdateOccurrenceSpanEndDate(int index, DateTime? date)
    {
        var items = Claim.InstitutionalFields.OccurrenceSpans;
        (items.ElementAtOrDefault(index - 1) ?? items.ElementAtOrDefault(items.Count - 1)).EndDate = date;
    }

    private void DeleteOccurrenceSpan(ClaimOccurrenceSpan occurrenceSpan)
    {
        Claim.InstitutionalFields.OccurrenceSpans.Remove(occurrenceSpan);
        Claim.InstitutionalFields.OccurrenceSpans = Claim.InstitutionalFields.OccurrenceSpans.ToList();  // applies state change
    }

    private void AddOccurrenceSpan()
    {
        Claim.InstitutionalFields.OccurrenceSpans.Add(new ClaimOccurrenceSpan());
        Claim.InstitutionalFields.OccurrenceSpans = Claim.InstitutionalFields.OccurrenceSpans.ToList(); // applies state change
    }

    private void UpdateConditionCode(int index, string code)
    {
        // Unlike the other Update methods, the index here is zero-based and used directly with no
        // fallback, so an out-of-range index throws.
        Claim.InstitutionalFields.ConditionCodes[index] = code;
    }

    private void DeleteConditionCode(string conditionCode)
    {
        // Removal is by value, so with duplicate codes the entry taken out is the first equal
        // string, not necessarily the row the user acted on.
        Claim.InstitutionalFields.ConditionCodes.Remove(conditionCode);
        Claim.InstitutionalFields.ConditionCodes = Claim.InstitutionalFields.ConditionCodes.ToList();  // applies state change
    }

    private void AddConditionCode()
    {
        // A new condition code starts as an empty string rather than null.
        Claim.InstitutionalFields.ConditionCodes.Add("");
        Claim.InstitutionalFields.ConditionCodes = Claim.InstitutionalFields.ConditionCodes.ToList(); // applies state change
    }

    private void UpdateValueCode(int index, string code)
    {
        var items = Claim.InstitutionalFields.ValueCodes;
        (items.ElementAtOrDefault(index - 1) ?? items.ElementAtOrDefault(items.Count - 1)).Code = code;
    }

    /// <summary>
    /// Uses the same one-based lookup with last-item fallback as UpdateValueCode, so both fields of
    /// one row stay on the same item.
    /// </summary>
    private void UpdateValueAmount(int index, decimal amount)
    {
        var items = Claim.InstitutionalFields.ValueCodes;
        (items.ElementAtOrDefault(index - 1) ?? items.ElementAtOrDefault(items.Count - 1)).Amount = amount;
    }

    private void DeleteValueCode(ClaimValueCode valueCode)
    {
        Claim.InstitutionalFields.ValueCodes.Remove(valueCode);
        Claim.InstitutionalFields.ValueCodes = Claim.InstitutionalFields.ValueCodes.ToList();  // applies state change
    }

    private void AddValueCode()
    {
        Claim.InstitutionalFields.ValueCodes.Add(new ClaimValueCode());
        Claim.InstitutionalFields.ValueCodes = Claim.InstitutionalFields.ValueCodes.ToList(); // applies state change
    }
}

using System.Text.RegularExpressions;
using Garmelin.Models;
using Garmelin.Models.ViewModels;

namespace Garmelin.Components;

/// <summary>How AuthProviderGrid shows the frequency of an authorization whose service is an HCPCS code (a letter and four digits): in units.</summary>
public static class HcpcsDisplayExtensions
{
    public static bool IsHCPCSCode(this AuthenticatedProviderUser user, CodeRange codeRange) =>
        codeRange?.ProcedureCodeStart != null && Regex.IsMatch(codeRange.ProcedureCodeStart, "^[A-Za-z][0-9]{4}$");

    public static string GetHcpcsUnitDescriptionDisplay(this AuthorizationFrequency frequency) =>
        frequency == null ? string.Empty : $"{frequency.InputUnitCount} Unit{(frequency.InputUnitCount != 1 ? "s" : "")} per {frequency.InputInterval.GetDisplayName()}";

    public static string GetCostPerUnitDescriptionDisplay(this AuthorizationFrequency frequency, UnitDefinition unitDefinition) =>
        frequency == null ? string.Empty : $"{frequency.CostPerUnit:C} per Unit (1 Unit = {unitDefinition.GetDisplayName()})";
}

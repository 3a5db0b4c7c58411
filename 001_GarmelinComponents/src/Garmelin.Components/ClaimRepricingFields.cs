/*
 * Renders a claim's external repricing result as a series of labelled StackedField components.
 * OnInitialized deserializes the claim's JSON pricing text once into a ClaimResult. Rendering then
 * emits the total allowed amount, acute-care fields, adjustments, factors and messages, and skips
 * any group that is null. AddField builds every field.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using Garmelin.Models;
using Garmelin.Models.ViewModels.ClaimRepricing;

namespace Garmelin.Components;

public class ClaimRepricingFields : ComponentBase
{
    [Parameter]
    public Claim Claim { get; set; }

    /// <summary>
    /// Stays null when the claim has no pricing text, and then nothing is rendered.
    /// </summary>
    ClaimResult claimResult;
    protected override void OnInitialized()
    {
        base.OnInitialized();
        if (Claim.ExternalPricingInfo != null)
        {
            // This runs only at initialization, so a Claim parameter that changes later does not
            // refresh the fields.
            claimResult = JsonConvert.DeserializeObject<ClaimResult>(Claim.ExternalPricingInfo);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (claimResult == null)
        {
            return;
        }

        var summary = claimResult.RepriceSummary;
        AddField(builder, 0, "Total Allowed", summary.TotalAllowedAmount.ToString("C"));

        if (summary.Acute != null)
        {
            var acute = summary.Acute;
            // Values are typed object so that preformatted currency strings and unformatted values
            // can share one ordered list.
            var acuteFields = new (string Label, object Value)[]
            {
                ("DRG", acute.DRG.Code),
                ("Version", acute.DRG.Version),
                ("Capital DSH", acute.CapitalDSH.ToString("C")),
                ("Capital FSP", acute.CapitalFSP.ToString("C")),
                ("Capital HSP", acute.CapitalHSP.ToString("C")),
                ("Capital IME", acute.CapitalIME.ToString("C")),
                ("Capital Outlier", acute.CapitalOutlier),
                ("Operating DSH", acute.OperatingDSH.ToString("C")),
                ("Operating FSP", acute.OperatingFSP.ToString("C")),
                ("Operating HSP", acute.OperatingHSP.ToString("C")),
                ("Operating IME", acute.OperatingIME.ToString("C")),
                ("Operating Outlier", acute.OperatingOutlier),
                ("Organ Acquisition Charges", acute.OrganAcquisitionCharges.ToString("C")),
                ("Pass Through Amount", acute.PassThroughAmount.ToString("C")),
            };

            for (int i = 0; i < acuteFields.Length; i++)
            {
                // A whitespace separator goes only between fields. For example, 14 fields get 13
                // separators.
                if (i > 0)
                {
                    // Loop iterations reuse sequence numbers 10 and 11 because Blazor sequence
                    // numbers mark a position in the code, not an instance. Each group starts ten
                    // apart, so AddField's three numbers per call stay within their group.
                    builder.AddMarkupContent(10, "\n        ");
                }
                AddField(builder, 11, acuteFields[i].Label, acuteFields[i].Value);
            }
        }

        if (summary.Adjustments != null)
        {
            foreach (var adjustment in summary.Adjustments)
            {
                AddField(builder, 20, "Adj - " + adjustment.Name, adjustment.Value.ToString("C"));
            }
        }

        if (summary.Factors != null)
        {
            foreach (var factor in summary.Factors)
            {
                AddField(builder, 30, "Factor - " + factor.Name, factor.Value);
            }
        }

        if (claimResult.Messages != null)
        {
            foreach (var message in claimResult.Messages)
            {
                AddField(builder, 40, message.Code, message.Comment);
            }
        }
    }

    /// <summary>
    /// Uses sequence for the component, sequence+1 for Label and sequence+2 for a ChildContent
    /// fragment that writes the value as text.
    /// </summary>
    private static void AddField(RenderTreeBuilder builder, int sequence, string label, object value)
    {
        builder.OpenComponent<StackedField>(sequence);
        builder.AddComponentParameter(sequence + 1, "Label", label);
        builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(content => content.AddContent(0, value)));
        builder.CloseComponent();
    }
}

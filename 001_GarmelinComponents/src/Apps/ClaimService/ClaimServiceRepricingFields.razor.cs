/*
 * Parses the claim service's external pricing JSON into a ServiceLineResult when the component
 * initializes, then flattens its edit detail into display strings. The ClaimService parameter
 * feeds the parsing step, and FormatEditDetail builds the strings, using MapEditDataType and
 * MapGender to turn codes into labels.
 */
using System.Collections.Generic;
using System.Linq;
using Garmelin.Common.Extensions;
using static Garmelin.Models.Claim;
using Garmelin.Models.ViewModels.ClaimRepricing;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;

namespace Garmelin.Components
{
    public partial class ClaimServiceRepricingFields
    {
        [Parameter]
        public ClaimService ClaimService { get; set; }

        private ServiceLineResult serviceLineResult;
        private List<string> formattedEdits;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            if (ClaimService.ExternalPricingInfo.IsNotNullOrEmpty())
            {
                // Any exception is swallowed. If formatting throws after parsing succeeds,
                // serviceLineResult is set but formattedEdits stays null.
                try
                {
                    serviceLineResult = JsonConvert.DeserializeObject<ServiceLineResult>(ClaimService.ExternalPricingInfo);
                    formattedEdits = FormatEditDetail(serviceLineResult.EditDetail);
                }
                catch { }
            }
        }

        private List<string> FormatEditDetail(Garmelin.Models.ViewModels.ClaimRepricing.EditDetail editDetail)
        {
            // Strings come out grouped by category in a fixed order: data, age, gender, MUE, then
            // CCI. For example, a data edit with DataType "1" and Data "X" yields "General, HCPCS,
            // X, <comment>".
            return editDetail.DataEdits
                .Select(e => $"General, {MapEditDataType(e.DataType)}, {e.Data}, {e.Comment}")
                .Concat(editDetail.AgeEdits.Select(e => $"Age, {e.AllowedAgeRange}, {e.Comment} {e.DiagnosisCode}"))
                .Concat(editDetail.GenderEdits.Select(e => $"Gender, {MapGender(e.AllowedGender)}, {e.Comment} {e.DiagnosisCode}"))
                .Concat(editDetail.MUEs.Select(e => $"MUE, {e.AllowedUnits} units, {e.Comment}, {e.Rationale}"))
                .Concat(editDetail.CCIEdits.Select(e => $"CCI, {e.Comment}")).ToList();
        }

        private string MapEditDataType(string dataTypeCode)
        {
            // Any code outside "1" to "6", including null, maps to "Undefined".
            return dataTypeCode switch
            {
                "1" => "HCPCS",
                "2" => "Revenue",
                "3" => "ICDPR",
                "4" => "ICDDX",
                "5" => "Modifier",
                "6" => "Data",
                _ => "Undefined"
            };
        }

        private string MapGender(string genderCode)
        {
            // Any value other than "1" or "2" maps to "Unspecified".
            return genderCode switch
            {
                "1" => "Male",
                "2" => "Female",
                _ => "Unspecified"
            };
        }
    }
}

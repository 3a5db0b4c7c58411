/*
 * Wraps a filterable Telerik combo box that fetches claim batches from IApiService as the user
 * types and reports the chosen batch id to the parent through ClaimBatchSelected. The box's OnRead
 * goes to LoadClaimBatches and its OnChange goes to SelectClaimBatch. Both share
 * selectedClaimBatchId, which is the bound value and also the fallback search text when nothing is
 * typed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Garmelin.Common.Extensions;
using Garmelin.Models.ViewModels;
using Garmelin.Models;
using Garmelin.Services;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace Garmelin.Components
{
    public class ClaimBatchComboBox : ComponentBase
    {
        /// <summary>
        /// Written both by the two-way Value binding and by SelectClaimBatch.
        /// </summary>
        private string selectedClaimBatchId;

        [Inject] IApiService ApiService { get; set; }

        [Parameter] public EventCallback<string> ClaimBatchSelected { get; set; }


        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<TelerikComboBox<ClaimBatchSearchModel, string>>(0);
            __builder.AddComponentParameter(1, "Class", "garmelin-combobox");
            __builder.AddComponentParameter(2, "Placeholder", "Any Batch");
            // "Name" and "Id" are property names on ClaimBatchSearchModel that the box shows and
            // returns as its value.
            __builder.AddComponentParameter(3, "TextField", "Name");
            __builder.AddComponentParameter(4, "ValueField", "Id");
            __builder.AddComponentParameter(5, "Filterable", true);
            __builder.AddComponentParameter(6, "Width", "350px");
            __builder.AddComponentParameter(7, "OnRead", EventCallback.Factory.Create<ComboBoxReadEventArgs>(this, LoadClaimBatches));
            __builder.AddComponentParameter(8, "OnChange", EventCallback.Factory.Create<object>(this, SelectClaimBatch));
            __builder.AddComponentParameter(9, "Value", selectedClaimBatchId);
            __builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.CreateInferred<string>(this, __value => selectedClaimBatchId = __value, selectedClaimBatchId));
            __builder.AddComponentParameter(11, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => selectedClaimBatchId));
            __builder.CloseComponent();
        }

        private async Task SelectClaimBatch(object selectedValue)
        {
            selectedClaimBatchId = (string)selectedValue;
            // Keeps the field in step with the committed choice, then passes the same id to the
            // parent.
            await ClaimBatchSelected.InvokeAsync((string)selectedValue);
        }

        private async Task LoadClaimBatches(ComboBoxReadEventArgs args)
        {
            // Only the first filter is read, and with no filter the search string is null.
            var searchString = ((FilterDescriptor)args.Request.Filters.FirstOrDefault())?.Value?.ToString();
            // When nothing is typed, searching by the selected id lets the current choice be found
            // again.
            if (searchString.IsNullOrEmpty() && selectedClaimBatchId.IsNotNullOrEmpty())
            {
                searchString = selectedClaimBatchId;
            }

            // A search needs at least two characters, so "a" gives an empty list while "ab" asks
            // for page 1 of up to 20 batches sorted by Name ascending.
            if (searchString.IsNotNullOrEmpty() && searchString.Length >= 2)
            {
                var result = await ApiService.SearchPagedAsync<ClaimBatch, ClaimBatchSearchModel>(new ClaimBatchParameters { SearchString = searchString, CurrentPage = 1, Take = 20, OrderBy = "Name,asc" });
                // A null result leaves args.Data null.
                args.Data = result?.Data;
            }
            else
            {
                args.Data = Enumerable.Empty<ClaimBatchSearchModel>();
            }
        }
    }
}

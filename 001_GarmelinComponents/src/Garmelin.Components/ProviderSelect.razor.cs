/*
 * Code-behind for a provider picker in a Telerik grid window. The grid fetches each page through
 * ReadItems, which queries the API service with the billing provider and search text. A changed
 * search resets to page one and rebinds the grid. Clicking a row turns it into the selected
 * provider, hides the window and raises both change callbacks.
 */
using System.Threading.Tasks;
using Garmelin.Models;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace Garmelin.Components
{
    public partial class ProviderSelect
    {
        [Inject] private IApiService ApiService { get; set; }

        [Parameter] public ProviderInfo Provider { get; set; }
        [Parameter] public BillingProviderInfo BillingProvider { get; set; }
        [Parameter] public EventCallback<ProviderInfo> ProviderChanged { get; set; }

		[Parameter] public EventCallback ProviderChangedParentCallback { get; set; }

		[Parameter] public bool Enabled { get; set; } = true;

		private int currentPage = 1;

		private string searchString;
		private string previousSearchString;

		private bool windowVisible = false;
		private TelerikGrid<ProviderSearchModel> providerGrid;

        /// <summary>
        /// Copies four fields from the clicked row into a new ProviderInfo, then awaits
        /// ProviderChanged before the parameterless parent callback, so a bound parent has the new
        /// provider first.
        /// </summary>
        private async void OnRowClickHandler(GridRowClickEventArgs args)
        {
            var clickedProvider = args.Item as ProviderSearchModel;

            this.Provider = new ProviderInfo
            {
                Id = clickedProvider.Id,
                Name = clickedProvider.Name,
                State = clickedProvider.State,
                MedicareLocality = clickedProvider.MedicareLocality
            };

			this.windowVisible = false;

			if (this.ProviderChanged.HasDelegate)
                await this.ProviderChanged.InvokeAsync(this.Provider);

            if (this.ProviderChangedParentCallback.HasDelegate)
                await this.ProviderChangedParentCallback.InvokeAsync();
        }

        private void OnSearchChange(object theUserInput)
        {
            var theUserSearch = theUserInput as string;
            // Identical input, including null when nothing was searched before, returns early and
            // skips a reload.
            if (theUserSearch == previousSearchString)
                return;

            previousSearchString = theUserSearch;
            this.currentPage = 1;
            // Rebind makes the grid call ReadItems again.
            this.providerGrid.Rebind();
        }
		protected async Task ReadItems(GridReadEventArgs args)
		{
			// A null BillingProvider sends a null id; paging comes from the grid request, with
			// sorting fixed to last name ascending.
			var parameters = new ProviderParameters
			{
				BillingProviderId = BillingProvider?.Id,
                SearchString = searchString,
                OrderBy = "LastName,asc",
				CurrentPage = args.Request.Page, //these two coming from the args
				Take = args.Request.PageSize
			};

			PagedResult<ProviderSearchModel> result = await ApiService.SearchPagedAsync<Provider, ProviderSearchModel>(parameters);
			args.Data = result.Data;
			// Total is the full match count, which the grid pages against.
			args.Total = result.TotalCount;
		}
	}
}

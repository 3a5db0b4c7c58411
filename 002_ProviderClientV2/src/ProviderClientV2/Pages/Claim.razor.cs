/*
 * Code-behind for the provider claims page: it shows two Telerik grids, one for claims and one for
 * payments, both scoped to the billing provider selected in StateService. The claims grid reads
 * through ApiService using the shared claimParameters, so search text, a payment row click and
 * ClearSearch all change those parameters and then rebind. A StateService change reloads both
 * grids. Payment rows can also download an EOP PDF, which is streamed to the browser through JS
 * interop.
 */
using Garmelin.Common.Extensions;
using Garmelin.Components;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using Telerik.Blazor.Components;

namespace Garmelin.ProviderClientV2.Pages
{
    [Authorize(Policy = "ProviderPortalUser")]
    public partial class Claim : ProviderBaseComponent
    {
        [Inject] private NavigationManager Navigation { get; set; }
        [Inject] private IConfiguration Configuration { get; set; }
        [Inject] private IProviderAuthenticationService ProviderAuthenticationService { get; set; }
        [Inject] private IJSRuntime JsRuntime { get; set; }
        [Inject] private HttpClient Http { get; set; }
        [Inject] private IApiService ApiService { get; set; }

        /// <summary>
        /// Rebind() on these grid references makes the grid read its data again.
        /// </summary>
        private TelerikGrid<ClaimSearchModel> claimGrid;
        private TelerikGrid<BillingProviderPayment> paymentGrid;
        private bool displayLarge;
        private AuthenticatedProviderUser currentUser;
        private bool claimWindowVisible;
        private bool showHelp;
        private ClaimSearchModel selectedClaim;

        /// <summary>
        /// Persists across reads, so filters, payment batch and page settings set elsewhere all
        /// feed the next GetClaims call.
        /// </summary>
        private ClaimParameters claimParameters = new ClaimParameters();
        [CascadingParameter] private AuthenticatedProviderUser CurrentUser { get; set; }
        /// <summary>
        /// Uses the server's local zone when the user has no time zone; FindSystemTimeZoneById
        /// throws for an id the system does not know.
        /// </summary>
        private TimeZoneInfo CurrentUserTimeZone
        {
            get
            {
                if (string.IsNullOrEmpty(CurrentUser?.TimeZone))
                {
                    return TimeZoneInfo.Local;
                }
                return TimeZoneInfo.FindSystemTimeZoneById(CurrentUser.TimeZone);
            }
        }
        protected override void OnInitialized()
        {
            currentUser = StateService.CurrentUser;
            base.OnInitialized();
            // Users without a primary billing provider are sent to the root; NavigateTo does not
            // stop this method, so the subscription below still runs.
            if (StateService.CurrentUser?.PrimaryBillingProvider == null)
            {
                Navigation.NavigateTo("/", false);
            }
            // Any state change, such as picking another billing provider, reloads both grids.
            StateService.OnChange += ReloadData;
        }

        private void ShowClaim(GridRowClickEventArgs args)
        {
            selectedClaim = (ClaimSearchModel)args.Item;
            claimWindowVisible = true;
        }

        protected async Task GetClaims(GridReadEventArgs args)
        {
            claimParameters.BillingProviderId = StateService.SelectedBillingProvider.Id;
            // Only the page size comes from the grid request; the page number is whatever
            // claimParameters currently holds.
            claimParameters.Take = args.Request.PageSize;
            var result = await ApiService.SearchPagedAsync<Claim, ClaimSearchModel>(claimParameters);
            args.Data = result?.Data;
            // A null result shows no rows and a total of 0.
            args.Total = result?.TotalCount ?? 0;
        }

        private void ReloadClaims()
        {
            claimParameters.CurrentPage = 1;
            claimGrid.Rebind();
        }
        private string previousClaimSearchString;
        private void OnClaimSearchChange(object value)
        {
            string newValue = (string)value;
            // Skips the reload when the text is unchanged, so an identical value does not query
            // the API again.
            if (newValue == previousClaimSearchString)
                return;

            previousClaimSearchString = newValue;
            claimParameters.CurrentPage = 1;
            ReloadClaims();
        }

        private void ReloadData()
        {
            ReloadClaims();
            paymentGrid.Rebind();
        }

        private void ClearSearch()
        {
            // Also drops any payment batch filter set by SelectPayment.
            claimParameters.Clear();
            claimGrid.Rebind();
            paymentGrid.Rebind();
        }

        // -----------------------------
        // Payments
        // -----------------------------
        protected async Task GetPayments(GridReadEventArgs args)
        {
            var paymentParameters = new BillingProviderPaymentParameters()
            {
                BillingProviderId = StateService.SelectedBillingProvider.Id,
                CurrentPage = args.Request.Page,
                Take = args.Request.PageSize,
                OrderBy = "CreatedDate,desc"
            };
            var result = await ApiService.SearchPagedAsync<BillingProviderPayment>(paymentParameters);
            args.Data = result?.Data;
            args.Total = result?.TotalCount ?? 0;
        }

        private async Task DownloadEopDocument(GridCommandEventArgs args)
        {
            var payment = (BillingProviderPayment)args.Item;
            var response = await ApiService.GetStreamAsync<BillingProviderPayment>(payment.Id, "streameop");
            if (response != null && response.CanRead)
            {
                var fileSize = response.Length;
            }

            // The whole stream is read into memory, then rewrapped so the JS function receives it
            // as a named file, e.g. eop-{provider name}-{IdShort}.pdf.
            var result = response.ToByteArray();
            await JsRuntime.InvokeVoidAsync("downloadFileFromStream", $"eop-{payment.BillingProvider.Name}-{payment.IdShort}.pdf",
                new DotNetStreamReference(stream: new MemoryStream(result)));
        }

        private void SelectPayment(GridRowClickEventArgs args)
        {
            // Other filters are cleared first, so the claims grid shows only claims from the
            // clicked payment's batch, matched by its short id.
            claimParameters.Clear();
            claimParameters.PaymentBatchId = ((BillingProviderPayment)args.Item).PaymentBatchId.ToShortId();
            claimGrid.Rebind();
        }
        public override async Task Refresh()
        {
            // Copies the state's current user into the cascading property.
            CurrentUser = StateService.CurrentUser;
        }
    }
}

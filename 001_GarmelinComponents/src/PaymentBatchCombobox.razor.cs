/*
 * Backs a payment-batch combo box. Each read searches the API for up to 20 batches matching the
 * typed filter, or the remembered selection when the filter is empty. A chosen value is stored and
 * then passed to the parent through the callback.
 */
using Garmelin.Common.Extensions;
using Garmelin.Common.Helpers;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace Garmelin.Components;

public partial class PaymentBatchComboBox {
    [Parameter]public EventCallback<string> PaymentBatchSelected { get; set; }
    /// <summary>
    /// Lets a read with no typed filter still search for the chosen batch.
    /// </summary>
    private string selectedPaymentBatchId;

    private async Task SelectPaymentBatch(object selectedValue) {
        selectedPaymentBatchId = (string)selectedValue;
        await PaymentBatchSelected.InvokeAsync((string)selectedValue);
    }

    private async Task LoadPaymentBatches(ComboBoxReadEventArgs args) {
        // Only the first filter's value is used; with no filters the term is null.
        var searchTerm = ((FilterDescriptor)args.Request.Filters.FirstOrDefault())?.Value?.ToString();
        if (string.IsNullOrEmpty(searchTerm) && selectedPaymentBatchId.IsNotNullOrEmpty()) {
            searchTerm = selectedPaymentBatchId;
        }

        // Terms under two characters return an empty list: "a" gives nothing, while "ab" fetches
        // page one, 20 items, sorted by name.
        if (searchTerm.IsNotNullOrEmpty() && searchTerm.Length >= 2) {
            var pagedCompanies = await ApiService.SearchPagedAsync<PaymentBatch, PaymentBatchSearchModel>(
                new PaymentBatchParameters {
                    SearchString = searchTerm,
                    CurrentPage = 1,
                    Take = 20,
                    OrderBy = "Name,asc"
                });

            // A null response leaves Data null rather than empty.
            args.Data = pagedCompanies?.Data;
        }
        else {
            args.Data = Enumerable.Empty<PaymentBatchSearchModel>();
        }
    }

}

/*
 * A Blazor component that receives injected API and state services but defines no parameters,
 * markup or methods beyond the ComponentBase defaults.
 */
using System.Dynamic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Garmelin.Models;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using Garmelin.Services;

namespace Garmelin.Components;

public class MonthlyCapitatedPaymentGrid : ComponentBase
{
    [Inject]
    private IApiService ApiService { get; set; }

    [Inject]
    private IStateService StateService { get; set; }
}

// Stands in for Telerik UI for Blazor (not served by NuGet): the step settings of the date/time pickers.
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor.Components
{
    internal interface IStepHost { void SetStep(int seconds); }

    public class DateTimePickerSteps : ComponentBase
    {
        [CascadingParameter] IStepHost Picker { get; set; }
        [Parameter] public int Minute { get; set; }
        [Parameter] public int Second { get; set; }

        protected override void OnParametersSet() => Picker?.SetStep(Minute > 0 ? Minute * 60 : Second);
    }

    public class TimePickerSteps : ComponentBase
    {
        [CascadingParameter] IStepHost Picker { get; set; }
        [Parameter] public int Minute { get; set; }

        protected override void OnParametersSet() => Picker?.SetStep(Minute * 60);
    }
}

// Stands in for Telerik UI for Blazor (not served by NuGet): the validation messages of the field named by For.
using Microsoft.AspNetCore.Components.Forms;

namespace Telerik.Blazor.Components
{
    public class TelerikValidationMessage<TValue> : ValidationMessage<TValue> { }
}

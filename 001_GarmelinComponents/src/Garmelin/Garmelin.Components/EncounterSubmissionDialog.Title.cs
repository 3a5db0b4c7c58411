/*
 * Extends the encounter submission dialog with injected JavaScript and API services and a render
 * step that writes its title.
 */
using System.Runtime.Versioning;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Garmelin.Models;
using Garmelin.Services;

namespace Garmelin.Components;

public partial class EncounterSubmissionDialog : MComponent
{
    [Inject]
    private IJSRuntime JsRuntime { get; set; } = null!;

    [Inject]
    private IApiService ApiService { get; set; } = null!;

    private void RenderTitle(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(10, "\n        Encounter Submission\n        ");
        // If EncounterSubmission is null, the chain short-circuits and no id follows the title.
        builder.AddContent(11, EncounterSubmission?.Id.ToShortId());
    }
}

using Garmelin.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;

namespace Garmelin.Components;

public class ServiceAuthorizationSelect : ComponentBase
{
	[Parameter]
	public List<ServiceAuthorization> ServiceAuthorizations { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<CheckboxList<ServiceAuthorization>>(0);
		builder.AddAttribute(1, "Data", ServiceAuthorizations);
		builder.CloseComponent();
	}
}

/*
 * Renders a checkbox list of service authorizations by building a CheckboxList component by hand,
 * labeling each item with its authorization number and code range and keying it by Id, while
 * SelectedValues is passed through as the list's selection.
 */
using Garmelin.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Garmelin.Components;

public class ServiceAuthorizationSelect : ComponentBase
{
	[Parameter]
	public List<ServiceAuthorization> ServiceAuthorizations { get; set; }

	[Parameter]
	public ObservableCollection<string> SelectedValues { get; set; } = new();

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<CheckboxList<ServiceAuthorization>>(0);
		builder.AddAttribute(1, "Data", ServiceAuthorizations);
		// When CodeRange is null the label is just the bracketed number and a trailing space, for
		// example "[A12] ".
		builder.AddAttribute(2, "TextField", (Func<ServiceAuthorization, string>)(a => $"[{a.AuthorizationNumber}] {a.CodeRange?.Display}"));
		builder.AddAttribute(3, "ValueField", (Func<ServiceAuthorization, object>)(a => a.Id));
		builder.AddAttribute(4, "SelectedValues", SelectedValues);
		builder.CloseComponent();
	}
}

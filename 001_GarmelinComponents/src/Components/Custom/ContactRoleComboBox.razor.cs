/*
 * Renders a filterable Telerik combo box of contact roles, built in code rather than in markup.
 * Options are not given up front: each time the combo box raises its read event, the full list is
 * fetched through the API service. The Telerik data-source extension then applies that request's
 * filter to the list before returning it. A selection is stored in Role and reported to the parent
 * through ContactRoleChanged. Role has no [Parameter] attribute, so a parent cannot preset it from
 * markup.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Garmelin.Services;
using Garmelin.Models.Parameters;
using Telerik.Blazor.Components;
using Garmelin.Models;
using Telerik.DataSource.Extensions;

namespace Garmelin.Components;

public class ContactRoleComboBox : ComponentBase
{
    [Inject] IApiService ApiService { get; set; }

    /// <summary>
    /// Current selection, written both by the ValueChanged binding and by SelectRole.
    /// </summary>
    public string Role { get; set; }

    [Parameter]
    public EventCallback<string> ContactRoleChanged { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikComboBox<ContactRole, string>>(0);
        builder.AddComponentParameter(1, "Class", "garmelin-combobox");
        builder.AddComponentParameter(2, "Placeholder", "Any Contact Role");
        builder.AddComponentParameter(3, "TextField", "Name");
        // Text and value both use Name, so the bound value is the role's name string rather than
        // any id.
        builder.AddComponentParameter(4, "ValueField", "Name");
        builder.AddComponentParameter(5, "Filterable", true);
        builder.AddComponentParameter(6, "Width", "350px");
        // With OnRead, the combo box asks for its data through LoadContactRoles instead of holding
        // a fixed Data list.
        builder.AddComponentParameter(7, "OnRead", EventCallback.Factory.Create<ComboBoxReadEventArgs>(this, LoadContactRoles));
        builder.AddComponentParameter(8, "OnChange", EventCallback.Factory.Create<object>(this, SelectRole));
        builder.AddComponentParameter(9, "Value", Role);
        builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Role = value));
        // Value, ValueChanged and ValueExpression together form Blazor's two-way binding trio on
        // Role.
        builder.AddComponentParameter(11, "ValueExpression", (Expression<Func<string>>)(() => Role));
        builder.CloseComponent();
    }

    async Task SelectRole(object selectedValue)
    {
        // OnChange hands over an object; the cast assumes it is a string or null.
        Role = (string)selectedValue;
        await ContactRoleChanged.InvokeAsync((string)selectedValue);
    }

    async Task LoadContactRoles(ComboBoxReadEventArgs args)
    {
        // Every read fetches the whole list, and ToDataSourceResult filters it in memory using
        // args.Request.
        var contactRoles = await ApiService.GetListAsync<ContactRole>();
        args.Data = contactRoles.ToDataSourceResult(args.Request).Data;
    }
}

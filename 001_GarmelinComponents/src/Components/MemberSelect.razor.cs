/*
 * Shows the selected member as text and lets the user pick a different member from a searchable,
 * paged grid in a modal window. A search box and an Active checkbox write into one shared
 * parameters object. The grid's read handler sends that object to the API, and search or checkbox
 * changes force the grid to reload. Clicking a row copies the row into a new MemberInfo, closes
 * the window, raises MemberChanged with it and then fires the parent callback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Garmelin.Models;
using Garmelin.Models.Parameters;
using Garmelin.Services;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Garmelin.Models.ViewModels;

namespace Garmelin.Components;

public class MemberSelect : ComponentBase
{
  [Inject]
  private IApiService ApiService { get; set; }

  [Parameter]
  public bool Enabled { get; set; } = true;

  [Parameter]
  public MemberInfo Member { get; set; }

  [Parameter]
  public EventCallback<MemberInfo> MemberChanged { get; set; }

  /// <summary>
  /// Invoked with no argument after MemberChanged, once a row has been chosen.
  /// </summary>
  [Parameter]
  public EventCallback MemberChangedParentCallback { get; set; }

  private bool editWindowVisible = false;

  protected override void BuildRenderTree(RenderTreeBuilder builder)
  {
    // A FullName of "F" with ExternalMemberId "42" renders as "F (42)". With no member, the
    // placeholder text is shown.
    string memberText = Member != null ? Member.FullName + " (" + Member.ExternalMemberId + ")" : "Select Member";

    // When disabled, the text is plain content with no click handler, so the window cannot be
    // opened from here.
    if (Enabled)
    {
      builder.OpenElement(0, "span");
      builder.AddAttribute(1, "class", "fake-link");
      builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenMemberGridWindow));
      builder.AddContent(3, memberText);
      builder.CloseElement();
    }
    else
    {
      builder.AddContent(4, memberText);
    }

    builder.OpenComponent<TelerikWindow>(5);
    builder.AddComponentParameter(6, "Width", "800px");
    builder.AddComponentParameter(7, "Height", "520px");
    builder.AddComponentParameter(8, "Centered", true);
    builder.AddComponentParameter(9, "Modal", true);
    builder.AddComponentParameter(10, "Visible", editWindowVisible);
    builder.AddComponentParameter(11, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => editWindowVisible = value));
    builder.AddComponentParameter(12, "WindowTitle", (RenderFragment)(title => title.AddContent(0, "Select Member")));
    builder.AddComponentParameter(13, "WindowActions", (RenderFragment)(actions =>
    {
      actions.OpenComponent<WindowAction>(0);
      actions.AddComponentParameter(1, "Name", "Close");
      actions.CloseComponent();
    }));
    builder.AddComponentParameter(14, "WindowContent", (RenderFragment)BuildWindowContent);
    builder.CloseComponent();
  }

  private void BuildWindowContent(RenderTreeBuilder builder)
  {
    builder.OpenElement(0, "div");
    builder.AddAttribute(1, "style", "padding-bottom: 10px;");

    builder.OpenComponent<TelerikTextBox>(2);
    builder.AddComponentParameter(3, "Class", "garmelin-textbox");
    // ValueChanged stores each edit into parameters.SearchString, while OnChange is what triggers
    // the reload.
    builder.AddComponentParameter(4, "OnChange", EventCallback.Factory.Create<object>(this, OnSearchChange));
    builder.AddComponentParameter(5, "Width", "200px");
    builder.AddComponentParameter(6, "Placeholder", "search by name, id, etc...");
    builder.AddComponentParameter(7, "Value", parameters.SearchString);
    builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => parameters.SearchString = value));
    builder.AddComponentParameter(9, "ValueExpression", (Expression<Func<string>>)(() => parameters.SearchString));
    builder.CloseComponent();

    builder.OpenComponent<TelerikCheckBox<bool?>>(10);
    // Rebinding makes the grid call LoadMembers again with the updated Active flag. The current
    // page is left as it is.
    builder.AddComponentParameter(11, "OnChange", EventCallback.Factory.Create<object>(this, () => memberGrid.Rebind()));
    builder.AddComponentParameter(12, "Value", parameters.Active);
    builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<bool?>(this, (bool? value) => parameters.Active = value));
    builder.AddComponentParameter(14, "ValueExpression", (Expression<Func<bool?>>)(() => parameters.Active));
    builder.CloseComponent();

    builder.AddContent(15, " ");
    builder.OpenElement(16, "label");
    builder.AddContent(17, "Active?");
    builder.CloseElement();
    builder.CloseElement();

    builder.OpenComponent<TelerikGrid<MemberSearchModel>>(18);
    builder.AddComponentParameter(19, "Size", ThemeConstants.Grid.Size.Small);
    builder.AddComponentParameter(20, "Sortable", false);
    builder.AddComponentParameter(21, "Pageable", true);
    // Taking the page size from parameters.Take keeps the pager and the API request in agreement,
    // at 10 rows by default.
    builder.AddComponentParameter(22, "PageSize", parameters.Take);
    builder.AddComponentParameter(23, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, OnRowClickHandler));
    // Called whenever the grid needs data, including after each Rebind call.
    builder.AddComponentParameter(24, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, LoadMembers));
    builder.AddComponentParameter(25, "Class", "no-scroll");
    builder.AddComponentParameter(26, "Page", parameters.CurrentPage);
    builder.AddComponentParameter(27, "PageChanged", EventCallback.Factory.Create<int>(this, (int value) => parameters.CurrentPage = value));
    builder.AddComponentParameter(28, "GridColumns", (RenderFragment)(columns =>
    {
      AddColumn(columns, 0, "IdShort", "ID", "100px");
      AddColumn(columns, 1, "FullNameLastFirst", "Name");
      AddColumn(columns, 2, "MedicaidId", "Medicaid", "150px");
      AddColumn(columns, 3, "BirthDate", "DOB", "130px", "{0:MM/dd/yyyy}");
      AddColumn(columns, 4, "Plans", "Plans");
    }));
    // The reference is assigned when the grid renders inside the window content. The search and
    // checkbox handlers rely on it to call Rebind.
    builder.AddComponentReferenceCapture(29, grid => memberGrid = (TelerikGrid<MemberSearchModel>)grid);
    builder.CloseComponent();
  }

  /// <summary>
  /// Adds one grid column. Width and DisplayFormat are set only when given, so omitted values fall
  /// back to the grid's defaults.
  /// </summary>
  private static void AddColumn(RenderTreeBuilder builder, int sequence, string field, string title, string width = null, string displayFormat = null)
  {
    // The region gives each call its own sequence scope, so every column can reuse the numbers 0
    // to 4 without clashing with its siblings.
    builder.OpenRegion(sequence);
    builder.OpenComponent<GridColumn>(0);
    builder.AddComponentParameter(1, "Field", field);
    builder.AddComponentParameter(2, "Title", title);
    if (width != null)
    {
      builder.AddComponentParameter(3, "Width", width);
    }
    if (displayFormat != null)
    {
      builder.AddComponentParameter(4, "DisplayFormat", displayFormat);
    }
    builder.CloseComponent();
    builder.CloseRegion();
  }

  private void OpenMemberGridWindow()
  {
    editWindowVisible = true;
  }

  /// <summary>
  /// Only the listed fields are copied from the search row into a new MemberInfo. All other
  /// MemberInfo members keep their defaults.
  /// </summary>
  private async void OnRowClickHandler(GridRowClickEventArgs args)
  {
    var dataItem = (MemberSearchModel)args.Item;

    Member = new MemberInfo
    {
      Id = dataItem.Id,
      FirstName = dataItem.FirstName,
      LastName = dataItem.LastName,
      MiddleName = dataItem.MiddleName,
      PreferredName = dataItem.PreferredName,
      FullName = dataItem.FullName,
      ExternalMemberId = dataItem.ExternalMemberId,
      IdShort = dataItem.IdShort
    };

    // The window is hidden before the callbacks run, so it closes even if a parent handler takes
    // time.
    editWindowVisible = false;

    await MemberChanged.InvokeAsync(Member);

    await MemberChangedParentCallback.InvokeAsync();
  }

  /// <summary>
  /// Shared state for the textbox, checkbox, pager and API call. With Active set to true, the first
  /// load asks for active members, ten per page, using the given OrderBy string. Grid sorting is
  /// turned off, so ordering comes only from that string.
  /// </summary>
  private MemberParameters parameters = new MemberParameters()
  {
    OrderBy = "LastName,desc",
    Take = 10,
    Active = true
  };

  /// <summary>
  /// Starts as null, so a first change to an empty string still differs and triggers a reload.
  /// </summary>
  private string previousSearchString;

  private TelerikGrid<MemberSearchModel> memberGrid { get; set; }

  private void OnSearchClick()
  {
    parameters.CurrentPage = 1;
  }

  private void OnSearchChange(object theUserInput)
  {
    // Any input that is not a string becomes null here.
    string currentSearchString = theUserInput as string;

    if (currentSearchString == previousSearchString)  // Avoid multiple calls with the same string
    {
      return;
    }

    previousSearchString = currentSearchString; // Remember for the next call

    // Returning to page 1 means a new search starts at its first page of results rather than at
    // the page number from the previous search.
    parameters.CurrentPage = 1;

    memberGrid.Rebind();
  }

  /// <summary>
  /// Paging, search text and the Active flag come from the shared parameters object rather than
  /// from args. Only the returned data and total count are written back, so the pager can work out
  /// the page count.
  /// </summary>
  protected async Task LoadMembers(GridReadEventArgs args)
  {
    var results = await ApiService.SearchPagedAsync<Member, MemberSearchModel>(parameters);

    args.Data = results.Data;
    args.Total = results.TotalCount;
  }
}

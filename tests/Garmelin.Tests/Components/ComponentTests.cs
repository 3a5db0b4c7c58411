/*
 * Renders the library's shared controls with bUnit and checks their markup and callbacks. The
 * constructor builds one ProviderStateServiceV2 over a FakeApi HTTP client and fake session
 * storage, and registers it as IStateService. Permission-gated controls therefore read whatever
 * SignIn last loaded. SignIn can be called again to swap the grants, and an already rendered
 * Secure updates in place. Configuration comes from the _config dictionary.
 */
using System.Collections.ObjectModel;
using Blazored.SessionStorage;
using Bunit;
using Garmelin.Components;
using Garmelin.Components.Form;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Garmelin.Tests.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Form = Garmelin.Models.Form;

namespace Garmelin.Tests.Components;

// The library's shared controls rendered with bunit over the portal's state service, whose permissions come from the API's secure-area list.
public class ComponentTests : BunitContext
{
    /// <summary>
    /// Serves the HTTP calls of the state service's HttpService; SignIn sets Answer to decide what
    /// each URL returns.
    /// </summary>
    private readonly FakeApi _api = new();
    private readonly ProviderStateServiceV2 _state;
    /// <summary>
    /// Read when the IConfiguration singleton is first resolved, so a key must be added before the
    /// render that first uses configuration.
    /// </summary>
    private readonly Dictionary<string, string> _config = new();

    public ComponentTests()
    {
        var session = new SessionStorageService(new FakeSessionStorage());
        // The same SessionStorageService instance fills both storage parameters, so both share one
        // fake storage.
        _state = new(new HttpService(_api.Client()), session, session, null, new ProviderStateContainer());
        Services.AddSingleton<IStateService>(_state);
        Services.AddSingleton<IConfiguration>(_ => new ConfigurationBuilder().AddInMemoryCollection(_config).Build());
        // Loose mode answers unplanned JavaScript calls with default results instead of failing
        // the render.
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    // Signs a provider user in with these permissions (on the renderer's dispatcher, as the layout does).
    private Task SignIn(params SecureAreaAccess[] accesses) => Renderer.Dispatcher.InvokeAsync(() =>
    {
        // Only the secure-area list request gets the given grants; every other URL gets a default
        // SystemSettings.
        _api.Answer = url => url.StartsWith("ProviderUser/GetSecureAreaList") ? FakeApi.Json(accesses) : FakeApi.Json(new SystemSettings());
        _state.CurrentUser = new AuthenticatedProviderUser { Username = "pat@clinic.test", PrimaryBillingProvider = new() { Id = "billingproviders/1" } };
        // Returning InitAsync's task makes an awaited SignIn finish only once permissions are
        // loaded.
        return _state.InitAsync();
    });

    [Fact]
    public void Checkbox_list_shows_the_selected_values_and_adds_and_removes_on_change()
    {
        // Starts with b selected; the control must edit this same collection rather than hand back
        // a new one, which Assert.Same checks below.
        var selected = new ObservableCollection<string> { "b" };
        ObservableCollection<string> raised = null;
        var cut = Render<CheckboxList<string>>(p => p
            .Add(c => c.Data, new[] { "a", "b", "c" })
            .Add(c => c.TextField, (Func<string, string>)(s => s.ToUpper()))
            .Add(c => c.ValueField, (Func<string, object>)(s => s))
            .Add(c => c.SelectedValues, selected)
            .Add(c => c.SelectedValuesChanged, v => raised = v));

        // Only index 1 (b) is checked, and TextField's upper-casing gives the first label A.
        Assert.Equal(new[] { false, true, false }, cut.FindAll("input[type=checkbox]").Select(i => i.HasAttribute("checked")));
        Assert.Equal("A", cut.Find("label[for=checkbox0]").TextContent);

        // Checking a adds it and unchecking b removes it, leaving exactly { a }.
        cut.Find("#checkbox0").Change(true);
        cut.Find("#checkbox1").Change(false);
        Assert.Equal(new[] { "a" }, selected);
        Assert.Same(selected, raised);
    }

    [Fact]
    public void Single_select_button_raises_the_picked_value_and_moves_the_selection()
    {
        string picked = null;
        var cut = Render<SingleSelectButton>(p => p
            .Add(c => c.Data, new[] { "Yes", "No", "Unknown" })
            .Add(c => c.Value, "No")
            .Add(c => c.ValueChanged, v => picked = v));

        // Value No marks the middle button as selected.
        Assert.Equal("No", cut.Find("button.k-selected").TextContent);
        // Index 2 is Unknown. The callback only records the value and never passes it back as
        // Value, so the moved selection shows the button tracks its own choice.
        cut.FindAll("button")[2].Click();
        Assert.Equal("Unknown", picked);
        Assert.Equal("Unknown", cut.Find("button.k-selected").TextContent);
    }

    [Fact]
    public void Yes_no_button_raises_true_for_its_yes_label_and_false_for_its_no_label()
    {
        var changes = new List<bool>();
        var onChange = new List<bool>();
        var cut = Render<YesNoButton>(p => p
            .Add(c => c.YesNo, true)
            .Add(c => c.TrueLabel, "Shared")
            .Add(c => c.FalseLabel, "Private")
            .Add(c => c.YesNoChanged, v => changes.Add(v))
            .Add(c => c.OnChange, v => onChange.Add(v)));
        Assert.Equal("Shared", cut.Find("button.k-selected").TextContent);

        // Index 1 is the FalseLabel button. Distinct().Single() needs at least one raise, with
        // every raise carrying the same value.
        cut.FindAll("button")[1].Click();
        Assert.Equal((false, false), (changes.Distinct().Single(), onChange.Distinct().Single()));

        changes.Clear();
        onChange.Clear();
        // Re-rendering with YesNo false selects Private; clicking index 0 (Yes) must then give
        // true on both callbacks.
        cut.Render(p => p.Add(c => c.YesNo, false));
        Assert.Equal("Private", cut.Find("button.k-selected").TextContent);
        cut.FindAll("button")[0].Click();
        Assert.Equal((true, true), (changes.Distinct().Single(), onChange.Distinct().Single()));
    }

    /// <summary>
    /// A Reply button needing Write on SecureArea.Messages, rendered fresh on each call so it reads
    /// the current grants.
    /// </summary>
    private IRenderedComponent<MButton> Button() => Render<MButton>(p => p
        .Add(c => c.Area, SecureArea.Messages)
        .Add(c => c.Access, AccessLevel.Write)
        .AddChildContent("Reply"));

    [Fact]
    public async Task MButton_shows_only_with_the_permission_it_names()
    {
        // Read is below the Write the button asks for, so no button renders.
        await SignIn(new SecureAreaAccess(SecureArea.Messages, AccessLevel.Read));
        Assert.Empty(Button().FindAll("button"));

        // The test expects a Write grant on SecureArea.Message to satisfy a button that names
        // SecureArea.Messages.
        await SignIn(new SecureAreaAccess(SecureArea.Message, AccessLevel.Write));
        Assert.Equal("Reply", Button().Find("button").TextContent.Trim());
    }

    [Fact]
    public async Task MButton_shows_without_the_permission_when_the_configuration_bypasses_permissions()
    {
        await SignIn(new SecureAreaAccess(SecureArea.Messages, AccessLevel.Read));
        // Added before Button() renders; the configuration is built from _config when first
        // resolved, so a later change would not be seen.
        _config["BypassPermissions"] = "true";
        Assert.Single(Button().FindAll("button"));
    }

    [Fact]
    public async Task Secure_shows_its_content_once_the_users_permissions_load()
    {
        // Rendered before anyone signs in, so the content starts hidden.
        var cut = Render<Secure>(p => p
            .Add(c => c.Area, SecureArea.Documents)
            .Add(c => c.Access, AccessLevel.Delete)
            .AddChildContent("<span id=delete>Delete</span>"));
        Assert.Empty(cut.FindAll("#delete"));

        // A Delete grant on SecureArea.Document shows the content without re-rendering; a later
        // Read-only sign-in hides it again.
        await SignIn(new SecureAreaAccess(SecureArea.Document, AccessLevel.Delete));
        Assert.Single(cut.FindAll("#delete"));

        await SignIn(new SecureAreaAccess(SecureArea.Document, AccessLevel.Read));
        Assert.Empty(cut.FindAll("#delete"));
    }

    // An assessment form: sections out of display order, a yes/no question that hides another, a multiple-choice question.
    private static Form AssessmentForm()
    {
        // Who visits is the question the Lives alone rule hides.
        var visitor = new Question { Text = "Who visits", Type = QuestionType.Text, DisplayOrder = 2, Guid = Guid.NewGuid() };
        // A Yes answer sets Who visits to hidden; the flattened test shows that answering No shows
        // it again.
        var alone = new Question
        {
            Text = "Lives alone", Type = QuestionType.Choice, DisplayOrder = 1, Guid = Guid.NewGuid(),
            Choices = new() { new Choice { Text = "Yes", Value = "Yes", DisplayOrder = 1 }, new Choice { Text = "No", Value = "No", DisplayOrder = 2 } },
            CascadingRules = new() { new CascadingRule { QuestionGuid = visitor.Guid, TriggerAnswer = "Yes", RequiredVisibility = false } },
        };
        // Starts answered Meals, so checking Bathing later gives the joined answer Meals^Bathing.
        var help = new Question
        {
            Text = "Help needed", Type = QuestionType.MultipleChoice, DisplayOrder = 3, Guid = Guid.NewGuid(), Answer = "Meals",
            Choices = new() { new Choice { Text = "Meals", Value = "Meals", DisplayOrder = 1 }, new Choice { Text = "Bathing", Value = "Bathing", DisplayOrder = 2 } },
        };
        var notes = new Question { Text = "Notes", Type = QuestionType.Text, DisplayOrder = 1, Guid = Guid.NewGuid() };
        // Sections are listed Summary then Home, and Home's questions are listed by DisplayOrder
        // 3, 2, 1. The shown order must therefore come from DisplayOrder, not from list order.
        return new Form
        {
            Sections = new()
            {
                new Section { Name = "Summary", DisplayOrder = 2, Questions = new() { notes } },
                new Section { Name = "Home", DisplayOrder = 1, Questions = new() { help, visitor, alone } },
            },
        };
    }

    /// <summary>
    /// The visible question labels, in document order.
    /// </summary>
    private static string[] Labels(IRenderedComponent<FormLayout> cut) => cut.FindAll(".stacked-field > .label").Select(l => l.TextContent.Trim()).ToArray();

    [Fact]
    public void Form_layout_shows_sections_as_tabs_in_display_order_and_moves_to_the_next_section()
    {
        var saved = new List<string>();
        var loaded = new List<string>();
        var cut = Render<FormLayout>(p => p
            .Add(c => c.Form, AssessmentForm())
            .Add(c => c.SaveSectionCallback, s => saved.Add(s))
            .Add(c => c.LoadSectionCallback, s => loaded.Add(s)));

        // Home (DisplayOrder 1) comes first, though it is second in the list.
        Assert.Equal(new[] { "Home", "Summary" }, cut.FindAll(".k-tabstrip-item").Select(t => t.TextContent.Trim()));
        Assert.Equal(new[] { "Lives alone", "Who visits", "Help needed" }, Labels(cut));

        // Next Section saves the section being left (Home) and loads the one entered (Summary).
        cut.FindAll("button").Single(b => b.TextContent.Contains("Next Section")).Click();
        Assert.Equal(new[] { "Notes" }, Labels(cut));
        Assert.Equal(new[] { "Home" }, saved);
        Assert.Equal(new[] { "Summary" }, loaded);
    }

    [Fact]
    public void Flattened_form_layout_applies_cascading_rules_and_joins_multiple_choice_answers()
    {
        var form = AssessmentForm();
        // FlattenSections shows every section's questions in one list, ordered by section and then
        // by question.
        var cut = Render<FormLayout>(p => p.Add(c => c.Form, form).Add(c => c.FlattenSections, true));
        Assert.Equal(new[] { "Lives alone", "Who visits", "Help needed", "Notes" }, Labels(cut));

        // Yes fires the cascading rule and hides Who visits; No brings it back.
        cut.FindAll("button").Single(b => b.TextContent == "Yes").Click();
        Assert.Equal(new[] { "Lives alone", "Help needed", "Notes" }, Labels(cut));
        cut.FindAll("button").Single(b => b.TextContent == "No").Click();
        Assert.Equal(new[] { "Lives alone", "Who visits", "Help needed", "Notes" }, Labels(cut));

        // Flattened, the only checkboxes belong to Help needed, and checkbox1 is its second
        // choice, Bathing.
        cut.Find("#checkbox1").Change(true);
        // Sections[1].Questions[0] is still Help needed: the layout orders what it shows without
        // reordering the form's lists.
        Assert.Equal("Meals^Bathing", form.Sections[1].Questions[0].Answer);
    }
}

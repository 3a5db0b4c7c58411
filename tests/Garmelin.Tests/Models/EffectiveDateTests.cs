/*
 * Checks which entry of an effective-dated history counts as current. EnrollmentStatus and
 * AssignedUser entries are dated relative to today, and BenefitPlan uses start and end dates. The
 * tests cover stamping each entry Historical, Current or Future, current-as-of lookups, one
 * current entry per group, and collections that re-stamp their entries on Add and Remove.
 */
using Xunit;
using Garmelin.Models;
using static Garmelin.Models.EffectiveDateStatusType;

namespace Garmelin.Tests.Models;

// Effective-dated history (enrollment statuses, care team, payment groups, addresses): which entry is current.
public class EffectiveDateTests
{
    /// <summary>
    /// Dates are offsets from today, so a negative offset has started and a positive one lies
    /// ahead.
    /// </summary>
    private static EnrollmentStatus At(string name, int days) => new() { Name = name, EffectiveDate = DateTime.Today.AddDays(days) };

    [Fact]
    public void Latest_started_entry_is_current_whatever_the_order()
    {
        // Yesterday's "now" is the latest entry already started; "next" is five days ahead and
        // therefore Future; the two older entries are Historical.
        var items = new[] { At("old", -30), At("next", 5), At("now", -1), At("older", -90) };

        var collection = new EffectiveDateCollection<EnrollmentStatus>(items);

        Assert.Equal("now", collection.Current().Name);
        // Statuses are checked in the array's own order, showing the collection stamps the items
        // in place without reordering them.
        Assert.Equal(new[] { Historical, Future, Current, Historical }, items.Select(i => i.EffectiveDateStatus));
    }

    [Fact]
    public void Entries_of_one_date_give_a_single_current()
    {
        // "a" and "b" tie on the latest started date, and only one of them may be stamped Current.
        var items = new[] { At("a", -2), At("b", -2), At("c", -9) };

        Assert.Single(items.SetEffectiveDateStatuses(), i => i.EffectiveDateStatus == Current);
    }

    [Theory]
    [InlineData(-31, null)]
    [InlineData(-30, "old")]
    [InlineData(-2, "old")]
    [InlineData(0, "now")]
    [InlineData(9, "next")]
    public void Current_as_of_a_date_is_the_latest_started_by_then(int asOfDays, string expected)
    {
        var items = new[] { At("now", -1), At("old", -30), At("next", 5) };

        // At -31 nothing has started yet, giving null; -30 and -2 find old, 0 finds now, and 9
        // finds next.
        Assert.Equal(expected, items.GetCurrent(DateTime.Today.AddDays(asOfDays))?.Name);
    }

    [Fact]
    public void Adding_and_removing_reevaluate_the_current_entry_and_notify()
    {
        var old = At("old", -30);
        var collection = new EffectiveDateCollection<EnrollmentStatus>(new[] { old });
        var changes = 0;
        collection.CollectionChanged += (_, _) => changes++;

        var newer = At("newer", -3);
        // Adding a later entry makes it Current and turns the earlier one Historical.
        collection.Add(newer);
        Assert.Equal((Historical, Current), (old.EffectiveDateStatus, newer.EffectiveDateStatus));

        collection.Remove(newer);
        Assert.Equal(Current, old.EffectiveDateStatus);
        // Add and Remove each raise CollectionChanged once; after the removal, old is Current
        // again.
        Assert.Equal(2, changes);
    }

    [Fact]
    public void Grouped_entries_have_one_current_per_group()
    {
        AssignedUser User(string role, int days) => new() { Role = role, EffectiveDate = DateTime.Today.AddDays(days) };
        var nurse = User("Nurse", -10);
        // Nurse at -10 beats the nurse at -40; the social worker at +3 is still future, so the one
        // at -5 is that role's current entry.
        var items = new[] { User("Nurse", -40), nurse, User("Social Worker", -5), User("Social Worker", 3) };

        var collection = new GroupedEffectiveDateCollection<AssignedUser, string>(items, u => u.Role);

        Assert.Equal(2, collection.Count(u => u.EffectiveDateStatus == Current));
        Assert.Equal(Current, nurse.EffectiveDateStatus);
        Assert.Equal(new[] { "Nurse", "Social Worker" }, items.Current(u => u.Role).Select(u => u.Role).Order());
    }

    [Theory]
    [InlineData(-1, false)]
    [InlineData(0, true)]
    [InlineData(10, true)]
    [InlineData(11, false)]
    public void Start_end_dated_items_are_current_between_both_ends(int asOfDays, bool current)
    {
        var start = new DateTime(2024, 3, 1);
        // PACE ends ten days after start, inclusive of that day; Open has no end date, so it stays
        // current from its start onward.
        var plans = new[] { new BenefitPlan { Name = "PACE", StartDate = start, EndDate = start.AddDays(10) }, new BenefitPlan { Name = "Open", StartDate = start } };

        var names = plans.Current(start.AddDays(asOfDays)).Select(p => p.Name);

        Assert.Equal(current, names.Contains("PACE"));
        Assert.Equal(asOfDays >= 0, names.Contains("Open"));
    }
}

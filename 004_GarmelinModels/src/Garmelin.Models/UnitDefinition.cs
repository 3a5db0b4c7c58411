/*
 * Units start at FifteenMinute = 1 and the rest are numbered implicitly up to Service = 9, so
 * inserting a member shifts every later value.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models;

public enum UnitDefinition
{
    [Display(Name = "15 Minute")]FifteenMinute = 1,
    Hour,
    [Display(Name = "Half Day")]HalfDay,
    Day,
    Month,
    Minute,
    Mile,
    Item,
    Service
}

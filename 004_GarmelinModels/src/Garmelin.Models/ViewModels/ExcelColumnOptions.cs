/*
 * Column option values 1 and 2; the default 0 names no option.
 */
namespace Garmelin.Models.ViewModels;

public enum ExcelColumnOptions
{
    IncludeTotal = 1,
    Percentage = 2
}

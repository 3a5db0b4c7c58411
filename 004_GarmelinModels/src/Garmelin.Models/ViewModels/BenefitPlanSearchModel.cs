/*
 * Minimal benefit plan search result holding only an id and a name.
 */
namespace Garmelin.Models.ViewModels;

public class BenefitPlanSearchModel
{
    public string Id { get; set; }
    public string Name { get; set; }
}

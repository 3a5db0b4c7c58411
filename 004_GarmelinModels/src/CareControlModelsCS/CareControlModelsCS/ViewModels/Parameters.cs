namespace Garmelin.Models.ViewModels
{
}

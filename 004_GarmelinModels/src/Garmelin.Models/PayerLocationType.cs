/*
 * _Center aliases PaceCenter at value 1, so the two names compare equal.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models;

public enum PayerLocationType
{
    [Display(Name = "Center")] PaceCenter = 1,
    _Center = PaceCenter,
}

/*
 * Only member is CtsEdi837P = 1, labelled "CTS 837P"; the default 0 is unnamed.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models;

public enum NoteExportType
{
    [Display(Name = "CTS 837P")]CtsEdi837P = 1,
}

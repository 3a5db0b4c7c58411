/*
 * A phone type and number; NumberFormatted passes the number through FormatAsPhone.
 */
using Garmelin.Models;

namespace Garmelin.Master.Models;

public class Phone
{
    public PhoneType Type { get; set; }
    public string Number { get; set; }
    public string NumberFormatted => Number.FormatAsPhone();
}

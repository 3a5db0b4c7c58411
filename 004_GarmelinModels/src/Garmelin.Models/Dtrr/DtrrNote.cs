/*
 * One note on a Dtrr: its text plus an optional creation time.
 */
using System;

namespace Garmelin.Models
{
    public class DtrrNote
    {
        public string Note { get; set; }
        public DateTime? Created { get; set; }
    }
}

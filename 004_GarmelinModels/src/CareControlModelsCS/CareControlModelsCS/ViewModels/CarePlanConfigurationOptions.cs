// Make sure this is at the TOP of your file.
#nullable enable

using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Reflection.Emit;
using System.Security.Cryptography;
using FileHelpers;

namespace Garmelin.Models.ViewModels
{
    /// <summary>
    /// Pairs an optional description with a list of care plan items; Items has no initializer, so
    /// it starts null.
    /// </summary>
    public class FlattenedStatement
    {
        public string? Description { get; set; }
        public List<CarePlanItem> Items { get; set; }
    }

    /// <summary>
    /// Visibility switches for three care plan fields, all off unless a caller sets them.
    /// </summary>
    public class CarePlanConfigurationOptions {
        public bool RiskFactorsVisible { get; set; } = false;
        public bool StageOfChangeVisible { get; set; } = false;
        public bool ResponsiblePartyVisible { get; set; } = false;
    }
}

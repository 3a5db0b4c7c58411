using Garmelin.Master.Common.Interfaces;
using System;
using System.Collections.ObjectModel;

namespace Garmelin.Models
{
    public class Export : BaseEntity
    {
        /// <summary>
        /// Leaves Parameters null, so an export with no parameter collection must be handled by
        /// callers.
        /// </summary>
        public Export() { }

        /// <summary>
        /// Displayed on the Export page
        /// </summary>
        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The controller within the executing assembly - e.g. <c>ClaimsController</c>
        /// </summary>
        public string Controller { get; set; }

        /// <summary>
        /// The specific controller method - e.g. <c>GetClaimsExport</c>
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// Defaults to false, so a new Export is inactive until set.
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// A collection of parameters to be included from the end user before model-binding
        /// </summary>
        public Collection<ExportParam> Parameters { get; set; }

        /// <summary>
        /// The name of the type that will be passed to the specified API controller method.
        /// The specified type must have a fully-qualified name (especially the assembly) that is resolvable
        /// at runtime within the Garmelin API space.
        /// </summary>
        public string ParamTypeName { get; set; }

        /// <summary>
        /// Defaults to <c>Csv</c> for backward-compatibility but customers may override.
        /// </summary>
        public ExportFormat? Format { get; set; }
    }

    /// <summary>
    /// One user-supplied input for an export. Values are held as strings in StringValue, so Type
    /// decides how they must be read.
    /// </summary>
    public class ExportParam
    {
        public string DisplayName { get; set; }

        /// <summary>The <c>Name</c> of the POCO method paramater</summary>
        public string Name { get; set; }

        /// <summary>The typed export parameter's value as it will appear on the web form as a string value</summary>
        public string StringValue { get; set; }

        /// <summary>
        /// The type of the actual POCO method parameter
        /// (apparently not guaranteed to always be globally unique)
        /// Must be <c>System.String</c>, <c>System.DateTime</c> or <c>System.Nullable&lt;System.DateTime&gt;</c>
        /// </summary>
        public Type Type { get; set; }
        /// <summary>
        /// Required, MultiValued and ForceUppercase all default to false when not set.
        /// </summary>
        public bool Required { get; set; }
        public bool MultiValued { get; set; }
        public bool ForceUppercase { get; set; }
    }

    /// <summary>
    /// Metadata annotation indicating that all uppercase export must be used
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class UppercaseAttribute : Attribute { }
}

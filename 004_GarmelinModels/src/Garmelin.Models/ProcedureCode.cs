/*
 * A stored procedure code with its description, plus a plain code-description pair without the
 * entity base.
 */
namespace Garmelin.Models
{
    public class ProcedureCode : BaseEntity
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }

    public class ProcedureCodeInfo
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }
}

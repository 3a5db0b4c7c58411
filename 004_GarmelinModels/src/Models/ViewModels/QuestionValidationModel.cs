/*
 * Validation message for a form question, kept with its section and subsection and rendered as one
 * line by ToString.
 */
using System.Text;
using Garmelin.Common.Extensions;

namespace Garmelin.Models.ViewModels
{
    public class QuestionValidationModel
    {
        public string QuestionText { get; set; }
        public string Section { get; set; }
        public string SubSection { get; set; }
        public string Message { get; set; }

        public override string ToString()
        {
            // Section and subsection are each passed to AppendIf with a null check, followed by
            // the message. With all three set, the result reads "Intake: Diet- Required".
            return new StringBuilder()
                .AppendIf(this.Section != null, this.Section + ": ")
                .AppendIf(this.SubSection != null, SubSection + "- ")
                .Append(this.Message)
                .ToString();
        }
    }
}

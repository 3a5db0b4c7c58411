/*
 * Holds a member id, a program identifier and a first and last name as plain strings.
 */
namespace Garmelin.Models.ViewModels
{
    public class KsmSpecUnitsEnrollment
    {  
        public string MemberId { get; set; }

        public string ProgramIdentifier { get; set; }

        public string FirstName { get; set; }
        
        public string LastName { get; set; }        
    }
}

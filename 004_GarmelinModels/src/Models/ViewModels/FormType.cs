/*
 * Form type record with id, name and three flags: assessment, note and active.
 */
namespace Garmelin.Models.ViewModels
{
    public class FormType
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool Assessment { get; set; }
        public bool Note { get; set; }
        public bool Active { get; set; }
    }
}

/*
 * Slim id-and-name view of a DocType, built by the copy constructor or the explicit cast; both
 * throw NullReferenceException on a null DocType.
 */
namespace Garmelin.Models
{
    public class DocTypeInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public DocTypeInfo() { }

        public DocTypeInfo(DocType docType)
        {
            Id = docType.Id;
            Name = docType.Name;
        }
        
        public static explicit operator DocTypeInfo(DocType docType)
        {
            return new DocTypeInfo(docType);
        }
    }
}

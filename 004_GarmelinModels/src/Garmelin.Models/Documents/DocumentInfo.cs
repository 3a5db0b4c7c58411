/*
 * Slim id, name and type view of a Document, made by an explicit cast; DocType receives the
 * Document's own DocTypeInfo reference, not a copy.
 */
namespace Garmelin.Models
{
    public class DocumentInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public DocTypeInfo DocType { get; set; }

        public static explicit operator DocumentInfo(Document document)
        {
            return new DocumentInfo()
            {
                Id = document.Id,
                Name = document.Name,
                DocType = document.Type
            };
        }
    }
}

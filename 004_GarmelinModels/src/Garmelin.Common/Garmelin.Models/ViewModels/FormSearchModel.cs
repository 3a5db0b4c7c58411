/*
 * Turns a Form into a small search-listing model that holds its id, name, shortened instructions
 * and its flags. The parameterless constructor leaves every property at its default, so the model
 * can also be filled by an initializer or a deserializer.
 */
using Garmelin.Common.Extensions;
using Garmelin.Master.Models;

namespace Garmelin.Models.ViewModels
{
    public class FormSearchModel
    {
        public string Id { get; set; }

        public string Name { get; set; }
  
        public string Instructions { get; set; }
        
        public bool Assessment { get; set; }

        public bool Note { get; set; }

        public bool FlattenSectionsOnDisplay { get; set; }

        public bool Submittable { get; set; }

        public bool RequiresSigning { get; set; }

        public bool Active { get; set; }

        public FormSearchModel() { }

        /// <summary>
        /// Reads the form without a null check, so a null form throws at the first property access.
        /// </summary>
        public FormSearchModel(Form form)
        {
            Id = form.Id;
            Name = form.Name;
            // Instructions go through the Truncate extension with a limit of 100, which keeps
            // listing rows short.
            Instructions = form.Instructions.Truncate(100);
            Assessment = form.Assessment;
            Note = form.Note;
            FlattenSectionsOnDisplay = form.FlattenSectionsOnDisplay;
            Submittable = form.Submittable;
            RequiresSigning = form.RequiresSigning;
            Active = form.Active;
        }
    }
}

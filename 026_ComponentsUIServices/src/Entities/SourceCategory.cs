/*
 * Titled ISourceCategory node; its subcategory and source arrays are set after construction and
 * stay null until assigned.
 */
using Components.UI.Services.Interfaces.Entities;

namespace Components.UI.Services.Entities
{
    public class SourceCategory : ISourceCategory
    {
        public SourceCategory(string title)
        {
            this.Title = title;
        }

        public string Title { get; private set; }

        public ISourceCategory[] Categories { get; set; }

        public ISource[] Sources { get; set; }

        public object Tag { get; set; }
    }
}

/*
 * Tree node of sources: each category holds child categories, sources and a Tag.
 */
namespace Components.UI.Services.Interfaces.Entities
{
    public interface ISourceCategory
    {
        string Title { get; }
        ISourceCategory[] Categories { get; }
        ISource[] Sources { get; }
        object Tag { get; set; }
    }
}

// Replacement for Framework.UI's thumbnail contract, written from its callers.
namespace Framework.UI
{
    /// <summary>
    /// An item with a file whose thumbnail a bin shows.
    /// </summary>
    public interface IThumbnail
    {
        string Filename { get; }
    }
}

// Replacement for Framework.UI's bin item contract, written from its callers.
namespace Framework.UI
{
    /// <summary>
    /// An item shown in a preset or media bin, which the bin can clear; its file.
    /// </summary>
    public interface IBinDataItem
    {
        string Filename { get; set; }

        void Clear();
    }
}

// Replacement for the Windows Script Host object model's collection (IWshRuntimeLibrary), written from its callers: the COM reference is not built here.
namespace IWshRuntimeLibrary
{
    /// <summary>
    /// A Windows Script Host collection, such as the shell's special folders.
    /// </summary>
    public interface IWshCollection
    {
        object Item(ref object index);
    }
}

using System.Collections;

namespace Components.UI.DDR.Interfaces
{
    /// <summary>
    /// A list view that selects items in code without reporting them as the user's selection.
    /// </summary>
    public interface IMyListView
    {
        bool IsWithinSelection { get; }

        void SelectItems(IEnumerable items);
    }
}

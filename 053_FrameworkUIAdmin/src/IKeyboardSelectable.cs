/*
 * Lets keyboard navigation mark an item selected, step the selection forward or back, or jump to
 * either end.
 */
namespace Framework.UI.Admin
{
    public interface IKeyboardSelectable
    {

        bool IsSelected
        {
            get;
            set;
        }

        bool SelectNext();

        bool SelectPrevious();

        bool SelectFirst();

        bool SelectLast();

        bool HandlesHorizontalKeyboard
        {
            get;
        }
    }
}

/*
 * Pass-through base filter whose two methods return the shortcut or state args unchanged, so a
 * subclass can override either one to change or replace them.
 */
namespace Components.UI.Shortcuts
{
    public class Filter
    {
        public Filter()
        {
        }

        public virtual ShortcutEventArgs FilterShortcut(ShortcutEventArgs args)
        {
            return args;
        }
        
        public virtual FeedbackEventArgs FilterState(FeedbackEventArgs args)
        {
            return args;
        }

    }
}

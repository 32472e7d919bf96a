using Components.UI.Config;

namespace Components.UI.DDR.Models
{
    /// <summary>
    /// A transition in a playlist ("fade" or a .trans file). Its Duration is the percentage of
    /// the transition's own length, 100 when added.
    /// </summary>
    public class TransitionModel : ClipModel
    {
        public TransitionModel(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
            IsTransition = true;
            Type = DirectoryProperties.ShortcutType.TRANS;
            Duration = 100;
        }
    }
}

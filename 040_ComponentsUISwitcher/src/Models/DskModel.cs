// Written from its callers: the model of one keyer (background, DSK or FTB) of a switcher pane.
namespace Components.UI.Switcher.Models
{
    public interface IDsk
    {
    }

    public class DskModel : IDsk
    {
        public class TransitionPreset
        {
        }
    }
}

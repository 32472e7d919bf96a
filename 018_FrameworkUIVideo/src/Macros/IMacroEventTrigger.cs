/*
 * Macro event component that also carries a settable Name.
 */
using Components.UI.Macros;

namespace Framework.UI.Video.Macros
{
    public interface IMacroEventTrigger : IMacroEventComponent
    {
        string Name { get; set; }
    }
}

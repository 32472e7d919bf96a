// Stand-in for the launcher's sub-application lifetime control: the host program (the launcher's process supervision) is not here.
namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Ties the module's lifetime to the launcher while the controller's server runs; the
    /// stand-in does nothing.
    /// </summary>
    public class SubApplicationWrapper
    {
    }
}

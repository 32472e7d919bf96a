/*
 * White balance choices: Auto, Indoor, Outdoor or Manual; Auto is zero.
 */
namespace Modules2.Replay.WPF.ViewModels
{
    public enum WhiteBalanceEnum
    {
        Auto,
        Indoor,
        Outdoor,
        Manual,
    }
}

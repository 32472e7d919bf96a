/*
 * White balance modes, numbered from Auto at 0: Indoor 1, Outdoor 2, Manual 3.
 */
using static FrameWork.Data.PTZ.config.Types;
using Framework.UI.Video;

namespace Components.UI.PTZ.Models
{
    public enum WhiteBalanceEnum
    {
        Auto = 0,
        Indoor,
        Outdoor,
        Manual
    }
}

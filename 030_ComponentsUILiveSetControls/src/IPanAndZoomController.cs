using Components.UI.LiveSetControls.Entities;
using OffsetPoint = Components.UI.VideoControls.Interfaces.Point;

namespace Components.UI.LiveSetControls
{
    /// <summary>
    /// The pan and zoom rules of a live set preview (see PanAndZoomController).
    /// </summary>
    public interface IPanAndZoomController
    {
        void SetLiveSetInfo(LiveSetConfig info);
        bool CoerceScale(ref double scale);
        bool CoerceOffset(double scale, ref double offsetX, ref double offsetY);
        double ConvertScale(double scale, bool reverse);
        OffsetPoint ConvertOffset(OffsetPoint offset, double scale, bool reverse);
    }
}

using System;

namespace Components.UI.LiveSetControls
{
    /// <summary>
    /// The zoom and pan speeds a live set's T-bar should now move at (after the pan and zoom
    /// limits of a flat set are applied).
    /// </summary>
    public class TBarSpeedChangedEventArgs : EventArgs
    {
        public TBarSpeedChangedEventArgs(bool isHoloset, double zoomSpeed, double panXSpeed, double panYSpeed)
        {
            IsHoloset = isHoloset;
            ZoomSpeed = zoomSpeed;
            PanXSpeed = panXSpeed;
            PanYSpeed = panYSpeed;
        }

        public bool IsHoloset { get; private set; }
        public double ZoomSpeed { get; private set; }
        public double PanXSpeed { get; private set; }
        public double PanYSpeed { get; private set; }
    }
}

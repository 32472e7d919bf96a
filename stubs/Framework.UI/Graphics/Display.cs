// Stand-in for Framework.UI.Graphics' display: the product's display layer is not here.
using System.Collections.Generic;
using System.Drawing;
using System.Windows;

namespace Framework.UI.Graphics
{
    /// <summary>
    /// One display; the stand-in knows only the primary screen's size.
    /// </summary>
    public class Display
    {
        public DisplayMode CurrentDisplayMode
        {
            get
            {
                return new DisplayMode
                {
                    Bounds = new Rectangle(0, 0, (int)SystemParameters.PrimaryScreenWidth, (int)SystemParameters.PrimaryScreenHeight)
                };
            }
        }

        /// <summary>
        /// The part of the display that windows use (without the task bar): WPF's work area of the
        /// primary screen.
        /// </summary>
        public Rectangle WorkingArea
        {
            get
            {
                Rect area = SystemParameters.WorkArea;
                return new Rectangle((int)area.Left, (int)area.Top, (int)area.Width, (int)area.Height);
            }
        }

        /// <summary>
        /// The primary display's scale in percent (100 at 96 dots per inch). The stand-in's sizes are
        /// WPF's own units, so its scale is 100.
        /// </summary>
        public static int PrimaryDpi
        {
            get { return 100; }
        }

        /// <summary>The name of the display adapter; empty, as the stand-in does not query the graphics driver.</summary>
        public string AdapterName
        {
            get { return string.Empty; }
        }

        public string DisplayName
        {
            get { return string.Empty; }
        }

        public bool IsPrimaryDisplay
        {
            get { return true; }
        }

        public bool IsAttached { get; internal set; } = true;

        public int IndexOnDevice
        {
            get { return 0; }
        }

        /// <summary>
        /// Only the current mode is known.
        /// </summary>
        public List<DisplayMode> SupportedDisplayModes
        {
            get { return new List<DisplayMode> { CurrentDisplayMode }; }
        }

        /// <summary>
        /// The display's device name; the display layer that names it is not here.
        /// </summary>
        public string Device
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Sets the display's mode; the display layer is not here, so nothing changes (false).
        /// </summary>
        public bool SetResolutionAndFrequency(int width, int height, int frequency)
        {
            return false;
        }

        public bool IsCaseDisplay()
        {
            return false;
        }

        public float GetDPIDivisor()
        {
            return 1.0f;
        }
    }
}

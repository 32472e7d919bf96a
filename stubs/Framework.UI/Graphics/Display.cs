// Framework.UI.Graphics' display, the product's own class, written from its callers; the screen and its mode come from user32.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Framework.UI.Graphics
{
    /// <summary>
    /// One screen of the system in its current mode, or (without a screen) a display that is not
    /// attached, with no area.
    /// </summary>
    public class Display
    {
        private readonly ScreenInfo m_Screen;

        internal Display(ScreenInfo screen)
        {
            m_Screen = screen ?? new ScreenInfo();
            IsAttached = screen != null;
        }

        public DisplayMode CurrentDisplayMode
        {
            get { return new DisplayMode { Bounds = m_Screen.Bounds, DisplayName = m_Screen.DeviceName, Frequency = DisplaySettings.Frequency(m_Screen.DeviceName) }; }
        }

        /// <summary>
        /// The part of the display that windows use (without the task bar).
        /// </summary>
        public Rectangle WorkingArea
        {
            get { return m_Screen.WorkingArea; }
        }

        /// <summary>
        /// The primary display's scale in percent (100 at 96 dots per inch).
        /// </summary>
        public static int PrimaryDpi
        {
            get { return (int)System.Math.Round(Screens.SystemScale * 100); }
        }

        /// <summary>The name of the graphics adapter that shows the display; empty for a display that is not attached.</summary>
        public string AdapterName
        {
            get { return DisplaySettings.AdapterName(m_Screen.DeviceName); }
        }

        /// <summary>The screen's device name (\\.\DISPLAY1...); empty for a display that is not attached.</summary>
        public string DisplayName
        {
            get { return m_Screen.DeviceName; }
        }

        public bool IsPrimaryDisplay
        {
            get { return m_Screen.Primary; }
        }

        public bool IsAttached { get; }

        /// <summary>The display's output number on its graphics adapter; -1 for a display that is not attached.</summary>
        public int IndexOnDevice
        {
            get { return DisplaySettings.SourceIndex(m_Screen.DeviceName); }
        }

        /// <summary>
        /// The modes that Windows offers for the display, at its place; the current mode alone when
        /// Windows lists none (a display that is not attached).
        /// </summary>
        public List<DisplayMode> SupportedDisplayModes
        {
            get
            {
                List<DisplayMode> modes = DisplaySettings.Modes(m_Screen.DeviceName).Select(mode => new DisplayMode { Bounds = new Rectangle(m_Screen.Bounds.Location, new Size(mode.Width, mode.Height)), DisplayName = m_Screen.DeviceName, Frequency = mode.Frequency }).ToList();
                return modes.Count > 0 ? modes : new List<DisplayMode> { CurrentDisplayMode };
            }
        }

        /// <summary>
        /// The display's device name.
        /// </summary>
        public string Device
        {
            get { return m_Screen.DeviceName; }
        }

        /// <summary>
        /// Sets the display's size and refresh rate through Windows' display settings; false when
        /// Windows refuses them (or the display is not attached).
        /// </summary>
        public bool SetResolutionAndFrequency(int width, int height, int frequency)
        {
            return DisplaySettings.SetMode(m_Screen.DeviceName, width, height, frequency);
        }

        public bool IsCaseDisplay()
        {
            return false;
        }

        /// <summary>Screen pixels per WPF unit: the mode's sizes divided by it are WPF units.</summary>
        public float GetDPIDivisor()
        {
            return (float)Screens.SystemScale;
        }
    }
}

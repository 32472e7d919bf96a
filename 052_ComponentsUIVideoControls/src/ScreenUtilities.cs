/*
 * Changes a display's resolution and refresh rate through FrameWork.Display.CLR.Utilities,
 * stepping through weaker requests when the exact one is refused. SetResBySessionFramerate picks a
 * rate from SwitcherProperties and hands it to the five-argument overload with bpp -1, where the
 * fallback series lives. RatePresetChangedEventArgs carries a rate string for event handlers.
 */
using System;
using Framework.UI;
using Framework.UI.Graphics;
using Components.UI.Config;
//This file has the necessary information in it to cuase the two streams & main monitor 
//to run at 640x480. It is intended to support the work on the TC console.
//There is also output frequency support in here that should give min flicker on the 
//GE Ultra slim CRT monitor.
namespace Components.UI.VideoControls
{
    public class ScreenUtilities
    {
        /// <summary>Sets the 59Hz freq over 60 even if it's requested.</summary>
        public static bool SetResBySessionFramerate(Display display, int xResRequested, int yResRequested)
        {
            // Returns false without touching the display until SwitcherProperties has been filled
            // in.
            if (!SwitcherProperties.PropertiesSet)
                return false;

            // A framerate denominator of 1001 asks for 59; any other value asks for 75.
            int freq = SwitcherProperties.FramerateDenominator == 1001 ? 59 : 75;

            return SetMonitorFrequencyAndResolution(display, xResRequested, yResRequested, -1, freq);
        }

        public static bool SetMonitorFrequencyAndResolution(Display display, int xResRequested, int yResRequested, int freqRequested)
        {
            return SetMonitorFrequencyAndResolution(display, xResRequested, yResRequested, -1, freqRequested);
        }

        /// <summary>
        /// Tries up to seven requests and stops at the first success: the requested size at the
        /// requested rate, at 60 when 59 was requested, at the display's current rate, and at -1;
        /// then the same three rate choices at the current size. Only the first four feed the
        /// return value, so true means the requested size was set. E.g. 640x480 refused at 59 but
        /// accepted at 60 returns true after two tries.
        /// </summary>
        public static bool SetMonitorFrequencyAndResolution(Display display, int xResRequested, int yResRequested, int bpp, int freqRequested)
        {
            string displayName = display.DisplayName;

            // Current size and rate are read before any attempt, so the later steps can fall back
            // to them.
            int xres = display.CurrentDisplayMode.Bounds.Width;
            int yres = display.CurrentDisplayMode.Bounds.Height;

            int freq = FrameWork.Display.CLR.Utilities.GetMonitorFrequency(displayName);

            bool resolutionRes = false;
            bool resolutionSet = false;
            bool finished = false;
            int itr = 0;

            while (!resolutionSet && !finished)
            {
                switch (itr)
                {
                    case 0:
                        resolutionSet = FrameWork.Display.CLR.Utilities.SetMonitorResolution(display.DisplayName, xResRequested, yResRequested, bpp, freqRequested);
                        resolutionRes = resolutionSet;
                        break;
                    case 1:
                        if (freqRequested == 59)
                        {
                            resolutionSet = FrameWork.Display.CLR.Utilities.SetMonitorResolution(display.DisplayName, xResRequested, yResRequested, bpp, 60);
                            resolutionRes = resolutionSet;
                        }
                        break;
                    case 2:
                        resolutionSet = FrameWork.Display.CLR.Utilities.SetMonitorResolution(display.DisplayName, xResRequested, yResRequested, bpp, freq);
                        resolutionRes = resolutionSet;
                        break;
                    case 3:
                        resolutionSet = FrameWork.Display.CLR.Utilities.SetMonitorResolution(display.DisplayName, xResRequested, yResRequested, bpp, -1);
                        resolutionRes = resolutionSet;
                        break;
                    case 4:
                        resolutionSet = FrameWork.Display.CLR.Utilities.SetMonitorResolution(display.DisplayName, xres, yres, bpp, freqRequested);
                        break;
                    case 5:
                        if (freqRequested == 59)
                        {
                            resolutionSet = FrameWork.Display.CLR.Utilities.SetMonitorResolution(display.DisplayName, xres, yres, bpp, 60);
                        }
                        break;
                    case 6:
                        resolutionSet = FrameWork.Display.CLR.Utilities.SetMonitorResolution(display.DisplayName, xres, yres, bpp, freq);
                        // The loop ends after the last step whether or not that request succeeded.
                        finished = true;
                        break;
                    default:
                        break;
                }
                itr++;
            }

            return resolutionRes;  // Let the caller know if we actually changed it.
        }

        /// <summary>
        /// Keeps the resolution (-1) and tries freq, then 60 if freq is 59; if those fail it
        /// returns the result of restoring the rate read at entry.
        /// </summary>
        private static bool SetMonitorFrequency(Display display, int freq)
        {
            string displayName = display.DisplayName;

            int iniFreq = FrameWork.Display.CLR.Utilities.GetMonitorFrequency(displayName);
            if (!FrameWork.Display.CLR.Utilities.SetMonitorResolution(displayName, -1, -1, -1, freq))
            {
                if (freq == 59)
                {
                    if (!FrameWork.Display.CLR.Utilities.SetMonitorResolution(displayName, -1, -1, -1, 60))
                    {
                        return FrameWork.Display.CLR.Utilities.SetMonitorResolution(displayName, -1, -1, -1, iniFreq);
                    }
                }
                else
                {
                    return FrameWork.Display.CLR.Utilities.SetMonitorResolution(displayName, -1, -1, -1, iniFreq);
                }
            }

            return true;
        }
    }

    public class RatePresetChangedEventArgs : EventArgs
    {
        private string m_NewRate;

        public RatePresetChangedEventArgs(string newRateString)
        {
            m_NewRate = newRateString;
        }

        public RatePresetChangedEventArgs()
        {
            // With this constructor NewRate stays null until it is set.
            m_NewRate = null;
        }

        public string NewRate
        {
            get { return m_NewRate; }
            set { m_NewRate = value; }
        }
    }
}

/*
 * Turns Windows desktop composition on or off through dwmapi and can put it back as it was. The
 * constructor records the composition state found at creation, SetDwm applies a requested state,
 * and RestoreDwm reapplies the recorded one. Construction therefore has to happen before any
 * change for a restore to return to the earlier state.
 */
using System;
using System.Runtime.InteropServices;
using FrameWork.Win32Utilities;
using Components.UI.Config;

namespace Modules.UI
{
    public class DwmManager
    {
        bool m_OriginalSetting;

        /// <summary>
        /// PreserveSig = false makes a failing HRESULT surface as an exception, which the callers
        /// below catch.
        /// </summary>
        [DllImport("dwmapi.dll", PreserveSig = false)]
        static extern Int32 DwmEnableComposition(bool fEnable);

        [DllImport("dwmapi.dll")]
        static extern IntPtr DwmIsCompositionEnabled(out bool pfEnabled);

        public DwmManager()
        {
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Testing DWM", "DWM");

            try
            {
                // If this call throws, m_OriginalSetting keeps its default false, so a later
                // RestoreDwm asks for composition off.
                DwmIsCompositionEnabled(out m_OriginalSetting);
            }
            catch (System.Exception)
            { /* Nothing to do but dwm disabling won't work */ }
        }

        public void SetDwm(bool dwmEnable)
        {
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Setting DWM to " + dwmEnable.ToString(), "DWM");

            try
            {
                DwmEnableComposition(dwmEnable);
            }
            catch (System.Exception)
            { /* Nothing to do but dwm disabling won't work */ }
        }

        public void RestoreDwm()
        {
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Setting DWM to " + m_OriginalSetting.ToString(), "DWM");

            try
            {
                DwmEnableComposition(m_OriginalSetting);
            }
            catch (System.Exception)
            {
                NotificationSystem.Instance.AddMessage("DWM not restored.");
            }
        }
    }
}

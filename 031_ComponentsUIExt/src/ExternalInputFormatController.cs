/*
 * Tracks a video format description for each switcher input and shows it on the matching
 * ExternalInputSourceController. ProcessXml reads "video_format" messages, builds a short text
 * such as "(1080/59.94i)", and passes it to SetVideoFormatDesc on the WPF dispatcher.
 * SetVideoFormatDesc also copies the text to every physical input whose VideoFromSource points at
 * that input. When an input's VideoFromSource changes, PhysicalInput_PropertyChanged copies the
 * description of the new source, or clears it.
 */
using static Components.UI.Switcher.ColumnList;
using FrameWork.Communication3.CLR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;

namespace Components.UI.Ext
{
    public class ExternalInputFormatController: CommunicationsServerInterface
    {
        List<ExternalInputSourceController> m_inputSourceControllers;

        private Server m_server;

        public ExternalInputFormatController(string name, List<ExternalInputSourceController> inputSourceControllers)
        {
            m_inputSourceControllers = inputSourceControllers;
            // Only the physical inputs present at construction are subscribed. Index i of
            // PhysicalInputs is treated as the same input as index i of the controller list.
            for(int i = 0; i < InputSettings.PhysicalInputs.Count; i++)
                InputSettings.PhysicalInputs[i].PropertyChanged += PhysicalInput_PropertyChanged;

            m_server = new Server(name, this);
        }

        /// <summary>
        /// Fielded formats double the line count and the rate. For example, 1920x540 at 30000/1001
        /// fielded gives 1080 lines at 59.94, which is a standard size, so the result is
        /// "(1080/59.94i)". A format of 1024x768 at 60/1 progressive gives "(1024x768/60p)". A zero
        /// width or height gives an empty string.
        /// </summary>
        private static String FormVideoFormatDesc(int xres, int yres, float frameRateN, float frameRateD, bool fielded)
        {
            if (xres == 0 || yres == 0)
                return "";
            yres *= fielded ? 2 : 1;
            float frameRate = (fielded ? 2.0f : 1.0f) * frameRateN / frameRateD;
            String fr_str = (Math.Abs(frameRate - Math.Round(frameRate)) > 0.01f) ?
                String.Format("{0:f2}", frameRate) : String.Format("{0:f0}", frameRate);
            if ((xres == 3840 && yres == 2160) ||
                (xres == 1920 && yres == 1080) ||
                (xres == 1280 && yres == 720) ||
                ((xres == 720 || xres == 704) && yres == 480) ||
                (xres == 720 && yres == 576))
            {
                return String.Format("({0}/{1}{2})", yres, fr_str, fielded ? "i" : "p");
            }
            else
            {
                return String.Format("({0}x{1}/{2}{3})", xres, yres, fr_str, fielded ? "i" : "p");
            }
        }

        private void SetVideoFormatDesc(int switcherInput, String desc)
        {
            // Only the upper bound is checked. An index at or past the end of the controller list
            // is dropped.
            if (switcherInput >= m_inputSourceControllers.Count)
                return;

            m_inputSourceControllers[switcherInput].SelectedSourceFormatDesc = desc;

            // Also update any inputs that are sourced from this input
            for (int i = 0; i < InputSettings.PhysicalInputs.Count && i < m_inputSourceControllers.Count; i++)
            {
                if (InputSettings.PhysicalInputs[i].VideoFromSource == switcherInput)
                    m_inputSourceControllers[i].SelectedSourceFormatDesc = desc;
            }
        }

        private void PhysicalInput_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "VideoFromSource")
            {
                for (int i = 0; i < InputSettings.PhysicalInputs.Count; i++)
                {
                    if (sender == InputSettings.PhysicalInputs[i])
                    {
                        int vfs = InputSettings.PhysicalInputs[i].VideoFromSource;
                        if (i >= m_inputSourceControllers.Count || vfs >= m_inputSourceControllers.Count)
                            break;

                        // A VideoFromSource of -1 clears the description. Any other value copies
                        // that source's current description.
                        m_inputSourceControllers[i].SelectedSourceFormatDesc = (vfs != -1) ?
                            m_inputSourceControllers[vfs].SelectedSourceFormatDesc : "";
                        break;
                    }
                }
            }
        }

        public override void ProcessXml(Xml p_msg)
        {
            XElement xelem = XElement.Parse(p_msg.GetDataString());

            if (xelem.Name == "video_format")
            {
                // A missing idx defaults to -1, and the message is then ignored. The other
                // attributes default to 0, except fr_d, which defaults to 1.
                int index = (int?)xelem.Attribute("idx") ?? -1;

                if (index < 0)
                    return;

                int xres = (int?)xelem.Attribute("xres") ?? 0;
                int yres = (int?)xelem.Attribute("yres") ?? 0;
                int frameRateN = (int?)xelem.Attribute("fr_n") ?? 0;
                int frameRateD = (int?)xelem.Attribute("fr_d") ?? 1;
                int fielded = (int?)xelem.Attribute("fielded") ?? 0;

                String desc = FormVideoFormatDesc(xres, yres, frameRateN, frameRateD, (fielded != 0));

                // Invoke runs SetVideoFormatDesc on the UI thread and waits for it to finish,
                // because the controllers' descriptions are presumably bound to the UI.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action<int, string>((x, y) => SetVideoFormatDesc(x, y)), index, desc);
            }
        }
    }
}

/*
 * Mirrors the tally state of network outputs into the switcher display windows. When hardware
 * tally output is supported, it also mirrors that state into hardware tally signals. The
 * constructor subscribes to each output's preview and program tally changes, both of which rerun
 * UpdateTallyStates. It also builds a map from switcher input number to external hardware inputs,
 * and that map is rebuilt whenever the external input settings change. UpdateTallyStates updates
 * the window settings, then sends a colour-coded XML tally command and sets the mapped inputs'
 * tally flags, with output index i standing for switcher input i throughout.
 */
using System;
using System.Collections.Generic;
using Framework.UI;
using System.Linq;
using System.Threading.Tasks;
using Framework.UI.Video;
using Framework.UI.Video.Network;
using Tally = Framework.UI.Video.Network.Tally;
using FrameWork.Communication3.CLR;
using System.Xml.Linq;

namespace Components.UI.RemoteCapture
{
    //This class serves to maintain state with our ExtInputs 
    //and Output controllers, for accurate tally coloring.
    public class ProcessTally
    {
        private RemoteCaptureApp m_RemoteCaptureApp;
        /// <summary>
        /// Keyed by controller SwitcherIn. It stays null unless hardware tally is supported and
        /// ExtInputSettings exists at construction.
        /// </summary>
        protected Dictionary<int, Framework.UI.Video.External.VideoInput> m_NTK_HWInputDictionary;

        public ProcessTally(RemoteCaptureApp theApp)
        {
            m_RemoteCaptureApp = theApp;

            // With no app there are no subscriptions and no map, so the object reacts to nothing.
            if (m_RemoteCaptureApp == null)
            {
                return;
            }

            for (int i = 0; i < m_RemoteCaptureApp.NetworkOutputConfiguration.Outputs.Count; i++)
            {

                m_RemoteCaptureApp.NetworkOutputConfiguration.Outputs[i].Tally.IsOnPreviewChanged += OnPreviewTallyChanged;
                m_RemoteCaptureApp.NetworkOutputConfiguration.Outputs[i].Tally.IsOnProgramChanged += OnProgramTallyChanged;
            }

            if (m_RemoteCaptureApp.SupportsHWTallyOut
                && m_RemoteCaptureApp.ExtInputSettings != null)
            {
                SetUpHWExtInputsForTally();
                m_RemoteCaptureApp.ExtInputSettings.DataChanged += OnExtInputSettingsDataChanged;
            }
        }

        void OnProgramTallyChanged(object? sender, EventArgs e)
        {
            UpdateTallyStates();
        }

        void OnPreviewTallyChanged(object? sender, EventArgs e)
        {
            UpdateTallyStates();
        }

        void OnExtInputSettingsDataChanged(object? sender, EventArgs e)
        {
            if (System.Windows.Application.Current != null)
            {
                if (System.Windows.Application.Current.Dispatcher != null
                    && !System.Windows.Application.Current.Dispatcher.HasShutdownStarted)
                {
                    try
                    {
                        // The rebuild is queued on the application dispatcher rather than run on
                        // the thread raising DataChanged. It is skipped when there is no
                        // application or its dispatcher is shutting down, and a
                        // TaskCanceledException from queuing is ignored.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(
                                                () =>
                                                {
                                                    SetUpHWExtInputsForTally();
                                                });
                    }
                    catch(TaskCanceledException)
                    {
                        //Nothing
                    }
                    
                }
            }
        }

        /// <summary>
        /// Maps switcher input number to the "ZennoNia" hardware input named "Input N", where N is
        /// SwitcherIn + 1. Each rebuild starts from an empty map.
        /// </summary>
        private void SetUpHWExtInputsForTally()
        {
            if (m_NTK_HWInputDictionary == null)
            {
                m_NTK_HWInputDictionary = new Dictionary<int, Framework.UI.Video.External.VideoInput>();
            }
            m_NTK_HWInputDictionary.Clear();

            // Only the first Math.Min(NumInputs, controller count) controllers are considered, and
            // null ones are skipped. Example: a controller with SwitcherIn 2 looks for an input
            // named "Input 3", matched case-insensitively. The first match wins, and a later
            // controller with the same SwitcherIn is not added.
            for (int i = 0; i< Math.Min(m_RemoteCaptureApp.NumInputs, m_RemoteCaptureApp.ExtInputVideoSourceControllerList.Count); i++)
            {
                var controller = m_RemoteCaptureApp.ExtInputVideoSourceControllerList[i];
                if (controller != null)
                {
                    // The filtered list is rebuilt for each controller, and null entries are
                    // dropped before Manufacturer is read.
                    var ntkInputs = m_RemoteCaptureApp.ExtInputSettings.VideoInputs
                        .Where(x => x != null && x.Manufacturer == "ZennoNia")
                        .ToList();

                    var switcherInFormat = $"Input {controller.SwitcherIn + 1}";

                    for (int j = 0; j < ntkInputs.Count; j++)
                    {
                        if (String.Equals(switcherInFormat, ntkInputs[j].Name, StringComparison.OrdinalIgnoreCase) &&
                                !m_NTK_HWInputDictionary.ContainsKey(controller.SwitcherIn))
                        {
                            m_NTK_HWInputDictionary.Add(controller.SwitcherIn, ntkInputs[j]);
                            break;
                        }
                    }
                }
            }
        }

        public XElement GetTallyDefaults(int numInputs)
        {
            // Example: numInputs 2 gives <tally><row0 color="0" /><row1 color="0" /></tally>, and
            // a count of zero or less gives a tally element with no rows.
            XElement dataXml = new XElement("tally");

            for (int i = 0; i < numInputs; ++i)
            {
                dataXml.Add(new XElement("row" + i.ToString(),
                    new XAttribute("color", 0)));
            }

            return dataXml;
        }

        public void UpdateTallyStates()
        {
            try
            {
                // All work runs through NetUtilities.InvokeIfNecessary inside a try with an empty
                // catch. Any exception that reaches this call, such as one from a null window Tag,
                // is dropped, and the remaining steps are skipped.
                NetUtilities.InvokeIfNecessary(() =>
                {
                    for (int i = 0; i < m_RemoteCaptureApp.NetworkOutputConfiguration.Outputs.Count; i++)
                    {
                        Tally tally = m_RemoteCaptureApp.NetworkOutputConfiguration.Outputs[i].Tally;

                        int rowNum = -1;
                        // An output's tally reaches the display only when some preview window's
                        // Tag parses to the output index. Every display source whose VideoRowNum
                        // equals that index then has the output's program and preview flags copied
                        // into settings_copy.
                        foreach (PreviewWindow window in m_RemoteCaptureApp.InputPreviewWindows)
                        {
                            //the windows corresp. to inputs are assigned tags with their switcher input number
                            if (int.TryParse(window.Tag.ToString(), out rowNum))
                            {
                                if (rowNum == i)
                                {
                                    foreach (Framework.UI.Video.Switcher.DisplaySettings.VideoSource vs in m_RemoteCaptureApp.SwitcherDisplaySettings.Windows)
                                    {
                                        if (vs.VideoRowNum == i)
                                        {
                                            var settings_copy = vs.WindowSettings;
                                            settings_copy.Program = (tally.IsOnProgram) ? true : false;
                                            settings_copy.Preview = (tally.IsOnPreview) ? true : false;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Colours are sent before the per-input hardware flags are set.
                    if (m_RemoteCaptureApp.SupportsHWTallyOut)
                    {
                        ProcessTallyColors();

                        ProcessExtInputTallyFC4();
                    }
                });
            }
            catch
            {

            }
        }

        private void ProcessExtInputTallyFC4()
        {
            // Output index i is used as the switcher-input key; the loop runs over every output.
            for (int i = 0; i < m_RemoteCaptureApp.NetworkOutputConfiguration.Outputs.Count; ++i)
            {
                Tally tally = m_RemoteCaptureApp.NetworkOutputConfiguration.Outputs[i].Tally;

                // Outputs with no mapped hardware input are skipped. The four branches together
                // copy IsOnProgram to TallyProgram and IsOnPreview to TallyPreview.
                if (m_NTK_HWInputDictionary.ContainsKey(i))
                {
                    Framework.UI.Video.External.VideoInput ntkInput = m_NTK_HWInputDictionary[i];
                    if (ntkInput != null)
                    {
                        if (tally.IsOnProgram && tally.IsOnPreview)
                        {
                            ntkInput.TallyProgram = true;
                            ntkInput.TallyPreview = true;
                        }
                        else if (tally.IsOnPreview)
                        {
                            ntkInput.TallyProgram = false;
                            ntkInput.TallyPreview = true;
                        }
                        else if (tally.IsOnProgram)
                        {
                            ntkInput.TallyProgram = true;
                            ntkInput.TallyPreview = false;
                        }
                        else
                        {
                            ntkInput.TallyProgram = false;
                            ntkInput.TallyPreview = false;
                        }
                    }
                }
            }
        }
        private void ProcessTallyColors()
        {
            int num_inputs = m_RemoteCaptureApp.NumInputs;
            var dataXml = GetTallyDefaults(num_inputs);

            if (dataXml == null) return;

            // Only the first Math.Min(NumInputs, output count) rows are set, and the rest keep the
            // 0 from GetTallyDefaults. Example: with 4 inputs and 2 outputs, and output 1 on
            // preview only, row1 gets color 2 and rows 2 and 3 stay 0.
            for (int i = 0; i < Math.Min(num_inputs, m_RemoteCaptureApp.NetworkOutputConfiguration.Outputs.Count); ++i)
            {
                Tally tally = m_RemoteCaptureApp.NetworkOutputConfiguration.Outputs[i].Tally;
                int color = 0; // none

                if (tally.IsOnProgram && tally.IsOnPreview)
                {
                    color = 3; // pgm+pvw
                }
                else if (tally.IsOnPreview)
                {
                    color = 2; // pvw
                }
                else if (tally.IsOnProgram)
                {
                    color = 1; // pgm
                }

                // Each row carries exactly one color attribute, so the i-th attribute in document
                // order belongs to row i.
                dataXml.Elements().Attributes("color").ElementAt(i).SetValue(color);
            }

            SendTally(dataXml);
        }

        private void SendTally(XElement tally_colorXml)
        {
            // The XML text is wrapped in a FrameWork.Communication3.CLR.Xml object and sent to
            // "hd_input:command". The using block disposes the wrapper once Send returns.
            using (FrameWork.Communication3.CLR.Xml xml = new FrameWork.Communication3.CLR.Xml(tally_colorXml.ToString()))
            {
                xml.Send("hd_input:command");
            }
        }
    }
}

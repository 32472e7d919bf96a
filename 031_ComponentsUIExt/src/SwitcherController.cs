/*
 * Sends a switcher_update command describing the preview and program sources, and can also list
 * four outputs. It does this on construction and whenever a "refresh" message arrives on the
 * "UI|switcher:response" server. The source numbers are fixed, preview 1 and program 0. The output
 * list is added only when the using_switcher_output feature setting is exactly "true". Dispose
 * releases the communication server.
 */
using Components.UI.VideoControls;
using FrameWork.Communication3.CLR;
using FrameWork.Versions.CLR;
using System;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;

using Modules2.Replay.WPF;
namespace Components.UI.Ext
{
    public class SwitcherController : IXmlMessageReceiver, IDisposable
    {
        private bool _Disposed = false;
        protected IExtApp m_App;

        protected XmlCommunicationServer _xmlServer;
        public SwitcherController()
        {
            // The `as` cast yields null when the application does not implement IExtApp.
            m_App = System.Windows.Application.Current as IExtApp;
            // The server must exist before Refresh, because Refresh sends through it.
            _xmlServer = new XmlCommunicationServer(this, "UI|switcher:response", false);
            // The first update goes out as soon as the object is built.
            Refresh();
        }

        public int PreviewNum
        {
            get { return 1; }
        }

        public int ProgramNum
        {
            get { return 0; }
        }

        public bool UsingSwitcherOutput
        {
            get
            {
                // A plain String.Compare is case-sensitive, so "True" does not enable the outputs.
                // A missing (null) setting compares unequal, which also gives false.
                return String.Compare( Access.Setting("/features/using_switcher_output"), "true") == 0;
            }
        }

        public virtual void Refresh()
        {
            // Output 0 only names its source. Outputs 1 to 3 each also carry resolution, aspect
            // ratio, type and interlacing.
            XElement outputs = new XElement("outputs",
                new XElement("output", new XAttribute("output_number", 0), new XAttribute("source", "0")),
                new XElement("output", new XAttribute("output_number", 1), new XAttribute("source", "1")
                    , new XAttribute("xres", 1920), new XAttribute("yres", 1080), new XAttribute("aspect_ratio", "16:9"), new XAttribute("type", "premultiplied"), new XAttribute("interlaced", false)),
                new XElement("output", new XAttribute("output_number", 2), new XAttribute("source", "2")
                    , new XAttribute("xres", 1920), new XAttribute("yres", 1080), new XAttribute("aspect_ratio", "16:9"), new XAttribute("type", "premultiplied"), new XAttribute("interlaced", false)),
                new XElement("output", new XAttribute("output_number", 3), new XAttribute("source", "3")
                    , new XAttribute("xres", 1920), new XAttribute("yres", 1080), new XAttribute("aspect_ratio", "16:9"), new XAttribute("type", "premultiplied"), new XAttribute("interlaced", false))
            );
            //sources
            XElement switcherUpdate = new XElement("switcher_update",
                                new XAttribute("preview_source", $"v{PreviewNum}"),
                                new XAttribute("main_source", $"v{ProgramNum}"),
                                new XElement("inputs",
                                        new XElement("simulated_input", new XAttribute("simulated_input_number", 0),
                                            new XElement("source_a", new XAttribute("source", ProgramNum))),
                                        new XElement("simulated_input", new XAttribute("simulated_input_number", 1),
                                            new XElement("source_a", new XAttribute("source", PreviewNum)))
                                            )
                                );

            // The outputs element is built every time but attached only when the feature setting
            // is on.
            if(UsingSwitcherOutput)
                switcherUpdate.Add(outputs);

            _xmlServer.Send("switcher:command", true, switcherUpdate);
        }

        public void ReceiveXml(XElement xml)
        {
            if(xml.Name == "refresh")
            {
                // ReceiveXml may run off the UI thread, so Refresh is run synchronously on the
                // application dispatcher.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    Refresh();
                }));
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _Disposed flag makes repeated calls do nothing. The server is released only on the
        /// explicit Dispose path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                if (disposing)
                {
                    if (_xmlServer != null)
                    {
                        _xmlServer.Dispose();
                        _xmlServer = null;
                    }
                }
                _Disposed = true;
            }
        }
    }
}

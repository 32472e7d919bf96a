/*
 * Keeps two tally messages in step with the replay outputs: a colour value per HD input, and a
 * column list with one column per input plus two for DSK sources. The constructor subscribes to
 * every output model and to each DSK found on an output. A change to ActiveMode or LiveCamera
 * rebuilds and sends both messages, while a DSK Source change rebuilds only the column list.
 * GetFC3TallyDefaults has to run first, because the column update does nothing until the column
 * document exists. That document is then kept and rewritten in place on each update. Output 0
 * drives preview flags and every later output drives program flags.
 */
using System;
using System.Linq;
using System.Xml.Linq;

using FrameWork.Communication3.CLR;

namespace Modules2.Replay.WPF
{
    public class ProcessTally
    {
        /// <summary>
        /// Destination for the column document; the colour rows go to a separate destination in
        /// SendTally.
        /// </summary>
        private const string m_dest_name = "tally|0:command";
        private MainModel   m_main_model;
        /// <summary>
        /// Extra columns after the inputs for DSK sources: the last one for a frame-buffer DSK, the
        /// one before it for any other source.
        /// </summary>
        private readonly int m_num_dsk_sources = 2;
        /// <summary>
        /// Indexed by output number; ProcessFC3Tally reads an entry for every output, and an
        /// output with no DSK here lights no DSK column.
        /// </summary>
        private DSKModel[] m_dsk_models = new DSKModel[2];
        /// <summary>
        /// Built once by GetFC3TallyDefaults and reused, so each update only rewrites attribute
        /// values.
        /// </summary>
        private XElement xeFC3Tally;

        public ProcessTally(MainModel main_model)
        {
            m_main_model = main_model;
            System.ComponentModel.PropertyChangedEventHandler model_callback = new System.ComponentModel.PropertyChangedEventHandler(this.OnOutputModelPropertyChanged);
            System.ComponentModel.PropertyChangedEventHandler model_callbackDSK = new System.ComponentModel.PropertyChangedEventHandler(this.OnDSKModelPropertyChanged);
            // One shared handler instance goes on every output, so a change on any output rebuilds
            // the whole tally.
            for (int i = 0; i < main_model.NumOutputs; i++)
            {
                main_model.Output(i).PropertyChanged += model_callback;
                DSKModel dsk = m_main_model.GetOverlays().GetDSKOnOutput(i);
                if (dsk != null)
                {
                    m_dsk_models[i] = dsk;
                    m_dsk_models[i].PropertyChanged += model_callbackDSK;
                }
            }
        }

        public void OnOutputModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e == null || m_main_model == null)
                return;

            int active_output = m_main_model.ActiveOutput;
            var mrmmode = m_main_model.Output(active_output).ActiveMode;
            // Other property names are ignored; both messages are rebuilt in full instead of
            // patching the changed output.
            if ((e.PropertyName == "ActiveMode") || (e.PropertyName == "LiveCamera"))
            {
                ProcessTallyColors();
                ProcessFC3Tally();
            }
        }

        public void OnDSKModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e == null || m_dsk_models == null)
                return;
            // A DSK source change can only move the DSK columns, so the HD input colours are not
            // resent.
            if (e.PropertyName == "Source")
                ProcessFC3Tally();
        }

        public void GetFC3TallyDefaults()
        {
            // Example: 8 inputs give 10 columns, indices 0 to 9, with 8 and 9 kept for DSK
            // sources.
            int numInputs = m_main_model.NumInputs + m_num_dsk_sources;
            xeFC3Tally = new XElement("tally");
            if (xeFC3Tally == null) { return; };
            for (int cnt = 0; cnt < numInputs; cnt++)
            {
                // Every column starts hidden and off program and preview; ProcessFC3Tally
                // overwrites these flags.
                xeFC3Tally.Add(new XElement("column", new XAttribute("index", cnt), new XAttribute("on_pgm", false), new XAttribute("on_prev", false), new XAttribute("visible", false)));
            }
        }

        /// <summary>
        /// Builds a fresh document on each call, with elements named row0, row1 and so on, each
        /// with colour 0.
        /// </summary>
        public XElement GetTallyDefaults(int numInputs)
        {
            XElement tallyDefaults = new XElement("tally");

            for (int cnt = 0; cnt < numInputs; cnt++)
            {
                tallyDefaults.Add(new XElement("row" + cnt, new XAttribute("color", 0)));
            }
            return tallyDefaults;
        }

        private void ProcessFC3Tally()
        {
            if (xeFC3Tally == null) { return; }
            // The count comes from the stored document, so it follows NumInputs as it was when
            // GetFC3TallyDefaults ran.
            int numInputs = xeFC3Tally.Elements("column").Count();
            for (int cnt = 0; cnt < numInputs; cnt++)
            {
                for (int outputCount = 0; outputCount < m_main_model.NumOutputs; outputCount++)
                {
                    var attType = (outputCount == 0) ? "on_prev" : "on_pgm";
                    // -1 matches no column when the output has no DSK; with 10 columns a
                    // frame-buffer DSK maps to 9 and any other source type to 8.
                    int dsk_index = m_dsk_models[outputCount] == null ? -1 : (m_dsk_models[outputCount].Source.Type == DSKSource.TypeEnum.FrameBuffer ? numInputs - 1 : numInputs - 2);
                    // Each column has exactly one attribute of each name, so the cnt-th match
                    // belongs to column cnt. A flag is set only while the output is live on that
                    // camera and cleared in any other mode.
                    if (m_main_model.Output(outputCount).LiveCamera == cnt && m_main_model.Output(outputCount).ActiveMode == OutputModel.Mode.eLive)
                        xeFC3Tally.Elements().Attributes(attType).ElementAt(cnt).SetValue("true");
                    else
                        xeFC3Tally.Elements().Attributes(attType).ElementAt(cnt).SetValue("false");

                    // Runs after the camera check, so on the DSK column its result replaces it:
                    // set for frame-buffer or net-input sources, cleared otherwise.
                    if (cnt == dsk_index)
                    {
                        if (m_dsk_models[outputCount].Source.Type == DSKSource.TypeEnum.FrameBuffer || m_dsk_models[outputCount].Source.Type == DSKSource.TypeEnum.NetInputs)
                            xeFC3Tally.Elements().Attributes(attType).ElementAt(cnt).SetValue("true");
                        else
                            xeFC3Tally.Elements().Attributes(attType).ElementAt(cnt).SetValue("false");
                    }
                }
            }

            // visible is derived last, from the final program and preview flags of each column.
            foreach (var item in xeFC3Tally.Elements())
            {
                if (item.Attribute("on_pgm").Value == "true" || item.Attribute("on_prev").Value == "true")
                    item.Attribute("visible").SetValue("true");
                else
                    item.Attribute("visible").SetValue("false");
            }

            // Sent on every call, even when no flag changed.
            SendFC3Tally();
        }

        private void ProcessTallyColors()
        {
            //HD Marker ON= 0, PGMRED = 1, PVWGREEN = 2, BOTH = 3
            int num_inputs = m_main_model.NumInputs;
            int num_output = m_main_model.NumOutputs;
            XElement tallyDefaults = GetTallyDefaults(num_inputs);

            if (tallyDefaults == null) { return; }

            for (int camera_num = 0; camera_num < num_inputs; camera_num++)
            {
                int color = 0;
                for (int output_num = 0; output_num < num_output; output_num++)
                {
                    if (m_main_model.Output(output_num).LiveCamera == camera_num && m_main_model.Output(output_num).ActiveMode == OutputModel.Mode.eLive)
                    {
                        // Example with 2 outputs: output 0 adds 2 (preview), output 1 adds 1
                        // (program); a camera live on both gets 3, on neither 0.
                        color |= (num_output - output_num); //decimal:1=PGM,  2=PVW
                    }
                }
                // Rows were created in camera order, so the camera_num-th colour attribute is row
                // camera_num.
                tallyDefaults.Elements().Attributes("color").ElementAt(camera_num).SetValue(color);
            }
            SendTally(tallyDefaults);
        }

        private void SendFC3Tally()
        {
            // The message wraps the serialized document and is disposed by the using block after
            // sending.
            using (Xml msg = new Xml(xeFC3Tally.ToString()))
            {
                msg.Send(m_dest_name);
            }
        }

        private void SendTally(XElement tally_colorXml)
        {
            //HD inputs
            using (Xml msg = new Xml(tally_colorXml.ToString()))
            {
                    msg.Send("hd_input:command");
            }
        }
    }
}

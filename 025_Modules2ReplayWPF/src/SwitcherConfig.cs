using System;
using System.Globalization;
using System.Xml.Linq;
using FrameWork.Communication3.CLR;
using Framework.UI;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// The replay's side of the video engine's switcher: which replay output is program (A, the
    /// main output) and which is preview (B), the engine rows that the preview windows show, and
    /// the commands that take preview to program, key the DSKs, load a DSK frame buffer and show one
    /// output on all outputs while a playlist renders. The commands go as XML to the engine's
    /// switcher ("switcher:command").
    /// </summary>
    public class SwitcherConfig
    {
        public const string CommandServerName = "switcher:command";

        /// <summary>
        /// The engine rows that the previews show: the inputs first, then the playback angles,
        /// then the DSK previews.
        /// </summary>
        public const int MaxPlaybackAngles = 8;

        private readonly MainModel m_Model;
        private PreviewWindowHandler m_PreviewHandler;
        private string m_PrimaryFXPath = string.Empty;
        private int m_DuplicatedOutput = -1;

        public SwitcherConfig(MainController controller, MainModel model)
        {
            m_Model = model;
            ThumbsPreviewFeature = FrameWork.Versions.CLR.Access.Setting("/features/thumbs_preview").Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The output on program (A).
        /// </summary>
        public int MainOutputNum
        {
            get { return 0; }
        }

        /// <summary>
        /// The output on preview (B), which a take pushes to program.
        /// </summary>
        public int PreviewOutputNum
        {
            get { return 1; }
        }

        /// <summary>
        /// Whether the engine makes thumbnails of the playback angles (the angle workspaces and
        /// previews).
        /// </summary>
        public bool ThumbsPreviewFeature { get; private set; }

        /// <summary>
        /// The video effect of the main transition; setting it loads it into the switcher.
        /// </summary>
        public string PrimaryFXPath
        {
            get { return m_PrimaryFXPath; }
            set
            {
                m_PrimaryFXPath = value ?? string.Empty;
                Send(new XElement("transition", new XAttribute("path", m_PrimaryFXPath)));
            }
        }

        public void SetPreviewHandler(PreviewWindowHandler handler)
        {
            m_PreviewHandler = handler;
        }

        /// <summary>
        /// Tells the switcher how the replay is laid out: its outputs and inputs.
        /// </summary>
        public void CreateSettings()
        {
            Send(new XElement("config",
                new XAttribute("main_output", MainOutputNum),
                new XAttribute("preview_output", PreviewOutputNum),
                new XAttribute("num_outputs", m_Model.NumOutputs),
                new XAttribute("num_inputs", m_Model.NumInputs),
                new XAttribute("thumbnails", ThumbsPreviewFeature)));
        }

        /// <summary>
        /// Sends the settings again, with the transition and the outputs' state, and redraws the
        /// previews.
        /// </summary>
        public void Refresh()
        {
            CreateSettings();
            if (!string.IsNullOrEmpty(m_PrimaryFXPath))
                Send(new XElement("transition", new XAttribute("path", m_PrimaryFXPath)));
            RefreshReverseVirtualInputs();
            RefreshCleanOutputs();
            m_PreviewHandler?.UpdatePreviews(true, true);
        }

        /// <summary>
        /// Takes preview to program: a cut, or an auto transition of the auto transition's length.
        /// </summary>
        public void PreviewOntoProgram(bool bAuto)
        {
            XElement command = new XElement(bAuto ? "auto" : "take",
                new XAttribute("from", PreviewOutputNum),
                new XAttribute("to", MainOutputNum));
            if (bAuto)
            {
                command.SetAttributeValue("duration", m_Model.AutoTransParams.Duration.ToString(FixedConvert.Cult));
                command.SetAttributeValue("reverse", m_Model.AutoTransParams.Reverse);
            }
            Send(command);
        }

        /// <summary>
        /// Keys the output's DSK on or off: a take cuts it, an auto fades it.
        /// </summary>
        public void FadeOnDSK(int outputIndex, bool takeDSK)
        {
            Send(new XElement("dsk", new XAttribute("output", outputIndex), new XAttribute("action", takeDSK ? "take" : "auto")));
        }

        /// <summary>
        /// Loads a frame buffer into the active output's DSK; a single shot plays a clip buffer once.
        /// </summary>
        public void DSKBuffer(int bufferNum, bool singleShot)
        {
            Send(new XElement("dsk_buffer",
                new XAttribute("output", m_Model.ActiveOutput),
                new XAttribute("buffer", bufferNum),
                new XAttribute("single_shot", singleShot)));
        }

        /// <summary>
        /// Shows the output on every output while a playlist renders to file; -1 puts each output
        /// back on its own.
        /// </summary>
        public void DuplicateOutputOnAll(int outputNum)
        {
            m_DuplicatedOutput = outputNum;
            Send(new XElement("duplicate_output", new XAttribute("output", outputNum)));
        }

        /// <summary>
        /// The outputs' live mattes (reverse keys) were swapped with the outputs.
        /// </summary>
        public void SwapReverseKey(int outputA, int outputB)
        {
            Send(new XElement("swap_reverse_key", new XAttribute("a", outputA), new XAttribute("b", outputB)));
        }

        /// <summary>
        /// Sends each output's live matte and camera, which the switcher keys in reverse.
        /// </summary>
        public void RefreshReverseVirtualInputs()
        {
            XElement inputs = new XElement("reverse_virtual_inputs");
            for (int i = 0; i < m_Model.NumOutputs; i++)
            {
                OutputModel output = m_Model.Output(i);
                if (output == null)
                    continue;
                inputs.Add(new XElement("output",
                    new XAttribute("index", i),
                    new XAttribute("camera", output.LiveCamera),
                    new XAttribute("matte", output.LiveMatte != null)));
            }
            Send(inputs);
        }

        /// <summary>
        /// Sends which output each clean (key-free) feed carries.
        /// </summary>
        public void RefreshCleanOutputs()
        {
            Send(new XElement("clean_outputs",
                new XAttribute("program", m_DuplicatedOutput >= 0 ? m_DuplicatedOutput : MainOutputNum),
                new XAttribute("preview", m_DuplicatedOutput >= 0 ? m_DuplicatedOutput : PreviewOutputNum)));
        }

        /// <summary>
        /// What a preview window shows: "output" for program (A), "preview" for B, otherwise the
        /// engine row of an input (its number).
        /// </summary>
        public string GetSwitcherPreviewName(string switcherId)
        {
            int outputNum = GetSwitcherOutputNum(switcherId);
            if (outputNum >= 0)
                return outputNum == MainOutputNum ? "output" : "preview";
            return switcherId;
        }

        /// <summary>
        /// The engine row of a playback angle's thumbnail on the output ("A" or "B"); "black"
        /// without thumbnails.
        /// </summary>
        public string GetPlaybackPreviewName(string switcherId, int playbackNum)
        {
            if (!ThumbsPreviewFeature || playbackNum < 0 || playbackNum >= MaxPlaybackAngles)
                return "black";
            return (m_Model.NumInputs + playbackNum).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The engine row of a DSK preview.
        /// </summary>
        public string GetDSKsPreviewName(string switcherId)
        {
            int dskIndex;
            if (!int.TryParse(switcherId, NumberStyles.Integer, CultureInfo.InvariantCulture, out dskIndex) || dskIndex < 0)
                return "black";
            return (m_Model.NumInputs + MaxPlaybackAngles + dskIndex).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The output of a switcher id ("A" 0, "B" 1); -1 for anything else.
        /// </summary>
        public int GetSwitcherOutputNum(string switcherId)
        {
            if (switcherId == "A")
                return MainOutputNum;
            if (switcherId == "B")
                return PreviewOutputNum;
            return -1;
        }

        private static void Send(XElement command)
        {
            new Xml(command.ToString(SaveOptions.DisableFormatting)).Send(CommandServerName);
        }
    }
}

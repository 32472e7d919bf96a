using System;
using System.Globalization;
using System.Xml.Linq;
using Framework.UI;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// What a DSK keys over its output: black, an input camera, a low-resolution playback angle, a
    /// frame buffer, the network inputs or the other output, with the instance (camera, angle or
    /// buffer number) where the kind has several.
    /// </summary>
    public struct DSKSource
    {
        public enum TypeEnum
        {
            Black,
            LiveCamera,
            LowRezPlayback,
            FrameBuffer,
            NetInputs,
            Output
        }

        public TypeEnum Type;
        public int InstanceNum;
    }

    /// <summary>
    /// One output's downstream key: its source, its fader, whether it fades with the transition, its
    /// length and its position and crop. Saved with the session's bucket ("dsk" elements).
    /// </summary>
    public class DSKModel : ObservableObject
    {
        private DSKSource m_Source = new DSKSource { Type = DSKSource.TypeEnum.Black, InstanceNum = -1 };
        private bool m_EnablePositioning;
        private bool m_IsFadeOn;
        private bool m_EnableCrop;
        private double m_LengthMultiplier = 1.0;
        private double m_DefaultLength = 1.0;
        private double m_OffsetX;
        private double m_OffsetY;
        private double m_ScaleX = 1.0;
        private double m_ScaleY = 1.0;
        private double m_CropLeft;
        private double m_CropRight;
        private double m_CropTop;
        private double m_CropBottom;

        public FaderData Fader { get; } = new FaderData();

        public DSKSource Source
        {
            get { return m_Source; }
            set { if (m_Source.Type != value.Type || m_Source.InstanceNum != value.InstanceNum) { m_Source = value; OnPropertyChanged("Source"); } }
        }

        public bool EnablePositioning { get { return m_EnablePositioning; } set { Set(ref m_EnablePositioning, value, "EnablePositioning"); } }
        public bool IsFadeOn { get { return m_IsFadeOn; } set { Set(ref m_IsFadeOn, value, "IsFadeOn"); } }
        public bool EnableCrop { get { return m_EnableCrop; } set { Set(ref m_EnableCrop, value, "EnableCrop"); } }
        public double LengthMultiplier { get { return m_LengthMultiplier; } set { Set(ref m_LengthMultiplier, value, "LengthMultiplier"); } }
        public double DefaultLength { get { return m_DefaultLength; } set { Set(ref m_DefaultLength, value, "DefaultLength"); } }
        public double OffsetX { get { return m_OffsetX; } set { Set(ref m_OffsetX, value, "OffsetX"); } }
        public double OffsetY { get { return m_OffsetY; } set { Set(ref m_OffsetY, value, "OffsetY"); } }
        public double ScaleX { get { return m_ScaleX; } set { Set(ref m_ScaleX, value, "ScaleX"); } }
        public double ScaleY { get { return m_ScaleY; } set { Set(ref m_ScaleY, value, "ScaleY"); } }
        public double CropLeft { get { return m_CropLeft; } set { Set(ref m_CropLeft, value, "CropLeft"); } }
        public double CropRight { get { return m_CropRight; } set { Set(ref m_CropRight, value, "CropRight"); } }
        public double CropTop { get { return m_CropTop; } set { Set(ref m_CropTop, value, "CropTop"); } }
        public double CropBottom { get { return m_CropBottom; } set { Set(ref m_CropBottom, value, "CropBottom"); } }

        /// <summary>
        /// Adds the key's settings to the list as a "dsk" element.
        /// </summary>
        public void Store(XElement parent)
        {
            parent.Add(new XElement("dsk",
                new XAttribute("source", CvtDSKSource.ConvertToString(m_Source)),
                new XAttribute("positioning", m_EnablePositioning),
                new XAttribute("fade", m_IsFadeOn),
                new XAttribute("crop", m_EnableCrop),
                new XAttribute("length_multiplier", m_LengthMultiplier.ToString(FixedConvert.Cult)),
                new XAttribute("default_length", m_DefaultLength.ToString(FixedConvert.Cult)),
                new XAttribute("offset_x", m_OffsetX.ToString(FixedConvert.Cult)),
                new XAttribute("offset_y", m_OffsetY.ToString(FixedConvert.Cult)),
                new XAttribute("scale_x", m_ScaleX.ToString(FixedConvert.Cult)),
                new XAttribute("scale_y", m_ScaleY.ToString(FixedConvert.Cult)),
                new XAttribute("crop_left", m_CropLeft.ToString(FixedConvert.Cult)),
                new XAttribute("crop_right", m_CropRight.ToString(FixedConvert.Cult)),
                new XAttribute("crop_top", m_CropTop.ToString(FixedConvert.Cult)),
                new XAttribute("crop_bottom", m_CropBottom.ToString(FixedConvert.Cult))));
        }

        /// <summary>
        /// Takes the settings of a saved "dsk" element; what it lacks keeps its value.
        /// </summary>
        public void Restore(XElement dsk)
        {
            string source = (string)dsk.Attribute("source");
            if (!string.IsNullOrEmpty(source))
            {
                try
                {
                    Source = CvtDSKSource.ConvertFromString(source);
                }
                catch (ArgumentException)
                {
                    // A source kind that CvtDSKSource does not know keeps the current source.
                }
                catch (FormatException)
                {
                }
            }
            EnablePositioning = (bool?)dsk.Attribute("positioning") ?? m_EnablePositioning;
            IsFadeOn = (bool?)dsk.Attribute("fade") ?? m_IsFadeOn;
            EnableCrop = (bool?)dsk.Attribute("crop") ?? m_EnableCrop;
            LengthMultiplier = (double?)dsk.Attribute("length_multiplier") ?? m_LengthMultiplier;
            DefaultLength = (double?)dsk.Attribute("default_length") ?? m_DefaultLength;
            OffsetX = (double?)dsk.Attribute("offset_x") ?? m_OffsetX;
            OffsetY = (double?)dsk.Attribute("offset_y") ?? m_OffsetY;
            ScaleX = (double?)dsk.Attribute("scale_x") ?? m_ScaleX;
            ScaleY = (double?)dsk.Attribute("scale_y") ?? m_ScaleY;
            CropLeft = (double?)dsk.Attribute("crop_left") ?? m_CropLeft;
            CropRight = (double?)dsk.Attribute("crop_right") ?? m_CropRight;
            CropTop = (double?)dsk.Attribute("crop_top") ?? m_CropTop;
            CropBottom = (double?)dsk.Attribute("crop_bottom") ?? m_CropBottom;
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (Equals(field, value))
                return;
            field = value;
            OnPropertyChanged(propertyName);
        }
    }

    /// <summary>
    /// The DSKs of the replay's outputs, one a output. A take swaps the outputs' contents, the
    /// keys with them.
    /// </summary>
    public class Overlays
    {
        private readonly DSKModel[] m_DSKs;

        public Overlays(int numOutputs)
        {
            m_DSKs = new DSKModel[Math.Max(0, numOutputs)];
            for (int i = 0; i < m_DSKs.Length; i++)
                m_DSKs[i] = new DSKModel();
        }

        /// <summary>
        /// The key on the output; null for an output that the replay does not have.
        /// </summary>
        public DSKModel GetDSKOnOutput(int outputIndex)
        {
            return outputIndex >= 0 && outputIndex < m_DSKs.Length ? m_DSKs[outputIndex] : null;
        }

        /// <summary>
        /// Exchanges the keys of two outputs.
        /// </summary>
        public void Swap(int outputA, int outputB)
        {
            if (GetDSKOnOutput(outputA) == null || GetDSKOnOutput(outputB) == null)
                return;
            DSKModel temp = m_DSKs[outputA];
            m_DSKs[outputA] = m_DSKs[outputB];
            m_DSKs[outputB] = temp;
        }
    }
}

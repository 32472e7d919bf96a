using System.Collections.Generic;
using System.Xml.Linq;

namespace Components.UI.Ext
{
    /// <summary>
    /// One hardware input as the operator names it.
    /// </summary>
    public class HwInput
    {
        public string DisplayName { get; set; } = string.Empty;
    }

    /// <summary>
    /// The process-wide list of hardware inputs, indexed by input number; the input configuration
    /// panels write each input's display name into it.
    /// </summary>
    public class HwInputList
    {
        private readonly List<HwInput> m_Inputs = new List<HwInput>();
        private static readonly object m_Lock = new object();

        public static HwInputList Instance { get; } = new HwInputList();

        public int Count
        {
            get { lock (m_Lock) return m_Inputs.Count; }
        }

        public HwInput this[int index]
        {
            get { lock (m_Lock) return m_Inputs[index]; }
        }

        /// <summary>
        /// Takes the engine's mappable hardware inputs (022's mappable_hardware_config): each child
        /// is an input, at its index (else the next place), named by its name when it has one.
        /// </summary>
        public void InitializeWithConfig(XElement config)
        {
            int next = Count;
            foreach (XElement input in config.Elements())
            {
                int index = (int?)input.Attribute("index") ?? next;
                GrowToIndex(index);
                string name = (string)input.Attribute("name");
                if (name != null)
                {
                    lock (m_Lock) m_Inputs[index].DisplayName = name;
                }
                next = index + 1;
            }
        }

        /// <summary>
        /// Adds empty entries until index is a valid position.
        /// </summary>
        public void GrowToIndex(int index)
        {
            lock (m_Lock)
            {
                while (m_Inputs.Count <= index)
                    m_Inputs.Add(new HwInput());
            }
        }
    }
}

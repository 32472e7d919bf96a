// Replacement for FrameWork.Communication3.CLR's parsed message (XmlTree), written from its callers.
using System;
using System.Linq;
using System.Xml.Linq;

namespace FrameWork.Communication3.CLR
{
    /// <summary>
    /// A message parsed: its root element's name and its attributes in order, by index.
    /// </summary>
    public class XmlTree : IDisposable
    {
        private readonly XElement m_root;

        public XmlTree(string data)
        {
            m_root = XElement.Parse(data);
        }

        /// <summary>The root element's name.</summary>
        public string Type()
        {
            return m_root.Name.LocalName;
        }

        /// <summary>The name of the root's attribute at that index, null past the last.</summary>
        public string ParameterKey(int index)
        {
            return m_root.Attributes().ElementAtOrDefault(index)?.Name.LocalName;
        }

        /// <summary>The value of the root's attribute at that index, null past the last.</summary>
        public string ParameterValue(int index)
        {
            return m_root.Attributes().ElementAtOrDefault(index)?.Value;
        }

        public void Dispose()
        {
        }
    }
}

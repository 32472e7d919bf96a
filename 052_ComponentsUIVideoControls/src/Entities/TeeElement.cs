/*
 * Describes one routing element of a tee configuration, either constructed directly or read from
 * an XML element by Parse.
 */
using System;
using System.Xml.Linq;

namespace Components.UI.VideoControls.Entities
{
    public class TeeElement
    {
        public TeeElementType ElementType { get; set; }

        public TeeSourceType SourceType { get; set; }

        public int Index { get; set; }

        public int ElementIndex { get; set; }

        public TeeElement() { }

        public TeeElement(TeeElementType elementType, TeeSourceType sourceType, int index, int elementIndex)
        {
            ElementType = elementType;
            SourceType = sourceType;
            Index = index;
            ElementIndex = elementIndex;
        }

        public static TeeElement Parse(TeeElementType elementType, XElement xe, int elementIndex)
        {
            // A null element yields null rather than a default element, so callers must check the
            // result.
            if (xe == null) { return null; }

            // Outputs and audio inputs name their source in a "source" attribute. Every other
            // element type reads the "target" attribute instead.
            var sourceEl = elementType == TeeElementType.Output || elementType == TeeElementType.InputAudio ? "source" : "target";
            var sourceType = TeeSourceType.undefined;
            var source = xe.Attribute(sourceEl);
            // Case-insensitive match against the enum. A missing attribute or an unmatched value
            // leaves the source type as undefined.
            if (source != null && source.Value != null && !Enum.TryParse(source.Value, ignoreCase: true, out sourceType))
                sourceType = TeeSourceType.undefined;
            // if the attribute is missing or parsing fails, the index defaults to 0
            int.TryParse(xe.Attribute("index")?.Value, out int index);

            return new TeeElement(elementType, sourceType, index, elementIndex);
        }
    }
}

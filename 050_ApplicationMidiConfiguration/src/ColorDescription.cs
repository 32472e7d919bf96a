/*
 * Colour entries pair a MIDI parameter with a brush colour string, and Colors holds the ordered
 * list the converters index.
 */
using System.Collections.Generic;

namespace Application.MidiConfiguration
{
    public class ColorDesc
    {
        public sbyte MidiParam { get; set; }
        public string BrushColor { get; set; }
        public string Name { get; set; }
        public sbyte MK2 { get; set; }
    }
    
    public class Colors : List<ColorDesc>
    { }
}

// Replacement for Components.UI.Controls' ColorPack (a named colour), written from its callers.
using System.Windows.Media;

namespace Components.UI.Controls
{
    public class ColorPack
    {
        public ColorPack(Brush brush, string name)
        {
            Brush = brush;
            Name = name;
        }

        public Brush Brush { get; }

        public string Name { get; }

        /// <summary>The name as a menu or label shows it (the same text as Name).</summary>
        public string Title => Name;
    }
}

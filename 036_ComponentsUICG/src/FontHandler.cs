namespace Components.UI.CG
{
    using System;
    using System.Collections.ObjectModel;
    using Components.UI.CG.GDI;
    using Processing.Text.CLR;

    /// <summary>
    /// Process-wide list of the fonts that titles can use, sorted by GDI name, for the font pickers.
    /// It holds the same MappedFont objects as GDIFontHandler, so a font that GetMapped returns is
    /// found in it. The list is built on first use.
    /// </summary>
    public class FontHandler
    {
        private static readonly Lazy<FontHandler> ms_instance = new Lazy<FontHandler>(() => new FontHandler());

        private readonly ObservableCollection<MappedFont> _fonts;

        private FontHandler()
        {
            _fonts = new ObservableCollection<MappedFont>(GDIFontHandler.GetHandler().Fonts().Values);
        }

        public static FontHandler Instance
        {
            get { return ms_instance.Value; }
        }

        /// <summary>
        /// Returns the shared collection itself.
        /// </summary>
        public ObservableCollection<MappedFont> FontCollection()
        {
            return _fonts;
        }
    }
}

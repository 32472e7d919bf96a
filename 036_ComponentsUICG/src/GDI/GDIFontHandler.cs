/*
 * Lazily builds one shared map from GDI font names to MappedFont values, plus a copy sorted by
 * name for listing. GetHandler creates and initializes the single instance inside a lock, so
 * GetMapped lookups and the Fonts listing read maps that are filled once and shared by every
 * caller.
 */
namespace Components.UI.CG.GDI
{
   using Processing.Text.CLR;
   using System.Collections.Generic;
   
   public class GDIFontHandler
   {
      private static GDIFontHandler m_GDIFontHandlerSingleton = null;
      private static volatile object m_HandlerSync = new object();

      private Dictionary<string, MappedFont> _WPFFont;
      private SortedDictionary<string, MappedFont> _WPFSortedFont;

      public static GDIFontHandler GetHandler()
      {
         lock (m_HandlerSync)
         {
            if (m_GDIFontHandlerSingleton == null)
            {
               m_GDIFontHandlerSingleton = new GDIFontHandler();

               m_GDIFontHandlerSingleton.Initialize();
            }

            return m_GDIFontHandlerSingleton;
         }
      }

      private void Initialize()
      {
         _WPFFont = PageEditor.BuildGdiFontMap();
         _WPFSortedFont = new SortedDictionary<string, MappedFont>(_WPFFont);
      }

      public MappedFont GetMapped(string gdiName)
      {
         if (string.IsNullOrEmpty(gdiName))
         {
            return new MappedFont();
         }

         MappedFont result = new MappedFont();
         // TryGetValue overwrites result even on a miss, so an unknown name yields
         // default(MappedFont), not the new instance made above.
         _WPFFont.TryGetValue(gdiName, out result);
         return result;
      }

      public SortedDictionary<string, MappedFont> Fonts() { return _WPFSortedFont; }
   }
}

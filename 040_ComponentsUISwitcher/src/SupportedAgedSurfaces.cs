using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Components.UI.Switcher
{
    /// <summary>
    /// A global class to store what surfaces are supported for Gemini's aging feature
    /// </summary>
    public static class SupportedAgedSurfaces
    {
        /// <summary>
        /// A set, so a surface name listed twice in the definition is stored once.
        /// </summary>
        private static HashSet<string> listOfSuportedAgedSurfaces;
        /// <summary>
        /// initializes the hash collection
        /// </summary>
        static SupportedAgedSurfaces()
        {
            listOfSuportedAgedSurfaces = new HashSet<string>();
        }
        /// <summary>
        /// When the Switcher Definition loads, this method is called to store the provided
        /// complimentary surface names received from the switcher's definition
        /// </summary>
        public static void LoadAgedSurfaces(XElement supported_surfaces)
        {
            // Adds to any names already stored; loading a second definition merges rather than
            // replaces.
            foreach(var surface_element in supported_surfaces.Elements())
            {
                // A child element without a name attribute throws a NullReferenceException here.
                listOfSuportedAgedSurfaces.Add(surface_element.Attribute("name").Value);
            }
        }
        /// <summary>
        /// from all the modules that need info on what the supported complimentary surfaices are,
        /// it will access this method for a formatted string of those strings
        /// </summary>
        public static List<string> GetListOfAgedSupportedSurfaces()
        {
            // The static constructor always creates the set, so this only ever returns a copy;
            // callers cannot change the stored set.
            if(listOfSuportedAgedSurfaces != null)
            {
                return listOfSuportedAgedSurfaces.ToList();
            }
            else
            {
                return new List<string>();
            }
        }
    }
}

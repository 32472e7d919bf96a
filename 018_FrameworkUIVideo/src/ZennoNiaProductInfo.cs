/*
 * Builds a version text from the hardware asset list and the primary display's adapter name.
 * VersionInfo builds it once under a lock and caches it in a static field, while VideoCardName
 * reads the adapter name fresh on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FrameWork.Communication4.CLR;
using FrameWork.Data.HardwareAssets;
using Components.UI.Controls;

namespace Framework.UI.Video
{
    /// <summary>
    /// Breadcrumb class for static helpers related to SD product information.
    /// </summary>
    public class ZennoNiaProductInfo
    {

        private static object _lockObject = new object();
        private static string _versionString = string.Empty;
        private static string m_VideoCardName;
        
        /// <summary>
        /// Gets the adapter name of the primary display.
        /// </summary>
        public static string VideoCardName {
            get {
                // The adapter name is read again on every get, so the field only keeps the last
                // value read.
                m_VideoCardName = Framework.UI.Graphics.DisplayManager.PrimaryDisplay.AdapterName;
                return m_VideoCardName;
            }
        }
        
        /// <summary>
        /// Gets the ZennoNia product version info.
        /// </summary>
        /// <value>
        /// The version info.
        /// </value>
        public static string VersionInfo
        {
            get
            {
                lock (_lockObject)
                {
                    // An empty cache means the text has not been built yet. The lock lets only one
                    // caller build it.
                    if (string.IsNullOrEmpty(_versionString))
                    {
                        var data = new StateData<assets.Builder>("HardwareAssets.assets", assets.CreateBuilder());
                        IList<string> txt = data.GetData().AssetList;
                        
                        StringBuilder sb = new StringBuilder();
                        // Entries are joined with no separator, so "A" and "B" become "AB".
                        for (int i = 0; i < txt.Count; i++)
                            sb.Append(txt[i]);
                        // This fallback is returned without being cached, so the next call reads
                        // the assets again.
                        if (!sb.NotNullAndEmpty())
                            return "Hardware Version Unknown\n";

                        _versionString = "Hardware Version\n" + sb.ToString() + "\nVideo Card\n" + VideoCardName;
                    }
                }

                return _versionString;
            }
        }
    }
}

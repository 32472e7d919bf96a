using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Components.UI.VideoControls.GlobalHelp
{
    /// <summary>
    /// The help mode of the UI (on while the help launcher is shown) and the help videos by key.
    /// </summary>
    public class GlobalHelpModel : INotifyPropertyChanged
    {
        private bool m_IsHelpEnabled;

        public static GlobalHelpModel Instance { get; } = new GlobalHelpModel();

        /// <summary>
        /// The native window that the help windows belong to (022 gives its previews window once
        /// it has one).
        /// </summary>
        public IntPtr OwnerHandle { get; private set; }

        public static void Init(IntPtr ownerHandle)
        {
            Instance.OwnerHandle = ownerHandle;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The help videos, by the key that a HelpZoneButton names (HelpVideoID).
        /// </summary>
        public IDictionary<string, Uri> Videos { get; } = new Dictionary<string, Uri>(StringComparer.OrdinalIgnoreCase);

        public bool IsHelpEnabled
        {
            get { return m_IsHelpEnabled; }
            set
            {
                if (m_IsHelpEnabled == value)
                    return;
                m_IsHelpEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsHelpEnabled)));
            }
        }

        /// <summary>
        /// The video of the key; false for an empty or unknown key.
        /// </summary>
        public bool TryGetUri(string key, out Uri source)
        {
            source = null;
            return !string.IsNullOrEmpty(key) && Videos.TryGetValue(key, out source) && source != null;
        }
    }
}

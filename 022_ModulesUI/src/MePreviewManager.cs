using System.Windows;
using System.Linq;

using System.Collections.Generic;

using Components.UI.Config;
using Components.UI.Switcher;
using Components.UI.Shortcuts;

namespace Modules.UI
{
    public class MePreviewManager : DependencyObject
    {
        public const string ME_PREVIEW_SHORTCUT = "me_preview_index";
        public const string WEB_PREVIEW_SHORTCUT = "web_preview_index";

        /// <summary>
        /// The ME list is held by reference. Its Count at the time of each request sets the valid
        /// index range.
        /// </summary>
        public MePreviewManager(List<ISwitcherViewModel> mes)
        {
            this._meList = mes;

            // get index from config
            int par = 0; // preview at reset
            // If the stored value is missing or does not parse, par is 0. Index 0 is applied, and
            // saved back, whenever the list is not empty.
            int.TryParse(_session.GetAttribute(ME_PREVIEW_SHORTCUT), out par);
            // Runs before the shortcut hookup, so the restored index is pushed to the shortcut
            // state before any trigger can arrive.
            this.ProcessMeIndex(par);

            // set up external shortcut control
            _shortcuts.AttachToShortcut(ME_PREVIEW_SHORTCUT, this.OnShortcutTriggered);

            // get index from config
            int wrn = 0; // web showing at reset
            // The stored web index is applied before the shortcut hookup, as for the ME index.
            int.TryParse(_session.GetAttribute(WEB_PREVIEW_SHORTCUT), out wrn);
            this.ProcessWebIndex(wrn);

            // set up external shortcut control
            _shortcuts.AttachToShortcut(WEB_PREVIEW_SHORTCUT, this.OnWebShortcutTriggered);
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the index of the ME currently 
        /// showing on the preview.
        /// </summary>
        public int MeIndex
        {
            get
            {
                return _meIndex;
            }
            set
            {
                this.ProcessMeIndex(value);
            }
        }

        /// <summary>
        /// Gets or sets the index of the ME currently 
        /// showing on the web preview.
        /// </summary>
        public int WebIndex
        {
            get
            {
                return _webIndex;
            }
            set
            {
                this.ProcessWebIndex(value);
            }
        }

        #endregion // Public Properties

        #region Private Methods

        void ProcessMeIndex(int newIndex)
        {
            // Out-of-range values are ignored, so the index, config and shortcut state keep the
            // previous value. With an empty list every request is ignored.
            if(newIndex >= 0 && newIndex < _meList.Count())
            {
                _meIndex = newIndex;

                _session.SetAttribute(ME_PREVIEW_SHORTCUT, 
                    _meIndex.ToString(), false);

                // update shortcut state
                _shortcuts.SetState(ME_PREVIEW_SHORTCUT, _meIndex);
            }
        }

        void ProcessWebIndex(int newIndex)
        {
            if (newIndex >= 0 && newIndex < _meList.Count())
            {
                _webIndex = newIndex;

                _session.SetAttribute(WEB_PREVIEW_SHORTCUT,
                    _webIndex.ToString(), false);

                // update shortcut state
                _shortcuts.SetState(WEB_PREVIEW_SHORTCUT, _webIndex);
            }
        }

        void OnShortcutTriggered(object sender, ShortcutEventArgs e)
        {
            // Shortcut payloads that are not boxed ints are dropped.
            if(e.Value is int)
            {
                this.ProcessMeIndex((int)e.Value);
            }
        }

        void OnWebShortcutTriggered(object sender, ShortcutEventArgs e)
        {
            if (e.Value is int)
            { 
                this.ProcessWebIndex((int)e.Value);
            }
        }

        #endregion // Private Methods

        #region Private Members

        int _meIndex;
        List<ISwitcherViewModel> _meList;
        int _webIndex;

        SessionHandler _session = SessionHandler.GetSessionHandler();
        Shortcuts _shortcuts = Shortcuts.GetShortcuts();

        #endregion // Private Members
    }
}

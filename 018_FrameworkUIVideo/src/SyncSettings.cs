/*
 * Holds an input's synchronisation settings: the clock selection, plus the NDI genlock source name
 * and locked state. All three are bound with proto defaults and notify only on change, and a
 * change of the locked state also invokes NDIGenlockFrameLockedChanged.
 */
using System; 
using Components.UI.Shortcuts;
using static FrameWork.Data.Switcher.input_settings_ui.Types;
using System.Windows.Threading;
using static FrameWork.Data.Switcher.input_settings.Types;
using FrameWork.Win32Utilities;
using Framework.UI;

namespace Framework.UI.Video {
    public class SyncSettings : ViewModel { 
        FrameWork.Data.Switcher.input_settings.Types.sync_settings_type.Types.clock_type _Clock;
        string _NdiGenlockSourceName;
        bool _NdiGenlockLocked;

        public SyncSettings(RootViewModel owner, ViewModel parent) : base(owner, parent) {
        }

        #region Data Bound Properties

        /// <summary>
        /// A public delegate field rather than an event, so outside code can assign it as well as
        /// add to it. NdiGenlockLocked invokes it after its own property notification.
        /// </summary>
        public EventHandler NDIGenlockFrameLockedChanged;

        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
        public FrameWork.Data.Switcher.input_settings.Types.sync_settings_type.Types.clock_type Clock
        {
            get
            {
                return _Clock;
            }
            set
            {
                if (value != _Clock)
                {
                    _Clock = value;
                    NotifyPropertyChanged("Clock");
                }
            }
        }

        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
        public string NdiGenlockSourceName
        {
            get
            {
                return _NdiGenlockSourceName;
            }
            set
            {
                // Compared with string inequality, so null and the empty string count as different
                // values and switching between them notifies.
                if (value != _NdiGenlockSourceName)
                {
                    _NdiGenlockSourceName = value;
                    NotifyPropertyChanged("NdiGenlockSourceName");
                }
            }
        }

        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
        public bool NdiGenlockLocked
        {
            get
            {
                return _NdiGenlockLocked;
            }
            set
            {
                if (value != _NdiGenlockLocked)
                {
                    _NdiGenlockLocked = value;
                    NotifyPropertyChanged("NdiGenlockLocked");
                    // Invoked only when the locked state actually flips, after
                    // NotifyPropertyChanged has run.
                    if (NDIGenlockFrameLockedChanged != null)
                        NDIGenlockFrameLockedChanged(this, EventArgs.Empty);
                }
            }
        }
        #endregion 
    }
}

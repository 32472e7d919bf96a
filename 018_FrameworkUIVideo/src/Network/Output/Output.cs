/*
 * Every property setter skips unchanged values before raising PropertyChanged. Only the Id setter
 * has logic of its own: under a lock on CachedIds it clears this output's slot, appends " - 1", "
 * - 2" and so on until no sibling output holds the value, stores the result, and then updates the
 * field. HasBnc and HasHdmi are plain flags without notification, and BNC wins when both are set.
 */
using static FrameWork.Data.Switcher.input_priority.Types.input_type.Types;

namespace Framework.UI.Video.Network.Output
{
    /// <summary>
    /// View model for one network output; Id values are kept unique among the outputs of its parent
    /// Configuration and also recorded in the shared CachedIds table, keyed by this output's index.
    /// </summary>
    public class Output : ViewModel
    {
        #region - Private members
        private bool _IsEnabled;

        private string _Id;

        private string _Label;

        private string _Name;

        private int _PortNum;

        private e_quality _InputQuality;

        private Tally _Tally;

        private Tally _LocalTally;

        private string _Fc3Destination;

        private bool _HasBnc;

        private bool _HasHdmi;

        /// <summary>
        /// Static, so every Output in the process shares it. Keys are positions in a
        /// Configuration's Outputs list, so outputs at the same index under different
        /// configurations share one slot.
        /// </summary>
        protected static System.Collections.Generic.Dictionary<int, string> CachedIds = new System.Collections.Generic.Dictionary<int, string>();

        /// <summary>
        /// Checks each sibling's stored field, not its cached entry, and skips this output and any
        /// item that is not an Output. The string comparison is ordinal and case-sensitive.
        /// </summary>
        private static bool IsIdTaken(Configuration config, Output self, string id)
        {
            foreach (var output in config.Outputs)
            {
                var other = output as Output;
                if (other != null && other != self && other._Id == id) return true;
            }
            return false;
        }

        #endregion

        /// <inheritdoc />
        public Output(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }

        /// <inheritdoc />
        public override void Init()
        {
            base.Init();
        }

        #region - Public Members
        [VmBinding("Enabled")]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, true)]
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                if (value == _IsEnabled) return;
                _IsEnabled = value;
                NotifyPropertyChanged("IsEnabled");
            }
        }

        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
        public string Id
        {
            get { return _Id; }
            set
            {
                if (value == _Id) return;

                string generatedid = value;

                // The lock serialises Id changes across every output sharing CachedIds; the field
                // update and the notification happen after it is released.
                lock (CachedIds)
                {
                    var config = _parent as Configuration;
                    // Without a Configuration parent the assignment is dropped: _Id stays as it
                    // was and nothing is raised.
                    if (config == null) return;

                    // If this output is not in Outputs, IndexOf gives -1 and the entry goes under
                    // key -1.
                    CachedIds[config.Outputs.IndexOf(this)] = null; //Clear cache in case it already exists there

                    // Null or empty values skip the uniqueness check. Example: with siblings "Cam"
                    // and "Cam - 1", assigning "Cam" tries "Cam - 1" (taken), then "Cam - 2",
                    // which is stored.
                    if (!string.IsNullOrEmpty(generatedid) && IsIdTaken(config, this, generatedid))
                    {
                        var suffix = 1;
                        do
                        {
                            // Each candidate is built from the assigned value, not the previous
                            // candidate, so suffixes never stack into "Cam - 1 - 1".
                            generatedid = value + " - " + suffix;
                            suffix++;
                        } while (generatedid != null && IsIdTaken(config, this, generatedid));
                    }

                    CachedIds[config.Outputs.IndexOf(this)] = generatedid;
                }

                // The stored Id can differ from the assigned value, so callers must read Id again
                // to learn the result.
                _Id = generatedid;
                NotifyPropertyChanged("Id");
            }
        }

        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
        public string Label
        {
            get { return _Label; }
            set
            {
                if (value == _Label) return;
                _Label = value;
                NotifyPropertyChanged("Label");
            }
        }

        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
        public string Name
        {
            get { return _Name; }
            set
            {
                if (value == _Name) return;
                _Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        [VmBinding("Port")]
        [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
        public int PortNum
        {
            get { return _PortNum; }
            set
            {
                if (value == _PortNum) return;
                _PortNum = value;
                NotifyPropertyChanged("PortNum");
            }
        }

        [VmBinding("Quality")]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, default(e_quality))]
        public e_quality InputQuality
        {
            get { return _InputQuality; }
            set
            {
                if (value == _InputQuality) return;
                _InputQuality = value;
                NotifyPropertyChanged("InputQuality");
            }
        }

        [VmBinding("RemoteTally")]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, null)]
        public Tally Tally
        {
            get { return _Tally; }
            set
            {
                if (value == _Tally) return;
                _Tally = value;
                NotifyPropertyChanged("Tally");
            }
        }

        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, null)]
        public Tally LocalTally
        {
            get { return _LocalTally; }
            set
            {
                if (value == _LocalTally) return;
                _LocalTally = value;
                NotifyPropertyChanged("LocalTally");
            }
        }

        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
        public string Fc3Destination
        {
            get { return _Fc3Destination; }
            set
            {
                if (_Fc3Destination == value) return;
                _Fc3Destination = value;
                NotifyPropertyChanged("Fc3Destination");
            }
        }

        /// <summary>Whether the device provides BNC output.</summary>
        /// <remarks>HasBnc and HasHdmi can not be true together.</remarks>
        public bool HasBnc
        {
            get { return _HasBnc; }
            // Neither flag raises PropertyChanged, so bound views are not told when it changes.
            set { _HasBnc = value; }
        }

        /// <summary>Whether the device provides HDMI output.</summary>
        /// <remarks>HasBnc and HasHdmi can not be true together.</remarks>
        public bool HasHdmi
        {
            // With both flags set, HasHdmi reads false. The stored HDMI flag stays true and shows
            // again once HasBnc is cleared.
            get { return _HasHdmi && !(_HasBnc); }
            set { _HasHdmi = value; }
        }
        #endregion
    }
}

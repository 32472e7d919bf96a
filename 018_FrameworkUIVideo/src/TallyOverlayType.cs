using Framework.UI;

namespace Framework.UI.Video
{
    /// <summary>
    /// Class defines the view model for a settings' tally item.
    /// </summary>
    public class TallyOverlayType : ViewModel
    {
        /// <summary>
        /// Both rows start false, so the overlay shows on neither row until one is set. The two
        /// flags are independent and may both be true.
        /// </summary>
        private bool _OnProgramRow;
        private bool _OnPreviewRow;

        /// <summary>
        /// Initializes a new instance of the <see cref="TallyOverlayType"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="parent">The parent.</param>
        public TallyOverlayType(RootViewModel owner, ViewModel parent) : base(owner, parent)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether the overlay is displayed on the program row.
        /// </summary>
        [VmBinding]
        public bool OnProgramRow {
            get {
                return _OnProgramRow;
            }
            set {
                // Notifying only on a real change keeps a sync that writes back the same value
                // from raising PropertyChanged.
                if (value != _OnProgramRow) {
                    _OnProgramRow = value;
                    NotifyPropertyChanged("OnProgramRow");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the overlay is displayed on the preview row.
        /// </summary>
        [VmBinding]
        public bool OnPreviewRow {
            get {
                return _OnPreviewRow;
            }
            set {
                if (value != _OnPreviewRow) {
                    _OnPreviewRow = value;
                    NotifyPropertyChanged("OnPreviewRow");
                }
            }
        }
    }
}

/*
 * Holds the bindable state of one numbered frame buffer: its display name, whether a file is
 * loading, whether it plays single shot, and whether animation buffers are allowed. The animation
 * flag is read from a system setting at construction. FrameBuffers fills in the other values as
 * files are loaded.
 */
using System.Windows.Threading;
using FrameWork.Versions.CLR;

namespace Modules2.Replay.WPF
{
    public class FrameBufferModel : ObservableObject
    {
        private bool m_SupportsAnimation;
        private bool m_IsLoading;
        private bool m_IsSingleShot;
        private string m_DisplayName;

        public FrameBufferModel()
        {
            // Animation is enabled only when the setting is exactly "true", compared
            // case-sensitively.
            SupportsAnimation = string.Compare( Access.Setting( "/animation_buffers/enabled" ), "true" ) == 0;
        }

        public FrameBufferModel( int bufferNumber )
            : this()
        {
            BufferNumber = bufferNumber;
        }

        /// <summary>
        /// Numbered from 1 when created by FrameBuffers, one above the buffer's list index.
        /// </summary>
        public int BufferNumber { get; set; }
        public string WatchFolder { get; set; }

        public bool SupportsAnimation
        {
            get { return m_SupportsAnimation; }
            // Unlike the other properties, a change here raises no property change.
            set
            {
                if ( m_SupportsAnimation == value )
                    return;

                m_SupportsAnimation = value;
            }
        }

        public bool IsLoading
        {
            get { return m_IsLoading; }
            set
            {
                if ( m_IsLoading == value )
                    return;

                m_IsLoading = value;

                OnPropertyChanged( "IsLoading" );
            }
        }

        public bool IsSingleShot
        {
            get { return m_IsSingleShot; }
            set
            {
                if ( value == m_IsSingleShot )
                    return;
                m_IsSingleShot = value;
                OnPropertyChanged( "IsSingleShot" );
            }
        }

        public string DisplayName
        {
            get { return m_DisplayName; }
            set
            {
                if ( value != m_DisplayName )
                {
                    m_DisplayName = value;
                    OnPropertyChanged( "DisplayName" );
                }
            }
        }
    }
}

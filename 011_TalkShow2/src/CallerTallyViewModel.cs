/*
 * Holds a bindable overlay flag and a recent-file list for the caller tally image, and rewrites
 * the tally state whenever either one changes. UpdateTally picks the image path and writes it into
 * the state data together with the flag. If the selected file is missing, it falls back to a
 * bundled still, chosen by product type. Load and Save persist only the flag, through one session
 * attribute. Dispose releases the state data once.
 */
using System;
using System.IO;
using System.Windows;
using Components.UI.Config;
using Components.UI.RemoteCapture;
using FrameWork.Versions.Base.CLR;
namespace TalkShow2
{
    public class CallerTallyViewModel : DependencyObject, System.IDisposable
    {
        /// <summary>
        /// Target of every UpdateTally write; set to null after disposal.
        /// </summary>
        CallerTallyStateData m_CallerTallyStateData;
        bool _Disposed;
        public bool IsOverlayEnabled { get { return (bool)GetValue(IsOverlayEnabledProperty); } set { SetValue(IsOverlayEnabledProperty, value); } }
        /// <summary>
        /// Defaults to false; WPF calls OnIsOverlayEnabledChanged only when the value actually
        /// changes.
        /// </summary>
        public static readonly DependencyProperty IsOverlayEnabledProperty = DependencyProperty.Register("IsOverlayEnabled", typeof(bool), typeof(CallerTallyViewModel), new UIPropertyMetadata(false, new PropertyChangedCallback(OnIsOverlayEnabledChanged)));
        /// <summary>
        /// Static callback that forwards the change to the owning instance; the as-cast and null
        /// check skip any other owner type.
        /// </summary>
        private static void OnIsOverlayEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CallerTallyViewModel callerTallyModel = d as CallerTallyViewModel;
            if (callerTallyModel != null)
            {
                callerTallyModel.UpdateTally();
            }
        }
        RemoteCaptureApp m_App; 
        public CallerTallyViewModel()
        {
            m_CallerTallyStateData = new CallerTallyStateData();
            TallyRecentPaths = new RecentPaths("talkshow_tally", true, RecentPaths.PathType.File, 5);
            // Choosing a different recent file re-runs UpdateTally through this handler.
            TallyRecentPaths.SelectedPathChanged += OnSelectedTallyPathChanged;
        }
        /// <summary>
        /// Same setup as the parameterless constructor, plus the app whose ProductType selects the
        /// default tally image.
        /// </summary>
        public CallerTallyViewModel(RemoteCaptureApp app)
        {
            m_App = app;
            m_CallerTallyStateData = new CallerTallyStateData();
            TallyRecentPaths = new RecentPaths("talkshow_tally", true, RecentPaths.PathType.File, 5);
            TallyRecentPaths.SelectedPathChanged += OnSelectedTallyPathChanged;
        }
        public RecentPaths TallyRecentPaths { get; set; }
        private void UpdateTally()
        {
            // EVS products get OnAirSelroto.png and all others get OnAir_32.png, both resolved
            // under Media\Stills in the application base directory.
            string defaultTallyPath = m_App.ProductType == ProductType.EVS ? Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Media\Stills\OnAirSelroto.png")) : Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Media\Stills\OnAir_32.png"));
            // A selected path that does not exist on disk is replaced by the default still.
            string CallerTallyWatermark = !File.Exists(TallyRecentPaths.SelectedPath.FullPath) ? defaultTallyPath : TallyRecentPaths.SelectedPath.FullPath;  
            // Sync before editing so the writes start from the current data.
            m_CallerTallyStateData.Sync();
            // Sets both fields on every pass and repeats until ChangedAndSync returns true; the
            // values are the same each time.
            do
            {
                m_CallerTallyStateData.GetData().TallyWatermarkEnabled = IsOverlayEnabled;
                m_CallerTallyStateData.GetData().TallyWatermarkPath = CallerTallyWatermark;
            }
            while (!m_CallerTallyStateData.ChangedAndSync());
        }
        private void OnSelectedTallyPathChanged(object sender, EventArgs e)
        {
            UpdateTally();
        }
        /// <summary>
        /// If the attribute is absent or unparsable, TryParse fails and the flag stays as it is; a
        /// parsed value that differs triggers UpdateTally.
        /// </summary>
        public void Load()
        {
            bool isEnabled;
            if (bool.TryParse(SessionHandler.GetSessionHandler().GetAttribute("TSCallerTallyOverlayOn"), out isEnabled))
            {
                IsOverlayEnabled = isEnabled;
            }
        }
        public void Save()
        {
            // Stores "True" or "False", which bool.TryParse in Load reads back; the tally path is
            // not saved here.
            SessionHandler.GetSessionHandler().SetAttribute("TSCallerTallyOverlayOn", IsOverlayEnabled.ToString(), false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The _Disposed guard makes any later Dispose call a no-op.
            if (!_Disposed)
            {
                if (disposing)
                {
                    if (m_CallerTallyStateData != null)
                    {
                        m_CallerTallyStateData.Dispose();
                        m_CallerTallyStateData = null;
                    }
                }
                _Disposed = true;
            }
        }
    }
}

/*
 * Builds the two routing matrices, one for each direction, and keeps the NDI-to-Dante matrix fed
 * with discovered NDI source names. A finder handle is created once and queried right away, then
 * again on each DispatcherTimer tick: first after 5 seconds and every 20 seconds after that. Each
 * query refills the shared name list, which is sorted and passed to UpdateRows. The window also
 * keeps each tab's label and matrix scroll viewers at one vertical offset, forwards checkbox
 * clicks to the matrix that owns the clicked mapping, and saves both matrices when closing.
 */
using Components.UI.Controls;
using Framework.UI;
using ZennoNia;
using static ZennoNia.NDIlib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;

namespace NdiToDante
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private MatrixView _DanteToNdi;
        public MatrixView DanteToNdi
        {
            get { return _DanteToNdi; }
            set { _DanteToNdi = value; }
        }
        private MatrixView _NdiToDante;
        public MatrixView NdiToDante
        {
            get { return _NdiToDante; }
            set { _NdiToDante = value; }
        }

        /// <summary>
        /// Starts at 5 seconds for the first refresh; the tick handler then widens the interval to
        /// 20 seconds.
        /// </summary>
        private DispatcherTimer _findSourcesTimer = null;
        #region NDI Find
        /// <summary>
        /// UpdateFindList refills this list in place, so the same list instance is handed to
        /// UpdateRows on every refresh.
        /// </summary>
        private List<string> _SourceNames = new List<string>();
        public List<string> SourceNames
        {
            get { return _SourceNames; }
            set { _SourceNames = value; }
        }

        private IntPtr _findInstancePtr = IntPtr.Zero;
        /// <summary>
        /// Keyed by source name and cleared before each refill; a name repeated within one query
        /// makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private Dictionary<string, source_t> _sources = new Dictionary<string, source_t>();

        private void InitFind()
        {
            // No explicit group list is given, and sources running on this machine are left out of
            // discovery.
            find_create_t findCreateDesc = new find_create_t();
            findCreateDesc.p_groups = IntPtr.Zero;
            findCreateDesc.show_local_sources = false;

            _findInstancePtr = ZennoNia.NDIlib.find_create_v2(ref findCreateDesc);
            // The first query runs right after the finder is created; later queries come from the
            // timer.
            UpdateFindList(null);
        }


        private void UpdateFindList(string getName)
        {
            uint numberOfSources = 0;
            // The result points to a contiguous native array of numberOfSources source_t structs,
            // which the loop reads one entry at a time.
            IntPtr p = ZennoNia.NDIlib.find_get_current_sources(_findInstancePtr, ref numberOfSources);
            _SourceNames.Clear();
            _sources.Clear();
            // The unmanaged size of source_t is the stride between entries; for example, entry 2
            // starts at p + 2 * ptrSize.
            int ptrSize = Marshal.SizeOf(typeof(source_t));
            for (int i = 0; i < numberOfSources; i++)
            {
                source_t s = (source_t)Marshal.PtrToStructure(p + i * ptrSize, typeof(source_t));
                // Source names are UTF-8 in native memory and are converted to managed strings
                // before being used as keys.
                var key = ZennoNia.NDI.UTF.Utf8ToString(s.p_ndi_name);
                _sources.Add(key, s);
                _SourceNames.Add(key);
            }
        }

        #endregion


        /// <summary>
        /// InitFind runs first so that SourceNames already holds the first results when the
        /// NDI-to-Dante rows are built. The views are created and filled before InitializeComponent
        /// loads the window's markup.
        /// </summary>
        public MainWindow()
        {
            InitFind();
            _findSourcesTimer = new DispatcherTimer();
            _findSourcesTimer.Tick += OnFindSourcesTick;
            _findSourcesTimer.Interval = TimeSpan.FromMilliseconds(5000);
            _findSourcesTimer.Start();
            // The MatrixView constructor loads saved mappings, so the UpdateRows call that follows
            // can restore them for any source found so far.
            _NdiToDante = new NdiInMatrixView();
            _DanteToNdi = new NdiOutMatrixView();
            _NdiToDante.UpdateRows(
                SourceNames
            );
            _NdiToDante.MatrixInfo = "Expand an eight-channel Dante Transmit column (e.g., 1-8), and an NDI Source group in the column at left.\n" +
                "\n" +
                "Add checkmarks to column/row intersections to assign incoming NDI audio to Dante output channels.";
            _NdiToDante.LabelHeader = "NDI Source";
            _NdiToDante.MatrixLabel = "Dante Transmit Channels";

            _DanteToNdi.MatrixInfo = "Expand an eight-channel Dante Receive column (e.g., 1-8), and an NDI Output group (e.g., Out 1).\n" +
                "\n" +
                "Add checkmarks at column/row intersections to assign incoming Dante audio to NDI output channels.";
            _DanteToNdi.LabelHeader = "NDI Output";
            _DanteToNdi.MatrixLabel = "Dante Receive Channels";

            InitializeComponent();
        }

        private void Header_grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void OnCloseClicked(object sender, RoutedEventArgs args)
        {
            Close();
        }
        private void OnMinimizeClicked(object sender, RoutedEventArgs args)
        {
            WindowState = WindowState.Minimized;
        }

        private void OnLogoMouseLeave(object sender, MouseEventArgs e)
        {
        }
        private void OnLogoMouseEnter(object sender, MouseEventArgs e)
        {

        }


        private void OnFindSourcesTick(object sender, EventArgs args)
        {

            // Runs on the UI thread, so the list refresh and row update happen on the thread that
            // owns the bound collections.
            Dispatcher.Invoke(() =>
            {
                UpdateFindList(null);
                _findSourcesTimer.Interval = TimeSpan.FromMilliseconds(20000);
                // Sorted so that UpdateRows adds names it has not seen before in alphabetical
                // order.
                SourceNames.Sort();
                _NdiToDante.UpdateRows(SourceNames);
            });
        }

        /// <summary>
        /// These fields are found by name in OnTabLoaded and stay null until then; the A pair
        /// belongs to NdiToDanteContent and the B pair to DanteToNdiContent.
        /// </summary>
        private ScrollViewer? _labelsScrollViewerA = null;
        private ScrollViewer? _matrixScrollViewerA = null;
        private ScrollViewer? _labelsScrollViewerB = null;
        private ScrollViewer? _matrixScrollViewerB = null;

        /// <summary>
        /// Clamps the matrix offset to the smaller scrollable height of the two viewers and applies
        /// it to both, so label and matrix rows stay aligned. For example, with scrollable heights
        /// of 300 for the labels and 400 for the matrix, and a matrix offset of 350, both viewers
        /// move to 300.
        /// </summary>
        private void OnMatrixScrollChanged(object sender, EventArgs args)
        {
            if (sender == _matrixScrollViewerA)
            {
                var scrollHeight = Math.Min(_labelsScrollViewerA.ScrollableHeight, _matrixScrollViewerA.ScrollableHeight);
                _labelsScrollViewerA.ScrollToVerticalOffset(Math.Min(_matrixScrollViewerA.VerticalOffset, scrollHeight));
                _matrixScrollViewerA.ScrollToVerticalOffset(Math.Min(_matrixScrollViewerA.VerticalOffset, scrollHeight));
            }
            if (sender == _matrixScrollViewerB)
            {
                var scrollHeight = Math.Min(_labelsScrollViewerB.ScrollableHeight, _matrixScrollViewerB.ScrollableHeight);
                _labelsScrollViewerB.ScrollToVerticalOffset(Math.Min(_matrixScrollViewerB.VerticalOffset, scrollHeight));
                _matrixScrollViewerB.ScrollToVerticalOffset(Math.Min(_matrixScrollViewerB.VerticalOffset, scrollHeight));
            }
        }

        private void OnTabLoaded(object sender, RoutedEventArgs args)
        {
            // The as-casts leave a field null when the element found is not a ScrollViewer.
            _labelsScrollViewerA = WpfUtilities.GetControlByName(NdiToDanteContent, "LabelsScrollViewer") as ScrollViewer;
            _matrixScrollViewerA = WpfUtilities.GetControlByName(NdiToDanteContent, "MatrixScrollViewer") as ScrollViewer;
            _labelsScrollViewerB = WpfUtilities.GetControlByName(DanteToNdiContent, "LabelsScrollViewer") as ScrollViewer;
            _matrixScrollViewerB = WpfUtilities.GetControlByName(DanteToNdiContent, "MatrixScrollViewer") as ScrollViewer;
        }

        /// <summary>
        /// The checkbox's DataContext is the AggregatedMapping it is bound to. The change goes to
        /// the matrix that owns that mapping's row, so this one handler serves both matrices; any
        /// other sender or DataContext is ignored.
        /// </summary>
        private void OnCheckBoxClicked(object sender, RoutedEventArgs args)
        {
            var checkbox = sender as FrameworkElement;
            if(checkbox == null) {  return; }
            var aggregatedMapping = checkbox.DataContext as AggregatedMapping;
            if(aggregatedMapping == null) { return; }
            aggregatedMapping.Row.ParentMatrix.HandleMappingsChange(aggregatedMapping.Row, aggregatedMapping);
        }

        /// <summary>
        /// Each Serialize call writes its own matrix to its own SerializationPath and shows a
        /// message box if saving fails.
        /// </summary>
        private void OnAppClosing(object sender, CancelEventArgs args)
        {
            _DanteToNdi.Serialize();
            _NdiToDante.Serialize();
        }
    }
}

/*
 * Drives a native teleprompter instance, created with an NDI name and groups, and renders an
 * automation script into its page buffers with WPF on a dedicated STA thread. Most properties
 * forward to native code and return defaults once the handle is zero. Load starts RenderProc,
 * which loads the document, lays it out in a black canvas and publishes command, zone and section
 * positions through PrompterLayoutUpdate. Rendering is a handshake: the native page callback
 * publishes a buffer and sets _staEvent, then blocks on _mainEvent until the render thread has
 * copied that page and signals back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Components.UI.AudioMixer;
using Components.UI.Config;
using Microsoft.Win32;
using Processing.FuzzyCommands.CLR;
using Media = System.Windows.Media;

namespace Components.UI.LiveStory
{
    [System.Security.SuppressUnmanagedCodeSecurity]
    public class PrompterNdiOutput : System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        public event EventHandler<PrompterUpdateEventArgs> PrompterUpdate;
        public event EventHandler<PrompterLoadProgressEventArgs> PrompterLoadProgress;
        public event EventHandler<PrompterLayoutUpdateEventArgs> PrompterLayoutUpdate;
        public event EventHandler<ToolTipsUpdateEventArgs> ToolTipsUpdate;

        /// <summary>
        /// Zero means there is no native instance, either because creation returned zero or because
        /// Dispose ran; properties, Load and LayoutChanged check it before calling native code.
        /// </summary>
        private IntPtr _pNdiInstance = IntPtr.Zero;
        /// <summary>
        /// Last position reported by OnPositionChangedCallback, which the Position getter returns
        /// instead of querying native code.
        /// </summary>
        private long _position;
        /// <summary>
        /// _mainEvent is set by the render thread when a requested page has been copied or when it
        /// exits, and is waited on by OnPageChangedCallback; _staEvent goes the other way and tells
        /// the render thread that a page was requested.
        /// </summary>
        private AutoResetEvent _mainEvent = new AutoResetEvent(false);
        private AutoResetEvent _staEvent = new AutoResetEvent(false);

        /// <summary>
        /// Held in fields so the delegates handed to teleprompter_create stay reachable by the
        /// garbage collector while native code may call them.
        /// </summary>
        private UnsafeNativeMethods.PositionChangedCallback _posChangedCallback;
        private UnsafeNativeMethods.PageChangedCallback _pageChangedCallback;

        private bool _docError;
        private Thread _renderThread;
        /// <summary>
        /// Polled by the render loop, the page callback and the audio-mixer wait; Load and Dispose
        /// set it to stop the current render thread.
        /// </summary>
        private bool _exitThread;
        /// <summary>
        /// Starts true so the first loop pass republishes layout; margin, font and LayoutChanged
        /// changes set it again, and the loop clears it after raising PrompterLayoutUpdate.
        /// </summary>
        private bool _updateOffsets = true;

        /// <summary>
        /// Destination buffer and vertical pixel offset of the page last requested by native code;
        /// _maxOffset is the scroll limit handed back to native code.
        /// </summary>
        private IntPtr _cacheBuffer = IntPtr.Zero;
        private int _cacheOffset;
        private int _maxOffset;

        /// <summary>
        /// Defaults until the first page callback supplies the native frame size; RenderProc sizes
        /// its bitmap and canvas from these values.
        /// </summary>
        private Int32 _xres = 1280;
        private Int32 _yres = 720;
        private Int32 _stride = 1280 * 4 * 720;

        private AudioMixer4 _audioMixer;
        public AudioMixer4 AudioMixer { set { _audioMixer = value; } }

        /// <summary>Left margin in pixels.</summary>
        public double LeftMargin
        {
            get { return _leftMargin; }
            // A change only marks the layout dirty; the render loop applies it on its next pass.
            set { if (value != _leftMargin) { _leftMargin = value; _updateOffsets = true; } }
        }
        /// <summary>Right margin in pixels.</summary>
        public double RightMargin
        {
            get { return _rightMargin; }
            set { if (value != _rightMargin) { _rightMargin = value; _updateOffsets = true; } }
        }

        public Boolean HasError
        {
            // Reports an error whenever no native instance exists.
            get { return _pNdiInstance != IntPtr.Zero ? UnsafeNativeMethods.teleprompter_get_error(_pNdiInstance) : true; }
        }

        public Boolean IsPlaying
        {
            get { return _pNdiInstance != IntPtr.Zero ? UnsafeNativeMethods.teleprompter_get_play(_pNdiInstance) : false; }
            set { if (_pNdiInstance == IntPtr.Zero) { return; }; UnsafeNativeMethods.teleprompter_set_play(_pNdiInstance, value); }
        }

        public double Speed
        {
            get { return _pNdiInstance != IntPtr.Zero ? UnsafeNativeMethods.teleprompter_get_speed(_pNdiInstance) : 0.0; }
            set { if (_pNdiInstance == IntPtr.Zero) { return; }; UnsafeNativeMethods.teleprompter_set_speed(_pNdiInstance, (float)value); }
        }

        public double ShuttleSpeed
        {
            get { return _pNdiInstance != IntPtr.Zero ? UnsafeNativeMethods.teleprompter_get_shuttle_speed(_pNdiInstance) : 0.0; }
            set { if (_pNdiInstance == IntPtr.Zero) { return; }; UnsafeNativeMethods.teleprompter_set_shuttle_speed(_pNdiInstance, (float)value); }
        }

        public double PrompterFontSize
        {
            get { return _prompterFontSize; }
            set { if (value != _prompterFontSize) { _prompterFontSize = value; _updateOffsets = true; } }
        }

        public Media.FontFamily PrompterFontFamily
        {
            get { return _fontFamily; }
            set { if (value != _fontFamily) { _fontFamily = value; _updateOffsets = true; } }
        }

        private double _leftMargin;
        private double _rightMargin;
        private double _prompterFontSize = 40;
        private Media.FontFamily _fontFamily = new Media.FontFamily("Arial");
        private FontStyle _fontStyle = FontStyles.Normal;

        public FontStyle PrompterFontStyle
        {
            get { return _fontStyle; }
            set { if (value != _fontStyle) { _fontStyle = value; _updateOffsets = true; } }
        }

        public Int64 Position
        {
            // The setter sends the new position to native code and does not update the cached
            // _position itself.
            get { return _pNdiInstance != IntPtr.Zero ? _position : 0; }
            set { if (_pNdiInstance == IntPtr.Zero) { return; }; UnsafeNativeMethods.teleprompter_set_position(_pNdiInstance, value); }
        }

        public Int32 CursorPosition
        {
            get { return _pNdiInstance != IntPtr.Zero ? UnsafeNativeMethods.teleprompter_get_cursor_pos(_pNdiInstance) : 0; }
            set { if (_pNdiInstance == IntPtr.Zero) { return; } UnsafeNativeMethods.teleprompter_set_cursor_pos(_pNdiInstance, value); }
        }

        public Boolean IsCursorVisible
        {
            get { return _pNdiInstance != IntPtr.Zero ? UnsafeNativeMethods.teleprompter_get_cursor_visible(_pNdiInstance) : false; }
            set { if (_pNdiInstance == IntPtr.Zero) { return; } UnsafeNativeMethods.teleprompter_set_cursor_visible(_pNdiInstance, value); }
        }

        public Boolean IsCursorOnRight
        {
            // Write-only: no getter is offered for this setting.
            set { if (_pNdiInstance == IntPtr.Zero) { return; } UnsafeNativeMethods.teleprompter_set_cursor_right(_pNdiInstance, value); }
        }

        public Boolean IsFlippedHorizontally
        {
            get { return _pNdiInstance != IntPtr.Zero ? UnsafeNativeMethods.teleprompter_get_horiz_flip(_pNdiInstance) : false; }
            set { if (_pNdiInstance == IntPtr.Zero) { return; } UnsafeNativeMethods.teleprompter_set_horiz_flip(_pNdiInstance, value); }
        }

        public Boolean IsFlippedVertically
        {
            get { return _pNdiInstance != IntPtr.Zero ? UnsafeNativeMethods.teleprompter_get_vert_flip(_pNdiInstance) : false; }
            set { if (_pNdiInstance == IntPtr.Zero) { return; } UnsafeNativeMethods.teleprompter_set_vert_flip(_pNdiInstance, value); }
        }

        public Boolean IsClipProgressVisible
        {
            get { return _pNdiInstance != IntPtr.Zero ? UnsafeNativeMethods.teleprompter_get_clip_progress_visible(_pNdiInstance) : false; }
            set { if (_pNdiInstance == IntPtr.Zero) { return; } UnsafeNativeMethods.teleprompter_set_clip_progress_visible(_pNdiInstance, value); }
        }

        public float ClipProgress
        {
            get { return _pNdiInstance != IntPtr.Zero ? UnsafeNativeMethods.teleprompter_get_clip_progress(_pNdiInstance) : 0.0f; }
            set { if (_pNdiInstance == IntPtr.Zero) { return; } UnsafeNativeMethods.teleprompter_set_clip_progress(_pNdiInstance, value); }
        }

        public Boolean IsWaitProgressVisible
        {
            get { return _pNdiInstance != IntPtr.Zero ? UnsafeNativeMethods.teleprompter_get_wait_progress_visible(_pNdiInstance) : false; }
            set { if (_pNdiInstance == IntPtr.Zero) { return; } UnsafeNativeMethods.teleprompter_set_wait_progress_visible(_pNdiInstance, value); }
        }

        public float WaitProgress
        {
            get { return _pNdiInstance != IntPtr.Zero ? UnsafeNativeMethods.teleprompter_get_wait_progress(_pNdiInstance) : 0.0f; }
            set { if (_pNdiInstance == IntPtr.Zero) { return; } UnsafeNativeMethods.teleprompter_set_wait_progress(_pNdiInstance, value); }
        }

        /// <summary>
        /// Pixel height of the black band above the text; RenderProc rereads it on every loop pass,
        /// so a change takes effect on the next rendered or layout pass.
        /// </summary>
        public double TopSpacing { get; set; }

        public PrompterNdiOutput(string NdiName = "Teleprompter", string ndiGroups = null)
        {
            _posChangedCallback = new UnsafeNativeMethods.PositionChangedCallback(OnPositionChangedCallback);
            _pageChangedCallback = new UnsafeNativeMethods.PageChangedCallback(OnPageChangedCallback);

            // Blank or whitespace groups go to native code as null; a zero handle leaves every
            // property inert.
            _pNdiInstance = UnsafeNativeMethods.teleprompter_create(_posChangedCallback, _pageChangedCallback, NdiName, string.IsNullOrWhiteSpace(ndiGroups) ? null : ndiGroups);
        }

        public void Load(string srcFilename)
        {
            CancellationTokenSource cts = new CancellationTokenSource();

            if (_pNdiInstance == IntPtr.Zero) { return; }

            // Asks the previous render thread to stop. If it has not finished within 250 ms, this
            // keeps waiting until it has.
            if (_renderThread != null)
            {
                _exitThread = true;
                if (!_renderThread.Join(250))
                {
                    _renderThread.Join();
                }
            }

            // Cleared before the new thread starts so the signal the previous thread set on exit
            // cannot release a page callback before the new document has rendered.
            _mainEvent.Reset();
            // Reset only after the old thread has been joined, because that thread reads the same
            // flag.
            _exitThread = false;
            _renderThread = new Thread(() => { RenderProc(srcFilename, cts ); });
            _renderThread.Name = "AutomationLoadScript";
            _renderThread.IsBackground = true;
            // WPF elements such as RichTextBox and RenderTargetBitmap need an STA thread.
            _renderThread.SetApartmentState(ApartmentState.STA);
            _renderThread.Start();
        }

        /// <summary>
        /// RenderProc subscribes this to the SimpleWordDoc and unsubscribes it when the thread
        /// ends.
        /// </summary>
        public void OnPrompterLoadProgress(object o, PrompterLoadProgressEventArgs e)
        {
            PrompterLoadProgress?.Invoke(o, e);
        }

        public void LayoutChanged()
        {
            if (_pNdiInstance == IntPtr.Zero) { return; }

            _updateOffsets = true;
            UnsafeNativeMethods.teleprompter_layout_changed(_pNdiInstance);
        }

        /// <summary>
        /// Called from native code; raises PrompterUpdate with the position as Time, then
        /// PropertyChanged for Position, on the calling thread.
        /// </summary>
        private void OnPositionChangedCallback(Int64 position)
        {
            _position = position;
            PrompterUpdate?.Invoke(this, new PrompterUpdateEventArgs() { Time = _position });
            NotifyPropertyChanged("Position");
        }

        /// <summary>
        /// Stores the frame size, stride and target buffer and turns the page index into a pixel
        /// offset (page 2 at yres 720 gives 1440). It then wakes the render thread and blocks until
        /// the pixels are copied. It returns the current _maxOffset, or 0 if an exit is requested
        /// while it waits.
        /// </summary>
        private Int32 OnPageChangedCallback(Int32 page, IntPtr p_bgraBuffer, Int32 xres, Int32 yres, int stride)
        {
            _xres = xres;
            _yres = yres;
            _stride = stride;
            _cacheOffset = page * yres;
            _cacheBuffer = p_bgraBuffer;

            _staEvent.Set();

            // Waits in 250 ms slices so an exit request is noticed even without a signal from the
            // render thread.
            while (!_mainEvent.WaitOne(250))
            {
                if (_exitThread)
                {
                    return 0;
                }
            }

            return _maxOffset;
        }

        protected void NotifyPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        private void RenderProc(string fileName, CancellationTokenSource cts)
        {
            cts.Token.Register(() =>
            {
                throw new Framework.UI.AbortableTaskAbortedException();
            });

            // Loading waits, polling once a second, until AudioMixer is set; an exit request
            // during the wait ends the thread without loading.
            while (_audioMixer == null)
            {
                Thread.Sleep(1000);
                if (_exitThread) { return; }
            }

            _docError = false;
            SimpleWordDoc doc = new SimpleWordDoc();
            doc.AudioMixer = _audioMixer;
            doc.PrompterLoadProgress += OnPrompterLoadProgress;
            doc.Load(fileName, false);
            _docError = doc.Error;

            // On a load failure the thread sets the scroll range to 0, posts a notification,
            // raises an empty layout (Buffers stays null) and a final progress of 100 with
            // IsLoading false, then ends without entering the render loop.
            if (doc.Error)
            {
                _maxOffset = 0;
                UnsafeNativeMethods.teleprompter_set_max_offset(_pNdiInstance, _maxOffset);

                NotificationSystem.Instance.AddMessage("Could not load automation script.", PriorityLevel.High, false, false);
                if (PrompterLayoutUpdate != null)
                {
                    var args = new PrompterLayoutUpdateEventArgs();
                    args.CommandList = new List<AutomationCommand>();
                    args.DatalinkZones = new List<Zone>();
                    args.SectionLocations = new List<Int32>();
                    args.InitialBuffers = new Dictionary<int, string>();

                    PrompterLayoutUpdate(this, args);
                }
                if (PrompterLoadProgress != null)
                {
                    var args = new PrompterLoadProgressEventArgs();
                    args.Progress = 100;
                    args.IsLoading = false;
                    PrompterLoadProgress(this, args);
                }

                doc.PrompterLoadProgress -= OnPrompterLoadProgress;
                return;
            }

            // Published once per load, before any layout.
            ToolTipsUpdate?.Invoke(this, new ToolTipsUpdateEventArgs { ToolTipTextList = doc.ToolTipText, ParseErrors = doc.StateErrors });
            // Thickness takes left, top, right, bottom: the margins pad the page's left and right.
            doc.Document.PagePadding = new Thickness(LeftMargin, 0, RightMargin, 0);
            // Example: at 1280 px wide with 100 px margins, the text page is 1080 px wide.
            doc.PageWidth = _xres - LeftMargin - RightMargin;
            doc.TopSpacing = TopSpacing;

            // At 96 DPI one WPF unit is one pixel, so layout sizes and bitmap pixels match.
            RenderTargetBitmap bmp = new RenderTargetBitmap(_xres, _yres, 96, 96, Media.PixelFormats.Pbgra32);

            // The panel stacks a black band of TopSpacing height, the read-only editor showing the
            // document, and a black band of _yres - TopSpacing; scrolling moves the whole panel up
            // inside a frame-sized canvas.
            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Vertical;
            panel.Background = Media.Brushes.Black;

            Rectangle topHole = new Rectangle();
            topHole.Width = _xres;
            topHole.Height = TopSpacing;
            topHole.Fill = Media.Brushes.Black;
            topHole.Stroke = Media.Brushes.Black;
            panel.Children.Add(topHole);

            RichTextBox editor = new RichTextBox();
            editor.FontSize = _prompterFontSize;
            editor.FontFamily = _fontFamily;
            editor.FontStyle = _fontStyle;
            editor.Background = Media.Brushes.Black;
            editor.Foreground = Media.Brushes.White;
            editor.HorizontalAlignment = HorizontalAlignment.Stretch;
            editor.IsReadOnly = true;
            editor.BorderThickness = new Thickness(0);
            editor.Document = doc.Document;
            panel.Children.Add(editor);

            Rectangle bottomHole = new Rectangle();
            bottomHole.Width = _xres;
            bottomHole.Height = _yres - TopSpacing;
            bottomHole.Fill = Media.Brushes.Black;
            bottomHole.Stroke = Media.Brushes.Black;
            panel.Children.Add(bottomHole);

            Canvas canvas = new Canvas();
            canvas.Background = Media.Brushes.Black;
            canvas.Width = _xres;
            canvas.Height = _yres;
            canvas.Children.Add(panel);

            // This first layout pass gives the panel the ActualHeight used for the scroll range.
            canvas.Measure(new Size(_xres, _yres));
            canvas.Arrange(new Rect(0, 0, _xres, _yres));

            // Example: a 5000 px panel at yres 720 with TopSpacing 100 gives 5000 - 620 = 4380;
            // short scripts clamp to 0.
            _maxOffset = Math.Max(0, (int)panel.ActualHeight - (_yres - (int)TopSpacing));
            UnsafeNativeMethods.teleprompter_set_max_offset(_pNdiInstance, _maxOffset);

            // Each document update is skipped once an exit is requested, and exceptions thrown by
            // the handler are swallowed, so they do not end the render thread.
            if (PrompterLayoutUpdate != null && !_exitThread)
            {
                var args = new PrompterLayoutUpdateEventArgs();
                args.CommandList = doc.UpdateRunLocations();
                args.InitialBuffers = doc.InitialBuffers;

                if (!_exitThread)
                {
                    args.DatalinkZones = doc.UpdateDatalinkZones();
                }

                if (!_exitThread)
                {
                    args.SectionLocations = doc.UpdateSectionLocations();

                }

                try
                {
                    if (!_exitThread)
                    {
                        PrompterLayoutUpdate(this, args);
                    }
                }
                catch { }
            }

            // Each pass either serves a page request signalled through _staEvent or, on a 250 ms
            // timeout with _updateOffsets set, only lays out again and republishes positions; a
            // timeout with nothing dirty just waits again.
            while (!_exitThread)
            {
                bool layoutOnly = false;
                // With _exitThread set, even a signalled wake counts as layoutOnly, so the wake-up
                // from Dispose never renders a frame.
                if (!_staEvent.WaitOne(250) || _exitThread)
                {
                    if (!_updateOffsets) { continue; }
                    layoutOnly = true;
                }

                // Current settings are reapplied on every pass so property changes reach the
                // layout.
                topHole.Height = TopSpacing;
                bottomHole.Height = _yres - TopSpacing;

                doc.TopSpacing = TopSpacing;

                Canvas.SetLeft(panel, LeftMargin);
                panel.Width = _xres - LeftMargin - RightMargin;
                editor.FontSize = _prompterFontSize;
                editor.FontFamily = _fontFamily;
                editor.FontStyle = _fontStyle;

                // Moves the panel up by the page offset so the canvas shows that slice of the
                // script.
                Canvas.SetTop(panel, 0 - _cacheOffset);

                canvas.Measure(new Size(_xres, _yres));
                canvas.Arrange(new Rect(0, 0, _xres, _yres));
                canvas.UpdateLayout();

                // At the first page (offset below 1) the panel is first moved 720 px down and laid
                // out, then moved back and laid out again, so the final pass always follows a
                // change of position.
                if (_cacheOffset < 1)
                {
                    Canvas.SetTop(panel, 720);
                    canvas.Measure(new Size(_xres, _yres));
                    canvas.Arrange(new Rect(0, 0, _xres, _yres));
                    canvas.UpdateLayout();

                    Canvas.SetTop(panel, 0 - _cacheOffset);
                    canvas.Measure(new Size(_xres, _yres));
                    canvas.Arrange(new Rect(0, 0, _xres, _yres));
                    canvas.UpdateLayout();
                }

                // Positions are republished only when something marked the layout dirty; if the
                // handler throws, _updateOffsets stays true and the next pass retries.
                if (_updateOffsets && PrompterLayoutUpdate != null && !_exitThread)
                {
                    var args = new PrompterLayoutUpdateEventArgs();
                    args.CommandList = doc.UpdateRunLocations();
                    args.InitialBuffers = doc.InitialBuffers;

                    if (!_exitThread)
                    {
                        args.DatalinkZones = doc.UpdateDatalinkZones();
                    }

                    if (!_exitThread)
                    {
                        args.SectionLocations = doc.UpdateSectionLocations();
                    }

                    try
                    {
                        if (!_exitThread)
                        {
                            PrompterLayoutUpdate(this, args);
                        }

                        _updateOffsets = false;
                    }
                    catch { }
                }

                if (!layoutOnly)
                {
                    // Here the full frame height is subtracted: the 5000 px panel at yres 720 now
                    // gives 4280.
                    _maxOffset = Math.Max(0, (int)panel.ActualHeight - _yres);
                    UnsafeNativeMethods.teleprompter_set_max_offset(_pNdiInstance, _maxOffset);

                    bmp.Render(canvas);
                    // Copies _yres rows of _stride bytes each into the native buffer; the copy is
                    // skipped when that pointer is zero.
                    if (_cacheBuffer != IntPtr.Zero)
                    {
                        bmp.CopyPixels(new System.Windows.Int32Rect(0, 0, _xres, _yres), _cacheBuffer, _yres * _stride, _stride);
                    }

                    // Releases the waiting OnPageChangedCallback, which then returns the
                    // _maxOffset set above.
                    _mainEvent.Set();
                }
            }

            // On exit _mainEvent is also set, so a page callback still waiting is released; Load
            // resets it before the next thread starts.
            doc.PrompterLoadProgress -= OnPrompterLoadProgress;
            _mainEvent.Set();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private bool disposedValue;

        /// <summary>
        /// Signals the render thread to exit, wakes it and waits for it to end, then destroys the native instance. After
        /// that every property becomes a no-op or returns its default.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // A second call does nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    _exitThread = true;
                    // Wakes the render loop from its wait; because _exitThread is already set, no
                    // frame is rendered and the loop ends.
                    _staEvent.Set();
                    // Joined before the native instance is destroyed, since the render thread
                    // passes the handle to native calls.
                    _renderThread?.Join();

                    if (_pNdiInstance != IntPtr.Zero)
                    {
                        UnsafeNativeMethods.teleprompter_destroy(_pNdiInstance);
                        _pNdiInstance = IntPtr.Zero;
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
        }
    }
}

/*
 * Runs a WPF title editor window that shows a rendered preview of a title page and overlays
 * interactive text and image controls on it, so lines can be selected, typed into, restyled,
 * nudged, spaced and shown or hidden by layer. Most edits are applied to the Preview model and
 * also sent to the ITitleHost as named shortcuts that carry the playlist index, the line or image
 * number, the property and the value. ChangePage rebuilds the overlay from Filename and
 * CurrentPlaylistItem. UpdatePreview redraws, repositions every overlay control and wakes a
 * background thread that renders layer thumbnails. DataLink database values are tracked for images
 * whose filenames hold % markers, and the preview is redrawn when one of them changes. A native
 * window hook can keep the window and cursor on the primary screen, and the resize rectangle
 * starts native resizes.
 */
namespace Components.UI.CG
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Xml.Linq;

    using Components.UI.CG.GDI;
    using Components.UI.Controls;
    using Components.UI.FileBrowsers.FileBrowserHelper;
    using Components.UI.Shortcuts;
    using Components.UI.Styles;
    using Components.UI.VideoControls;
    using Components.UI.VideoControls.CG;

    using FrameWork.Data.DataLink;
    using FrameWork.Communication4.CLR;
    using Google.ProtocolBuffers.Collections;

    using FrameWork.Versions.CLR;

    using Framework.UI;
    using Framework.UI.Localization;
    using Framework.UI.Video;

    using Processing.Text.CLR;

    /// <summary>
    /// Interaction logic for TitleEditWindow.xaml
    /// </summary>
    public partial class TitleEditWindow : Window, ITitleEditor, IHasDatalink
    {
        #region Private Fields
        /// <summary>
        /// Read once, when the type is first used; "true" in the /features/animated_titles setting
        /// turns it on, in any casing. When it is false, layer toggles and the all-layers toggle
        /// are refused for items that are both animated and titles, and the load browser offers
        /// LnkXML files instead of Titles.
        /// </summary>
        private static readonly bool _supportsAnimatedTitles = Access.Setting("/features/animated_titles").Equals("true", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Starting folder for the export dialog. It begins empty, so the dialog picks its own
        /// folder.
        /// </summary>
        private string _lastExportDir = string.Empty;
        /// <summary>
        /// The overlay text line that is currently selected, or null. Keyboard editing, the Style
        /// properties, nudges and leading changes all act on it. DeselectAll clears it and removes
        /// the extra WidthUpdated subscription that selection adds.
        /// </summary>
        public TextControl SelectedCGText;
        public bool OpenedPlaying { get; set; }
        /// <summary>
        /// Backing field for IsAnimated. ChangePage sets it from the bin item. It blocks Alt nudges
        /// and chooses the export file type and extension.
        /// </summary>
        private bool _isAnimated;

        /// <summary>
        /// True while the preview model is being rebuilt from saved XML. LayerMenuClicked ignores
        /// clicks while it is set, so menu items that bind during loading send no layer shortcuts.
        /// It starts true and ChangePage clears it for the first time.
        /// </summary>
        private bool loadingState = true;

        /// <summary>
        /// Set after the first ChangePage in OnContentRendered. Until then, Filename changes do not
        /// rebuild the page, so a Filename assigned before the window is shown is loaded once, at
        /// first render.
        /// </summary>
        private bool _windowInitialized;

        /// <summary>
        /// DataLink settings state. Its DatabaseList supplies the key/value pairs that are matched
        /// against %-marked image filenames. Sync is called before each read so the list is
        /// current.
        /// </summary>
        private StateData<settings.Builder> m_dlState;

        /// <summary>
        /// When this holds a line with non-empty text, ChangePage copies that text into SampleText;
        /// otherwise SampleText is reset to empty.
        /// </summary>
        private TextControl m_firstTextItem;

        /// <summary>
        /// Tab index of the first generated text line. ChangePage sets it to 500, the start of the
        /// run of tab indices it hands out.
        /// </summary>
        private int m_firstindex = int.MaxValue;

        /// <summary>
        /// Backing text for SampleText. CloseTitleEdit fills it with the text of the first text
        /// line before it clears the overlay.
        /// </summary>
        private string m_sampleText = "";

        /// <summary>
        /// Set on mouse-down over an image control and cleared 33 ms after that control's mouse-up.
        /// While it is set, ItemPreviewMouseUp consumes one mouse-up, clears the flag and changes
        /// no selection.
        /// </summary>
        private bool ImagedOpened;

        #endregion

        #region Public Fields


        /// <summary>
        /// Font list from FontHandler, bound to Font_Combobox as its item source. Selection
        /// handlers pick entries through GDIFontHandler mappings.
        /// </summary>
        private ObservableCollection<MappedFont> allfonts;

        /// <summary>
        /// True while a newly selected line's styles are copied into the Style properties.
        /// Properties_Changed checks it so that this copying neither writes the values back to the
        /// line nor sends shortcuts to the host.
        /// </summary>
        private bool newselection;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// m_preview and MouseTimer are created by field initializers, which run before this body,
        /// so PreviewImage can take the preview's ImageSource as soon as InitializeComponent has
        /// created the named elements. The native hook is installed later, on SourceInitialized,
        /// because the HWND does not exist yet. The thumbnail thread starts here and blocks on
        /// _thumbWaitHandle until UpdateLayerThumbs signals it.
        /// </summary>
        public TitleEditWindow()
        {
            // The state is keyed by the name "DataLink.settings" and given a DataLinkCallback
            // built on this window. AttachDataLinkHandlers and OnDataLinkChanged read its
            // DatabaseList.
            m_dlState = new VmStateData<settings.Builder>("DataLink.settings", new DataLinkCallback(this));
            this.OpenedPlaying = false;
            this.UseDataLink = false;
            this.InitializeComponent();
            this.PreviewImage.Source = this.m_preview.ImageSource;
            // The same collection instance serves as the combo's ItemsSource, so the combo shows
            // whatever FontHandler returned at construction time.
            this.allfonts = FontHandler.Instance.FontCollection();
            this.Font_Combobox.ItemsSource = this.allfonts;

            // InitializeWindowSource adds WndProc as a message hook once the window has a native
            // handle.
            this.SourceInitialized += this.InitializeWindowSource;

            //Create a dedicated thread for updating layer thumbnails
            Thread t = new Thread(UpdateLayerThumbsProc);
            t.IsBackground = true; // Don't hold up the process, allow termination.
            t.Name = "UI:TitleEditWindowLayerThumbnails";
            t.Start();
        }

        #endregion
        /// <summary>
        /// Off-screen title renderer at 854 by 480. It owns the TextLine and Image objects that the
        /// overlay controls wrap, and after each Redraw its ImageSource is shown in PreviewImage.
        /// </summary>
        private Preview m_preview = new Preview(854, 480);
        private IntPtr retInt = IntPtr.Zero;

        #region Public Properties
        /// <summary>
        /// Copied to every TextControl that ChangePage creates. The constructor sets it false, so
        /// callers must set it before the page is built for the lines to pick it up.
        /// </summary>
        public bool UseDataLink { get; set; }

        #region ITitleEditor Members

        /// <summary>
        /// Backing field for TitleHost. The setter moves the preview and editor request
        /// subscriptions whenever the host changes.
        /// </summary>
        ITitleHost m_TitleHost;
        /// <summary>
        /// Set by ChangePage from the first tracked line and by CloseTitleEdit from the first text
        /// line on the canvas; the setter only stores the value.
        /// </summary>
        public string SampleText
        {
            get { return m_sampleText; }
            set
            {
                m_sampleText = value;
            }
        }

        /// <summary>
        /// Assigning the host that is already set does nothing. A different value first unhooks the
        /// old host and clears any custom control it placed in PositioningGrid, then stores the new
        /// host, lets it attach its own control and subscribes to its two request events. Setting
        /// null leaves the grid empty and collapsed.
        /// </summary>
        public ITitleHost TitleHost
        {
            get { return m_TitleHost; }
            set
            {
                if (value != m_TitleHost)
                {
                    // Unsubscribe from previous host
                    if (m_TitleHost != null)
                    {
                        m_TitleHost.UpdatePreviewRequest -= OnUpdatePreviewRequest;
                        m_TitleHost.UpdateEditorRequest -= OnUpdateEditorRequest;
                    }

                    // Clean up previous host's visuals
                    this.PositioningGrid.Children.Clear();
                    this.PositioningGrid.Visibility = System.Windows.Visibility.Collapsed;

                    // Set the new host
                    m_TitleHost = value;

                    if (m_TitleHost != null)
                    {
                        // The grid becomes visible only when the host reports a custom control;
                        // otherwise it stays collapsed after the clear above.
                        if (m_TitleHost.HasCustonControl())
                        {
                            m_TitleHost.AttachCustomControl(this, this.PositioningGrid);
                            this.PositioningGrid.Visibility = System.Windows.Visibility.Visible;
                        }
                        // Subscribe to new host
                        m_TitleHost.UpdatePreviewRequest += OnUpdatePreviewRequest;
                        m_TitleHost.UpdateEditorRequest += OnUpdateEditorRequest;
                    }

                }
            }
        }


        /// <summary>
        /// Rebuilds the preview from the current bin item when the host asks. The work goes through
        /// InvokeIfNecessary so that the preview and overlay are touched on the UI thread. The
        /// saved XML is reapplied with loadingState held true, each layer visibility from the last
        /// layer state is pushed into the preview, and then the overlay is redrawn. A null item
        /// changes nothing.
        /// </summary>
        private void OnUpdatePreviewRequest(object sender, EventArgs e)
        {
            NetUtilities.InvokeIfNecessary(() =>
            {
                FBBinDataItem playlistItem = (FBBinDataItem)this.CurrentPlaylistItem;
                if (playlistItem == null)
                {
                    return;
                }

                // Without ExtraData the preview keeps its current content, and only the layer
                // visibilities below are applied.
                if (playlistItem.ExtraData != null)
                {
                    loadingState = true;
                    this.m_preview.ApplyXml(playlistItem.ExtraData.ToString());
                    loadingState = false;
                }

                if (playlistItem.HasLayers)
                {
                    // Only the most recent LayerStates entry is used. Each layer's visibility is
                    // applied to the preview group with the same name.
                    foreach (CgLayer layer in playlistItem.LayerStates.Last().Layers)
                    {
                        this.m_preview.UpdateGroup(layer.Name, layer.IsVisible);
                    }
                }
                this.UpdatePreview();
            }
            );
        }
        public bool IsAnimated
        {
            get { return _isAnimated; }
            set { _isAnimated = value; }
        }
        #endregion
        #endregion
        /// <summary>
        /// Sizes the checkerboard background to the main content area.
        /// </summary>
        private void UpdateCheckerboardBackgroundDimensions()
        {
            if (double.IsNaN(this.MainContent_grid.ActualWidth) || double.IsNaN(this.MainContent_grid.ActualHeight)
               || this.MainContent_grid.ActualWidth == 0d || this.MainContent_grid.ActualHeight == 0d)
            {
                //This method also gets called during initialization-- use this as a bail-out
                return;
            }
            // MainContent_SizeChanged and CheckerboardBackground_SizeChanged both call this, so
            // the checkerboard keeps the size of the main content grid whenever either element is
            // resized.
            this.CheckerboardBackground.Height = this.MainContent_grid.ActualHeight;
            this.CheckerboardBackground.Width = this.MainContent_grid.ActualWidth;
        }

        private void MainContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateCheckerboardBackgroundDimensions();

        }

        private void CheckerboardBackground_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateCheckerboardBackgroundDimensions();

        }

        #region Public Methods

        #region DependencyProperties

        /// <summary>
        /// See <see cref="CurrentPlaylistItemProperty" /> for documentation.
        /// </summary>
        public static readonly DependencyProperty CurrentPlaylistItemProperty =
            DependencyProperty.Register("CurrentPlaylistItem", typeof(object), typeof(TitleEditWindow), new PropertyMetadata(null));

        /// <summary>
        /// See <see cref="Filename" /> for documentation.
        /// </summary>
        public static readonly DependencyProperty FilenameProperty =
            DependencyProperty.Register("Filename", typeof(string), typeof(TitleEditWindow), new UIPropertyMetadata(string.Empty, OnFilenameChanged));

        /// <summary>
        /// See <see cref="StyleFontFamily" /> for documentation.
        /// </summary>
        public static readonly DependencyProperty StyleFontFamilyProperty =
            DependencyProperty.Register("StyleFontFamily", typeof(string), typeof(TitleEditWindow), new UIPropertyMetadata("Arial", Properties_Changed));

        /// <summary>
        /// See <see cref="StyleFontSize" /> for documentation.
        /// </summary>
        public static readonly DependencyProperty StyleFontSizeProperty =
            DependencyProperty.Register("StyleFontSize", typeof(double), typeof(TitleEditWindow), new UIPropertyMetadata((double)72, Properties_Changed));

        /// <summary>
        /// See <see cref="StyleItalic" /> for documentation.
        /// </summary>
        public static readonly DependencyProperty StyleItalicProperty =
            DependencyProperty.Register("StyleItalic", typeof(bool), typeof(TitleEditWindow), new UIPropertyMetadata(false, Properties_Changed));

        /// <summary>
        /// See <see cref="StyleBold" /> for documentation.
        /// </summary>
        public static readonly DependencyProperty StyleBoldProperty =
            DependencyProperty.Register("StyleBold", typeof(bool), typeof(TitleEditWindow), new UIPropertyMetadata(false, Properties_Changed));

        /// <summary>
        /// See <see cref="StyleUnderline" /> for documentation.
        /// </summary>
        public static readonly DependencyProperty StyleUnderlineProperty =
            DependencyProperty.Register("StyleUnderline", typeof(bool), typeof(TitleEditWindow), new UIPropertyMetadata(false, Properties_Changed));

        /// <summary>
        /// See <see cref="StyleAllCaps" /> for documentation.
        /// </summary>
        public static readonly DependencyProperty StyleAllCapsProperty =
            DependencyProperty.Register("StyleAllCaps", typeof(bool), typeof(TitleEditWindow), new UIPropertyMetadata(false, Properties_Changed));

        /// <summary>
        /// See <see cref="TextControlEnable" /> for documentation.
        /// </summary>
        public static readonly DependencyProperty TextControlEnableProperty =
            DependencyProperty.Register("TextControlEnable", typeof(bool), typeof(TitleEditWindow), new UIPropertyMetadata(false));

        /// <summary>
        /// See <see cref="TitleBarText" /> for documentation.
        /// </summary>
        public static readonly DependencyProperty TitleBarTextProperty =
            DependencyProperty.Register("TitleBarText", typeof(string), typeof(TitleEditWindow), new PropertyMetadata(string.Empty));

        /// <summary>
        /// See <see cref="IsSimpleEdit" /> for documentation.
        /// </summary>
        public static readonly DependencyProperty IsSimpleEditProperty =
            DependencyProperty.Register("IsSimpleEdit", typeof(bool), typeof(TitleEditWindow), new PropertyMetadata(false, OnSimpleEditChanged));

        /// <summary>
        /// Simple edit mode does not display the layers menu.  Layers should be switched by other means: typically a presets panel.
        /// By holding the window at a fixed size, we can also guarantee correct operation of the text editor.
        /// </summary>
        public bool IsSimpleEdit
        {
            get { return (bool)this.GetValue(IsSimpleEditProperty); }
            set { this.SetValue(IsSimpleEditProperty, value); }
        }

        /// <summary>
        /// Assigned by the caller. OnLoaded binds it to HlcPresetsCombo only in simple edit mode.
        /// </summary>
        public ObservableCollection<FBBinDataItem> SimplePresets { get; set; }

        /// <summary>
        /// See <see cref="Layers" /> for documentation.
        /// </summary>
        public static readonly DependencyProperty LayersProperty =
            DependencyProperty.Register("Layers", typeof(ObservableCollection<CgLayer>), typeof(TitleEditWindow), new PropertyMetadata(null));

        /// <summary>
        /// The list of layers.  Currently used to construct the layers menu.
        /// </summary>
        public ObservableCollection<CgLayer> Layers
        {
            // ChangePage sets this to the last layer state's layers of a bin item, or to null.
            // UpdateAllState, OnAllClick and the layers menu read it.
            get { return (ObservableCollection<CgLayer>)this.GetValue(LayersProperty); }
            set { this.SetValue(LayersProperty, value); }
        }

        /// <summary>
        /// The current item in the playlist.
        /// </summary>
        public object CurrentPlaylistItem
        {
            // Typed as object. ChangePage, OnLoaded and UpdateSimpleEdit treat it as a bin item
            // only when its runtime type is exactly FBBinDataItem, so a subclass counts as a
            // non-bin item there.
            get { return this.GetValue(CurrentPlaylistItemProperty); }
            set { this.SetValue(CurrentPlaylistItemProperty, value); }
        }

        /// <summary>
        /// Filename for initial loading of title
        /// </summary>
        public string Filename
        {
            // Once the window has rendered, changing this calls ChangePage through
            // OnFilenameChanged. An empty name leaves the overlay empty and skips DataLink
            // tracking.
            get { return (string)this.GetValue(FilenameProperty); }
            set { this.SetValue(FilenameProperty, value); }
        }

        /// <summary>
        /// The StyleFontFamily.
        /// </summary>
        public string StyleFontFamily
        {
            get { return (string)this.GetValue(StyleFontFamilyProperty); }
            // All five Style properties and StyleFontSize share Properties_Changed. WPF calls it
            // only when the new value differs from the current one, so setting the same value
            // again sends nothing to the host.
            set { this.SetValue(StyleFontFamilyProperty, value); }
        }

        /// <summary>
        /// The StyleFontSize.
        /// </summary>
        public double StyleFontSize
        {
            get { return (double)this.GetValue(StyleFontSizeProperty); }
            set { this.SetValue(StyleFontSizeProperty, value); }
        }

        /// <summary>
        /// The StyleItalic.
        /// </summary>
        public bool StyleItalic
        {
            get { return (bool)this.GetValue(StyleItalicProperty); }
            set { this.SetValue(StyleItalicProperty, value); }
        }

        /// <summary>
        /// The StyleBold.
        /// </summary>
        public bool StyleBold
        {
            get { return (bool)this.GetValue(StyleBoldProperty); }
            set { this.SetValue(StyleBoldProperty, value); }
        }

        /// <summary>
        /// The StyleUnderline.
        /// </summary>
        public bool StyleUnderline
        {
            get { return (bool)this.GetValue(StyleUnderlineProperty); }
            set { this.SetValue(StyleUnderlineProperty, value); }
        }

        /// <summary>
        /// The StyleAllCaps.
        /// </summary>
        public bool StyleAllCaps
        {
            get { return (bool)this.GetValue(StyleAllCapsProperty); }
            set { this.SetValue(StyleAllCapsProperty, value); }
        }

        /// <summary>
        /// The TextControlEnable.
        /// </summary>
        public bool TextControlEnable
        {
            // True only while a text line is selected. The selection handlers set it, and clicks
            // on a CGPath or a page change clear it.
            get { return (bool)this.GetValue(TextControlEnableProperty); }
            set { this.SetValue(TextControlEnableProperty, value); }
        }

        /// <summary>
        /// The TitleBarText.
        /// </summary>
        public string TitleBarText
        {
            get { return (string)this.GetValue(TitleBarTextProperty); }
            set { this.SetValue(TitleBarTextProperty, value); }
        }

        #endregion
        #endregion

        #region Methods


        /// <summary>
        /// Win32 WM_SYSCOMMAND (0x112). ResizeWindow sends it to start a native resize.
        /// </summary>
        private const int WM_SYSCOMMAND = 274;
        /// <summary>
        /// Message number that WndProc watches. Its lParam points to a WINDOWPOS that is read and
        /// may be rewritten in place before the move takes effect.
        /// </summary>
        private const int WINDOWPOSCHANGING = 70;
        /// <summary>
        /// Set by InitializeWindowSource and cleared by CloseTitleEdit. ResizeWindow sends to its
        /// handle, and CloseTitleEdit removes the hook from it.
        /// </summary>
        private HwndSource hwndSource;

        #region Delegates and Events

        /// <summary>
        /// The request close event.
        /// </summary>
        public static readonly RoutedEvent RequestCloseEvent =
            EventManager.RegisterRoutedEvent("SelectImage", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TitleEditWindow));

        /// <summary>
        /// The request close event.
        /// </summary>
        public event RoutedEventHandler RequestClose
        {
            // Close_Window and the Escape key raise this instead of calling Close, so what happens
            // next depends on the subscribers.
            add { this.AddHandler(RequestCloseEvent, value); }
            remove { this.RemoveHandler(RequestCloseEvent, value); }
        }

        private void RaiseRequestCloseEvent()
        {
            RoutedEventArgs requestCloseArgs = new RoutedEventArgs(RequestCloseEvent);
            this.RaiseEvent(requestCloseArgs);
        }

        private void Close_Window(object sender, RoutedEventArgs e)
        {
            this.RaiseRequestCloseEvent();
        }

        #endregion

        /// <summary>
        /// Translation modes for MapVirtualKey. IsPrintableChar uses only MAPVK_VK_TO_CHAR, which
        /// gives the character a virtual key produces, or zero when it produces none.
        /// </summary>
        public enum MapType : uint
        {
            MAPVK_VK_TO_VSC = 0x0,
            MAPVK_VSC_TO_VK = 0x1,
            MAPVK_VK_TO_CHAR = 0x2,
            MAPVK_VSC_TO_VK_EX = 0x3,
        }


        /// <summary>
        /// Used by ResizeWindow to send the system size command to this window's handle.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pwszBuff, int cchBuff, uint wFlags);

        [DllImport("user32.dll")]
        public static extern bool GetKeyboardState(byte[] lpKeyState);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern uint MapVirtualKey(uint uCode, MapType uMapType);

        /// <summary>
        /// Field order and sizes follow the Win32 WINDOWPOS structure, so Marshal.PtrToStructure
        /// and StructureToPtr can read and overwrite the message's lParam directly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public int flags;
        }

        /// <summary>
        /// The numeric values matter, because ResizeWindow adds them to the size command.
        /// Renumbering them changes which edge or corner the system drags.
        /// </summary>
        public enum ResizeDirection
        {
            Left = 1,
            Right = 2,
            Top = 3,
            TopLeft = 4,
            TopRight = 5,
            Bottom = 6,
            BottomLeft = 7,
            BottomRight = 8,
        }

        /// <summary>
        /// The sender is this window. If it has no HwndSource, no hook is added, so the lockmouse
        /// clamping in WndProc never runs.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            this.hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
            if (this.hwndSource != null)
            {
                this.hwndSource.AddHook(WndProc);
            }
        }

        /// <summary>
        /// When lockmouse is on, this keeps every window move inside the primary screen. Each axis
        /// is checked for both edges; the WINDOWPOS copy is corrected and written back to lParam,
        /// and the cursor is pulled in as well so that it does not drift away from the clamped
        /// window. Other messages pass through unchanged.
        /// </summary>
        IntPtr WndProc(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            if (msg == WINDOWPOSCHANGING)
            {
                if (lockmouse)
                {
                    // The struct is a copy, so each correction below must be written back with
                    // StructureToPtr to reach the system.
                    WINDOWPOS posChanging = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));

                    if (posChanging.x < 0)
                    {
                        handled = true;
                        posChanging.x = 0;
                        
                        Marshal.StructureToPtr(posChanging, lParam, true);
                        System.Drawing.Point pos = System.Windows.Forms.Cursor.Position;
                        if (pos.X < 0)
                        {
                            pos.X = 0;
                            System.Windows.Forms.Cursor.Position = pos;
                        }
                    }
                    // Right-hand limit for the window's left edge. For example, a screen width of
                    // 1920 and a window width of 854 give 1066, so a drag to x 1200 is held at
                    // 1066. The limit is then reused as the cursor limit, 1920 - 16 = 1904.
                    var posMax = Convert.ToInt32(SystemParameters.PrimaryScreenWidth - this.Width);
                    if (posChanging.x >= posMax)
                    {
                        handled = true;
                        posChanging.x = posMax;
                      
                        Marshal.StructureToPtr(posChanging, lParam, true);
                        posMax = Convert.ToInt32(SystemParameters.PrimaryScreenWidth - 16);
                        System.Drawing.Point pos = System.Windows.Forms.Cursor.Position;
                        if (pos.X >= posMax)
                        {
                            pos.X = posMax;
                            System.Windows.Forms.Cursor.Position = pos;
                        }
                    }

                    if (posChanging.y < 0)
                    {
                        handled = true;
                        posChanging.y = 0;

                        Marshal.StructureToPtr(posChanging, lParam, true);
                        System.Drawing.Point pos = System.Windows.Forms.Cursor.Position;
                        if (pos.Y < 0)
                        {
                            pos.Y = 0;
                            System.Windows.Forms.Cursor.Position = pos;
                        }
                    }
                    // Same rule vertically. For example, a screen height of 1080 and a window
                    // height of 600 hold the top edge at 480 at most, and the cursor at 1064 at
                    // most.
                    posMax = Convert.ToInt32(SystemParameters.PrimaryScreenHeight - this.Height);
                    if (posChanging.y >= posMax)
                    {
                        handled = true;
                        posChanging.y = posMax;

                        Marshal.StructureToPtr(posChanging, lParam, true);
                        posMax = Convert.ToInt32(SystemParameters.PrimaryScreenHeight - 16);
                        System.Drawing.Point pos = System.Windows.Forms.Cursor.Position;
                        if (pos.Y >= posMax)
                        {
                            pos.Y = posMax;
                            System.Windows.Forms.Cursor.Position = pos;
                        }
                    }
                }
            }

            // Zero is returned in every case; any correction travels in the rewritten WINDOWPOS,
            // and handled tells WPF that the message was dealt with.
            return IntPtr.Zero;
        }

        /// <summary>
        /// 61440 is SC_SIZE. For example, BottomRight (8) sends 61448,
        /// which starts a native resize from that corner. Needs hwndSource, so it fails before
        /// SourceInitialized or after CloseTitleEdit.
        /// </summary>
        private void ResizeWindow(ResizeDirection direction)
        {
            SendMessage(hwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        /// <summary>
        /// If the left button is already up, this stops the polling timer and restores the arrow
        /// cursor; while the button is still down, the resize cursor stays.
        /// </summary>
        private void ResetCursor(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (System.Windows.Input.Mouse.LeftButton != MouseButtonState.Pressed)
            {
                MouseTimer.Stop();
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Started by Resize with a one-second interval. Each tick either stops it and restores the
        /// arrow, once the left button is found released, or starts it again to poll on.
        /// </summary>
        private DispatcherTimer MouseTimer = new DispatcherTimer();
        private void MouseTimerEvent(object sender, EventArgs e)
        {
            if (System.Windows.Input.Mouse.LeftButton != MouseButtonState.Pressed)
            {
                MouseTimer.Stop();
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
            else
            {
                MouseTimer.Start();
            }
        }

        /// <summary>
        /// Starts a native resize when the resize rectangle is pressed near an edge. The point
        /// comes from e.GetPosition(this) and is compared with the rectangle's actual size using a
        /// 10-pixel band. Corners are tested before edges, so a point in a corner never falls
        /// through to a single-edge resize. Presses in the interior set no cursor and start no
        /// resize. The polling timer is started first so that the cursor is reset once the drag
        /// ends.
        /// </summary>
        private void Resize(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is System.Windows.Shapes.Rectangle)
            {
                MouseTimer.Stop();
                MouseTimer.Tick += MouseTimerEvent;
                MouseTimer.Interval = new TimeSpan(0, 0, 1);
                MouseTimer.Start();

                var myPoint = e.GetPosition(this);
                var rectHeight = ((System.Windows.Shapes.Rectangle)sender).ActualHeight;
                var rectWidth = ((System.Windows.Shapes.Rectangle)sender).ActualWidth;

                // Example: with an 800 by 600 rectangle, a press at (795, 598) meets X ≥ 790 and Y
                // ≥ 590 and resizes from the bottom-right corner. A press at (400, 598) skips the
                // corners and resizes from the bottom.
                double x = 10;
                if (myPoint.X <= x & myPoint.Y <= x)
                {
                    //Zone TL : Resize TL
                    this.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                    ResizeWindow(ResizeDirection.TopLeft);
                }
                else if (myPoint.X >= rectWidth - x & myPoint.Y <= x)
                {
                    //Zone TR : Resize TR
                    this.Cursor = System.Windows.Input.Cursors.SizeNESW;
                    ResizeWindow(ResizeDirection.TopRight);
                }
                else if (myPoint.X <= x & myPoint.Y >= rectHeight - x)
                {
                    //Zone BL : Resize BL
                    this.Cursor = System.Windows.Input.Cursors.SizeNESW;
                    ResizeWindow(ResizeDirection.BottomLeft);
                }
                else if (myPoint.X >= rectWidth - x & myPoint.Y >= rectHeight - x)
                {
                    //Zone BR : Resize BR
                    this.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                    ResizeWindow(ResizeDirection.BottomRight);
                }
                else if (myPoint.X > x & myPoint.X > x & myPoint.Y <= x)
                {
                    //Zone T  : Resize T
                    this.Cursor = System.Windows.Input.Cursors.SizeNS;
                    ResizeWindow(ResizeDirection.Top);
                }
                else if (myPoint.X > x & myPoint.X > x & myPoint.Y >= rectHeight - x)
                {
                    //Zone B  : Resize B
                    this.Cursor = System.Windows.Input.Cursors.SizeNS;
                    ResizeWindow(ResizeDirection.Bottom);
                }
                else if (myPoint.X <= x & myPoint.Y > x & myPoint.Y < rectHeight - x)
                {
                    //Zone L  : Resize L
                    this.Cursor = System.Windows.Input.Cursors.SizeWE;
                    ResizeWindow(ResizeDirection.Left);
                }
                else if (myPoint.X >= rectWidth - x & myPoint.Y > x & myPoint.Y < rectHeight - x)
                {
                    //Zone R  : Resize R
                    this.Cursor = System.Windows.Input.Cursors.SizeWE;
                    ResizeWindow(ResizeDirection.Right);
                }
            }
        }

        /// <summary>
        /// Shows the matching resize cursor while the mouse moves over the rectangle. It uses a
        /// 5-pixel band, narrower than the 10-pixel band Resize uses, and leaves the cursor
        /// unchanged in the interior.
        /// </summary>
        private void DisplayResizeCursor(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is System.Windows.Shapes.Rectangle)
            {
                var myPoint = e.GetPosition(this);
                var rectHeight = ((System.Windows.Shapes.Rectangle)sender).ActualHeight;
                var rectWidth = ((System.Windows.Shapes.Rectangle)sender).ActualWidth;

                double x = 5;
                if (myPoint.X <= x & myPoint.Y <= x)
                {
                    //Zone TL : Resize TL
                    this.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                }
                else if (myPoint.X >= rectWidth - x & myPoint.Y <= x)
                {
                    //Zone TR : Resize TR
                    this.Cursor = System.Windows.Input.Cursors.SizeNESW;
                }
                else if (myPoint.X <= x & myPoint.Y >= rectHeight - x)
                {
                    //Zone BL : Resize BL
                    this.Cursor = System.Windows.Input.Cursors.SizeNESW;
                }
                else if (myPoint.X >= rectWidth - x & myPoint.Y >= rectHeight - x)
                {
                    //Zone BR : Resize BR
                    this.Cursor = System.Windows.Input.Cursors.SizeNWSE;
                }
                else if (myPoint.X > x & myPoint.X > x & myPoint.Y <= x)
                {
                    //Zone T  : Resize T
                    this.Cursor = System.Windows.Input.Cursors.SizeNS;
                }
                else if (myPoint.X > x & myPoint.X > x & myPoint.Y >= rectHeight - x)
                {
                    //Zone B  : Resize B
                    this.Cursor = System.Windows.Input.Cursors.SizeNS;
                }
                else if (myPoint.X <= x & myPoint.Y > x & myPoint.Y < rectHeight - x)
                {
                    //Zone L  : Resize L
                    this.Cursor = System.Windows.Input.Cursors.SizeWE;
                }
                else if (myPoint.X >= rectWidth - x & myPoint.Y > x & myPoint.Y < rectHeight - x)
                {
                    //Zone R  : Resize R
                    this.Cursor = System.Windows.Input.Cursors.SizeWE;
                }
            }
        }

        #region Input Event Handling

        /// <summary>
        /// Turns typed text on the selected line into an input popup seeded with that text. Text
        /// typed into any other line is left alone.
        /// </summary>
        private void thechild_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextControl source = sender as TextControl;
            if (source != null)
            {
                if (source == this.SelectedCGText)
                {
                    // When the first control character is 22, the clipboard is read instead of the
                    // typed text. Unicode text is preferred over plain Text, and empty clipboard
                    // text leaves the event unhandled.
                    if (e.ControlText.Length > 0 && e.ControlText[0] == 22)
                    {
                        IDataObject data = Clipboard.GetDataObject();
                        if (data != null)
                        {
                            string clipboardText = String.Empty;
                            if (data.GetDataPresent(DataFormats.UnicodeText))
                            {
                                clipboardText = (String)data.GetData(DataFormats.UnicodeText);
                                if (clipboardText != String.Empty)
                                {
                                    e.Handled = true;

                                    this.SelectedCGText.OpenInputPopup(clipboardText, 1, false);
                                }
                            }
                            else if (data.GetDataPresent(DataFormats.Text))
                            {
                                clipboardText = (String)data.GetData(DataFormats.Text);
                                if (clipboardText != String.Empty)
                                {
                                    e.Handled = true;

                                    this.SelectedCGText.OpenInputPopup(clipboardText, 1, false);
                                }
                            }

                        }
                    }
                    else
                    {
                        e.Handled = true;

                        this.SelectedCGText.OpenInputPopup(e.Text, 1, false);
                    }
                }
            }
        }

        /// <summary>
        /// Attached to every line's PreviewKeyDown. OnWindowKeyDown also calls it with the selected
        /// line as sender for keys it does not handle itself. Most cases act on SelectedCGText
        /// rather than on the sender.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextControl)
            {
                switch (e.Key)
                {
                    // Navigation keys
                    case Key.Tab:
                    // Tab, Up and Down are left unhandled so that WPF focus navigation still moves
                    // between lines.
                    case Key.Up:
                    case Key.Down:
                        break;

                    // Clear and edit
                    case Key.Delete:
                        e.Handled = true;
                        // Delete clears the line by opening the popup with empty text and 0.
                        this.SelectedCGText.OpenInputPopup("", 0, false);
                        break;

                    // Backspace
                    case Key.Back:
                        e.Handled = true;

                        string init = string.Empty;
                        if (this.SelectedCGText.TextLine != null
                           && !string.IsNullOrEmpty(this.SelectedCGText.TextLine.Text))
                        {
                            // Backspace drops the last character before the popup opens. For
                            // example, "Hello" opens as "Hell" with 4; an empty line opens as ""
                            // with 0.
                            init = this.SelectedCGText.TextLine.Text.Remove(this.SelectedCGText.TextLine.Text.Length - 1);
                        }

                        this.SelectedCGText.OpenInputPopup(init, init.Length, false);

                        break;
                    case Key.Home:
                        e.Handled = true;

                        // Home passes 0 and End passes the text length as the popup's second
                        // argument, with the text unchanged.
                        this.SelectedCGText.OpenInputPopup(this.SelectedCGText.TextLine.Text, 0, false);

                        break;

                    case Key.End:
                        e.Handled = true;

                        this.SelectedCGText.OpenInputPopup(this.SelectedCGText.TextLine.Text, this.SelectedCGText.TextLine.Text.Length, false);

                        break;

                    case Key.Left:
                        e.Handled = true;
                        this.KeyboardSelectLine(e.Key);
                        break;

                    case Key.Right:
                        e.Handled = true;
                        this.KeyboardSelectLine(e.Key);
                        break;

                    // Return to the pages
                    case Key.Escape:
                        // Escape asks for the window to close unless the selected line is being
                        // edited. It is marked handled either way, so it does not route any
                        // further.
                        if (this.SelectedCGText == null)
                        {
                            this.RaiseRequestCloseEvent();
                        }
                        else if (!this.SelectedCGText.IsEditing)
                        {
                            this.RaiseRequestCloseEvent();
                        }

                        e.Handled = true;
                        break;

                    case Key.Enter:
                        e.Handled = true;
                        if (this.SelectedCGText == null)
                        {
                            break;
                        }

                        // Enter opens an empty popup with true as the third argument. With no
                        // selection, the key is swallowed and nothing opens.
                        this.SelectedCGText.OpenInputPopup(string.Empty, 0, true);
                        break;
                    case Key.PageDown:
                        e.Handled = true;
                        NextTitle();
                        break;
                    case Key.PageUp:
                        e.Handled = true;
                        PreviousTitle();
                        break;

                    case Key.S:
                        // Ctrl+Shift+S duplicates the title through the host. Ctrl+S alone is
                        // swallowed and does nothing. S without Ctrl only focuses the selected
                        // line and is not handled, so the character still reaches text input.
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                        {
                            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                            {
                                SaveAndClone();
                            }

                            e.Handled = true;
                        }

                        else if (this.SelectedCGText != null)
                        {
                            this.SelectedCGText.Focus();
                        }

                        break;

                    default:

                        // A key counts as printable when MapVirtualKey gives it a non-control
                        // character. Such a key focuses the selected line so that the text input
                        // which follows is handled there.
                        if (IsPrintableChar(e.Key))
                        {
                            if (this.SelectedCGText != null)
                            {
                                this.SelectedCGText.Focus();
                            }
                        }

                        // All Other Keys
                        break;
                }
            }
        }

        /// <summary>
        /// Moves selection with the arrow keys. With nothing selected, focus goes to the first
        /// TextControl child of the canvas. Otherwise, the candidate lines in the pressed direction
        /// are compared by squared distance between top-left corners, and focus goes to the nearest
        /// one, whose GotFocus runs OnSelected. If no line qualifies, nothing changes.
        /// </summary>
        private void KeyboardSelectLine(Key key)
        {
            if (this.PreviewCanvas == null)
            {
                return;
            }

            Visual root = this.PreviewCanvas;
            if (this.SelectedCGText == null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
                {
                    TextControl textLine = VisualTreeHelper.GetChild(root, i) as TextControl;
                    if (textLine != null)
                    {
                        textLine.Focus();
                        return;
                    }
                }

                return;
            }

            TextControl dest = null;
            var cl = Canvas.GetLeft(this.SelectedCGText);
            var ct = Canvas.GetTop(this.SelectedCGText);
            var dmin = Double.MaxValue;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                Visual child = VisualTreeHelper.GetChild(root, i) as Visual;
                // Only children of exactly the TextControl type are candidates, so image controls
                // are never chosen.
                if (child.GetType() == typeof(TextControl))
                {
                    TextControl tc = child as TextControl;
                    if (tc != null && tc != this.SelectedCGText)
                    {
                        if (key == Key.Left)
                        {
                            double dx = cl - Canvas.GetLeft(tc);
                            if (dx < cl)
                            {
                                double dy = Canvas.GetTop(tc) - ct;
                                if (Math.Abs(dy) < dx)
                                {
                                    if (dx * dx + dy * dy < dmin)
                                    {
                                        dest = tc;
                                        dmin = dx * dx + dy * dy;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (key == Key.Right)
                            {
                                // For Right, a candidate must lie further right than it is off
                                // vertically (|dy| < dx). Example: the current line is at (100,
                                // 200). A line at (300, 210) has dx 200 and dy 10 and is kept with
                                // distance 40100. A line at (150, 300) has dx 50 and dy 100 and is
                                // rejected.
                                double dx = Canvas.GetLeft(tc) - cl;
                                if (dx > 0)
                                {
                                    double dy = Canvas.GetTop(tc) - ct;
                                    if (Math.Abs(dy) < dx)
                                    {
                                        if (dx * dx + dy * dy < dmin)
                                        {
                                            dest = tc;
                                            dmin = dx * dx + dy * dy;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (dest != null)
            {
                dest.Focus();
            }
        }

        /// <summary>
        /// Window-level key handling, run in this order: keys are ignored while the font size
        /// slider captures the mouse or when they come from the presets panel; Alt+arrows nudge the
        /// selected line; Ctrl+Up/Down change leading; then line navigation, title paging and
        /// Ctrl+S. Anything left over is passed to OnKeyDown for the selected line.
        /// </summary>
        private void OnWindowKeyDown(object sender, KeyEventArgs e)
        {
            if (this.FontSize_TS.IsMouseCaptureWithin)
            {
                return;
            }

            if (e.Source != null && e.Source.GetType() == typeof(TitlePresetsPanel))
            {
                return;
            }

            // Alt key nudges
            if (((((int)Keyboard.Modifiers) & (int)ModifierKeys.Alt) == (int)ModifierKeys.Alt) && this.SelectedCGText != null
                && this.TitleHost != null && !string.IsNullOrEmpty(this.TitleHost.ShortcutsPrefix)
                && !IsAnimated)
            {
                // With Alt held, WPF reports arrows in SystemKey rather than Key, so the switch
                // reads SystemKey. Each arrow nudges by 1, or by 5 with Shift, and sends that same
                // relative amount as xoffset or yoffset. For example, Alt+Shift+Up moves the line
                // up by 5 and sends yoffset "-5".
                switch (e.SystemKey)
                {
                    case Key.Down:
                        float downAmount = 1.0f;
                        if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                        {
                            downAmount = 5.0f;
                        }
                        this.SelectedCGText.TextLine.NudgeY(downAmount);
                        // The host's index for this editor goes into the shortcut as
                        // playlist_index, next to the line's own index.
                        int down_index = this.TitleHost.GetItemIndex(this);

                        ShortcutEventArgs mySelectedCGTextDownArgs = new ShortcutEventArgs();
                        mySelectedCGTextDownArgs.ShortcutName = this.TitleHost.ShortcutsPrefix + "_title_set_line_property";
                        mySelectedCGTextDownArgs.SetValue("playlist_index", down_index);
                        mySelectedCGTextDownArgs.SetValue("line_number", this.SelectedCGText.TextLine.Index);
                        mySelectedCGTextDownArgs.SetValue("property", "yoffset");
                        mySelectedCGTextDownArgs.SetValue("value", downAmount.ToString());
                        if (this.SelectedCGText.Tag != null)
                        {
                            mySelectedCGTextDownArgs.SetValue("tag", this.SelectedCGText.Tag.ToString());
                        }

                        Shortcuts.GetShortcuts().TriggerShortcut(mySelectedCGTextDownArgs.ShortcutName, mySelectedCGTextDownArgs);
                        break;

                    case Key.Up:
                        float upAmount = -1.0f;
                        if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                        {
                            upAmount = -5.0f;
                        }
                        this.SelectedCGText.TextLine.NudgeY(upAmount);
                        int up_index = this.TitleHost.GetItemIndex(this);

                        ShortcutEventArgs mySelectedCGTextUpArgs = new ShortcutEventArgs();
                        mySelectedCGTextUpArgs.ShortcutName = this.TitleHost.ShortcutsPrefix + "_title_set_line_property";
                        mySelectedCGTextUpArgs.SetValue("playlist_index", up_index);
                        mySelectedCGTextUpArgs.SetValue("line_number", this.SelectedCGText.TextLine.Index);
                        mySelectedCGTextUpArgs.SetValue("property", "yoffset");
                        mySelectedCGTextUpArgs.SetValue("value", upAmount.ToString());
                        if (this.SelectedCGText.Tag != null)
                        {
                            mySelectedCGTextUpArgs.SetValue("tag", this.SelectedCGText.Tag.ToString());
                        }

                        Shortcuts.GetShortcuts().TriggerShortcut(mySelectedCGTextUpArgs.ShortcutName, mySelectedCGTextUpArgs);
                        break;

                    case Key.Left:
                        float leftAmount = -1.0f;
                        if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                        {
                            leftAmount = -5.0f;
                        }
                        this.SelectedCGText.TextLine.NudgeX(leftAmount);
                        int left_index = this.TitleHost.GetItemIndex(this);

                        ShortcutEventArgs mySelectedCGTextLeftArgs = new ShortcutEventArgs();
                        mySelectedCGTextLeftArgs.ShortcutName = this.TitleHost.ShortcutsPrefix + "_title_set_line_property";
                        mySelectedCGTextLeftArgs.SetValue("playlist_index", left_index);
                        mySelectedCGTextLeftArgs.SetValue("line_number", this.SelectedCGText.TextLine.Index);
                        mySelectedCGTextLeftArgs.SetValue("property", "xoffset");
                        mySelectedCGTextLeftArgs.SetValue("value", leftAmount.ToString());
                        if (this.SelectedCGText.Tag != null)
                        {
                            mySelectedCGTextLeftArgs.SetValue("tag", this.SelectedCGText.Tag.ToString());
                        }

                        Shortcuts.GetShortcuts().TriggerShortcut(mySelectedCGTextLeftArgs.ShortcutName, mySelectedCGTextLeftArgs);
                        break;

                    case Key.Right:
                        float rightAmount = 1.0f;
                        if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                        {
                            rightAmount = 5.0f;
                        }
                        this.SelectedCGText.TextLine.NudgeX(rightAmount);
                        int right_index = this.TitleHost.GetItemIndex(this);

                        ShortcutEventArgs mySelectedCGTextRightArgs = new ShortcutEventArgs();
                        mySelectedCGTextRightArgs.ShortcutName = this.TitleHost.ShortcutsPrefix + "_title_set_line_property";
                        mySelectedCGTextRightArgs.SetValue("playlist_index", right_index);
                        mySelectedCGTextRightArgs.SetValue("line_number", this.SelectedCGText.TextLine.Index);
                        mySelectedCGTextRightArgs.SetValue("property", "xoffset");
                        mySelectedCGTextRightArgs.SetValue("value", rightAmount.ToString());
                        if (this.SelectedCGText.Tag != null)
                        {
                            mySelectedCGTextRightArgs.SetValue("tag", this.SelectedCGText.Tag.ToString());
                        }

                        Shortcuts.GetShortcuts().TriggerShortcut(mySelectedCGTextRightArgs.ShortcutName, mySelectedCGTextRightArgs);
                        break;

                }

                // The preview is redrawn and the method returns after any Alt key, matched or not,
                // so Alt combinations never reach the navigation switch below.
                this.UpdatePreview();
                return;
            }

            // Ctrl key leading
            if (((((int)Keyboard.Modifiers) & (int)ModifierKeys.Control) == (int)ModifierKeys.Control) && this.SelectedCGText != null
                && this.TitleHost != null && !string.IsNullOrEmpty(this.TitleHost.ShortcutsPrefix))
            {
                // Ctrl+Down widens leading by 0.2, or by 1.0 with Shift; Ctrl+Up narrows it by the
                // same steps. Only paragraph lines take part, and for other lines the method
                // returns before the redraw. Unlike the nudges, the shortcut carries the new
                // absolute leading.
                switch (e.Key)
                {
                    case Key.Down:
                        {
                            if (!this.SelectedCGText.TextLine.IsParagraph)
                            {
                                return;
                            }

                            double leading = this.SelectedCGText.TextLine.Leading;
                            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                            {
                                leading += 1.0;
                            }
                            else
                            {
                                leading += 0.2;
                            }

                            // Leading never goes below minus the font size. Example: at font size
                            // 72 with leading -71.9, Ctrl+Up gives -72.1, which is held at -72.
                            leading = Math.Max(-this.SelectedCGText.TextLine.FontSize, leading);
                            this.SelectedCGText.TextLine.Leading = leading;
                            int leading_index = this.TitleHost.GetItemIndex(this);

                            ShortcutEventArgs mySelectedCGTextLeadingUpArgs = new ShortcutEventArgs();
                            mySelectedCGTextLeadingUpArgs.ShortcutName = this.TitleHost.ShortcutsPrefix + "_title_set_line_property";
                            mySelectedCGTextLeadingUpArgs.SetValue("playlist_index", leading_index);
                            mySelectedCGTextLeadingUpArgs.SetValue("line_number", this.SelectedCGText.TextLine.Index);
                            mySelectedCGTextLeadingUpArgs.SetValue("property", "leading");
                            mySelectedCGTextLeadingUpArgs.SetValue("value", leading.ToString());
                            if (this.SelectedCGText.Tag != null)
                            {
                                mySelectedCGTextLeadingUpArgs.SetValue("tag", this.SelectedCGText.Tag.ToString());
                            }

                            Shortcuts.GetShortcuts().TriggerShortcut(mySelectedCGTextLeadingUpArgs.ShortcutName, mySelectedCGTextLeadingUpArgs);
                            break;
                        }

                    case Key.Up:
                        {
                            if (!this.SelectedCGText.TextLine.IsParagraph)
                            {
                                return;
                            }

                            double leading = this.SelectedCGText.TextLine.Leading;
                            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                            {
                                leading -= 1.0;
                            }
                            else
                            {
                                leading -= 0.2;
                            }

                            leading = Math.Max(-this.SelectedCGText.TextLine.FontSize, leading);
                            this.SelectedCGText.TextLine.Leading = leading;
                            int leading_index = this.TitleHost.GetItemIndex(this);

                            ShortcutEventArgs mySelectedCGTextLeadingDownArgs = new ShortcutEventArgs();
                            mySelectedCGTextLeadingDownArgs.ShortcutName = this.TitleHost.ShortcutsPrefix + "_title_set_line_property";
                            mySelectedCGTextLeadingDownArgs.SetValue("playlist_index", leading_index);
                            mySelectedCGTextLeadingDownArgs.SetValue("line_number", this.SelectedCGText.TextLine.Index);
                            mySelectedCGTextLeadingDownArgs.SetValue("property", "leading");
                            mySelectedCGTextLeadingDownArgs.SetValue("value", leading.ToString());
                            if (this.SelectedCGText.Tag != null)
                            {
                                mySelectedCGTextLeadingDownArgs.SetValue("tag", this.SelectedCGText.Tag.ToString());
                            }

                            Shortcuts.GetShortcuts().TriggerShortcut(mySelectedCGTextLeadingDownArgs.ShortcutName, mySelectedCGTextLeadingDownArgs);
                            break;
                        }
                }

                // Ctrl with any other key also ends here after a redraw, so those keys never reach
                // OnKeyDown.
                this.UpdatePreview();
                return;
            }

            // Default - line navigation, title switching; other keys go to the selected line
            switch (e.Key)
            {
                case Key.Left:
                    e.Handled = true;
                    this.KeyboardSelectLine(e.Key);
                    return;

                case Key.Right:
                    e.Handled = true;
                    this.KeyboardSelectLine(e.Key);
                    return;

                case Key.PageDown:
                    e.Handled = true;
                    NextTitle();
                    return;
                case Key.PageUp:
                    e.Handled = true;    
                    PreviousTitle();
                    return;

                case Key.S:

                    // Without Ctrl, S falls out of the switch with a plain return and is not
                    // forwarded to the selected line.
                    if (!Keyboard.IsKeyDown(Key.LeftCtrl)
                       && !Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        return;
                    }

                    if (Keyboard.IsKeyDown(Key.LeftShift)
                       || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        SaveAndClone();
                    }

                    e.Handled = true;
                    return;

                // Up and Down are neither handled nor forwarded, so they keep their default WPF
                // behaviour.
                case Key.Up:
                case Key.Down:
                    return;
            }

            // Remaining keys go to OnKeyDown as if they had been pressed on the selected line; for
            // example, Enter opens its popup and printable keys move focus to it.
            if (this.SelectedCGText != null)
            {
                OnKeyDown(this.SelectedCGText, e);
            }
        }

        #endregion

        #region Window Initialization and Closing

        /// <summary>
        /// Window and cursor clamping in WndProc is on only when the "dev_only" setting is exactly
        /// the string "false".
        /// </summary>
        private bool lockmouse = Access.Setting("dev_only") == "false";
        /// <summary>
        /// Applies the simple-edit layout, takes keyboard focus and then hides the buttons that do
        /// not fit the item type. In simple edit mode it binds the presets combo instead of moving
        /// focus.
        /// </summary>
        public void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateSimpleEdit();

            // We need to focus this window so that it can  key press events initially
            this.Focus();
            if (!IsSimpleEdit)
            {
                // A bin item hides the next, previous and save-and-duplicate buttons; any other
                // item hides the export button.
                if (CurrentPlaylistItem != null && CurrentPlaylistItem.GetType() == typeof(FBBinDataItem))
                {
                    //Comp bin -- no Next Title/Previous Title buttons
                    this.NextTitleButton.Visibility = System.Windows.Visibility.Collapsed;
                    this.PreviousTitleButton.Visibility = System.Windows.Visibility.Collapsed;
                    this.Save_and_Duplicate.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    //Edit all Titles screen -- no Export Title Button.
                    this.TitleExportButton.Visibility = System.Windows.Visibility.Collapsed;
                }

                // Moves focus to the first focusable element in tab order, which is normally the
                // first generated text line because of the tab indices ChangePage assigns.
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            }
            else
            {
                HlcPresetsCombo.ItemsSource = SimplePresets;
            }
        }

        /// <summary>
        /// The button states are refreshed on every call, but the page is built only on the first.
        /// After that, OnFilenameChanged rebuilds it when Filename changes.
        /// </summary>
        private void OnContentRendered(object sender, EventArgs e)
        {
            if (this.m_TitleHost != null)
            {
                this.NextTitleButton.IsEnabled = this.m_TitleHost.IsNextTitleAvailable(this);
                this.LoadButton.Visibility = this.m_TitleHost.IsLoadAvailable(this) ? Visibility.Visible : Visibility.Collapsed;
                this.ClearButton.Visibility = this.m_TitleHost.IsClearAvailable(this) ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                this.PreviousTitleButton.IsEnabled = false;
                this.NextTitleButton.IsEnabled = false;
                this.LoadButton.IsEnabled = false;
                this.ClearButton.IsEnabled = false;
            }

            if (this._windowInitialized)
            {
                return;
            }

            this.ChangePage();
            this._windowInitialized = true;
        }

        /// <summary>
        /// Static callback for Filename. It rebuilds only after the first render, because
        /// OnContentRendered does the first build itself.
        /// </summary>
        private static void OnFilenameChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TitleEditWindow win = (TitleEditWindow)sender;
            if ((win != null) && win._windowInitialized)
            {
                win.ChangePage();
            }
        }        

        /// <summary>
        /// Rebuilds the editor for the current Filename and playlist item. DataLink tracking,
        /// layers, selection and overlay children are cleared first. A bin item's saved XML and
        /// layers are then applied, one ImageControl and one TextControl are created per preview
        /// image and line, and DataLink tracking is rebuilt. The method ends with a redraw, button
        /// refresh and focus on the first line.
        /// </summary>
        public void ChangePage()
        {             
            this.DetachDataLinkHandlers();

            loadingState = true;
            this.Layers = null;
            this.DeselectAll();
            this.TextControlEnable = false;

            // The preview is given the new Filename before its Images and Lines are enumerated
            // below.
            this.m_preview.Filename = Filename;
            this.LayersMenu.Visibility = System.Windows.Visibility.Collapsed;
            this.PreviewCanvas.Children.Clear();

            if (this.Filename.Length > 0)
            {
                this.IsAnimated = false;
                // Saved ExtraData and layers are applied only to exact FBBinDataItem items; other
                // items show the file as the preview loads it.
                if (this.CurrentPlaylistItem != null && this.CurrentPlaylistItem.GetType() == typeof(FBBinDataItem))
                {
                    //Load the saved extra data
                    this.PresetsPopupButton.Visibility = this.IsSimpleEdit ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                    FBBinDataItem myItem = this.CurrentPlaylistItem as FBBinDataItem;
                    if (myItem != null && myItem.ExtraData != null)
                    {
                        loadingState = true;
                        this.m_preview.ApplyXml(myItem.ExtraData.ToString());
                        this.Underline_button.IsEnabled = !myItem.IsAnimated;
                        this.IsAnimated = myItem.IsAnimated;
                        // The layers menu appears only when the item has at least one layer state
                        // and its last state holds at least one layer.
                        if (myItem.LayerStates.Count > 0 && myItem.LayerStates.Last().Layers.Count > 0)
                        {
                            this.Layers = myItem.LayerStates.Last().Layers;
                            this.LayersMenu.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
                
                loadingState = false;
                int index = 0;

                // Each image gets the next index in Images order, starting at 0, and that index is
                // sent as image_number in the image shortcuts.
                foreach (Processing.Text.CLR.Image image in this.m_preview.Images)
                {
                    // Matching is case-insensitive after ToLower, so a file named
                    // "Logo_Placeholder.png" becomes clickable.
                    if (image.Filename.ToLower().Contains("_placeholder"))
                    {
                        image.IsClickable = true;
                    }

                    ImageControl img = new ImageControl();

                    img.Image = image;
                    img.Index = index++;
                    img.ImageChanged += this.OnImageUpdated;
                    img.FillChanged += this.OnImageFillUpdated;
                    img.MouseDown += (object ss, MouseButtonEventArgs ee) =>
                    {
                        ImagedOpened = true;
                    };
                    img.MouseUp += (object ss, MouseButtonEventArgs ee) =>
                    {
                        // The flag is cleared on a thread-pool continuation 33 ms after mouse-up,
                        // so a text-line mouse-up that arrives inside that window is consumed by
                        // ItemPreviewMouseUp.
                        Task.Delay(33).ContinueWith((Task _) => { return ImagedOpened = false; });
                    };

                    this.PreviewCanvas.Children.Add(img);
                }

                // Lines get consecutive tab indices in Lines order; for example, three lines get
                // 500, 501 and 502.
                int tab_index = 500;
                this.m_firstindex = tab_index;
                foreach (TextLine line in this.m_preview.Lines)
                {
                    TextControl textLine = new TextControl();
                    textLine.UseDataLink = this.UseDataLink;
                    textLine.TextLine = line;
                    textLine.TabIndex = tab_index++;
                    textLine.IsTabStop = true;
                    textLine.Focusable = true;
                    // Every handler hooked here is unhooked by RemoveKeydown. A handler added to
                    // this list must be added there too, or closed controls keep referencing the
                    // window.
                    textLine.PreviewKeyDown += new KeyEventHandler(this.OnKeyDown);
                    textLine.PreviewTextInput += new TextCompositionEventHandler(this.thechild_PreviewTextInput);
                    textLine.TextUpdated += this.OnTextUpdated;
                    textLine.WidthUpdated += this.OnWidthUpdated;
                    textLine.GotFocus += this.OnSelected;
                    textLine.MouseUp += ItemPreviewMouseUp;

                    this.PreviewCanvas.Children.Add(textLine);
                }

                if (this.m_firstTextItem != null
                   && this.m_firstTextItem.TextLine != null && !string.IsNullOrEmpty(this.m_firstTextItem.TextLine.Text))
                {
                    this.SampleText = this.m_firstTextItem.TextLine.Text;
                }
                else
                {
                    this.SampleText = string.Empty;
                }

                // Runs after the overlay is built, so the image filenames it scans are those of
                // the page just loaded.
                AttachDataLinkHandlers();
            }

            // Runs even when Filename is empty, so the host's window title and the button states
            // are still refreshed.
            this.UpdatePreview();
            if (this.m_TitleHost != null)
            {
                this.PreviousTitleButton.IsEnabled = this.m_TitleHost.IsPreviousTitleAvailable(this);
                this.NextTitleButton.IsEnabled = this.m_TitleHost.IsNextTitleAvailable(this);
                this.LoadButton.Visibility = this.m_TitleHost.IsLoadAvailable(this) ? Visibility.Visible : Visibility.Collapsed;
                this.ClearButton.Visibility = this.m_TitleHost.IsClearAvailable(this) ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                this.PreviousTitleButton.IsEnabled = false;
                this.NextTitleButton.IsEnabled = false;
                this.LoadButton.IsEnabled = false;
                this.ClearButton.IsEnabled = false;
            }

            // Set focus to properly handle key presses
            this.Focus();
            

            // Give focus to the TextLines immediatley
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            
        }

        #region DataLink

        /// <summary>
        /// Maps each DataLink database key referenced by a %-marked image to its value at the last
        /// scan. Every access takes m_imageKeyNamesLockObject.
        /// </summary>
        Dictionary<string, string> m_imageKeyNamesList = new Dictionary<string, string>();
        object m_imageKeyNamesLockObject = new object();

        /// <summary>
        /// Rebuilds the tracked-key map. Each image whose filename contains % is reduced to a key
        /// by removing every %, and that key is looked up case-insensitively in the synced
        /// DatabaseList. Example: an image named "%Logo%" gives "Logo"; a database entry "logo"
        /// with value "a.png" is stored as "logo" → "a.png". Images with no matching entry are not
        /// tracked.
        /// </summary>
        private void AttachDataLinkHandlers()
        {
            // Build mapping of valid database names
            lock (m_imageKeyNamesLockObject)
            {
                m_imageKeyNamesList.Clear();

                if(m_preview == null)
                {
                    return;
                }

                Dictionary<string, string> autoCacheName = new Dictionary<string, string>();

                // Sync runs before GetData so the scan sees the current database list.
                m_dlState.Sync();

                IPopsicleList<settings.Types.key_value_type> dbRepeated = m_dlState.GetData().DatabaseList;
                foreach (settings.Types.key_value_type kvp in dbRepeated)
                {
                    autoCacheName[kvp.Key] = kvp.Value;
                }

                foreach (Processing.Text.CLR.Image img in m_preview.Images)
                {
                    if (img.Filename.Contains("%"))
                    {
                        string key = img.Filename.Replace("%", "");
                        // Search the dataLink databases
                        foreach (settings.Types.key_value_type kvp in dbRepeated)
                        {
                            // The first case-insensitive match wins. The entry is stored under the
                            // database's own spelling so that OnDataLinkChanged can look it up
                            // exactly.
                            if (string.Compare(kvp.Key, key, true) == 0)
                            {
                                if (m_imageKeyNamesList.ContainsKey(kvp.Key))
                                {
                                    m_imageKeyNamesList[kvp.Key] = kvp.Value;
                                }
                                else
                                {
                                    m_imageKeyNamesList.Add(kvp.Key, kvp.Value);
                                }

                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clearing the map makes OnDataLinkChanged return at once until AttachDataLinkHandlers
        /// runs again.
        /// </summary>
        private void DetachDataLinkHandlers()
        {
            lock (m_imageKeyNamesLockObject)
            {
                m_imageKeyNamesList.Clear();
            }
        }

        /// <summary>
        /// Redraws the preview only when a tracked database value differs from the one stored in
        /// the last scan. With nothing tracked it returns at once. Example: "logo" stored as
        /// "a.png" and now "b.png" sets shouldUpdate. The stored value is not updated here, so
        /// later calls keep redrawing until the map is rebuilt.
        /// </summary>
        public void OnDataLinkChanged()
        {
            bool shouldUpdate = false;
            lock (m_imageKeyNamesLockObject)
            {
                if (m_imageKeyNamesList.Count < 1)
                {
                    return;
                }

                m_dlState.Sync();

                foreach (settings.Types.key_value_type kvp in m_dlState.GetData().DatabaseList)
                {
                    if (m_imageKeyNamesList.ContainsKey(kvp.Key) && m_imageKeyNamesList[kvp.Key] != kvp.Value)
                    {
                        shouldUpdate = true;
                        break;
                    }
                }
            }

            // The redraw waits for the UI thread, so it runs after the lock is released.
            if (shouldUpdate)
            {
                // Update the preview
                NetUtilities.InvokeIfNecessary(() =>
                {
                    UpdatePreview();
                });
            }
        }

        #endregion

        /// <summary>
        /// Central refresh used after almost every edit. The preview is redrawn, every overlay
        /// control takes its visibility and rectangle from its model object, the host updates the
        /// window title and the duplicate button, the all-layers state is recomputed, and a
        /// thumbnail render is requested.
        /// </summary>
        private void UpdatePreview()
        {
            if (this.m_preview == null)
            {
                return;
            }

            this.m_preview.Redraw();
            // The image source is assigned again after every redraw so that PreviewImage shows the
            // latest rendering.
            this.PreviewImage.Source = this.m_preview.ImageSource;

            if (this.PreviewCanvas == null)
            {
                return;
            }

            // Overlay controls follow their models: a disabled line or image is collapsed, and
            // each control's size and canvas position are copied from the model's Rect.
            foreach (object child in this.PreviewCanvas.Children)
            {
                if (child is TextControl)
                {
                    TextControl childControl = child as TextControl;
                    if (childControl != null && childControl.TextLine != null)
                    {
                        childControl.Visibility = childControl.TextLine.Enabled ? Visibility.Visible : Visibility.Collapsed;
                        childControl.Width = childControl.TextLine.Rect.Width;
                        childControl.Height = childControl.TextLine.Rect.Height;
                        Canvas.SetLeft(childControl, childControl.TextLine.Rect.Left);
                        Canvas.SetTop(childControl, childControl.TextLine.Rect.Top);
                    }
                }
                else if (child is ImageControl)
                {
                    ImageControl childControl = child as ImageControl;
                    if (childControl != null && childControl.Image != null)
                    {
                        childControl.Visibility = childControl.Image.Enabled ? Visibility.Visible : Visibility.Collapsed;
                        childControl.Width = childControl.Image.Rect.Width;
                        childControl.Height = childControl.Image.Rect.Height;
                        Canvas.SetLeft(childControl, childControl.Image.Rect.Left);
                        Canvas.SetTop(childControl, childControl.Image.Rect.Top);
                    }
                }
            }

            if (this.TitleHost != null)
            {
                this.TitleHost.SetWindowTitle(this);
                this.Save_and_Duplicate.IsEnabled = this.TitleHost.DuplicateEnabled(this);
            }
            else
            {
                this.Save_and_Duplicate.IsEnabled = false;
            }

            UpdateAllState();
            // Every redraw requests thumbnails. The thumbnail thread merges bursts of requests, so
            // rapid edits do not queue one render each.
            UpdateLayerThumbs();
        }
        #endregion

        /// <summary>
        /// Clears the selection. The extra WidthUpdated subscription added on selection is removed
        /// here, which leaves the one ChangePage added when it created the control.
        /// </summary>
        private void DeselectAll()
        {
            if (this.SelectedCGText != null)
            {
                this.SelectedCGText.Selected = false;
                this.SelectedCGText.WidthUpdated -= this.OnWidthUpdated;
            }
            this.SelectedCGText = null;
        }

        /// <summary>
        /// Walks the whole visual tree below myVisual, including the children of TextControls, and
        /// removes every handler that ChangePage attached to text and image controls.
        /// </summary>
        private void RemoveKeydown(Visual myVisual)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(myVisual); i++)
            {
                Visual child = (Visual)VisualTreeHelper.GetChild(myVisual, i);
                if (child.GetType() == typeof(TextControl))
                {
                    TextControl textControl = child as TextControl;
                    if (textControl != null)
                    {
                        textControl.PreviewKeyDown -= OnKeyDown;
                        textControl.PreviewTextInput -= thechild_PreviewTextInput;
                        textControl.TextUpdated -= this.OnTextUpdated;
                        textControl.WidthUpdated -= this.OnWidthUpdated;
                        textControl.GotFocus -= this.OnSelected;
                        textControl.MouseUp -= ItemPreviewMouseUp;
                    }
                }
                else if (child.GetType() == typeof(ImageControl))
                {
                    ImageControl imageControl = child as ImageControl;
                    if (imageControl != null)
                    {
                        imageControl.ImageChanged -= this.OnImageUpdated;
                        imageControl.FillChanged -= this.OnImageFillUpdated;
                    }
                }

                RemoveKeydown(child);
            }
        }
        
        /// <summary>
        /// Tears the editor down. DataLink tracking and selection are cleared, the first text
        /// line's text is kept as SampleText, all overlay handlers are removed, the canvas is
        /// emptied and the native hook is released. hwndSource is set to null at the end, so
        /// ResizeWindow and a second call to this method need a new window source.
        /// </summary>
        public void CloseTitleEdit()
        {
            DetachDataLinkHandlers();
            this.DeselectAll();
            m_sampleText = "";
            LayersMenuHeader.ItemsSource = null;

            if (m_preview != null)
            {
                if (PreviewCanvas != null)
                {
                    // Only the first TextControl on the canvas is considered; the loop stops there
                    // whether or not it has text.
                    foreach (UIElement element in PreviewCanvas.Children)
                    {
                        if (element.GetType() == typeof(TextControl))
                        {
                            TextControl textControl = element as TextControl;
                            if (textControl == null || textControl.TextLine == null)
                            {
                                break;
                            }

                            m_sampleText = textControl.TextLine.Text;
                            break;
                        }
                    }

                    // Unsubscribe from handlers to release all references
                    RemoveKeydown(PreviewCanvas);
                    PreviewCanvas.Children.Clear();
                }
            }

            this.SourceInitialized -= this.InitializeWindowSource;
            this.hwndSource.RemoveHook(WndProc);
            this.hwndSource = null;
        }

        /// <summary>
        /// True when the key produces a non-control character. For example, Key.A maps to 'A' and
        /// counts as printable, while F1 maps to 0, a control character, and does not. Any
        /// exception during the mapping counts as not printable.
        /// </summary>
        public static bool IsPrintableChar(Key key)
        {
            try
            {
                return !char.IsControl((char)MapVirtualKey((uint)KeyInterop.VirtualKeyFromKey(key), MapType.MAPVK_VK_TO_CHAR));
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Computes a three-way state for the all-layers item: true when every layer is visible,
        /// false when every layer is hidden, null when they are mixed. For example, visible,
        /// hidden, visible gives null. With no layers the Tag is left as it was.
        /// </summary>
        private void UpdateAllState()
        {
            if (this.Layers == null || this.Layers.Count == 0)
            {
                return;
            }

            bool? state = this.Layers[0].IsVisible;
            foreach (var l in this.Layers)
            {
                if (l.IsVisible != state)
                {
                    state = null;
                    break;
                }
            }

            AllLayersMenuItem.Tag = state;
        }

        /// <summary>
        /// Asks the host to set every layer to one state. Local layers are not changed here; the
        /// host applies the change through the "_title_set_all_layers_enabled" shortcut.
        /// </summary>
        private void OnAllClick(object sender, RoutedEventArgs e)
        {
            if (this.Layers == null || this.TitleHost == null) return;

            FBBinDataItem item = (FBBinDataItem)this.CurrentPlaylistItem;
            if (item == null || (!_supportsAnimatedTitles && item.IsAnimated && item.IsTitle))
            {
                return;
            }

            //Determine if we'll be setting all to enabled or to disabled:
            bool someDisabled = false;
            bool layerOneState = this.Layers[0].IsVisible;
            foreach (CgLayer l in this.Layers)
            {
                if (l.IsVisible != layerOneState)
                {
                    someDisabled = true;
                    break;
                }
            }

            bool newstate = (someDisabled || !layerOneState);
            //                           ^-- if some are disabled, we should enable all
            //                                         ^-- if all are enabled, we should disable all

            ShortcutEventArgs myArgs = new ShortcutEventArgs();
            myArgs.ShortcutName = this.TitleHost.ShortcutsPrefix + "_title_set_all_layers_enabled";
            myArgs.SetValue("value", newstate);

            Shortcuts.GetShortcuts().TriggerShortcut(myArgs.ShortcutName, myArgs);

            e.Handled = true;
        }

        private void LayersMenuOpening(object sender, RoutedEventArgs e)
        {
            UpdateAllState();
        }

        /// <summary>
        /// Toggles one layer from the layers menu. The clicked item's DataContext must be exactly a
        /// CgLayer. The preview group with the layer's name is updated and redrawn, and the host
        /// receives "_title_set_layer_enabled" with the layer name and its new visibility. Clicks
        /// are ignored while loading or when the host has no shortcut prefix.
        /// </summary>
        private void LayerMenuClicked(object sender, RoutedEventArgs e)
        {
            if (loadingState)
            {
                return;
            }

            if (this.TitleHost == null || string.IsNullOrEmpty(this.TitleHost.ShortcutsPrefix))
            {
                return;
            }

            FrameworkElement senderObj = (FrameworkElement)sender;
            if (senderObj == null || senderObj.DataContext == null || senderObj.DataContext.GetType() != typeof(CgLayer))
            {
                return;
            }

            CgLayer layer = (CgLayer)senderObj.DataContext;
            if (layer == null)
            {
                return;
            }

            layer.IsVisible = !layer.IsVisible;

            FBBinDataItem item = (FBBinDataItem)this.CurrentPlaylistItem;
            if (item == null || (!_supportsAnimatedTitles && item.IsAnimated && item.IsTitle))
            {
                return;
            }

            // UpdateGroup and the shortcut both get IsVisible.
            this.m_preview.UpdateGroup(layer.Name, layer.IsVisible);
            this.UpdatePreview();

            //Update index
            this.TitleHost.GetItemIndex(this);
            
            //Shortcut update
            ShortcutEventArgs myArgs = new ShortcutEventArgs();
            myArgs.ShortcutName = this.TitleHost.ShortcutsPrefix + "_title_set_layer_enabled";
            myArgs.SetValue("layer_name", layer.Name);
            myArgs.SetValue("value", layer.IsVisible);

            Shortcuts.GetShortcuts().TriggerShortcut(myArgs.ShortcutName, myArgs);
            e.Handled = true;
        }

        /// <summary>
        /// The dirty flag is set before the signal so that the thread sees it when it wakes.
        /// </summary>
        private void UpdateLayerThumbs()
        {
            _thumbsDirty = true;
            _thumbWaitHandle.Set();
        }

        /// <summary>
        /// Both flags are volatile because the UI thread writes them and the thumbnail thread reads
        /// them.
        /// </summary>
        private volatile bool _thumbsDirty = false;
        private volatile bool _thumbThreadExit = false;
        /// <summary>
        /// Auto-reset event: several Set calls before the thread wakes result in one wake, and the
        /// dirty flag then triggers a single render for all of them.
        /// </summary>
        private AutoResetEvent _thumbWaitHandle = new AutoResetEvent(false);

        /// <summary>
        /// Background loop that renders layer thumbnails. After each signal, if thumbnails are
        /// dirty, the item's filename, ExtraData text and last layer state are read inside a
        /// UI-thread delegate, the page is rendered off the UI thread, and each layer gets one
        /// frozen thumbnail. Failures in either step mark the thumbnails dirty again.
        /// </summary>
        private void UpdateLayerThumbsProc()
        {
            while (!_thumbThreadExit)
            {
                // Wait until a thumbnail update is requested.
                _thumbWaitHandle.WaitOne();

                if (_thumbsDirty)
                {
                    _thumbsDirty = false;

                    //Get the playlist item on the UI thread - this grabs a lot of objects from UI land
                    CgState state = null;
                    string fileName = String.Empty, extraDataString = String.Empty;
                    // These values are captured inside the UI-thread delegate and then used from
                    // this thread.
                    NetUtilities.InvokeIfNecessary(() =>
                    {
                        try
                        {
                            FBBinDataItem item = this.CurrentPlaylistItem as FBBinDataItem;
                            if (item != null && item.HasLayers)
                            {
                                fileName = item.Filename ?? String.Empty;
                                extraDataString = (item.ExtraData == null) ? String.Empty : item.ExtraData.ToString();

                                state = item.LayerStates.Last();
                            }
                        }
                        catch
                        {
                            _thumbsDirty = true;
                        }
                    });

                    // Items without layers, a filename or ExtraData are skipped, and their
                    // thumbnails stay as they are.
                    if (state != null && !String.IsNullOrEmpty(fileName) && !String.IsNullOrEmpty(extraDataString))
                    {
                        try
                        {
                            //Render thumbnails
                            string xmlStr = new XElement("lnkxml", new XAttribute("filename", fileName), XElement.Parse(extraDataString)).ToString();

                            // Thumbnails are 80 by 45, one image per layer in layer order.
                            ImageSource[] layers = Processing.Text.CLR.PageEditor.RenderLnkXmlLayers(xmlStr, 80, 45);
                            // Thumbnails are assigned only when the renderer returns exactly one
                            // image per layer, so a count mismatch leaves every icon unchanged.
                            if (layers != null && layers.Count() == state.Layers.Count)
                            {
                                int i = 0;
                                foreach (var layer in state.Layers)
                                {
                                    layer.IconImageSource = layers[i];
                                    if (layer.IconImageSource != null)
                                    {
                                        // Frozen images can be used from other threads, so the UI
                                        // can show icons created on this thread.
                                        layer.IconImageSource.Freeze();
                                    }

                                    i++;
                                }
                            }
                        }
                        catch
                        {
                            _thumbsDirty = true;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// When the chosen bin slot has no file, the current title is saved into it; otherwise the
        /// slot is selected. Index is converted with Index - 1, so slot 3 is sent as 2. The
        /// selection is reset to -1 afterwards so that picking the same slot again fires the event;
        /// the event raised by that reset finds no selected item and returns.
        /// </summary>
        private void BinCombo_SelectionChanged(object sender, EventArgs e)
        {
            ComboBox cbx = sender as ComboBox;
            if (cbx == null) return;

            FBBinDataItem selectedItem = cbx.SelectedItem as FBBinDataItem;
            if (selectedItem == null) return;

            if (string.IsNullOrEmpty(selectedItem.Filename))
            {
                SaveToCompBinItem(selectedItem);
            }
            else
            {
                ShortcutEventArgs msgArgs = new ShortcutEventArgs();
                msgArgs.ShortcutName = "titlesbin_select";
                msgArgs.SetValue(selectedItem.Index - 1);

                Shortcuts.GetShortcuts().TriggerShortcut(msgArgs.ShortcutName, msgArgs);
            }

            cbx.SelectedIndex = -1;
        }

        /// <summary>
        /// The on clear clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void OnClearClicked(object sender)
        {
            // Sends "titlesbin_clear" with Index - 1; for example, Index 1 is sent as 0.
            FBBinDataItem item = sender as FBBinDataItem;
            if (item == null)
            {
                return;
            }

            ShortcutEventArgs msgArgs = new ShortcutEventArgs();
            msgArgs.ShortcutName = "titlesbin_clear";
            msgArgs.SetValue(item.Index - 1);

            Shortcuts.GetShortcuts().TriggerShortcut(msgArgs.ShortcutName, msgArgs);
        }

        /// <summary>
        /// The save to comp bin item.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void SaveToCompBinItem(object sender)
        {
            // Sends "titlesbin_save" with Index - 1, the same conversion the other bin shortcuts
            // use.
            FBBinDataItem item = sender as FBBinDataItem;
            if (item == null)
            {
                return;
            }

            ShortcutEventArgs msgArgs = new ShortcutEventArgs();
            msgArgs.ShortcutName = "titlesbin_save";
            msgArgs.SetValue(item.Index - 1);

            Shortcuts.GetShortcuts().TriggerShortcut(msgArgs.ShortcutName, msgArgs);
        }

        /// <summary>
        /// The bin combo_ alias edited.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void BinCombo_AliasEdited(object sender)
        {
        }
        
        #region Styles

        /// <summary>
        /// The style changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private static void Properties_Changed(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Static callback shared by the Style properties. Unless a new selection is being
            // loaded, the changed property is applied to the selected line and, where the host has
            // a shortcut prefix, sent as "_title_set_line_property". The preview is redrawn in
            // every case, even when nothing is selected.
            TitleEditWindow win = (TitleEditWindow)sender;
            if (win == null)
            {
                return;
            }

            // While a selection copies its styles into these properties, the values already come
            // from the line, so applying or sending them is skipped.
            if (!win.newselection)
                if (win != null && win.SelectedCGText != null && win.SelectedCGText.TextLine != null)
                {
                    ITitleHost titleHost = win.TitleHost;
                    string shortCutPrefix = string.Empty;
                    int index = -1;
                    if (titleHost != null)
                    {
                        shortCutPrefix = titleHost.ShortcutsPrefix;
                        // Without a host, index stays -1 and no shortcut is sent for any property.
                        index = titleHost.GetItemIndex(win);
                    }

                    switch (e.Property.Name)
                    {
                        case "StyleFontFamily":

                            // Family changes set both the WPF FontFamily of the control and the
                            // FontFamily string of the model line. The value sent is the control's
                            // FontFamily as a string.
                            win.SelectedCGText.FontFamily = new System.Windows.Media.FontFamily(e.NewValue.ToString());
                            win.SelectedCGText.TextLine.FontFamily = e.NewValue.ToString();
                            if (titleHost != null && !string.IsNullOrEmpty(shortCutPrefix))
                            {
                                ShortcutEventArgs mySelectedCGTextStyleFontFamilyArgs = new ShortcutEventArgs();
                                mySelectedCGTextStyleFontFamilyArgs.ShortcutName = shortCutPrefix + "_title_set_line_property";
                                mySelectedCGTextStyleFontFamilyArgs.SetValue("playlist_index", index);
                                mySelectedCGTextStyleFontFamilyArgs.SetValue("line_number", win.SelectedCGText.TextLine.Index);
                                mySelectedCGTextStyleFontFamilyArgs.SetValue("property", "FontFamily");
                                mySelectedCGTextStyleFontFamilyArgs.SetValue("value", win.SelectedCGText.FontFamily.ToString());
                                if (win.SelectedCGText.Tag != null)
                                {
                                    mySelectedCGTextStyleFontFamilyArgs.SetValue("tag", win.SelectedCGText.Tag.ToString());
                                }

                                Shortcuts.GetShortcuts().TriggerShortcut(mySelectedCGTextStyleFontFamilyArgs.ShortcutName, mySelectedCGTextStyleFontFamilyArgs);
                            }

                            break;
                        case "StyleFontSize":
                            // Size is clamped to between 6 and 999, so 1200 becomes 999 and 3
                            // becomes 6. This callback only updates the line;
                            // FontSize_FinishedEditing sends the size shortcut.
                            win.SelectedCGText.TextLine.FontSize = Math.Max(6, Math.Min(999, (double)e.NewValue));

                            break;
                        case "StyleItalic":

                            // Italic is sent as FontStyle "Italic" or "Normal"; bold further down
                            // is sent as FontWeight "Bold" or "Normal".
                            if ((bool)e.NewValue)
                            {
                                win.SelectedCGText.TextLine.Italic = true;

                                if (titleHost != null && !string.IsNullOrEmpty(shortCutPrefix))
                                {
                                    ShortcutEventArgs mySelectedCGTextStyleItalicArgs = new ShortcutEventArgs();
                                    mySelectedCGTextStyleItalicArgs.ShortcutName = shortCutPrefix + "_title_set_line_property";
                                    mySelectedCGTextStyleItalicArgs.SetValue("playlist_index", index);
                                    mySelectedCGTextStyleItalicArgs.SetValue("line_number", win.SelectedCGText.TextLine.Index);
                                    mySelectedCGTextStyleItalicArgs.SetValue("property", "FontStyle");
                                    mySelectedCGTextStyleItalicArgs.SetValue("value", "Italic");
                                    if (win.SelectedCGText.Tag != null)
                                    {
                                        mySelectedCGTextStyleItalicArgs.SetValue("tag", win.SelectedCGText.Tag.ToString());
                                    }

                                    Shortcuts.GetShortcuts().TriggerShortcut(mySelectedCGTextStyleItalicArgs.ShortcutName, mySelectedCGTextStyleItalicArgs);
                                }
                            }

                            else
                            {
                                win.SelectedCGText.TextLine.Italic = false;
                                if (titleHost != null && !string.IsNullOrEmpty(shortCutPrefix))
                                {
                                    ShortcutEventArgs mySelectedCGTextStyleItalicArgs2 = new ShortcutEventArgs();
                                    mySelectedCGTextStyleItalicArgs2.ShortcutName = shortCutPrefix + "_title_set_line_property";
                                    mySelectedCGTextStyleItalicArgs2.SetValue("playlist_index", index);
                                    mySelectedCGTextStyleItalicArgs2.SetValue("line_number", win.SelectedCGText.TextLine.Index);
                                    mySelectedCGTextStyleItalicArgs2.SetValue("property", "FontStyle");
                                    mySelectedCGTextStyleItalicArgs2.SetValue("value", "Normal");
                                    if (win.SelectedCGText.Tag != null)
                                    {
                                        mySelectedCGTextStyleItalicArgs2.SetValue("tag", win.SelectedCGText.Tag.ToString());
                                    }

                                    Shortcuts.GetShortcuts().TriggerShortcut(mySelectedCGTextStyleItalicArgs2.ShortcutName, mySelectedCGTextStyleItalicArgs2);
                                }
                            }

                            break;
                        case "StyleBold":

                            if ((bool)e.NewValue)
                            {
                                win.SelectedCGText.TextLine.Bold = true;
                                if (titleHost != null && !string.IsNullOrEmpty(shortCutPrefix))
                                {
                                    ShortcutEventArgs mySelectedCGTextStyleBoldArgs = new ShortcutEventArgs();
                                    mySelectedCGTextStyleBoldArgs.ShortcutName = shortCutPrefix + "_title_set_line_property";
                                    mySelectedCGTextStyleBoldArgs.SetValue("playlist_index", index);
                                    mySelectedCGTextStyleBoldArgs.SetValue("line_number", win.SelectedCGText.TextLine.Index);
                                    mySelectedCGTextStyleBoldArgs.SetValue("property", "FontWeight");
                                    mySelectedCGTextStyleBoldArgs.SetValue("value", "Bold");
                                    if (win.SelectedCGText.Tag != null)
                                    {
                                        mySelectedCGTextStyleBoldArgs.SetValue("tag", win.SelectedCGText.Tag.ToString());
                                    }

                                    Shortcuts.GetShortcuts().TriggerShortcut(mySelectedCGTextStyleBoldArgs.ShortcutName, mySelectedCGTextStyleBoldArgs);
                                }
                            }

                            else
                            {
                                win.SelectedCGText.TextLine.Bold = false;
                                if (titleHost != null && !string.IsNullOrEmpty(shortCutPrefix))
                                {
                                    ShortcutEventArgs mySelectedCGTextStyleBoldArgs2 = new ShortcutEventArgs();
                                    mySelectedCGTextStyleBoldArgs2.ShortcutName = shortCutPrefix + "_title_set_line_property";
                                    mySelectedCGTextStyleBoldArgs2.SetValue("playlist_index", index);
                                    mySelectedCGTextStyleBoldArgs2.SetValue("line_number", win.SelectedCGText.TextLine.Index);
                                    mySelectedCGTextStyleBoldArgs2.SetValue("property", "FontWeight");
                                    mySelectedCGTextStyleBoldArgs2.SetValue("value", "Normal");
                                    if (win.SelectedCGText.Tag != null)
                                    {
                                        mySelectedCGTextStyleBoldArgs2.SetValue("tag", win.SelectedCGText.Tag.ToString());
                                    }

                                    Shortcuts.GetShortcuts().TriggerShortcut(mySelectedCGTextStyleBoldArgs2.ShortcutName, mySelectedCGTextStyleBoldArgs2);
                                }
                            }

                            break;
                        case "StyleUnderline":
                            // Underline and AllCaps are sent as the bool's string form, "True" or
                            // "False".
                            win.SelectedCGText.TextLine.Underline = (bool)e.NewValue;
                            if (titleHost != null && !string.IsNullOrEmpty(shortCutPrefix))
                            {
                                ShortcutEventArgs mySelectedCGTextStyleUnderlineArgs = new ShortcutEventArgs();
                                mySelectedCGTextStyleUnderlineArgs.ShortcutName = shortCutPrefix + "_title_set_line_property";
                                mySelectedCGTextStyleUnderlineArgs.SetValue("playlist_index", index);
                                mySelectedCGTextStyleUnderlineArgs.SetValue("line_number", win.SelectedCGText.TextLine.Index);
                                mySelectedCGTextStyleUnderlineArgs.SetValue("property", "FontUnderline");
                                mySelectedCGTextStyleUnderlineArgs.SetValue("value", win.SelectedCGText.TextLine.Underline.ToString());
                                if (win.SelectedCGText.Tag != null)
                                {
                                    mySelectedCGTextStyleUnderlineArgs.SetValue("tag", win.SelectedCGText.Tag.ToString());
                                }

                                Shortcuts.GetShortcuts().TriggerShortcut(mySelectedCGTextStyleUnderlineArgs.ShortcutName, mySelectedCGTextStyleUnderlineArgs);
                            }

                            break;
                        case "StyleAllCaps":

                            win.SelectedCGText.TextLine.AllCaps = (bool)e.NewValue;
                            if (titleHost != null && !string.IsNullOrEmpty(shortCutPrefix))
                            {
                                ShortcutEventArgs mySelectedCGTextStyleAllCaps = new ShortcutEventArgs();
                                mySelectedCGTextStyleAllCaps.ShortcutName = shortCutPrefix + "_title_set_line_property";
                                mySelectedCGTextStyleAllCaps.SetValue("playlist_index", index);
                                mySelectedCGTextStyleAllCaps.SetValue("line_number", win.SelectedCGText.TextLine.Index);
                                mySelectedCGTextStyleAllCaps.SetValue("property", "AllCaps");
                                mySelectedCGTextStyleAllCaps.SetValue("value", win.SelectedCGText.TextLine.AllCaps.ToString());
                                if (win.SelectedCGText.Tag != null)
                                {
                                    mySelectedCGTextStyleAllCaps.SetValue("tag", win.SelectedCGText.Tag.ToString());
                                }

                                Shortcuts.GetShortcuts().TriggerShortcut(mySelectedCGTextStyleAllCaps.ShortcutName, mySelectedCGTextStyleAllCaps);
                            }

                            break;
                    }
                }

            win.UpdatePreview();
        }

        /// <summary>
        /// The on simple edit changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private static void OnSimpleEditChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Static callback for IsSimpleEdit; re-runs the layout switch on the instance.
            TitleEditWindow win = (TitleEditWindow)sender;
            if (win == null)
            {
                return;
            }

            win.UpdateSimpleEdit();
        }

        /// <summary>
        /// Switches the window between full and simple editing. Simple mode hides title paging,
        /// export, duplicate, add, presets popup and the resize rectangle, and shows load, clear,
        /// the title and position tabs and the presets combo. The presets popup button also stays
        /// hidden for any item that is not exactly an FBBinDataItem.
        /// </summary>
        private void UpdateSimpleEdit()
        {
            this.PreviousTitleButton.Visibility = this.IsSimpleEdit ? Visibility.Collapsed : Visibility.Visible;
            this.NextTitleButton.Visibility = this.IsSimpleEdit ? Visibility.Collapsed : Visibility.Visible;
            if (this.CurrentPlaylistItem != null && this.CurrentPlaylistItem.GetType() == typeof(FBBinDataItem))
            {
                this.PresetsPopupButton.Visibility = this.IsSimpleEdit ? Visibility.Collapsed : Visibility.Visible;
            }
            else
            {
                this.PresetsPopupButton.Visibility = Visibility.Collapsed;
            }

            this.TitleExportButton.Visibility = this.IsSimpleEdit ? Visibility.Collapsed : Visibility.Visible;
            this.Save_and_Duplicate.Visibility = this.IsSimpleEdit ? Visibility.Collapsed : Visibility.Visible;
            this.LoadButton.Visibility = this.IsSimpleEdit ? Visibility.Visible : Visibility.Collapsed;
            this.ClearButton.Visibility = this.IsSimpleEdit ? Visibility.Visible : Visibility.Collapsed;
            this.TitleTabItem.Visibility = this.IsSimpleEdit ? Visibility.Visible : Visibility.Collapsed;
            this.PositionTabItem.Visibility = this.IsSimpleEdit ? Visibility.Visible : Visibility.Collapsed;
            this.ResizeRectangle.Visibility = this.IsSimpleEdit ? Visibility.Collapsed : Visibility.Visible;
            this.Add_Button.Visibility = this.IsSimpleEdit ? Visibility.Collapsed : Visibility.Visible;
            // Hidden, rather than Collapsed, keeps the combo's layout space in full mode, so the
            // surrounding layout does not shift between modes.
            this.HlcPresetsComboStack.Visibility = this.IsSimpleEdit ? Visibility.Visible : Visibility.Hidden;

            if (this.IsSimpleEdit)
            {
                // Simple mode shrinks the window to its minimum size and gives both tab borders a
                // height of 6. Leaving simple mode sets those heights back to 0 but does not
                // restore the window size.
                this.Width = this.MinWidth;
                this.Height = this.MinHeight;
                PositionTabBorder.Height = 6.0;
                EditTabBorder.Height = 6.0;
            }
            else
            {
                PositionTabBorder.Height = 0.0;
                EditTabBorder.Height = 0.0;
            }
        }
        #endregion

        #region Title Bar, Mouse Clicks, etc.

        /// <summary>
        /// Double-clicking the title bar toggles between maximized and normal. This is disabled in
        /// simple mode, which keeps a fixed size.
        /// </summary>
        private void TitleBarDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.IsSimpleEdit)
            {
                return;
            }

            if (System.Windows.Input.Mouse.LeftButton == MouseButtonState.Pressed && e.ClickCount == 2)
            {
                if (this.WindowState == WindowState.Maximized)
                {
                    this.WindowState = WindowState.Normal;
                }
                else
                {
                    this.WindowState = WindowState.Maximized;
                }
            }
        }
        #endregion

        #region CGControl Events
        /// <summary>
        /// Handles a mouse-up on an overlay line. A click on the line that is already selected
        /// opens its popup with the caret value at the end of the text. A click on another line
        /// closes the old popup, selects the new line, focuses it and loads its styles into the
        /// Style properties with newselection set so that nothing is sent back. The mouse-up that
        /// follows an image click is consumed instead.
        /// </summary>
        private void ItemPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.ImagedOpened)
            {
                this.ImagedOpened = false;
                return;
            }

            // Clicking a CGPath clears the selection and disables the text controls.
            if (sender.GetType() == typeof(CGPath))
            {
                this.TextControlEnable = false;
                this.DeselectAll();
                return;
            }

            if (sender.GetType() == typeof(TextControl))
            {
                if (this.SelectedCGText == (TextControl)sender && this.SelectedCGText.TextLine != null)
                {
                    this.SelectedCGText.OpenInputPopup(this.SelectedCGText.TextLine.Text, this.SelectedCGText.TextLine.Text.Length, true);
                    return;
                }

                if (this.SelectedCGText != null)
                {
                    this.SelectedCGText.CloseInputPopup();
                }

                this.DeselectAll();
                this.SelectedCGText = (TextControl)sender;

                this.SelectedCGText.WidthUpdated += this.OnWidthUpdated;
                if (this.SelectedCGText != null)
                {
                    newselection = true;
                    this.SelectedCGText.Selected = true;
                    this.SelectedCGText.Focus();

                    this.StyleFontFamily = this.SelectedCGText.TextLine.FontFamily;
                    // The combo is set to the GDIFontHandler mapping of the line's family; a
                    // family with no mapping gives a null item.
                    this.Font_Combobox.SelectedItem = GDIFontHandler.GetHandler().GetMapped(this.StyleFontFamily);
                    // The font size is clamped to between 6 and 999 before it is shown, matching
                    // the limits that editing uses.
                    this.StyleFontSize = Math.Max(6, Math.Min(999, this.SelectedCGText.TextLine.FontSize));
                    this.StyleItalic = this.SelectedCGText.TextLine.Italic;
                    this.StyleBold = this.SelectedCGText.TextLine.Bold;
                    this.StyleUnderline = this.SelectedCGText.TextLine.Underline;
                    this.StyleAllCaps = this.SelectedCGText.TextLine.AllCaps;
                    this.TextControlEnable = true;
                    newselection = false;
                    e.Handled = true;
                }
                else
                {
                    this.TextControlEnable = false;
                    this.DeselectAll();
                    newselection = false;
                }
            }
        }

        /// <summary>
        /// Runs on GotFocus, which covers keyboard moves from KeyboardSelectLine and Tab as well as
        /// clicks. It performs the same selection steps as ItemPreviewMouseUp, except that a family
        /// with no mapping clears the font combo with index -1.
        /// </summary>
        private void OnSelected(object sender, EventArgs e)
        {
            if (sender.GetType() == typeof(CGPath))
            {
                this.TextControlEnable = false;
                this.DeselectAll();
                return;
            }

            if (sender.GetType() == typeof(TextControl))
            {
                if (this.SelectedCGText == (TextControl)sender && this.SelectedCGText.TextLine != null)
                {
                    this.SelectedCGText.OpenInputPopup(this.SelectedCGText.TextLine.Text, this.SelectedCGText.TextLine.Text.Length, true);
                    return;
                }

                if (this.SelectedCGText != null)
                {
                    this.SelectedCGText.CloseInputPopup();
                }

                this.DeselectAll();
                this.SelectedCGText = (TextControl)sender;

                this.SelectedCGText.WidthUpdated += this.OnWidthUpdated;
                if (this.SelectedCGText != null)
                {
                    newselection = true;
                    this.SelectedCGText.Selected = true;
                    this.SelectedCGText.Focus();

                    this.StyleFontFamily = this.SelectedCGText.TextLine.FontFamily.ToString();
                    MappedFont fontfam = GDIFontHandler.GetHandler().GetMapped(this.StyleFontFamily);
                    if (fontfam == null)
                    {
                        this.Font_Combobox.SelectedIndex = -1;
                    }
                    else
                    {
                        this.Font_Combobox.SelectedValue = fontfam;
                    }

                    this.StyleFontSize = Math.Max(6, Math.Min(999, this.SelectedCGText.TextLine.FontSize));
                    this.StyleItalic = this.SelectedCGText.TextLine.Italic;
                    this.StyleBold = this.SelectedCGText.TextLine.Bold;
                    this.StyleUnderline = this.SelectedCGText.TextLine.Underline;
                    this.StyleAllCaps = this.SelectedCGText.TextLine.AllCaps;
                    this.TextControlEnable = true;
                    newselection = false;
                }
                else
                {
                    this.TextControlEnable = false;
                    this.DeselectAll();
                    newselection = false;
                }
            }
        }

        /// <summary>
        /// Sends the image's new filename as "FillFilename" with its image_number. The DataLink map
        /// is then rebuilt, because the new filename may add or remove a %-marked key, and the
        /// preview is redrawn.
        /// </summary>
        private void OnImageUpdated(object sender, EventArgs e)
        {
            ImageControl imageControl = sender as ImageControl;
            if (imageControl == null)
            {
                return;
            }

            int index = this.TitleHost.GetItemIndex(this);
            ShortcutEventArgs imageArgs = new ShortcutEventArgs();
            imageArgs.ShortcutName = this.TitleHost.ShortcutsPrefix + "_title_set_image_property";
            imageArgs.SetValue("playlist_index", index);
            imageArgs.SetValue("image_number", imageControl.Index);
            imageArgs.SetValue("property", "FillFilename");
            imageArgs.SetValue("value", imageControl.Image.Filename);
            if (!string.IsNullOrEmpty(imageControl.Image.Tag))
            {
                imageArgs.SetValue("tag", imageControl.Image.Tag);
            }

            Shortcuts.GetShortcuts().TriggerShortcut(imageArgs.ShortcutName, imageArgs);

            this.AttachDataLinkHandlers();
            this.UpdatePreview();
        }

        /// <summary>
        /// Sends the image's fill mode as "ImageStretch", then rebuilds DataLink tracking and
        /// redraws, in the same order as OnImageUpdated.
        /// </summary>
        private void OnImageFillUpdated(object sender, EventArgs e)
        {
            ImageControl imageControl = sender as ImageControl;
            if (imageControl == null)
            {
                return;
            }

            int index = this.TitleHost.GetItemIndex(this);
            ShortcutEventArgs imageArgs = new ShortcutEventArgs();
            imageArgs.ShortcutName = this.TitleHost.ShortcutsPrefix + "_title_set_image_property";
            imageArgs.SetValue("playlist_index", index);
            imageArgs.SetValue("image_number", imageControl.Index);
            imageArgs.SetValue("property", "ImageStretch");
            // Stretch is sent as Fill and show all image as Uniform; every other fill mode is sent
            // as UniformToFill.
            if (imageControl.Image.FillMode == Processing.Text.CLR.Image.fill_mode.IMAGE_FILL_MODE_STRETCH)
            {
                imageArgs.SetValue("value", "Fill");
            }
            else if (imageControl.Image.FillMode == Processing.Text.CLR.Image.fill_mode.IMAGE_FILL_MODE_SHOW_ALL_IMAGE)
            {
                imageArgs.SetValue("value", "Uniform");
            }
            else
            {
                imageArgs.SetValue("value", "UniformToFill");
            }

            if (imageControl.Tag != null)
            {
                imageArgs.SetValue("tag", imageControl.Tag.ToString());
            }

            Shortcuts.GetShortcuts().TriggerShortcut(imageArgs.ShortcutName, imageArgs);

            this.AttachDataLinkHandlers();
            this.UpdatePreview();
        }

        /// <summary>
        /// Sends the image's IsClickable flag as "True" or "False" and redraws. DataLink tracking
        /// is not rebuilt, because the filename is unchanged.
        /// </summary>
        private void OnImageClickagleUpdated(object sender, EventArgs e)
        {
            ImageControl imageControl = sender as ImageControl;
            if (imageControl == null)
            {
                return;
            }

            int index = this.TitleHost.GetItemIndex(this);
            ShortcutEventArgs imageArgs = new ShortcutEventArgs();
            imageArgs.ShortcutName = this.TitleHost.ShortcutsPrefix + "_title_set_image_property";
            imageArgs.SetValue("playlist_index", index);
            imageArgs.SetValue("image_number", imageControl.Index);
            imageArgs.SetValue("property", "IsClickable");
            imageArgs.SetValue("value", imageControl.Image.IsClickable.ToString());
            if (imageControl.Tag != null)
            {
                imageArgs.SetValue("tag", imageControl.Tag.ToString());
            }

            Shortcuts.GetShortcuts().TriggerShortcut(imageArgs.ShortcutName, imageArgs);

            this.UpdatePreview();
        }

        /// <summary>
        /// Sends the line's new text as the "Text" property when a host with a shortcut prefix is
        /// present. The preview is redrawn either way, so local edits show even without a host.
        /// </summary>
        private void OnTextUpdated(object sender, RoutedEventArgs e)
        {
            TextControl textControl = sender as TextControl;
            if (textControl != null && this.TitleHost != null && textControl.TextLine != null
                && !string.IsNullOrEmpty(this.TitleHost.ShortcutsPrefix))
            {
                int index = this.TitleHost.GetItemIndex(this);
                ShortcutEventArgs textArgs = new ShortcutEventArgs();
                textArgs.ShortcutName = this.TitleHost.ShortcutsPrefix + "_title_set_line_property";
                textArgs.SetValue("playlist_index", index);
                textArgs.SetValue("line_number", textControl.TextLine.Index);
                textArgs.SetValue("property", "Text");
                textArgs.SetValue("value", textControl.TextLine.Text);
                if (textControl.Tag != null)
                {
                    textArgs.SetValue("tag", textControl.Tag.ToString());
                }

                Shortcuts.GetShortcuts().TriggerShortcut(textArgs.ShortcutName, textArgs);
            }

            this.UpdatePreview();
        }

        /// <summary>
        /// Sends the control's current Width, as a string, as the "Width" property, then redraws.
        /// After a selection this handler is subscribed twice for the selected line, so it can run
        /// twice for one change.
        /// </summary>
        private void OnWidthUpdated(object sender, RoutedEventArgs e)
        {
            TextControl textControl = sender as TextControl;
            if (textControl != null && this.TitleHost != null && textControl.TextLine != null
                && !string.IsNullOrEmpty(this.TitleHost.ShortcutsPrefix))
            {
                int index = this.TitleHost.GetItemIndex(this);
                ShortcutEventArgs widthArgs = new ShortcutEventArgs();
                widthArgs.ShortcutName = this.TitleHost.ShortcutsPrefix + "_title_set_line_property";
                widthArgs.SetValue("playlist_index", index);
                widthArgs.SetValue("line_number", textControl.TextLine.Index);
                widthArgs.SetValue("property", "Width");
                widthArgs.SetValue("value", textControl.Width.ToString());
                if (textControl.Tag != null)
                {
                    widthArgs.SetValue("tag", textControl.Tag.ToString());
                }

                Shortcuts.GetShortcuts().TriggerShortcut(widthArgs.ShortcutName, widthArgs);
            }

            this.UpdatePreview();
        }

        /// <summary>
        /// Sends a template's ImageStretch only when its fill has changed and a host with a prefix
        /// exists. Nothing is redrawn here.
        /// </summary>
        private void OnUpdateTemplate(object sender, RoutedEventArgs e)
        {
            CGPath template = sender as CGPath;
            if (template != null)
            {
                if (template.FillChanged && this.TitleHost != null
                    && !string.IsNullOrEmpty(this.TitleHost.ShortcutsPrefix))
                {
                    int index = this.TitleHost.GetItemIndex(this);
                    ShortcutEventArgs templateArgs = new ShortcutEventArgs();
                    templateArgs.ShortcutName = this.TitleHost.ShortcutsPrefix + "_title_set_image_property";
                    templateArgs.SetValue("playlist_index", index);
                    templateArgs.SetValue("image_number", template.Index);
                    templateArgs.SetValue("property", "ImageStretch");
                    templateArgs.SetValue("value", template.ImageStretch.ToString());
                    if (template.Tag != null)
                    {
                        templateArgs.SetValue("tag", template.Tag.ToString());
                    }

                    Shortcuts.GetShortcuts().TriggerShortcut(templateArgs.ShortcutName, templateArgs);
                }
            }
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            // The two offset changes cancel out, so the popup keeps its offset; the change is what
            // makes it recompute its position after the window moves.
            if (this.PresetsPopup != null && this.PresetsPopup.IsOpen)
            {
                // Need to jiggle the popup to trigger an update to its location
                this.PresetsPopup.HorizontalOffset += 1d;
                this.PresetsPopup.HorizontalOffset -= 1d;
            }

            base.OnLocationChanged(e);
        }

        /// <summary>
        /// When true, FontComboChanged ignores combo changes. It starts false and nothing in this
        /// window sets it.
        /// </summary>
        bool ignoreFontCombo = false;
        /// <summary>
        /// Sets StyleFontFamily to the chosen font's GDIName. That runs Properties_Changed, which
        /// updates the selected line and sends the family to the host. A selection that is not a
        /// MappedFont is ignored.
        /// </summary>
        private void FontComboChanged(object sender, RoutedEventArgs args)
        {
            // Changes the font of the selected text line
            if (this.ignoreFontCombo)
            {
                return;
            }

            ComboBox combBox = (ComboBox)sender;
            if (combBox.SelectedValue != null)
            {
                MappedFont myMappedFont = combBox.SelectedValue as MappedFont;
                if (myMappedFont != null)
                {
                    this.StyleFontFamily = myMappedFont.GDIName;
                }
            }
        }

        /// <summary>
        /// Applies the slider's value to the selected line once editing finishes. The value is
        /// clamped to between 6 and 999 (for example, 1500 becomes 999), set on both the control
        /// and the model line, and sent as "FontSize". The tag comes from the slider, not from the
        /// line. The preview is redrawn even when nothing is selected.
        /// </summary>
        private void FontSize_FinishedEditing(object sender, TextSliderFinishedEditingEventArgs textSliderFinishedEditingEventArgs)
        {
            // Changes the font size of the selected text line
            TextSlider senderSlider = sender as TextSlider;
            if (senderSlider != null)
            {
                if (this.SelectedCGText != null)
                {
                    this.SelectedCGText.FontSize = Math.Max(6, Math.Min(999, senderSlider.Value));
                    this.SelectedCGText.TextLine.FontSize = this.SelectedCGText.FontSize;

                    if (this.TitleHost != null && !string.IsNullOrEmpty(this.TitleHost.ShortcutsPrefix)
                        && this.SelectedCGText.TextLine != null)
                    {
                        int index = this.TitleHost.GetItemIndex(this);
                        ShortcutEventArgs mySelectedCGTextStyleFontSizeArgs = new ShortcutEventArgs();
                        mySelectedCGTextStyleFontSizeArgs.ShortcutName = this.TitleHost.ShortcutsPrefix + "_title_set_line_property";
                        mySelectedCGTextStyleFontSizeArgs.SetValue("playlist_index", index);
                        mySelectedCGTextStyleFontSizeArgs.SetValue("line_number", this.SelectedCGText.TextLine.Index);
                        mySelectedCGTextStyleFontSizeArgs.SetValue("property", "FontSize");
                        mySelectedCGTextStyleFontSizeArgs.SetValue("value", this.SelectedCGText.FontSize.ToString());
                        if (senderSlider.Tag != null)
                        {
                            mySelectedCGTextStyleFontSizeArgs.SetValue("tag", senderSlider.Tag.ToString());
                        }

                        Shortcuts.GetShortcuts().TriggerShortcut(mySelectedCGTextStyleFontSizeArgs.ShortcutName, mySelectedCGTextStyleFontSizeArgs);
                    }
                }
            }

            this.UpdatePreview();
        }

        private void OnTitleExportClicked(object sender, RoutedEventArgs e)
        {
            this.ExportTitle();
        }

        private void OnSaveAndCloneClicked(object sender, RoutedEventArgs e)
        {
            SaveAndClone();
        }

        /// <summary>
        /// Duplication is left entirely to the host; without a host, the button and Ctrl+Shift+S do
        /// nothing.
        /// </summary>
        private void SaveAndClone()
        {
            if (this.TitleHost != null)
            {
                this.TitleHost.DuplicateTitle(this);
            }
        }

        private void OnNextTitle(object sender, RoutedEventArgs e)
        {
            NextTitle();
        }

        private void OnPreviousTitle(object sender, RoutedEventArgs e)
        {
            PreviousTitle();
        }

        /// <summary>
        /// Paging is done by the host, which decides what the next or previous title is; without a
        /// host, these do nothing.
        /// </summary>
        private void NextTitle()
        {
            if (this.TitleHost != null)
            {
                this.TitleHost.NextTitle(this);
            }
        }

        private void PreviousTitle()
        {
            if (this.TitleHost != null)
            {
                this.TitleHost.PreviousTitle(this);
            }
        }

        /// <summary>
        /// Asks where to export and lets the host write the file. The extension depends on
        /// IsAnimated. Example: Filename "lower.cgxml" on an animated title suggests
        /// "lower.livegfx" with the filter "Animated CG Files (*.livegfx)|*.livegfx". An empty or
        /// whitespace name becomes "Untitled" with the chosen extension.
        /// </summary>
        private void ExportTitle()
        {
            if (this.TitleHost == null)
            {
                return;
            }

            string fileType = _isAnimated ? "Animated CG Files" : "CG Files";
            string ext = _isAnimated ? "livegfx" : "cgxml";

            string name = System.IO.Path.GetFileName(Filename);

            if (String.IsNullOrWhiteSpace(name))
            {
                name = "Untitled";
            }

            name = System.IO.Path.ChangeExtension(name, ext);

            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            dialog.DefaultExt = ext;
            dialog.Filter = string.Format("{0} (*.{1})|*.{1}", fileType, ext);
            dialog.Title = LocalizedString.GetStringResource("TitleExport");
            dialog.FileName = name;
            dialog.CheckFileExists = false;
            dialog.OverwritePrompt = true;
            dialog.InitialDirectory = _lastExportDir;
            // The host is called only when the dialog returns OK; the overwrite prompt is shown
            // before that.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                TitleHost.ExportTitle(this, dialog.FileName);
            }
        }

        /// <summary>
        /// The host's editor request is turned back into a call to the host's UpdateEditor with
        /// this window.
        /// </summary>
        private void OnUpdateEditorRequest(object sender, EventArgs e)
        {
            if (m_TitleHost == null)
            {
                return;
            }

            m_TitleHost.UpdateEditor(this);
        }

        #region ITitleEditor Members

        /// <summary>
        /// These explicit ITitleEditor members pass straight through to the Window's own event,
        /// position, size, owner, Show and Close, so the host can drive the window through the
        /// interface.
        /// </summary>
        event EventHandler ITitleEditor.Closed
        {
            add { this.Closed += value; }
            remove { this.Closed -= value; }
        }

        double ITitleEditor.Top
        {
            get { return this.Top; }
            set { this.Top = value; }
        }

        double ITitleEditor.Left
        {
            get { return this.Left; }
            set { this.Left = value; }
        }

        double ITitleEditor.Width
        {
            get { return this.Width; }
            set { this.Width = value; }
        }

        double ITitleEditor.Height
        {
            get { return this.Height; }
            set { this.Height = value; }
        }

        Window ITitleEditor.Owner
        {
            get { return this.Owner; }
            set { this.Owner = value; }
        }

        void ITitleEditor.Show()
        {
            this.Show();
        }

        void ITitleEditor.Close()
        {
            this.Close();
        }

        #endregion

        /// <summary>
        /// Opens a single-selection file browser and asks the host to load the chosen file into
        /// this editor. Errors are posted to the notification system, and a title loads only when
        /// exactly one asset comes back. The RequestClose handler that returns focus to the main
        /// window is added to the static XDFileBrowserController event.
        /// </summary>
        private void OnLoadButtonClicked(object sender, RoutedEventArgs e)
        {
            if (this.m_TitleHost == null)
            {
                return;
            }

            Window mainWindow = Application.Current.MainWindow;
            XDFileBrowserController fileBrowser = new XDFileBrowserController();
            XDFileBrowserController.RequestClose += (s, o) =>
            {
                Application.Current.MainWindow.Focus();
            };
            fileBrowser.FileBrowserFinished += (s, ee) =>
            {
                if (!string.IsNullOrEmpty(ee.Error))
                {
                    Components.UI.Config.NotificationSystem.Instance.AddMessage("Unhandled Filebrowser Exception: " + ee.Error, Components.UI.Config.PriorityLevel.Error, false, false);
                }

                if (ee.ListOfAssets.Count() == 1)
                {
                    this.m_TitleHost.Load(this, ee.ListOfAssets.FirstOrDefault().Filename);
                }
            };
            // With animated titles supported, the browser shows Titles; otherwise it shows LnkXML
            // files.
            if (_supportsAnimatedTitles)
            {
                fileBrowser.OpenFileBrowser(mainWindow, System.Windows.Controls.SelectionMode.Single, Components.UI.Config.DirectoryProperties.ShortcutType.Titles, Components.UI.Config.DirectoryProperties.ShortcutType.Titles);
            }
            else
            {
                fileBrowser.OpenFileBrowser(mainWindow, System.Windows.Controls.SelectionMode.Single, Components.UI.Config.DirectoryProperties.ShortcutType.LnkXML, Components.UI.Config.DirectoryProperties.ShortcutType.LnkXML);
            }
        }

        /// <summary>
        /// Clearing is refused unless the host still reports it available, because the button's
        /// visibility may be out of date.
        /// </summary>
        private void OnClearButtonClicked(object sender, RoutedEventArgs e)
        {
            if (this.m_TitleHost == null || !this.m_TitleHost.IsClearAvailable(this))
            {
                return;
            }

            this.m_TitleHost.Clear(this);
        }

        #endregion
        #endregion
    }
}

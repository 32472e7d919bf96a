/*
 * Hosts an editor for one title: a Preview renderer draws the title into PreviewImage, and
 * ChangePage lays one ImageControl per preview image and one TextControl per text line on
 * PreviewCanvas, which UpdatePreview keeps sized and placed from each model's Rect after every
 * redraw. Selecting a line, by click or by focus, copies its style into the Style* dependency
 * properties. Later changes to those properties flow back through Properties_Changed into the
 * selected line and, when the TitleHost has a shortcut prefix, go out as
 * "_title_set_line_property" shortcuts keyed by playlist index and line number. Keyboard handlers
 * nudge lines, change leading, move the selection and open the line's input popup. ChangePage runs
 * first from OnLoaded and again on each Filename change; it also snapshots the datalink values of
 * '%' image names, which OnDataLinkChanged compares against to decide whether to redraw.
 */
using FrameWork.Communication4.CLR;
using FrameWork.Data.DataLink;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video;
using Components.UI.CG.GDI;
using Components.UI.Controls;
using Components.UI.VideoControls;
using Components.UI.VideoControls.CG;
using Components.UI.Styles;
using Components.UI.Shortcuts;
using Processing.Text.CLR;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Components.UI.Config;
using Components.UI.FileBrowsers;
using FileBrowserHelper = Components.UI.FileBrowsers.FileBrowserHelper;
using FrameWork.Versions.CLR;
using Google.ProtocolBuffers.Collections;

namespace Components.UI.CG
{
    /// <summary>
    /// Editor control for a title and its preview.
    /// </summary>
    public partial class TitleEditControl : UserControl, ITitleEditor, IHasDatalink
    {
        #region private members

        /// <summary>
        /// Lower bound for any font size written to a line; the selection handlers,
        /// Properties_Changed and FontSize_FinishedEditing all clamp with Math.Max(MinFont,
        /// Math.Min(MaxFont, value)), so 3 becomes 6 and 1200 becomes 999.
        /// </summary>
        private const double MinFont = 6;
        private const double MaxFont = 999;

        /// <summary>
        /// Readonly, so this single renderer lives as long as the control; its Images and Lines are
        /// the models that ChangePage wraps in canvas controls, and its ImageSource feeds
        /// PreviewImage.
        /// </summary>
        readonly Preview m_preview = new Preview(854, 480);
        /// <summary>
        /// Maps a datalink key, spelled as stored in the datalink list, to the value it had when
        /// AttachDataLinkHandlers last ran; OnDataLinkChanged compares current values against this
        /// snapshot. Every read and write happens inside a lock on m_imageKeyNamesLockObject.
        /// </summary>
        Dictionary<string, string> m_imageKeyNamesList = new Dictionary<string, string>();
        private object m_imageKeyNamesLockObject = new object();
        /// <summary>
        /// Font list from FontHandler, bound to Font_Combobox once in the constructor.
        /// </summary>
        ObservableCollection<MappedFont> allfonts;

        /// <summary>
        /// Datalink settings state; callers Sync it before reading GetData().DatabaseList so the
        /// key/value list is current.
        /// </summary>
        StateData<settings.Builder> m_dlState;
        /// <summary>
        /// When true, FontComboChanged ignores combo selection changes instead of pushing them into
        /// StyleFontFamily.
        /// </summary>
        bool ignoreFontCombo = false;

        private ITitleHost m_TitleHost;
        /// <summary>
        /// True from construction until ChangePage has applied the playlist item's state;
        /// LayerMenuClicked ignores clicks while it is set, and OnUpdatePreviewRequest raises it
        /// again around ApplyXml.
        /// </summary>
        bool loadingState = true;
        string _lastExportDir = string.Empty;
        bool _isAnimated = false;
        /// <summary>
        /// Set while a newly selected line's style is being copied into the Style* properties, so
        /// that Properties_Changed skips writing those same values back into the line and
        /// broadcasting them; cleared once the copy is done.
        /// </summary>
        bool newselection = false;
        
        #endregion

        #region class PInvoke
        /// <summary>
        /// Win32 keyboard translation from a virtual key plus keyboard state into Unicode text
        /// written to pwszBuff.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int ToUnicode(uint wVirtKey, uint wScanCode,
	    byte[] lpKeyState, [Out] [MarshalAs(UnmanagedType.LPWStr, SizeConst=1)]
	    StringBuilder pwszBuff, int cchBuff, uint wFlags);       
      
        /// <summary>
        /// Translation modes for MapVirtualKey; IsPrintableChar uses MAPVK_VK_TO_CHAR.
        /// </summary>
        public enum MapType : uint
        {
            MAPVK_VK_TO_VSC = 0x0,
            MAPVK_VSC_TO_VK = 0x1,
            MAPVK_VK_TO_CHAR = 0x2,
            MAPVK_VSC_TO_VK_EX = 0x3,
        }

        /// <summary>
        /// With MAPVK_VK_TO_CHAR this returns the unshifted character for a virtual key, or 0 when
        /// the key produces no character.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern uint MapVirtualKey(uint uCode, MapType uMapType);

        /// <summary>
        /// Fills the caller's byte array with the current up/down state of each virtual key.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetKeyboardState(byte[] lpKeyState);

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Holds the playlist item being edited; the code reads it as an FBBinDataItem for its
        /// ExtraData state XML, IsAnimated flag and LayerStates.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CurrentPlaylistItemProperty =
            DependencyProperty.Register("CurrentPlaylistItem", typeof(object), typeof(TitleEditControl), new PropertyMetadata(null));

        /// <summary>
        /// A change runs OnFilenameChanged, which rebuilds the canvas through ChangePage only after
        /// the first load has happened.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FilenameProperty =
            DependencyProperty.Register("Filename", typeof(string), typeof(TitleEditControl), new UIPropertyMetadata(string.Empty, OnFilenameChanged));

        public static readonly System.Windows.DependencyProperty TitleBarTextProperty =
            DependencyProperty.Register("TitleBarText", typeof(string), typeof(TitleEditControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// The Style* properties share Properties_Changed, so any change to them, from the toolbar
        /// or from selection, ends in a preview redraw; defaults are Arial, 72 and false for the
        /// flags.
        /// </summary>
        public static readonly System.Windows.DependencyProperty StyleFontFamilyProperty =
            DependencyProperty.Register("StyleFontFamily", typeof(string), typeof(TitleEditControl), new UIPropertyMetadata("Arial", Properties_Changed));
        public static readonly System.Windows.DependencyProperty StyleFontSizeProperty =
            DependencyProperty.Register("StyleFontSize", typeof(double), typeof(TitleEditControl), new UIPropertyMetadata((double)72, Properties_Changed));
        public static readonly System.Windows.DependencyProperty StyleItalicProperty =
            DependencyProperty.Register("StyleItalic", typeof(bool), typeof(TitleEditControl), new UIPropertyMetadata(false, Properties_Changed));
        public static readonly System.Windows.DependencyProperty StyleBoldProperty =
            DependencyProperty.Register("StyleBold", typeof(bool), typeof(TitleEditControl), new UIPropertyMetadata(false, Properties_Changed));
        public static readonly System.Windows.DependencyProperty StyleUnderlineProperty =
            DependencyProperty.Register("StyleUnderline", typeof(bool), typeof(TitleEditControl), new UIPropertyMetadata(false, Properties_Changed));
        public static readonly System.Windows.DependencyProperty StyleAllCapsProperty =
            DependencyProperty.Register("StyleAllCaps", typeof(bool), typeof(TitleEditControl), new UIPropertyMetadata(false, Properties_Changed));
        /// <summary>
        /// Set by ChangePage to the layers of the item's last layer state, and reset to null at the
        /// start of every page change.
        /// </summary>
        public static readonly System.Windows.DependencyProperty LayersProperty =
            DependencyProperty.Register("Layers", typeof(ObservableCollection<CgLayer>), typeof(TitleEditControl), new PropertyMetadata(null));

        /// <summary>
        /// True only while a text line is selected; ChangePage and clicks on a CGPath turn it off.
        /// </summary>
        public static readonly System.Windows.DependencyProperty TextControlEnableProperty =
            DependencyProperty.Register("TextControlEnable", typeof(bool), typeof(TitleEditControl), new UIPropertyMetadata(false));

        #endregion

        #region ITitleEditor
        /// <summary>
        /// Explicit ITitleEditor members forward to the FrameworkElement Width and Height, so the
        /// host sizes the control itself.
        /// </summary>
        double ITitleEditor.Width { get { return base.Width; } set { base.Width = value; } }
        double ITitleEditor.Height { get { return base.Height; } set { base.Height = value; } }

        #endregion

        #region constructor
        /// <summary>
        /// Creates the datalink state before InitializeComponent; UseDataLink starts false, and
        /// ChangePage copies it into each TextControl it creates, so it must be set before a page
        /// is built to take effect.
        /// </summary>
        public TitleEditControl()
        {
            m_dlState = new VmStateData<settings.Builder>("DataLink.settings", new DataLinkCallback(this));
            OpenedPlaying = false;
            UseDataLink = false;
            this.InitializeComponent();
            
            // Named XAML elements exist only after InitializeComponent, so the preview image is
            // bound here rather than earlier.
            this.PreviewImage.Source = m_preview.ImageSource;

            allfonts = FontHandler.Instance.FontCollection();
            this.Font_Combobox.ItemsSource = allfonts;
        }
        #endregion


        /// <summary>
        /// Tears the editor down: the datalink snapshot is cleared so datalink callbacks stop
        /// redrawing, the selection is dropped, and handlers are removed from the canvas children
        /// before the children themselves are cleared, because RemoveKeydown finds them by walking
        /// the canvas's visual tree.
        /// </summary>
        public void CleanUpClose()
        {
            DetachDataLinkHandlers();
            DeselectAll();
            this.LayersMenuHeader.ItemsSource = null;
            if (m_preview != null && this.PreviewCanvas != null)
            {
                RemoveKeydown(this.PreviewCanvas);
                this.PreviewCanvas.Children.Clear();
            }

        }

        /// <summary>
        /// Set by ChangePage from the playlist item; ExportTitle uses it to choose between the
        /// animated and the plain title file type.
        /// </summary>
        public bool IsAnimated
        {
            get { return _isAnimated; }
            set { _isAnimated = value; }
        }

        /// <summary>
        /// Shared change callback for the Style* properties. It writes the new value into the
        /// selected line only when a line with a TextLine is selected and no selection copy is
        /// under way, broadcasts most properties as shortcuts when the host has a prefix, and then
        /// always redraws the preview. Font size is clamped and written without a shortcut;
        /// FontSize_FinishedEditing sends that one.
        /// </summary>
        private static void Properties_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TitleEditControl control = (TitleEditControl)sender;

            if (control != null)
            {
                if(control.newselection == false && control.SelectedCGText != null && control.SelectedCGText.TextLine != null)
                {
                    ITitleHost titleHost = control.TitleHost;
                    string shortcutprefix = string.Empty;
                    // Stays -1 without a host, but every broadcast below also requires a host, so
                    // -1 is never sent.
                    int index = -1;
                    if (titleHost != null)
                    {
                        shortcutprefix = titleHost.ShortcutsPrefix;
                        index = titleHost.GetItemIndex(control);
                    }

                    switch (e.Property.Name)
                    {
                        case "StyleFontFamily":
                            // The control receives a WPF FontFamily while the model line stores
                            // the plain name; the shortcut value is the control's FontFamily as
                            // text.
                            control.SelectedCGText.FontFamily = new FontFamily(e.NewValue.ToString());
                            control.SelectedCGText.TextLine.FontFamily = e.NewValue.ToString();
                            if (titleHost != null && !string.IsNullOrEmpty(shortcutprefix))
                            {
                                ShortcutEventArgs args = new ShortcutEventArgs();
                                args.ShortcutName = shortcutprefix + "_title_set_line_property";
                                args.SetValue("playlist_index", index);
                                args.SetValue("line_number", control.SelectedCGText.TextLine.Index);
                                args.SetValue("property", "FontFamily");
                                args.SetValue("value", control.SelectedCGText.FontFamily.ToString());
                                if (control.SelectedCGText.Tag != null)
                                    args.SetValue("tag", control.SelectedCGText.Tag.ToString());
                                Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
                            }
                            break;
                        case "StyleFontSize":
                            // Clamps before storing, so a value of 1200 lands on the line as 999
                            // and 2 lands as 6.
                            control.SelectedCGText.TextLine.FontSize = Math.Max(MinFont, Math.Min(MaxFont, (double)e.NewValue));
                            break;
                        case "StyleItalic":
                            // The bool is mirrored into a local so the shortcut can send "Italic"
                            // or "Normal" rather than True or False.
                            bool italic = false;
                            if ((bool)e.NewValue)
                            {
                                italic = true;
                                control.SelectedCGText.TextLine.Italic = true;
                            }
                            else
                                control.SelectedCGText.TextLine.Italic = false;
                            if (titleHost != null && !string.IsNullOrEmpty(shortcutprefix))
                            {
                                ShortcutEventArgs args = new ShortcutEventArgs();
                                args.ShortcutName = shortcutprefix + "_title_set_line_property";
                                args.SetValue("playlist_index", index);
                                args.SetValue("line_number", control.SelectedCGText.TextLine.Index);
                                args.SetValue("property", "FontStyle");
                                if (italic)
                                    args.SetValue("value", "Italic");
                                else
                                    args.SetValue("value", "Normal");
                                if (control.SelectedCGText.Tag != null)
                                    args.SetValue("tag", control.SelectedCGText.Tag.ToString());
                                Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
                            }
                            break;
                        case "StyleBold":
                            // Bold is broadcast as "FontWeight" with "Bold" or "Normal", matching
                            // the italic case above.
                            bool bold = false;
                            if ((bool)e.NewValue)
                            {
                                control.SelectedCGText.TextLine.Bold = true;
                                bold = true;
                            }
                            else
                                control.SelectedCGText.TextLine.Bold = false;

                            if (titleHost != null && !string.IsNullOrEmpty(shortcutprefix))
                            {
                                ShortcutEventArgs args = new ShortcutEventArgs();
                                args.ShortcutName = shortcutprefix + "_title_set_line_property";
                                args.SetValue("playlist_index", index);
                                args.SetValue("line_number", control.SelectedCGText.TextLine.Index);
                                args.SetValue("property", "FontWeight");
                                if (bold)
                                    args.SetValue("value", "Bold");
                                else
                                    args.SetValue("value", "Normal");
                                if (control.SelectedCGText.Tag != null)
                                    args.SetValue("tag", control.SelectedCGText.Tag.ToString());
                                Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
                            }
                            break;
                        case "StyleUnderline":
                            // Underline and AllCaps are broadcast as the bool's text, "True" or
                            // "False", read back from the line after it is set.
                            control.SelectedCGText.TextLine.Underline = (bool)e.NewValue;
                            if (titleHost != null && !string.IsNullOrEmpty(shortcutprefix))
                            {
                                ShortcutEventArgs args = new ShortcutEventArgs();
                                args.ShortcutName = shortcutprefix + "_title_set_line_property";
                                args.SetValue("playlist_index", index);
                                args.SetValue("line_number", control.SelectedCGText.TextLine.Index);
                                args.SetValue("property", "FontUnderline");
                                args.SetValue("value", control.SelectedCGText.TextLine.Underline.ToString());
                                if (control.SelectedCGText.Tag != null)
                                    args.SetValue("tag", control.SelectedCGText.Tag.ToString());
                                Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
                            }
                            break;
                        case "StyleAllCaps":
                            control.SelectedCGText.TextLine.AllCaps = (bool)e.NewValue;
                            if (titleHost != null && !string.IsNullOrEmpty(shortcutprefix))
                            {
                                ShortcutEventArgs args = new ShortcutEventArgs();
                                args.ShortcutName = shortcutprefix + "_title_set_line_property";
                                args.SetValue("playlist_index", index);
                                args.SetValue("line_number", control.SelectedCGText.TextLine.Index);
                                args.SetValue("property", "AllCaps");
                                args.SetValue("value", control.SelectedCGText.TextLine.AllCaps.ToString());
                                if (control.SelectedCGText.Tag != null)
                                    args.SetValue("tag", control.SelectedCGText.Tag.ToString());
                                Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
                            }
                            break;
                        default:
                            break;
                    }
                }
                // Redraws even when nothing was written back, for example during a selection copy,
                // so the preview and control placement stay current.
                control.UpdatePreview();
            }
            return;
        }

        /// <summary>
        /// Rerenders the title, then walks the canvas children and syncs each TextControl and
        /// ImageControl with its model: disabled models are hidden, and each control takes the
        /// width, height, left and top of the model's Rect. Children of any other type are left as
        /// they are. The host is asked to refresh the window title last.
        /// </summary>
        private void UpdatePreview()
        {
            if (m_preview == null)
                return;
           
            m_preview.Redraw();
            // Reassigned after each Redraw so PreviewImage shows whatever ImageSource the renderer
            // holds now.
            this.PreviewImage.Source = m_preview.ImageSource;
         
            if(PreviewCanvas != null)
            {
                foreach (UIElement element in PreviewCanvas.Children)
                {
                    if (element is TextControl)
                    {
                        TextControl tControl = element as TextControl;
                        if (tControl != null && tControl.TextLine != null)
                        {
                            // Hidden rather than Collapsed, so a disabled line keeps its control
                            // on the canvas and reappears in place when re-enabled.
                            tControl.Visibility = tControl.TextLine.Enabled ? Visibility.Visible : Visibility.Hidden;
                            tControl.Width = tControl.TextLine.Rect.Width;
                            tControl.Height = tControl.TextLine.Rect.Height;
                            Canvas.SetLeft(tControl, tControl.TextLine.Rect.Left);
                            Canvas.SetTop(tControl, tControl.TextLine.Rect.Top);
                        }
                    }
                    else if (element is ImageControl)
                    {
                        ImageControl iControl = element as ImageControl;
                        if (iControl != null && iControl.Image != null)
                        {
                            iControl.Visibility = iControl.Image.Enabled ? Visibility.Visible : Visibility.Hidden;
                            iControl.Width = iControl.Image.Rect.Width;
                            iControl.Height = iControl.Image.Rect.Height;
                            Canvas.SetLeft(iControl, iControl.Image.Rect.Left);
                            Canvas.SetTop(iControl, iControl.Image.Rect.Top);
                        }
                    }
                }
            }

            if (TitleHost != null)
                TitleHost.SetWindowTitle(this);
        }

        #region Event Handlers

        /// <summary>
        /// Undoes what the selection handlers set up: clears the Selected flag and removes the
        /// WidthUpdated handler they attached, so switching selections does not stack handlers on
        /// the old control.
        /// </summary>
        private void DeselectAll()
        {
            if (this.SelectedCGText != null)
            {
                this.SelectedCGText.Selected = false;
                this.SelectedCGText.WidthUpdated -= new RoutedEventHandler(OnWidthUpdated);
            }
            this.SelectedCGText = null;
        }

        /// <summary>
        /// Fits the checkerboard to the largest 16:9 box inside the viewbox. For a 1000x400 area
        /// the ratio 2.5 exceeds 16:9, so height stays 400 and width becomes 711.1; for 800x600 the
        /// width stays 800 and height becomes 450. Zero or NaN sizes return first so the ratio
        /// never divides by zero.
        /// </summary>
        private void CheckerboardBackground_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (double.IsNaN(ViewBox_LetterboxFill.ActualWidth) || double.IsNaN(ViewBox_LetterboxFill.ActualHeight)
                || ViewBox_LetterboxFill.ActualWidth == 0 || ViewBox_LetterboxFill.ActualHeight == 0)
                return;

            double width = ViewBox_LetterboxFill.ActualWidth;
            double height = ViewBox_LetterboxFill.ActualHeight;

            //Keep the background at 16:9 inside the available area.
            if (width / height > (16.0 / 9.0))
            {
                CheckerboardBackground.Height = height;
                CheckerboardBackground.Width = height * (16.0 / 9.0);
                return;
            }
            CheckerboardBackground.Width = width;
            CheckerboardBackground.Height = width * (9.0 / 16.0);
        }

        /// <summary>
        /// A chosen font reaches the selected line only by way of StyleFontFamily and
        /// Properties_Changed; a null or non-MappedFont selection changes nothing.
        /// </summary>
        private void FontComboChanged(object sender, RoutedEventArgs args)
        {
            if (ignoreFontCombo)
                return;

            ComboBox combo = (ComboBox)sender;
            if (combo.SelectedValue != null)
            {
                MappedFont font = combo.SelectedValue as MappedFont;
                if (font != null)
                    StyleFontFamily = font.GDIName;
            }
        }

        #region OnKeyDown Handles keyboard input for this
        /// <summary>
        /// Window-level key routing, checked in order: ignored while the font size slider holds the
        /// mouse or the key comes from the presets panel; Alt+arrows nudge the selected line;
        /// Ctrl+Up/Down change its leading; plain keys move between lines, change title, or fall
        /// through to OnKeyDown. The Alt and Ctrl branches need a selected line and a host with a
        /// shortcut prefix.
        /// </summary>
        private void OnWindowKeyDown(object sender, KeyEventArgs e)
        {
            if (this.FontSize_TS.IsMouseCaptureWithin)
                return;

            if (e.Source != null && e.Source.GetType() == typeof(TitlePresetsPanel))
                return;

            //Keyboard shortcuts that activate regardless of where the focus is.
            if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt && this.SelectedCGText != null && TitleHost != null && !String.IsNullOrEmpty(TitleHost.ShortcutsPrefix))
            {
                // With Alt held, WPF reports Key.System in e.Key and the actual key in
                // e.SystemKey, which is why this switch reads SystemKey.
                switch (e.SystemKey)
                {
                    case Key.Down:
                        #region Nudge Down
                        {
                            // Nudges move by 1, or 5 with Shift; Down is positive y. The shortcut
                            // carries this step as "yoffset", not the line's resulting position.
                            float nudgeValue = 1;
                            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                                nudgeValue = 5.0f;
                            this.SelectedCGText.TextLine.NudgeY(nudgeValue);

                            int index = TitleHost.GetItemIndex(this);

                            ShortcutEventArgs args = new ShortcutEventArgs();
                            args.ShortcutName = TitleHost.ShortcutsPrefix + "_title_set_line_property";
                            args.SetValue("playlist_index", index);
                            args.SetValue("line_number", this.SelectedCGText.TextLine.Index);
                            args.SetValue("property", "yoffset");
                            args.SetValue("value", nudgeValue.ToString());
                            if (this.SelectedCGText.Tag != null)
                                args.SetValue("tag", this.SelectedCGText.Tag.ToString());
                            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
                        }
                        break;
                    #endregion
                    case Key.Up:
                        #region Nudge Up
                        {
                            // Up is the negative y step, -1 or -5 with Shift.
                            float nudgeValue = -1;
                            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                                nudgeValue = -5.0f;
                            this.SelectedCGText.TextLine.NudgeY(nudgeValue);

                            int index = TitleHost.GetItemIndex(this);

                            ShortcutEventArgs args = new ShortcutEventArgs();
                            args.ShortcutName = TitleHost.ShortcutsPrefix + "_title_set_line_property";
                            args.SetValue("playlist_index", index);
                            args.SetValue("line_number", this.SelectedCGText.TextLine.Index);
                            args.SetValue("property", "yoffset");
                            args.SetValue("value", nudgeValue.ToString());
                            if (this.SelectedCGText.Tag != null)
                                args.SetValue("tag", this.SelectedCGText.Tag.ToString());
                            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
                        }

                        break;
                    #endregion
                    case Key.Left:
                        #region Nudge Left
                        {
                            // Left sends a negative "xoffset" step, -1 or -5 with Shift.
                            float nudgeValue = -1;
                            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                                nudgeValue = -5.0f;
                            this.SelectedCGText.TextLine.NudgeX(nudgeValue);

                            int index = TitleHost.GetItemIndex(this);

                            ShortcutEventArgs args = new ShortcutEventArgs();
                            args.ShortcutName = TitleHost.ShortcutsPrefix + "_title_set_line_property";
                            args.SetValue("playlist_index", index);
                            args.SetValue("line_number", this.SelectedCGText.TextLine.Index);
                            args.SetValue("property", "xoffset");
                            args.SetValue("value", nudgeValue.ToString());
                            if (this.SelectedCGText.Tag != null)
                                args.SetValue("tag", this.SelectedCGText.Tag.ToString());
                            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
                        }
                        break;
                    #endregion
                    case Key.Right:
                        #region Nudge Right
                        {
                            // Right sends a positive "xoffset" step, 1 or 5 with Shift.
                            float nudgeValue = 1;
                            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                                nudgeValue = 5.0f;
                            this.SelectedCGText.TextLine.NudgeX(nudgeValue);

                            int index = TitleHost.GetItemIndex(this);

                            ShortcutEventArgs args = new ShortcutEventArgs();
                            args.ShortcutName = TitleHost.ShortcutsPrefix + "_title_set_line_property";
                            args.SetValue("playlist_index", index);
                            args.SetValue("line_number", this.SelectedCGText.TextLine.Index);
                            args.SetValue("property", "xoffset");
                            args.SetValue("value", nudgeValue.ToString());
                            if (this.SelectedCGText.Tag != null)
                                args.SetValue("tag", this.SelectedCGText.Tag.ToString());
                            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
                        }
                        break;
                        #endregion
                }
                // Any other Alt key also ends here after a redraw, so it never reaches the
                // plain-key switch below.
                this.UpdatePreview();
                return;



            }

            // Leading applies only to paragraph lines; for any other line the handler returns
            // without a redraw. Down adds 0.2, or 1.0 with Shift, and Up subtracts the same.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && this.SelectedCGText != null && TitleHost != null && !String.IsNullOrEmpty(TitleHost.ShortcutsPrefix))
            {
                switch (e.Key)
                {
                    case Key.Down:
                        #region Line Space Down
                        {
                            if (!this.SelectedCGText.TextLine.IsParagraph)
                                return;
                            double leading = (double)this.SelectedCGText.TextLine.Leading;

                            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                                leading += 1.0;
                            else
                                leading += 0.2;

                            // Leading may not go below minus the font size. With FontSize 72 and
                            // Leading -71.9, Shift+Up gives -72.9, which is clamped to -72.
                            leading = Math.Max(-this.SelectedCGText.TextLine.FontSize, leading);

                            this.SelectedCGText.TextLine.Leading = leading;

                            int index = TitleHost.GetItemIndex(this);

                            ShortcutEventArgs args = new ShortcutEventArgs();
                            args.ShortcutName = TitleHost.ShortcutsPrefix + "_title_set_line_property";
                            args.SetValue("playlist_index", index);
                            args.SetValue("line_number", this.SelectedCGText.TextLine.Index);
                            args.SetValue("property", "leading");
                            args.SetValue("value", leading.ToString());
                            if (this.SelectedCGText.Tag != null)
                                args.SetValue("tag", this.SelectedCGText.Tag.ToString());
                            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
                        }
                        break;
                    #endregion
                    case Key.Up:
                        #region Line Space Up
                        {
                            if (!this.SelectedCGText.TextLine.IsParagraph)
                                return;
                            double leading = (double)this.SelectedCGText.TextLine.Leading;

                            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                                leading -= 1.0;
                            else
                                leading -= 0.2;

                            // Same lower bound as the Down case, written as 0 minus the font size.
                            leading =  Math.Max(0.0 - this.SelectedCGText.TextLine.FontSize, leading);

                            this.SelectedCGText.TextLine.Leading = leading;

                            int index = TitleHost.GetItemIndex(this);

                            ShortcutEventArgs args = new ShortcutEventArgs();
                            args.ShortcutName = TitleHost.ShortcutsPrefix + "_title_set_line_property";
                            args.SetValue("playlist_index", index);
                            args.SetValue("line_number", this.SelectedCGText.TextLine.Index);
                            args.SetValue("property", "leading");
                            args.SetValue("value", leading.ToString());
                            if (this.SelectedCGText.Tag != null)
                                args.SetValue("tag", this.SelectedCGText.Tag.ToString());
                            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
                        }
                        break;
                    #endregion
                }
                // As in the Alt branch, any other key pressed with Control here redraws and
                // returns without reaching the switch below.
                this.UpdatePreview();
                return;
            }

            // Plain Up and Down are deliberately left unhandled, so they keep their default
            // behaviour. Unlisted keys are passed to OnKeyDown with the selected line as sender,
            // so its TextControl check passes.
            switch (e.Key)
            {
                //Left and right arrow moves between lines.
                case Key.Left:
                    e.Handled = true;
                    KeyboardSelectLine(e.Key);
                    break;
                case Key.Right:
                    e.Handled = true;
                    KeyboardSelectLine(e.Key);
                    break;
                case Key.Down:
                    //Line Space
                    break;
                case Key.Up:
                    //Line Space
                    break;
                case Key.PageUp:
                    e.Handled = true;
                    PreviousTitle();
                    break;
                case Key.PageDown:
                    e.Handled = true;
                    NextTitle();
                    break;
                default:
                    if (this.SelectedCGText != null)
                    {
                        OnKeyDown(this.SelectedCGText, e);
                    }
                    break;
            }
            return;
        }

        /// <summary>
        /// Typing on the selected line opens its input popup seeded with the typed text and the
        /// caret at position 1, after the first character. The control character checked below
        /// starts a paste instead: Unicode clipboard text is preferred, plain text is the fallback,
        /// and empty text leaves the event unhandled. Input on a line that is not selected is
        /// ignored.
        /// </summary>
        private void thechild_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextControl clickedOn = sender as TextControl;
            if (clickedOn == null)
                return;

            if (clickedOn == this.SelectedCGText)
            {
                if (e.ControlText.Length > 0 && e.ControlText[0] == '\x16')
                {
                    // clipboard
                    IDataObject iData = Clipboard.GetDataObject();

                    string personName = string.Empty;
                    if (iData.GetDataPresent(DataFormats.UnicodeText))
                    {
                        personName = (string)iData.GetData(DataFormats.UnicodeText);
                        if (personName != String.Empty)
                        {
                            e.Handled = true;
                            this.SelectedCGText.OpenInputPopup(personName, 1, false);
                            return;
                        }
                    }
                    else if (iData.GetDataPresent(DataFormats.Text))
                    {
                        personName = (string)iData.GetData(DataFormats.Text);
                        if (personName != String.Empty)
                        {
                            e.Handled = true;
                            this.SelectedCGText.OpenInputPopup(personName, 1, false);
                            return;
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

        /// <summary>
        /// Per-line key handling. Delete opens an empty popup; Backspace opens the text minus its
        /// last character with the caret at the end, so "Hello" becomes "Hell" with caret 4 and
        /// empty text stays empty with caret 0; Home and End open the full text with the caret at
        /// either end; Enter opens an empty popup with the last argument true. Ctrl+Shift+S
        /// duplicates the title, Ctrl+S alone is only marked handled, and a printable key without a
        /// handled case moves focus to the selected line.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Keys whose sender is not a TextControl are left for the editor's own handling.
            if (!(sender is TextControl)) // allow editor to handle key presses
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Delete: //Open the edit field empty
                    e.Handled = true;

                    this.SelectedCGText.OpenInputPopup("", 0, false);
                    break;

                case Key.Back://Delete a character
                    e.Handled = true; 
                    string valueback = String.Empty;
                    if (this.SelectedCGText.TextLine != null && !string.IsNullOrEmpty(this.SelectedCGText.TextLine.Text))
                        valueback = this.SelectedCGText.TextLine.Text.Remove(this.SelectedCGText.TextLine.Text.Length -1);

                    this.SelectedCGText.OpenInputPopup(valueback, valueback.Length, false);
                    break;
                case Key.Home: //Open the edit field with the cursor at the start
                    e.Handled = true;
                    this.SelectedCGText.OpenInputPopup(this.SelectedCGText.TextLine.Text, 0, false);
                    break;
                case Key.End: //Open the edit field with the cursor at the end
                    e.Handled = true;
                    this.SelectedCGText.OpenInputPopup(this.SelectedCGText.TextLine.Text, this.SelectedCGText.TextLine.Text.Length, false);
                    break;
                case Key.Left:
                        e.Handled = true;
                        KeyboardSelectLine(e.Key);
                    break;
                case Key.Right:
                        e.Handled = true;
                        KeyboardSelectLine(e.Key);
                    break;
                case Key.Enter:
                    e.Handled = true;
                    if (this.SelectedCGText != null)
                        this.SelectedCGText.OpenInputPopup(String.Empty, 0, true);
                    break;

                case Key.PageUp:
                    e.Handled = true;
                    PreviousTitle();
                    break;
                case Key.PageDown:
                    e.Handled = true;
                    NextTitle();
                    break;
                case Key.S: //Ctrl+Shift+S saves a copy of the title
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) == true || Keyboard.IsKeyDown(Key.RightCtrl) == true)
                    {
                        if (Keyboard.IsKeyDown(Key.LeftShift) == true || Keyboard.IsKeyDown(Key.RightShift) == true)
                        {
                            //Save and Copy the new title.
                            SaveAndClone();
                        }
                        e.Handled = true;
                    }
                    else
                    {// if Ctrl isn't pressed, focus on the text
                        if (this.SelectedCGText != null)
                            this.SelectedCGText.Focus();
                    }

                    break;
                case Key.Tab:
                case Key.Up:
                case Key.Down:
                              //Do not capture the key press.
                    break;
                default:
                    if (IsPrintableChar(e.Key) == true && this.SelectedCGText != null)
                        this.SelectedCGText.Focus();
                    break;
            }
        }

        /// <summary>
        /// True when the key maps to a non-control character. Key.A maps to virtual key 0x41,
        /// MapVirtualKey returns 'A', which is not a control character, so the result is true; F1
        /// maps to 0, which Char.IsControl treats as a control character, so the result is false.
        /// Any exception during the mapping gives false.
        /// </summary>
        public static bool IsPrintableChar(Key key)
        {
            try
            {
                if (Char.IsControl((char)MapVirtualKey((uint)KeyInterop.VirtualKeyFromKey(key), MapType.MAPVK_VK_TO_CHAR)) == true)
                    return false;
                else
                    return true;
            }
            catch { }
            return false;
        }


        /// <summary>
        /// Moves the selection sideways by focusing another TextControl; the GotFocus handler
        /// OnSelected then performs the actual selection. With no current selection, the first
        /// TextControl among the canvas children gets focus; ChangePage adds images before lines,
        /// so that is the first text line.
        /// </summary>
        private void KeyboardSelectLine(Key key)
        {
            Visual myVisual = this.PreviewCanvas;
            if (myVisual == null)
                return;

            if (this.SelectedCGText == null)
            {
                for (int i = 0; i != VisualTreeHelper.GetChildrenCount(myVisual); ++i)
                {
                    Visual childVisual = (Visual)VisualTreeHelper.GetChild(myVisual, i);
                    if (childVisual.GetType() == typeof(TextControl))
                    {
                        (childVisual as TextControl).Focus();
                        return;
                    }
                }
                return;
            }

            // Picks the nearest line in the pressed direction, counting only candidates whose
            // vertical offset is smaller than their horizontal one. With the selection at
            // (300,100), a line at (200,110) qualifies for Left with distance squared
            // 100²+10²=10100, while one at (250,200) is rejected because 100 is not below 50.
            TextControl closest = null;
            double selectedLeft = Canvas.GetLeft(this.SelectedCGText);
            double selectedTop = Canvas.GetTop(this.SelectedCGText);
            double closestSquared = Double.MaxValue;
            for (int i = 0; i != VisualTreeHelper.GetChildrenCount(myVisual); ++i)
            {
                Visual childVisual = (Visual)VisualTreeHelper.GetChild(myVisual, i);
                if (childVisual.GetType() == typeof(TextControl) && childVisual != this.SelectedCGText)
                {
                    TextControl childTextControl = childVisual as TextControl;

                    if (key == Key.Left)
                    {
                        double delta = (selectedLeft - Canvas.GetLeft(childTextControl));
                        // delta >= selectedLeft means the candidate's left edge is at or before 0,
                        // so such lines are never chosen with Left.
                        if (delta >= selectedLeft)
                            continue; //So far to the left it's off the screen.
                        double deltaVert = Canvas.GetTop(childTextControl) - selectedTop;
                        if (Math.Abs(deltaVert) < delta) // weighted to picking left
                        {
                            if (delta * delta + deltaVert * deltaVert < closestSquared)
                            {
                                closest = childTextControl;
                                closestSquared = delta * delta + deltaVert * deltaVert;
                            }
                        }
                    }
                    else if (key == Key.Right)
                    {
                        double delta = (Canvas.GetLeft(childTextControl) - selectedLeft);
                        // For Right only lines whose left edge lies strictly to the right of the
                        // selection count.
                        if (delta <= 0)
                            continue;
                        double deltaVert = Canvas.GetTop(childTextControl) - selectedTop;
                        if (Math.Abs(deltaVert) < delta) // weighted to picking right
                        {
                            if (delta * delta + deltaVert * deltaVert < closestSquared)
                            {
                                closest = childTextControl;
                                closestSquared = delta * delta + deltaVert * deltaVert;
                            }
                        }
                    }
                }
            }
            if (closest != null)
                closest.Focus();
        }

        #endregion



        #region CGPath and CGText updated handlers

        /// <summary>
        /// Broadcasts the image's new filename as "FillFilename", with the image's own tag when
        /// present. The datalink snapshot is then rebuilt, since the new filename may add or drop a
        /// '%' key, and the preview is redrawn.
        /// </summary>
        private void OnImageUpdated(object sender, EventArgs e)
        {
            ImageControl clickedOn = sender as ImageControl;
            if (clickedOn == null)
                return;

            int index = TitleHost.GetItemIndex(this);

            //Trigger shortcut
            ShortcutEventArgs args = new ShortcutEventArgs();
            args.ShortcutName = TitleHost.ShortcutsPrefix + "_title_set_image_property";
            args.SetValue("playlist_index", index);
            args.SetValue("image_number", clickedOn.Index);
            args.SetValue("property", "FillFilename");
            args.SetValue("value", clickedOn.Image.Filename);
            if(!string.IsNullOrEmpty(clickedOn.Image.Tag))
                args.SetValue("tag", clickedOn.Image.Tag);
            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);

            this.AttachDataLinkHandlers();
            this.UpdatePreview();
        }

        /// <summary>
        /// Broadcasts the image's fill mode as "ImageStretch", taking the tag from the control
        /// rather than from the image, then rebuilds the datalink snapshot and redraws.
        /// </summary>
        private void OnImageFillUpdated(object sender, EventArgs e)
        {
            ImageControl clickedOn = sender as ImageControl;
            if (clickedOn == null)
                return;

            int index = TitleHost.GetItemIndex(this);

            //Trigger shortcut
            ShortcutEventArgs args = new ShortcutEventArgs();
            args.ShortcutName = TitleHost.ShortcutsPrefix + "_title_set_image_property";
            args.SetValue("playlist_index", index);
            args.SetValue("image_number", clickedOn.Index);
            args.SetValue("property", "ImageStretch");
            // Fill mode names are mapped to WPF Stretch names: stretch becomes Fill, show all image
            // becomes Uniform, and any other mode becomes UniformToFill.
            if (clickedOn.Image.FillMode == Processing.Text.CLR.Image.fill_mode.IMAGE_FILL_MODE_STRETCH)
                args.SetValue("value", "Fill");
            else
                if (clickedOn.Image.FillMode == Processing.Text.CLR.Image.fill_mode.IMAGE_FILL_MODE_SHOW_ALL_IMAGE)
                    args.SetValue("value", "Uniform");
                else
                    args.SetValue("value", "UniformToFill");

            if(clickedOn.Tag != null)
                args.SetValue("tag", clickedOn.Tag.ToString());

            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);

            this.AttachDataLinkHandlers();
            this.UpdatePreview();
        }
        /// <summary>
        /// Broadcasts the image's clickable flag as "True" or "False"; unlike the other image
        /// handlers it leaves the datalink snapshot as it is.
        /// </summary>
        private void OnImageClickagleUpdated(object sender, EventArgs e)
        {
            ImageControl clickedOn = sender as ImageControl;
            if (clickedOn == null)
                return;

            int index = TitleHost.GetItemIndex(this);

            //Trigger shortcut
            ShortcutEventArgs args = new ShortcutEventArgs();
            args.ShortcutName = TitleHost.ShortcutsPrefix + "_title_set_image_property";
            args.SetValue("playlist_index", index);
            args.SetValue("image_number", clickedOn.Index);
            args.SetValue("property", "IsClickable");
            args.SetValue("value", clickedOn.Image.IsClickable.ToString());
            if (clickedOn.Tag != null)
                args.SetValue("tag", clickedOn.Tag.ToString());
            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);

            this.UpdatePreview();
        }


        /// <summary>
        /// Sends the line's full new text once editing has updated it; the preview is redrawn even
        /// when no shortcut can be sent.
        /// </summary>
        private void OnTextUpdated(object sender, RoutedEventArgs e)
        {
            TextControl clickedOn = sender as TextControl;
            if (clickedOn != null && TitleHost != null && clickedOn.TextLine != null && !String.IsNullOrEmpty(TitleHost.ShortcutsPrefix))
            {
                int index = TitleHost.GetItemIndex(this);

                //Trigger shortcut
                ShortcutEventArgs args = new ShortcutEventArgs();
                args.ShortcutName = TitleHost.ShortcutsPrefix + "_title_set_line_property";
                args.SetValue("playlist_index", index);
                args.SetValue("line_number", clickedOn.TextLine.Index);
                args.SetValue("property", "Text");
                args.SetValue("value", clickedOn.TextLine.Text);
                if (clickedOn.Tag != null)
                    args.SetValue("tag", clickedOn.Tag.ToString());
                Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
            }

            this.UpdatePreview();
        }

        #endregion

        /// <summary>
        /// Toggles whether a group/layer is visible on preview/sending to air.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LayerMenuClicked(Object sender, RoutedEventArgs e)
        {

            if(loadingState == true || TitleHost == null || string.IsNullOrEmpty(TitleHost.ShortcutsPrefix))
                return;

            // The click only counts for menu items whose data context is exactly a CgLayer;
            // anything else leaves the event unhandled.
            var item = (FrameworkElement)sender;
            if(item == null || item.DataContext == null || item.DataContext.GetType() != typeof(CgLayer))
                return;

            CgLayer layer = item.DataContext as CgLayer;
            if(layer == null)
                return;

            //Toggle 
            layer.IsVisible = !layer.IsVisible;

            // The layer's flag is already toggled at this point even when there is no playlist
            // item to update. The preview group and the command both receive IsVisible.
            if ((FBBinDataItem)this.CurrentPlaylistItem == null)
                return;

            // The renderer's group visibility is updated before the redraw so the preview shows
            // the toggle at once; the shortcut sends the layer name and the new bool, with no
            // playlist index.
            m_preview.UpdateGroup(layer.Name, layer.IsVisible);
            this.UpdatePreview();

            TitleHost.GetItemIndex(this);

            //SHORTCUTS
            ShortcutEventArgs args = new ShortcutEventArgs();
            args.ShortcutName = TitleHost.ShortcutsPrefix + "_title_set_layer_enabled";
            args.SetValue("layer_name", layer.Name);
            args.SetValue("value", layer.IsVisible);
            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
            e.Handled = true;
        }

        /// <summary>
        /// Opens the file browser from the main window and loads the title only when exactly one
        /// asset comes back; browser errors go to the notification system as critical. The
        /// selectable file types depend on the animated-titles feature setting read once for the
        /// class. RequestClose is subscribed on the controller type, not on this instance, and
        /// returns focus to the main window.
        /// </summary>
        private void OnLoadButtonClicked(object sender, RoutedEventArgs e)
        {

            if (m_TitleHost == null)
                return;
            System.Windows.Window callingWindow = Application.Current.MainWindow;

            Components.UI.FileBrowsers.FileBrowserHelper.XDFileBrowserController closeFileWindow = new Components.UI.FileBrowsers.FileBrowserHelper.XDFileBrowserController();
            FileBrowserHelper.XDFileBrowserController.RequestClose += (s, o) =>
            {
                Application.Current.MainWindow.Focus();
            };
            closeFileWindow.FileBrowserFinished += (s, ee) =>
            {
                if (!String.IsNullOrEmpty(ee.Error))
                    NotificationSystem.Instance.AddMessage("Unhandled Filebrowser Exception: " + ee.Error, PriorityLevel.CRITICAL, false, false);
                if (ee.ListOfAssets.Count() == 1)
                    m_TitleHost.Load(this, ee.ListOfAssets.FirstOrDefault().Filename);
            };
            if (_supportsAnimatedTitles)
                closeFileWindow.OpenFileBrowser(callingWindow, System.Windows.Controls.SelectionMode.Single, DirectoryProperties.ShortcutType.CGFiles, DirectoryProperties.ShortcutType.CGFiles);
            else
                closeFileWindow.OpenFileBrowser(callingWindow, System.Windows.Controls.SelectionMode.Single, DirectoryProperties.ShortcutType.CGFiles_LIMITED, DirectoryProperties.ShortcutType.CGFiles_LIMITED);
        }

        /// <summary>
        /// Clearing goes through the host and only when the host says clearing is available for
        /// this editor.
        /// </summary>
        private void OnClearButtonClicked(object sender, RoutedEventArgs e)
        {
            if (m_TitleHost == null || !m_TitleHost.IsClearAvailable(this))
                return;

            m_TitleHost.Clear(this);
        }
        #endregion

        #region IClassWindowController

        /// <summary>
        /// Show the control.
        /// </summary>
        public void Show()
        {
        }

        /// <summary>
        /// Close and Show do nothing; tear-down work is in CleanUpClose.
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Apply the state – the video portion 
        /// </summary>
        private void OnUpdatePreviewRequest(object sender, EventArgs e)
        {
            // Runs on the UI thread. It reapplies the item's state XML while loadingState is
            // raised and, for animated items, pushes the visibility of every layer in the last
            // layer state into the renderer's groups. It redraws and repositions the existing
            // controls but does not rebuild them; that happens only in ChangePage.
            Framework.UI.NetUtilities.InvokeIfNecessary(() =>
                {
                    FBBinDataItem item = CurrentPlaylistItem as FBBinDataItem;
                    if (item == null) return;
                    if (item.ExtraData != null)
                    {
                        loadingState = true;
                        this.m_preview.ApplyXml(item.ExtraData.ToString());
                        loadingState = false;
                    }
                    if (item.IsAnimated && item.LayerStates.Count > 0)
                    {
                        foreach (CgLayer layer in item.LayerStates.Last().Layers)
                        {
                            this.m_preview.UpdateGroup(layer.Name, layer.IsVisible);
                        }
                    }
                    this.UpdatePreview();
                });
        }

        /// <summary>
        /// Forwards the host's request back to the host's UpdateEditor for this editor.
        /// </summary>
        private void OnUpdateEditorRequest(object sender, EventArgs e)
        {
            if (m_TitleHost == null)
                return;

            this.m_TitleHost.UpdateEditor(this);
        }

        public Double Top { get; set; }

        public Double Left { get; set; }

        public Window Owner { get; set; }

        /// <summary>
        /// Sends the control's current layout Width as the line's "Width" property, then redraws.
        /// </summary>
        void OnWidthUpdated(object sender, RoutedEventArgs e)
        {
            TextControl clickedOn = sender as TextControl;
            if (clickedOn != null && TitleHost != null && clickedOn.TextLine != null && !String.IsNullOrEmpty(TitleHost.ShortcutsPrefix))
            {
                int index = TitleHost.GetItemIndex(this);

                //Trigger shortcut
                ShortcutEventArgs args = new ShortcutEventArgs();
                args.ShortcutName = TitleHost.ShortcutsPrefix + "_title_set_line_property";
                args.SetValue("playlist_index", index);
                args.SetValue("line_number", clickedOn.TextLine.Index);
                args.SetValue("property", "Width");
                args.SetValue("value", clickedOn.Width.ToString());
                if (clickedOn.Tag != null)
                    args.SetValue("tag", clickedOn.Tag.ToString());
                Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
            }
            
            this.UpdatePreview();
        }

        /// <summary>
        /// Applies the slider value when editing finishes: clamped, so 4 becomes 6, then written to
        /// both the control and the line directly. StyleFontSize is not touched, so
        /// Properties_Changed does not run for this change. The shortcut's tag comes from the
        /// slider.
        /// </summary>
        private void FontSize_FinishedEditing(object sender, TextSliderFinishedEditingEventArgs textSliderFinishedEditingEventArgs)
        {
            TextSlider clickedOn = sender as TextSlider;
            if (clickedOn != null && this.SelectedCGText != null)
            {
                this.SelectedCGText.FontSize = Math.Max(MinFont, Math.Min(MaxFont, clickedOn.Value));
                this.SelectedCGText.TextLine.FontSize = this.SelectedCGText.FontSize;

                if (TitleHost != null && !String.IsNullOrEmpty(TitleHost.ShortcutsPrefix) && this.SelectedCGText.TextLine != null)
                {
                    int index = TitleHost.GetItemIndex(this);

                    //Trigger shortcut
                    ShortcutEventArgs args = new ShortcutEventArgs();
                    args.ShortcutName = TitleHost.ShortcutsPrefix + "_title_set_line_property";
                    args.SetValue("playlist_index", index);
                    args.SetValue("line_number", this.SelectedCGText.TextLine.Index);
                    args.SetValue("property", "FontSize");
                    args.SetValue("value", this.SelectedCGText.FontSize.ToString());
                    if (clickedOn.Tag != null)
                        args.SetValue("tag", clickedOn.Tag.ToString());
                    Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
                }
            }

            this.UpdatePreview();
        }

        /// <summary>
        /// Filename changes before the first load are ignored; OnLoaded's first ChangePage picks up
        /// whatever Filename holds by then.
        /// </summary>
        private static void OnFilenameChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {

            TitleEditControl control = (TitleEditControl)sender;

            if (control != null && control._initialized)
            {
                control.ChangePage();
            }
        }
        #region TEST
  
        /// <summary>
        /// Walks the whole visual tree below myVisual, depth first, removing the handlers
        /// ChangePage attaches; removing a newly created delegate works because delegates compare
        /// equal when their target and method match.
        /// </summary>
        private void RemoveKeydown(Visual myVisual)
        {
            for (int i = 0; i != VisualTreeHelper.GetChildrenCount(myVisual); ++i)
            {
                Visual childVisual = (Visual)VisualTreeHelper.GetChild(myVisual, i);
                if (childVisual.GetType() == typeof(TextControl))
                {
                    (childVisual as TextControl).PreviewKeyDown -= new KeyEventHandler(OnKeyDown);
                    (childVisual as TextControl).PreviewTextInput -= new TextCompositionEventHandler(thechild_PreviewTextInput);
                    (childVisual as TextControl).TextUpdated -= new RoutedEventHandler(OnTextUpdated);
                    (childVisual as TextControl).WidthUpdated -= new RoutedEventHandler(OnWidthUpdated);
                    (childVisual as TextControl).GotFocus -= new RoutedEventHandler(OnSelected);
                    (childVisual as TextControl).MouseUp -= new MouseButtonEventHandler(ItemPreviewMouseUp);
                }
                else if (childVisual.GetType() == typeof(ImageControl))
                {
                    (childVisual as ImageControl).ImageChanged -= new EventHandler(OnImageUpdated);
                    (childVisual as ImageControl).FillChanged -= new EventHandler(OnImageFillUpdated);
                }
                RemoveKeydown(childVisual);
            }
        }
 
        #endregion
        /// <summary>
        /// Rebuilds the editor for the current Filename. The datalink snapshot, layers, selection
        /// and canvas are reset first; with a filename set, the playlist item's state is applied,
        /// one control per image and per line is created and wired up, and the datalink snapshot is
        /// rebuilt. UpdatePreview then places the new controls from their Rects, and the Load and
        /// Clear buttons follow the host.
        /// </summary>
        public void ChangePage()
        {
            this.DetachDataLinkHandlers();

            loadingState = true;
            Layers = null;
            DeselectAll();
            TextControlEnable = false;

            m_preview.Filename = Filename;
            LayersMenu.Visibility = Visibility.Hidden;

            this.PreviewCanvas.Children.Clear();

            if (!String.IsNullOrEmpty(Filename))
            {
                this.IsAnimated = false;

                // The exact type test means items of a type derived from FBBinDataItem are not
                // applied here, whereas OnUpdatePreviewRequest's 'as' cast accepts them.
                if (this.CurrentPlaylistItem != null && this.CurrentPlaylistItem.GetType() == typeof(FBBinDataItem))
                {
                    FBBinDataItem item = this.CurrentPlaylistItem as FBBinDataItem;
                    if (item != null && item.ExtraData != null)
                    {
                        loadingState = true;
                        // magically grab the state from the item
                        this.m_preview.ApplyXml(item.ExtraData.ToString());

                        // Underline is disabled for animated items.
                        this.Underline_button.IsEnabled = !item.IsAnimated;
                        IsAnimated = item.IsAnimated;

                        // The layers menu appears only when the last layer state has at least one
                        // layer.
                        if (item.LayerStates.Count > 0 && item.LayerStates.Last().Layers.Count > 0)
                        {
                            this.Layers = item.LayerStates.Last().Layers;
                            LayersMenu.Visibility = Visibility.Visible;
                        }
                    }
                }


                #region Render Images, Texts
                loadingState = false;

                int id = 0;
                foreach (Processing.Text.CLR.Image image in m_preview.Images)
                {
                    // The match is case-insensitive, so "Logo_Placeholder.png" becomes clickable.
                    if (image.Filename.ToLower().Contains("_placeholder"))
                    {
                        //Make the placeholder images clickable.
                        image.IsClickable = true;
                    }

                    ImageControl imageControl = new ImageControl();
                    imageControl.Image = image;
                    // Indexes follow the renderer's image order from 0 and are what the image
                    // shortcuts send as "image_number".
                    imageControl.Index = id++;
                    imageControl.ImageChanged += new EventHandler(OnImageUpdated);
                    imageControl.FillChanged += new EventHandler(OnImageFillUpdated);
                    this.PreviewCanvas.Children.Add(imageControl);
                }

                // Text lines take tab indexes from 500 upward in model order, so three lines get
                // 500, 501 and 502.
                int tabindex = 500;
                foreach (TextLine text in m_preview.Lines)
                {
                    TextControl child = new TextControl();
                    child.UseDataLink = UseDataLink;
                    child.TextLine = text;
                    child.TabIndex = tabindex++;
                    child.IsTabStop = true;
                    child.Focusable = true;
                    child.PreviewKeyDown += new KeyEventHandler(OnKeyDown);
                    child.PreviewTextInput += thechild_PreviewTextInput;
                    child.TextUpdated += new RoutedEventHandler(OnTextUpdated);
                    child.WidthUpdated += new RoutedEventHandler(OnWidthUpdated);
                    child.GotFocus += new RoutedEventHandler(OnSelected);
                    child.MouseUp += new MouseButtonEventHandler(ItemPreviewMouseUp);
                    this.PreviewCanvas.Children.Add(child);
                }
                #endregion
                // Runs only after controls exist for a non-empty filename; with no filename the
                // snapshot stays empty from the detach at the top.
                AttachDataLinkHandlers();
            }

            UpdatePreview();

            if (m_TitleHost != null)
            {
                LoadButton.Visibility = m_TitleHost.IsLoadAvailable(this) ? Visibility.Visible : Visibility.Hidden;
                ClearButton.Visibility = m_TitleHost.IsClearAvailable(this) ? Visibility.Visible : Visibility.Hidden;
            }

            else
            { //if there is no title host, there is no editing really allowed.  Turn it off from within.
                LoadButton.IsEnabled = false;
                ClearButton.IsEnabled = false;
            }

            // Focuses the editor, then moves focus to the next element in tab order; landing on a
            // text line selects it through OnSelected.
            Focus();
            MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        #region datalink
        /// <summary>
        /// Rebuilds the datalink snapshot. For each image whose filename contains '%', every '%' is
        /// stripped and the rest is matched case-insensitively against the datalink keys; the first
        /// match stores its current value under the key's own spelling. "%Logo%" becomes "Logo",
        /// which matches a key "LOGO" and records map["LOGO"].
        /// </summary>
        private void AttachDataLinkHandlers()
        {
            lock (m_imageKeyNamesLockObject)
            {
                m_imageKeyNamesList.Clear();

                if (m_preview == null)
                    return;

                m_dlState.Sync();

                IPopsicleList<settings.Types.key_value_type> databaseList = m_dlState.GetData().DatabaseList;

                foreach (Processing.Text.CLR.Image image in m_preview.Images)
                {
                    if (image.Filename.Contains('%'))
                    {
                        string filename = image.Filename.Replace("%", "");
                        // Lookup the data link key
                        foreach (settings.Types.key_value_type pair in databaseList)
                        {
                            if (String.Compare(pair.Key, filename, true) == 0)
                            {
                                m_imageKeyNamesList[pair.Key] = pair.Value;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clearing the snapshot makes OnDataLinkChanged return early until AttachDataLinkHandlers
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
        /// This data link callback is to update the state when the data link changes.
        /// </summary>
        public void OnDataLinkChanged()
        {

            // A redraw is needed when any key in the snapshot now has a different value; keys
            // outside the snapshot are ignored. The snapshot is not refreshed here, so once a
            // value differs every later callback also redraws until AttachDataLinkHandlers runs
            // again.
            bool stateChanged = false;
            lock (m_imageKeyNamesLockObject)
            {
                if (m_imageKeyNamesList.Count < 1)
                    return;

                m_dlState.Sync();

                foreach (settings.Types.key_value_type pair in m_dlState.GetData().DatabaseList)
                {
                    if (m_imageKeyNamesList.ContainsKey(pair.Key) && m_imageKeyNamesList[pair.Key] != pair.Value)
                    {
                        stateChanged = true;
                        break;
                    }
                }
            }
            // The redraw waits for the UI thread, so it runs after the lock is released.
            if (stateChanged)
            {
                NetUtilities.InvokeIfNecessary(() =>
                {
                    UpdatePreview();
                });
            }
        }
        #endregion
        /// <summary>
        /// Set after the first ChangePage in OnLoaded; until then OnFilenameChanged does nothing.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Click selection. Clicking a CGPath clears the selection; clicking the selected line
        /// opens its popup with the caret at the end; clicking another line closes the old popup,
        /// selects the new one, hooks its WidthUpdated, and copies its style into the Style*
        /// properties with newselection set so Properties_Changed does not write them back. Clicks
        /// on text lines are marked handled, and newselection is cleared on the way out.
        /// </summary>
        private void ItemPreviewMouseUp(object sender, MouseButtonEventArgs e)//Handles clicking on a Textline to select or edit it
        {
            if (sender.GetType() == typeof(CGPath))
            {
                this.TextControlEnable = false;
                this.DeselectAll();
                return;
            }
            else
                if (sender.GetType() == typeof(TextControl))
                {
                    if (this.SelectedCGText == (sender as TextControl) && this.SelectedCGText.TextLine != null)
                    {
                        this.SelectedCGText.OpenInputPopup(this.SelectedCGText.TextLine.Text, this.SelectedCGText.TextLine.Text.Length, true);
                        return;
                    }
                    else
                    {
                        if (this.SelectedCGText != null)
                            this.SelectedCGText.CloseInputPopup();
                        this.DeselectAll();
                        this.SelectedCGText = sender as TextControl;
                        this.SelectedCGText.WidthUpdated += new RoutedEventHandler(OnWidthUpdated);
                        if (this.SelectedCGText == null)
                        {
                            this.TextControlEnable = false;
                            this.DeselectAll();
                            newselection = false;
                            return;
                        }
                        this.newselection = true;
                        this.SelectedCGText.Selected = true;
                        this.SelectedCGText.Focus();
                        this.StyleFontFamily = this.SelectedCGText.TextLine.FontFamily;

                        // If the combo's change handler fires here, newselection is still true, so
                        // the resulting StyleFontFamily change is not written back to the line.
                        this.Font_Combobox.SelectedItem = GDIFontHandler.GetHandler().GetMapped(this.StyleFontFamily);
                        this.StyleFontSize = Math.Max(MinFont, Math.Min(MaxFont, this.SelectedCGText.TextLine.FontSize));
                        this.StyleItalic = this.SelectedCGText.TextLine.Italic;
                        this.StyleBold = this.SelectedCGText.TextLine.Bold;
                        this.StyleUnderline = this.SelectedCGText.TextLine.Underline;
                        this.StyleAllCaps = this.SelectedCGText.TextLine.AllCaps;
                        TextControlEnable = true;
                    }
                    e.Handled = true;
                }

            newselection = false;
        }

        /// <summary>
        /// Shows the Load and Clear buttons as the host allows, or hides and disables them without
        /// a host. Only the first load builds the page; _initialized is set afterwards so Filename
        /// changes from then on rebuild it.
        /// </summary>
        private void OnLoaded(object sender, EventArgs e)
        {
            if (m_TitleHost != null)
            {
                LoadButton.Visibility = m_TitleHost.IsLoadAvailable(this) ? Visibility.Visible : Visibility.Hidden;
                ClearButton.Visibility = m_TitleHost.IsClearAvailable(this) ? Visibility.Visible : Visibility.Hidden;
            }
            else
            { //if there is no title host, there is no editing really allowed.  Turn it off from within.
                LoadButton.Visibility = Visibility.Hidden;
                ClearButton.Visibility = Visibility.Hidden;
                LoadButton.IsEnabled = false;
                ClearButton.IsEnabled = false;
            }
            if (!_initialized)
            {
                ChangePage();
                _initialized = true;
            }
        }

        /// <summary>
        /// Focus-driven selection, reached from keyboard navigation and focus moves as well as
        /// clicks; it mirrors ItemPreviewMouseUp. Focus arriving at the already selected line opens
        /// its popup with the caret at the end. A font that GDIFontHandler cannot map clears the
        /// combo with SelectedIndex -1 instead of leaving an older font shown.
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
                if (this.SelectedCGText == (sender as TextControl) && this.SelectedCGText.TextLine != null)
                {
                    this.SelectedCGText.OpenInputPopup(this.SelectedCGText.TextLine.Text, this.SelectedCGText.TextLine.Text.Length, true);
                    return;
                }

                if (this.SelectedCGText != null)
                    this.SelectedCGText.CloseInputPopup();
                this.DeselectAll();
                this.SelectedCGText = sender as TextControl;
                this.SelectedCGText.WidthUpdated += new RoutedEventHandler(OnWidthUpdated);
                if (this.SelectedCGText == null)
                {
                    this.TextControlEnable = false;
                    this.DeselectAll();
                    newselection = false;
                    return;
                }
                this.newselection = true;
                this.SelectedCGText.Selected = true;
                this.SelectedCGText.Focus();
                this.StyleFontFamily = this.SelectedCGText.TextLine.FontFamily.ToString();

                MappedFont mappedFont = GDIFontHandler.GetHandler().GetMapped(this.StyleFontFamily);
                if (mappedFont == null)
                    this.Font_Combobox.SelectedIndex = -1;
                else
                    this.Font_Combobox.SelectedValue = mappedFont;

                this.StyleFontSize = Math.Max(MinFont, Math.Min(MaxFont, this.SelectedCGText.TextLine.FontSize));
                this.StyleItalic = this.SelectedCGText.TextLine.Italic;
                this.StyleBold = this.SelectedCGText.TextLine.Bold;
                this.StyleUnderline = this.SelectedCGText.TextLine.Underline;
                this.StyleAllCaps = this.SelectedCGText.TextLine.AllCaps;
                TextControlEnable = true;
                newselection = false;
            }
        }

        /// <summary>
        /// Stored as object; the code reads it through FBBinDataItem casts.
        /// </summary>
        public object CurrentPlaylistItem
        {
            get { return GetValue(CurrentPlaylistItemProperty); }
            set { SetValue(CurrentPlaylistItemProperty, value); }
        }

        public ObservableCollection<CgLayer> Layers
        {
            get { return (ObservableCollection<CgLayer>)GetValue(LayersProperty); }
            set { SetValue(LayersProperty, value); }
        }

        public string Filename
        {
            get { return (string)GetValue(FilenameProperty); }
            set { SetValue(FilenameProperty, value); }
        }

        public string TitleBarText
        {
            get { return (string)GetValue(TitleBarTextProperty); }
            set { SetValue(TitleBarTextProperty, value); }
        }

        /// <summary>
        /// Copied into each TextControl when ChangePage creates it, so later changes affect only
        /// controls built afterwards.
        /// </summary>
        public bool UseDataLink { get; set; }

        public bool OpenedPlaying { get; set; }

        public string StyleFontFamily
        {
            get { return (string)GetValue(StyleFontFamilyProperty); }
            set { SetValue(StyleFontFamilyProperty, value); }
        }
        public double StyleFontSize
        {
            get { return (double)GetValue(StyleFontSizeProperty); }
            set { SetValue(StyleFontSizeProperty, value); }
        }
        public bool StyleItalic
        {
            get { return (bool)GetValue(StyleItalicProperty); }
            set { SetValue(StyleItalicProperty, value); }
        }
        public bool StyleBold
        {
            get { return (bool)GetValue(StyleBoldProperty); }
            set { SetValue(StyleBoldProperty, value); }
        }
        public bool StyleUnderline
        {
            get { return (bool)GetValue(StyleUnderlineProperty); }
            set { SetValue(StyleUnderlineProperty, value); }
        }

        public bool StyleAllCaps
        {
            get { return (bool)GetValue(StyleAllCapsProperty); }
            set { SetValue(StyleAllCapsProperty, value); }
        }
        public bool TextControlEnable
        {
            get { return (bool)GetValue(TextControlEnableProperty); }
            set { SetValue(TextControlEnableProperty, value); }
        }

        /// <summary>
        /// Reached through Ctrl+Shift+S in OnKeyDown; the host makes the copy.
        /// </summary>
        private void SaveAndClone()
        {
            if (TitleHost != null)
                TitleHost.DuplicateTitle(this);
        }

        /// <summary>
        /// PageDown and PageUp route to the host's next and previous title.
        /// </summary>
        private void NextTitle()
        {
            if (TitleHost != null)
                TitleHost.NextTitle(this);
        }

        private void PreviousTitle()
        {
            if (TitleHost != null)
                TitleHost.PreviousTitle(this);
        }
        /// <summary>
        /// Asks for a target path and lets the host write the title. The suggested name keeps the
        /// current file's base name with the extension for the title type: "lower.cgxml" stays
        /// "lower.cgxml" when not animated and becomes "lower.livegfx" when animated, and an empty
        /// name gives "Untitled.cgxml". The filter then reads "CG Files (*.cgxml)|*.cgxml". Nothing
        /// is exported unless the dialog returns OK.
        /// </summary>
        private void ExportTitle()
        {
            if (TitleHost == null)
                return;

            string label = _isAnimated ? "Animated CG Files" : "CG Files";
            string extension = _isAnimated ? "livegfx" : "cgxml";

            string filename = System.IO.Path.GetFileName(Filename);

            if (string.IsNullOrWhiteSpace(filename))
            {
                filename = "Untitled";
            }
            filename = System.IO.Path.ChangeExtension(filename, extension);

            var dialog = new System.Windows.Forms.SaveFileDialog();
            dialog.DefaultExt = extension;
            dialog.Filter = String.Format("{0} (*.{1})|*.{1}", label, extension);
            dialog.Title = LocalizedString.GetStringResource("TitleExport");
            dialog.FileName = filename;
            dialog.CheckFileExists = false;
            dialog.OverwritePrompt = true;
            dialog.InitialDirectory = _lastExportDir;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                TitleHost.ExportTitle(this, dialog.FileName);
            }
        }

        public event EventHandler Closed;
        /// <summary>
        /// Raises Closed with this control as sender when anyone is subscribed, without tearing
        /// anything down itself.
        /// </summary>
        public void FakeClose()
        {
            if (Closed != null)
            {
                RoutedEventArgs event_args = new RoutedEventArgs();
                Closed(this, event_args);
            }
        }


        public ITitleHost TitleHost
        {
            get
            {
                return m_TitleHost;
            }
            set
            {
                // Setting the same host again is ignored, so its handlers are not subscribed
                // twice; a new host replaces the old one's UpdatePreviewRequest and
                // UpdateEditorRequest subscriptions.
                if (value != m_TitleHost)
                {
                    if (m_TitleHost != null)
                    {
                        m_TitleHost.UpdatePreviewRequest -= OnUpdatePreviewRequest;
                        m_TitleHost.UpdateEditorRequest -= OnUpdateEditorRequest;
                    }

                    m_TitleHost = value;

                    if (m_TitleHost != null)
                    {
                        m_TitleHost.UpdatePreviewRequest += OnUpdatePreviewRequest;
                        m_TitleHost.UpdateEditorRequest += OnUpdateEditorRequest;
                    }
                }

            }
        }

        /// <summary>
        /// Read once when the type is initialised; only a setting equal to "true", in any letter
        /// case, enables the full file types in the load browser.
        /// </summary>
        private static readonly bool _supportsAnimatedTitles =
            Access.Setting("/features/animated_titles").Equals("true", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The selected text line's control, or null when none is selected; only the selection
        /// handlers set it and DeselectAll clears it.
        /// </summary>
        public TextControl SelectedCGText { get; set; }
        #endregion
    }
}

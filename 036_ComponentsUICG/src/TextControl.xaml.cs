/*
 * Lets the user edit a TextLine's text in a popup text box and reports the result through bubbling
 * routed events. A left-button release on SelectedGrid calls OpenInputPopup. It builds an
 * AutoCompleteTextBox seeded with TextLine.Text, places it in a white Grid inside a Popup, opens
 * the popup and focuses the box. The key handlers close the popup on Enter, Tab, Escape or
 * Up/Down. The popup also closes on an outside click. Closing unloads the box, and PopupClosed
 * then copies its text into TextLine, raises TextUpdated and clears IsEditing so editing can start
 * again. Dragging the width thumb resizes the control and raises WidthUpdated when the drag ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Components.UI.Controls;
using Components.UI.VideoControls;
using Processing.Text.CLR;

namespace Components.UI.CG
{
    /// <summary>
    /// Interaction logic for TextControl.xaml
    /// </summary>
    public partial class TextControl : UserControl
    {
        /// <summary>
        /// Line being edited. OpenInputPopup does nothing while it is null, and PopupClosed writes
        /// the edited text back into it.
        /// </summary>
        public TextLine TextLine;
        /// <summary>
        /// Set to true when the editor opens and reset by CloseInputPopup. While it is true,
        /// further OpenInputPopup calls are ignored.
        /// </summary>
        private bool _IsEditing = false;

        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        /// <summary>
        /// Defaults to false. When it is false, OpenInputPopup clears the new box's DataProvider.
        /// </summary>
        public bool UseDataLink
        {
            get { return (bool)GetValue(UseDataLinkProperty); }
            set { SetValue(UseDataLinkProperty, value); }
        }

        public static readonly DependencyProperty SelectedProperty =
            DependencyProperty.Register(
                "Selected",
                typeof(bool),
                typeof(TextControl),
                new UIPropertyMetadata(false));

        public static readonly DependencyProperty UseDataLinkProperty =
      DependencyProperty.Register(

      "UseDataLink",
      typeof(bool),
          typeof(TextControl),
          new PropertyMetadata(false));

        /// <summary>
        /// Hooks mouse handlers onto elements named in the XAML. Each is null-checked, so
        /// construction still succeeds if an element is absent.
        /// </summary>
        public TextControl()
        {
            InitializeComponent();
            if (HighlightRect != null)
            {
                HighlightRect.MouseEnter += Rectangle_MouseEnter;
                HighlightRect.MouseLeave += Rectangle_MouseLeave;
                HighlightRect.MouseLeftButtonUp += Rectangle_MouseClick;
            }
            if (SelectedGrid != null)
            {
                SelectedGrid.MouseLeftButtonUp += Rectangle_MouseClick;
            }
        }

        /// <summary>
        /// The setter is private, so only OpenInputPopup and CloseInputPopup change the editing
        /// state.
        /// </summary>
        public bool IsEditing
        {
            get { return _IsEditing; }

            private set
            {
                _IsEditing = value;
            }
        }

        /// <summary>
        /// Hover sets a black brush in Tag and a white stroke. MouseLeave resets both to
        /// Transparent.
        /// </summary>
        private void Rectangle_MouseEnter(object sender, MouseEventArgs e)
        {
            Rectangle rect = (Rectangle)sender;
            if (rect != null)
            {
                rect.Tag = Brushes.Black;
                rect.Stroke = Brushes.White;
            }
        }

        private void Rectangle_MouseLeave(object sender, MouseEventArgs e)
        {
            Rectangle rect = (Rectangle)sender;
            if (rect != null)
            {
                rect.Tag = Brushes.Transparent;
                rect.Stroke = Brushes.Transparent;
            }
        }

        /// <summary>
        /// Only Grid senders open the editor. Clicks on HighlightRect, a Rectangle, fall through.
        /// The empty string keeps TextLine.Text as the starting text, and true selects all of it.
        /// </summary>
        private void Rectangle_MouseClick(object sender, MouseEventArgs e)
        {
            if (sender is Grid)
            {
                OpenInputPopup(string.Empty, 0, true);
            }
        }

        /// <summary>
        /// A new box is built for each editing session and dropped in PopupClosed.
        /// </summary>
        private AutoCompleteTextBox inputbox;
        /// <summary>
        /// Created on the first open and reused for later sessions.
        /// </summary>
        private Popup inputpopup;

        /// <summary>
        /// A non-empty press replaces the seeded text. CursorPos is used only when SelectAll is
        /// false. For example, ("ab", 1, false) shows "ab" with the caret between the two letters.
        /// </summary>
        public void OpenInputPopup(string press, int CursorPos, bool SelectAll)
        {
            if (TextLine == null)
            {
                return;
            }

            if (!IsEditing)
            {
                IsEditing = true;
                // Clearing the field means the block below builds a fresh box for every session.
                inputbox = null;;

                if (inputbox == null)
                {
                    inputbox = new AutoCompleteTextBox(TextLine.Text);
                    inputbox.SpellCheck = true;
                    inputbox.VerticalTextAlignment = VerticalAlignment.Top;
                    inputbox.SelectAllOnFocus = false;

                    if (!UseDataLink)
                    {
                        inputbox.DataProvider = null;
                    }

                    // Reads the non-public static CultureInfo.UserDefaultCulture by reflection. If
                    // the property or its value is missing, the box keeps its default Language and
                    // FlowDirection.
                    var uduCultureProperty = typeof(System.Globalization.CultureInfo).GetProperty("UserDefaultCulture", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.NonPublic);
                    if (uduCultureProperty != null)
                    {
                        System.Globalization.CultureInfo inputLanguage = uduCultureProperty.GetValue(null, new object[0]) as System.Globalization.CultureInfo;
                        if (inputLanguage != null && inputLanguage.IetfLanguageTag != null)
                        {
                            inputbox.Language = System.Windows.Markup.XmlLanguage.GetLanguage(inputLanguage.IetfLanguageTag);
                            // A culture whose TextInfo reports right-to-left text gives a
                            // RightToLeft box; any other culture gives LeftToRight.
                            inputbox.FlowDirection = (inputLanguage.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight);
                        }
                    }

                    inputbox.FontSize = 24;
                    inputbox.Background = Brushes.Transparent;
                    inputbox.Foreground = Brushes.Black;
                    inputbox.FontFamily = new FontFamily("Arial");
                    inputbox.FontStyle = FontStyles.Normal;
                    // TextChanged releases the width. PreviewKeyDown handles plain Enter and
                    // Up/Down. KeyDown handles modified Enter, Tab and Escape. Unloaded fires when
                    // the popup closes, and its handler commits the text.
                    inputbox.TextChanged += InputBox_TextChanged;
                    inputbox.KeyDown += OnKeyDown;
                    inputbox.PreviewKeyDown += OnPreviewKeyDown;
                    inputbox.Unloaded += PopupClosed; ;

                    // Paragraph lines get a fixed 500 by 300 box that wraps, scrolls and accepts
                    // Return. Single lines get a non-wrapping box at least 200 wide.
                    if (TextLine.IsParagraph)
                    {
                        inputbox.MinWidth = inputbox.MaxWidth = inputbox.Width = 500;
                        inputbox.MinHeight = inputbox.MaxHeight = inputbox.Height = 300;
                        inputbox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                        inputbox.TextWrapping = TextWrapping.Wrap;
                        inputbox.AcceptsReturn = true;
                    }
                    else
                    {
                        inputbox.MinWidth = 200; // Must set width because default TextBox settings are very narrow
                        inputbox.TextWrapping = TextWrapping.NoWrap;
                        inputbox.AcceptsReturn = false;
                    }
                    
                    // The key handlers find the popup by walking TextBox.Parent to this Grid and
                    // then Grid.Parent to the Popup. This nesting must stay as it is, or the keys
                    // stop closing the editor. The white background shows behind the transparent
                    // box.
                    Grid grd = new Grid();
                    grd.Background = Brushes.White;
                    grd.Children.Add(inputbox);

                    if (inputpopup == null)
                    {
                        inputpopup = new Popup();
                    }

                    // With StaysOpen false, a click outside closes the popup. That unloads the box
                    // and commits its text, just as Enter does.
                    inputpopup.PlacementTarget = this;
                    inputpopup.Opened += AsiaPopupFix.PopupOpened;
                    inputpopup.Child = grd;
                    inputpopup.StaysOpen = false;
                }

                if (!string.IsNullOrEmpty(press))
                {
                    inputbox.Text = press;
                }

                // SelectAll overrides CursorPos. Otherwise the selection is collapsed before the
                // caret is placed, so no earlier selection survives.
                if (SelectAll)
                {
                    inputbox.SelectAll();
                }
                else
                {
                    inputbox.Select(0,0);
                    inputbox.CaretIndex = CursorPos;
                }

                inputpopup.IsOpen = true;
                // Removing the handler before adding it keeps a single subscription on the reused
                // popup across repeated sessions.
                inputpopup.Closed -= ActivateMainWindowOnPopupClosed;
                inputpopup.Closed += ActivateMainWindowOnPopupClosed;

                // Focus moves into the box so typing goes there straight away.
                inputbox.Focus();
            }
        }

        /// <summary>
        /// Clears IsEditing even when no popup exists, so the next OpenInputPopup call can proceed.
        /// </summary>
        public void CloseInputPopup()
        {
            if (inputpopup != null)
            {
                inputpopup.IsOpen = false;
            }
            IsEditing = false;
        }

        /// <summary>
        /// The sender is the box raising Unloaded. The text is committed and TextUpdated is raised
        /// before the box reference is dropped and IsEditing is reset. After Escape, the box
        /// already holds the original text, so the commit writes back unchanged text but still
        /// raises the event.
        /// </summary>
        private void PopupClosed(object sender, EventArgs e)
        {
            var box = sender as AutoCompleteTextBox;
            if (box != null && TextLine != null)
            {
                TextLine.Text = box.Text;
                RaiseTextUpdatedEvent();
                inputbox = null;
                CloseInputPopup();
            }
        }

        
        /// <summary>
        /// Runs on every popup close, whichever key or click closed it.
        /// </summary>
        private void ActivateMainWindowOnPopupClosed(object sender, EventArgs e)
        {
            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                // Activate window after closing a single element input popup so it will register focus changes.
                Application.Current.MainWindow.Activate();
            }
        }

        /// <summary>
        /// Runs before the box processes the key. Plain Enter is marked handled here, so a
        /// paragraph box, which accepts Return, closes instead of inserting a line break.
        /// Ctrl+Enter and Shift+Enter pass on to OnKeyDown. While the box is autocompleting, Enter
        /// is left to the completion.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var textBox = sender as AutoCompleteTextBox;
            bool isCtrlDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            bool isShiftDown = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            if (textBox != null)
            {
                if (e.Key == Key.Return || e.Key == Key.Enter)
                {
                    if (!isCtrlDown && !isShiftDown)
                    {
                        if (!inputbox.AutoCompleting)
                        {
                            // Preview key Down resolves closing popup issue where the order of events on Enter key down are incorrect
                            e.Handled = true;
                            if (textBox.Parent.GetType() == typeof(Grid))
                            {
                                var textgrid = textBox.Parent as Grid;

                                if (textgrid != null && textgrid.Parent != null)
                                {
                                    if (textgrid.Parent.GetType() == typeof(Popup))
                                    {
                                        e.Handled = true;
                                        var popup = textgrid.Parent as Popup;
                                        if (popup != null)
                                        {
                                            popup.IsOpen = false;
                                            this.Focus();
                                        }
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }

                // Up and Down close only single-line editors, and only when no completion is
                // active. Paragraph editors keep the arrows for moving between lines.
                switch (e.Key)
                {
                    case Key.Up:
                    case Key.Down:
                        if (!TextLine.IsParagraph && !inputbox.AutoCompleting && textBox.Parent.GetType() == typeof(Grid))
                        {
                            var textgrid = textBox.Parent as Grid;

                            if (textgrid != null && textgrid.Parent != null && textgrid.Parent.GetType() == typeof(Popup))
                            {
                                e.Handled = true;
                                var popup = textgrid.Parent as Popup;
                                if (popup != null)
                                {
                                    popup.IsOpen = false;
                                    this.Focus();
                                }
                            }
                        }
                        break;

                    default: break;
                }
            }
        }
        /// <summary>
        /// Does nothing while the box is autocompleting, so completion keys are not treated as
        /// editor commands.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            var textBox = sender as AutoCompleteTextBox;
            bool isCtrlDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            bool isShiftDown = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            if (textBox != null && !textBox.AutoCompleting)
            {
                if (e.Key == Key.Return || e.Key == Key.Enter)
                {
                    // Ctrl+Enter or Shift+Enter in a paragraph inserts Environment.NewLine at the
                    // caret. For example, with "abcdef", the caret at 3 and a two-character
                    // newline, the text becomes "abc", newline, "def", and the caret moves to 5,
                    // just past the break.
                    if (TextLine.IsParagraph && (isCtrlDown | isShiftDown))
                    {
                        // Add a carriage return at the position of the caret according to whether this is a paragraph or single line input
                        if (textBox.CaretIndex > -1)
                        {
                            int position = textBox.CaretIndex;
                            textBox.Text = textBox.Text.Insert(position, Environment.NewLine);
                            textBox.CaretIndex = position + Environment.NewLine.Length;
                        }
                        return;
                    }
                    else if (textBox.Parent != null && (textBox.Parent).GetType() == typeof(Grid))
                    {
                        var textgrid = textBox.Parent as Grid;

                        if (textgrid != null && textgrid.Parent != null)
                        {
                            if (textgrid.Parent.GetType() == typeof(Popup))
                            {
                                // Catch Return and Enter keys to close the popup window
                                e.Handled = true;
                                var popup = textgrid.Parent as Popup;
                                if (popup != null)
                                {
                                    popup.IsOpen = false;
                                    this.Focus();
                                    return;
                                }
                            }
                        }
                    }
                }
                else if (e.Key == Key.Tab && !isShiftDown)
                {
                    // Tab closes the popup, which commits the text, refocuses this control and
                    // then moves focus to the next element.
                    if (textBox.Parent != null && (textBox.Parent).GetType() == typeof(Grid))
                    {
                        var textgrid = textBox.Parent as Grid;

                        if (textgrid != null && textgrid.Parent != null)
                        {
                            if (textgrid.Parent.GetType() == typeof(Popup))
                            {
                                e.Handled = true;
                                var popup = textgrid.Parent as Popup;
                                if (popup != null)
                                {
                                    popup.IsOpen = false;
                                    this.Focus();
                                    this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                                    return;
                                }
                            }
                        }
                    }
                }
                else if (e.Key == Key.Tab & isShiftDown)
                {
                    // Shift+Tab does the same but moves focus to the previous element.
                    if (textBox.Parent != null && (textBox.Parent).GetType() == typeof(Grid))
                    {
                        var textgrid = textBox.Parent as Grid;

                        if (textgrid != null && textgrid.Parent != null)
                        {
                            if (textgrid.Parent.GetType() == typeof(Popup))
                            {
                                e.Handled = true;
                                var popup = textgrid.Parent as Popup;
                                if (popup != null)
                                {
                                    popup.IsOpen = false;
                                    this.Focus();
                                    this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                                    return;
                                }
                            }
                        }
                    }
                }
                else if (e.Key == Key.Escape)
                {
                    if (textBox.Parent != null && (textBox.Parent).GetType() == typeof(Grid))
                    {
                        var textgrid = textBox.Parent as Grid;

                        if (textgrid != null && textgrid.Parent != null)
                        {
                            if (textgrid.Parent.GetType() == typeof(Popup))
                            {
                                // Catch Escape key to restore the text and close the popup window
                                e.Handled = true;
                                // Restores the stored text before closing, so the commit in
                                // PopupClosed discards the edits.
                                textBox.Text = TextLine.Text;
                                var popup = textgrid.Parent as Popup;
                                if (popup != null)
                                {
                                    popup.IsOpen = false;
                                    this.Focus();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Once the box holds text, its explicit Width is set back to NaN (auto) so the text wraps
        /// correctly when the width changes. Min and MaxWidth still bound the size.
        /// </summary>
        private void InputBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox box = (TextBox)sender;
            if (box != null && box.Text != "")
            {
                // Reset explicitly set width after editing starts so that textblock wraps correctly when width is adjusted
                box.Width = Double.NaN;
            }
        }

        /// <summary>
        /// Adds each drag step to the current width. For example, a width of 300 and a change of
        /// +20 gives 320.
        /// </summary>
        private void Width_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Width += e.HorizontalChange;
        }

        /// <summary>
        /// WidthUpdated is raised once per drag, at its end, rather than on every delta.
        /// </summary>
        private void Width_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            RaiseWidthUpdatedEvent();
        }

        #region TextUpdated Event

        /// <summary> Represents the method that handles the TextUpdated routed event </summary>
        public event RoutedEventHandler TextUpdated
        {
            // Handlers are stored on the routed event system, so they also receive the event when
            // it bubbles from this control.
            add { AddHandler(TextUpdatedEvent, value); }
            remove { RemoveHandler(TextUpdatedEvent, value); }
        }

        /// <summary> Identifies the TextUpdated routed event </summary>
        public static readonly RoutedEvent TextUpdatedEvent =
            EventManager.RegisterRoutedEvent("TextUpdated",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextControl));


        /// <summary> A helper method to raise the TextUpdated event </summary>
        void RaiseTextUpdatedEvent()
        {
            // The event bubbles from this control, so ancestors can handle a commit without
            // subscribing to each TextControl.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(TextControl.TextUpdatedEvent);
            RaiseEvent(newEventArgs);
        }

        #endregion

        #region WidthUpdated Event

        /// <summary> Represents the method that handles the WidthUpdated routed event </summary>
        public event RoutedEventHandler WidthUpdated
        {
            add { AddHandler(WidthUpdatedEvent, value); }
            remove { RemoveHandler(WidthUpdatedEvent, value); }
        }

        /// <summary> Identifies the WidthUpdated routed event </summary>
        public static readonly RoutedEvent WidthUpdatedEvent =
            EventManager.RegisterRoutedEvent("WidthUpdated",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextControl));

        /// <summary> A helper method to raise the WidthUpdated event </summary>
        void RaiseWidthUpdatedEvent()
        {
            // Raised only when a width drag completes, after the final delta has been applied.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(TextControl.WidthUpdatedEvent);
            RaiseEvent(newEventArgs);
        }

        #endregion
    }
}

/*
 * Text box whose editing is started by a click and ended by clicking anywhere outside it, by Enter
 * or Tab (keep the text) or by Escape (revert). On entry it saves the text, selects all and, after
 * a short delay, captures the mouse for its subtree so that later clicks come to it; the preview
 * mouse-down handler then decides from the pointer position whether to leave or stay. Leaving
 * releases capture and moves focus to a focusable ancestor, and the resulting LostFocus raises
 * FinishedEditing and then runs the bound command, as an ICommandSource.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;

namespace Components.UI.Controls
{
    public class ClickAwayTextBox : TextBox , ICommandSource
    {
        public static readonly DependencyProperty CommandProperty
            = DependencyProperty.Register("Command", typeof(ICommand),
            typeof(ClickAwayTextBox),
            new PropertyMetadata((ICommand)null));

        public static readonly DependencyProperty CommandParameterProperty
            = DependencyProperty.Register("CommandParameter", typeof(object),
            typeof(ClickAwayTextBox),
            new PropertyMetadata((object)null));

        public static readonly DependencyProperty CommandTargetProperty
        = DependencyProperty.Register("CommandTarget", typeof(IInputElement),
                                      typeof(ClickAwayTextBox),
                                      new PropertyMetadata((IInputElement)null));

        public event EventHandler<FinishedEditingEventArgs> FinishedEditing;

        /// <summary>
        /// Points the default style key at this type so a theme style keyed on ClickAwayTextBox is
        /// applied instead of the plain TextBox style.
        /// </summary>
        static ClickAwayTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ClickAwayTextBox), new FrameworkPropertyMetadata(
                        typeof(ClickAwayTextBox)));
        }

        public ClickAwayTextBox()
        {
            PreviewMouseUp += ClickAwayTextBox_PreviewMouseUp;
            PreviewMouseDown += ClickAwayTextBox_PreviewMouseDown;
            PreviewKeyDown += ClickAwayTextBox_PreviewKeyDown;
            MouseDown += ClickAwayTextBox_MouseDown;
            MouseUp += ClickAwayTextBox_MouseUp;
            GotFocus += OnGotFocus;
            LostFocus += OnLostFocus;
            IsEnabled = true;

            TextChanged += ClickAwayTextBox_TextChanged;
        }

        void ClickAwayTextBox_MouseUp(object sender, MouseButtonEventArgs e)
        {
            RegainMouseCapture(); 

            e.Handled = true;
        }

        void ClickAwayTextBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void ClickAwayTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsFocused)
            {
                // If we're focused and the text changed due to a keystroke, force capture
                Mouse.Capture(this, CaptureMode.SubTree);
            }
        }

        void ClickAwayTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter, Return and Tab keep the text and Escape restores the text saved on entry;
            // marking the key handled keeps Tab from also doing its own focus navigation.
            if (e.Key == Key.Enter ||
                e.Key == Key.Return ||
                e.Key == Key.Tab)
            {
                ExitTextBox(false, true);

                e.Handled = true;
            }
            else
            {
                if (e.Key == Key.Escape)
                {
                    ExitTextBox(true, false);

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// While the mouse is not captured by this box, any click starts editing. Once captured,
        /// clicks arrive here wherever they land: outside the box's bounds editing ends with the
        /// text kept, inside it capture is only restored.
        /// </summary>
        void ClickAwayTextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this != Mouse.Captured)
            {
                EnterTextBox();
            }
            else
            {
                if (IsMouseReallyOver() == false)
                {
                    ExitTextBox(false, false);
                }
                else
                {
                    RegainMouseCapture();
                }
            }

            // Handled is set in every case, so no later handler on the route acts on this click.
            e.Handled = true;
        }

        void ClickAwayTextBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Saves Text as the value that Escape or an empty box will restore, selects all so typing
        /// replaces it, and takes logical and keyboard focus. Capture is taken 150 ms later from a
        /// worker thread and marshalled back with BeginInvoke, since Mouse.Capture has to run on
        /// the UI thread.
        /// </summary>
        private void EnterTextBox()
        {
            m_IsEntered = true;

            m_EscapeString = Text;

            SelectAll();

            Focus();
            Keyboard.Focus(this);

            Task.Run(() =>
            {
                // UL-3011 HACK!!  We have to ugg wait a bit before capturing the mouse again. There is some sort of
                // mouse button reentrancy. I did my best to debug why an additional WM_LBUTTONDOWN message is being
                // dispatched but to no avail. If It weren't this, it would trigger the same click away effect.
                System.Threading.Thread.Sleep(
                    150); // ugg!  We have to wait a bit before capturing the mouse again. There is some sort of mouse button reentrancy.

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Mouse.Capture(this, CaptureMode.SubTree);
                }));
            });
        }


        /// <summary>
        /// Clears m_IsEntered first so a pending recapture tick does nothing. Example: entered with
        /// "Cam 1", the user clears the box and presses Enter; emptyText is true, so Text returns
        /// to "Cam 1". With "Cam 2" typed, Enter keeps it and Escape restores "Cam 1".
        /// </summary>
        private void ExitTextBox(bool cancel, bool next)
        {
            m_IsEntered = false;

            // Empty text reverts to the saved text; any other text is kept (the box edits names,
            // addresses and numbers, and each caller checks its own value).
            bool emptyText = (Text.Length == 0);

            if ((cancel == true) || (emptyText))
            {
                Text = m_EscapeString;
            }

            // Drops the selection, then releases mouse capture and keyboard focus.
            Select(0, 0);

            Mouse.Capture(this, CaptureMode.None);
            Keyboard.ClearFocus();


            // Walks up to the first focusable ancestor and makes it the focused element of this
            // box's focus scope, or sets null if there is none. Moving logical focus off the box
            // raises LostFocus, which is what fires FinishedEditing and the command.
            var par = (FrameworkElement)Parent;
            while (par != null && !par.Focusable)
                par = (FrameworkElement)par.Parent;
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), par);
        }


        protected void OnGotFocus(object sender, RoutedEventArgs e)
        {

        }

        protected void OnLostFocus(object sender, RoutedEventArgs e)
        {
            ProcessLostFocus(true);
        }

        /// <summary>
        /// Called only from OnLostFocus with true, so subscribers see Next here; it also runs when
        /// focus leaves by some path other than ExitTextBox.
        /// </summary>
        private void ProcessLostFocus(bool next)
        {
            // Send event before command per Microsoft guidance
            if (FinishedEditing != null)
            {
                if (next)
                {
                    FinishedEditing(this, new FinishedEditingEventArgs(FocusNavigationDirection.Next));
                }
                else
                {
                    FinishedEditing(this, new FinishedEditingEventArgs(FocusNavigationDirection.Previous));
                }
            }

            // Process the command after the event
            ICommand command = this.Command;
            object commandParameter = this.CommandParameter;
            IInputElement commandTarget = this.CommandTarget;

            if (command != null)
            {
                // A RoutedCommand is executed against CommandTarget when it can be; if that check
                // fails, the plain ICommand CanExecute and Execute pair is tried with the
                // parameter alone.
                RoutedCommand routedCommand = command as RoutedCommand;

                if (routedCommand != null && routedCommand.CanExecute(commandParameter, commandTarget))
                {
                    routedCommand.Execute(commandParameter, commandTarget);
                }
                else if (command.CanExecute(commandParameter))
                {
                    command.Execute(commandParameter);
                }
            }
        }


        /// <summary>
        /// Tests the pointer against the box's own bounds in its own coordinates. Example: with
        /// ActualWidth 120, X of 130 or -2 counts as outside while 0 and 120 count as inside. Any
        /// exception from the position lookup also counts as outside, which ends editing.
        /// </summary>
        private bool IsMouseReallyOver()
        {
            try
            {
                Point mousePosInTextBox = MouseUtilities.GetMousePosition(this);

                if (mousePosInTextBox.X < 0 || mousePosInTextBox.Y < 0)
                    return false;

                if (mousePosInTextBox.X > ActualWidth || mousePosInTextBox.Y > ActualHeight)
                    return false;
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// After 100 ms at Background priority the tick recaptures only while m_IsEntered is still
        /// set, so an edit that ended in the meantime is not captured again; the tick stops the
        /// timer after its first run.
        /// </summary>
        private void RegainMouseCapture()
        {
            // UL-3190 - Sometimes, after a mouse click, the textbox doesn't regain REAL mouse capture.
            // To work around this problem we recapture the mouse shortly afterwards with a one-shot timer.

            var captureTimer = new DispatcherTimer(DispatcherPriority.Background);

            captureTimer.Interval = TimeSpan.FromMilliseconds(100);
            captureTimer.Tick += delegate (object captureTimerSender, EventArgs args)
            {
                if (m_IsEntered == true)
                {
                    Mouse.Capture(this, CaptureMode.SubTree);
                }

                ((DispatcherTimer)captureTimerSender).Stop();
            };
            captureTimer.Start();
        }

        /// <summary>
        /// Text saved by EnterTextBox and restored by Escape or by committing an empty box.
        /// </summary>
        private string m_EscapeString;
        /// <summary>
        /// True from EnterTextBox until ExitTextBox.
        /// </summary>
        private bool m_IsEntered;

        /// <summary>
        /// Command, CommandParameter and CommandTarget make up the ICommandSource; they are read
        /// when focus is lost, not on each keystroke.
        /// </summary>
        [Bindable(true), Category("Action")]
        [Localizability(LocalizationCategory.NeverLocalize)]
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }


        [Bindable(true)]
        [Category("Action")]
        [Localizability(LocalizationCategory.NeverLocalize)]
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }


        [Bindable(true)]
        [Category("Action")]
        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }


        [System.Runtime.InteropServices.DllImport("user32", ExactSpelling = true, SetLastError = true)]
        internal static extern IntPtr SetFocus(IntPtr hwnd);
    }
}

/*
 * Turns horizontal mouse drags into jog steps or signed shuttle speeds, and shifts a row of notch
 * rectangles so the wheel seems to turn. A left-button press followed by any movement starts a
 * drag that hides and captures the cursor. Each 8 pixels of horizontal travel counts as one notch,
 * and the cursor is warped back to the drag anchor after each step. In jog mode each notch raises
 * JogEvent. In shuttle mode notches add up four per step into a position that indexes the parsed
 * ShuttleSpeeds list and raises ShuttleEvent. Releasing the button or leaving the control ends the
 * drag; in shuttle mode this also reports the first listed speed and re-centres the notches.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System;
using System.Collections.Generic;
using Components.UI.Styles;

namespace Modules2.Replay.WPF
{
    public partial class JogShuttleWheel : UserControl
    {
        #region Constants

        /// <summary>
        /// Notches per jog step; with 1, every notch moved becomes one jog step.
        /// </summary>
        private readonly int m_JogNotchSpacing = 1;

        /// <summary>
        /// Notches per shuttle step; SetupNotches also uses it as the gap between visible
        /// rectangles in both modes.
        /// </summary>
        private readonly int m_ShuttleNotchSpacing = 4;

        #endregion

        #region Events

        public delegate void JogEventHandler(object sender, JogEventArgs e);

        public event JogEventHandler JogEvent;

        public delegate void ShuttleEventHandler(object sender, ShuttleEventArgs e);

        public event ShuttleEventHandler ShuttleEvent;

        #endregion

        #region Constructors
                
        /// <summary>
        /// The changed callback doesn't run for the default Jogging value, so without this
        /// m_NotchSpacing would stay 0 and the integer division in OnMouseMove would throw.
        /// </summary>
        public JogShuttleWheel()
        {
            InitializeComponent();
            if (WheelState == WheelStates.Jogging)
            {
                m_NotchSpacing = m_JogNotchSpacing;
            }
            else if (WheelState == WheelStates.Shuttling)
            {
                m_NotchSpacing = m_ShuttleNotchSpacing;
            }
        }

        #endregion

        #region DependencyProperty(s)

        public static readonly DependencyProperty WheelStateProperty =
            DependencyProperty.Register("WheelState", typeof(WheelStates), typeof(JogShuttleWheel),
                new FrameworkPropertyMetadata(WheelStates.Jogging, WheelStateChangedCallback));

        /// <summary>
        /// Each change reparses into m_ShuttleSpeeds: entry 0 is sent when a shuttle drag ends, and
        /// entry n is the magnitude for shuttle position plus or minus n.
        /// </summary>
        public static readonly DependencyProperty ShuttleSpeedsProperty =
            DependencyProperty.Register("ShuttleSpeeds", typeof(string), typeof(JogShuttleWheel),
                new FrameworkPropertyMetadata("", ShuttleSpeedsChangedCallback));

        #endregion

        #region Properties

        public WheelStates WheelState
        {
            get
            {
                return (WheelStates)GetValue(WheelStateProperty);
            }
            set
            {
                SetValue(WheelStateProperty, value);
            }
        }

        public string ShuttleSpeeds
        {
            get
            {
                return (string)GetValue(ShuttleSpeedsProperty);
            }
            set
            {
                SetValue(ShuttleSpeedsProperty, value);
            }
        }

        #endregion

        #region Private variable(s)

        /// <summary>
        /// Pixels per notch; OnMouseMove truncates toward zero, so 20 px gives 2 notches and -7 px
        /// gives none.
        /// </summary>
        private double m_MouseThreshold = 8.0;

        private Point m_MouseDownPoint;

        private bool m_MouseDownTriggered;

        private bool m_IsDragging;

        private List<Rectangle> m_Rects = new List<Rectangle>();

        /// <summary>
        /// Notches not yet turned into a nudge; its magnitude stays below m_NotchSpacing, so it is
        /// always 0 while jogging.
        /// </summary>
        private int m_CenterNotchOffset;

        private int m_NotchSpacing;

        /// <summary>
        /// Clamped to plus or minus (speed count - 1); the sign gives the direction and the
        /// magnitude indexes m_ShuttleSpeeds.
        /// </summary>
        private int m_ShuttleNotchPos;

        private List<int> m_ShuttleSpeeds = new List<int>();

        #endregion

        #region Private method(s)

        /// <summary>
        /// Store initial Jog Notch positions for later access.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the tree; the rectangles already
            // collected are kept and the pattern isn't reset.
            if (m_Rects.Count > 0)
            {
                return;
            }

            DependencyObject obj = FindName("Marks") as DependencyObject;
            if (obj == null)
            {
                return;
            }

            // Only direct Rectangle children of Marks are taken, in child order, which sets the
            // indexes the notch pattern uses.
            int count = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < count; i++)
            {
                Rectangle element = VisualTreeHelper.GetChild(obj, i) as Rectangle;
                if (element != null)
                {
                    m_Rects.Add(element);
                }
            }

            SetupNotches();
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_MouseDownPoint = e.GetPosition(this);
            m_MouseDownTriggered = true;
            m_IsDragging = false;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            UIElement element = sender as UIElement;
            if (element == null)
            {
                return;
            }

            if (!m_MouseDownTriggered || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            Point currentPoint = e.GetPosition(this);
            Vector mouseMoved = m_MouseDownPoint - currentPoint;

            // start proper dragging
            if (!m_IsDragging)
            {
                // A move with no displacement since the button press doesn't start a drag.
                if (Math.Abs(mouseMoved.X) == 0 && Math.Abs(mouseMoved.Y) == 0)
                {
                    return;
                }

                // start dragging
                Mouse.OverrideCursor = Cursors.None;
                // The anchor moves to the current point below, so the first dragged move always
                // yields zero notches.
                element.CaptureMouse();

                // grabbed point and start point become mouse as first drag point
                m_MouseDownPoint = currentPoint;
                m_IsDragging = true;
                mouseMoved = m_MouseDownPoint - currentPoint;
            }

            int notchesMoved = (int)((currentPoint.X - m_MouseDownPoint.X) / m_MouseThreshold);
            // Below one notch the cursor isn't warped back, so small moves add up until they reach
            // 8 px.
            if (notchesMoved == 0)
            {
                return;
            }

            // The carried remainder is folded in: in shuttle mode, remainder 3 plus 2 notches
            // gives nudge 1 and leaves 1. Division truncates toward zero, so left drags mirror
            // right ones (-3 plus -2 gives -1).
            int nudge = (m_CenterNotchOffset + notchesMoved) / m_NotchSpacing;

            if (WheelState == WheelStates.Jogging)
            {
                // Jog spacing is 1, so the nudge equals notchesMoved here.
                AdjustNotches(notchesMoved);

                // let the call handler stream the jog commands
                if (nudge != 0)
                {
                    // Raised only when a handler is attached.
                    JogEvent?.Invoke(this, new JogEventArgs(nudge));
                }
            }
            else if (WheelState == WheelStates.Shuttling)
            {
                int newSpeedPos = m_ShuttleNotchPos + nudge;
                int oldSpeedPos = m_ShuttleNotchPos;
                // The row only shifts while both old and new positions lie strictly inside the
                // speed range, so it stops at the ends. With four speeds, going from 2 to 3 leaves
                // it still, because 3 + 1 is not below 4.
                if (Math.Abs(m_ShuttleNotchPos) + 1 < m_ShuttleSpeeds.Count && Math.Abs(newSpeedPos) + 1 < m_ShuttleSpeeds.Count)
                {
                    AdjustNotches(notchesMoved);
                }

                // With speeds "0,25,50,100", a position of -5 clamps to -3.
                m_ShuttleNotchPos = Math.Max(-m_ShuttleSpeeds.Count + 1, Math.Min(newSpeedPos, m_ShuttleSpeeds.Count - 1));
                // An event is raised only when the clamped position changed; position -2 with
                // those speeds reports -50.
                if (oldSpeedPos != m_ShuttleNotchPos && m_ShuttleSpeeds.Count > 0)
                {
                    // With an empty speed list the clamp yields 1, so no speed is reported until
                    // ShuttleSpeeds is set.
                    ShuttleEvent(this, new ShuttleEventArgs(Math.Sign(m_ShuttleNotchPos) * m_ShuttleSpeeds[Math.Abs(m_ShuttleNotchPos)]));
                }
            }
            // The C# % operator keeps the dividend's sign, so the leftover stays on the side of
            // the drag.
            m_CenterNotchOffset = (m_CenterNotchOffset + notchesMoved) % m_NotchSpacing;

            // set mouse cursor back to the drag start point
            var ScreenP = this.PointToScreen(m_MouseDownPoint);
            // Pinning the hidden pointer to the anchor makes every later move measure from the
            // same point.
            NativeMethods.SetCursorPos((int)ScreenP.X, (int)ScreenP.Y);
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            ResetMouseCapture(sender as UIElement);
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ResetMouseCapture(sender as UIElement);
        }

        //Required for the shuttle jog buttons, which are sometimes
        //updated by the highlights control (destination) and sometimes
        //the wheel drag updates (source)
        private void CancelBoundUntoggle(object sender, RoutedEventArgs e)
        {
            ToggleButton btn = sender as ToggleButton;
            if (btn == null)
            {
                return;
            }

            // A button with no IsChecked binding keeps whatever state the click gave it.
            BindingExpression exp = btn.GetBindingExpression(ToggleButton.IsCheckedProperty);
            if (exp == null)
            {
                return;
            }

            // Copies the bound source value back into IsChecked, undoing the click's change unless
            // the source itself changed.
            exp.UpdateTarget();
        }

        private void ResetMouseCapture(UIElement element)
        {
            // Only an active drag restores the cursor and capture; a click without movement just
            // clears the state below.
            if (m_IsDragging)
            {
                m_IsDragging = false;
                Mouse.OverrideCursor = null;

                if (element != null)
                {
                    element.ReleaseMouseCapture();
                }

                if (WheelState == WheelStates.Shuttling && m_ShuttleSpeeds.Count > 0)
                {
                    // Ending a shuttle drag away from rest reports speed entry 0. The notches
                    // re-centre even at rest, which also zeroes m_CenterNotchOffset; jog mode
                    // leaves them where they are.
                    if (m_ShuttleNotchPos != 0)
                    {
                        ShuttleEvent(this, new ShuttleEventArgs(m_ShuttleSpeeds[0]));
                        m_ShuttleNotchPos = 0;
                    }

                    SetupNotches();
                }
            }

            m_MouseDownPoint = new Point();
            m_MouseDownTriggered = false;
            m_IsDragging = false;
        }

        private void SetupNotches()
        {
            // With 17 rectangles the centre is index 8, so rectangles 0, 4, 8, 12 and 16 are
            // visible.
            SetupNotches(m_Rects.Count / 2);
            m_CenterNotchOffset = 0;
        }

        private void SetupNotches(int notchPos)
        {
            // This is always 4, so the visible spacing doesn't depend on WheelState.
            int spacing = Math.Max(m_ShuttleNotchSpacing, m_JogNotchSpacing);
            for (int i = 0; i < m_Rects.Count; i++)
            {
                // Abs lets the pattern extend past either end: notchPos -1 shows rectangles 3, 7
                // and 11.
                m_Rects[i].Visibility = (Math.Abs(notchPos - i) % spacing == 0) ? Visibility.Visible : Visibility.Hidden;
            }
        }

        private void AdjustNotches(int offset)
        {
            if (m_Rects.Count == 0)
            {
                return;
            }

            // The first visible rectangle is the reference point; the pattern repeats every 4, so
            // shifting from it moves all notches, e.g. first visible 0 and offset 1 shows 1, 5 and
            // 9.
            int cur = -1;
            for (int i = 0; i < m_Rects.Count && cur == -1; i++)
            {
                if (m_Rects[i].Visibility == Visibility.Visible)
                {
                    cur = i;
                }
            }

            if (cur == -1)
            {
                return;
            }

            SetupNotches(cur + offset);
        }

        private void ParseShuttleSpeeds()
        {
            // Clearing first means a null or empty string leaves no speeds, and no shuttle events
            // are raised.
            m_ShuttleSpeeds.Clear();
            if (string.IsNullOrEmpty(ShuttleSpeeds))
            {
                return;
            }

            string[] speeds = ShuttleSpeeds.Split(',');
            foreach (string s in speeds)
            {
                int speed;
                // Unparsable entries are dropped rather than left as gaps, so "0,x,50" yields two
                // speeds with 50 at index 1.
                if (!string.IsNullOrEmpty(s) && int.TryParse(s, out speed))
                {
                    m_ShuttleSpeeds.Add(speed);
                }
            }
        }

        #endregion

        #region Static method(s)

        private static void WheelStateChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            JogShuttleWheel ctrl = d as JogShuttleWheel;
            if (ctrl == null)
            {
                return;
            }

            // Only these two states set the spacing; any other value keeps the previous one.
            if (ctrl.WheelState == WheelStates.Jogging)
            {
                ctrl.m_NotchSpacing = ctrl.m_JogNotchSpacing;
            }
            else if (ctrl.WheelState == WheelStates.Shuttling)
            {
                ctrl.m_NotchSpacing = ctrl.m_ShuttleNotchSpacing;
            }
        }

        private static void ShuttleSpeedsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            JogShuttleWheel ctrl = d as JogShuttleWheel;
            if (ctrl == null)
            {
                return;
            }

            ctrl.ParseShuttleSpeeds();
        }

        #endregion
    }

    public class WheelStateConverter : IValueConverter
    {
        /// <summary>
        /// Returns a bool when value is a WheelStates and param names a member, e.g. Shuttling with
        /// "Shuttling" gives true. Other input, including a name that makes Enum.Parse throw
        /// ArgumentException, gives null.
        /// </summary>
        public object Convert(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
        {
            try
            {
                if (value != null && param != null && value.GetType() == typeof(WheelStates) && param.GetType() == typeof(string))
                {
                    return ((WheelStates)value == (WheelStates)Enum.Parse(typeof(WheelStates), (string)param));
                }
            }
            catch (ArgumentException)
            {
                // do nothing, just means the value is not a WheelStates value
            }
            return null;
        }

        /// <summary>
        /// Ignores value and returns the state named by param, so a toggle bound this way writes
        /// its own parameter state back.
        /// </summary>
        public object ConvertBack(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
        {
            try
            {
                if (param != null && param.GetType() == typeof(string))
                {
                    return (WheelStates)Enum.Parse(typeof(WheelStates), (string)param);
                }
            }
            catch (ArgumentException)
            {
                // do nothing, just means the value is not a WheelStates value
            }
            return null;
        }
    }

    public class JogEventArgs : EventArgs
    {
        /// <summary>
        /// OnMouseMove passes the nudge after spacing, not the raw notch count.
        /// </summary>
        public JogEventArgs(int notchesMoved)
        {
            NotchesMoved = notchesMoved;
        }

        public int NotchesMoved
        {
            get;
            set;
        }
    }

    public class ShuttleEventArgs : EventArgs
    {
        /// <summary>
        /// Signed: a negative shuttle position gives a negative speed.
        /// </summary>
        public ShuttleEventArgs(int speed)
        {
            Speed = speed;
        }

        public int Speed
        {
            get;
            set;
        }
    }
}

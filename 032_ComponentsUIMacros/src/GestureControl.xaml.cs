/*
 * Code-behind for a WPF user control that turns left clicks on its parts into requests to start
 * capturing a gesture, to clear or cancel it, or to step to a conflicting gesture. Its state lives
 * only in dependency properties. Changes to GestureText, IsListening or HasLearnError all
 * recompute CanCancelOrReset, and that property's setter keeps NotCanCancelOrReset as its inverse.
 * Mouse handlers are attached in OnLoaded, and only outside the designer. The control never sets
 * IsListening itself: clicks raise IsListeningModeChanged or CancelResetClicked for the owner to
 * act on, and a click on the conflict label goes to ConfigurationManager instead.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Components.UI.Macros
{
    /// <summary>
    /// Interaction logic for GestureControl.xaml
    /// </summary>
    public partial class GestureControl : UserControl
    {
        /// <summary>
        /// The change callback recomputes CanCancelOrReset; the empty default means a new control
        /// starts with nothing to clear.
        /// </summary>
        public static readonly DependencyProperty GestureTextProperty =
           DependencyProperty.Register("GestureText", typeof(string), typeof(GestureControl), new UIPropertyMetadata(String.Empty, OnGestureTextPropertyChanged));

        public static readonly DependencyProperty IsConflictedProperty =
            DependencyProperty.Register("IsConflicted", typeof(bool), typeof(GestureControl), new UIPropertyMetadata(false));

        public static readonly DependencyProperty LearningTextProperty =
            DependencyProperty.Register("LearningText", typeof(string), typeof(GestureControl), new UIPropertyMetadata("Listening ..."));

        public static readonly DependencyProperty LearnErrorTextProperty =
            DependencyProperty.Register("LearnErrorText", typeof(string), typeof(GestureControl), new UIPropertyMetadata("Invalid Key Combo"));

        /// <summary>
        /// The single Gesture object created here is the default value that every GestureControl
        /// reads until Gesture is set on it.
        /// </summary>
        public static readonly DependencyProperty GestureProperty =
            DependencyProperty.Register("Gesture", typeof(Gesture), typeof(GestureControl), new UIPropertyMetadata(new Gesture(GestureType.Keyboard, String.Empty)));

        public static readonly DependencyProperty IsListeningProperty =
           DependencyProperty.Register("IsListening", typeof(bool), typeof(GestureControl), new UIPropertyMetadata(false, OnIsListeningPropertyChanged));

        /// <summary>
        /// The callback for this flag does not read the flag; it only triggers the same
        /// CanCancelOrReset recompute as the other two callbacks.
        /// </summary>
        public static readonly DependencyProperty HasLearnErrorProperty =
           DependencyProperty.Register("HasLearnError", typeof(bool), typeof(GestureControl), new UIPropertyMetadata(false, OnLearnErrorPropertyChanged));

        public static readonly DependencyProperty CanCancelOrResetProperty =
            DependencyProperty.Register("CanCancelOrReset", typeof(bool), typeof(GestureControl), new UIPropertyMetadata(false));

        /// <summary>
        /// Holds the inverse of CanCancelOrReset, written by the CanCancelOrReset setter and by the
        /// constructor.
        /// </summary>
        public static readonly DependencyProperty NotCanCancelOrResetProperty =
           DependencyProperty.Register("NotCanCancelOrReset", typeof(bool), typeof(GestureControl), new UIPropertyMetadata(false));

        public static readonly DependencyProperty CanListenProperty =
           DependencyProperty.Register("CanListen", typeof(bool), typeof(GestureControl), new UIPropertyMetadata(false));

        /// <summary>
        /// Decides when a click starts listening: Press and Hover act on mouse down, while any
        /// other value waits for mouse up.
        /// </summary>
        public static readonly DependencyProperty ClickModeProperty =
          DependencyProperty.Register("ClickMode", typeof(ClickMode), typeof(GestureControl), new UIPropertyMetadata(ClickMode.Press));

        public static readonly DependencyProperty GestureTypeProperty =
            DependencyProperty.Register("GestureType", typeof(GestureType), typeof(GestureControl), new UIPropertyMetadata(GestureType.Keyboard));

        public event EventHandler CancelResetClicked;

        /// <summary>
        /// Raised to ask the owner to begin capture; nothing in this class changes IsListening in
        /// response.
        /// </summary>
        public event EventHandler IsListeningModeChanged;

        public string GestureText
        {
            get
            {
                return (string)GetValue(GestureTextProperty);
            }
            set
            {
                SetValue(GestureTextProperty, value);
            }
        }

        public bool IsConflicted
        {
            get
            {
                return (bool)GetValue(IsConflictedProperty);
            }
            set
            {
                SetValue(IsConflictedProperty, value);
            }
        }

        public string LearningText
        {
            get
            {
                return (string)GetValue(LearningTextProperty);
            }
            set
            {
                SetValue(LearningTextProperty, value);
            }
        }

        public string LearnErrorText
        {
            get
            {
                return (string)GetValue(LearnErrorTextProperty);
            }
            set
            {
                SetValue(LearnErrorTextProperty, value);
            }
        }

        public bool IsListening
        {
            get
            {
                return (bool)GetValue(IsListeningProperty);
            }
            set
            {
                SetValue(IsListeningProperty, value);
            }
        }

        public bool HasLearnError
        {
            get
            {
                return (bool)GetValue(HasLearnErrorProperty);
            }
            set
            {
                SetValue(HasLearnErrorProperty, value);
            }
        }

        public bool CanCancelOrReset
        {
            get
            {
                return (bool)GetValue(CanCancelOrResetProperty);
            }
            set
            {
                SetValue(CanCancelOrResetProperty, value);
                // All three change callbacks assign through this setter, which is what keeps the
                // inverse in step with CanCancelOrReset.
                NotCanCancelOrReset = !value;
            }
        }

        public bool NotCanCancelOrReset
        {
            get
            {
                return (bool)GetValue(NotCanCancelOrResetProperty);
            }
            set
            {
                SetValue(NotCanCancelOrResetProperty, value);
            }
        }

        public bool CanListen
        {
            get
            {
                return (bool)GetValue(CanListenProperty);
            }
            set
            {
                SetValue(CanListenProperty, value);
            }
        }

        public ClickMode ClickMode
        {
            get
            {
                return (ClickMode)GetValue(ClickModeProperty);
            }
            set
            {
                SetValue(ClickModeProperty, value);
            }
        }

        public GestureType GestureType
        {
            get
            {
                return (GestureType)GetValue(GestureTypeProperty);
            }
            set
            {
                SetValue(GestureTypeProperty, value);
            }
        }



        public GestureControl()
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Handlers are wired only at run time, so the designer never runs the click logic.
                Loaded += OnLoaded;
            }
            InitializeComponent();
            // Both flags default to false, so the inverse is set to true here to match
            // CanCancelOrReset's starting value of false.
            NotCanCancelOrReset = true;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Detaching first means that a later Loaded, for example after the control is re-added
            // to the tree, does not attach the mouse handlers a second time.
            Loaded -= OnLoaded;
            ClickToSetRectangle.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            // The clear button raises CancelResetClicked on mouse down, and e.Handled is left
            // unchanged.
            Clear_X_button.PreviewMouseLeftButtonDown += OnCancelResetClicked;
        }

        private void OnCancelResetClicked(object sender, MouseButtonEventArgs e)
        {
            if (CancelResetClicked != null)
            {
                CancelResetClicked(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handles a press on the click area. It ignores the press while listening or when
        /// listening is disabled. It either defers to mouse up, steps to a conflict, or asks the
        /// owner to start listening.
        /// </summary>
        void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsListening || !CanListen)
            {
                return;
            }

            // For example, ClickMode.Release reaches this branch: only the up handler is attached,
            // and the conflict-label test is never made for that click.
            if (ClickMode != ClickMode.Press && ClickMode != ClickMode.Hover)
            {
                ClickToSetRectangle.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
                return;
            }
            Keyboard.ClearFocus();
            // Removes an up handler left by an earlier press made in another click mode, so that
            // the coming release cannot raise IsListeningModeChanged a second time.
            ClickToSetRectangle.PreviewMouseLeftButtonUp -= OnPreviewMouseLeftButtonUp;
            // A press inside lbl_Conflict's rendered bounds steps to the next conflicting gesture
            // for this type and text, and listening is not requested.
            bool isMouseOverConflictLabel = IsMouseTruelyOver(lbl_Conflict, e);
            if (isMouseOverConflictLabel)
            {
                ConfigurationManager.GotoNextGestureConflictFromLastSelected(this.GestureType, GestureText);
                // Marking the preview event handled keeps the press from reaching later handlers
                // on its route.
                e.Handled = true;
            }
            else
            {
                if (IsListeningModeChanged != null)
                {
                    IsListeningModeChanged(this, EventArgs.Empty);
                }
            }
        }

        void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The guards are checked again because IsListening or CanListen can change between
            // press and release. On an early return this handler stays attached.
            if (IsListening || !CanListen)
            {
                return;
            }
            // After one Release-mode click, only the up handler is detached; the next press
            // attaches it again.
            ClickToSetRectangle.PreviewMouseLeftButtonUp -= OnPreviewMouseLeftButtonUp;
            if (IsListeningModeChanged != null)
            {
                IsListeningModeChanged(this, EventArgs.Empty);
            }

        }

        /// <summary>
        /// Hit-tests by bounds, with both edges inclusive. For an 80 by 20 label, a point at (80,
        /// 20) counts as over it, while (-1, 5) or (81, 0) does not. A null element gives false.
        /// </summary>
        private bool IsMouseTruelyOver(UIElement element, MouseButtonEventArgs e)
        {
            if (element != null)
            {
                Point position = e.GetPosition(element);
                if (position.X >= 0 && position.Y >= 0)
                {
                    if (position.X <= element.RenderSize.Width)
                    {
                        if (position.Y <= element.RenderSize.Height)
                        {
                            // Mouse location in Control. Trigger click.
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public static void OnGestureTextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is GestureControl)
            {
                GestureControl gestureControl = (GestureControl)sender;
                // Example: empty text while listening gives true, so cancel is offered. When
                // listening then ends with the text still empty, the result becomes false.
                if (!String.IsNullOrEmpty(gestureControl.GestureText) || gestureControl.IsListening)
                {
                    gestureControl.CanCancelOrReset = true;
                }
                else
                {
                    gestureControl.CanCancelOrReset = false;
                }
            }
        }

        public static void OnIsListeningPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is GestureControl)
            {
                GestureControl gestureControl = (GestureControl)sender;
                // Same rule as for text changes, run when listening starts or stops, so cancel
                // stays available during capture even with no gesture set.
                if (!String.IsNullOrEmpty(gestureControl.GestureText) || gestureControl.IsListening)
                {
                    gestureControl.CanCancelOrReset = true;
                }
                else
                {
                    gestureControl.CanCancelOrReset = false;
                }
            }
        }

        public static void OnLearnErrorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is GestureControl)
            {
                GestureControl gestureControl = (GestureControl)sender;
                // The rule ignores HasLearnError itself, so an error state alone never makes
                // cancel or reset available.
                if (!String.IsNullOrEmpty(gestureControl.GestureText) || gestureControl.IsListening)
                {
                    gestureControl.CanCancelOrReset = true;
                }
                else
                {
                    gestureControl.CanCancelOrReset = false;
                }
            }
        }
    }
}

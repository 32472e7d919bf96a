using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Framework.UI;
using Framework.UI.Localization;

namespace Components.UI.Macros
{
  /// <summary>
  /// Represents the transport control.
  /// </summary>
  public partial class TransportControl : UserControl
  {
    #region Fields

    /// <summary>
    /// The dependnecy property of hide gestures.
    /// </summary>
    public static readonly DependencyProperty HideGesturesProperty = DependencyProperty.Register("HideGestures", typeof(Boolean), typeof(TransportControl), new UIPropertyMetadata(false));

    /// <summary>
    /// The dependnecy property of hide transport deck.
    /// </summary>
    public static readonly DependencyProperty HideTransportDeckProperty = DependencyProperty.Register("HideTransportDeck", typeof(Boolean), typeof(TransportControl), new UIPropertyMetadata(false));
    #endregion

    #region Constructor

    /// <summary>
    /// Hides the gestures.
    /// </summary>
    /// <value><c>true</c> if [hide gestures]; otherwise, <c>false</c>.</value>
    public bool HideGestures
    {

      get { return (bool)GetValue(HideGesturesProperty); }
      set { SetValue(HideGesturesProperty, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [hide transport deck].
    /// </summary>
    /// <value><c>true</c> if [hide transport deck]; otherwise, <c>false</c>.</value>
    public bool HideTransportDeck
    {
      get { return (bool)GetValue(HideTransportDeckProperty); }
      set { SetValue(HideTransportDeckProperty, value); }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TransportControl"/> class.
    /// </summary>
    public TransportControl()
    {
      // Loaded is wired only at run time, so the designer never runs OnLoaded, which calls into
      // ConfigurationManager and fills the speed list.
      if (!DesignerProperties.GetIsInDesignMode(this))
      {
        Loaded += OnLoaded;
      }
      InitializeComponent();
    }

    #endregion

    #region Events

    /// <summary>
    /// Occurs when [play clicked].
    /// </summary>
    public event CancelEventHandler PlayClicked;

    

    /// <summary>
    /// Occurs when [stop clicked].
    /// </summary>
    public event CancelEventHandler StopClicked;

    /// <summary>
    /// Occurs when [record clicked].
    /// </summary>
    public event CancelEventHandler RecordClicked;

    /// <summary>
    /// Occurs when [loop clicked].
    /// </summary>
    public event CancelEventHandler LoopClicked;

    /// <summary>
    /// Occurs when [primary gesture clicked].
    /// </summary>
    public event EventHandler PrimaryGestureClicked;

    /// <summary>
    /// Occurs when [secondary gesture clicked].
    /// </summary>
    public event EventHandler SecondaryGestureClicked;

    /// <summary>
    /// Occurs when [alternate gesture clicked].
    /// </summary>
    public event EventHandler AlternateGestureClicked;

    /// <summary>
    /// occurs when secon alternate gesture is clicked
    /// </summary>
    public event EventHandler SecondAlternateGestureClicked;

    #endregion

    #region Private Methods

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // Unhooked first because Loaded can fire again when the control is re-parented; without this
      // every handler below would be attached twice and each click would act twice.
      Loaded -= OnLoaded;
      Gesture_1.IsListeningModeChanged += OnIsListeningModeChanged;
      Gesture_2.IsListeningModeChanged += OnIsListeningModeChanged;
      Gesture_3.IsListeningModeChanged += OnIsListeningModeChanged;
      Gesture_4.IsListeningModeChanged += OnIsListeningModeChanged;
      // The speed entries are plain strings, and SetPlayspeed receives the selected text as it
      // stands, for example "75%" or the localized snapshot label.
      Playspeed_Combobox.Items.Add("25%");
      Playspeed_Combobox.Items.Add("50%");
      Playspeed_Combobox.Items.Add("75%");
      Playspeed_Combobox.Items.Add("100%");
      Playspeed_Combobox.Items.Add("200%");
      Playspeed_Combobox.Items.Add("400%");
      Playspeed_Combobox.Items.Add(Strings.Snapshot);
      // Attached only after the items are added, so filling the list raises no selection change
      // and sets no speed.
      Playspeed_Combobox.SelectionChanged += OnPlayspeedSelectionChanged;

      // Play acts on release while loop and record act on press, so a press on play can still be
      // dragged off without starting playback.
      Play_Toggle_Button.ClickMode = ClickMode.Release;
      Loop_Toggle_Button.ClickMode = ClickMode.Press;
      Rec_Toggle_Button.ClickMode = ClickMode.Press;
      Play_Toggle_Button.Click += OnPlayClicked;
      Loop_Toggle_Button.Click += OnLoopClicked;
      Rec_Toggle_Button.Click += OnRecordButtonClicked;
      Stop_Toggle_Button.Click += OnStopClicked;
      Gesture_1.CancelResetClicked += OnGestureResetClicked;
      Gesture_2.CancelResetClicked += OnGestureResetClicked;
      Gesture_3.CancelResetClicked += OnGestureResetClicked;
      Gesture_4.CancelResetClicked += OnGestureResetClicked;
      reset_Button.Click += OnResetButtonClicked;
    }

    /// <summary>
    /// Resets to default gestures.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void OnResetButtonClicked(object sender, RoutedEventArgs e)
    {
       ConfigurationManager.ResetToDefaultGestures();
    }

    /// <summary>
    /// Called when [play clicked].
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void OnPlayClicked(object sender, RoutedEventArgs e)
    {
      // Cancel starts false, so a subscriber that leaves the args untouched lets the default
      // action run.
      CancelEventArgs args = new CancelEventArgs(false);
      if (PlayClicked != null)
      {
        PlayClicked(this, args);
        if(args.Cancel == false)
        {
          ConfigurationManager.Play();
        }
        // Playback may have been refused or cancelled, so the toggle is unchecked to keep the
        // button from showing a state that is not running. This only happens when a subscriber
        // exists.
        if(ConfigurationManager.IsPlaying == false)
        {
          Play_Toggle_Button.IsChecked = false;
        }
      }
      else
      {
         // With no subscriber, the toggle is left as the click set it.
         ConfigurationManager.Play();
      }
    }

    /// <summary>
    /// Called when [record button clicked].
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void OnRecordButtonClicked(object sender, RoutedEventArgs e)
    {
      CancelEventArgs args = new CancelEventArgs(false);
      if(RecordClicked != null)
      {
        RecordClicked(this, args);
        if (args.Cancel == false)
        {
          // Record is always called with false from this control.
          ConfigurationManager.Record(false);
        }
      }
      else
      {
        ConfigurationManager.Record(false);
      }
    }

    /// <summary>
    /// Called when [stop clicked].
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void OnStopClicked(object sender, RoutedEventArgs e)
    {
      CancelEventArgs args = new CancelEventArgs(false);
      if (StopClicked != null)
      {
        StopClicked(this, args);
        if (args.Cancel == false)
        {
          ConfigurationManager.Stop();
        }
      }
      else
      {
        ConfigurationManager.Stop();
      }     
    }

    /// <summary>
    /// Called when [loop clicked].
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void OnLoopClicked(object sender, RoutedEventArgs e)
    {
      // Unhooked for the duration of the call so that anything a subscriber does to the button
      // cannot re-enter this handler.
      Loop_Toggle_Button.Click -= OnLoopClicked;
      CancelEventArgs args = new CancelEventArgs(false);
      if (LoopClicked != null)
      {
        LoopClicked(this, args);
        if (args.Cancel == false)
        {
          // IsChecked is a nullable bool, and an indeterminate state is read as not looped.
          ConfigurationManager.SetLooped(Loop_Toggle_Button.IsChecked ?? false);
        }
      }
      else
      {
        ConfigurationManager.SetLooped(Loop_Toggle_Button.IsChecked ?? false);
      }
      // Reattached on the normal path only; if a subscriber or SetLooped throws, the button stays
      // without this handler.
      Loop_Toggle_Button.Click += OnLoopClicked;
    }

    /// <summary>
    /// Called when [playspeed selection changed].
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
    private void OnPlayspeedSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // When the transport deck is hidden, a speed selection is not passed on at all.
      if (!HideTransportDeck)
      {

        // Detached so that a selection changed during SetPlayspeed does not call back into this
        // handler.
        Playspeed_Combobox.SelectionChanged -= OnPlayspeedSelectionChanged;
        // A disabled combo box still raises selection changes when set from code, and those are
        // not treated as user choices.
        if (Playspeed_Combobox.IsEnabled)
        {
          // The selected item may not be a string, and the "as" cast then passes null.
          ConfigurationManager.SetPlayspeed(Playspeed_Combobox.SelectedItem as string);
        }
        Playspeed_Combobox.SelectionChanged += OnPlayspeedSelectionChanged;
      }
    }

    /// <summary>
    /// Called when [is listening mode changed].
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnIsListeningModeChanged(object sender, EventArgs e)
    {
      // The four slots share one handler and are told apart by reference. A subscriber replaces
      // the default recording for its slot rather than running before it.
      if (sender == Gesture_1)
      {
        if (PrimaryGestureClicked != null)
        {
          PrimaryGestureClicked(this, EventArgs.Empty);
        }
        else
        {
          ConfigurationManager.RecordPrimaryGesture();
        }
      }
      else if (sender == Gesture_2)
      {
        if (SecondaryGestureClicked != null)
        {
          SecondaryGestureClicked(this, EventArgs.Empty);
        }
        else
        {
          ConfigurationManager.RecordSecondaryGesture();
        }
      }
      else if (sender == Gesture_3)
      {
        if (AlternateGestureClicked != null)
        {
          AlternateGestureClicked(this, EventArgs.Empty);
        }
        else
        {
          ConfigurationManager.RecordAlternateGesture();
        }
      }
      else if (sender == Gesture_4)
      {
        if (SecondAlternateGestureClicked != null)
        {
          SecondAlternateGestureClicked(this, EventArgs.Empty);
        }
        else
        {
          ConfigurationManager.RecordSecondAlternateGesture();
        }
      }
    }

    /// <summary>
    /// Called when [gesture reset clicked].
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnGestureResetClicked(object sender, EventArgs e)
    {
      // Reset has no cancellable event and always goes straight to the configuration for the
      // matching slot.
      if (sender == Gesture_1)
      {
        ConfigurationManager.CancelOrResetPrimaryGesture();
      }
      else if (sender == Gesture_2)
      {
        ConfigurationManager.CancelOrResetSecondaryGesture();
      }
      else if (sender == Gesture_3)
      {
        ConfigurationManager.CancelOrResetAlternateGesture();
      }
      else if (sender == Gesture_4)
      {
        ConfigurationManager.CancelOrResetSecondAlternateGesture();
      }
    }

    #endregion
  }
}

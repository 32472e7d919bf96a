/*
 * A user control that edits a downstream key model through two preset combo boxes, left and right,
 * and a crossfade button, and sends the user's choices to the shortcuts service as commands.
 * Assigning Model suspends the model's change handling, moves the PresetIndex listener to the new
 * model, binds EffectName, restores both combo selections from the model's Extra attributes and
 * runs SyncSelection before resuming. The selection setters write the indices back into Extra, so
 * the next assignment can restore them. Speed, reverse and ping-pong edits go to a
 * PresetConverter.Preset wrapper when that is the editor's DataContext, and otherwise to the
 * model. The two converters turn a preset index into a display name, or into the live transition
 * or a wrapper for one preset.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using Components.UI.Controls;
using Components.UI.Styles;
using Framework.UI;
using Components.UI.Services.Services;
using Components.UI.Config;
using System.Windows.Media.Animation;
using Components.UI.Shortcuts;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Macros;
using Components.UI.Switcher.Models;
using System.Globalization;
using Components.UI.FileBrowsers.FileBrowserHelper;
using Components.UI.WebBrowser;
using Components.UI.VideoControls;

namespace Components.UI.Switcher
{
  /// <summary>
  /// Interaction logic for RockerDSK.xaml
  /// </summary>
  public partial class RockerDsk : UserControl, INotifyPropertyChanged
  {
    public enum TakeModeType
    {
      Cut,
      Auto
    }

    //---Model---//
    private DskModel _model;

    public DskModel Model
    {
      get
      {
        return _model;
      }

      set
      {
        // Reassigning the same model does nothing, so it does not reset the selections or rebind.
        if (_model == value)
        {
          return;
        }

        if (value != null)
        {
          // Suspension starts before the try. The finally block resumes it even if rebinding or
          // reading Extra throws.
          value.SuspendChanges();
        }

        try
        {
          if (_model != null)
          {
            // This detaches the handler from the old model so that model no longer calls into this
            // control. SyncSelection would also ignore it, because its sender would no longer be
            // Model.
            DependencyPropertyDescriptor.FromProperty(DskModel.PresetIndexProperty, typeof(DskModel)).RemoveValueChanged(_model, SyncSelection);
          }

          _model = value;
          NotifyPropertyChanged("Model");

          // Each call replaces the previous binding, so EffectName always follows the current
          // model.
          SetBinding(EffectNameProperty, new Binding("EffectName") { Source = value, Mode = BindingMode.TwoWay });

          if (value != null)
          {
            DependencyPropertyDescriptor.FromProperty(DskModel.PresetIndexProperty, typeof(DskModel)).AddValueChanged(value, SyncSelection);
          }

          if (value != null && value.Extra != null)
          {
            // The backing fields are written directly, not through the setters, so restoring a
            // selection does not write it back into Extra with AddExtra.
            if (value.Extra.Attribute("selected_index_left") != null)
            {
              var index = (int)value.Extra.Attribute("selected_index_left");
              if (_leftSelectedIndex != index)
              {
                _leftSelectedIndex = index;
                NotifyPropertyChanged("LeftSelectedIndex");
              }
            }

            if (value.Extra.Attribute("selected_index_right") != null)
            {
              var index = (int)value.Extra.Attribute("selected_index_right");
              if (_rightSelectedIndex != index)
              {
                _rightSelectedIndex = index;
                NotifyPropertyChanged("RightSelectedIndex");
              }
            }
          }

          // Passing _model as sender lets it pass the sender check in SyncSelection. With a null
          // model it returns at once.
          SyncSelection(_model, null);
        }
        finally
        {
          if (value != null)
          {
            value.ResumeChanges();
          }
        }
      }
    }

    /// <summary>
    /// Runs on each PresetIndex change and after a model is assigned. When the new preset is not
    /// shown on either side, it moves to the left combo.
    /// </summary>
    private void SyncSelection(object sender, EventArgs e)
    {
      if (Model == null || sender != Model)
      {
        return;
      }

      // Indices 0 and 1 are cut and fade (see EffectNameConverter), so they never move a combo.
      // Example: left 2, right 3, PresetIndex 5 gives LeftSelectedIndex 5. PresetIndex 3 or 1
      // changes nothing.
      if (RightSelectedIndex == Model.PresetIndex || LeftSelectedIndex == Model.PresetIndex || Model.PresetIndex < 2)
      {
        return;
      }

      LeftSelectedIndex = Model.PresetIndex;
    }

    //---Services---//
    private IShortcutsService _shortcutsService;

    /// <summary>
    /// Resolved on first access and then cached. A null result is not cached, so each later access
    /// tries again.
    /// </summary>
    public IShortcutsService ShortcutsService
    {
      get
      {
        if (_shortcutsService == null)
        {
          _shortcutsService = ServiceResolver.ResolveService<IShortcutsService>();
        }

        return _shortcutsService;
      }
    }

    //--Anim---

    private Storyboard _showSpeedStoryboardLeft;
    /// <summary>
    /// Looked up in the constructor and may be null if the resource is absent. The speed callbacks
    /// check for null.
    /// </summary>
    private Storyboard _showSpeedStoryboardRight;

    //---Dependency Properties---//

    public static readonly DependencyProperty LeftTransitionSpeedProperty = DependencyProperty.Register("LeftTransitionSpeed", typeof(int), typeof(RockerDsk), new PropertyMetadata(new PropertyChangedCallback(LeftSpeedChanged)));
    /// <summary>
    /// Both speed properties are fed one-way from the selected combo item's Speed. Each change
    /// plays the matching storyboard.
    /// </summary>
    public static readonly DependencyProperty RightTransitionSpeedProperty = DependencyProperty.Register("RightTransitionSpeed", typeof(int), typeof(RockerDsk), new PropertyMetadata(new PropertyChangedCallback(RightSpeedChanged)));
    public static readonly DependencyProperty EffectNameProperty = DependencyProperty.Register("EffectName", typeof(string), typeof(RockerDsk),
      new PropertyMetadata(string.Empty, null, EffectName_Coerce));

    private static object EffectName_Coerce(DependencyObject d, object baseValue)
    {
      // A null Model keeps the base value. At preset index 0 or below a current name of "cut" (case
      // ignored) becomes "Fade". Any other current name is kept and the new base value is dropped.
      if (((RockerDsk)d).Model != null && ((RockerDsk)d).Model.PresetIndex <= 0)
      {
        var effect_name = ((RockerDsk)d).EffectName;
        return string.Equals(effect_name, "cut", StringComparison.CurrentCultureIgnoreCase) ? "Fade" : effect_name;
      }

      return baseValue;
    }

    public string EffectName
    {
      get
      {
        return (string)GetValue(EffectNameProperty);
      }
      set
      {
        SetValue(EffectNameProperty, value);
      }
    }

    private static void LeftSpeedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (!(d is RockerDsk rockerDskControl))
      {
        return;
      }

      // No animation while the model reports that it is loading.
      if (rockerDskControl._model != null && rockerDskControl._model.IsLoading)
      {
        return;
      }

      if (rockerDskControl._showSpeedStoryboardLeft != null)
      {
        rockerDskControl.BeginStoryboard(rockerDskControl._showSpeedStoryboardLeft);
      }
    }

    private static void RightSpeedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (!(d is RockerDsk rockerDskControl))
      {
        return;
      }

      if (rockerDskControl._model != null && rockerDskControl._model.IsLoading)
      {
        return;
      }

      if (rockerDskControl._showSpeedStoryboardRight != null)
      {
        rockerDskControl.BeginStoryboard(rockerDskControl._showSpeedStoryboardRight);
      }
    }

    /// <summary>
    /// The defaults point at the first entries after cut (0) and fade (1).
    /// </summary>
    private int _leftSelectedIndex = 2;
    private int _rightSelectedIndex = 3;

    public int LeftSelectedIndex
    {
      get
      {
        return _leftSelectedIndex;
      }

      set
      {
        if (value == _leftSelectedIndex)
        {
          return;
        }

        _leftSelectedIndex = value;
        NotifyPropertyChanged("LeftSelectedIndex");

        if (Model != null)
        {
          // This is the value that the Model setter reads back from the selected_index_left
          // attribute.
          Model.AddExtra("selected_index_left", value);
        }
      }
    }

    public int RightSelectedIndex
    {
      get
      {
        return _rightSelectedIndex;
      }

      set
      {
        if (value == _rightSelectedIndex)
        {
          return;
        }

        _rightSelectedIndex = value;
        NotifyPropertyChanged("RightSelectedIndex");

        if (Model != null)
        {
          Model.AddExtra("selected_index_right", value);
        }
      }
    }


    //---Constructor---//

    public RockerDsk()
    {
      InitializeComponent();

      // These must follow InitializeComponent, or the resources defined in the XAML are not found
      // yet.
      _showSpeedStoryboardLeft = TryFindResource("ShowLeftSpeedTextGrid") as Storyboard;
      _showSpeedStoryboardRight = TryFindResource("ShowRightSpeedTextGrid") as Storyboard;

      // The binding follows both a change of selected item and a Speed change on the current item,
      // and each fires LeftSpeedChanged.
      SetBinding(LeftTransitionSpeedProperty, new Binding("SelectedItem.Speed") { Source = CompCombo_left, Mode= BindingMode.OneWay});
      SetBinding(RightTransitionSpeedProperty, new Binding("SelectedItem.Speed") { Source = CompCombo_right, Mode = BindingMode.OneWay });
    }

    protected void NotifyPropertyChanged(string p)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(p));
      }
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    //---SelectionChange---//

    private void CompSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Ignored while the model locks changes, so selection updates made during loading or restore
      // send no commands.
      if (Model == null || Model.IsChangesLocked)
      {
        return;
      }

      if (ShortcutsService == null)
      {
        return;
      }

      // Combo index 1 selects fade. Any other index is sent shifted down by one. Example: index 3
      // sends select_index with 2, and index 0 sends -1.
      if ((sender as ComboBox).SelectedIndex == 1)
      {
        ShortcutsService.TriggerCommand(Model, "select_fade", null);
      }
      else
      {
        ShortcutsService.TriggerCommand(Model, "select_index", ((sender as ComboBox).SelectedIndex - 1));
      }

      Model.SetSpeed();
    }

    /// <summary>
    /// Marks the editor through Tag after the first mouse entry, then unsubscribes. TimeChanged
    /// ignores every change made before the user has pointed at it.
    /// </summary>
    private void TransitionSpeedSlider_MouseEnter(object sender, MouseEventArgs e)
    {
      (sender as SpeedComboControl).Tag = true;
      (sender as SpeedComboControl).MouseEnter -= TransitionSpeedSlider_MouseEnter;
    }

    private void TransitionSpeedSlider_TimeChanged(object sender, TimeDisplayChangedEventArgs e)
    {
      var speed_control = sender as SpeedComboControl;
      if (speed_control == null || speed_control.Tag == null)
      {
        return;
      }

      // Values over 30 seconds, counting the display multiplier, are rejected. Example: Seconds 20
      // × multiplier 2 = 40. Rebinding Seconds one-way to Speed puts the displayed value back from
      // the DataContext.
      if (speed_control.Seconds * speed_control.DisplayMultiplier > 30.0)
      {
        speed_control.SetBinding(SpeedComboControl.SecondsProperty,
                             new Binding("Speed") { Mode = BindingMode.OneWay });
        return;
      }

      if (Model == null || !Model.IsActive)
      {
        return;
      }

      // For a preset that is not the active one, the new time is stored only on the wrapper, which
      // then calls OnChange on the transition.
      if (speed_control.DataContext is PresetConverter.Preset)
      {
        (speed_control.DataContext as PresetConverter.Preset).Speed = speed_control.Seconds;
        speed_control.SetBinding(SpeedComboControl.SecondsProperty,
                      new Binding("Speed") { Mode = BindingMode.OneWay });
        return;
      }

      // After the model takes the speed, the one-way binding is restored, so the editor again
      // shows the bound Speed.
      Model.SetSpeed(speed_control.Seconds);

      speed_control.SetBinding(SpeedComboControl.SecondsProperty,
                              new Binding("Speed") { Mode = BindingMode.OneWay });

      // While a TimeCodeDisplay still holds the mouse capture, the user is still dragging, so
      // focus is returned only after that.
      if (!(Mouse.Captured is TimeCodeDisplay))
      {
        CompCombo_left.ActivateWindow();
        CompCombo_right.ActivateWindow();
      }
    }

    private void MouseDownRight(object sender, MouseButtonEventArgs e)
    {
      // Re-applies the right combo's current selection. CompSelectionChanged does not use the
      // event args, so passing null is enough.
      CompSelectionChanged(CompCombo_right, null);
    }

    private void MouseDownLeft(object sender, MouseButtonEventArgs e)
    {
      CompSelectionChanged(CompCombo_left, null);
    }

    private void OpenComboClickedLeft(object sender, RoutedEventArgs e)
    {
      CompCombo_left.IsDropDownOpen = true;
    }

    private void OpenComboClickedRight(object sender, RoutedEventArgs e)
    {
      CompCombo_right.IsDropDownOpen = true;
    }

    private void SetPreset_Left(object oitem)
    {
      // Raises LeftSelectedIndex without changing the field, so bindings read the index again
      // after SetPresetInternal.
      SetPresetInternal(oitem);
      NotifyPropertyChanged("LeftSelectedIndex");
    }

    private void SetPreset_Right(object oitem)
    {
      SetPresetInternal(oitem);
      NotifyPropertyChanged("RightSelectedIndex");
    }

    private void ReversedChanged(object sender, EventArgs e)
    {
      var speed_control = (SpeedComboControl)sender;
      if (speed_control == null || Model == null || Model.IsChangesLocked)
      {
        return;
      }

      // A wrapper preset stores its own Reverse. Only the active transition goes through the
      // toggle_reverse command.
      if (speed_control.DataContext is PresetConverter.Preset)
      {
        (speed_control.DataContext as PresetConverter.Preset).Reverse = speed_control.IsReversed;
        return;
      }

      // The command runs between suspend and resume, and the finally block resumes the model even
      // if the command throws.
      Model.SuspendChanges();
      try
      {
        if (ShortcutsService != null)
        {
          ShortcutsService.TriggerCommand(Model, "toggle_reverse", speed_control.IsReversed);
        }
      }
      finally
      {
        Model.ResumeChanges();
      }
    }

    private void PingPongChanged(object sender, EventArgs e)
    {
      var speed_control = (SpeedComboControl)sender;
      if (speed_control == null || Model == null || Model.IsChangesLocked)
      {
        return;
      }

      // The same split as ReversedChanged: a wrapper stores PingPong itself, and the active
      // transition gets toggle_autoreverse.
      if (speed_control.DataContext is PresetConverter.Preset)
      {
        (speed_control.DataContext as PresetConverter.Preset).PingPong = speed_control.IsPingPong;
        return;
      }

      Model.SuspendChanges();
      try
      {
        if (ShortcutsService != null)
        {
          ShortcutsService.TriggerCommand(Model, "toggle_autoreverse", speed_control.IsPingPong);
        }
      }
      finally
      {
        Model.ResumeChanges();
      }
    }


    private void SpeedCombo_LostMouseCapture(object sender, MouseEventArgs e)
    {
      // Returns activation to the combos' windows once the speed editor releases the mouse.
      CompCombo_left.ActivateWindow();
      CompCombo_right.ActivateWindow();
    }

    private void SpeedButtonClicked(object sender, EventArgs e)
    {
      CompCombo_left.ActivateWindow();
      CompCombo_right.ActivateWindow();
    }

    private void SpeedButtonClicked(object sender, RoutedEventArgs e)
    {
    }

    private void OnyxToggleButton_Crossfade_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Marking the event handled stops the toggle button from processing the click itself. The
      // model's selection drives its state.
      e.Handled = true;
      if (Model == null)
      {
        return;
      }
      ShortcutsService.TriggerCommand(Model, "select_fade", null);
      Model.SetSpeed();
    }
  }

  public class EffectNameConverter: IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Expects the preset index first and the model second. Any other shape gives null.
      if (values == null || values.Length < 2 || !(values[0] is int index) || !(values[1] is DskModel model))
      {
        return null;
      }

      if (index == 0)
      {
        return "Cut";
      }
      else if (index == 1)
      {
        return "Fade";
      }

      // Indices of 2 and above are looked up by position. Example: index 4 gives
      // CompPresets[4].Alias.
      return model.CompPresets[index].Alias;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }

  public class PresetConverter: IMultiValueConverter
  {
    /// <summary>
    /// Wraps a transition preset that is not active. Each getter returns the preset's own value, or
    /// the transition's value when the preset has none.
    /// </summary>
    public class Preset: INotifyPropertyChanged
    {
      public DskModel.TransitionPreset BasePreset { get; set; }
      public double Duration { get; set; }

      public double Speed
      {
        get
        {
          return BasePreset.Speed ?? BasePreset.Model.Transition.Speed;
        }
        set
        {
          // A preset without its own value compares unequal to any value. Example: Speed null and
          // transition speed 1.5: reading gives 1.5, and setting 1.5 stores 1.5 as an explicit
          // value.
          if (BasePreset.Speed == value)
          {
            return;
          }

          BasePreset.Speed = value;
          // After the change is stored, the transition is told through OnChange when it is a
          // DskTransition.
          NotifyPropertyChanged("Speed");

          (BasePreset.Model.Transition as DskTransition)?.OnChange();
        }
      }

      public bool Reverse
      {
        get
        {
          return BasePreset.Reverse ?? BasePreset.Model.Transition.Reverse;
        }
        set
        {
          if (BasePreset.Reverse == value)
          {
            return;
          }

          BasePreset.Reverse = value;
          NotifyPropertyChanged("Reverse");
          (BasePreset.Model.Transition as DskTransition)?.OnChange();
        }
      }

      public bool PingPong
      {
        get
        {
          return BasePreset.PingPong ?? BasePreset.Model.Transition.PingPong;
        }
        set
        {
          if (BasePreset.PingPong == value)
          {
            return;
          }

          BasePreset.PingPong = value;
          NotifyPropertyChanged("PingPong");
          (BasePreset.Model.Transition as DskTransition)?.OnChange();
        }
      }

      public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

      private void NotifyPropertyChanged(string prop)
      {
        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
      }

      internal Preset(DskModel.TransitionPreset preset)
      {
        BasePreset = preset;

        if (preset == null)
        {
          return;
        }

        // Duration is read from the preset's file. A null preset leaves it at 0.
        Duration = DskModel.GetDuration(preset.Filename);
      }
    }

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Expects the preset first and the model's current index second.
      if (values == null || values.Length < 2 || !(values[0] is DskModel.TransitionPreset) || !(values[1] is int))
      {
        return null;
      }

      var comp_preset = values[0] as DskModel.TransitionPreset;
      int comp_index = (int)values[1];

      // When the preset sits at the given index, the model's live Transition is returned, so edits
      // act on it directly. Otherwise a new wrapper is created on every conversion. Example: a
      // preset at CompPresets[3] with index 3 gives Transition, and with index 2 gives a Preset.
      return comp_preset.Model.CompPresets[comp_index] == comp_preset ?
        (object)comp_preset.Model.Transition : new Preset(comp_preset);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}

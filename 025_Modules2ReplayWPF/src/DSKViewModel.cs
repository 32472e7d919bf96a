/*
 * Exposes the DSK model of one output index to WPF as dependency properties for transition length,
 * position, scale, crop, fade and source, each fed by a one-way binding to the model property of
 * the same name. The constructor registers reset, auto, take and next-rate shortcuts. Their
 * handlers either edit these properties or ask the switcher configuration to fade the key. The
 * constructor also subscribes to the fader, so the take shortcut's lit state follows it. Property
 * changes raise DataChanged or SourceChanged and, outside a binding refresh, switch on the
 * positioning or crop checkbox that matches the edited value. CvtDSKSource turns the model's
 * source value into a string of the form type or type|instance.
 */
using System;
using System.Text;
using System.Windows.Input;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;
using Components.UI.Shortcuts;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// View model for the DSK on one output. The output index is fixed at construction, and every
    /// model read goes through Model, which looks the DSK up in the overlays on each access.
    /// </summary>
    public class DSKViewModel : DpRecorder
    {
        #region Model Access -------------------------------------------------------

        /// <summary>
        /// Overlays container that holds the DSK models; Model returns null while this is null.
        /// </summary>
        private Overlays m_overlays;
        /// <summary>
        /// Zero-based output index. The serialization name passed to the base constructor uses
        /// index + 1, so output 0 becomes "dsk1".
        /// </summary>
        private int      m_outputIndex;

        private ExecuteShortcutCommand m_reset_position_cmd;
        private ExecuteShortcutCommand m_reset_crop_command;
        private ExecuteShortcutCommand m_auto_cmd;
        private ExecuteShortcutCommand m_take_cmd;
        public bool BlockShortcutRecording { get; set; }

        /// <summary>
        /// Commands for the view. Each is created with the same shortcut name that a handler is
        /// attached to in the constructor.
        /// </summary>
        public ICommand ResetPosCmd  { get { return m_reset_position_cmd; } }
        public ICommand ResetCropCmd { get { return m_reset_crop_command; } }
        public ICommand PerformAutoCmd { get { return m_auto_cmd; } }
        public ICommand PerformTakeCmd { get { return m_take_cmd; } }

        /// <summary>
        /// Not cached, so it reflects whatever DSK the overlays currently hold for this output. It
        /// returns null when there are no overlays.
        /// </summary>
        public DSKModel Model { get { if (m_overlays != null) { return m_overlays.GetDSKOnOutput(m_outputIndex); } return null; } }

        public DSKViewModel(Overlays overlays, int outputIndex)
            : base(string.Format("dsk{0}", outputIndex + 1))
        {
            // Built from the base class Converter before any binding exists.
            // RefreshSourceBindingToModel attaches it so the base conversion is chained with the
            // DSKSource-to-string step.
            m_source_binding_converter = new CvtDSKSource(Converter);

            // Both fields must be assigned before the first use of Model further down, because
            // Model reads them.
            m_outputIndex = outputIndex;
            m_overlays = overlays;

            // Both reset shortcuts share one handler, which tells them apart by the _position or
            // _crop ending.
            string cmdname = m_serializationName + "_reset_position";
            string settingsname = m_serializationName + "_reset_crop";

            m_reset_position_cmd = new ExecuteShortcutCommand(cmdname);
            m_reset_crop_command = new ExecuteShortcutCommand(settingsname);

            Shortcuts.GetShortcuts().AttachToShortcut(cmdname, this.HandleResetSettingsShortcut);
            Shortcuts.GetShortcuts().AttachToShortcut(settingsname, this.HandleResetSettingsShortcut);


            // force the shortcut name to be based off the graphics layer's serialization name
            // so that it may be presumed based upon the output index. (e.g. Auto DSK2 is "dsk2_auto")
            string autoname = m_serializationName + "_auto";
            string takename = m_serializationName + "_take";

            m_auto_cmd = new ExecuteShortcutCommand  (autoname);
            m_take_cmd = new ExecuteShortcutCommand  (takename);

            // Auto and take also share one handler, which dispatches on the _auto or _take ending.
            Shortcuts.GetShortcuts().AttachToShortcut( autoname, this.HandleToggleShortcut);
            Shortcuts.GetShortcuts().AttachToShortcut( takename, this.HandleToggleShortcut);

            // Seeds the take shortcut's state from the current fader and lights it only when the
            // fader is fully On. OnFaderPropertyChanged keeps it current afterwards. This line
            // needs Model to be non-null.
            Shortcuts.GetShortcuts().SetState(takename, Model.Fader.State ==  FaderState.On);

            // Keeps the take shortcut's state in step with later fader changes.
            Model.Fader.PropertyChanged += OnFaderPropertyChanged;

            // Cycles LengthMultiplier through the three speed presets.
            string nextprsetCmdName      = m_serializationName + "_next_fxrate_preset";
            Shortcuts.GetShortcuts().AttachToShortcut( nextprsetCmdName, this.HandleNextFXRatePresetShortcut);
        }

        #endregion Model Access ----------------------------------------------------

        #region View Property Definitions ------------------------------------------

        #region Property FXPath -------------------------

        public string FXPath
        {
            get { return (string)GetValue(FXPathProperty); }
            set { SetValue(FXPathProperty, value); }
        }

        /// <summary>
        /// Unlike the other data properties, FXPath gets no binding in RefreshBindingsToModel, so
        /// it changes only when set directly. It still raises DataChanged through OnDataChanged.
        /// </summary>
        public static readonly DependencyProperty FXPathProperty =
            DependencyProperty.Register("FXPath",
                typeof(string),
                typeof(DSKViewModel),
                new UIPropertyMetadata(""/* default value */, OnDataChanged));

        #endregion Property FXPath ----------------------

        #region Property DefaultLength -------------------------

        public double DefaultLength
        {
            get { return (double)GetValue(DefaultLengthProperty); }
            set { SetValue(DefaultLengthProperty, value); }
        }

        /// <summary>
        /// Bound to the model's DefaultLength and stays 1.0 until the binding supplies a value.
        /// </summary>
        public static readonly DependencyProperty DefaultLengthProperty =
            DependencyProperty.Register("DefaultLength",
                typeof(double),
                typeof(DSKViewModel),
                new UIPropertyMetadata(1.0/* default value */, OnDataChanged));

        #endregion Property DefaultLength ----------------------

        #region Property LengthMultiplier -------------------------

        public double LengthMultiplier
        {
            get { return (double)GetValue(LengthMultiplierProperty); }
            set { SetValue(LengthMultiplierProperty, value); }
        }

        /// <summary>
        /// Bound to the model's LengthMultiplier and stepped through the speed constants below by
        /// HandleNextFXRatePresetShortcut.
        /// </summary>
        public static readonly DependencyProperty LengthMultiplierProperty =
            DependencyProperty.Register("LengthMultiplier",
                typeof(double),
                typeof(DSKViewModel),
                new UIPropertyMetadata(1.0/* default value */, OnDataChanged));

        #endregion Property LengthMultiplier ----------------------

        #region Speed Multiplier Constants -------------------------

        /// <summary>
        /// Preset values for LengthMultiplier: Slow uses the largest multiplier (2.0) and Fast the
        /// smallest (0.5). All three are exactly representable doubles, which lets the preset
        /// handler compare them with ==.
        /// </summary>
        public double SlowFXSpeed
        {
            get { return 2.0; }
        }

        public double MediumFXSpeed
        {
            get { return 1.0; }
        }

        public double FastFXSpeed
        {
            get { return 0.5; }
        }

        #endregion Speed Multiplier Constants ----------------------

        #region Property EnablePositioning -------------------------

        public bool EnablePositioning
        {
            get { return (bool)GetValue(EnablePositioningProperty); }
            set { SetValue(EnablePositioningProperty, value); }
        }

        /// <summary>
        /// Switched on by EnableCheckBoxes when an offset or scale changes, and switched off by the
        /// reset-position shortcut.
        /// </summary>
        public static readonly DependencyProperty EnablePositioningProperty =
            DependencyProperty.Register("EnablePositioning",
                typeof(bool),
                typeof(DSKViewModel),
                new UIPropertyMetadata(false/* default value */, OnDataChanged));

        #endregion Property EnablePositioning ----------------------

        #region Property OffsetX -------------------------

        public double OffsetX
        {
            get { return (double)GetValue(OffsetXProperty); }
            set { SetValue(OffsetXProperty, value); }
        }

        /// <summary>
        /// Offsets default to 0.0. Changing one outside a binding refresh also sets
        /// EnablePositioning.
        /// </summary>
        public static readonly DependencyProperty OffsetXProperty =
            DependencyProperty.Register("OffsetX",
                typeof(double),
                typeof(DSKViewModel),
                new UIPropertyMetadata(0.0/* default value */, OnDataChanged));

        #endregion Property OffsetX ----------------------

        #region Property OffsetY -------------------------

        public double OffsetY
        {
            get { return (double)GetValue(OffsetYProperty); }
            set { SetValue(OffsetYProperty, value); }
        }

        public static readonly DependencyProperty OffsetYProperty =
            DependencyProperty.Register("OffsetY",
                typeof(double),
                typeof(DSKViewModel),
                new UIPropertyMetadata(0.0/* default value */, OnDataChanged));

        #endregion Property OffsetY ----------------------

        #region Property ScaleX -------------------------

        public double ScaleX
        {
            get { return (double)GetValue(ScaleXProperty); }
            set { SetValue(ScaleXProperty, value); }
        }

        /// <summary>
        /// Scales default to 1.0, which is the value the reset-position shortcut restores.
        /// </summary>
        public static readonly DependencyProperty ScaleXProperty =
            DependencyProperty.Register("ScaleX",
                typeof(double),
                typeof(DSKViewModel),
                new UIPropertyMetadata(1.0/* default value */, OnDataChanged));

        #endregion Property ScaleX ----------------------

        #region Property ScaleY -------------------------

        public double ScaleY
        {
            get { return (double)GetValue(ScaleYProperty); }
            set { SetValue(ScaleYProperty, value); }
        }

        public static readonly DependencyProperty ScaleYProperty =
            DependencyProperty.Register("ScaleY",
                typeof(double),
                typeof(DSKViewModel),
                new UIPropertyMetadata(1.0/* default value */, OnDataChanged));

        #endregion Property ScaleY ----------------------

        #region Property EnableCrop -------------------------

        public bool EnableCrop
        {
            get { return (bool)GetValue(EnableCropProperty); }
            set { SetValue(EnableCropProperty, value); }
        }

        /// <summary>
        /// Set by EnableCheckBoxes when any crop edge changes, and cleared by the reset-crop
        /// shortcut.
        /// </summary>
        public static readonly DependencyProperty EnableCropProperty =
            DependencyProperty.Register("EnableCrop",
                typeof(bool),
                typeof(DSKViewModel),
                new UIPropertyMetadata(false/* default value */, OnDataChanged));

        #endregion Property EnableCrop ----------------------

        #region Property CropLeft -------------------------

        public double CropLeft
        {
            get { return (double)GetValue(CropLeftProperty); }
            set { SetValue(CropLeftProperty, value); }
        }

        /// <summary>
        /// All four crop edges default to 0.0, which is what the reset-crop shortcut restores.
        /// </summary>
        public static readonly DependencyProperty CropLeftProperty =
            DependencyProperty.Register("CropLeft",
                typeof(double),
                typeof(DSKViewModel),
                new UIPropertyMetadata(0.0/* default value */, OnDataChanged));

        #endregion Property CropLeft ----------------------

        #region Property CropRight -------------------------

        public double CropRight
        {
            get { return (double)GetValue(CropRightProperty); }
            set { SetValue(CropRightProperty, value); }
        }

        public static readonly DependencyProperty CropRightProperty =
            DependencyProperty.Register("CropRight",
                typeof(double),
                typeof(DSKViewModel),
                new UIPropertyMetadata(0.0/* default value */, OnDataChanged));

        #endregion Property CropRight ----------------------

        #region Property CropTop -------------------------

        public double CropTop
        {
            get { return (double)GetValue(CropTopProperty); }
            set { SetValue(CropTopProperty, value); }
        }

        public static readonly DependencyProperty CropTopProperty =
            DependencyProperty.Register("CropTop",
                typeof(double),
                typeof(DSKViewModel),
                new UIPropertyMetadata(0.0/* default value */, OnDataChanged));

        #endregion Property CropTop ----------------------

        #region Property CropBottom -------------------------

        public double CropBottom
        {
            get { return (double)GetValue(CropBottomProperty); }
            set { SetValue(CropBottomProperty, value); }
        }

        public static readonly DependencyProperty CropBottomProperty =
            DependencyProperty.Register("CropBottom",
                typeof(double),
                typeof(DSKViewModel),
                new UIPropertyMetadata(0.0/* default value */, OnDataChanged));

        #endregion Property CropBottom ----------------------

        #region Property IsFadeOn -------------------------

        public bool IsFadeOn
        {
            get { return (bool)GetValue(IsFadeOnTransitionProperty); }
            set { SetValue(IsFadeOnTransitionProperty, value); }
        }

        /// <summary>
        /// The field name differs from the registered name "IsFadeOn". Bindings, DataChanged
        /// listeners and EnableCheckBoxes all see the registered name.
        /// </summary>
        public static readonly DependencyProperty IsFadeOnTransitionProperty =
            DependencyProperty.Register("IsFadeOn",
                typeof(bool),
                typeof(DSKViewModel),
                new UIPropertyMetadata(false/* default value */, OnDataChanged));

        #endregion Property IsFadeOn ----------------------

        #region Property Source -------------------------

        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Holds the string form produced by CvtDSKSource, not a DSKSource. It uses OnSourceChanged
        /// instead of OnDataChanged, so a source change raises SourceChanged but never DataChanged
        /// and never runs the checkbox logic.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source",
                typeof(string),
                typeof(DSKViewModel),
                new UIPropertyMetadata("live_input0"/* default value */, OnSourceChanged));

        #endregion Property Source ----------------------

        /// <summary>
        /// DataChanged forwards the property, old value and new value of each data property change.
        /// SourceChanged only signals that Source changed.
        /// </summary>
        public event DependencyPropertyChangedEventHandler DataChanged;
        public event EventHandler                          SourceChanged;

        /// <summary>
        /// Shared change callback for all data properties. The event is raised before
        /// EnableCheckBoxes runs, so listeners see the triggering change before any
        /// EnablePositioning or EnableCrop change that follows. That follow-up change re-enters
        /// this callback for its own property, where it matches no checkbox.
        /// </summary>
        private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only on DSKViewModel properties, so the cast yields the
            // changed instance.
            DSKViewModel myVM = d as DSKViewModel;

            // let anyone know something has changed
            if (myVM.DataChanged != null) { myVM.DataChanged(myVM, new DependencyPropertyChangedEventArgs(e.Property, e.OldValue, e.NewValue)); }

            // adjust checkboxes to reflect whether or not we're writing back to values user may have changed
            myVM.EnableCheckBoxes(e.Property.Name);
        }


        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DSKViewModel myVM = d as DSKViewModel;

            // let anyone know something has changed
            if (myVM.SourceChanged != null)
            {
                myVM.SourceChanged(myVM, EventArgs.Empty);
            }
        }

        #endregion View Property Definitions ---------------------------------------

        #region Binding Mechanics --------------------------------------------------

        /// <summary>
        /// Created in the constructor and attached to the Source binding by
        /// RefreshSourceBindingToModel.
        /// </summary>
        private CvtDSKSource m_source_binding_converter;

        /// <summary>
        /// Rebinds every data property except FXPath to the current Model, capturing that object as
        /// the binding source, so it must run again if the overlays hold a different DSK for this
        /// output. SuppressMacrosSpoofing stays true for the whole pass, which covers the value
        /// each new binding pushes in. Source is bound last because its helper clears
        /// Converter.DataModelChange, which each SetBinding call sets. That leaves EnableCheckBoxes
        /// active again once the refresh is done.
        /// </summary>
        public void RefreshBindingsToModel()
        {
            SuppressMacrosSpoofing = true;
            SetBinding(EnablePositioningProperty, "EnablePositioning");
            SetBinding(IsFadeOnTransitionProperty, "IsFadeOn");

            SetBinding(EnableCropProperty, "EnableCrop");
            SetBinding(LengthMultiplierProperty,    "LengthMultiplier");
            SetBinding(DefaultLengthProperty,       "DefaultLength");

            SetBinding(OffsetXProperty,              "OffsetX");
            SetBinding(OffsetYProperty,              "OffsetY");
            SetBinding(ScaleXProperty,               "ScaleX");
            SetBinding(ScaleYProperty,               "ScaleY");

            SetBinding(CropLeftProperty,              "CropLeft");
            SetBinding(CropRightProperty,             "CropRight");
            SetBinding(CropTopProperty,               "CropTop");
            SetBinding(CropBottomProperty,            "CropBottom");

            RefreshSourceBindingToModel();
            SuppressMacrosSpoofing = false;
        }


        private void RefreshSourceBindingToModel()
        {
            // One-way binding: the model's Source is converted to its string form, and ConvertBack
            // is never called by this binding.
            Binding bind = new Binding("Source");

            bind.Mode      = BindingMode.OneWay;
            bind.Source    = Model;
            bind.Converter = m_source_binding_converter;

            BindingOperations.SetBinding(this, SourceProperty, bind);
            // Clearing the flag ends the window in which EnableCheckBoxes ignores changes, so
            // later changes to offsets, scales or crops switch their checkbox on.
            Converter.DataModelChange = false;
        }


        /// <summary>
        /// One-way binding, with no converter, to the model property named by path. Setting one of
        /// these properties in code afterwards replaces its binding, as WPF does when a local value
        /// is set over a OneWay binding, until the next RefreshBindingsToModel.
        /// </summary>
        private void SetBinding(DependencyProperty property, string path)
        {
            Binding bind = new Binding(path);

            bind.Mode      = BindingMode.OneWay;
            bind.Source    = Model;

            BindingOperations.SetBinding(this, property, bind);
            // Set after each binding so that, for the rest of the refresh, values pushed by the
            // remaining bindings do not switch on the checkboxes.
            Converter.DataModelChange = true;
        }

        /// <summary>
        /// Maps a changed property to its checkbox: any offset or scale switches on
        /// EnablePositioning, any crop edge switches on EnableCrop, and other names do nothing. It
        /// only ever switches a checkbox on. For example, setting CropTop to 0.1 sets EnableCrop to
        /// true, while switching it off is left to the reset shortcuts.
        /// </summary>
        private void EnableCheckBoxes(string propertyName)
        {
            if (Converter.DataModelChange)
            {
                return;
            }

            if (propertyName == "OffsetX" || propertyName == "OffsetY" || propertyName == "ScaleX" || propertyName == "ScaleY")
            {
                EnablePositioning = true;
            }
            else if (propertyName == "CropLeft" || propertyName == "CropRight" || propertyName == "CropTop" || propertyName == "CropBottom")
            {
                EnableCrop = true;
            }
        }
        #endregion Binding Mechanics -----------------------------------------------

        #region Shortcut Handling Code ---------------------------------------------

        private void HandleSelectSourceShortcut(object sender, ShortcutEventArgs e)
        {
        }


        /// <summary>
        /// Called for both reset shortcuts and chooses by the ending of the shortcut name. Values
        /// are reset first and the checkbox is cleared last, because each reset assignment runs
        /// OnDataChanged, whose EnableCheckBoxes may switch the checkbox back on.
        /// </summary>
        private void HandleResetSettingsShortcut(object sender, ShortcutEventArgs e)
        {
            string trigger = e.ShortcutName;
            if (trigger.EndsWith("position"))
            {
                OffsetX = OffsetY = 0.0;
                ScaleX  = ScaleY = 1.0;

                EnablePositioning = false;
            }
            else if (trigger.EndsWith("crop"))
            {
                CropRight    = CropBottom = 0.0;
                CropLeft     = CropTop    = 0.0;

                EnableCrop = false;
            }
        }


        /// <summary>
        /// Asks the switcher configuration to fade this output's DSK, passing true for the auto
        /// shortcut and false for take. The take shortcut's lit state is updated separately by
        /// OnFaderPropertyChanged when the fader reports changes.
        /// </summary>
        private void HandleToggleShortcut(object sender, ShortcutEventArgs e)
        {
            App app = App.Current as App;
            string trigger = e.ShortcutName;
            if (trigger.EndsWith("auto"))
            {
                app.Controller.GetSwitcherConfig().FadeOnDSK(m_outputIndex, true);
            }
            else if (trigger.EndsWith("take"))
            {
                app.Controller.GetSwitcherConfig().FadeOnDSK(m_outputIndex, false);
            }
        }

        /// <summary>
        /// Steps from Slow 2.0 to Medium 1.0, from Medium to Fast 0.5, and from Fast back to Slow.
        /// Any other value, such as 1.5 from the model, goes to Slow. The local assignment replaces
        /// the model binding on LengthMultiplier, as described at SetBinding.
        /// </summary>
        private void HandleNextFXRatePresetShortcut(object sender, ShortcutEventArgs e)
        {
            if (LengthMultiplier == SlowFXSpeed)
            {
                LengthMultiplier = MediumFXSpeed;
            }
            else if (LengthMultiplier == MediumFXSpeed)
            {
                LengthMultiplier = FastFXSpeed;
            }
            else
            {
                LengthMultiplier = SlowFXSpeed;
            }
        }


        /// <summary>
        /// Lights the take shortcut while the fader is FadingOn or On, and clears it in every other
        /// state. The name is rebuilt from the output index in the same dsk{n} form passed to the
        /// base constructor, so output 1 gives "dsk2_take".
        /// </summary>
        private void OnFaderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The state itself is read from Model.Fader, so the sender serves only as a type
            // check.
            FaderData data = sender as FaderData;
            if (data == null)
            {
                return;
            }

            string shortcutName = string.Format("dsk{0}", m_outputIndex + 1) + "_take";
            bool   fading_on    = false;
            if (Model.Fader.State == FaderState.FadingOn || Model.Fader.State == FaderState.On)
            {
                fading_on = true;
            }

            Shortcuts.GetShortcuts().SetState(shortcutName, fading_on, "", true);
        }

        #endregion Shortcut Handling Code ------------------------------------------
    }


    /// <summary>
    /// Value converter for the DSK source. The base class converter runs first, then the DSKSource
    /// value is turned into text, or text is turned back into a DSKSource.
    /// </summary>
    public class CvtDSKSource : IValueConverter
    {
        DpRecorder.ViewModelDataModelConverter m_base_converter;

        public CvtDSKSource(DpRecorder.ViewModelDataModelConverter base_converter)
        { m_base_converter = base_converter; }

        /// <summary>
        /// Black, Output and NetInputs stand alone and carry no instance number in their string
        /// form.
        /// </summary>
        public static bool IsSingletonSourceType(DSKSource.TypeEnum type)
        {
            return type == DSKSource.TypeEnum.Black  ||
                   type == DSKSource.TypeEnum.Output ||
                   type == DSKSource.TypeEnum.NetInputs;
        }

        /// <summary>
        /// Singleton types give just the enum name, for example "Black". Any other type gives
        /// name|instance, and a negative instance becomes 0 first, so an instance of -1 is written
        /// as name|0. DSKSource is a struct, so the clamp changes only this method's copy.
        /// </summary>
        public static string ConvertToString(DSKSource dskSrc)
        {
            if (IsSingletonSourceType(dskSrc.Type))
            {
                return dskSrc.Type.ToString();
            }
            else if (dskSrc.InstanceNum < 0)
            {
                dskSrc.InstanceNum = 0;
            }

            return string.Format("{0}|{1}", dskSrc.Type.ToString(), dskSrc.InstanceNum.ToString());
        }

        /// <summary>
        /// Reverses ConvertToString. Without a '|' the whole string is parsed as an enum name and
        /// InstanceNum is -1, so "Output" gives Output with -1. With a '|', the first part is the
        /// enum name and the second the instance, and any further parts are ignored. Enum.Parse and
        /// int.Parse throw on text they cannot read.
        /// </summary>
        public static DSKSource ConvertFromString(string str)
        {
            DSKSource dskSrc;

            string[] parts = str.Split(new char[] { '|' });
            // -1 marks no instance; the two-part branch overwrites it.
            dskSrc.InstanceNum = -1;
            if (parts == null || parts.Length < 2)
            {
                dskSrc.Type = (DSKSource.TypeEnum) Enum.Parse(typeof(DSKSource.TypeEnum), str);
            }
            else
            {
                dskSrc.InstanceNum = int.Parse(parts[1]);
                dskSrc.Type = (DSKSource.TypeEnum)Enum.Parse(typeof(DSKSource.TypeEnum), parts[0]);
            }
            return dskSrc;
        }

        /// <summary>
        /// The base converter's result must be a DSKSource for the cast to succeed.
        /// </summary>
        public object Convert(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
        {
            value = m_base_converter.Convert(value, TargetType, param, Culture);
            return ConvertToString((DSKSource) value);
        }

        public object ConvertBack(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
        {
            // The base conversion back runs first, and its result is then parsed as the string
            // form.
            value = m_base_converter.ConvertBack(value, TargetType, param, Culture);
            return ConvertFromString((string) value);
        }
    }
}

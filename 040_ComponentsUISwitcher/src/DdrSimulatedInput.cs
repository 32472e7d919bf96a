/*
 * Acts as a simulated input that sits in front of a primary physical input, SourceA. Hotspot,
 * object-tracking, procamp, matte and LUT members all read through to SourceA and fall back to
 * false or null when it is unset. A secondary input, SourceB, is attached to SourceA as a slave
 * whenever both are set, whatever order they are assigned in. Assigning SourceA first unhooks the
 * old source's slave link, event handlers and colour-picking bindings. It then raises change
 * notifications, pushes the shortcut prefix, hooks the new source's events and binds colour
 * picking to its Procamp. The constructor registers the object as a LUT source when the service
 * resolves, and Init binds the global hotspot flag from a CombInputSettings parent.
 */
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Interfaces.Services.InputService;
using Framework.UI.Video;
using Framework.UI.Video.Lut;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace Components.UI.Switcher
{
    public class DdrSimulatedInput : SimulatedInput, ILutSource
    {
        #region Private Fields

        /// <summary>
        /// Caches the LUT wrapper; null means it is rebuilt on the next read of Lut.
        /// </summary>
        private LutWrapper _LutWrapper = null;
        /// <summary>
        /// All delegated members read from SourceA; SourceB is only linked to SourceA as its slave.
        /// </summary>
        private PhysicalInput _SourceA;
        private PhysicalInput _SourceB;
        /// <summary>
        /// These defaults are stored on this object and are separate from the Procamp and Matte
        /// read through SourceA.
        /// </summary>
        private Procamp _DefaultProcamp;
        private Matte _DefaultMatte;

        #endregion Private Fields


        #region Dependency Properties

        /// <summary>
        /// Defaults to false. Each change, whether set directly or through the Init binding, runs
        /// the callback, which copies the value to SourceA.
        /// </summary>
        public static readonly DependencyProperty HotspotsEnabledGloballyProperty =
             DependencyProperty.Register("HotspotsEnabledGlobally", typeof(bool), typeof(DdrSimulatedInput),
             new PropertyMetadata(false, OnHotspotsEnabledGloballyChanged));

        /// <summary>
        /// When SourceA is null the value stays only here; the SourceA setter does not copy it to a
        /// source assigned later.
        /// </summary>
        private static void OnHotspotsEnabledGloballyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DdrSimulatedInput input = (DdrSimulatedInput)d;
            if (input._SourceA != null)
                input._SourceA.HotspotsEnabledGlobally = (bool)e.NewValue;
        }

        #endregion // Dependency Properties

        #region Constructor/Destructor

        public DdrSimulatedInput(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
            // If the service does not resolve, the object works without being registered as a LUT
            // source.
            ILutSourceService inputSettingsService = ServiceResolver.ResolveService<ILutSourceService>();

            if(inputSettingsService != null)
                inputSettingsService.RegisterLutSource(this);
        }

        #endregion Constructor/Destructor


        #region Public Methods

        public override void Init()
        {
            base.Init();

            // The binding is made only for a CombInputSettings parent; with any other parent the
            // flag keeps its default unless set.
            if (_parent is CombInputSettings)
            {
                Binding binding = new Binding();
                binding.Source = _parent;
                binding.Mode = BindingMode.OneWay;
                binding.Path = new PropertyPath("AreHotSpotsEnabled");
                BindingOperations.SetBinding(this, HotspotsEnabledGloballyProperty, binding);
            }

            // Matte reads SourceA's matte, so this turns off the primary source's matte only if
            // SourceA is already set.
            if (Matte != null)
            {
                Matte.IsActive = false;
            }
        }

        #endregion // Public Methods

        /// <summary>
        /// The getter reads this object's own value, not SourceA's. The setter also writes SourceA
        /// directly because the callback runs only when the value actually changes.
        /// </summary>
        public override bool HotspotsEnabledGlobally
        {
            get { return (bool)GetValue(HotspotsEnabledGloballyProperty); }
            set
            {
                SetValue(HotspotsEnabledGloballyProperty, value);
                // Throws if SourceA is unset.
                _SourceA.HotspotsEnabledGlobally = value;
            }
        }

        #region Lut

        public Framework.UI.Video.InputSettings.InputLut InputLut
        {
            get { return SourceA?.InputLut; }
            set
            {
                // Assigning the current LUT returns early, so no notifications are raised.
                if (value == SourceA?.InputLut)
                    return;

                SourceA.InputLut = value;
                // The cache is cleared before notifying, so listeners that read Lut during the
                // "Lut" notification get a wrapper for the new LUT.
                _LutWrapper = null;
                NotifyPropertyChanged("Lut");
                NotifyPropertyChanged("InputLut");
            }
        }

        /// <summary>
        /// The wrapper is built from the LUT current at first access and is rebuilt on the next
        /// access after InputLut, SourceA or SourceA's LUT changes.
        /// </summary>
        public ILut Lut
        {
            get
            {
                if (_LutWrapper != null)
                {
                    return _LutWrapper;
                }

                // Without SourceA, InputLut is null and the wrapper is built around null; it stays
                // cached until one of the resets clears it.
                _LutWrapper = new LutWrapper(InputLut);

                return _LutWrapper;
            }
        }

        #endregion Lut


        #region Input Sources

        public PhysicalInput SourceA
        {
            get { return _SourceA; }
            set
            {
                { // Unregister old sources
                    // The slave link is removed while _SourceA still points at the old input, so
                    // that input does not keep SourceB as a slave.
                    if (_SourceA != null && _SourceB != null)
                    {
                        _SourceA.RemoveSlave(_SourceB);
                    }
                    if (_SourceA != null)
                    {
                        _SourceA.PropertyChanged -= SourceAPropertyChanged;
                        _SourceA.IsAtLeastOneHotspotEnabledChanged -= SourceAIsAtLeastOneHotspotEnabledChanged;

                        // Matte and ObjectTracking still read from the old source here, so their
                        // colour-picking bindings are cleared before _SourceA changes.
                        BindingOperations.ClearBinding(Matte ,Matte.IsColorPickingProperty);
                        BindingOperations.ClearBinding(ObjectTracking, ObjectTracking.IsColorPickingProperty);
                    }
                }

                _SourceA = value;
                // The LUT comes from SourceA, so the cached wrapper must be rebuilt for the new
                // source.
                _LutWrapper = null;

                { // Register new sources
                    // All delegated properties now read from the new source, or return false or
                    // null, so bindings are told to re-read them.
                    NotifyPropertyChanged("HotspotsEnabled");
                    NotifyPropertyChanged("HotspotsEnabledGlobally");

                    NotifyPropertyChanged("IsAtLeastOneHotspotEnabled");

                    NotifyPropertyChanged("HotSpots");

                    NotifyPropertyChanged("ObjectTracking");

                    if (_SourceA != null)
                    {
                        // ProcessShortcutsPrefixChanged keeps this prefix in step after later
                        // changes.
                        _SourceA.ShortcutsPrefix = ShortcutsPrefix;

                        if (_SourceA.Crop != null)
                        {
                            // Turn off default crop, use InputSettings's instead
                            _SourceA.Crop.IsActive = _SourceA.Crop.SpoofChangesAsShortcuts = false;
                        }

                        _SourceA.PropertyChanged += SourceAPropertyChanged;
                        _SourceA.IsAtLeastOneHotspotEnabledChanged += SourceAIsAtLeastOneHotspotEnabledChanged;

                        // Both bindings are two-way to the new source's Procamp, so colour picking
                        // stays in step across Procamp, Matte and ObjectTracking.
                        if(Procamp != null && Matte != null)
                        {
                            Binding matteColorBinding = new Binding("IsColorPicking")
                            {
                                Source = Procamp,
                                Mode = BindingMode.TwoWay
                            };
                            BindingOperations.SetBinding(Matte, Matte.IsColorPickingProperty, matteColorBinding);
                        }

                        if (Procamp != null && ObjectTracking != null)
                        {
                            Binding objectTrackingColorBinding = new Binding("IsColorPicking")
                            {
                                Source = Procamp,
                                Mode = BindingMode.TwoWay
                            };
                            BindingOperations.SetBinding(ObjectTracking, ObjectTracking.IsColorPickingProperty, objectTrackingColorBinding);
                        }
                    }

                }

                { // Connect Sources
                    // Re-links SourceB to the new primary; if SourceB was set while SourceA was
                    // null, this is where the link is first made.
                    if (_SourceA != null && _SourceB != null)
                    {
                        _SourceA.AddSlave(_SourceB);
                    }
                }
            }
        }

        private void SourceAPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // SourceA's LUT can be filled or replaced after Lut was read; the wrapper is then
            // rebuilt on the next read.
            if (e.PropertyName == "Lut")
                _LutWrapper = null;
            // Only the properties that read through SourceA are relayed, under the same names, so
            // bindings on this object refresh.
            if (e.PropertyName == "HotspotsEnabled" || e.PropertyName == "HotspotsEnabledGlobally" ||
                e.PropertyName == "IsAtLeastOneHotspotEnabled" || e.PropertyName == "HotSpots" || e.PropertyName == "ObjectTracking")
            {
                NotifyPropertyChanged(e.PropertyName);
            }
        }


        #region ShortcutsPrefix

        /// <summary>
        /// The base handler runs first; then SourceA gets the same prefix as this object.
        /// </summary>
        protected override void ProcessShortcutsPrefixChanged(string newValue, string oldValue)
        {
            base.ProcessShortcutsPrefixChanged(newValue, oldValue);

            if (_SourceA != null)
            {
                _SourceA.ShortcutsPrefix = ShortcutsPrefix;
            }
        }

        #endregion // ShortcutsPrefix


        #region IsAtLeastOneHotspotEnabled

        private void SourceAIsAtLeastOneHotspotEnabledChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged("IsAtLeastOneHotspotEnabled");
        }

        #endregion // IsAtLeastOneHotspotEnabled


        public PhysicalInput SourceB
        {
            get { return _SourceB; }
            set
            {
                { // Disconnect sources
                    // Unlinks the old SourceB from SourceA before it is replaced.
                    if (_SourceA != null && _SourceB != null)
                    {
                        _SourceA.RemoveSlave(_SourceB);
                    }
                }

                _SourceB = value;

                {   // Prevent this from overriding default settings...
                    if (value != null && value.Crop != null)
                    {
                        // ... by turning off default crop, using InputSettings's instead
                        value.Crop.IsActive = value.Crop.SpoofChangesAsShortcuts = false;
                    }

                    // Also turns off SourceB's own matte and its shortcut spoofing; SourceA's
                    // matte is turned off in Init instead.
                    if (value != null && value.Matte != null)
                    {
                        value.Matte.IsActive = value.Matte.SpoofChangesAsShortcuts = false;
                    }
                }

                { // Connect sources
                    // With no SourceA yet, the link is made later by the SourceA setter.
                    if (_SourceA != null && _SourceB != null)
                    {
                        _SourceA.AddSlave(_SourceB);
                    }
                }
            }
        }

        #endregion // Input Sources


        #region HotSpots

        public override bool AddHotSpot()
        {
            // Returns false without adding anything when there is no SourceA.
            return _SourceA != null && _SourceA.AddHotSpot();
        }

        public override bool HotspotsEnabled
        {
            get { return _SourceA != null && _SourceA.HotspotsEnabled; }
            set
            {
                // Without SourceA the assignment is dropped and no notification is raised; the
                // same applies to IsAtLeastOneHotspotEnabled.
                if (_SourceA != null)
                {
                    _SourceA.HotspotsEnabled = value;
                    NotifyPropertyChanged("HotspotsEnabled");
                }
            }
        }

        public override bool IsAtLeastOneHotspotEnabled
        {
            get { return _SourceA != null && _SourceA.IsAtLeastOneHotspotEnabled; }
            set
            {
                if (_SourceA != null)
                {
                    _SourceA.IsAtLeastOneHotspotEnabled = value;
                    NotifyPropertyChanged("IsAtLeastOneHotspotEnabled");
                }
            }
        }

        [LocalOnly]
        public override ThreadSafeObservableCollection<HotSpot> HotSpots
        {
            get { return _SourceA?.HotSpots; }
        }

        #endregion // HotSpots

        #region Video Tools

        [LocalOnly]
        public override ObjectTracking ObjectTracking
        {
            // Returns null with no SourceA, as Procamp and Matte do, so callers check for null, as
            // the SourceA setter does before binding.
            get
            {
                if (_SourceA != null)
                {
                    return _SourceA.ObjectTracking;
                }

                return null;
            }
        }

        [LocalOnly]
        public override Procamp Procamp
        {
            get
            {
                if (_SourceA != null)
                {
                    return _SourceA.Procamp;
                }

                return null;
            }
        }

        [LocalOnly]
        public override Matte Matte
        {
            get
            {
                if (_SourceA != null)
                {
                    return _SourceA.Matte;
                }

                return null;
            }
        }

        [VmBinding("Procamp", typeof(FrameWork.Data.Switcher.input_settings.Types.simulated_input_type.Builder))]
        public virtual Procamp DefaultProcamp
        {
            get { return _DefaultProcamp; }
            set
            {
                // Assigning the current value is ignored and raises no notification; DefaultMatte
                // works the same way.
                if (value == _DefaultProcamp)
                    return;

                _DefaultProcamp = value;
                NotifyPropertyChanged("DefaultProcamp");
            }
        }

        [VmBinding("Matte", typeof(FrameWork.Data.Switcher.input_settings.Types.simulated_input_type.Builder))]
        public virtual Matte DefaultMatte
        {
            get { return _DefaultMatte; }
            set
            {
                if (value == _DefaultMatte)
                    return;

                _DefaultMatte = value;
                NotifyPropertyChanged("DefaultMatte");
            }
        }

        #endregion // Video Tools


        private void OnDdrActiveSourceChanged(object sender, EventArgs e)
        {

        }
    }
}

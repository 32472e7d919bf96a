/*
 * Holds the state of one LiveSet for the UI: which LiveSet file is loaded, its display names, the
 * preview zoom and pan, and the T-bar position and speeds. Load resolves a file through LoadInfo,
 * which falls back to a default file or an embedded default. Then the first preset is pushed out
 * through OnSelectedLiveSetChanged and OnPresetChanged as a PresetChanged event. Shortcut commands
 * drive pan and zoom speeds through UpdateTBarSpeed, which stops any speed that would push past
 * the pan or zoom limits. LoadState/SaveState and MacroState write and read the same XML attribute
 * and command names, so saved state and macros can be replayed.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Views;
using Components.UI.Shortcuts;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Interfaces;
using Point = System.Windows.Point;
using Framework.UI;
using Components.UI.LiveSetControls.Entities;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Threading;


namespace Components.UI.LiveSetControls
{
    public class LiveSetModel : FrameworkElement, IPreviewModeSupport, IShortcutProvider
    {
		/// <summary>
		/// Maximum preview scale offered as a constant; nothing in this class reads it.
		/// </summary>
		public const double DefaultMaximumScale = 5;

        public LiveSetModel(IShortcutProvider parentShortcutProvider)
        {
            ParentShortcutsProvider = parentShortcutProvider;
        }

        public static readonly DependencyProperty IsEditableProperty =
            DependencyProperty.Register(
                "IsEditable",
                typeof(bool),
                typeof(LiveSetModel),
                new PropertyMetadata(false));

        public bool IsEditable
        {
            get => (bool)GetValue(IsEditableProperty);
            set => SetValue(IsEditableProperty, value);
        }
        /// <summary>
        /// Resolves the path, loads the thumbnail and config, then moves the preview to the
        /// LiveSet's first preset. A null or empty path lands here from Reset and falls through to
        /// the default LiveSet.
        /// </summary>
        public void Load(string path)
        {
            // If the file cannot be found on another drive, the original path is kept so that
            // LoadInfo can still decide on a fallback.
            path = IoPathUtilities.FindFilePathAmongDrives(path) ?? path;
            // The icon is a PNG beside the LiveSet with the same base name, for example
            // "D:\Sets\Pan.LiveSet" gives "D:\Sets\Pan.png".
            Icon = string.IsNullOrEmpty(path) ? null :
                Onyx_Preset.GetThumbnailSource(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path), System.IO.Path.GetFileNameWithoutExtension(path) + ".png"), false, false, false) as BitmapImage;

            // False means the embedded default was used. In that case no preset is applied, only
            // Changed is raised.
            if (!LoadInfo(ref path))
            {
                OnChanged();
				return;
            }
			//Always set the preview to start at 0,0,0
			LiveSetItem presetToLoad = new LiveSetItem(); 
			presetToLoad.Scale = 0;
			presetToLoad.Offset = new Point(0, 0);
            if(Info.Details.Presets != null && Info.Details.Presets.Length>0)
            {
				presetToLoad.Scale = Info.Details.Presets[0].Scale;
				presetToLoad.Offset = Info.Details.Presets[0].Offset;
			}

			// Uses recordMacro false, so loading a LiveSet never records a "set_position" macro of
			// its own.
			OnSelectedLiveSetChanged(presetToLoad, true, recordMacro: false);
			OnChanged();
		}

		/// <summary>
		/// Fills Info, CategoryName and EffectName for a path, and may replace the caller's path.
		/// It returns false only when the embedded default is used.
		/// </summary>
		public bool LoadInfo(ref string path)
		{
			string defaultPath = DirectoryProperties.GetPathContaining(DirectoryProperties.ShortcutType.Custom, @"ZennoNia\Default\2 Layer.LiveSet");

			if (System.IO.File.Exists(defaultPath))
			{
				// When the default file exists, a missing or empty path is replaced by it. The
				// recursive call then finds an existing file, so it recurses at most once.
				if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
				{
					path = defaultPath;
					return LoadInfo(ref path);
				}
			}

			// Fallback used when no file can be loaded at all, or when parsing throws. It always
			// reports false.
			Func<bool> defaultValues = () =>
			{
				// Use default/embedded LiveSet-es model
				// We're bypassing the LiveSetConfig.Load method for performance reasons
				Info = new LiveSetConfig("", XElement.Parse(Encoding.ASCII.GetString(global::Components.UI.LiveSetControls.Resources.DefaultLiveSets.Default_2_Layer_LiveSet)));
				SetValue(CategoryNameProperty, "Default");
				SetValue(EffectNameProperty, "2 Layer");

				return false;
			};

			if (!System.IO.File.Exists(path))
			{
				return defaultValues();
			}

			try
			{
				Info = LiveSetConfig.Load(path);
			}
			catch
			{
				return defaultValues();
			}

			// Category is the set name from the file when it has one. Otherwise it is the name of
			// the folder holding the file.
			if (Info != null && Info.Details != null && !string.IsNullOrEmpty(Info.Details.SetName))
			{
				SetValue(CategoryNameProperty, Info.Details.SetName);
			}
			else
			{
				string category = new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(path)).Name;

				// For a file directly in a drive root, the folder name is the root itself (it
				// contains ':'), so the file's base name is used instead.
				if (category.Contains(":"))
				{
					// Category  in root path. Use LiveSet name
					category = System.IO.Path.GetFileNameWithoutExtension(path);
				}
				SetValue(CategoryNameProperty, category);
			}

			if (Info != null && Info.Details != null && !string.IsNullOrEmpty(Info.Details.SetName))
			{
				SetValue(EffectNameProperty, Info.Details.ShotName);
			}
			else
			{
				SetValue(EffectNameProperty, System.IO.Path.GetFileNameWithoutExtension(path));
			}
			return true;
		}

		public static readonly DependencyProperty IsLoadingLivesetProperty =
            DependencyProperty.Register(
                "IsLoadingLiveset",
                typeof(bool),
                typeof(LiveSetModel),
                new UIPropertyMetadata(false));

        public static readonly DependencyProperty CategoryNameProperty =
            DependencyProperty.Register(
                "CategoryName",
                typeof(string),
                typeof(LiveSetModel));

        /// <summary>
        /// The coerce callback lets a holoset fall back to its category name when no effect name is
        /// given.
        /// </summary>
        public static readonly DependencyProperty EffectNameProperty =
            DependencyProperty.Register(
                "EffectName",
                typeof(string),
                typeof(LiveSetModel),
				new PropertyMetadata("", null, DP_CoerceEffectName));

        public static readonly DependencyProperty TransitionSpeedProperty =
            DependencyProperty.Register(
                "TransitionSpeed",
                typeof(double),
                typeof(LiveSetModel),
                new PropertyMetadata(10.0));

        public double TransitionSpeed
        {
            get => (double)GetValue(TransitionSpeedProperty);
            set => SetValue(TransitionSpeedProperty, value);
        }

        /// <summary>
        /// Preview zoom and pan that TransitionPosition and UpdateTBarSpeed work from. It starts at
        /// offset (0,0) with scale 0.
        /// </summary>
        public static readonly DependencyProperty PreviewValuesProperty =
            DependencyProperty.Register(
                "PreviewValues",
                typeof(PreviewValues),
                typeof(LiveSetModel),
                new PropertyMetadata(new PreviewValues(new Point(0, 0), 0)));

        public static readonly DependencyProperty IsAnimatingProperty =
            DependencyProperty.Register(
                "IsAnimating",
                typeof(bool),
                typeof(LiveSetModel),
                new PropertyMetadata(DP_IsAnimatingChanged));

        public static readonly DependencyProperty IsActiveProperty =
			DependencyProperty.Register(
				"IsActive",
				typeof(bool),
				typeof(LiveSetModel),
				new PropertyMetadata(false));

		/// <summary>
		/// Backing field. Writing through Info is what updates IsEditable and raises the change
		/// events.
		/// </summary>
		public LiveSetConfig _info;
        public LiveSetConfig Info
        {
            get => _info;
            // A LiveSet is editable only when its Version parses as a number of 5 or more. For
            // example, "4.9" gives false, while "5" or a null Info gives true and false
            // respectively.
            private set
            {
                _info = value;
                double temp = -1;
                IsEditable = value != null && double.TryParse(value.Version, out temp) && temp >= 5;

                OnInfoChanged();
            }
        }

        /// <summary>
        /// Maps a pan value between offset space and screen space for a given scale. It flips the
        /// sign first, and multiplies when convertBack is false or divides when it is true. For
        /// example, with a non-holoset at scale 2, X 10 forward gives -10 × 2.8444 ≈ -28.44, and
        /// back gives -10 / 2.8444 ≈ -3.52.
        /// </summary>
        public double ConvertOffset(double scale, double value, bool isY, bool convertBack)
        {
            value = -1 * value;

            bool isHoloset = Info != null && Info.IsHoloset;

            // At scale 0 the non-holoset factor would be 0, so the result is fixed at 0 to avoid
            // dividing by zero. Holoset factors stay at least 4.0 (X) or 0.3 (Y), even at scale 0.
            if (scale == 0 && !isHoloset) return 0;

            if (!convertBack)
            {
                if (!isY)
                    return value * (isHoloset ? 4.0 + 0.6 * scale : 1.42222222222222 * scale);
                else
                    return value * (isHoloset ? 0.3 + 0.4 * scale : 0.8 * scale);
            }
            else
            {
                if (!isY)
                    return value / (isHoloset ? 4.0 + 0.6 * scale : 1.42222222222222 * scale);
                else
                    return value / (isHoloset ? 0.3 + 0.4 * scale : 0.8 * scale);
            }
        }

        internal double _transitionPosition = 0;

        /// <summary>
        /// Setting the position rescales the stored preview pan to the new scale and sends it as a
        /// tracking preset change. The value itself is the new scale.
        /// </summary>
        public double TransitionPosition
        {
            get => _transitionPosition;
            set
            {
                _transitionPosition = value;
                var transitionOffset = (PreviewValues)GetValue(PreviewValuesProperty);
                double scaleX = transitionOffset == null ? 0 : transitionOffset.Scale;
                // Converts back with the preview's scale, then forward with the new position. The
                // two sign flips cancel out. For example, a non-holoset preview at scale 2 with X
                // 10 gives X 5 at position 1.
                var offset = ConvertOffset(scaleX, transitionOffset == null ? 0 : transitionOffset.Offset.X, false, true);
                offset = ConvertOffset(value, offset, false, false);
                double scaleY = transitionOffset == null ? 0 : transitionOffset.Scale;
                var offsetY = ConvertOffset(scaleY, transitionOffset == null ? 0 : transitionOffset.Offset.Y, true, true);
                offsetY = ConvertOffset(value, offsetY, true, false);
                OnPresetChanged(value, new Point(offset, offsetY), true);
            }
        }

        /// <summary>
        /// Stores a new preview and re-checks the current speeds against the pan and zoom limits.
        /// The three nulls keep the stored speeds. It then stamps the update time that the
        /// animation timer watches, and moves the T-bar to the new scale.
        /// </summary>
        public void SetPreview(double scale, double x, double y)
        {
            SetValue(PreviewValuesProperty, new PreviewValues(new Point(x, y), scale));

            UpdateTBarSpeed(nzspeed: null, nxspeed: null, nyspeed: null);

            _lastPreviewUpdate = DateTime.Now;
            TBarPosition = scale;
        }

        public bool IsAnimating
        {
            get => (bool)GetValue(IsAnimatingProperty);
            set => SetValue(IsAnimatingProperty, value);
        }

        private DispatcherTimer _animateTimer;
        /// <summary>
        /// Turning IsAnimating on starts a 10 ms timer, created once and reused. The timer switches
        /// IsAnimating off once more than 100 ms have passed since the last preview or preset
        /// update, and that in turn stops the timer.
        /// </summary>
        private static void DP_IsAnimatingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
			LiveSetModel model = (LiveSetModel)d;
            bool value = (bool)e.NewValue;

            if (value)
            {
                if (model._animateTimer == null)
                {
                    model._animateTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(10.0), DispatcherPriority.Normal,
                        (object o, EventArgs x) =>
                        {
                            if ((DateTime.Now - model._lastPreviewUpdate).TotalMilliseconds > 100.0)
                            {
                                model.IsAnimating = false;
                            }
                        }, model.Dispatcher);
                }

                model._animateTimer.Start();
            }
            
            if (value == false)
            {
                if (model._animateTimer != null)
                {
                    model._animateTimer.Stop();
                }
            }
        }
		public void LivesetLoaded(bool loading)
		{
            IsLoadingLiveset = loading;
		}

        public bool IsLoadingLiveset
        {
            get => (bool)GetValue(IsLoadingLivesetProperty);
            set => SetValue(IsLoadingLivesetProperty, value);
        }

        /// <summary>
        /// Load(null) ends in the default LiveSet, either the default file or the embedded one.
        /// </summary>
        public void Reset()
        {
            Load(null);
        }

        public event EventHandler InfoChanged;
        public event EventHandler<LiveSetPresetChangedEventArgs> PresetChanged;
        public event EventHandler Changed;
        public event EventHandler<TBarSpeedChangedEventArgs> TBarSpeedChanged;

        /// <summary>
        /// Remembered speed that is only saved and restored through the "last_speed" attribute. It
        /// starts at the TransitionSpeed default of 10.
        /// </summary>
        private double _lastSpeed = (double)TransitionSpeedProperty.DefaultMetadata.DefaultValue;

        /// <summary>
        /// Loads TBar states from the LIVESET element
        /// </summary>
		public void LoadState(XElement rootElement, bool skipSpeed = false)
			{
				// IsActive is forced on while the state loads, and the finally block restores the
				// earlier value even if Load throws.
				bool previousIsActive = IsActive;
				try
				{
					IsActive = true;
					// The element must be named "liveset" and carry "effect_path". Anything else
					// resets to the default LiveSet.
					if (rootElement == null || rootElement.Name != "liveset" || rootElement.Attribute("effect_path") == null)
					{
					Reset();
						return;
					}
					Load((string)rootElement.Attribute("effect_path"));
					// skipSpeed leaves both speeds unchanged. A speed attribute that is not a
					// valid number is also skipped, without affecting the rest of the load.
					if (!skipSpeed)
					{
						if (rootElement.Attribute("speed") != null)
						{
							try
							{
								TransitionSpeed = (double)rootElement.Attribute("speed");
							}
							catch
							{
								// fail quietly
							}
						}
						if (rootElement.Attribute("last_speed") != null)
						{
							try
							{
								_lastSpeed = (double)rootElement.Attribute("last_speed");
							}
							catch
							{
								// fail quietly
							}
						}
					}
				}
				finally
				{
					IsActive = previousIsActive;
				}
			}
        /// <summary>
        /// Writes the attributes LoadState reads. "effect_path" is added only when Info has a file
        /// path, and without it LoadState resets on reload.
        /// </summary>
        public XElement SaveState()
        {
            var result = new XElement("liveset",
				new XAttribute("speed", TransitionSpeed),
				new XAttribute("last_speed", _lastSpeed));

            if (Info != null && !string.IsNullOrEmpty(Info.FilePath))
            {
				result.Add(new XAttribute("effect_path", Info.FilePath));
            }
            return result;
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public bool PreviewMode
        {
            get;
            set;
        }

        /// <summary>
        /// Nesting counter: each SuspendChanges needs a matching ResumeChanges before
        /// IsChangesLocked turns false again.
        /// </summary>
        internal int _callingFromThisCode = 0;

        internal void SuspendChanges()
        {
            _callingFromThisCode++;
        }

        internal void ResumeChanges()
        {
            _callingFromThisCode--;
            // Extra resumes are clamped, so the counter never goes below zero.
            if (_callingFromThisCode < 0) _callingFromThisCode = 0;
        }

        internal bool IsChangesLocked
        {
            get { return _callingFromThisCode > 0; }
        }

        /// <summary>
        /// Current speeds, as last reported through TBarSpeedChanged. They are compared against new
        /// values so that unchanged speeds raise no event.
        /// </summary>
        private double _zoomSpeed = 0.0;
        private double _panXSpeed = 0.0;
        private double _panYSpeed = 0.0;
        private IShortcutsService _shortcutsService;

        #region PreviewValues
        public class PreviewValues
        {
            public PreviewValues(Point offset, double scale)
            {
                Offset = offset;
                Scale = scale;
            }

            public Point Offset { get; set; }

            public double Scale { get; set; }
        }
        #endregion
		private void SelectPresetHandler(ICommandState state)
		{
			
		}


        private void SetLivesetHandler(ICommandState state)
        {
            try
            {
                Load((string)state.Value);
            }
            catch
            {
                // fail quietly
            }
        }

        private void SetLiveSetPositionHandler(ICommandState state)
        {
            try
            {
                // Expects the same "zoom", "panx", "pany" and "tracking" keys that OnPresetChanged
                // records for the "set_position" macro. A missing key or wrong type is dropped
                // without an error.
                var point = (Dictionary<string, object>)state.Value;

                var scale = (double)point["zoom"];
                var x = (double)point["panx"];
                var y = (double)point["pany"];
                var isTracking = (bool)point["tracking"];

                OnPresetChanged(scale, new Point(x, y), isTracking);
            }
            catch
            {
                // fail quietly
            }
        }

        /// <summary>
        /// Without a TBarSpeedChanged listener the command is ignored.
        /// </summary>
        private void SetTBarSpeedHandler(ICommandState state)
        {
            if (TBarSpeedChanged == null)
                return;

            try
            {
                UpdateTBarSpeed(nzspeed: Convert.ToDouble(state.Value), nxspeed: null, nyspeed: null);
            }
            catch
            {
                // fail quietly
            }
        }

        /// <summary>
        /// Merges the given speeds with the stored ones, zeros any speed that would push a
        /// non-holoset past its limit, and raises TBarSpeedChanged only if a speed actually
        /// changed. Callers pass named arguments, so the order of the parameters does not matter.
        /// </summary>
        private void UpdateTBarSpeed(double? nxspeed, double? nyspeed, double? nzspeed)
        {
            var zspeed = nzspeed == null ? _zoomSpeed : nzspeed.Value;
            var xspeed = nxspeed == null ? _panXSpeed : nxspeed.Value;
            var yspeed = nyspeed == null ? _panYSpeed : nyspeed.Value;

            var values = (PreviewValues)GetValue(PreviewValuesProperty);

            if (values == null)
            {
                return;
            }

			// Pan is normalised by scale. For example, offset X 0.8 at scale 0.5 gives x = 1.6,
			// which is past 1.422, so a positive xspeed becomes 0 while a negative one still
			// works.
			var x = values.Scale == 0 ? 0 : (values.Offset.X / values.Scale);
            var y = values.Scale == 0 ? 0 : (values.Offset.Y / values.Scale);
            var z = values.Scale;

            if (Info != null && Info.IsHoloset == false)
            {
                //Converting limit zoombased on where the pan is set at its limit
                if ((xspeed > 0 && x >=  1.422) || xspeed < 0 && x <= -1.422)
                {
                    xspeed = 0;
                }

                if ((yspeed > 0 && y >= 0.8) || (yspeed < 0 && y <= -0.8))
                {
                    yspeed = 0;
                }

                // Zoom stops at ±1 in the same way: growing is blocked at scale 1 or more,
                // shrinking at -1 or less.
                if ((zspeed > 0 && z >= 1) || (zspeed < 0 && z <= -1)) 
                {
                    zspeed = 0;
                }
            }

            if (_panXSpeed == xspeed && _panYSpeed == yspeed && _zoomSpeed == zspeed)
                return;

            _panXSpeed = xspeed;
            _panYSpeed = yspeed;
            _zoomSpeed = zspeed;

            // The first argument tells listeners whether the LiveSet is a holoset. A null Info
            // counts as not a holoset.
            TBarSpeedChanged?.Invoke(this, new TBarSpeedChangedEventArgs(Info is { IsHoloset: true }, zspeed, xspeed, yspeed));
        }

        private void PanXHandler(ICommandState state)
        {
			if (TBarSpeedChanged == null)
				return;

			try
			{
				UpdateTBarSpeed(nxspeed: Convert.ToDouble(state.Value), nzspeed: null, nyspeed: null);
			}
			catch
			{
				// fail quietly
			}
        }

        private void PanYHandler(ICommandState state)
        {
			if (TBarSpeedChanged == null)
				return;
			try
			{
                var y = Convert.ToDouble(state.Value);
				// The incoming Y speed is negated before use, so a positive command value moves in
				// the opposite direction to PanXHandler's X.
				UpdateTBarSpeed(nzspeed: null, nxspeed: null, nyspeed: -y);
			}
			catch
			{
                // fail quietly
			}
        }

        public static readonly DependencyProperty TBarPositionProperty =
			DependencyProperty.Register(
				"TBarPosition",
				typeof(double),
				typeof(LiveSetModel));

		public double TBarPosition
		{
			get => (double)GetValue(TBarPositionProperty);
			set => SetValue(TBarPositionProperty, value);
		}

		public BitmapImage Icon { get; private set; }
		private DateTime _lastPreviewUpdate;
        /// <summary>
        /// For a holoset, a null or empty effect name is replaced by the current category name.
        /// Other LiveSets keep the value as given.
        /// </summary>
        private static object DP_CoerceEffectName(DependencyObject d, object baseValue)
        {
            var model = (LiveSetModel)d;

            if (model.Info is { IsHoloset: true })
            {
                if (baseValue is null or string { Length: 0 })
                {
                    return model.GetValue(CategoryNameProperty);
                }
            }
            return baseValue;
        }
        /// <summary>
        /// Raises DelegateRequested with the given action. Nothing happens when there is no
        /// listener.
        /// </summary>
        internal void Delegate(DelegateAction action = DelegateAction.None)
        {
            if (DelegateRequested != null)
            {
                DelegateRequested(this, new DelegatedEventArgs(action));
            }
        }
        public static readonly DependencyProperty IsDelegatedProperty =
            DependencyProperty.Register(
                "IsDelegated",
                typeof(bool),
                typeof(LiveSetModel));

        public bool IsDelegated
        {
            get => (bool)GetValue(IsDelegatedProperty);
            set => SetValue(IsDelegatedProperty, value);
        }

        public event EventHandler<DelegatedEventArgs> DelegateRequested;

        protected virtual void OnInfoChanged()
        {
            if (InfoChanged != null)
            {
                InfoChanged(this, new EventArgs());
            }
            OnChanged();
        }

        /// <summary>
        /// Applies a preset's zoom and pan, then stamps the update time and starts the animation if
        /// needed. This keeps the timer from switching IsAnimating off for at least another 100 ms.
        /// </summary>
        protected virtual void OnSelectedLiveSetChanged(LiveSetItem item, bool isTracking, bool recordMacro = true)
        {
            if (item == null)
            {
                return;
            }

            OnPresetChanged(item.Scale, item.Offset, isTracking, recordMacro);
            OnChanged();

            _lastPreviewUpdate = DateTime.Now;
            if (!IsAnimating)
            {
                IsAnimating = true;
            }
        }

        /// <summary>
        /// Sends the preset to listeners with the scale capped at the LiveSet's MaxScale. The macro
        /// records the uncapped scale. With no PresetChanged listener or no Info, nothing is sent
        /// or recorded.
        /// </summary>
        public virtual void OnPresetChanged(double newScale, Point newOffset, bool isTracking, bool recordMacro = true)
        {
            if (PresetChanged == null || Info == null)
            {
                return;
            }

            PresetChanged(this, new LiveSetPresetChangedEventArgs(Info == null ? newScale : Math.Min(Info.Details.Settings.MaxScale, newScale), newOffset, isTracking, false));

            if (recordMacro && ShortcutsService != null)
            {
                var args = new ShortcutEventArgs();
                args.SetValue("zoom", newScale);
                args.SetValue("panx", newOffset.X);
                args.SetValue("pany", newOffset.Y);
                args.SetValue("tracking", isTracking);

                // Recorded under "set_position", the same name as the command handled by
                // SetLiveSetPositionHandler, so replaying the macro re-applies this position.
                ShortcutsService.SentToMacros(this, "set_position", args);
            }
        }

        protected virtual void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, new EventArgs());
            }
        }

        public IShortcutProvider ParentShortcutsProvider
        {
            get => ShortcutsManager.GetParent(this);
            set => ShortcutsManager.SetParent(this, value);
        }

        public string ShortcutPrefix
        {
            get => ShortcutsManager.GetPrefix(this);
            set => ShortcutsManager.SetPrefix(this,value);
        }

        public IShortcutsService ShortcutsService
        {
            get
            {
                // Resolved on first use and cached. Assigning to ShortcutsService has no effect.
                _shortcutsService ??= ServiceResolver.ResolveService<IShortcutsService>();
                return _shortcutsService;
            }
            set
            { }
        }

        public IShortcutProvider[] ShortcutProviderChildren
        { 
            get
            {
                return Array.Empty<IShortcutProvider>();
            }
        }
        
        /// <summary>
        /// A new array is built on every read. The command names are the shortcut and macro names,
        /// for example "set_position".
        /// </summary>
        public ICommand[] Commands
        {
            get
            {
                return new ICommand[]
                {
					new Command(this, "zoom_speed_value", SetTBarSpeedHandler, false),
					new Command(this, "panx_speed_value", PanXHandler, false),
					new Command(this, "pany_speed_value", PanYHandler, false),
					new Command(this, "set_liveset", SetLivesetHandler, false),
					new Command(this, "set_position", SetLiveSetPositionHandler, false),
                };
            }
        }

		public void ShortcutsRegisterBegin()
		{

		}
		public void ShortcutsRegisterEnd()
		{

		}

		/// <summary>
		/// Snapshot of commands for macros. Each key is the shortcut name plus the command name,
		/// for example "{name}_set_liveset". Only the loaded LiveSet's path is included, and only
		/// when there is one.
		/// </summary>
		public XElement MacroState
        {
            get
            {
                string prefix = ShortcutsService.GetShortcutName(this);
                var result = new XElement("Commands");

                Action<string, object> addSnapshot = (name, value) =>
                {
                    var nodeElement = new XElement("command", new XAttribute("key", string.Format("{0}_{1}", prefix, name)));

                    if (value != null)
                    {
                        nodeElement.Add(new XAttribute("value", value));
                    }

                    result.Add(nodeElement);
                };

				if (Info != null && !string.IsNullOrEmpty(Info.FilePath))
				{
					addSnapshot("set_liveset", Info.FilePath);
				}

				return result;
            }
        }
    }
}

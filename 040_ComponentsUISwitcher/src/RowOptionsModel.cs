/*
 * Keeps one switcher row's color-group choice and positioning state as WPF dependency properties,
 * and exposes them to the shortcut system as commands. The switch, select and clear commands go
 * through UpdateColorGroup, while toggle sets SelectedColorIndex and IsActive directly. The change
 * callbacks for those two properties attach or release the row from a color source in
 * ColorGroupInputs.Instance, refresh the combobox index, group index and color, and report the
 * state back through ShortcutsService. Positioning is handed to a nested PositioningHandler
 * subclass whose events and commands are passed through. The flags _lockColorSelectionChanged,
 * bIgnoreChange and _changingColorGroup stop re-entry while these callbacks cascade.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Xml.Linq;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Switcher.Interfaces.Views;
using Components.UI.Services.Interfaces.Services;
using IPositioning = Components.UI.Switcher.Interfaces.Models.IPositioning;

namespace Components.UI.Switcher
{
	public class RowOptionsModel : FrameworkElement, IPreviewModeSupport, IShortcutProvider
	{
		IVirtualInput _virtualInput;
		/// <summary>
		/// Only assigned when the constructor runs past its design-mode check; otherwise it stays
		/// null, which is why the event accessors test it.
		/// </summary>
		readonly RowOptionsModel.rowOptionsPositioning _positioning; // set on constructor
		/// <summary>
		/// True only while DP_IsActiveChanged runs; UpdateColorGroup returns at once while it is
		/// set, so writes made by that callback cannot loop back into selection handling.
		/// </summary>
		internal bool _lockColorSelectionChanged;

		/// <summary>
		/// Captured once in the constructor and merged with the four color-group commands in
		/// Commands.
		/// </summary>
		Command[] _positioningCommangs; // all commands provided by the row's positioning

		/// <summary>
		/// Subscriptions go straight to the positioning handler and are silently dropped when
		/// _positioning is null.
		/// </summary>
		public event EventHandler PositioningStarted
		{
			add
			{
				if (_positioning != null)
					_positioning.PositioningStarted += value;
			}

			remove
			{
				if (_positioning != null)
					_positioning.PositioningStarted -= value;
			}
		}

		public event EventHandler PositioningEnded
		{
			add
			{
				if (_positioning != null)
					_positioning.PositioningEnded += value;
			}

			remove
			{
				if (_positioning != null)
					_positioning.PositioningEnded -= value;
			}
		}

		// raised when the value has been changed by the user
		public event EventHandler<ColorGroupChangedEventArgs> ColorGroupSelectionChanged;
		void OnColorGroupSelectionChanged(ColorGroupChangedEventArgs e)
		{
			if (ColorGroupSelectionChanged != null)
				ColorGroupSelectionChanged(this, e);
		}

		/// <summary>
		/// Raised when the row has been detached from its color group.
		/// </summary>
		public event EventHandler ColorGroupDetached;
		void OnColorGroupDetached()
		{
			if (ColorGroupDetached != null)
				ColorGroupDetached(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raised when all rows have been detached from the selected color group (static).
		/// </summary>
		public static event EventHandler ColorGroupDetachAllChanged;
		/// <summary>
		/// The event is static and shared by all rows, but the sender is the row whose group was
		/// cleared, so handlers can tell which row caused it.
		/// </summary>
		void OnColorGroupDetachAllChanged()
		{
			if (ColorGroupDetachAllChanged != null)
				ColorGroupDetachAllChanged(this, EventArgs.Empty);
		}

		public event EventHandler ShortcutsServiceChanged;
		/// <summary>
		/// Has the EventHandler shape so the ShortcutsService setter can call it; it raises the
		/// event with a null sender rather than this row.
		/// </summary>
		void OnShortcutsServiceChanged(object sender, EventArgs e)
		{
			if (ShortcutsServiceChanged != null)
				ShortcutsServiceChanged(null, EventArgs.Empty);
		}


		/// <summary>
		/// Identifies the SelectedColorIndex dependency property.
		/// </summary>
		[ViewStateAuto()]
		public static DependencyProperty SelectedColorIndexProperty = DependencyProperty.Register("SelectedColorIndex", typeof(int), typeof(RowOptionsModel), new PropertyMetadata(new PropertyChangedCallback(DP_ColorChanged)));

		/// <summary>
		/// Holds SelectedColorIndex + 1 while active, -1 while inactive, and 0 after a clear
		/// command.
		/// </summary>
		public static DependencyProperty ColorGroupComboboxIndexProperty = DependencyProperty.Register("ColorGroupComboboxIndex", typeof(int), typeof(RowOptionsModel));

		public static DependencyProperty ColorGroupComboboxValueProperty = DependencyProperty.Register("ColorGroupComboboxValue", typeof(Brush), typeof(RowOptionsModel));

		/// <summary>
		/// Has no CLR wrapper; it is written only through SetPositionIndicatorVisibility.
		/// </summary>
		public static DependencyProperty SupportsPositioningProperty =
			DependencyProperty.Register("SupportsPositioning", typeof(bool), typeof(RowOptionsModel));

		ColumnList m_ColumnList = Switcher.TheColumnList;
		/// <summary>
		/// Group index that Detach releases the row from; -1 means there is nothing to release. It
		/// is updated after each color change, by UpdateColorGroup and by the toggle handler.
		/// </summary>
		int iPreviousSelectedIndex = -1;

		/// <summary>
		/// In design mode, or with no Application or MainWindow, this returns before RowIndex and
		/// the positioning handler are set, leaving RowIndex at 0 and no positioning commands.
		/// </summary>
		public RowOptionsModel(int rowIndex)
		{
			if (Application.Current == null || Application.Current.MainWindow == null || DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
				return;

			this.RowIndex = rowIndex;
			_positioning = new RowOptionsModel.rowOptionsPositioning(this);
			_positioningCommangs = _positioning.GetCommands();
		}

		public int ColorGroupComboboxIndex
		{
			get { return (int)GetValue(ColorGroupComboboxIndexProperty); }
			set { SetValue(ColorGroupComboboxIndexProperty, value); }
		}

		public Brush ColorGroupComboboxValue
		{
			get { return (Brush)GetValue(ColorGroupComboboxValueProperty); }
			set { SetValue(ColorGroupComboboxValueProperty, value); }
		}

		/// <summary>
		/// Use for identifying this model in the global collection.
		/// </summary>
		public int RowIndex
		{
			get;
			private set;
		}


		public bool PositionIndicator
		{
			get { return (bool)GetValue(PositionIndicatorProperty); }
			set { SetValue(PositionIndicatorProperty, value); }
		}

		public IPositioning Positioning
		{
			get { return _positioning; }
		}

		/// <summary>
		/// The attach and detach lambdas are kept so the TheSwitcherViewModel setter can
		/// unsubscribe them from the old view model's row before it subscribes to the new one.
		/// </summary>
		EventHandler eColorGrpAttc;
		EventHandler eColorGrpDtch;

		ISwitcherViewModel theSwitcherViewModel;
		public ISwitcherViewModel TheSwitcherViewModel
		{
			get { return theSwitcherViewModel; }
			// The old view model's row at RowIndex is unhooked first, then the new row's attach
			// and detach events are mirrored into IsActive.
			set
			{
				if (theSwitcherViewModel != null)
				{
					if (this.eColorGrpAttc != null)
						TheSwitcherViewModel.ListOfSwitcherRows[this.RowIndex].ColorGroupAttached -= this.eColorGrpAttc;
					if (this.eColorGrpDtch != null)
						TheSwitcherViewModel.ListOfSwitcherRows[this.RowIndex].ColorGroupDetached -= this.eColorGrpDtch;
				}

				theSwitcherViewModel = value;

				// Subscribes only when RowIndex is inside the new row list; for example, RowIndex
				// 3 with two rows leaves the row unhooked.
				if (RowIndex < TheSwitcherViewModel.ListOfSwitcherRows.Count())
				{
					// The chained assignment stores the lambda and subscribes it in one step, so
					// the same delegate instance can be removed later.
					TheSwitcherViewModel.ListOfSwitcherRows[this.RowIndex].ColorGroupAttached += this.eColorGrpAttc =
						(s, e) =>
						{
							this.IsActive = true;
						};

					TheSwitcherViewModel.ListOfSwitcherRows[this.RowIndex].ColorGroupDetached += this.eColorGrpDtch =
						(s, e) =>
						{
							this.IsActive = false;
						};
				}
			}
		}

		public IVirtualInput VirtualInput
		{
			get { return _virtualInput; }
			set { _virtualInput = value; }
		}

		public bool IsActive
		{
			get { return (bool)GetValue(IsActiveProperty); }
			set { SetValue(IsActiveProperty, value); }
		}

		/// <summary>
		/// Gets or sets the SelectedColorIndex property.  This dependency property 
		/// indicates the index of the selected color group.
		/// </summary>
		public int SelectedColorIndex
		{
			get { return (int)GetValue(SelectedColorIndexProperty); }
			set { SetValue(SelectedColorIndexProperty, value); }
		}

		/// <summary>
		/// Identifies the IsActive dependency property.
		/// </summary>
		[ViewStateAuto()]
		public static DependencyProperty IsActiveProperty =
			DependencyProperty.Register("IsActive",
										typeof(bool),
										typeof(RowOptionsModel),
										new PropertyMetadata(false,
															 new PropertyChangedCallback(DP_IsActiveChanged),
															 new CoerceValueCallback(DP_IsActiveCoerce)));

		/// <summary>
		/// Set from GetGroupColors at SelectedColorIndex while active, and cleared to null while
		/// inactive.
		/// </summary>
		public static readonly DependencyProperty GroupColorProperty =
			DependencyProperty.Register(
				"GroupColor",
				typeof(Brush),
				typeof(RowOptionsModel));

		/// <summary>
		/// Gets or sets the GroupColor property.  This dependency property 
		/// indicates the the color of the current color group.
		/// </summary>
		public Brush GroupColor
		{
			get { return (Brush)GetValue(GroupColorProperty); }
			set { SetValue(GroupColorProperty, value); }
		}

		/// <summary>
		/// Null means no group; SwitchColorGroupHandler treats null as -1 when it adds its step.
		/// </summary>
		public static readonly DependencyProperty GroupIndexProperty =
			DependencyProperty.Register(
				"GroupIndex",
				typeof(int?),
				typeof(RowOptionsModel),
				new PropertyMetadata(null)); // default value null

		/// <summary>
		/// Gets or sets the GroupIndex property.  This dependency property 
		/// indicates the index of the current color group.
		/// </summary>
		public int? GroupIndex
		{
			get { return (int?)GetValue(GroupIndexProperty); }
			set { SetValue(GroupIndexProperty, value); }
		}

		public static readonly DependencyProperty PositionIndicatorProperty =
			DependencyProperty.Register("PositionIndicator", typeof(bool), typeof(RowOptionsModel));

		/// <summary>
		/// Writes SupportsPositioning, not PositionIndicator; the indicator is driven by
		/// rowOptionsPositioning.UpdateIndicator.
		/// </summary>
		public void SetPositionIndicatorVisibility(bool visible)
		{
			SetValue(SupportsPositioningProperty, visible);
		}

		public class ColorGroupChangedEventArgs : EventArgs
		{
			/// <summary>
			/// Tells subscribers whether the row became active, became inactive, or stayed inactive
			/// after a selection change.
			/// </summary>
			public readonly waHappen WaHappenFoo;

			public ColorGroupChangedEventArgs(waHappen wHFoo)
			{
				this.WaHappenFoo = wHFoo;
			}

			/// <summary>ColorChanged</summary>
			public enum waHappen
			{
				/// <summary>Active has been switchedd</summary>
				Active = 0,
				/// <summary>Inactive has been switched</summary>
				BecameInActive = 1,
				/// <summary>Not active</summary>
				NotActive = 2
			}
		}



		/// <summary>
		/// Private class of the row option model for handling positioning.
		/// </summary>
		class rowOptionsPositioning : PositioningHandler
		{
			/// <summary>Constructor deriving from <c>PositioningHandler</c></summary>
			/// <param name="view">View environment</param>
			public rowOptionsPositioning(IShortcutProvider view) : base(view)
			{
			}

			/// <summary>
			/// Sets visibility of the indicator.
			/// </summary>
			/// <param name="on">Visibility bit</param>
			protected override void UpdateIndicator(bool on)
			{
				(View as RowOptionsModel).PositionIndicator = on;
			}
		}

		/// <summary>
		/// Reads SelectedColorIndex and IsActive through InvokeIfNecessary, because dependency
		/// properties are read on their owning thread. It returns false when the row is inactive or
		/// the index is past the last color source; only otherwise does it call SynchAll and return
		/// that result.
		/// </summary>
		public bool SendNotificationOfSilentRowChanged(string shortcutName, object value)
		{
			bool isActive = false;
			int selectedIndex = -1;
			Framework.UI.NetUtilities.InvokeIfNecessary(() => { selectedIndex = SelectedColorIndex; return isActive = IsActive; });
			return isActive && (selectedIndex < ColorGroupInputs.Instance.ColorSources.Count()) && ColorGroupInputs.Instance.ColorSources[selectedIndex].SynchAll(shortcutName, value);

		}
		internal bool bUpdatingColorGroup;

		public bool PreviewMode { get; set; }

		/// <summary>
		/// Example of activation with SelectedColorIndex 2: the view model syncs the groups, the
		/// row attaches to source 2, the combobox index becomes 3, GroupIndex becomes 2, GroupColor
		/// takes color 2, and the shortcut state is reported as 2. On deactivation the row is
		/// released from iPreviousSelectedIndex, the display properties are cleared,
		/// ColorGroupDetached is raised, and the shortcut state is reported as -1.
		/// </summary>
		static void DP_IsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{

			RowOptionsModel rwmodel = (RowOptionsModel)d;
			// Set before any side effect so that UpdateColorGroup calls set off by the sync or
			// attach return early; it is cleared before the shortcut state is reported.
			rwmodel._lockColorSelectionChanged = true;

			bool bIsActive_NewValue = ((bool)e.NewValue);

			if (bIsActive_NewValue)
			{
				// When bIgnoreChange is set, the display properties are still updated but syncing
				// and attaching are skipped.
				if (!rwmodel.bIgnoreChange)
				{
					rwmodel.TheSwitcherViewModel.SyncColorGroupsAtStartUp(rwmodel.SelectedColorIndex, rwmodel.RowIndex, rwmodel.TheSwitcherViewModel.VirtualInputIndex);
					rwmodel.Attach();
				}
				rwmodel.ColorGroupComboboxIndex = rwmodel.SelectedColorIndex + 1;

				// During loading, the current index is recorded so that a later deactivation knows
				// which group to release.
				if (!Switcher.bFinishedLoading)
					rwmodel.iPreviousSelectedIndex = rwmodel.SelectedColorIndex;

				if (rwmodel.SelectedColorIndex < ColorGroupInputs.Instance.ColorSources.Count())
				{
					rwmodel.AttachedToColorInputSource = ColorGroupInputs.Instance.ColorSources[rwmodel.SelectedColorIndex];
					rwmodel.GroupIndex = rwmodel.SelectedColorIndex;
					rwmodel.GroupColor = ColorGroupInputs.Instance.GetGroupColors()[rwmodel.SelectedColorIndex].Brush;

				}
			}
			else // is not active
			{
				if (!rwmodel.bIgnoreChange)
					rwmodel.Detach();

				rwmodel.ColorGroupComboboxIndex = -1;
				rwmodel.GroupIndex = null;
				rwmodel.GroupColor = null;
				rwmodel.OnColorGroupDetached();
			}

			rwmodel._lockColorSelectionChanged = false;
			// Reports the selected index while active and -1 while inactive.
			if (rwmodel.ShortcutsService != null)
				rwmodel.ShortcutsService.UpdateState(rwmodel, "select_color_group", bIsActive_NewValue ? rwmodel.SelectedColorIndex : -1, false);

		}

		bool Attach()
		{
			// Short-circuits to false, without touching any source, when the index is past the
			// last color source.
			return (SelectedColorIndex < ColorGroupInputs.Instance.ColorSources.Count()) && ColorGroupInputs.Instance.ColorSources[SelectedColorIndex].AttachInputSource(TheSwitcherViewModel.ListOfSwitcherRows[RowIndex]);
		}

		/// <summary>
		/// Uses iPreviousSelectedIndex rather than SelectedColorIndex, because during a color
		/// change SelectedColorIndex already holds the new group. For a change from 1 to 3, the
		/// forced deactivation releases the row from group 1 here; only afterwards does
		/// DP_ColorChanged set iPreviousSelectedIndex to 3.
		/// </summary>
		bool Detach()
		{
			return (iPreviousSelectedIndex >= 0 && iPreviousSelectedIndex < ColorGroupInputs.Instance.ColorSources.Count()) && ColorGroupInputs.Instance.ColorSources[iPreviousSelectedIndex].ReleaseInputSource(TheSwitcherViewModel.ListOfSwitcherRows[RowIndex]);
		}

		/// <summary>
		/// Clears every row from the selected group, not just this row, and then raises the static
		/// ColorGroupDetachAllChanged event.
		/// </summary>
		void DetachAll()
		{
			if (SelectedColorIndex < ColorGroupInputs.Instance.ColorSources.Count())
			{
				ColorGroupInputs.Instance.ColorSources[SelectedColorIndex].DetachAll();

				this.OnColorGroupDetachAllChanged();
			}
		}

		IColorInputSource _AttachedToColorInputSource;
		public IColorInputSource AttachedToColorInputSource
		{
			get
			{
				return _AttachedToColorInputSource;
			}
			set
			{
				_AttachedToColorInputSource = value;
			}
		}

		/// <summary>
		/// Cycles IsActive off and then on, so the callbacks release the old group and attach the
		/// new one. An inactive row stays inactive, and writing false to it again raises no
		/// callback.
		/// </summary>
		void ColorChanged()
		{
			var isActive = IsActive;
			IsActive = false;
			if (isActive)
				IsActive = true;
		}


		static void DP_ColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// ColorChanged must run before iPreviousSelectedIndex is overwritten, or the forced
			// detach would target the new group.
			RowOptionsModel cb = (RowOptionsModel)d;
			cb.ColorChanged();
			// Stores the selected index so that a later Detach releases the row from this group.
			cb.iPreviousSelectedIndex = cb.SelectedColorIndex;
			if (cb.ShortcutsService != null)
				cb.ShortcutsService.UpdateState(cb, "select_color_group", (int)e.NewValue, false);
		}

		static void DP_SourceIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Returns the value unchanged, so IsActive takes exactly what was written.
		/// </summary>
		static object DP_IsActiveCoerce(DependencyObject d, object value)
		{
			return value;
		}


		#region inherited from input handler


		/// <summary>
		/// A non-negative index selects and activates that group; a negative index deactivates the
		/// row. The event reports BecameInActive only when an active row is deactivated, Active
		/// when the row ends up active, and NotActive otherwise. Afterwards iPreviousSelectedIndex
		/// holds the index, so it is -1 after a deactivation.
		/// </summary>
		internal void UpdateColorGroup(int index, bool isClear)
		{
			if (_lockColorSelectionChanged)
				return;

			bool wasActive = false;

			if (isClear)
			{
				// A clear does nothing unless the row is active with a real selection.
				if (!IsActive || SelectedColorIndex < 0)
					return;

				// The clear path sets the combobox index to 0 and detaches all rows from the
				// group. It leaves IsActive as it is and raises no ColorGroupSelectionChanged.
				bIgnoreChange = true;
				ColorGroupComboboxIndex = 0;
				bIgnoreChange = false;
				DetachAll();
				return;
			}
			else if (index < 0)
			{
				wasActive = IsActive;
				IsActive = false;
			}
			else
			{
				SelectedColorIndex = index;
				IsActive = true;
			}

			OnColorGroupSelectionChanged(new ColorGroupChangedEventArgs(wasActive ? ColorGroupChangedEventArgs.waHappen.BecameInActive : IsActive ? ColorGroupChangedEventArgs.waHappen.Active : ColorGroupChangedEventArgs.waHappen.NotActive));
			iPreviousSelectedIndex = index;
		}

		bool bIgnoreChange;

		bool _changingColorGroup;

		/// <summary>
		/// Steps relative to the current group: GroupIndex 1 with value -1 gives 0, any result
		/// below 0 deactivates, and null with value 1 gives 0. A result at or past the number of
		/// sources is ignored, and conversion errors are swallowed.
		/// </summary>
		void SwitchColorGroupHandler(ICommandState state)
		{
			if (_changingColorGroup)
				return;

			try
			{
				int index = (GroupIndex.HasValue ? GroupIndex.Value : -1) + Convert.ToInt32(state.Value);
				if (index < 0)
					index = -1;
				else if (index >= ColorGroupInputs.Instance.ColorSources.Length) // max index
					return;
				_changingColorGroup = true;

				UpdateColorGroup(index, false);
			}
			catch
			{
				// ignore invalid index changes 
			}
			finally
			{
				_changingColorGroup = false;
			}
		}

		/// <summary>
		/// Takes the command value as an absolute group index; a value that Convert.ToInt32 rejects
		/// is ignored.
		/// </summary>
		void SelectColorGroupHandler(ICommandState state)
		{
			try
			{
				int index = Convert.ToInt32(state.Value);
				SelectColorGroup(index);
			}
			catch
			{
				// ignore invalid index changes 
			}
		}

		/// <summary>
		/// Negative indices become -1, which deactivates the row; indices at or past the number of
		/// sources are ignored. _changingColorGroup blocks nested calls while the update runs.
		/// </summary>
		public void SelectColorGroup(int index)
		{
			if (_changingColorGroup)
				return;

			try
			{
				if (index < 0)
					index = -1;
				else if (index >= ColorGroupInputs.Instance.ColorSources.Length) // max index
					return;

				_changingColorGroup = true;
				UpdateColorGroup(index, false);
			}
			catch
			{ 
				// ignore invalid values
			}
			finally
			{
				_changingColorGroup = false;
			}
		}

		/// <summary>
		/// Works only on color source 0: it deactivates the row if the row's current source is
		/// source 0, otherwise it selects group 0 and activates. It goes around UpdateColorGroup,
		/// so _lockColorSelectionChanged is not checked here.
		/// </summary>
		void ToggleColorGroupHandler(ICommandState state)
		{

			if (this.RowIndex < 0 || this.TheSwitcherViewModel == null || this.TheSwitcherViewModel.ListOfSwitcherRows == null || this.RowIndex >= this.TheSwitcherViewModel.ListOfSwitcherRows.Count)
				return;

			var source = ColorGroupInputs.Instance.ColorSources[0];	
			bool wasActive = (this.TheSwitcherViewModel.ListOfSwitcherRows[this.RowIndex].ColorInputSource == source);

			bool notSelected = wasActive;
			if (wasActive)
			{
				IsActive = false;
			}
			else
			{
				SelectedColorIndex = 0;
				IsActive = true;

				iPreviousSelectedIndex = 0;
			}

			OnColorGroupSelectionChanged(new ColorGroupChangedEventArgs(notSelected ? ColorGroupChangedEventArgs.waHappen.BecameInActive : IsActive ? ColorGroupChangedEventArgs.waHappen.Active : ColorGroupChangedEventArgs.waHappen.NotActive));

			// The reported toggle state is the opposite of the state before the toggle.
			ShortcutsService.UpdateState(this, "toggle_color_group", !wasActive, false);
		}

		/// <summary>
		/// The index argument is ignored on the clear path, so 0 only fills the parameter.
		/// </summary>
		void ClearColorGroupHandler(ICommandState state)
		{
			if (_changingColorGroup)
				return;

			try
			{
				UpdateColorGroup(0, true);
			}
			catch
			{
				// ignore invalid index changes 
			}
			finally
			{
				_changingColorGroup = false;
			}
		}
		#endregion

		#region IShortcutProvider Members

		IShortcutsService _shortcutsService;
		public IShortcutsService ShortcutsService
		{
			get { return _shortcutsService; }

			set
			{
				// The change event is raised only when a different reference is assigned.
				if (_shortcutsService != value)
				{
					_shortcutsService = value;
					this.OnShortcutsServiceChanged(this, EventArgs.Empty);
				}
			}
		}

		public IShortcutProvider ParentShortcutsProvider { get; set; }
		
		public string ShortcutPrefix
		{
			// Maps the row index to one letter, so row 0 gives "a" and row 2 gives "c"; the setter
			// discards any value it is given.
			get { return new string((char)('a' + RowIndex), 1); }
			set { }
		}

		public IShortcutProvider[] ShortcutProviderChildren
		{
			get { return new IShortcutProvider[] { }; }
		}

		public ICommand[] Commands
		{
			get
			{
				// Builds a new array on each read. Union drops any command that compares equal to
				// one already in the list.
				ICommand[] commands = _positioningCommangs.Union(
					new Command[]
					{
						new Command(this, "switch_color_group", SwitchColorGroupHandler, true),
						new Command(this, "select_color_group", SelectColorGroupHandler, true),
						new Command(this, "toggle_color_group", ToggleColorGroupHandler, true),
						new Command(this, "clear_color_group", ClearColorGroupHandler, true)
					})
				.ToArray();

				return commands;
			}
		}

		public void ShortcutsRegisterBegin() { }
		public void ShortcutsRegisterEnd() { }

		/// <summary>
		/// Returns the macro elements for saving the state of the switcher.
		/// </summary>
		public XElement MacroState
		{
			// Each f call adds a command element keyed "<prefix>_<name>", with a value attribute
			// unless the value is null. With prefix "r", the first element is keyed
			// "r_select_color_group". crop_reset carries no value and is emitted before the crop
			// deltas.
			get
			{
				string prefix = ShortcutsService.GetShortcutName(this);
				var root = new XElement("Commands");

				Action<string, object> f = (name, value) =>
				{
					var e = new XElement("command", new XAttribute("key", string.Format("{0}_{1}", prefix, name)));
					if (value != null)
						e.Add(new XAttribute("value", value));
					root.Add(e);
				};

				f("select_color_group", SelectedColorIndex);
				f("position_x", this.Positioning.Position.X);
				f("position_y", this.Positioning.Position.Y);
				f("scale_x", this.Positioning.Scale.Horizontoal);
				f("scale_y", this.Positioning.Scale.Vertical);
				f("rotation_x", this.Positioning.Rotation.X);
				f("rotation_y", this.Positioning.Rotation.Y);
				f("rotation_z", this.Positioning.Rotation.Z);
				var cr = this.Positioning.Crop;
				f("crop_reset", null);
				f("left_delta_value", cr.Left);
				f("right_delta_value", cr.Right);
				f("up_delta_value", cr.Top);
				f("down_delta_value", cr.Bottom);
				f("crop_enable", this.Positioning.IsCropEnabled);
				f("positioning_enable", this.Positioning.IsPositioningEnabled);
				f("keep_aspectratio", this.Positioning.KeepAspectRatio);
				f("apply_to_comp", this.Positioning.IsApplyToCompsEnabled);
				return root;
			}
		}

		#endregion
	}
}

/*
 * Connects one keyer model (`DskModel`) to its panel and sends the user's actions back to the
 * model as named commands. Assigning `Model` runs `DP_ModelChanged`, which unhooks the previous
 * model and one-way binds the take state, progress, source, color group, effect name and activity
 * to dependency properties. The change callbacks on those properties then move the source
 * combobox, update the title and overlay label, and drive the video preview and the progress
 * animation. User actions leave through `IShortcutsService.TriggerCommand` with command strings
 * such as "take", "select_named_input" and "speed". All instances share one lazily built context
 * menu; `_contextMenuDsk` records which instance opened it, and its click handler reads that
 * field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Components.UI.Services.Helpers;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Styles;
using Components.UI.Switcher.Models;
using Components.UI.VideoControls;
using Framework.UI;
using Framework.UI.Localization;
using Color = System.Windows.Media.Color;
using Modules2.Replay.WPF;
using Components.UI.VideoControls.Interfaces;

namespace Components.UI.Switcher
{
	public partial class DSK_Control : UserControl
	{
		#region Variables
		/// <summary>
		/// The registered change callback is empty, so this value is only stored for bindings and
		/// styles.
		/// </summary>
		public static readonly DependencyProperty ContentOnlyProperty = DependencyProperty.Register("ContentOnly", typeof(bool), typeof(DSK_Control), new PropertyMetadata(false, DP_ContentOnlyChanged));
		/// <summary>
		/// Defaults to -1. It is bound one-way from the model, and its callback moves the combobox
		/// selection and refreshes the preview and the title.
		/// </summary>
		public static readonly DependencyProperty SourceIndexProperty = DependencyProperty.Register("SourceIndex", typeof(int), typeof(DSK_Control), new PropertyMetadata(-1, DP_SourceIndexChanged));
		/// <summary>
		/// When non-null, a color group is selected. It takes precedence over `SourceIndex` when
		/// the combobox index is chosen.
		/// </summary>
		public static readonly DependencyProperty ColorGroupIndexProperty = DependencyProperty.Register("ColorGroupIndex", typeof(int?), typeof(DSK_Control), new PropertyMetadata(DP_ColorGroupIndexChanged));
		public static readonly DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(DskModel), typeof(DSK_Control), new PropertyMetadata(DP_ModelChanged));
		public static readonly DependencyProperty EffectNameProperty = DependencyProperty.Register("EffectName", typeof(string), typeof(DSK_Control));
		/// <summary>
		/// Bound one-way from the model's `TBar`. The callback decides how the take toggle shows
		/// this value.
		/// </summary>
		public static readonly DependencyProperty HasTakenProperty = DependencyProperty.Register("HasTaken", typeof(bool), typeof(DSK_Control), new PropertyMetadata(DP_HasTakenChanged));
		public static readonly DependencyProperty OverlayLabelProperty = DependencyProperty.Register("OverlayLabel", typeof(string), typeof(DSK_Control));
		public static readonly DependencyProperty ShowProgressIndicatorProperty = DependencyProperty.Register("ShowProgressIndicator", typeof(bool), typeof(DSK_Control), new PropertyMetadata(DP_ShowProgressIndicatorChanged));
		/// <summary>
		/// A change attaches the preview to, or removes it from, the live service.
		/// </summary>
		public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(DSK_Control), new PropertyMetadata(false, DP_IsActiveChanged));
		/// <summary>
		/// The element is hosted as the only child of `CompComboGrid`.
		/// </summary>
		public static readonly DependencyProperty CompComboProperty = DependencyProperty.Register("CompCombo", typeof(FrameworkElement), typeof(DSK_Control), new PropertyMetadata(DP_CompComboChanged));
		/// <summary>
		/// Bound two-way with `Model.Checkerboard`. `DP_Changed` pushes the value into the
		/// preview's window settings.
		/// </summary>
		public static readonly DependencyProperty CheckerboardProperty = DependencyProperty.Register("Checkerboard", typeof(bool), typeof(DSK_Control), new PropertyMetadata(DP_Changed));
		public static readonly DependencyProperty FTBProperty = DependencyProperty.Register("FTB", typeof(bool), typeof(DSK_Control));
		private IShortcutsService _shortcutsService;
		private DskModel _previousModel = null;
		/// <summary>
		/// Index of the first color-group item in the source combobox, set by
		/// `SetupDSKSourcesStatic`. A color group's combobox index is this value plus
		/// `ColorGroupIndex`.
		/// </summary>
		internal int _colorGroupsItemIndex = 0;
		/// <summary>
		/// True only while the `Model` setter runs, so `CompSelectionChanged` ignores selection
		/// changes caused by rebinding.
		/// </summary>
		private bool _loading;
		private Storyboard _showSpeedStoryboard = null;
		public event RoutedEventHandler FTBPressed;
		internal int PRESETS_COUNT = 9;
		/// <summary>
		/// Column list shared by every instance. The source, title and preview lookups search it by
		/// column Id.
		/// </summary>
		internal static ColumnList m_ColumnList = Switcher.TheColumnList;
		/// <summary>
		/// One context menu serves all instances. It is built on first use and then reused.
		/// </summary>
		private static ContextMenu _contextMenu = null;
		/// <summary>
		/// Binding source for column names, used through paths of the form
		/// `ColumnList[id].CustomLongName`.
		/// </summary>
		internal static ObjectDataProvider _columnListSource = new ObjectDataProvider() { ObjectType = typeof(ColumnListSource) };
		/// <summary>
		/// The instance that most recently opened the shared menu. `OnContextMenuClosed` sets it
		/// back to null.
		/// </summary>
		private static DSK_Control _contextMenuDsk = null;
		private static MenuItem _checkerboardMenuItem;
		/// <summary>
		/// Assigned in `SpeedComboInitialized`. Until then, `UpdateSpeedBinding` does nothing
		/// because it returns on a null slider.
		/// </summary>
		public SpeedComboControl TransitionSpeedSlider;
		#endregion Variables

		#region Constructor
		public DSK_Control()
		{
			InitializeComponent();
			// In the designer, nothing past the generated initialization runs, so no services are
			// resolved.
			if (DesignerProperties.GetIsInDesignMode(this)) return;

			// The source combobox is filled once, here. The combobox index offset for color groups
			// exists only after this call.
			SetupDSKSources();

			// May be null if the resource is missing; `TransitionSpeedChanged` checks for that
			// before starting it.
			_showSpeedStoryboard = TryFindResource("ShowSwitcherSpeedTextGrid") as Storyboard;

			// For this one product type, the second grid column is removed and the
			// delegate-visibility button is hidden.
			if (FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.OnyxDMP)
			{
				GardadexGrid.ColumnDefinitions.RemoveAt(1);
				DelegateVisibleButton.Visibility = Visibility.Collapsed;
			}
		}

		#region Model
		public DskModel Model
		{
			get { return GetValue(ModelProperty) as DskModel; }
			// `_loading` is raised only around `SetValue` here. A value that reaches
			// `ModelProperty` through a binding does not set it.
			set
			{
				_loading = true;
				SetValue(ModelProperty, value);
				_loading = false;
			}
		}

		/// <summary>
		/// Detaches every handler from the old model, then binds the new model's state onto this
		/// control's properties and child controls.
		/// </summary>
		private static void DP_ModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var dsk = d as DSK_Control;

			if (e.OldValue is DskModel)
			{
				DependencyPropertyDescriptor.FromProperty(DskTransition.SpeedProperty, typeof(DskTransition)).RemoveValueChanged(
					(e.OldValue as DskModel).Transition, dsk.TransitionSpeedChanged);
			}

			var new_model = e.NewValue as DskModel;
			if (e.OldValue is DskModel)
			{
				DependencyPropertyDescriptor.FromProperty(DskModel.PresetIndexProperty, typeof(DskModel)).RemoveValueChanged(e.OldValue, dsk.PresetIndexChanged);
				(e.OldValue as DskModel).PropertyChanged -= dsk.Model_PropertyChanged;
				(e.OldValue as DskModel).SetSpeedRequested -= dsk.Model_SetSpeedRequested;
			}
			// `_previousModel` follows the new value, including null.
			dsk._previousModel = new_model;

			// With no new model, the old model's handlers are already detached and nothing new is
			// bound.
			if (new_model == null) return;

			// `IsLoading` stays true while the bindings are set. Speed changes raised during that
			// time do not start the speed storyboard. The `finally` block always resumes the
			// model, even if a binding throws.
			new_model.SuspendChanges();
			new_model.IsLoading = true;
			try
			{
				dsk.SetBinding(DSK_Control.HasTakenProperty,
				 new Binding("HasTaken") { Source = new_model.TBar, Mode = BindingMode.OneWay });
				dsk.SetBinding(DSK_Control.SourceIndexProperty,
					new Binding("SourceIndex") { Source = new_model, Mode = BindingMode.OneWay });
				dsk.SetBinding(DSK_Control.ColorGroupIndexProperty,
					new Binding("ColorGroupIndex") { Source = new_model, Mode = BindingMode.OneWay });
				dsk.Take_TGButton.SetBinding(ToggleButton.IsCheckedProperty,
					new Binding("HasTaken") { Source = new_model.TBar, Mode = BindingMode.OneWay });
				dsk.DSK_1_Progress_Copy.SetBinding(ProgressBar.ValueProperty,
					new Binding("Position") { Source = new_model.TBar, Mode = BindingMode.OneWay });
				dsk.SetBinding(DSK_Control.EffectNameProperty,
					new Binding("EffectName") { Source = new_model.Transition });
				dsk.SetBinding(DSK_Control.ShowProgressIndicatorProperty,
					new Binding("ShowProgressIndicator") { Source = new_model.TBar });

				dsk.TitleTextBlock.SetBinding(TextBlock.TextProperty,
					new Binding("EffectName") { Source = new_model });
				// For a non-background model, `UpdateTitle` clears the text and binds it to the
				// source column's name instead of `EffectName`. For a background model, the
				// `EffectName` binding stays.
				dsk.UpdateTitle();

				dsk.SetBinding(DSK_Control.IsActiveProperty, new Binding("IsActive") { Source = new_model });
				dsk.SetBinding(DSK_Control.CheckerboardProperty,
					new Binding("Checkerboard") { Source = new_model, Mode = BindingMode.TwoWay });

				// This removal repeats the earlier detach from the old model; the add below
				// attaches a single `PresetIndex` handler to the new model.
				if (e.OldValue is DskModel)
					DependencyPropertyDescriptor.FromProperty(DskModel.PresetIndexProperty, typeof(DskModel)).RemoveValueChanged(e.OldValue, dsk.PresetIndexChanged);
				DependencyPropertyDescriptor.FromProperty(DskModel.PresetIndexProperty, typeof(DskModel)).AddValueChanged(new_model, dsk.PresetIndexChanged);
				new_model.PropertyChanged += dsk.Model_PropertyChanged;
				new_model.SetSpeedRequested += dsk.Model_SetSpeedRequested;
				// A change to the transition's speed shows the speed text through
				// `TransitionSpeedChanged`.
				DependencyPropertyDescriptor.FromProperty(DskTransition.SpeedProperty, typeof(DskTransition)).AddValueChanged(
					new_model.Transition, dsk.TransitionSpeedChanged);
			}
			finally
			{
				new_model.IsLoading = false;
				new_model.ResumeChanges();
			}
		}

		/// <summary>
		/// Shows the speed animation only when the model is not loading, so binding a model does
		/// not flash it.
		/// </summary>
		private void TransitionSpeedChanged(object o, EventArgs args)
		{
			if (Model != null && !Model.IsLoading && _showSpeedStoryboard != null)
				BeginStoryboard(_showSpeedStoryboard);
		}

		/// <summary>
		/// Of all model property changes, only "UpstreamActivated" is handled. It re-evaluates the
		/// progress animation with the current `ShowProgressIndicator`.
		/// </summary>
		private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "UpstreamActivated")
			{
				UpdateProgressbarAnimation(this, Model, ShowProgressIndicator);
			}
		}

		/// <summary>
		/// A new preset changes what the `SelectedPreset` paths resolve to, so the speed binding is
		/// rebuilt.
		/// </summary>
		private void PresetIndexChanged(object sender, EventArgs e)
		{
			UpdateSpeedBinding(TransitionSpeedSlider, Model);
		}
		#endregion Model

		/// <summary>
		/// The mouse event is marked handled only when a model exists.
		/// </summary>
		private void DelegateClicked(object sender, MouseButtonEventArgs e)
		{
			if (Model == null)
				return;

			e.Handled = true;

			ProcessDelegateClick(this);
		}

		/// <summary>
		/// Holding exactly Ctrl (no other modifier) requests `SetDelegateWithSafeTitle`. Any other
		/// modifier state requests `Toggle`.
		/// </summary>
		public static void ProcessDelegateClick(DSK_Control dsk)
		{
			if (dsk.Model == null)
				return;

			bool bCtrlHeld = ( Keyboard.Modifiers == ModifierKeys.Control );
			dsk.Model.Delegate(bCtrlHeld ? Components.UI.VideoControls.Interfaces.DelegateAction.SetDelegateWithSafeTitle : Components.UI.VideoControls.Interfaces.DelegateAction.Toggle);
		}

		/// <summary>
		/// For a background model, the toggle is forced on. After 130 ms it is reset to
		/// `TBar.HasTaken`, checking again for a model in case it was cleared meanwhile. Other
		/// models mirror the new value at once.
		/// </summary>
		private static void DP_HasTakenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var dsk = d as DSK_Control;
			var newval = (bool)e.NewValue;
			if (dsk.Model != null && dsk.Model.IsBackground)
			{
				dsk.Take_TGButton.IsChecked = true;
				DeferredAction.Create(() =>
				{
					if (dsk.Model != null)
						dsk.Take_TGButton.IsChecked = dsk.Model.TBar.HasTaken;
				}).Defer(TimeSpan.FromMilliseconds(130));
			}
			else
				dsk.Take_TGButton.IsChecked = newval;
		}

		/// <summary>
		/// The pulse button is unchecked right away, so it never stays on. `FTBPressed` is raised
		/// with this control as sender.
		/// </summary>
		private void FTBClick(object sender, RoutedEventArgs e)
		{
			e.Handled = true;
			( sender as PulseButton ).IsChecked = false;
			FTBPressed?.Invoke(this, new RoutedEventArgs());
		}

		public bool FTB
		{
			get { return (bool)GetValue(FTBProperty); }
			set { SetValue(FTBProperty, value); }
		}

		public string Title { get; set; }

		/// <summary>
		/// Without a model, the transition type is reported as PGM.
		/// </summary>
		public Components.UI.VideoControls.Interfaces.eTransitionTypes TransitionType
		{
			get { return ( Model != null ) ? Model.TransitionType : Components.UI.VideoControls.Interfaces.eTransitionTypes.PGM; }
		}

		public bool ContentOnly
		{
			get
			{
				return (bool)GetValue(ContentOnlyProperty);
			}
			set
			{
				SetValue(ContentOnlyProperty, value);
			}
		}

		public bool ShowProgressIndicator
		{
			get { return (bool)GetValue(ShowProgressIndicatorProperty); }
			set { SetValue(ShowProgressIndicatorProperty, value); }
		}

		/// <summary>
		/// Resolved on first access. A null result is not cached, so later accesses try to resolve
		/// it again.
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

		/// <summary>
		/// Returns null unless `PresetIndex` falls inside `CompPresets`. For example, with 3
		/// presets an index of 3 or -1 gives null.
		/// </summary>
		public ImageSource Icon
		{
			get
			{
				return (Model != null && Model.CompPresets != null && Model.PresetIndex >= 0 && Model.PresetIndex < Model.CompPresets.Length)
					? Model.CompPresets[Model.PresetIndex].IconImageSource
					: null;
			}
		}

		/// <summary>
		/// Background models and a missing model never open the menu.
		/// </summary>
		public void OpenSourcesContextMenu()
		{
			if (Model == null || Model.IsBackground)
			{
				return;
			}

			Show_ContextMenu(this);
		}

		/// <summary>
		/// Same Ctrl rule as `ProcessDelegateClick`, but with no mouse event to mark as handled.
		/// </summary>
		public void Delegate()
		{
			if (Model != null)
			{
				var bCtrlHeld = Keyboard.Modifiers == ModifierKeys.Control;
				Model.Delegate(bCtrlHeld
					? Components.UI.VideoControls.Interfaces.DelegateAction.SetDelegateWithSafeTitle
					: Components.UI.VideoControls.Interfaces.DelegateAction.Toggle);
			}
		}

		public FrameworkElement CompCombo
		{
			get { return (FrameworkElement)GetValue(CompComboProperty); }
			set { SetValue(CompComboProperty, value); }
		}

		public bool Checkerboard
		{
			get { return (bool)GetValue(CheckerboardProperty); }
			set { SetValue(CheckerboardProperty, value); }
		}

		/// <summary>
		/// A non-null `dir_value` wins and is sent as the parameter of "auto_directional".
		/// Otherwise `rev_value == true` sends "reversed_auto", and anything else sends "auto",
		/// with a null parameter in both cases. For example, `Auto(null, true)` triggers
		/// "reversed_auto".
		/// </summary>
		public void Auto(bool? dir_value = null, bool? rev_value = null)
		{
			if (Model == null) return;
			Model.ShortcutsService.TriggerCommand(Model, dir_value != null ? "auto_directional" : (rev_value != null && rev_value.Value ? "reversed_auto" : "auto"), dir_value != null ? dir_value.Value : (object)null, true);
		}

		public bool BrowseVirtualSets
		{
			get;
			set;
		}
		#endregion Constructor


		#region DSK Sources
		/// <summary>
		/// Nothing is sent while the model reports changes locked or no item is selected. A column
		/// item sends its Id with "select_named_input"; a color source sends its `Index` with
		/// "select_color_group". The overlay label is refreshed either way.
		/// </summary>
		private void DSK_Source_Combobox_SelectedItemChanged(object sender, EventArgs e)
		{
			if (ShortcutsService == null || Model == null 
				|| Model.IsChangesLocked 
				|| DesignerProperties.GetIsInDesignMode(this) || DSK_Source_Combobox.SelectedItem == null) return;
			var selected = DSK_Source_Combobox.SelectedItem;
			if (selected != null && (selected.Tag as Column) != null)
				ShortcutsService.TriggerCommand(Model, "select_named_input", (selected.Tag as Column).Id, true);
			else if (selected != null && (selected.Tag as IColorInputSource) != null)
				ShortcutsService.TriggerCommand(Model, "select_color_group", (selected.Tag as IColorInputSource).Index, true);
			updateOverlayLabel();
		}

		internal void SetupDSKSources()
		{
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				return;
			}

			SetupDSKSourcesStatic(DSK_Source_Combobox, ref _colorGroupsItemIndex, this);
		}

		/// <summary>
		/// Shared fill routine, parameterized for other controls through `shortName`, `isPip` and
		/// `bufferNum`. It returns at once if the combobox already has items, so repeated calls
		/// never duplicate entries. `SourceHelper` receives three callbacks: a per-source filter, a
		/// per-category handler and the header bindings for each source.
		/// </summary>
		public static void SetupDSKSourcesStatic(Controls.HierarchicalCombo DSKSourceCombobox, 
			ref int _colorGroupsItemIndex, 
			UserControl control, 
			bool shortName = false, 
			bool isPip = false, 
			int bufferNum = 0)
		{
			if (DSKSourceCombobox.Items.Count != 0)
			{
				return;
			}
			var connectionsService = ServiceResolver.ResolveService<IConnectionsService>();
			DSKSourceCombobox.SelectedIndex = -1;

			MenuItem colorGroupsCat = null;
			var sourceMenuItems = SourceHelper.FillHierarchicalComboWithSources(DSKSourceCombobox,
				(source) =>
				{
					var result = new SourceHelper.FillResult();
					// For buffer 1 of a PIP, non-columns and Other columns are dropped. Frame
					// buffers are dropped without frame-buffer support, and virtual inputs without
					// re-entrancy. A frame buffer that passes is kept only if its default short
					// name equals "TITLE", ignoring case.
					if (bufferNum == 1 & isPip)
					{
						if (!(source is Interfaces.Entities.IColumn) ||
						(!Components.UI.Switcher.Entities.Versioning.Supports_FrameBuffers && ((source as Column)?.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.FrameBuffer) ||
						 (!Components.UI.Switcher.Entities.Versioning.ReEntrancy_Enabled && (source as Column)?.Type == Interfaces.Constants.ColumnType.VirtualInput) ||
							((source as Column)?.Type == Interfaces.Constants.ColumnType.Other)))
						{
							result.Ignore = true;
						}
						else if (((source as Column)?.Type == Interfaces.Constants.ColumnType.FrameBuffer))
						{
							string title = ((source as Column)?.DefShrtName);
							if (string.Compare("TITLE", title, true) == 0)
							{
								result.Ignore = false;
							}
							else
							{
								result.Ignore = true;
							}
						}
					}
					else if (!(source is Interfaces.Entities.IColumn) ||
						(!Components.UI.Switcher.Entities.Versioning.Supports_FrameBuffers && ((source as Column)?.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.FrameBuffer) ||
						 (!Components.UI.Switcher.Entities.Versioning.ReEntrancy_Enabled && (source as Column)?.Type == Interfaces.Constants.ColumnType.VirtualInput) ||
						 (isPip && ((source as Column)?.Type == Interfaces.Constants.ColumnType.FrameBuffer || (source as Column)?.Type == Interfaces.Constants.ColumnType.Other))))
					{
						result.Ignore = true;
					}
					return result;
				},
				(category) =>
				{
					// With `isPip`, every category returns true. Otherwise only the Other category
					// does.
					if (isPip)
					{
						return true;
					}
					if (category.Tag is Interfaces.Constants.ColumnType && (Interfaces.Constants.ColumnType)category.Tag == Interfaces.Constants.ColumnType.Other)
					{
						// A "Follow" category is added at most once, and only when the Other
						// category holds a source titled "black", ignoring case.
						if (category.Sources.Any(x => string.Compare(x.Title, "black", true) == 0) && colorGroupsCat == null)
						{
							colorGroupsCat = DSKSourceCombobox.AddCategory("Follow");
						}
						return true;
					}
					return false;
				},
				(source) =>
				{
					// Each header is bound through the column list indexer, so a renamed column
					// updates its entry. `shortName` picks the custom short or long name.
					return new Dictionary<DependencyProperty, Binding>()
					{
						{ HeaderedItemsControl.HeaderProperty, new Binding("ColumnList[" + (source as Column).Id + (shortName ? "].CustomShortName" : "].CustomLongName")) { Source = _columnListSource } }
					};
				});
			if (colorGroupsCat != null)
			{
				// The offset is read before the color items are appended, so the first color
				// source sits exactly at this index. For example, with 18 items present, color
				// group 1 is item 19.
				_colorGroupsItemIndex = DSKSourceCombobox.ItemsCount;
				var items = ColorGroupInputs.Instance.ColorSources;
				foreach (var item in items)
				{
					DSKSourceCombobox
							.AddMenuItem("", colorGroupsCat, item.Color, item)
							.IsCheckable = true;
				}
			}

			var inputCategory = sourceMenuItems.FirstOrDefault(x => string.Compare(x.Header.ToString(), "inputs", true) == 0);
			// An "inputs" category with more than 16 entries gets the grid submenu style, if that
			// resource is found.
			if (inputCategory != null && inputCategory.Items.Count > 16)
			{
				var submenuStyle = control.TryFindResource("MenuItemWithGridSubMenu") as Style;
				if (submenuStyle != null)
				{
					inputCategory.Style = submenuStyle;
				}
			}
		}

		/// <summary>
		/// Records `dsk` as the menu's owner, builds the shared menu on first call only, and then
		/// refreshes the per-owner state before opening.
		/// </summary>
		private static void Show_ContextMenu(DSK_Control dsk)
		{
			_contextMenuDsk = dsk;
			if (_contextMenu == null)
			{
				_contextMenu = new ContextMenu();
				MenuItem colorGroupsCat = null;

				SourceHelper.FillContextMenuWithSources(_contextMenu,
					SourceMenuItemClickS,
					(source) =>
					{
						var result = new SourceHelper.FillResult();
						if (!(source is Interfaces.Entities.IColumn) ||
						(!Components.UI.Switcher.Entities.Versioning.Supports_FrameBuffers && ((source as Column)?.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.FrameBuffer) ||
						 (!Components.UI.Switcher.Entities.Versioning.ReEntrancy_Enabled && (source as Column)?.Type == Interfaces.Constants.ColumnType.VirtualInput)))
						{
							result.Ignore = true;
						}
						return result;
					},
					(category) =>
					{

						if (category.Tag is Interfaces.Constants.ColumnType && (Interfaces.Constants.ColumnType)category.Tag == Interfaces.Constants.ColumnType.Other)
						{
							if (category.Sources.Any(x => string.Compare(x.Title, "black", true) == 0) && colorGroupsCat == null)
							{
								// Here the "Follow" category is a plain, non-checkable menu item
								// with a localized header, added once.
								var category_menu = new MenuItem();
								category_menu.Header = LocalizedString.GetStringResource("Follow");

								colorGroupsCat = category_menu;
								colorGroupsCat.IsChecked = false;
								colorGroupsCat.IsCheckable = false;

								_contextMenu.Items.Add(colorGroupsCat);
							}
							return true;
						}
						return false;
					},
					(source) =>
					{
						return new Dictionary<DependencyProperty, Binding>()
					{
						{ MenuItem.HeaderProperty, new Binding("ColumnList[" + (source as Column).Id + "].CustomLongName") { Source = _columnListSource } }
					};
					});
				if (colorGroupsCat != null)
				{
					var items = ColorGroupInputs.Instance.ColorSources;
					foreach (var item in items)
					{
						// Each color item carries its color source as `Tag`. That tag is what the
						// click handler and the check-mark pass compare against.
						var item_menu = new MenuItem()
						{
							Tag = item,
						};
						item_menu.Header = new Controls.ColorGroupItem() { DataContext = item.Color };
						item_menu.DataContext = item.Color;
						item_menu.MinHeight = 25;
						item_menu.MinWidth = 67;
						item_menu.IsCheckable = true;
						item_menu.Click += SourceMenuItemClickS;
						colorGroupsCat.Items.Add(item_menu);
					}
				}

				_contextMenu.Items.Add(new Separator());
				_checkerboardMenuItem = new MenuItem() { Header = LocalizedString.GetStringResource("Checkerboard"), IsCheckable = true };
				_contextMenu.Items.Add(_checkerboardMenuItem);
				// `Items[Count - 2]` is the separator added just above. Binding its visibility to
				// the checkerboard item hides both together.
				var hr = _contextMenu.Items[_contextMenu.Items.Count - 2] as Separator;
				hr.SetBinding(UIElement.VisibilityProperty,
					new Binding("Visibility") { Source = _checkerboardMenuItem });
				// Removing before adding keeps a single `Closed` subscription.
				_contextMenu.Closed -= OnContextMenuClosed; //prevent multiple
				_contextMenu.Closed += OnContextMenuClosed;
				var inputCategory = _contextMenu.Items.Cast<object>().FirstOrDefault(x => x is MenuItem && string.Compare((x as MenuItem).Header.ToString(), "inputs", true) == 0) as MenuItem;
				// Here the grid submenu style applies above 12 inputs.
				if (inputCategory != null && ( inputCategory.Items.Count > 12 ))
				{
					var submenuStyle = dsk.TryFindResource("MenuItemWithGridSubMenu") as Style;
					if (submenuStyle != null)
					{
						inputCategory.Style = submenuStyle;
					}
				}
			}

			if (_contextMenu == null)
				return;


			// Rebound on every opening, so the checkerboard item edits the current owner's model.
			// It is hidden for background models.
			_checkerboardMenuItem.Visibility = (dsk.Model != null && !dsk.Model.IsBackground) ? Visibility.Visible : Visibility.Collapsed;
			_checkerboardMenuItem.SetBinding(MenuItem.IsCheckedProperty,
				new Binding("Model.Checkerboard") { Source = dsk, Mode = BindingMode.TwoWay });
			// An item is checked when its `Tag` is the same object as the tag of the owner's
			// selected combobox item. Only the top level and one submenu level are walked.
			var activeSource = _contextMenuDsk.DSK_Source_Combobox.SelectedItem == null ? null : _contextMenuDsk.DSK_Source_Combobox.SelectedItem.Tag;
			foreach (var item in _contextMenu.Items)
			{
				if (!(item is MenuItem) || item == _checkerboardMenuItem) continue;
				(item as MenuItem).IsChecked = (activeSource != null && (item as MenuItem).Tag == activeSource);
				foreach (var subitem in ( item as MenuItem ).Items)
				{
					if (!(subitem is MenuItem)) continue;
					(subitem as MenuItem).IsChecked = (activeSource != null && (subitem as MenuItem).Tag == activeSource);
				}
			}

			_contextMenu.IsOpen = true;
		}

		/// <summary>
		/// Acts for whichever instance last opened the menu. The guards and commands are the same
		/// as the combobox selection handler.
		/// </summary>
		private static void SourceMenuItemClickS(object sender, RoutedEventArgs e)
		{
			if (_contextMenuDsk == null) return;
			DSK_Control dsk = _contextMenuDsk;
			if (dsk.ShortcutsService == null || dsk.Model == null
				|| dsk.Model.IsChangesLocked
				|| DesignerProperties.GetIsInDesignMode(dsk)) return;
			var menuItem = sender as MenuItem;
			if (menuItem != null && menuItem.Tag is Column)
				dsk.ShortcutsService.TriggerCommand(dsk.Model, "select_named_input", (menuItem.Tag as Column).Id, true);
			else if (menuItem != null && menuItem.Tag is IColorInputSource)
				dsk.ShortcutsService.TriggerCommand(dsk.Model, "select_color_group", (menuItem.Tag as IColorInputSource).Index, true);
			dsk.updateOverlayLabel();
		}

		private static void OnContextMenuClosed(object sender, RoutedEventArgs e)
		{
			_contextMenuDsk = null;
		}
		#endregion

		private void OnTranscodeClicked(object oitem)
		{
			var comp = oitem as DskModel.TransitionPreset;
			if (comp == null)
			{
				return;
			}
			comp.StartTranscode();
		}

		/// <summary>
		/// The click's own toggle is undone by resetting the check to `TBar.HasTaken`. The visible
		/// state then changes only through the `HasTaken` binding after "take" runs.
		/// </summary>
		private void Take_TGButton_Click(object sender, RoutedEventArgs e)
		{
			var button = (ToggleButton)sender;
			e.Handled = true;
			if (Model != null) { Take_TGButton.IsChecked = Model.TBar.HasTaken; }
			if (ShortcutsService != null)
			{
				ShortcutsService.TriggerCommand(Model, "take", null, true);
			}
		}

		private void SpeedComboInitialized(object sender, EventArgs e)
		{
			// Handlers are attached only the first time a slider is assigned. Both press and
			// release rebuild the `Seconds` binding.
			bool needSubscribes = TransitionSpeedSlider == null;
			TransitionSpeedSlider = sender as SpeedComboControl;
			UpdateSpeedBinding(TransitionSpeedSlider, Model);

			if (needSubscribes && TransitionSpeedSlider != null)
			{
				TransitionSpeedSlider.PreviewMouseDown += TransitionSpeedSlider_PreviewMouseDown;
				TransitionSpeedSlider.PreviewMouseUp += TransitionSpeedSlider_PreviewMouseDown;
			}
		}

		private void TransitionSpeedSlider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			UpdateSpeedBinding(TransitionSpeedSlider, Model);
		}

		private void TransitionSpeedSlider_TimeChanged(object sender, Controls.TimeDisplayChangedEventArgs e)
		{
			var speedCombo = sender as SpeedComboControl;
			if (speedCombo == null)
			{
				return;
			}

			// `Seconds` times `DisplayMultiplier` is capped at 30. For example, a multiplier of 2
			// and 20 seconds gives 40, which resets `Seconds` to 15 and returns without updating
			// the model.
			if (speedCombo.Seconds * speedCombo.DisplayMultiplier > 30)
			{
				speedCombo.Seconds = 30 / speedCombo.DisplayMultiplier;
				return;
			}

			// Only an active model takes the new speed. When the mouse is not captured by a time
			// code display, the window is activated on `combo`.
			if (Model != null && Model.IsActive)
			{
				Model.SetSpeed(speedCombo.Seconds);
				UpdateSpeedBinding(TransitionSpeedSlider, Model);
				if (Mouse.Captured as Controls.TimeCodeDisplay == null)
				{
					combo.ActivateWindow();
				}
			}
		}

		/// <summary>
		/// The multi-binding lists the model, `SelectedPreset`, `SelectedPreset.Speed` and
		/// `Transition.Speed`. A change to any of them recomputes `Seconds` through
		/// `SpeedConverter`, one-way.
		/// </summary>
		internal static void UpdateSpeedBinding(SpeedComboControl TransitionSpeedSlider, DskModel Model)
		{
			if (TransitionSpeedSlider == null || Model == null) return;
			var binding = new MultiBinding
			{
				Mode = BindingMode.OneWay,
				Converter = SpeedConverter.Instance
			};
			binding.Bindings.Add(new Binding() { Source = Model });
			binding.Bindings.Add(new Binding("SelectedPreset") { Source = Model });
			binding.Bindings.Add(new Binding("SelectedPreset.Speed") { Source = Model });
			binding.Bindings.Add(new Binding("Transition.Speed") { Source = Model });
			TransitionSpeedSlider.SetBinding(SpeedComboControl.SecondsProperty, binding);
		}

		/// <summary>
		/// Sends the slider's `IsReversed` as "toggle_reverse" between `SuspendChanges` and
		/// `ResumeChanges`. The `finally` block always resumes the model.
		/// </summary>
		private void ReversedChanged(object sender, EventArgs e)
		{
			var speedCombo = (SpeedComboControl)sender;
			if (Model == null
				|| Model.IsChangesLocked) return;
			Model.SuspendChanges();
			try
			{
				if (ShortcutsService != null)
				{
					ShortcutsService.TriggerCommand(Model, "toggle_reverse", speedCombo.IsReversed, true);
				}
			}
			finally
			{
				Model.ResumeChanges();
			}
		}

		/// <summary>
		/// Same pattern as `ReversedChanged`, sending `IsPingPong` as "toggle_autoreverse".
		/// </summary>
		private void PingPongChanged(object sender, EventArgs e)
		{
			var speedCombo = (SpeedComboControl)sender;
			if (Model == null
				|| Model.IsChangesLocked) return;
			Model.SuspendChanges();
			try
			{
				if (ShortcutsService != null)
				{
					ShortcutsService.TriggerCommand(Model, "toggle_autoreverse", speedCombo.IsPingPong, true);
				}
			}
			finally
			{
				Model.ResumeChanges();
			}
		}

		private void Positioner_Button_Click(object sender, RoutedEventArgs e)
		{
			if (Model == null) return;

			// Opens the editor on the column of the model's default source. The callback binds the
			// model's `PositionIndicator` to whatever binding the editor supplies.
			Model._positioning.ShowEditor(m_ColumnList, 
				m_ColumnList.GetColumnNumber(Model.DefaultSource), 
				Positioner_Button, 
				(bb) =>
				{
					Model.SetBinding(DskModel.PositionIndicatorProperty, bb);
				}, 
				_columnListSource, 
				Model.IsME);
		}

		/// <summary>
		/// With a color group index inside `ColorSources`, the label shows the long name of that
		/// source's `AvailableNamedInput` and takes its color from a four-entry palette. Index 1
		/// uses the second entry; an index of 4 or more uses the first. Otherwise the label text is
		/// cleared.
		/// </summary>
		private void updateOverlayLabel()
		{
			if (Model == null) return;
			var colour = System.Windows.Media.Color.FromRgb(160, 160, 160);
			var colours = new Color[] { colour, System.Windows.Media.Color.FromRgb(16, 16, 16), System.Windows.Media.Color.FromRgb(16, 16, 16), colour };
			if (Model.ColorGroupIndex != null &&
				Model.ColorGroupIndex.Value >= 0 &&
				Model.ColorGroupIndex.Value < ColorGroupInputs.Instance.ColorSources.Length)
			{
				DSK_Source_Combobox.SetBinding(Controls.HierarchicalCombo.OverlayLabelTextProperty,
					new Binding("ColumnList[" + ColorGroupInputs.Instance.ColorSources[Model.ColorGroupIndex.Value].AvailableNamedInput + "].CustomLongName") { Source = new ObjectDataProvider() { ObjectType = typeof(ColumnListSource) } });
				DSK_Source_Combobox.OverlayLabelColor = new SolidColorBrush(Model.ColorGroupIndex.Value >= colours.Length ? colour : colours[Model.ColorGroupIndex.Value]);
			}
			else
			{
				DSK_Source_Combobox.OverlayLabelText = "";
			}
		}

		#region Dependency properties handling
		/// <summary>
		/// A selected color group wins and maps to `_colorGroupsItemIndex` plus its index.
		/// Otherwise the new `SourceIndex` is used directly as the combobox index. The preview is
		/// then updated for the model's `SourceColumn`, with the row substitution turned off.
		/// </summary>
		private static void DP_SourceIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var me = (DSK_Control)d;
			me.Model.SuspendChanges();
			try
			{
				if (me.Model.ColorGroupIndex != null)
				{
					me.DSK_Source_Combobox.SelectedIndex = me._colorGroupsItemIndex + me.Model.ColorGroupIndex.Value;
					me.updateOverlayLabel();
				}
				else
				{
					me.DSK_Source_Combobox.SelectedIndex = (int)e.NewValue;
				}
				me.UpdateOpenGLPreview(me.Model.SourceColumn, false, false);
				if (!me.Model.IsBackground)
					me.UpdateTitle();
			}
			finally
			{
				me.Model.ResumeChanges();
			}
		}

		/// <summary>
		/// With `main_switcher` set, the work is deferred until the panes service is available.
		/// Pane 0's preview-row column is then used, and the method is re-entered on the UI thread
		/// with `main_switcher` and `row` false.
		/// </summary>
		public static void UpdateOpenGLPreview(DskModel model, OpenGLPreview openGLPreview, Column column = null, bool main_switcher = false, bool row = true)
		{
			if (main_switcher) // main switcher selected
			{
				ServiceResolver.AddServiceNotifier((ISwitcherPanesCollection service) =>
				{
					var selected_column = ColumnList.GetColumnList().GetColumnByColumnIndex(service[0].ColumnIndexOnPreviewRow);
					Framework.UI.NetUtilities.InvokeIfNecessary(() => { UpdateOpenGLPreview(model, openGLPreview, selected_column, false, false); });
				});
				return;
			}

			if (column == null)
			{
				// An out-of-range `SourceIndex` falls back to the column with Id "black". For
				// example, -1 looks up "black", ignoring case.
				string sourceName = (model.SourceIndex < 0 || model.SourceIndex >= DskModel.SourceComboboxMapping.Length) ? "black" : DskModel.SourceComboboxMapping[model.SourceIndex];
				column = DSK_Control.m_ColumnList.FirstOrDefault(x => x.Id.Equals(sourceName, StringComparison.OrdinalIgnoreCase));
			}
			if (column == null) return;

			// For a simulated column with a source B switcher Id, and only when `row` is true, the
			// preview shows that source B column instead, if it exists.
			if (row && column.SwitcherType == Interfaces.Constants.SwitcherType.Simulated &&
				column.SimInpData != null && !string.IsNullOrEmpty(column.SimInpData.SourceBSwitcherID))
			{
				var vcolumn = ColumnList.GetColumnList().GetColumnById(column.SimInpData.SourceBSwitcherID);
				if (vcolumn != null) column = vcolumn;
			}
			// Audio is always turned off. Simulated columns use the clean simulated video source;
			// all others use the physical one.
			openGLPreview.Input = column.SwitcherInputNumber.Value;
			openGLPreview.AudioType = FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.kDisplaySettingsVidAudioNone;
			openGLPreview.VideoType = column.SwitcherType == Interfaces.Constants.SwitcherType.Simulated
				? OpenGLPreview.VideoSourceSimulatedClean
				: OpenGLPreview.VideoSourcePhysical;
			if (model != null && openGLPreview.VideoSource != null)
			{
				openGLPreview.VideoSource.WindowSettings.HasRolloverCamera = false;
				// Background models turn off the rollover gear. Others copy the model's
				// checkerboard state into the window.
				if (model.IsBackground)
					openGLPreview.VideoSource.WindowSettings.HasRolloverGear = false;
				else
					openGLPreview.VideoSource.WindowSettings.Checkerboard = model.Checkerboard;
			}
		}
		internal void UpdateOpenGLPreview(Column column = null, bool main_switcher = false, bool row = true)
		{
			UpdateOpenGLPreview(Model, openGLPreview, column, main_switcher, row);
		}

		private static void DP_ColorGroupIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var me = (DSK_Control)d;
			me.Model.SuspendChanges();
			try
			{
				me.DSK_Source_Combobox.SelectedIndex = me.Model.ColorGroupIndex != null
				 ? me._colorGroupsItemIndex + me.Model.ColorGroupIndex.Value
				 : me.Model.SourceIndex;
				me.updateOverlayLabel();
			}
			finally
			{
				me.Model.ResumeChanges();
			}
		}

		private static void DP_ContentOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Shared by several control types. A `DSK_Control` or `CompactDSK` supplies its model; any
		/// other element is animated with a null model.
		/// </summary>
		internal static void DP_ShowProgressIndicatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d as DSK_Control != null)
			{
				var dsk = d as DSK_Control;
				UpdateProgressbarAnimation(dsk, dsk.Model, (bool)e.NewValue);
			}
			else if (d as CompactDSK != null)
			{
				var dsk = d as CompactDSK;
				UpdateProgressbarAnimation(dsk, dsk.Model, (bool)e.NewValue);
			}
			else
			{
				var dsk = d as FrameworkElement;
				UpdateProgressbarAnimation(dsk, null, (bool)e.NewValue);
			}
		}

		/// <summary>
		/// Finds the progress bar by name in the element's name scope, then the animation and the
		/// rectangle in its template, returning quietly if any is missing. Outgoing picks the
		/// reverse storyboard and mirrors the rectangle with `ScaleX = -1`. An upstream activation
		/// keeps it running even when `visible` is false.
		/// </summary>
		internal static void UpdateProgressbarAnimation(FrameworkElement dsk, DskModel model, bool visible)
		{
			if (dsk == null) return;
			var progressBar = dsk.FindName("DSK_1_Progress_Copy") as Control;
			if (progressBar == null) return;
			bool outgoing = model?.Outgoing == true || model?.UpstreamActivated == DskModel.UpstreamActivation.Outgoing;
			bool upstream = model != null && !model.IsBackground && model.UpstreamActivated != DskModel.UpstreamActivation.None;
			var animation = progressBar.Template.Resources[outgoing ? "AnimateHighlightReverse" : "AnimateHighlight"] as Storyboard;
			if (animation == null) return;
			var progressRect = progressBar.Template.FindName("Animation_Rect", progressBar) as FrameworkElement;
			if (progressRect == null) return;
			if (visible || upstream)
			{
				progressRect.Visibility = Visibility.Visible;
				if (progressRect.LayoutTransform is ScaleTransform)
					(progressRect.LayoutTransform as ScaleTransform).ScaleX = outgoing ? -1 : 1;
				else
					progressRect.LayoutTransform = new ScaleTransform(outgoing ? -1 : 1, 1);

				// Begun as controllable, so the later `Stop` call on the same element takes
				// effect.
				animation.Begin(progressRect, true);
			}
			else
			{
				// Stops only when the rectangle is currently visible, so repeated hide calls do
				// nothing.
				if (progressRect.Visibility == Visibility.Visible)
				{
					progressRect.Visibility = Visibility.Collapsed;
					animation.Stop(progressRect);
				}
			}
		}

		/// <summary>
		/// Without the live service, activity changes have no effect on the preview.
		/// </summary>
		private static void DP_IsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var connService = ServiceResolver.ResolveService<ITCHDLiveService>();
			if (connService == null) return;

			var isactive = (bool)e.NewValue;
			var me = d as DSK_Control;

			if (isactive)
			{
				connService.AttachPreviewToOpenGL(me.openGLPreview);
			}
			else
			{
				connService.RemovePreviewFromOpenGL(me.openGLPreview);
			}
		}

		private void UpdateTitle()
		{
			if (Model == null || Model.IsBackground) return;
			// Clearing the text also replaces the `EffectName` binding set in `DP_ModelChanged`.
			// The column name is bound only if the mapped source column exists.
			TitleTextBlock.Text = "";
			if (Model.SourceIndex < 0 || Model.SourceIndex >= DskModel.SourceComboboxMapping.Length) return;
			var column = m_ColumnList.FirstOrDefault(x => x.Id.Equals(DskModel.SourceComboboxMapping[Model.SourceIndex], StringComparison.OrdinalIgnoreCase));
			if (column != null)
				TitleTextBlock.SetBinding(TextBlock.TextProperty,
					new Binding("ColumnList[" + column.Id + "].CustomLongName") { Source = _columnListSource });
		}

		private static void DP_CompComboChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var me = sender as DSK_Control;
			var val = e.NewValue as FrameworkElement;
			// The grid keeps at most one element. Existing children are cleared before adding, and
			// a null value just empties the grid.
			if (val == null || me.CompComboGrid.Children.Count > 0)
			{
				me.CompComboGrid.Children.Clear();
				if (val == null) return;
			}
			me.CompComboGrid.Children.Add(val);
		}
		#endregion Dependency Properties

		private static void DP_Changed(object sender, DependencyPropertyChangedEventArgs e)
		{
			var me = sender as DSK_Control;
			// The preview is left unchanged for background models and for a missing video source.
			if (e.Property == DSK_Control.CheckerboardProperty)
			{
				if (me.Model != null && !me.Model.IsBackground &&
					me.openGLPreview.VideoSource != null)
					me.openGLPreview.VideoSource.WindowSettings.Checkerboard = (bool)e.NewValue;
			}
		}

		private void CompSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (Model == null
				|| Model.IsChangesLocked
				|| _loading) return;
			Model.SuspendChanges();
			try
			{
				if (ShortcutsService == null) return;
				// Combobox index 1 selects the fade. Any other index `i` sends "select_index" with
				// `i - 1`, while the shortcut state stores the raw index. For example, index 3
				// sends 2. Any exception in this block is swallowed.
				if (combo.SelectedIndex == 1)
				{
					Shortcuts.Shortcuts.GetShortcuts().SetState(Model.ParentShortcutsProvider.ShortcutPrefix + "_select_fade", true);
					ShortcutsService.TriggerCommand(Model, "select_fade", true, true);
				}
				else
				{
					Shortcuts.Shortcuts.GetShortcuts().SetState(Model.ParentShortcutsProvider.ShortcutPrefix + "_select_index", combo.SelectedIndex);
					ShortcutsService.TriggerCommand(Model, "select_index", combo.SelectedIndex - 1, true);
				}
			}
			catch
			{
			}
			finally
			{
				Model.ResumeChanges();
			}
			// The speed reset and rebinding run after `ResumeChanges`. They are skipped when the
			// method returned early.
			Model.SetSpeed();
			UpdateSpeedBinding(TransitionSpeedSlider, Model);
		}

		private void ActionClicked(object sender, EventArgs e)
		{
			// Either Shift key turns the action into a reversed auto.
			var shiftPressed = (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));
			Auto(null, shiftPressed);
		}

		private void SpeedCombo_LostMouseCapture(object sender, MouseEventArgs e)
		{
			combo.ActivateWindow();
		}

		private void SpeedButtonClicked(object sender, EventArgs e)
		{
			combo.ActivateWindow();
		}

		private void DelegateVisibleButtonClicked(object sender, RoutedEventArgs e)
		{
			var keyName = String.Empty;

			if (Model.SwitcherPane == null)
				return;

			// Pane 0 triggers "main_delegate_overlays"; pane 2, for example, triggers
			// "v2_delegate_overlays".
			int paneIndex = Model.SwitcherPane.VirtualInputIndex;
			keyName = (paneIndex == 0 ? "main" : $"v{paneIndex}") +  "_delegate_overlays";

			Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(keyName);
		}

		private void SpeedButtonClicked(object sender, RoutedEventArgs e)
		{
			return;
		}

		/// <summary>
		/// The requested time code is converted to seconds at the configured frame rate. When the
		/// transition duration is positive, it is divided by that duration. The result is clamped
		/// between 0 and the slider's default maximum. For example, 2 seconds with a duration of 4
		/// sends 0.5 as "speed".
		/// </summary>
		private void Model_SetSpeedRequested(object sender, EventArgs<string> e)
		{
			var timecodeSpeed = e.UiSpeedChanged;
			if (timecodeSpeed != null)
			{
				var oldValue = Framework.UI.TimeCodeUtilities.ConvertStringToSeconds(timecodeSpeed, Config.SwitcherProperties.Framerate);
				if (Model.Transition.Duration > 0)
				{
					oldValue /= Model.Transition.Duration;
				}
				var newValue = Math.Min((double)SpeedComboControl.MaximumProperty.DefaultMetadata.DefaultValue, Math.Max(0, oldValue));
				ShortcutsService.TriggerCommand(Model, "speed", newValue, true);
			}
		}
	}
}

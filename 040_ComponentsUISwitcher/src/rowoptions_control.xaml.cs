/*
 * Provides the options strip for one switcher row: a color group drop-down, an unlock menu entry,
 * a row title and a positioner button, all driven by a RowOptionsModel. Setting Model subscribes
 * to the model and binds GroupColor, PositionIndicator, the positioner's visibility and
 * ColorGroupComboboxIndex one-way from it, and changes to that index re-check the matching menu
 * item. User clicks go the other way, through the model's ShortcutsService commands or its
 * IsActive flag.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Switcher.Entities;
using Framework.UI;
using Framework.UI.Video;
using Components.UI.Styles;
using ComboBox = System.Windows.Controls.ComboBox;
using UserControl = System.Windows.Controls.UserControl;

namespace Components.UI.Switcher
{
	public partial class RowOptions_Control : UserControl
	{
		/// <summary>
		/// Pairs menu items with color sources by position: each MenuItem gets its index as Tag and
		/// that source's Color as DataContext. Surplus items or sources on either side are left
		/// untouched; with 8 sources and 10 items only the first 8 are set.
		/// </summary>
		public RowOptions_Control()
		{
			InitializeComponent();
			if (DesignerProperties.GetIsInDesignMode(this)) return;

			// Initialize has to run before Instance.ColorSources is read below.
			ColorGroupInputs.Initialize();

			var typed = colorGroupCombobox.Items.Cast<object>().Where(x => x is MenuItem).Cast<MenuItem>().ToArray();
			for (int i = 0; i < Math.Min(ColorGroupInputs.Instance.ColorSources.Length, typed.Length); i++)
			{
				FrameworkElement fe = typed[i];
				fe.Tag = i;
				fe.DataContext = ColorGroupInputs.Instance.ColorSources[i].Color;
			}
		}

		public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
			"Model",
			typeof(RowOptionsModel),
			typeof(RowOptions_Control),
			new UIPropertyMetadata(null, DP_ModelChanged, OnModelCoerceValue));
		public RowOptionsModel Model
		{
			get { return (RowOptionsModel)GetValue(ModelProperty); }
			set { SetValue(ModelProperty, value); }
		}


		public static readonly DependencyProperty PositionIndicatorProperty = DependencyProperty.Register(
			"PositionIndicator",
			typeof(bool),
			typeof(RowOptions_Control));
		public bool PositionIndicator
		{
			get { return (bool)GetValue(PositionIndicatorProperty); }
			set { SetValue(PositionIndicatorProperty, value); }
		}

		/// <summary>
		/// Coercion runs before the new value is stored, so control.Model here is still the
		/// outgoing model and its handler is removed. Before Switcher.bFinishedLoading, or without
		/// a main window, the old subscription is kept.
		/// </summary>
		private static object OnModelCoerceValue(DependencyObject d, object baseValue)
		{
			if (Application.Current == null || Application.Current.MainWindow == null || DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
				return baseValue;
			if (!Switcher.bFinishedLoading)
				return baseValue;
			var control = (RowOptions_Control)d;
			if (control.Model != null)
			{
				control.Model.ColorGroupDetached -= control.model_ColorGroupDetached;
			}
			return baseValue;
		}

		/// <summary>
		/// A null new model returns early, so bindings to the previous model stay in place.
		/// </summary>
		private static void DP_ModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (Application.Current == null || Application.Current.MainWindow == null || DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
				return;

			var theSelf = (RowOptions_Control)d;
			var theModel = (RowOptionsModel)e.NewValue;

			if (theModel == null) return;

			// The flag stays raised only while the bindings attach, because attaching pushes
			// current values at once and can fire DP_ComboboxIndexChanged; finally clears it even
			// if SetBinding throws.
			theModel._lockColorSelectionChanged = true;
			try
			{
				theModel.ColorGroupDetached += theSelf.model_ColorGroupDetached;
				theSelf.SetBinding(GroupColorProperty, new Binding("GroupColor") { Source = theModel, Mode = BindingMode.OneWay });
				theSelf.SetBinding(PositionIndicatorProperty, new Binding("PositionIndicator") { Source = theModel, Mode = BindingMode.OneWay });
				theSelf.Positioner_Grid.SetBinding(VisibilityProperty, new Binding("SupportsPositioning") { Source = theModel, Converter = new BooleanToVisibilityConverter(), Mode = BindingMode.OneWay });
				theSelf.SetBinding(ColorGroupComboboxIndexProperty, new Binding("ColorGroupComboboxIndex") { Source = theModel, Mode = BindingMode.OneWay });
			}
			finally
			{
				theModel._lockColorSelectionChanged = false;
			}
		}

		private void model_ColorGroupDetached(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Index 0 means no group, so index n checks the (n-1)th MenuItem and unchecks the rest.
		/// Example: 3 gives i = 2 and checks the third item; 0 gives i = -1, no item matches, and
		/// MenuItemNogroup is checked.
		/// </summary>
		private static void DP_ComboboxIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (Application.Current == null || Application.Current.MainWindow == null || DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
				return;

			var theSelf = (d as RowOptions_Control);
			var i = (int)e.NewValue - 1; // 0 is none
			var typed = theSelf.colorGroupCombobox.Items.Cast<object>().Where(x => x is MenuItem).Cast<MenuItem>().ToArray();
			for (int c = 0; c < typed.Length; c++)
			{
				typed[c].IsChecked = c == i;
			}
			if (i < 0)
				theSelf.MenuItemNogroup.IsChecked = true;
		}

		public bool bModelChanging = false;
		public bool bManualColorChanged = false;

		public static DependencyProperty ColorGroupComboboxIndexProperty = DependencyProperty.Register("ColorGroupComboboxIndex", typeof(int),
			typeof(RowOptions_Control), new PropertyMetadata(DP_ComboboxIndexChanged));

		/// <summary>
		/// Defaults to Versioning.IsColorGroupEnabled, and coercion forces false whenever the
		/// feature is off or no main window exists, whatever value is set.
		/// </summary>
		public static readonly DependencyProperty HasColorGroupProperty = DependencyProperty.Register(
			"HasColorGroup", typeof(bool),
			typeof(RowOptions_Control), new PropertyMetadata(Versioning.IsColorGroupEnabled, null, DP_CoerceHasColorGroup));
		public bool HasColorGroup
		{
			get { return (bool)GetValue(HasColorGroupProperty); }
			set { SetValue(HasColorGroupProperty, value); }
		}
		private static object DP_CoerceHasColorGroup(DependencyObject d, object baseValue)
		{
			if (Application.Current == null || Application.Current.MainWindow == null || DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
				return false;
			if (!Versioning.IsColorGroupEnabled) return false;
			return baseValue;
		}

		public static readonly DependencyProperty GroupColorProperty = DependencyProperty.Register(
			"GroupColor",
			typeof(Brush),
			typeof(RowOptions_Control));

		/// <summary>
		/// Plain wrapper over the title TextBlock, not a dependency property, so it cannot be a
		/// binding target.
		/// </summary>
		public string RowLabel
		{
			get { return _rowTitle.Text; }
			set { _rowTitle.Text = value; }
		}

		private void _lockButton_Checked(object sender, RoutedEventArgs e)
		{
		}
		private void _mnUnlock_Click(object sender, RoutedEventArgs e)
		{
			if (Model != null)
			{
				Model.IsActive = false;
			}
		}

		/// <summary>
		/// The callback runs once the ITCHDLiveService is available, marshalled to the UI thread,
		/// and opens its panel for the column of this row's selected input, or column -1 when none
		/// is selected.
		/// </summary>
		private void Positioner_Button_Click(object sender, RoutedEventArgs e)
		{
			ServiceResolver.AddServiceNotifier<ITCHDLiveService>(service =>
			{
				NetUtilities.InvokeIfNecessary(() =>
				{
					service.ShowConfigPanel(this, Model, ColumnList.GetColumnList().GetColumnByColumnIndex(Model.TheSwitcherViewModel.ListOfSwitcherRows[Model.RowIndex].SelectedInput ?? -1));
				});
			});
			// Each click sets this binding so the toggle's checked state follows
			// PositionIndicator, which the model feeds.
			Positioner_Button.SetBinding(
				System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty,
				new Binding("PositionIndicator") { Source = this, Mode = BindingMode.OneWay });
		}

		/// <summary>
		/// Only the clear entry sends a command. Resetting SelectedIndex to -1 leaves no entry
		/// shown as selected and lets the same entry fire again later.
		/// </summary>
		private void ColorGroup_SelectionChanged(object sender, System.EventArgs e)
		{
			if (colorGroupCombobox.SelectedItem == mnClear)
			{
				Model.ShortcutsService.TriggerCommand(Model, "clear_color_group", null, true);
			}

			colorGroupCombobox.SelectedIndex = -1;
		}

		/// <summary>
		/// Sends -1 for no group, otherwise the item's position in the combo box Items.
		/// bManualColorChanged is true only while the command call runs.
		/// </summary>
		private void ColorGroupItemClick(object sender, System.EventArgs e)
		{
			if (Model == null) return;
			(sender as MenuItem).IsChecked = true;
			bManualColorChanged = true;
			Model.ShortcutsService.TriggerCommand(Model, "select_color_group", sender == MenuItemNogroup ? -1 : ((CollectionView)colorGroupCombobox.Items).IndexOf(sender), true);
			bManualColorChanged = false;
			colorGroupCombobox.IsDropDownOpen = false;
		}
	}
}

/*
 * Code-behind for a tab that lists the composition bin items of the first switcher view model and
 * turns user actions into shortcut triggers. Choosing an item loads that bin slot between
 * begin-changes and finish-changes triggers. An item's "Update" notification saves it to its slot,
 * and an alias edit is sent to macro recording. Init runs in the constructor, before Loaded, and
 * wires item and shortcut handlers only when a view model exists. m_loaded blocks selection
 * handling until the control has loaded.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using Components.UI.Shortcuts;

namespace Components.UI.Switcher
{
	public partial class ShowTab : UserControl
	{

		bool m_loaded;
		bool ignBimboSel;
		ColumnList m_ColumnList;
		Components.UI.Shortcuts.Shortcuts m_ShortCuts;
		SwitcherViewModel m_ViewModel;

		/// <summary>
		/// Defaults to the product of the view model's bin row and column constants.
		/// </summary>
		public static readonly DependencyProperty CompBinNumColProperty =
			DependencyProperty.Register("CompBinNumCol", typeof(int), typeof(ShowTab), new UIPropertyMetadata(SwitcherViewModel.iCompBinNumRows * SwitcherViewModel.iCompBinNumColumns));
		public int CompBinNumCol
		{
			get { return (int)GetValue(CompBinNumColProperty); }
			set { SetValue(CompBinNumColProperty, value); }
		}


		public static readonly DependencyProperty CompBinNumRowProperty =
			DependencyProperty.Register("CompBinNumRow", typeof(int), typeof(ShowTab), new UIPropertyMetadata(1));
		public int CompBinNumRow
		{
			get { return (int)GetValue(CompBinNumRowProperty); }
			set { SetValue(CompBinNumRowProperty, value); }
		}


		/// <summary>
		/// Holds the last nonzero direction value from the comp preset focus-select shortcut.
		/// </summary>
		int m_CompItemPrevNextDirection = -1;

		public ShowTab()
		{
			this.InitializeComponent();

			this.Loaded += new RoutedEventHandler(ShowTab_Loaded);

			Init();

		}

		void ShowTab_Loaded(object sender, RoutedEventArgs e)
		{
			m_loaded = true;
		}


		/// <summary>
		/// Returns false and wires nothing when there is no view model; otherwise it hooks every
		/// current item and attaches both shortcut handlers.
		/// </summary>
		bool Init()
		{
			m_ColumnList = Switcher.TheColumnList;
			m_ShortCuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();

			m_ViewModel = Switcher.ListOfTheSwitcherViewModels.FirstOrDefault();
			if (m_ViewModel == null)
				return false;

			this.LB_CompBinItems.ItemsSource = m_ViewModel.TheSwitcherPaneData.CompDataItems;

			foreach (var ci in m_ViewModel.TheSwitcherPaneData.CompDataItems)
			{
				ci.PropertyChanged +=
				(s, e) =>
				{
					// Saves are skipped while a preset is being pasted, and happen only when a
					// composition exists.
					if (m_ViewModel.TheSwitcherPaneData.IsPresetPasting == false)
					{
						CompDataItem theItem = (CompDataItem)s;
						if (e.PropertyName.Equals("Update"))
						{
							if (m_ViewModel.TheSwitcherPaneData.Composition != null)
								SaveToCompBinItem(theItem);
						}
					}
				};
			}

			m_ShortCuts.AttachToShortcut(m_ViewModel.TheSwitcherPaneData.SwitcherName.ToString() + "_comp_preset_focus_select", OnShortCutCompPresetFocusSelect);
			m_ShortCuts.AttachToShortcut(m_ViewModel.TheSwitcherPaneData.SwitcherName.ToString() + "_comp_preset_select", OnShortCutCompPresetSelect);


			return true;
		}

		public string ShortcutPrefix { get { return m_ViewModel.ShortcutPrefix; } }

		/// <summary>
		/// List position 0 maps to bin 1. The selection is then reset to -1 with ignBimboSel set,
		/// so the list works as a one-shot picker and the reset does not trigger another load.
		/// </summary>
		private void BinCombo_SelectionChanged(object sender, EventArgs e)
		{
			if (!m_loaded)
				return;

			ListBox b = sender as ListBox;
			if (b != null && !ignBimboSel)
			{
				int index = b.SelectedIndex + 1;

				m_ShortCuts.TriggerShortcut(Components.UI.Shortcuts.Delegate.SWITCHER_BEGIN_CHANGES, new ShortcutEventArgs(), true);
				m_ShortCuts.TriggerShortcut(ShortcutPrefix + "_load_compbin", index);
				m_ShortCuts.TriggerShortcut(Components.UI.Shortcuts.Delegate.SWITCHER_FINISH_CHANGES, new ShortcutEventArgs(), true);
			}

			ignBimboSel = true;
			b.SelectedIndex = -1;
			ignBimboSel = false;
		}

		void BinCombo_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (m_ViewModel != null)
			{
				_ = m_ViewModel.TheSwitcherPaneData.CompWithKeys;
			}
		}


		void BinCombo_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (m_ViewModel != null)
			{
				_ = m_ViewModel.TheSwitcherPaneData.CompWithKeys;
			}
		}

		void SaveToCompBinItem(object sender)
		{
			CompDataItem item = sender as CompDataItem;
			if (item == null)
				return;

			m_ShortCuts.TriggerShortcut(ShortcutPrefix + "_save_compbin", item.Index);
		}

		void BinCombo_AliasEdited(object sender)
		{
			CompDataItem item = sender as CompDataItem;
			if (item == null)
				return;

			// Unlike save and load, a rename is sent to macro recording with index and alias
			// values instead of being triggered.
			var se = new ShortcutEventArgs() { ShortcutName = ShortcutPrefix + "_rename_compbin", };
			se.SetValue("index", item.Index);
			se.SetValue("alias", item.Alias);
			Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutPrefix + "_rename_compbin", se);

		}

		void OnShortCutCompPresetFocusSelect(object sender, ShortcutEventArgs e)
		{
			// A null or zero value is ignored; any other value is cast to int and stored as the
			// direction before the bin is opened.
			if (e.Value == null || (int)e.Value == 0)
				return;


			m_CompItemPrevNextDirection = (int)e.Value;

			// open the comp bin
			m_ShortCuts.TriggerShortcut(ShortcutPrefix.ToString() + "_open_compbin");

		}

		void OnShortCutCompPresetSelect(object sender, ShortcutEventArgs e)
		{
		}
	}
}

/*
 * Runs a layout designer in which each tab holds a SnapGrid, and menu items and keyboard shortcuts
 * act on the grid of the selected tab. populateUI builds the settings controls (resolution, aspect
 * ratio, auto scale, workspace type) in code and places them inside menu items. Their handlers
 * write into the current grid, and updateUi reads the grid back into them after tab switches,
 * toggles and loads. Most handlers first check that a tab exists, since getCurrentSnapGrid fails
 * when no tab is selected. Tabs are loaded and saved through ImportExport, either from file
 * dialogs or from the fixed custom paths in Directories.
 */
using Application.WorkspaceDesigner.Controls;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Application.WorkspaceDesigner;

public partial class MainWindow : Window
{
	private ComboBox arCmbBx = new()
	{
		ItemsSource = EnumItem<AspectRatio>._GET_TAG_LIST(), MinWidth = 100
	};

	private CheckBox scaleChBx = new()
	{
		Content = "Auto Scale Output",
		IsChecked = true
	};

	private ComboBox wrkspcTypeCmbBx = new()
	{
		ItemsSource = EnumItem<WorkspaceType>._GET_TAG_LIST(), MinWidth = 100
	};

	/// <summary>
	/// 1080 and 1920 are only starting text; updateUi overwrites both with the selected grid's
	/// size.
	/// </summary>
	private readonly TextBox heightTbx = new()
	{
		Text = "1080"
	};

	private readonly TextBox widthTbx = new()
	{
		Text = "1920"
	};

	public MainWindow()
	{
		InitializeComponent();
		// The workspace menu stays disabled until a tab is selected; tabControl_SelectionChanged
		// enables it, and delete_Click disables it again when the last tab is removed.
		wrkSpcOp.IsEnabled = false;
		tabControl.SelectionChanged += tabControl_SelectionChanged;
		// Passing true for handledEventsToo means keyDown also receives key presses that a focused
		// control has already marked handled.
		EventManager.RegisterClassHandler(typeof(Window), Keyboard.KeyDownEvent, new KeyEventHandler(keyDown), true);
		populateUI();
	}

	/// <summary>
	/// With no selected tab the cast yields null and GetContent throws a NullReferenceException.
	/// </summary>
	private SnapGrid getCurrentSnapGrid => getSelectedTab<SnapGrid>().GetContent();

	private void populateUI()
	{
		Label lblWidth = new()
		{
			Content = "Width: "
		};
		Label lblHeight = new()
		{
			Content = "Height: "
		};
		Button setBtn = new()
		{
			Content = "Set",
			Margin = new Thickness(5),
			Width = 50
		};
		setBtn.Click += setBtn_Click;
		resolution.AddChild(lblWidth);
		resolution.AddChild(widthTbx);
		resolution.AddChild(lblHeight);
		resolution.AddChild(heightTbx);
		resolution.AddChild(setBtn);

		Label arLbl = new()
		{
			Content = "Aspect Ratio: "
		};
		// The index is set before the handler is attached, so the initial selection writes
		// nothing.
		arCmbBx.SelectedIndex = 0;
		arCmbBx.SelectionChanged += arCmbBx_SelectionChanged;
		aspectRatio.AddChild(arLbl);
		aspectRatio.AddChild(arCmbBx);

		scaleChBx.Checked += scaleChBx_CheckedStateChanged;
		scaleChBx.Unchecked += scaleChBx_CheckedStateChanged;
		autoScale.AddChild(scaleChBx);

		Label wsTypeLbl = new()
		{
			Content = "Workspace Type:  "
		};
		wrkspcTypeCmbBx.SelectedIndex = 1;
		wrkspcTypeCmbBx.SelectionChanged += wrkspcTypeCmbBx_SelectionChanged;
		workspaceType.AddChild(wsTypeLbl);
		workspaceType.AddChild(wrkspcTypeCmbBx);
	}

	private void addItem_Click(object sender, RoutedEventArgs e)
	{
		if (tabControl.Items.Count > 0)
		{
			getCurrentSnapGrid.AddChild();
		}
	}

	private void addWrkspc_Click(object sender, RoutedEventArgs e)
	{
		// Selecting the new tab raises tabControl_SelectionChanged, which enables the menu and
		// loads the fresh grid's settings into the controls.
		CustomTabItem<SnapGrid> newTab = new(new SnapGrid()
		);
		tabControl.Items.Add(newTab);
		tabControl.SelectedItem = newTab;
	}

	private void arCmbBx_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		// The value is written only to the selected grid; when updateUi sets SelectedItem, this
		// handler runs and writes the same value back.
		if (tabControl.Items.Count > 0)
			getCurrentSnapGrid.AspectRatio = ((EnumItem<AspectRatio>) ((ComboBox) sender).SelectedItem).Value;
	}

	private void delete_Click(object sender, RoutedEventArgs e)
	{
		tabControl.Items.Remove(tabControl.SelectedItem);
		if (tabControl.Items.Count == 0)
		{
			wrkSpcOp.IsEnabled = false;
		}
	}

	private void disableGridLines_Click(object sender, RoutedEventArgs e)
	{
		if (tabControl.Items.Count > 0)
		{
			getCurrentSnapGrid.ShowGridLines = !getCurrentSnapGrid.ShowGridLines;
		}
		updateUi();
	}

	private void export_Click(object sender, RoutedEventArgs e)
	{
		// The same tabs are written to both custom files.
		Directories.VALIDATE_DIRECTORIES();
		ImportExport.ExportTemplate(Directories.TcCustom, tabControl);
		ImportExport.ExportTemplate(Directories.Vmc1Custom, tabControl);
	}

	private CustomTabItem<T> getSelectedTab<T>() => (CustomTabItem<T>) tabControl.SelectedItem;

	private void import_Click(object sender, RoutedEventArgs e)
	{
		// With no custom file nothing changes. Otherwise the existing tabs are discarded and only
		// the first existing file is read: a custom Tc file wins over a custom Vmc1 file.
		if (!File.Exists(Directories.TcCustom) && !File.Exists(Directories.Vmc1Custom))
			return;
		tabControl.Items.Clear();

		if (File.Exists(Directories.TcCustom))
		{
			ImportExport.ImportTemplate(Directories.TcCustom, tabControl);
		}
		else if (File.Exists(Directories.Vmc1Custom))
		{
			ImportExport.ImportTemplate(Directories.Vmc1Custom, tabControl);
		}
		tabControl.SelectedIndex = 0;
		updateUi();
	}

	private void keyDown(object sender, KeyEventArgs e)
	{
		if (tabControl.Items.Count == 0)
			return;

		// Shortcuts fire only while the mouse is over the current grid, so typing elsewhere, such
		// as in the resolution boxes, is left alone.
		if (!getCurrentSnapGrid.IsMouseOver)
			return;

		// A switch takes the first case that matches, so the modifier-guarded cases must come
		// before the bare arrow cases. Example: Ctrl+Shift+Right shrinks the width, Shift+Right
		// grows it, and plain Right moves the control. A bare arrow case also catches modifiers no
		// earlier case matched, so Ctrl+Right moves right.
		switch (e.Key)
		{
			case Key.Delete:
				getCurrentSnapGrid.RemoveSelectedControl();
				e.Handled = true;
				break;
			case Key.Insert:
				getCurrentSnapGrid.AddChild();
				e.Handled = true;
				break;
			case Key.Right when Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift):
				getCurrentSnapGrid.DecrementSelectedControlWidth();
				e.Handled = true;
				break;
			case Key.Left when Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift):
				getCurrentSnapGrid.DecrementSelectedControlLeft();
				e.Handled = true;
				break;
			case Key.Up when Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift):
				getCurrentSnapGrid.DecrementSelectedControlUp();
				e.Handled = true;
				break;
			case Key.Down when Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift):
				getCurrentSnapGrid.DecrementSelectedControlHeight();
				e.Handled = true;
				break;
			case Key.Right when Keyboard.Modifiers == ModifierKeys.Shift:
				getCurrentSnapGrid.IncrementSelectedControlWidth();
				e.Handled = true;
				break;
			case Key.Left when Keyboard.Modifiers == ModifierKeys.Shift:
				getCurrentSnapGrid.IncrementSelectedControlLeft();
				e.Handled = true;
				break;
			case Key.Up when Keyboard.Modifiers == ModifierKeys.Shift:
				getCurrentSnapGrid.IncrementSelectedControlUp();
				e.Handled = true;
				break;
			case Key.Down when Keyboard.Modifiers == ModifierKeys.Shift:
				getCurrentSnapGrid.IncrementSelectedControlHeight();
				e.Handled = true;
				break;
			case Key.Right:
				getCurrentSnapGrid.MoveRight();
				e.Handled = true;
				break;
			case Key.Left:
				getCurrentSnapGrid.MoveLeft();
				e.Handled = true;
				break;
			case Key.Up when Keyboard.Modifiers == ModifierKeys.Control:
				getCurrentSnapGrid.IncreaseZIndex();
				e.Handled = true;
				break;
			case Key.Down when Keyboard.Modifiers == ModifierKeys.Control:
				getCurrentSnapGrid.DecreaseZIndex();
				e.Handled = true;
				break;
			case Key.Up:
				getCurrentSnapGrid.MoveUp();
				e.Handled = true;
				break;
			case Key.Down:
				getCurrentSnapGrid.MoveDown();
				e.Handled = true;
				break;
			case Key.C when Keyboard.Modifiers == ModifierKeys.Control:
				getCurrentSnapGrid.SetCopyControl();
				e.Handled = true;
				break;
			// V without Ctrl does nothing and leaves the event unhandled.
			case Key.V:
				if (Keyboard.Modifiers == ModifierKeys.Control)
				{
					getCurrentSnapGrid.PasteCopiedControl();
					e.Handled = true;
				}
				break;
		}
	}

	private void new_Click(object sender, RoutedEventArgs e)
	{
		tabControl.Items.Clear();
	}

	private void open_Click(object sender, RoutedEventArgs e)
	{
		// Tabs are cleared only once a file has been chosen.
		OpenFileDialog openDialog = new()
		{
			DefaultExt = ".xaml",
			Filter = "XAML documents (.xaml)|*.xaml"
		};
		if (openDialog.ShowDialog().GetValueOrDefault())
		{
			tabControl.Items.Clear();
			ImportExport.ImportTemplate(openDialog.FileName, tabControl);
		}
		// After a cancelled dialog the existing tabs remain and the first one is selected.
		tabControl.SelectedIndex = 0;
		updateUi();
	}

	private void saveas_Click(object sender, RoutedEventArgs e)
	{
		SaveFileDialog saveDialog = new()
		{
			DefaultExt = ".xaml",
			Filter = "XAML documents (.xaml)|*.xaml"
		};
		if (saveDialog.ShowDialog().GetValueOrDefault())
		{
			ImportExport.ExportTemplate(saveDialog.FileName, tabControl);
		}
	}

	private void scaleChBx_CheckedStateChanged(object sender, RoutedEventArgs e)
	{
		if (tabControl.Items.Count > 0)
		{
			getCurrentSnapGrid.AutoScaleOutput = (bool)((CheckBox)sender).IsChecked;
		}
	}

	private void setBtn_Click(object sender, RoutedEventArgs e)
	{
		if (tabControl.Items.Count == 0)
			return;

		// Both entries must parse as whole numbers. For example, "1920.5" fails, so the grid stays
		// as it is and the menu stays open.
		if (!int.TryParse(widthTbx.Text, out int width) || !int.TryParse(heightTbx.Text, out int height))
			return;

		getCurrentSnapGrid.RegenerateGrid(width, height);
		wrkSpcOp.IsSubmenuOpen = false;
	}

	private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		if (tabControl.Items.Count == 0)
			return;

		// When tabs remain but none is selected, for example after the selected tab is removed,
		// the first tab is selected; this raises this handler again.
		if (tabControl.SelectedItem == null)
			tabControl.SelectedIndex = 0;

		wrkSpcOp.IsEnabled = true;
		updateUi();
	}

	private void toggleSnapToGrid_Click(object sender, RoutedEventArgs e)
	{
		if (tabControl.Items.Count > 0)
		{
			getCurrentSnapGrid.SnapToGrid = !getCurrentSnapGrid.SnapToGrid;
		}
		updateUi();
	}

	private void updateUi()
	{
		if (tabControl.Items.Count == 0)
			return;

		// Setting IsChecked and SelectedItem below raises their handlers, which write the same
		// values back to the grid.
		toggleGridLines.Header = getCurrentSnapGrid.ShowGridLines ? "Disable Grid Lines" : "Enable Grid Lines";
		toggleSnapToGrid.Header = getCurrentSnapGrid.SnapToGrid ? "Disable Snap-to-Grid" : "Enable Snap-to-Grid";
		scaleChBx.IsChecked = getCurrentSnapGrid.AutoScaleOutput;

		// This is a linear search on the enum Value; if no item matches, the previous selection
		// stays.
		foreach (var item in arCmbBx.ItemsSource)
		{
			if (((EnumItem<AspectRatio>) item).Value == getCurrentSnapGrid.AspectRatio)
			{
				arCmbBx.SelectedItem = item;
			}
		}
		foreach (var item in wrkspcTypeCmbBx.ItemsSource)
		{
			if (((EnumItem<WorkspaceType>) item).Value == getCurrentSnapGrid.WorkspaceType)
			{
				wrkspcTypeCmbBx.SelectedItem = item;
			}
		}
		// An unset Width or Height shows as NaN.
		widthTbx.Text = $"{getSelectedTab<SnapGrid>().GetContent().Width}";
		heightTbx.Text = $"{getSelectedTab<SnapGrid>().GetContent().Height}";
	}

	private void wrkspcTypeCmbBx_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		if (tabControl.Items.Count > 0)
			getCurrentSnapGrid.WorkspaceType = ((EnumItem<WorkspaceType>) ((ComboBox) sender).SelectedItem).Value;
	}
}

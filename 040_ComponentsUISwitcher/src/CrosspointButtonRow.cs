/*
 * Builds a row of crosspoint toggle buttons, one per button position on a page, binds each to a
 * switcher column or network output for the selected bank, and lights the button whose ColumnId
 * matches CpSelectedId. On Loaded, when crosspoint outputs are configured and the column list is
 * non-empty, CreateActualButtons builds the buttons in the grid, CreateButtonModels fills
 * ButtonsPerBank when no button order is configured, AssignModelsToButtons binds the current bank
 * and UpdateSelectedStates relights. Buttons must exist before assignment, since
 * AssignModelsToButtons returns at once on an empty cpButtonList. Changing CpBankSelect reruns
 * assignment and relighting, and a click writes CpSelectedId, which is two-way bound to the
 * Crosspoint model's Selection when one is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Framework.UI.Video;
using Framework.UI.Video.Network;
using Components.UI.VideoControls.Interfaces;
using Framework.UI.Video.Network.Output;
using System.CodeDom.Compiler;
using Components.UI.Styles;

namespace Components.UI.Switcher
{
	public partial class CrosspointButtonRow : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Taken from Switcher.TheColumnList in the constructor; used for id lookups, type counts
		/// and filtering when building bank models.
		/// </summary>
		private ColumnList m_ColumnList = null;
		/// <summary>
		/// True only when the setting parses to a number above zero; when false, Loaded marks the
		/// row loaded and builds no buttons.
		/// </summary>
		private readonly bool hasCrosspoint = false;
		/// <summary>
		/// Set by AssignModelsToButtons once buttons exist, or by Loaded when there is no
		/// crosspoint; with buttonsmade it decides whether Loaded rebuilds.
		/// </summary>
		public bool loaded;
		/// <summary>
		/// Set true only when the full switcher pane is found; the simple pane sets it false, so
		/// every Loaded rebuilds the buttons there.
		/// </summary>
		public bool buttonsmade;

		/// <summary>
		/// Read once per process because it is static; an empty or whitespace value leaves
		/// hasCrosspoint false, and a non-numeric one parses to 0, also false.
		/// </summary>
		private static string numCrosspointOutsStr = FrameWork.Versions.CLR.Access.Setting("/product/num_crosspoint_outputs");

		#region "Properties"

		public List<CrosspointButton> cpButtonModels = new List<CrosspointButton>();
		/// <summary>
		/// Buttons in grid order; index i is both the grid column and the button position within a
		/// bank.
		/// </summary>
		public List<CrosspointButton> cpButtonList = new List<CrosspointButton>();

		/// <summary>
		/// For each bank, the column per button position; null entries are placeholders that leave
		/// the button as it was, so output buttons set earlier survive.
		/// </summary>
		private Dictionary<int, List<Column>> ButtonsPerBank = new Dictionary<int, List<Column>>(); //bank -> button# -> column
		public Configuration cpNetworkOutputConfiguration = new Configuration("Network.Output.configuration");

		//Control template for the onyxtogglebutton to create individual ones
		private ControlTemplate cpStyle = Application.Current.FindResource("Onyx_SwitcherButton") as ControlTemplate;

		//events
		public event EventHandler<ColumnEventArgs> RequestConfig;  //NOT detailed--just RequestConfig(this, new ColumnEventArgs() { Column = someColumn });
		/// <summary>
		/// Raised from a button's context menu when its ColumnId is set but does not resolve to a
		/// column.
		/// </summary>
		public event EventHandler RequestOutputConfig; //NOT detailed--just RequestOutputConfig(this, null);

		/// <summary>
		/// Static, so it is shared by every row; only the GeminiChanged handler registered in the
		/// constructor changes it.
		/// </summary>
		public static bool GeminiConnected = false;

		#endregion

		#region "Dependency Properties hglaghla"

		//dummy property so there is something on the interface
		public int CpColumnCount
		{
			get { return (int)GetValue(CpColumnCountProperty); }
			set { SetValue(CpColumnCountProperty, value); }
		}
		public static DependencyProperty CpColumnCountProperty =
			DependencyProperty.Register("CpColumnCount", typeof(int), typeof(CrosspointButtonRow),
				new PropertyMetadata(72));

		/// <summary>
		/// Pass this in from a node/model, so we don't have to dig to the table, etc
		/// </summary>
		public static readonly DependencyProperty CpColumnNamesProperty =
			DependencyProperty.Register("CpColumnNames", typeof(List<string>), typeof(CrosspointButtonRow),
			new PropertyMetadata(null));
		public List<string> CpColumnNames
		{
			get { return (List<string>)GetValue(CpColumnNamesProperty); }
			set { SetValue(CpColumnNamesProperty, value); }
		}

		/// <summary>
		/// Which bank is selected?
		/// </summary>
		public static readonly DependencyProperty CpBankSelectProperty =
			DependencyProperty.Register("CpBankSelect", typeof(int), typeof(CrosspointButtonRow),
			new PropertyMetadata(0, OnCpBankSelectChanged));
		public int CpBankSelect
		{
			get { return (int)GetValue(CpBankSelectProperty); }
			set
			{
				SetValue(CpBankSelectProperty, value);
			}
		}
		/// <summary>
		/// The callback fires only when the value actually changes, so setting the bank already
		/// selected reassigns nothing.
		/// </summary>
		private static void OnCpBankSelectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var cpButtonRow = (CrosspointButtonRow)d;
			// Assignment runs before relighting so the lit button is chosen from the new bank's
			// ColumnIds.
			cpButtonRow.AssignModelsToButtons();
			cpButtonRow.UpdateSelectedStates();
		}

		/// <summary>
		/// What is selected on this row as a string
		/// </summary>
		public static readonly DependencyProperty CpSelectedIdProperty =
			DependencyProperty.Register("CpSelectedId", typeof(string), typeof(CrosspointButtonRow),
			new PropertyMetadata("MIX 1", OnCpSelectedIdChanged));
		/// <summary>
		/// Defaults to "MIX 1"; every change relights the buttons through OnCpSelectedIdChanged.
		/// </summary>
		public string CpSelectedId
		{
			get { return (string)GetValue(CpSelectedIdProperty); }
			set
			{
				SetValue(CpSelectedIdProperty, value);
			}
		}
		private static void OnCpSelectedIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((CrosspointButtonRow)d).UpdateSelectedStates();
		}

		/// <summary>
		/// Label text for the far left of the row
		/// </summary>
		public static readonly DependencyProperty CpRowLabelProperty =
			DependencyProperty.Register("CpRowLabel", typeof(string), typeof(CrosspointButtonRow),
			new PropertyMetadata("RowName", OnRowNameChanged));
		public string CpRowLabel
		{
			get { return (string)GetValue(CpRowLabelProperty); }
			set { SetValue(CpRowLabelProperty, value); }
		}

		public static void OnRowNameChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// The color when the button is lit
		/// </summary>
		public static readonly DependencyProperty CpRowColorProperty =
			DependencyProperty.Register("CpRowColor", typeof(Brush), typeof(CrosspointButtonRow),
			new PropertyMetadata(Brushes.Red));
		public Brush CpRowColor
		{
			get { return (Brush)GetValue(CpRowColorProperty); }
			set { SetValue(CpRowColorProperty, value); }
		}

		/// <summary>
		/// What to hook this up to outside, a crosspoint model (see switcherpane)
		/// </summary>
		public static readonly DependencyProperty CrosspointProperty =
			DependencyProperty.Register("Crosspoint", typeof(CrosspointRowModel), typeof(CrosspointButtonRow),
			new PropertyMetadata(null, OnCrosspointChanged));

		public CrosspointRowModel Crosspoint
		{
			get { return (CrosspointRowModel)GetValue(CrosspointProperty); }
			set
			{
				SetValue(CrosspointProperty, value);
			}
		}

		/// <summary>
		/// Rebinds CpSelectedId and CpRowLabel to the new model so a click reaches the model's
		/// Selection and model changes relight the buttons.
		/// </summary>
		private static void OnCrosspointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var row = d as CrosspointButtonRow;
			var oldrow = e.OldValue as CrosspointRowModel;

			//remove text-change handler while we change binding...
			row.TheTextBox.TextChanged -= row.OnTextChanged;

			if (row.Crosspoint != null)
			{
				//row selection tcak to buttons
				Binding cpBinding = new Binding("Selection")
				{
					Source = row.Crosspoint,
					Mode = BindingMode.TwoWay
				};
				// Two-way, so cpb_Click setting CpSelectedId writes the model's Selection, and a
				// new Selection relights the buttons.
				row.SetBinding(CrosspointButtonRow.CpSelectedIdProperty, cpBinding);

				//the list ... with the row name
				Binding rowLabel = new Binding("DisplayName")
				{
					Source = row.Crosspoint,
					Mode = BindingMode.TwoWay
				};
				row.SetBinding(CrosspointButtonRow.CpRowLabelProperty, rowLabel);
			}
			else
			{
				if (oldrow == null)
				{
					BindingOperations.ClearBinding(row, CrosspointButtonRow.CpSelectedIdProperty);
					BindingOperations.ClearBinding(row, CrosspointButtonRow.CpRowLabelProperty);
				}
			}
			row.TheTextBox.TextChanged += row.OnTextChanged;
		}

		//update simply lights the button that represents cpselectedid string--make sure other buttons aren't selected
		private void UpdateSelectedStates()
		{
			// Comparison is case-insensitive, so a CpSelectedId of "mix 1" lights a button whose
			// ColumnId is "MIX 1"; buttons with a null ColumnId are left untouched, and every
			// matching button is lit.
			foreach (CrosspointButton btn in cpButtonList)
			{
				if (btn.ColumnId != null)
				{
					btn.IsSelected = false;
					if (btn.ColumnId.Equals(CpSelectedId, StringComparison.OrdinalIgnoreCase))
					{
						btn.IsSelected = true;
					}
				}
			}
		}

		#endregion

		#region events

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		#endregion

		#region "Constructor"

		public CrosspointButtonRow()
		{
			// TryParse leaves numCpOuts at 0 on failure, so unreadable text behaves like no
			// crosspoint outputs.
			if (!string.IsNullOrWhiteSpace(numCrosspointOutsStr))
			{
				int numCpOuts;
				Int32.TryParse(numCrosspointOutsStr, out numCpOuts);
				hasCrosspoint = numCpOuts > 0;
			}
			InitializeComponent();
			if (hasCrosspoint)
			{
				// Registered only when there are crosspoint outputs; each row adds its own
				// handler, all writing the one static flag.
				Switcher.GeminiChanged += (s, e) =>
				{
					if (e.GeminiConnected == GeminiEventArgs.Geminis.Connected)
					{
						if (GeminiConnected)
						{
							return;
						}
						GeminiConnected = true;
					}
					else
					{
						GeminiConnected = false;
					}
				};
			}
			//Switcher static object has the column list (maybe need to wait til assigned...)
			m_ColumnList = Switcher.TheColumnList;
		}

		#endregion

		#region "doer functions"

		/// <summary>
		/// Clears the list, grid columns and children first, so each call rebuilds the row from
		/// scratch with NumberOfButtonsPerPages buttons.
		/// </summary>
		private void CreateActualButtons()
		{
			cpButtonList.Clear();
			cpRowGrid.ColumnDefinitions.Clear();
			cpRowGrid.Children.Clear();

			int numButtons = SwitcherInputs.NumberOfButtonsPerPages;
			for (int i = 0; i < numButtons; ++i)
			{
				CrosspointButton cpb = new CrosspointButton();
				cpButtonList.Add(cpb);
				cpb.Click += cpb_Click;
				// Press mode raises Click on mouse down rather than on release.
				cpb.ClickMode= System.Windows.Controls.ClickMode.Press;
				cpb.Focusable = false;
				cpb.Template = cpStyle;
				// The template must be applied before FindName can return the context menu defined
				// inside it.
				cpb.ApplyTemplate();

				ContextMenu cMenu = (cpb.Template.FindName("SwitcherContextMenu", cpb) as ContextMenu);
				if (cMenu != null)
				{
					var MenuItems = cMenu.Items.OfType<MenuItem>();
					foreach (MenuItem menuItem in MenuItems)
					{
						menuItem.Click += (sender, args) =>
						{
							// ColumnId is read when the menu item is clicked, so it reflects the
							// button's current bank assignment; a button with no ColumnId raises
							// nothing.
							if (cpb.ColumnId != null)
							{
								Column col = null;
								col = m_ColumnList.GetColumnById(cpb.ColumnId);
								if (col != null)
								{
									RequestConfig(this, new ColumnEventArgs() { Column = col });
								}
								else
								{
									RequestOutputConfig(this, EventArgs.Empty);
								}
							}
						};
					}
				}

				//binders
				Binding cpRowColorBinding = new Binding("CpRowColor")
				{
					Source = this
				};
				cpb.SetBinding(OnyxToggleButton.OnColorProperty, cpRowColorBinding);


				// IsHitTestVisible is the negation of IsChecked, so a lit button ignores the mouse
				// and cannot be clicked again or unlit by the user.
				Binding pressStopper = new Binding("IsChecked")
				{
					Source = cpb,
					Converter = this.FindResource("NegationConverter") as System.Windows.Data.IValueConverter,
					Mode = BindingMode.OneWay
				};
				cpb.SetBinding(CrosspointButton.IsHitTestVisibleProperty, pressStopper);

				//grid stuff
				cpRowGrid.ColumnDefinitions.Add(new ColumnDefinition()); //new col for each one
				cpRowGrid.Children.Add(cpb); //add each button as child
				// Button i goes into grid column i, one equal-width column per button.
				cpb.SetValue(Grid.ColumnProperty, i); // use property instead of Grid.SetColumn for Dependency object
			}

			// With the full pane the grid is its rows grid width less 74; with the simple pane it
			// is fixed at 1107; if neither is found, width and buttonsmade stay as they were.
			Window win = Controls.ControlsHelper.GetParentWindow(this);
			SwitcherPaneView pane = LogicalTreeHelper.FindLogicalNode(win, "TheSwitcherPane") as SwitcherPaneView;
			if (pane != null)
			{
				if (pane != null)
				{
					cpRowGrid.Width = pane.SwitcherRowsGrid.ActualWidth - 74;
					buttonsmade = true;
				}
			}
			else
			{
				SimpleSwitcherPaneView simplepane = LogicalTreeHelper.FindLogicalNode(win, "TheSwitcherPane") as SimpleSwitcherPaneView;
				if (simplepane != null)
				{
					if(simplepane != null)
					{
						cpRowGrid.Width = 1107;
						buttonsmade = false;
					}
				}
			}
		}

		/// <summary>
		/// An unassigned button is unchecked at once, and CpSelectedId is left as it was.
		/// </summary>
		private void cpb_Click(object sender, RoutedEventArgs e)
		{
			//insure something is selected?
			if (((CrosspointButton)sender).ColumnId == null)
			{
				((ToggleButton)(CrosspointButton)sender).IsChecked = false;
				e.Handled = true;
				return;
			}

			// Setting CpSelectedId relights the row through its change callback and, when bound,
			// updates the model's Selection; Handled stops the click routing further.
			CpSelectedId = ((CrosspointButton)sender).ColumnId;
			e.Handled = true;
		}

		/// <summary>
		/// Binds Content, IsEnabled and ColumnId for the bank in CpBankSelect; the loop acts only
		/// on the index equal to it, so a bank outside 0 to NumberOfPages-1 assigns nothing.
		/// </summary>
		private void AssignModelsToButtons()
		{
			// End if no bank models
			if (cpButtonList == null || cpButtonList.Count == 0)
			{
				return;
			}

			loaded = true;
			// Assign based on what currently selected bank index is
			for (int i = 0; i < SwitcherInputs.NumberOfPages; ++i)
			{
				if (CpBankSelect != i) continue;

				if (SwitcherInputs.ListOfCrossPointInputSwitcherBtnOrder.Count != 0)
				{
					// The position of each id in the configured list is the button index; entries
					// past the last button are skipped, and buttons not matched by an entry keep
					// their earlier binding and ColumnId.
					foreach (var button_id in SwitcherInputs.ListOfCrossPointInputSwitcherBtnOrder[i].Select((x, y) => new { Value = x, Index = y }))
					{
						//for now we always assume mix string corresponds to output and output correspondingly so
						if (button_id.Value.StartsWith("MIX", StringComparison.OrdinalIgnoreCase))
						{
							// "MIX n" maps to the output whose Index is n-1, so "MIX 3" finds
							// Index 2; the button's ColumnId becomes that output's DisplayName.
							SwitcherOutput output = OutputList.Instance == null || OutputList.Instance.Count == 0 ? null : OutputList.Instance.FirstOrDefault(o => o.Index == Controls.ControlsHelper.ExtractNumbersAsInt(button_id.Value) - 1);
							if (output != null)
							{
								Binding chosenN = new Binding("DisplayName") { Converter = new ColumnShortNameToMultilineConverter(), Source = output };
								// The button is enabled only while the output is not quad linked.
								Binding chosenB = new Binding("IsQuadLinked") { Source = output, Converter = this.FindResource("NegationConverter") as System.Windows.Data.IValueConverter, Mode = BindingMode.TwoWay };
								if (cpButtonList.Count != 0 && button_id.Index < cpButtonList.Count)
								{
									cpButtonList[button_id.Index].SetBinding(ContentProperty, chosenN);
									cpButtonList[button_id.Index].SetBinding(IsEnabledProperty, chosenB);
									cpButtonList[button_id.Index].ColumnId = output.DisplayName;
								}
							}
						}
						else
						{
							// Other ids are looked up as column ids; an id with no column is
							// skipped, and the button is enabled only while the column is not an
							// external source capture app.
							Column col = m_ColumnList.GetColumnById(button_id.Value);

							if(col != null)
							{
								Binding chosenN = new Binding("CustomShortName") { Converter = new ColumnShortNameToMultilineConverter(), Source = col };
								Binding chosenB = new Binding("IsExternalSourceCaptureApp") { Source = col, Converter = this.FindResource("NegationConverter") as System.Windows.Data.IValueConverter, Mode = BindingMode.TwoWay };
								if (cpButtonList.Count != 0 && button_id.Index < cpButtonList.Count)
								{
									cpButtonList[button_id.Index].SetBinding(ContentProperty, chosenN);
									cpButtonList[button_id.Index].SetBinding(IsEnabledProperty, chosenB);
									cpButtonList[button_id.Index].ColumnId = col.Id;
								}
							}
						}
					}
				}
				else
				{
					int atemOutputPerDevice = VideoControls.Interfaces.Constants.NumberOfNetworkOutputs;
					// Divides outputs into per-page groups: with 8 outputs and 3 pages, 8 % 3 is
					// 2, giving 4 outputs per page; with 6 outputs and 3 pages the remainder is 0,
					// so the divisor is 3 and 2 per page.
					int atemOutputPerDevice2per = atemOutputPerDevice % SwitcherInputs.NumberOfPages == 0 ? SwitcherInputs.NumberOfPages : atemOutputPerDevice % SwitcherInputs.NumberOfPages;
					int numOutsPerAtemPage = atemOutputPerDevice / atemOutputPerDevice2per;
					//0 is first 12, and if there's only 2 its part of the first 24, so start at zero, if there's more, dont repeat...
					if (CpBankSelect == 0 || CpBankSelect == 1)
					{
						// Bank 1 starts at output numOutsPerAtemPage when there are more outputs
						// than that, so with 8 outputs and 4 per page bank 0 shows outputs 0 to 3
						// and bank 1 outputs 4 to 7.
						int outindexoffsetminusone = (CpBankSelect == 1 && VideoControls.Interfaces.Constants.NumberOfNetworkOutputs > numOutsPerAtemPage) ? numOutsPerAtemPage : 0;
						int i_GrayoutStart = 0;
						for (int output = outindexoffsetminusone; output < atemOutputPerDevice && i_GrayoutStart < numOutsPerAtemPage && i_GrayoutStart < cpButtonList.Count; output++)
						{
							// Outputs with no entry or an empty DisplayName are skipped without
							// using a button, so buttons fill consecutively from 0.
							if (OutputList.Instance.Count > output && OutputList.Instance[output] != null
								 && !string.IsNullOrEmpty(OutputList.Instance[output].DisplayName))
							{
								Binding chosenN = new Binding("DisplayName")
								{
									Converter = new ColumnShortNameToMultilineConverter(),
									Source = OutputList.Instance[output]
								};
								cpButtonList[i_GrayoutStart].SetBinding(ContentProperty, chosenN);
								cpButtonList[i_GrayoutStart].ColumnId = OutputList.Instance[output].DisplayName;
								i_GrayoutStart++;
							}
						}
					}

					// Relies on CreateButtonModels having filled the current bank; null
					// placeholders within the list keep the output bindings above, while positions
					// past the list are cleared and unlit.
					for (int button_id = 0; button_id < SwitcherInputs.NumberOfButtonsPerPages; button_id++)
					{
						if (button_id < ButtonsPerBank[CpBankSelect].Count && ButtonsPerBank[CpBankSelect][button_id] != null)
						{
							Binding chosenN = new Binding("CustomShortName") { Converter = new ColumnShortNameToMultilineConverter(), Source = ButtonsPerBank[CpBankSelect][button_id] };
							cpButtonList[button_id].SetBinding(ContentProperty, chosenN);
							cpButtonList[button_id].ColumnId = ButtonsPerBank[CpBankSelect][button_id].Id;
						}
						else if (button_id >= ButtonsPerBank[CpBankSelect].Count && button_id < cpButtonList.Count)
						{
							BindingOperations.ClearBinding(cpButtonList[button_id], ContentProperty);
							cpButtonList[button_id].ColumnId = null;
							cpButtonList[button_id].IsSelected = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds ButtonsPerBank from scratch: banks 0 and 1 start with output placeholders, bank
		/// 2 ends with frame buffers and Black, and any bank above 2 stays empty, so all its
		/// buttons are cleared.
		/// </summary>
		private void CreateButtonModels()
		{
			if (ButtonsPerBank == null)
			{
				ButtonsPerBank = new Dictionary<int, List<Column>>();
			}
			else
			{
				ButtonsPerBank.Clear();
			}

			#region  "Crosspoint selectionable list model - should probably change from being private or don't use self constants..."

			int atemOutPerDevice = VideoControls.Interfaces.Constants.NumberOfNetworkOutputs;
			int filesources = m_ColumnList.CountOfType(Interfaces.Constants.ColumnType.DDR);
			int ins = m_ColumnList.CountOfType(Interfaces.Constants.ColumnType.HardwareInput);
			int fboxes = m_ColumnList.CountOfType(Interfaces.Constants.ColumnType.FrameBuffer);
			// static just so column doesn't become MIX / black / bars or colorbars
			int numButtonsPerBank = SwitcherInputs.NumberOfButtonsPerPages;
			int numBanks = SwitcherInputs.NumberOfPages;
			int atemOutputPerDevice2per = atemOutPerDevice % numBanks == 0 ? numBanks : atemOutPerDevice % numBanks;
			// Same per-page output count as in AssignModelsToButtons, so placeholders here line up
			// with the output buttons bound there.
			int numOutsPerAtemPage = atemOutPerDevice / atemOutputPerDevice2per;

			//order of button binding initializings:
			//1st have network outputs tied buttons : 48(i.e outputs from 1-48)
			//2nd have most of them populated with useful inputs from crosspoint tab set of parameters
			//3rd for the 1st page  24 first and now we preinitialize ddr and last four.
			//For the last  page 48 first and now we preinitialize black and last four, so that it can be overridden later.
			//This is as expected by designer
			int numNonCrossPoint = numButtonsPerBank - numOutsPerAtemPage - filesources;
			// With 24 buttons, 4 outputs per page and 2 DDR, bank 0 takes 18 hardware inputs and
			// bank 1 the next 20 (24 - 4), so bank 2 skips 38.
			int numNonCrossPoint2nd = numButtonsPerBank - numOutsPerAtemPage;
			// With 24 buttons and 3 frame buffers this is 20: bank 2 takes up to 20 inputs, then
			// 24 - 20 - 1 = 3 frame buffers, then Black, 24 entries in all.
			int startOfBlack = numButtonsPerBank - fboxes - 1;
			int colorbarStartIndex;
			for (int bank = 0; bank < numBanks; bank++)
			{
				ButtonsPerBank[bank] = new List<Column>();

				if (bank == 0)
				{
					// Bank 0: output placeholders, then as many hardware inputs as fit, then every
					// DDR column.
					Controls.ControlsHelper.ForEach(Enumerable.Range(0, (numOutsPerAtemPage)), dummy => ButtonsPerBank[bank].Add(null));
					ButtonsPerBank[bank].AddRange(m_ColumnList.Where(col => col.Type == Interfaces.Constants.ColumnType.HardwareInput).Take(numNonCrossPoint));
					ButtonsPerBank[bank].AddRange(m_ColumnList.Where(col => col.Type == Interfaces.Constants.ColumnType.DDR));
				}

				else if (bank == 1)
				{
					Controls.ControlsHelper.ForEach(Enumerable.Range(0, (numOutsPerAtemPage)), dummy => ButtonsPerBank[bank].Add(null));
					// Bank 1 continues with the hardware inputs after those shown on bank 0.
					ButtonsPerBank[bank].AddRange(m_ColumnList.Where(col => col.Type == Interfaces.Constants.ColumnType.HardwareInput).Skip(numNonCrossPoint).Take(numNonCrossPoint2nd));
				}
				else if (bank == 2)
				{
					ButtonsPerBank[2].AddRange(m_ColumnList.Where(col => col.Type == Interfaces.Constants.ColumnType.HardwareInput).Skip(numNonCrossPoint + numNonCrossPoint2nd).Take(startOfBlack));
					colorbarStartIndex = numButtonsPerBank - startOfBlack - 1;
					ButtonsPerBank[2].AddRange(m_ColumnList.Where(col => col.Type == Interfaces.Constants.ColumnType.FrameBuffer).Take(colorbarStartIndex));
					// Looked up by name; if none is found a null is added, which leaves that last
					// button as it was.
					ButtonsPerBank[2].Add(Components.UI.Switcher.ColumnList.GetColumnList().GetColumnByName("Black"));
				}
			}
			#endregion
		}

		/// <summary>
		/// Builds only once the column list has entries; with an empty list nothing happens and a
		/// later Loaded tries again.
		/// </summary>
		private void CpButtonRow_Loaded(object sender, RoutedEventArgs e)
		{
			if (hasCrosspoint == false)
			{
				// we're done
				loaded = true;
				return;
			}
			if (Switcher.TheColumnList.Count > 0)
			{
				if (!loaded || !buttonsmade)
				{
					CreateActualButtons();
					// Bank models are built only when no button order is configured, since only
					// that branch of AssignModelsToButtons reads them.
					if (SwitcherInputs.ListOfCrossPointInputSwitcherBtnOrder.Count == 0)
					{
						CreateButtonModels();
					}
					// Called directly because setting CpBankSelect to 0 below raises no change
					// callback when the bank is already 0.
					AssignModelsToButtons();
					UpdateSelectedStates();

					// Defaults to bank 0 (changing to TheColumnList.Column sets this property to trigger sub button model assignment)
					CpBankSelect = 0;
				}
			}
		}

		#endregion

		#region "Event Handling"

		public event EventHandler TextBoxEdited;

		/// <summary>
		/// Forwards the text box as sender with empty args.
		/// </summary>
		private void OnTextChanged(object sender, TextChangedEventArgs args)
		{
			if (TextBoxEdited != null)
			{
				TextBoxEdited(sender, EventArgs.Empty);
			}
		}
		#endregion
	}
}

/*
 * A pop-up window lists bin items in TheItemsControl next to a transition speed combo, and most
 * user actions end by taking back mouse capture for the window after a short delay. Setting
 * ViewModel wires the list, the speed combo and ThreesCompany to the model. It also subscribes to
 * the model's pane-mode change to reset the speed presets, and hooks each item container's
 * context-menu closing. The Clear, Browse, Configure and AliasEditFinished commands raise matching
 * events for an outer handler; only Clear falls back to clearing the item itself when no handler
 * is attached. Speed edits are clamped to the current mode's maximum, written to the view model
 * and saved through its deferred path.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using Components.UI.Controls;
using Framework.UI;
using Framework.UI.Commands;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;
using Components.UI.Switcher.Interfaces;
using System.Reflection;
using Modules2.Replay.WPF;

namespace Components.UI.Switcher
{
	/// <summary>
	/// Interaction logic for CompBinWindow.xaml
	/// </summary>
	public partial class CompBinWindow : ClickAwayWindow
	{
		public static readonly DependencyProperty BinRowsProperty =
			DependencyProperty.Register("BinRows", typeof(int), typeof(CompBinWindow), new PropertyMetadata(3));
		public int BinRows { get { return (int)GetValue(BinRowsProperty); } set { SetValue(BinRowsProperty, value); } }

		public static readonly DependencyProperty BinColumnsProperty =
			DependencyProperty.Register("BinColumns", typeof(int), typeof(CompBinWindow), new PropertyMetadata(3));
		public int BinColumns { get { return (int)GetValue(BinColumnsProperty); } set { SetValue(BinColumnsProperty, value); } }

		public static readonly DependencyProperty HasComboAddButtonProperty =
			DependencyProperty.Register("HasComboAddButton", typeof(bool), typeof(CompBinWindow), new PropertyMetadata(true));
		public bool HasComboAddButton { get { return (bool)GetValue(HasComboAddButtonProperty); } set { SetValue(HasComboAddButtonProperty, value); } }

		public static readonly DependencyProperty HasComboClearButtonProperty =
			DependencyProperty.Register("HasComboClearButton", typeof(bool), typeof(CompBinWindow), new PropertyMetadata(true));
		public bool HasComboClearButton { get { return (bool)GetValue(HasComboClearButtonProperty); } set { SetValue(HasComboClearButtonProperty, value); } }

		public static readonly DependencyProperty HasComboConfigureButtonProperty =
			DependencyProperty.Register("HasComboConfigureButton", typeof(bool), typeof(CompBinWindow), new PropertyMetadata(true));
		public bool HasComboConfigureButton { get { return (bool)GetValue(HasComboConfigureButtonProperty); } set { SetValue(HasComboConfigureButtonProperty, value); } }


		public static readonly DependencyProperty ShowBinItemSelectionProperty =
			DependencyProperty.Register("ShowBinItemSelection", typeof(bool), typeof(CompBinWindow), new PropertyMetadata(true));
		public bool ShowBinItemSelection
		{
			get { return (bool)GetValue(ShowBinItemSelectionProperty); }
			set { SetValue(ShowBinItemSelectionProperty, value); }
		}

		public static readonly DependencyProperty ClosePopupOnClickProperty =
			DependencyProperty.Register("ClosePopupOnClick", typeof(bool), typeof(CompBinWindow), new PropertyMetadata(true));
		public bool ClosePopupOnClick
		{
			get { return (bool)GetValue(ClosePopupOnClickProperty); }
			set { SetValue(ClosePopupOnClickProperty, value); }
		}


		public static readonly DependencyProperty BinItemWidthProperty =
		DependencyProperty.Register("BinItemWidth", typeof(double), typeof(CompBinWindow), new PropertyMetadata(200.0));
		public double BinItemWidth { get { return (double)GetValue(BinItemWidthProperty); } set { SetValue(BinItemWidthProperty, value); } }

		public static readonly DependencyProperty BinItemHeightProperty =
			DependencyProperty.Register("BinItemHeight", typeof(double), typeof(CompBinWindow), new PropertyMetadata(113.0));
		public double BinItemHeight { get { return (double)GetValue(BinItemHeightProperty); } set { SetValue(BinItemHeightProperty, value); } }

		// Change the Border of the White Keyboard depending on the bin item play state
		public static readonly DependencyProperty SpecialKeyBoardFocusOnProperty =
			DependencyProperty.Register("SpecialKeyBoardFocusOn", typeof(bool), typeof(CompBinWindow), new PropertyMetadata(false));
		public bool SpecialKeyBoardFocusOn
		{
			get { return (bool)GetValue(SpecialKeyBoardFocusOnProperty); }
			set { SetValue(SpecialKeyBoardFocusOnProperty, value); }
		}

		public static readonly DependencyProperty IsLiveSetModeProperty =
		DependencyProperty.Register("IsLiveSetMode", typeof(bool), typeof(CompBinWindow), new PropertyMetadata(false)); 
		public bool IsLiveSetMode
		{
			get { return (bool)GetValue(IsLiveSetModeProperty); }
			set { SetValue(IsLiveSetModeProperty, value); }
		}

		/// <summary>
		/// Set by SpeedComboInitialized from its sender; null until that handler runs.
		/// </summary>
		public SpeedComboControl TransitionSpeedSlider;

		private SwitcherViewModel _viewModel;
		public SwitcherViewModel ViewModel
		{
			get { return this._viewModel; }
			set
			{
				// Unsubscribes from the old model so that a replaced model no longer triggers
				// SetupSpeedCombo on this window.
				if (this._viewModel != null)
				{
					this._viewModel.SwitcherPaneModeChanged -= new EventHandler<SimulatedInputNumChangedEventArgs>(SwitModel_SwitcherPaneModeChanged);
				}
				this._viewModel = value;
				this.TheItemsControl.DataContext = this._viewModel;
				// The value must not be null, since the speed combo is filled from its pane data
				// right here.
				this.SpeedCombo.Seconds = this.ViewModel.TheSwitcherPaneData.CompSpeed.Value; ;
				this.SpeedCombo.IsApplyToTransitionsEntry = this.ViewModel.TheSwitcherPaneData.CompSpeedApplyToDSKs;
				// Runs after Seconds is seeded so that the presets and Maximum match the model's
				// current mode.
				this.SetupSpeedCombo();
				this._viewModel.SwitcherPaneModeChanged += new EventHandler<SimulatedInputNumChangedEventArgs>(SwitModel_SwitcherPaneModeChanged);

				// Item containers exist only after the items control has loaded, so hooking each
				// one's ContextMenuClosing waits for Loaded; closing an item's own menu then takes
				// back capture.
				this.TheItemsControl.Loaded += (s, e) =>
				{
					this.TheItemsControl.Items.Cast<CompDataItem>().ForEach(cbi =>
					{
						var lvi = this.TheItemsControl.ItemContainerGenerator.ContainerFromItem(cbi) as ListViewItem;
						if (lvi != null)
						{
							lvi.ContextMenuClosing += (ss, ee) =>
							{
								this.SetMouseCapture();
							};
						}
					});
				};
				this.ThreesCompany.DataContext = this._viewModel;
			}
		}

		public event Action<object> BrowseClicked;
		public event Action<object> ConfigureClicked;
		public event Action<object> ClearClicked;
		public event Action<object> AliasEdited;		

		public CompBinWindow()
		{
			InitializeComponent();

			ShowInTaskbar = false;

			this.TheItemsControl.SelectionChanged += TheItemsControl_SelectionChanged;
			this.SpeedCombo.ApplyToTransitionsEntryChanged += SpeedCombo_ApplyToTransitionsEntryChanged;
			// Runs in the constructor so the owner is in place before the window is first shown.
			SetOwner();

			// The deferred action takes SubTree capture for this window unless another Window
			// already holds the mouse, so the window keeps getting mouse input even for clicks
			// outside it.
			this._deferMouseCaptureAction = DeferredAction.Create(() =>
			{
				if (!(Mouse.Captured is Window))
				{
					Mouse.Capture(this, CaptureMode.SubTree);
				}
			});
			this.TheItemsControl.ContextMenuOpening += this.TheItemsControl_ContextMenuOpening;
			this.TheItemsControl.ContextMenuClosing += this.TheItemsControl_ContextMenuClosing;
		}

		private void SpeedCombo_ApplyToTransitionsEntryChanged(object sender, EventArgs e)
		{
			SpeedComboControl speedCombo = sender as SpeedComboControl;
			if (speedCombo != null)
			{
				// Writes the combo's apply-to-transitions flag back into the pane data's
				// CompSpeedApplyToDSKs.
				this._viewModel.TheSwitcherPaneData.CompSpeedApplyToDSKs = speedCombo.IsApplyToTransitionsEntry;
			}
		}

		void SwitModel_SwitcherPaneModeChanged(object sender, SimulatedInputNumChangedEventArgs e)
		{
			this.SetupSpeedCombo();
		}

		private void SetupSpeedCombo()
		{
			// LiveSet mode uses presets 5, 10 and 20 with a cap of 59.59; any other mode uses 0.5,
			// 1 and 2 with a cap of 30.
			this.IsLiveSetMode = (this._viewModel.TheSwitcherPaneData.SwitcherPaneMode == Interfaces.Constants.SwitcherConfigurationMode.LiveSet) ? true : false;
			if (this.IsLiveSetMode)
			{
				this.SpeedCombo.FastSpeed = 5.0;
				this.SpeedCombo.MediumSpeed = 10.0;
				this.SpeedCombo.SlowSpeed = 20.0;
				this.SpeedCombo.Maximum = 59.59;
			}
			else
			{
				this.SpeedCombo.FastSpeed = 0.5;
				this.SpeedCombo.MediumSpeed = 1.0;
				this.SpeedCombo.SlowSpeed = 2.0;
				this.SpeedCombo.Maximum = 30.0;
			}
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			// Each activation takes back capture, after the usual delay.
			this.SetMouseCapture();
		}

		private void TheItemsControl_ContextMenuClosing(object sender, ContextMenuEventArgs e)
		{
			this.SetMouseCapture();
			// Clearing the flag lets later selection changes and speed-combo capture losses take
			// back capture again.
			this.ContextMenuOpened = false;
		}

		private void TheItemsControl_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			// While a menu is open, selection changes and capture loss on the speed combo do not
			// take back capture, so the menu keeps the mouse.
			this.ContextMenuOpened = true;
		}

		private void SetOwner()
		{
			// Set this Window's Owner to the Standard Application.
			Owner = System.Windows.Application.Current.MainWindow;
			IntPtr handle = IntPtr.Zero;

			// When the main window exposes a switcher handle, that native window is used as the
			// owner instead of the main window's own handle.
			ControlsHelper.IHasSwitcherHwnd iHasSwitcherHandle = System.Windows.Application.Current.MainWindow as ControlsHelper.IHasSwitcherHwnd;
			if (iHasSwitcherHandle != null)
			{
				handle = iHasSwitcherHandle.GetSwitcherHandle();
			}
			else
			{
				handle = new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
			}

			if (handle != IntPtr.Zero)
			{
				// Writes Window's non-public _ownerHandle field through reflection so the native
				// owner is the chosen handle; nothing is written when no handle was found.
				typeof(Window).InvokeMember("_ownerHandle",
				BindingFlags.Instance | BindingFlags.SetField | BindingFlags.NonPublic | BindingFlags.Public,
				null, this, new object[] { handle });
			}


		}

		private void TheItemsControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!ContextMenuOpened)
			{
				SetMouseCapture();
			}
		}

		private void SpeedComboInitialized(object sender, EventArgs e)
		{
			// Keeps the combo for later rebinding and takes back capture whenever the combo loses
			// it.
			this.TransitionSpeedSlider = sender as SpeedComboControl;
			this.TransitionSpeedSlider.LostMouseCapture += this.TransitionSpeedSlider_LostMouseCapture;
		}

		void TransitionSpeedSlider_LostMouseCapture(object sender, MouseEventArgs e)
		{
			if (!ContextMenuOpened)
			{
				SetMouseCapture();
			}
		}

		private void TransitionSpeedSlider_TimeChanged(object sender, TimeDisplayChangedEventArgs e)
		{
			SpeedComboControl comboControl = sender as SpeedComboControl;
			if (comboControl == null)
				return;

			// The check compares Seconds times DisplayMultiplier with the cap: with
			// DisplayMultiplier 2 and Seconds 20 outside LiveSet, 40 exceeds 30, so Seconds is set
			// to 15 and the method returns without storing or saving.
			if (comboControl.Seconds * comboControl.DisplayMultiplier > this.SpeedCombo.Maximum)
			{
				comboControl.Seconds = (this.SpeedCombo).Maximum / comboControl.DisplayMultiplier;
				return;
			}

			if (this.ViewModel == null)
				return;

			// Reached only when the value fits under the cap and a view model is present.
			this.ViewModel.SetCompSpeed(comboControl.Seconds);

			if (this.TransitionSpeedSlider != null)
			{
				// Rebinds Seconds one-way to CompSpeed.Value after each change, so the displayed
				// value follows the speed the model stored.
				this.TransitionSpeedSlider.SetBinding(SpeedComboControl.SecondsProperty, new Binding("Value")
				{
					Source = this.ViewModel.TheSwitcherPaneData.CompSpeed,
					Mode = BindingMode.OneWay
				});
			}
			// Capture is not taken back while a TimeCodeDisplay holds the mouse.
			if (!(Mouse.Captured is TimeCodeDisplay))
			{
				SetMouseCapture();
			}

			this.ViewModel.DeferSaveToPreset();
		}

		private bool ContextMenuOpened;
		private DeferredAction _deferMouseCaptureAction;
		private void SetMouseCapture()
		{
			// Capture is taken 55.5 ms later (111.0 / 2) through the deferred action built in the
			// constructor, not right away.
			_deferMouseCaptureAction.Defer(TimeSpan.FromMilliseconds(111.0 / 2));
		}

		public ICommand ClearCommand
		{
			// Each get builds a new command, and the command parameter reaches Clear as sender.
			get { return new DelegateCommandWithParameter(arg => this.Clear(arg)); }
		}
		private void Clear(object sender)
		{
			// With a ClearClicked subscriber, that handler decides what to clear and the method
			// returns before taking back capture. Without one, an IBinDataItem parameter is
			// cleared directly and capture is taken back; any other parameter does nothing.
			if (this.ClearClicked != null)
			{
				this.ClearClicked(sender);
				return;
			}
			else
			{
				var itm = sender as IBinDataItem;
				if (itm == null)
					return;
				itm.Clear();
			}
			SetMouseCapture();
		}

		public ICommand BrowseCommand
		{
			get { return new DelegateCommandWithParameter(arg => this.Browse(arg)); }
		}
		private void Browse(object sender)
		{
			// Raised only when a handler is attached; capture is taken back either way.
			if (this.BrowseClicked != null)
				this.BrowseClicked(sender);
			SetMouseCapture();
		}

		public ICommand ConfigureCommand
		{
			get { return new DelegateCommandWithParameter(arg => this.Configure(arg)); }
		}
		private void Configure(object sender)
		{
			// Same pattern as Browse: the event is raised only when subscribed, then capture is
			// taken back.
			if (this.ConfigureClicked != null)
				this.ConfigureClicked(sender);
			SetMouseCapture();
		}

		public ICommand AliasEditFinishedCommand
		{
			get { return new DelegateCommandWithParameter(arg => this.AliasEditFinished(arg)); }
		}

		private void AliasEditFinished(object sender)
		{
			// Raised after an alias edit finishes, when a handler is attached; capture is taken
			// back either way.
			if (this.AliasEdited != null)
				this.AliasEdited(sender);
			SetMouseCapture();
		}

	}
}

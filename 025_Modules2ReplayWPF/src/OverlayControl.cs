/*
 * Drives one downstream key on the output chosen by OutputIndex. It fills a hierarchical source
 * combo with cameras, clip-list previews, frame buffers, NDI, the other output and black, and
 * keeps the combo and the key's model in step in both directions. It also binds the on-air toggle
 * to the fader state. The constructor gathers the models and binds the toggle. OnLoaded then
 * builds the view model and the combo once, and OnPreviewToProgramDone rebinds everything after
 * each preview-to-program transfer. The shared counter m_indirectSourceChangeCount separates
 * code-driven selection changes, which are not sent to macros, from user choices, which are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Config;


namespace Modules2.Replay.WPF
{
	/// <summary>
	/// Interaction logic for OverlayControl.xaml
	/// </summary>
	public partial class OverlayControl : UserControl
	{
		#region static

		/// <summary>
		/// Plain text property; it has no change callback, so setting it triggers nothing in this
		/// class.
		/// </summary>
		public static readonly DependencyProperty DSKLabelProperty = DependencyProperty.Register( "DSKLabel", 
			typeof( string ), typeof( OverlayControl ), new PropertyMetadata( "DSK" ) );
		/// <summary>
		/// Chooses which output's key this control drives; a change refreshes the child control and
		/// rebinds the toggle to that output's fader.
		/// </summary>
		public static readonly DependencyProperty OutputIndexProperty = DependencyProperty.Register( "OutputIndex",
			typeof( int ), typeof( OverlayControl ), new UIPropertyMetadata( 0, OutputIndexChanged ) );
		#endregion static

		/// <summary>
		/// Counts code-driven source updates in progress; while it is above zero, OnSetDSKSources
		/// skips sending the macro shortcut. Being a counter rather than a flag, nested increment
		/// and decrement pairs stay balanced.
		/// </summary>
		private int m_indirectSourceChangeCount = 0;

		private App							m_App = null;
		private Overlays 					m_overlays = null;
		private SwitcherConfig				m_switcherController = null;
		private DSKViewModel				m_ViewModel = null;


		/// <summary>
		/// The entry for the other output, kept so its enabled binding can be rebuilt after a
		/// transfer.
		/// </summary>
		private MenuItem m_OutputMenu = null;
		/// <summary>
		/// Category entries created by SetUpDskSources; they stay null until the combo is built.
		/// </summary>
		private MenuItem m_CameraCategoryMenuItem = null;
		private MenuItem m_PreviewCategoryMenuItem = null;
		private MenuItem m_BuffersCatagoryMenuItem = null;
		private FrameBuffers m_frameBuffers		= null;
		private const int NUM_BUFFER_INPUTS	= 8;


		/// <summary>
		/// Runs when OutputIndex changes. The child DSK_Control view model is refreshed and the
		/// toggle is rebound to the fader of the key on the new output.
		/// </summary>
		private static void OutputIndexChanged( DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e )
		{
			OverlayControl obj = dependencyObject as OverlayControl;
			if ( obj != null )
			{
				DSKControl dskControl = obj.DSK_Control;
				if ( dskControl != null && dskControl.ViewModel != null )
				{
					dskControl.ViewModel.RefreshBindingsToModel();
				}

				obj.UpdateBindings();
			}
		}
		
		// Constructor
		public OverlayControl()
		{
			// Models
			m_App = Application.Current as App;
			// The App or its Model and Controller can be missing, for example in the designer; the
			// matching fields then stay null.
			if ( m_App != null )
			{
				if ( m_App.Model != null )
				{
					// overlay (DSK's and PIP's )
					m_overlays = m_App.Model.GetOverlays();

					m_frameBuffers = m_App.Model.GetFrameBuffers();
				}

				// Switcher controller
				if ( m_App.Controller != null )
				{
					m_switcherController = m_App.Controller.GetSwitcherConfig();
				}
			}

			// This must run before UpdateBindings and the event hookups, because both touch the
			// named XAML elements DSK_Action and NetInputConfig_Panel.
			InitializeComponent();

			// Update the dependency property bindings
			UpdateBindings();

			NetInputConfig_Panel.RequestCloseEvent += OnCloseConfigureNetworkInput;

			if ( m_App != null && m_App.Controller != null )
			{
				// The handler queues its work on the dispatcher instead of touching the UI
				// directly.
				m_App.Controller.EventPreviewToProgramDone += OnPreviewToProgramDone;
			}
		}

		public DSKViewModel ViewModel
		{
			get
			{
				return m_ViewModel;
			}
		}

		public string DSKLabel
		{
			get
			{
				return (string) GetValue( DSKLabelProperty );
			}
			set
			{
				SetValue( DSKLabelProperty, value );
			}
		}

		public int OutputIndex
		{
			get
			{
				return (int) GetValue( OutputIndexProperty );
			}
			set
			{
				SetValue( OutputIndexProperty, value );
			}
		}

		/// <summary>
		/// Loaded can fire more than once; the empty-name and null-view-model checks keep shortcut
		/// attachment and combo building to a single run.
		/// </summary>
		private void OnLoaded(object sender, EventArgs e)
		{
			// if this is called from Visual Studio, just return.
			if ( System.ComponentModel.DesignerProperties.GetIsInDesignMode(this) )
			{
				return;
			}

			// attach to shortcuts
			if ( String.IsNullOrEmpty( m_selectSourceShortcutName ) )
			{
				// The name is 1-based while OutputIndex is 0-based; for example, OutputIndex 0
				// gives "dsk1_source_select".
				m_selectSourceShortcutName = String.Format( "dsk{0}_source_select", OutputIndex + 1 );

				Shortcuts shortcuts = Shortcuts.GetShortcuts();
				shortcuts.AttachToShortcut( m_selectSourceShortcutName, new EventHandler<ShortcutEventArgs>( HandleSelectSourceShortcut ) );
			}

			// set up bindings
			if ( m_ViewModel == null )
			{
				App application = Application.Current as App;
				if ( application != null && application.Model != null )
				{
					// The view model is tied to the OutputIndex value at load time.
					m_ViewModel = new DSKViewModel( application.Model.GetOverlays(), OutputIndex );
				}

				// Raised so that the selection which SetUpDskSources and the refresh make is
				// treated as indirect and not sent to macros.
				++ m_indirectSourceChangeCount;
				SetUpDskSources();

				if ( m_ViewModel != null )
				{
					m_ViewModel.RefreshBindingsToModel();					// this forces it to redo the bindings with the right control for value display

					// Subscribed after the first refresh, so later changes to the model's source
					// move the combo selection.
					m_ViewModel.SourceChanged			+= HandleDSKSourceChanged;
				}

				-- m_indirectSourceChangeCount;
			}
		}

		/// <summary>
		/// Mirrors a source change that came from the model into the combo, with the counter raised
		/// so it is not echoed to macros.
		/// </summary>
		private void HandleDSKSourceChanged ( object sender, EventArgs e )
		{
			++ m_indirectSourceChangeCount;
			UpdateDskSourcesSelectedIndex();
			-- m_indirectSourceChangeCount;
		}

		private void OnPreviewToProgramDone( object sender, EventArgs e )
		{
			// Queued at Normal priority on the application dispatcher, so the refresh runs later
			// on the UI thread, not inside the event.
			Application.Current.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Normal, new Action( () =>
			{
				// force children
				if ( DSK_Control != null && DSK_Control.ViewModel != null )
				{
					DSK_Control.ViewModel.RefreshBindingsToModel();
				}

				if ( NetInputConfig_Panel != null && NetInputConfig_Panel.ViewModel != null )
				{
					NetInputConfig_Panel.ViewModel.RefreshBindingsToModel();
				}

				if ( m_ViewModel != null )
				{
					++ m_indirectSourceChangeCount;
					m_ViewModel.RefreshBindingsToModel();				// this forces it to redo the bindings with the right control for value display
					-- m_indirectSourceChangeCount;
				}
				
				// Moves the combo back onto the model's current source; the counter keeps the move
				// from sending a macro shortcut.
				++ m_indirectSourceChangeCount;
				UpdateDskSourcesSelectedIndex();
				-- m_indirectSourceChangeCount;
				// Rebuilds the toggle binding and the other output's enabled binding against the
				// current models.
				UpdateBindings();
				if ( m_OutputMenu != null )
				{
					UpdateOutputSourceBindings( m_OutputMenu );
				}
			} ) );
		}

		/// <summary>
		/// Assumes DSK_Control and its view model exist by the time the button can be clicked.
		/// </summary>
		private void OnClick_AutoButton(object sender, RoutedEventArgs e)
		{
			DSK_Control.ViewModel.PerformAutoCmd.Execute(null);
		}

		/// <summary>
		/// The main DSK toggle button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDSKButtonClicked(object sender, RoutedEventArgs e)
		{
			System.Windows.Controls.Primitives.ToggleButton button = sender as System.Windows.Controls.Primitives.ToggleButton;
			if ( button == null )
			{
				return;
			}

			// The IsChecked binding uses an Explicit trigger and its converter's ConvertBack
			// returns UnsetValue, so the click never writes into the fader.
			BindingExpression exp = button.GetBindingExpression( System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty );
			if ( exp == null )
			{
				return;
			}

			// Resets the toggle to the fader's real state; the displayed state changes only when
			// the command changes the fader.
			exp.UpdateTarget();

			// With fade enabled the key runs the auto transition; otherwise it takes with a cut.
			if ( DSK_Control.ViewModel.IsFadeOn )
			{
				DSK_Control.ViewModel.PerformAutoCmd.Execute(null);
			}
			else
			{
				DSK_Control.ViewModel.PerformTakeCmd.Execute(null);
			}
		}

		/// <summary>
		/// The button sits inside a buffer menu entry; the entry's Tag is decoded to find which
		/// buffer to browse for.
		/// </summary>
		private void OnBufferMenusBrowseButtonClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			Button button = sender as Button;
			if (button == null)
			{
				return;
			}

			var framebuffers = m_frameBuffers.FrameBufferInputs;

			// get the tag. The frame buffer index is 0-based.
			MenuItem menuItem = UiUtils.GetVisualParent<MenuItem>( button );
			if ( menuItem != null )
			{
				DSKSource dskSource = CvtDSKSource.ConvertFromString( menuItem.Tag.ToString() );
				if ( dskSource.Type == DSKSource.TypeEnum.FrameBuffer )
				{
					int index = dskSource.InstanceNum;
					// The decoded index must fall inside the buffer list; for example, with 4
					// buffers an InstanceNum of 4 is ignored.
					if ( ( index >= 0 ) && ( index < framebuffers.Count ) )
					{
						index++;					// Replay or audio files use 1 based indexes
						m_frameBuffers.SelectFile( index );
					}
				}
			}

			// Marked handled once the sender is a button, even when no buffer matched, so the
			// press stops routing further.
			e.Handled = true;
		}

		/// <summary>
		/// Clears a buffer by triggering the framebuffer_clear shortcut rather than calling the
		/// model directly.
		/// </summary>
		private void OnBufferMenuItemClosed( object sender, System.Windows.Input.MouseButtonEventArgs e )
		{
			Button button = sender as Button;
			if (button == null)
			{
				return;
			}

			var framebuffers = m_frameBuffers.FrameBufferInputs;

			// get the tag
			MenuItem menuItem = UiUtils.GetVisualParent<MenuItem>( button );
			if ( menuItem != null )
			{
				DSKSource dskSource = CvtDSKSource.ConvertFromString( menuItem.Tag.ToString() );
				if ( dskSource.Type == DSKSource.TypeEnum.FrameBuffer )
				{
					int index = dskSource.InstanceNum;
					if ( ( index >= 0 ) && ( index < framebuffers.Count ) )
					{
						ShortcutEventArgs shortEventArgs = new ShortcutEventArgs();
						// The buffer's own BufferNumber is passed, not the list position used to
						// find it.
						shortEventArgs.SetValue( "index", framebuffers[ index ].BufferNumber );
						Shortcuts.GetShortcuts().TriggerShortcut( "framebuffer_clear", shortEventArgs );
						// Unlike browse, the press is marked handled only when a buffer was
						// actually cleared.
						e.Handled = true;
					}
				}
			}
		}

		private void OnConfigureNetworkInput( object sender, System.Windows.Input.MouseButtonEventArgs e )
		{
			// The combo popup is closed first so the two popups are not open together.
			DskSources_Combo.ThePopup.IsOpen = false;

			// Measuring with unbounded size fills DesiredSize before the popup has been shown.
			NetInputConfig_Panel.Measure( new System.Windows.Size( double.PositiveInfinity, double.PositiveInfinity ) );

			System.Drawing.Rectangle workingArea = Framework.UI.Graphics.DisplayManager.PrimaryDisplay.WorkingArea;
			// Centers the panel on the primary display's working area. Width / 2 is integer
			// division on the Rectangle. For a 1920-wide area at Left 0 and a 400-wide panel, x =
			// 960 - 200 = 760.
			double x = ( workingArea.Left + ( workingArea.Width / 2 ) ) - ( NetInputConfig_Panel.DesiredSize.Width / 2 );
			double y = ( workingArea.Top + ( workingArea.Height / 2 ) ) - ( NetInputConfig_Panel.DesiredSize.Height / 2 );
			NetInputConfig_Popup.Placement = PlacementMode.Absolute;
			NetInputConfig_Popup.PlacementRectangle = new Rect( x, y, 0, 0 );
			NetInputConfig_Popup.IsOpen = true;
		}

		private void OnDisconnectNetworkInput( object sender, System.Windows.Input.MouseButtonEventArgs e )
		{

		}

		/// <summary>
		/// Raised by the panel itself when it asks to be dismissed.
		/// </summary>
		private void OnCloseConfigureNetworkInput( object sender, EventArgs e )
		{
			NetInputConfig_Popup.IsOpen = false;
		}


		private void DskSources_Combo_SelectedItemChanged(object sender, EventArgs e)
		{
			Components.UI.Controls.HierarchicalCombo combo = sender as Components.UI.Controls.HierarchicalCombo;
			if ( combo == null )
			{
				return;
			}

			OnSetDSKSources( combo );
		}

		/// <summary>
		/// Set once in OnLoaded from OutputIndex and used both to send the source to macros and to
		/// store its state.
		/// </summary>
		private String m_selectSourceShortcutName = "";

		/// <summary>
		/// Builds the menu in this order: Cameras, Clip List Preview, Buffer, NDI, the other
		/// output, then Black. Each entry's Tag holds the CvtDSKSource string that
		/// UpdateDskSourcesSelectedIndex later matches against the model's source.
		/// </summary>
		private void SetUpDskSources()
		{
			// get the DSK sources combo
			Components.UI.Controls.HierarchicalCombo dskCombo = DskSources_Combo ;
			if ( dskCombo == null )
			{
				return;
			}

			// get the main model and window
			App app = Application.Current as App;
			if ( app == null )
			{
				return;
			}

			MainWindow mainWindow = app.MainWindow as MainWindow;
			if ( mainWindow == null )
			{
				return;
			}

			// DSKSource is a value type, filled field by field and reused; each ConvertToString
			// captures its current values.
			DSKSource dskSource;
			dskSource.InstanceNum = -1;

			// add camera category
			m_CameraCategoryMenuItem = dskCombo.AddCategory( "Cameras" );
			dskSource.Type = DSKSource.TypeEnum.LiveCamera;

			// Adds one entry per recorded input with a preview model. InstanceNum is the input
			// index, so skipped inputs leave gaps in the numbering.
			for ( int i = 0; i < mainWindow.NumRecordedInputs; i++ )
			{
				dskSource.InstanceNum = i;

				if ( mainWindow.InputPreviewModels[ i ] != null )
				{
					String name = mainWindow.InputPreviewModels[ i ].Name;
					MenuItem item = dskCombo.AddMenuItem( name, m_CameraCategoryMenuItem );
					item.Tag = CvtDSKSource.ConvertToString( dskSource );
					item.MaxWidth = 200;
					// The header follows the preview model's Name, so renaming an input updates
					// the menu.
					UpdateCameraHeaderBinding( item, mainWindow.InputPreviewModels[ i ] );
				}
			}

			// add preview category
			m_PreviewCategoryMenuItem = dskCombo.AddCategory( "Clip List Preview" );
			String previewModeFormat = "PVW {0}";
			dskSource.Type = DSKSource.TypeEnum.LowRezPlayback;

			for ( int i = 0; i < mainWindow.NumRecordedInputs; i++ )
			{
				dskSource.InstanceNum = i;

				if ( mainWindow.InputPreviewModels[ i ] != null )
				{
					String name = mainWindow.InputPreviewModels[ i ].Name;
					// Uses the same inputs as the cameras, with the "PVW {0}" format handed to the
					// combo and a LowRezPlayback type.
					MenuItem item = dskCombo.AddMenuItemWithFormatting( name, m_PreviewCategoryMenuItem, previewModeFormat );
					item.Tag = CvtDSKSource.ConvertToString( dskSource );
					item.MaxWidth = 200;
					UpdateCameraHeaderBinding( item, mainWindow.InputPreviewModels[ i ] );
				}
			}
			// This category is shown only when the switcher configuration enables the thumbnail
			// preview feature.
			m_PreviewCategoryMenuItem.Visibility = ( m_switcherController.ThumbsPreviewFeature == true ) ? Visibility.Visible : Visibility.Collapsed;


			var framebuffers = m_frameBuffers.FrameBufferInputs;
			// Without a buffer list the method stops here, so the NDI, output and Black entries
			// are not added and the selection is not synced.
			if ( framebuffers == null )
				return;

			// these shortcuts need to be set the first time the overlay is loaded
			m_frameBuffers.AttachToShortcuts();

			// add buffers category
			m_BuffersCatagoryMenuItem = dskCombo.AddCategory( "Buffer" );
			dskSource.Type = DSKSource.TypeEnum.FrameBuffer;
			//Files->Source->Combo
			for ( int i = 0; i < framebuffers.Count; i++ )
			{
				var name = framebuffers[ i ].DisplayName;
				// An empty display name is read from the session attribute "display_name" under
				// the key FrameBuffer_Names_i, for example FrameBuffer_Names_0, and stored back on
				// the model.
				if ( string.IsNullOrEmpty( name ) )
				{
					// no name found -> read from config
					framebuffers[ i ].DisplayName = SessionHandler.GetSessionHandler().GetAttribute( "display_name", string.Format( "FrameBuffer_Names_{0}", i ) );
					name = framebuffers[i].DisplayName;
				}
			
				dskSource.InstanceNum = i;
				MenuItem item = dskCombo.AddMenuItem( name, m_BuffersCatagoryMenuItem );
				item.Tag = CvtDSKSource.ConvertToString( dskSource );
				item.IsCheckable = false;
				item.Style = Resources [ "FrameBufferMenu" ] as Style;
				// The header shows "Buffer n" with the buffer's number when the display name is
				// empty.
				UpdateFrameBufferHeaderBinding( item, framebuffers[ i ] );

				// Every buffer gets the first configured framebuffer directory as its watch
				// folder.
				framebuffers[ i ].WatchFolder = DirectoryProperties.GetFirstDirectory( DirectoryProperties.ShortcutType.Framebuffers );
			}

			// A single NDI entry with instance 0; the actual network input comes from the combo's
			// collection selection in OnSetDSKSources.
			dskSource.InstanceNum = 0;
			dskSource.Type = DSKSource.TypeEnum.NetInputs;
			MenuItem netInputItem = dskCombo.AddMenuItem( "NDI", true );
			netInputItem.Tag = CvtDSKSource.ConvertToString( dskSource );
			netInputItem.IsCheckable = false;
			netInputItem.Style = Resources [ "NetworkInputMenu" ] as Style;

			// add outputs
			dskSource.Type = DSKSource.TypeEnum.Output;
			// The entry names the output that is not this one: output 0 offers "Output B" and any
			// other index offers "Output A". Its InstanceNum stays 0 from the NDI entry.
			m_OutputMenu = ( OutputIndex == 0 ) ? dskCombo.AddMenuItem("Output B", true) : dskCombo.AddMenuItem("Output A", true);
			m_OutputMenu.Tag = CvtDSKSource.ConvertToString( dskSource );	// B disabled on A
			// Disabled while the other output's key already uses Output as its source.
			UpdateOutputSourceBindings( m_OutputMenu );


			// add black
			dskSource.Type = DSKSource.TypeEnum.Black;
			MenuItem blackItem = dskCombo.AddMenuItem( "Black", true );
			blackItem.Tag = CvtDSKSource.ConvertToString( dskSource );

			// Selects the entry matching the model's current source, inside the caller's raised
			// counter.
			UpdateDskSourcesSelectedIndex();
		}

		/// <summary>
		/// A shortcut carrying a non-empty source string sets the view model's source directly,
		/// without going through the combo.
		/// </summary>
		private void HandleSelectSourceShortcut( object sender, ShortcutEventArgs e )
		{
			string sourceString = e.Value as string;
			if ( String.IsNullOrEmpty ( sourceString ) == false )
			{
				m_ViewModel.Source = sourceString;
			}
		}


		/// <summary>
		/// Takes the source string from the selected entry's Tag, or, for an item from the NDI
		/// collection, builds a NetInputs source from that item's index. An empty result returns
		/// before DskSourceChanged is raised.
		/// </summary>
		private void OnSetDSKSources( Components.UI.Controls.HierarchicalCombo combo )
		{
			if ( m_ViewModel != null )
			{
				string value = null;

				MenuItem selectedMenuItem = combo.SelectedItem;
				if ( selectedMenuItem != null )
				{
					value = selectedMenuItem.Tag as string;
				}

				else if ( combo.SelectedCollectionItem != null )
				{
					DSKSource dskSource = new DSKSource();
					dskSource.Type = DSKSource.TypeEnum.NetInputs;
					dskSource.InstanceNum = combo.SelectedCollectionItemIndex;
					value = CvtDSKSource.ConvertToString( dskSource );
				}

				if ( value == null )
				{
					return;
				}

				m_ViewModel.Source = value;

				// only send the shortcut if this was an explicit change
				if ( m_indirectSourceChangeCount == 0 )
				{
					ShortcutEventArgs shortcutEventArgs = new ShortcutEventArgs( m_selectSourceShortcutName, value );
					Shortcuts.GetShortcuts().SendShortcutToMacro( shortcutEventArgs.ShortcutName, shortcutEventArgs );
				}

				// reset the shortcut to our new value
				Shortcuts.GetShortcuts().SetState( m_selectSourceShortcutName, value );
			}

			// Raised even when there is no view model, but not when no source value could be
			// found.
			if ( DskSourceChanged != null )
			{
				DskSourceChanged.Invoke( this, EventArgs.Empty );
			}
		}

		public event EventHandler DskSourceChanged;

		/// <summary>
		/// Finds the combo entry whose Tag equals the current source string of the key on this
		/// output. If nothing matches, the selection is left as it was.
		/// </summary>
		private void UpdateDskSourcesSelectedIndex()
		{
			DSKModel dsk = m_overlays.GetDSKOnOutput( OutputIndex );
			if ( dsk != null )
			{
				string value = CvtDSKSource.ConvertToString( dsk.Source );
				int matchIndex = DskSources_Combo.FindValue( value );

				if ( matchIndex > -1 )
				{
					DskSources_Combo.SelectedIndex = matchIndex;
				}
			}
		}

		/// <summary>
		/// Rebinds DSK_Action's IsChecked to the fader State of the key on this output, replacing
		/// any earlier binding.
		/// </summary>
		private void UpdateBindings()
		{
			if ( m_overlays != null )
			{
				Binding binding = new Binding( "State" );
				binding.Source = m_overlays.GetDSKOnOutput( OutputIndex ).Fader;
				binding.Converter = Convert_FaderStateToTakeOn.Instance;
				binding.Mode = BindingMode.TwoWay;
				// With an Explicit trigger the toggle never pushes a value back into the fader.
				binding.UpdateSourceTrigger = UpdateSourceTrigger.Explicit;

				System.Windows.Data.BindingOperations.SetBinding( DSK_Action, 
					System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, binding );
			}
		}

		private void UpdateOutputSourceBindings( FrameworkElement control )
		{
			Binding binding = new Binding( "Source" );
			// Binds to the other output's key: output 0 watches output 1, and any other index
			// watches output 0.
			binding.Source = ( OutputIndex == 0 ) ? m_overlays.GetDSKOnOutput(1) : m_overlays.GetDSKOnOutput(0);
			binding.Mode = BindingMode.TwoWay;
			binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
			binding.Converter = Convert_IsOutputMenuEnabled.Instance;
			control.SetBinding( MenuItem.IsEnabledProperty, binding );
		}

		/// <summary>
		/// BufferNumber is passed as the parameter, so an empty name falls back to "Buffer n".
		/// </summary>
		private void UpdateFrameBufferHeaderBinding( MenuItem control, FrameBufferModel model )
		{
			Binding binding = new Binding( "DisplayName" );
			binding.Source = model;
			binding.Mode = BindingMode.TwoWay;
			binding.Converter = Convert_FrameBufferHeader.Instance;
			binding.ConverterParameter = model.BufferNumber;
			binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

			System.Windows.Data.BindingOperations.SetBinding( control, MenuItem.HeaderProperty, binding );
		}

		private void UpdateCameraHeaderBinding( MenuItem control, PreviewWindowModel preview )
		{
			Binding binding = new Binding( "Name");
			binding.Source = preview;
			binding.Mode = BindingMode.OneWay;
			binding.Converter = null;
			binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

			System.Windows.Data.BindingOperations.SetBinding( control, MenuItem.HeaderProperty, binding );
		}

		/// <summary>
		/// Binds each existing category's check mark to whether the view model's source is of that
		/// category's type.
		/// </summary>
		private void UpdateBindingsForParentMenuItemCheckMarks()
		{
			if ( ViewModel == null )
			{
				return;
			}

			// Cameras
			if ( m_CameraCategoryMenuItem != null )
			{
				UpdateParentMenuItemCheckMarkBinding( m_CameraCategoryMenuItem, DSKSource.TypeEnum.LiveCamera );
			}

			// Previews
			if ( m_PreviewCategoryMenuItem != null )
			{
				UpdateParentMenuItemCheckMarkBinding( m_PreviewCategoryMenuItem, DSKSource.TypeEnum.LowRezPlayback );
			}

			// Buffers
			if ( m_BuffersCatagoryMenuItem != null )
			{
				UpdateParentMenuItemCheckMarkBinding( m_BuffersCatagoryMenuItem, DSKSource.TypeEnum.FrameBuffer );
			}
		}

		/// <summary>
		/// The check mark is true when the decoded Source type equals the given type, for example
		/// FrameBuffer for the buffer category.
		/// </summary>
		private void UpdateParentMenuItemCheckMarkBinding( MenuItem control, DSKSource.TypeEnum match )
		{
			Binding binding = new Binding( "Source" );
			binding.Source = ViewModel;
			binding.Mode = BindingMode.OneWay;
			binding.Converter = Convert_DSKSourceIsType.Instance;
			binding.ConverterParameter = match;

			System.Windows.Data.BindingOperations.SetBinding( control, MenuItem.IsCheckedProperty, binding );
		}
	}

	/// <summary>
	/// Shared single instance. The toggle reads checked while the fader is On or FadingOff; a null
	/// state maps to the enum's zero value, and nothing converts back.
	/// </summary>
	public class Convert_FaderStateToTakeOn : System.Windows.Data.IValueConverter
	{
		private Convert_FaderStateToTakeOn()
		{
		}

		private static Convert_FaderStateToTakeOn ms_instance = new Convert_FaderStateToTakeOn();

		public static Convert_FaderStateToTakeOn Instance
		{
			get
			{
				return ms_instance;
			}
		}

		public object Convert(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
		{
			FaderState state = ( (FaderState?) value ).GetValueOrDefault();
			return ( ( state == FaderState.On ) || ( state == FaderState.FadingOff ) );
		}

		public object ConvertBack(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}

	/// <summary>
	/// Shared single instance. It returns false when the bound source is of type Output; a null
	/// source gives UnsetValue, so IsEnabled keeps its default.
	/// </summary>
	public class Convert_IsOutputMenuEnabled : System.Windows.Data.IValueConverter
	{
		private Convert_IsOutputMenuEnabled()
		{
		}

		private static Convert_IsOutputMenuEnabled ms_instance = new Convert_IsOutputMenuEnabled();

		public static Convert_IsOutputMenuEnabled Instance
		{
			get
			{
				return ms_instance;
			}
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if ( value == null )
			{
				return DependencyProperty.UnsetValue;
			}
			else
			{
				DSKSource source = (DSKSource) value;
				return ( source.Type != DSKSource.TypeEnum.Output );
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}

	/// <summary>
	/// Shared single instance. It returns the display name, or "Buffer n" built from the parameter
	/// when the name is empty; for example, an empty name with parameter 3 gives "Buffer 3".
	/// </summary>
	public class Convert_FrameBufferHeader : System.Windows.Data.IValueConverter
	{
		private Convert_FrameBufferHeader()
		{
		}

		private static Convert_FrameBufferHeader ms_instance = new Convert_FrameBufferHeader();

		public static Convert_FrameBufferHeader Instance
		{
			get
			{
				return ms_instance;
			}
		}

		/// <summary>
		/// Converts the given value to an appropriate display value for DSKs.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if ( value == null )
			{
				return DependencyProperty.UnsetValue;
			}

			string defaultValue = string.Empty;
			string name = value.ToString();
			string idex = parameter.ToString();
			if ( !string.IsNullOrEmpty( idex ) )
			{
				defaultValue = string.Format( "Buffer {0}", idex );
			}

			return string.IsNullOrEmpty( name ) ? defaultValue : name;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}

	/// <summary>
	/// Shared single instance. It decodes a source string and compares its type with the TypeEnum
	/// parameter; values that are not strings give UnsetValue.
	/// </summary>
	public class Convert_DSKSourceIsType : System.Windows.Data.IValueConverter
	{
		private Convert_DSKSourceIsType()
		{
		}

		private static Convert_DSKSourceIsType ms_instance = new Convert_DSKSourceIsType();

		public static Convert_DSKSourceIsType Instance
		{
			get
			{
				return ms_instance;
			}
		}

		/// <summary>
		/// Converts the given value to an appropriate display value for DSKs.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if ( value != null && value is string)
			{
				// Get the data model for the passed identifier
				DSKSource dskSourceParam = CvtDSKSource.ConvertFromString( (string) value );
				return ( (DSKSource.TypeEnum) parameter == dskSourceParam.Type );
			}

			return System.Windows.DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}

}

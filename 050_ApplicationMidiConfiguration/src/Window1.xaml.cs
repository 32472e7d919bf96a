/*
 * Lets a user pick colors for a grid of 72 note buttons (8 columns by 9 rows) and a row of 8
 * control-change buttons. Each choice is kept as an index into a color definition list taken from
 * application resources, and is saved as MIDI note_on and control_change elements in an XML
 * configuration file. On construction it reads a settings XML named on the command line, which can
 * move the configuration directory. It then loads the active instance's colors and builds the
 * color menus. Changing ActiveInstance writes the previous instance under every listed surface
 * type before loading the new one, and closing the window writes the current instance. Reads and
 * writes fall back to an embedded default XML when the file cannot be read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Documents;
using System.Windows.Resources;
using System.IO;
using System.Xml.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Resources;
using Path = System.IO.Path;
using Modules2.Replay.WPF;






namespace Application.MidiConfiguration
    {
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Cache for GetDefaultConfig; it stays null when the embedded resource fails to load, so
		/// the next call tries again.
		/// </summary>
		private XElement m_DefaultConfig = null;
		/// <summary>
		/// Color index used by left-click painting, exposed as CurrentFillColorIndex for the fill
		/// color submenu's two-way bindings.
		/// </summary>
		private int m_currentFillColorIndex = 1;
		/// <summary>
		/// Color index given to buttons the file does not name; replaced by the
		/// DefaultColorDefinition resource when that value is in range.
		/// </summary>
		private int m_defaultColorDefinitionIndex = 1;
		/// <summary>
		/// Instance number whose toggle elements are read and written; a toggle without an instance
		/// attribute counts as instance 0.
		/// </summary>
		private int m_activeInstance = 0;
		/// <summary>
		/// Starts at -1 so the first SyncActiveInstance call, from the constructor, always takes
		/// the save branch before loading.
		/// </summary>
		private int m_lastActiveInstance = -1;

		/// <summary>
		/// Replaced by ParseCmdArgs when the settings XML names an existing configuration
		/// directory.
		/// </summary>
		private string m_directory = "c:/IxteZo/Configuration/Midi/";  // just so we have a hard-coded default
		/// <summary>
		/// Combined with m_directory for every read and write of the color file.
		/// </summary>
		private string m_filename = "Default.xml";                        // just so we have a hard-coded default
		/// <summary>
		/// Filled from the settings XML and used only by the %ProductProgramData% token in
		/// ExpandFilePath.
		/// </summary>
		private string m_productFamilyName = "";

		/// <summary>
		/// Color list whose entries supply Name, BrushColor, MidiParam and MK2, in the order the
		/// stored indexes refer to.
		/// </summary>
		private Colors m_colorDefinitions;

		// To store the color button index parameter values (which index into the m_colorDefinitions collection)
		//-----------------------------------------------------
		private ObservableCollection<int> m_NoteButtonColorIndex;
		/// <summary>
		/// Sized once in the constructor (72 note and 8 control entries) and never resized, so
		/// mapping functions rely on these counts.
		/// </summary>
		private ObservableCollection<int> m_ControlChangeButtonColorIndex;
		//-----------------------------------------------------

		private ContextMenu m_colorContextMenu = null;


		/// <summary>
		/// Order matters: the index collections must exist before SyncActiveInstance fills them,
		/// ParseCmdArgs must pick the directory before anything is read, and the XAML resources and
		/// ChooseFillColor are only available after InitializeComponent.
		/// </summary>
		public Window1()
			{
			// The as cast yields null when the resource is missing or of another type.
			m_colorDefinitions = System.Windows.Application.Current.Resources["ColorDefinitions"] as Colors;
			// The boxed resource value reads as null unless it is an int.
			int? defaultColorIndex = System.Windows.Application.Current.Resources["DefaultColorDefinition"] as int?;
			// Example: with 5 definitions a resource value of 3 sets both indexes to 3, while 7 is
			// ignored and both stay 1.
			if( defaultColorIndex != null && defaultColorIndex >= 0 && defaultColorIndex < m_colorDefinitions.Count )
				{
				m_defaultColorDefinitionIndex = (int)defaultColorIndex;
				m_currentFillColorIndex = m_defaultColorDefinitionIndex;
				}

		
			// create the note collection with the default index values
			//-------------------------------------------------
			m_NoteButtonColorIndex = new ObservableCollection<int>();
			// 8 columns times 9 rows; button index is col*9+row, matching NoteNumberToButtonIndex
			// and ButtonIndexToNoteNumber.
			for( int i=0; i<(8*9); ++i )
				m_NoteButtonColorIndex.Add( 0 );
		
			// create the control change collection with the default index values
			//-------------------------------------------------
			m_ControlChangeButtonColorIndex = new ObservableCollection<int>();
			// One entry per control number 104 to 111.
			for( int i=0; i<8; ++i )
				m_ControlChangeButtonColorIndex.Add( 0 );


	    // May change m_directory and m_productFamilyName, so it runs before the first load.
	    ParseCmdArgs();
		// Saves under instance -1, then loads instance 0 into the collections.
		SyncActiveInstance();

		InitializeComponent();


		//------------------------------------------------------
		// get the context menu, if we created it here
		m_colorContextMenu = Resources["ColorContextMenu"] as ContextMenu;
		// Only a menu created here gets the Opened handler attached in code.
		if( m_colorContextMenu == null )
			{
			m_colorContextMenu = new ContextMenu();
			m_colorContextMenu.Opened += new RoutedEventHandler( OnColorMenuOpened );
			}

		// add new context menu items for each color option that we support
		List<MenuItem> newItems = new List<MenuItem>();
		// idx walks the existing items; entries that are not MenuItems are skipped by the inner
		// loop, and new items are made once the existing ones run out. Example: 2 existing
		// MenuItems and 5 definitions reuse both and append 3 new items.
		int idx = 0;
		for( int i=0; i<m_colorDefinitions.Count; ++i )
			{
			MenuItem menuItem = null;
			while( menuItem == null )
				{
				if( idx < m_colorContextMenu.Items.Count )
					menuItem = m_colorContextMenu.Items[ idx++ ] as MenuItem;
				else
					{
					menuItem = new MenuItem();
					newItems.Add( menuItem );
					}
				}

			// Tag holds the color value that OnColorMenuOpened compares and OnColorMenuClicked
			// parses, both reading it as a string.
			menuItem.Tag = m_colorDefinitions[i].BrushColor;
			menuItem.Header = m_colorDefinitions[i].Name;
			menuItem.IsCheckable = true;
			menuItem.Click += new RoutedEventHandler( OnColorMenuClicked );
			}
		// New items are appended only after matching, so the reuse loop sees only the items the
		// menu started with.
		foreach( MenuItem item in newItems )
			m_colorContextMenu.Items.Add( item );
		//------------------------------------------------------


		//------------------------------------------------------
		// programmatically create new menu item for "Choose Fill Color" submenu
		MenuItem parentMenu = ChooseFillColor;
		{
		// Same reuse scheme as the context menu, applied to the ChooseFillColor submenu.
		List<MenuItem> newMenuItems = new List<MenuItem>();
		int indx = 0;
		for( int i=0; i<m_colorDefinitions.Count; ++i )
			{
			MenuItem submenuItem = null;
			while( submenuItem == null )
				{
				if( indx < parentMenu.Items.Count )
					submenuItem = parentMenu.Items[ indx++ ] as MenuItem;
				else
					{
					submenuItem = new MenuItem();
					newMenuItems.Add( submenuItem );
					}
				}
			submenuItem.Header = m_colorDefinitions[i].Name;
			submenuItem.IsCheckable = true;
            // Each item's IsChecked is bound two-way to CurrentFillColorIndex; the bindings differ
            // only in ConverterParameter, the item's position as a string, e.g. "2" for the third
            // color.
            Binding binding = new Binding( "CurrentFillColorIndex" );
            binding.Source = this;
            binding.Mode = BindingMode.TwoWay;
            binding.Converter = Convert_IsEqualToNum.Instance;
            binding.ConverterParameter = i.ToString();
            // Shows the item unchecked when the binding cannot produce a value.
            binding.FallbackValue = false;
            BindingOperations.SetBinding( submenuItem, MenuItem.IsCheckedProperty, binding );
			}
		//add new menu items
		foreach( MenuItem newSubMenuItem in newMenuItems )
			parentMenu.Items.Add( newSubMenuItem );
		}
		//------------------------------------------------------


		}






#region PROPERTIES
		/// <summary>
		/// Raises PropertyChanged only when the value actually differs, so setting the same index
		/// notifies nothing.
		/// </summary>
		public int CurrentFillColorIndex
			{
			get
				{
				return m_currentFillColorIndex;
				}
			set
				{
				if( value != m_currentFillColorIndex )
					{
					m_currentFillColorIndex = value;
					NotifyPropertyChanged( "CurrentFillColorIndex" );
					}
				}
			}
#endregion	// PROPERTIES





        /// <summary>
        /// Reads an XML settings file named on the command line, takes the product family name,
        /// then looks under config/directories for dir elements tagged config_files. A directory
        /// holding a Midi subfolder becomes m_directory immediately; otherwise the last existing
        /// directory found gets a Midi subfolder created and used.
        /// </summary>
        private void ParseCmdArgs()
            {
            XElement doc = null;
            // Element 0 is the executable path, so the user's first argument is at index 1.
            string[] args = System.Environment.GetCommandLineArgs();
            string midiFilepath = string.Empty;
            if( args.Count() > 1 )
                midiFilepath = args[ 1 ];

            // With no user arguments the executable path is tested, and the extension check below
            // then skips it; with three or more elements args[1] from above is kept.
            if( args.Count() == 1 )
                midiFilepath = args[ 0 ];
            else
                if( args.Count() == 2 )
                    midiFilepath = args[ 1 ];

            if( File.Exists( midiFilepath ) )
                {
                // Case-insensitive substring test, so ".XML" also passes.
                if( Path.GetExtension( midiFilepath ).ToLower().Contains( "xml" ) )
                    {
                    try
                        {
                        // A parse failure leaves doc null and the method returns with the
                        // hard-coded defaults.
                        doc = XElement.Load( midiFilepath );
                        }
                    catch
                        {
                        doc = null;
                        }
                    }
                }

            if( doc == null )
                {
                return;
                }

            // The family name is read first because ExpandFilePath uses it while resolving the
            // directories below.
            var version = doc.Element( "version" );
            if( version != null )
                {
                var product = version.Element( "product" );
                if( product != null )
                    {
                    var familyName = product.Attribute( "family_name" );
                    if( familyName != null )
                        m_productFamilyName = familyName.Value;
                    }
                }

            string configDir = "";
            // Only the first config element anywhere in the document is used.
            IEnumerable<XElement> eles = doc.Descendants( "config" );
            if( eles.Count() > 0 )
                {
                XElement element = eles.First();
                foreach( XElement dirEle in element.Element( "directories" ).Elements() )
                    {
                    if( dirEle == null )
                        continue;

                    // The string cast of a missing attribute gives null, so dir elements without a
                    // tag are skipped.
                    if( dirEle.Name == "dir" && (string)dirEle.Attribute( "tag" ) == "config_files" )
                        {
                        string dirPath = dirEle.Attribute( "path" ).Value.ToString();
                        if( string.IsNullOrEmpty( dirPath ) == false )
                            {
                            dirPath = ExpandFilePath( dirPath );
                            // Example: "%AppDir%Config" expands to the application folder plus
                            // Config, and if its Midi subfolder exists that becomes m_directory
                            // and the search stops.
                            if( Directory.Exists( Path.Combine( dirPath, @"Midi\" ) ) )
                                {
                                configDir = "";
                                m_directory = Path.Combine( dirPath, @"Midi\" );
                                break;
                                }

                            // A later matching dir overwrites an earlier one, so the last existing
                            // directory wins.
                            if( Directory.Exists( dirPath ) )
                                configDir = dirPath;
                            else
                                if( string.IsNullOrEmpty( dirPath ) )
                                    configDir = dirPath;
                            }
                        }
                    }

                if( string.IsNullOrEmpty( configDir ) == false )
                    {
                    string path = Path.Combine( configDir, @"Midi\" );
                    // Creation errors are ignored; m_directory changes only if the folder exists
                    // afterwards.
                    try
                        {
                        Directory.CreateDirectory( path );
                        }
                    catch{}
                    if( Directory.Exists( path ) )
                        m_directory = Path.Combine( configDir, @"Midi\" );
                    }
                }
            }





        /// <summary>
        /// Replaces each known token independently, so one path may contain several. %UserData%,
        /// %ProgramData% and %ProductProgramData% add a fixed subfolder (the last also adds
        /// m_productFamilyName) under the LOCALAPPDATA or ProgramData environment value, while
        /// %ProgramDataRoot% uses the ProgramData value alone.
        /// </summary>
        protected string ExpandFilePath( string path )
            {
            if( string.IsNullOrEmpty( path ) == false )
                {
                // %AppDir%
                if( path.Contains( "%AppDir%" ) )
                    {
                    string appDir = AppDomain.CurrentDomain.BaseDirectory;
                    if( string.IsNullOrEmpty( appDir ) == false )
                        path = path.Replace( "%AppDir%", appDir );
                    }

                // %UserData%
                if( path.Contains( "%UserData%" ) )
                    {
                    string userDataDir = System.Environment.GetEnvironmentVariable( "LOCALAPPDATA" );
                    userDataDir = Path.Combine( userDataDir, "ZennoNia" );

                    if( string.IsNullOrEmpty( userDataDir ) == false )
                        path = path.Replace( "%UserData%", userDataDir );
                    }

                // %ProgramData%
                if( path.Contains( "%ProgramData%" ) )
                    {
                    string programDataPath = System.Environment.GetEnvironmentVariable( "ProgramData" );
                    programDataPath = Path.Combine( programDataPath, "ZennoNia" );

                    if( string.IsNullOrEmpty( programDataPath ) == false )
                        path = path.Replace( "%ProgramData%", programDataPath );
                    }

                // %ProductProgramData%
                if( path.Contains( "%ProductProgramData%" ) )
                    {
                    string productProgramDataPath = System.Environment.GetEnvironmentVariable( "ProgramData" );
                    productProgramDataPath = Path.Combine( productProgramDataPath, "ZennoNia" );
                    // An empty family name leaves the path unchanged, since Path.Combine ignores
                    // an empty second part.
                    productProgramDataPath = Path.Combine( productProgramDataPath, m_productFamilyName );

                    if( string.IsNullOrEmpty( productProgramDataPath ) == false )
                        path = path.Replace( "%ProductProgramData%", productProgramDataPath );
                    }

                // %ProgramDataRoot%
                if( path.Contains( "%ProgramDataRoot%" ) )
                    {
                    string rootProgramDataPath = System.Environment.GetEnvironmentVariable( "ProgramData" );
                    path = path.Replace( "%ProgramDataRoot%", rootProgramDataPath );
                    }
                }

            return path;
            }





		/// <summary>
		/// Each call rereads and rewrites the whole file, so the seven surface types are written
		/// one after another into the same document.
		/// </summary>
		private void OnWindowClosing( object sender, System.ComponentModel.CancelEventArgs e )
			{
			Serialize( m_directory, m_filename, "Launchpad", m_activeInstance );
			Serialize( m_directory, m_filename, "Launchpad S", m_activeInstance );
			Serialize( m_directory, m_filename, "Launchpad Mini", m_activeInstance );
			Serialize( m_directory, m_filename, "Launchpad S ID", m_activeInstance );
			Serialize( m_directory, m_filename, "Launchpad Mini ID", m_activeInstance );
			Serialize( m_directory, m_filename, "Launchpad MK2", m_activeInstance );
			Serialize( m_directory, m_filename, "Launchpad MK2 ID", m_activeInstance );
			}





		private void OnCloseClicked( object sender, RoutedEventArgs e )
			{
			Close();
			}

		private void WindowMove_DragHandler( object sender, MouseButtonEventArgs e )
			{
			// DragMove requires the left button to be pressed, hence the check.
			if( Mouse.LeftButton is MouseButtonState.Pressed )
				DragMove();
			}		






#region PROPERTIES
        public int ActiveInstance
			{
			get
				{
				return m_activeInstance;
				}
			// Assigning the current value returns early, avoiding a needless save and reload.
			set
				{
				// don't allow re-assigning the same value
				if( value == m_activeInstance )
					return;

				// now set the new active instance
				m_activeInstance = value;

				// let's sync the previous/current active instance
				SyncActiveInstance();

				NotifyPropertyChanged( "ActiveInstance" );
				}
			}
#endregion PROPERTIES




		/// <summary>
		/// Saves the previous instance's colors under every surface type, then reloads the
		/// collections for the current instance from the first listed type. Because the same index
		/// collections are written under every type, reading one of them is enough. Example:
		/// switching from 0 to 2 saves instance 0, then loads instance 2.
		/// </summary>
		private void SyncActiveInstance()
			{
			if( m_lastActiveInstance != m_activeInstance )
				{
				Serialize( m_directory, m_filename, "Launchpad", m_lastActiveInstance );
				Serialize( m_directory, m_filename, "Launchpad S", m_lastActiveInstance );
				Serialize( m_directory, m_filename, "Launchpad Mini", m_lastActiveInstance );
				Serialize( m_directory, m_filename, "Launchpad S ID", m_lastActiveInstance );
				Serialize( m_directory, m_filename, "Launchpad Mini ID", m_lastActiveInstance );
				Serialize( m_directory, m_filename, "Launchpad MK2", m_lastActiveInstance );
				Serialize( m_directory, m_filename, "Launchpad MK2 ID", m_lastActiveInstance );
				// Updated only after saving, so the save above targets the old instance.
				m_lastActiveInstance = m_activeInstance;
				}

			Deserialize( m_directory, m_filename, "Launchpad", m_activeInstance );
			}





#region PROPERTIES
		/// <summary>
		/// Exposes the collection itself; Deserialize assigns items by index, which raises replace
		/// notifications to any bound view.
		/// </summary>
		public ObservableCollection<int> NoteButtonColorIndex
			{
			get
				{
				return m_NoteButtonColorIndex;
				}
			}

		public ObservableCollection<int> ControlChangeButtonColorIndex
			{
			get
				{
				return m_ControlChangeButtonColorIndex;
				}
			}
#endregion PROPERTIES








		//------------------------------------------------------
		//--- membrane button mouse compound RMB operations-----
		//------------------------------------------------------
		protected void OnMouseRightBtnDown_UniformGrid( object sender, MouseButtonEventArgs e )
			{
			// Only clicks that land on a Shape open the menu; PlacementTarget is how the menu
			// handlers find the button.
			Shape shape = e.OriginalSource as Shape;
			if( shape != null && m_colorContextMenu != null )
				{
				m_colorContextMenu.PlacementTarget = shape;
				m_colorContextMenu.IsOpen = true;

				// make sure main window is activated by menu closed
				m_colorContextMenu.Closed -= ActivateMainWindowOnPopupClosed;
				// Removing before adding keeps exactly one Closed handler however many times the
				// menu is opened.
				m_colorContextMenu.Closed += ActivateMainWindowOnPopupClosed;
				}
			}





		protected void OnMouseLeftBtnDown_UniformGrid( object sender, MouseButtonEventArgs e )
			{
			Shape shape = e.OriginalSource as Shape;
			if( shape != null )
				{
				// A negative index leaves the shape's fill unchanged.
				if( m_currentFillColorIndex >= 0 )
					shape.Fill = Convert_IndexToBrush.Instance.Convert( m_currentFillColorIndex, typeof(Brush), null, null ) as Brush;
				}
			}





		private void ActivateMainWindowOnPopupClosed( object sender, EventArgs e )
			{
			System.Windows.Application.Current.MainWindow.Activate();
			}





		/// <summary>
		/// Checks the items whose Tag matches the clicked button's fill and unchecks all others.
		/// Color.ToString gives the "#AARRGGBB" form, so a Tag matches only when written the same
		/// way, e.g. "#FFFF0000" for opaque red.
		/// </summary>
		private void OnColorMenuOpened( object sender, RoutedEventArgs e )
			{
			ContextMenu contextMenu = sender as ContextMenu;
			if( contextMenu == null || contextMenu.PlacementTarget == null )
				return;

			//this sets the IsChecked property to true for any menu item whose color is 
			// the same as the clicked membrane button on which the RMB first went down.

			Shape shape = contextMenu.PlacementTarget as Shape;
			SolidColorBrush sourceBrush = shape != null ? shape.Fill as SolidColorBrush : null;
			// A non-solid or missing fill yields "", and because empty tags are excluded, no item
			// gets checked.
			string sourceBrushString = sourceBrush != null ? sourceBrush.Color.ToString() : "";

			foreach( object item in contextMenu.Items )
				{
				MenuItem menuItem = item as MenuItem;
				if( menuItem != null )
					{
					menuItem.IsChecked = false;
					string menuItemBrushString = menuItem.Tag as string;
					if( string.IsNullOrEmpty( menuItemBrushString ) == false && sourceBrushString == menuItemBrushString )
						menuItem.IsChecked = true;
					}
				}
			}


		/// <summary>
		/// Parses the clicked item's Tag into a SolidColorBrush and applies it to the button the
		/// menu was opened on; a Tag that is not a string or cannot be parsed leaves the button
		/// unchanged.
		/// </summary>
		private void OnColorMenuClicked( object sender, RoutedEventArgs e )
			{
			MenuItem menuItem = sender as MenuItem;
			if( menuItem != null )
				{
				ContextMenu contextMenu = UiUtils.GetLogicalParent<ContextMenu>( menuItem );
				if( contextMenu == null || contextMenu.PlacementTarget == null )
					return;

				Shape shape = contextMenu.PlacementTarget as Shape;
				SolidColorBrush colorBrush = null;

				// try get color brush from the menu item tag
				string colorBrushString = menuItem.Tag as string;
				if( colorBrushString != null )
					{
					try
						{
						// ColorConverter accepts named colors as well as hex strings, and throws
						// on anything else, which the empty catch absorbs.
						Color? color = ColorConverter.ConvertFromString( colorBrushString ) as Color?;
						if( color.HasValue )
							colorBrush = new SolidColorBrush( color.GetValueOrDefault() );
						}
					catch{}
					}

				// apply mebrane button color, if we can
				if( colorBrush != null && shape != null )
					shape.Fill = colorBrush;
				}
			}








#region MIDI_SERIALIZE_DESERIALIZE
		/// <summary>
		/// Loads the embedded XML/Default.xml once and returns the cached element itself, so edits
		/// a caller makes to it remain in the cache for later calls.
		/// </summary>
		private XElement GetDefaultConfig()
			{
			if( m_DefaultConfig == null )
				{
				XElement xmlDefaultConfig = null;
				try
					{
					// The base ends in '/', so Path.Combine simply appends the relative part to
					// the pack URI.
					Uri uri = new Uri( Path.Combine( "pack://application:,,,/Application.MidiConfiguration;component/", "XML/Default.xml" ) );
					StreamResourceInfo streamResourceInfo = System.Windows.Application.GetResourceStream( uri );
					StreamReader reader = new StreamReader( streamResourceInfo.Stream );
					string text = reader.ReadToEnd();
					XElement xmlTemp = XElement.Parse( text );
					xmlDefaultConfig = xmlTemp; 
					}
				catch
					{
					xmlDefaultConfig = null;
					}
				m_DefaultConfig = xmlDefaultConfig; 
				}
			return m_DefaultConfig;
			}



		// Deserialize the color indexes from the XElement that represets the root surface element
		//--------------------------------------------------------------------
		private void Deserialize( XElement root, int instance )
			{
			// flags to indicate we found color button indexes for each type of button grid
			//--------
			bool foundColorNotes = false;
			// A grid with no matching toggle is reset to the default index below, so stale colors
			// from another instance are not kept.
			bool foundColorControlChanges = false;
			//--------

			IEnumerable<XElement> elements = root.Descendants( "toggle" );
			// Looks at every toggle whose state is "on" and whose instance matches. Each child
			// with a known param either colors the button named by its number, or, without a
			// number, sets the color for every button not named. Example: children param P without
			// a number and number 17 with param Q give button 10 Q's index and the other 71 P's
			// index.
			foreach( XElement element in elements )
				{
				if( element.Attribute( "state" ).Value == "on" )
					{
					int localInstance = 0;
					var instanceAttrib = element.Attribute( "instance" );
					if( instanceAttrib != null )
						localInstance = Convert.ToInt32( instanceAttrib.Value );

					if( localInstance == instance )
						{
						int colorIndex = m_defaultColorDefinitionIndex;
						string type = element.Attribute( "type" ).Value;
						if( type == "note" )
							{
							bool[] noteFlags = new bool[m_NoteButtonColorIndex.Count];

							foreach( XElement eleOn in element.Elements() )
								{
								var attrParam = eleOn.Attribute( "param" );
								if( attrParam != null )
									{
									// Non-numeric values or values outside -128 to 127 throw; the
									// string-based caller catches this and returns false, leaving
									// the collections partly updated.
									sbyte midiParam = Convert.ToSByte( attrParam.Value );
									int newColorIndex = GetColorIndexForMidiParam( midiParam );
									// A param matching no color definition is ignored, neither
									// coloring a button nor changing the fallback.
									if( newColorIndex >= 0 )
										{
										var attrNumber = eleOn.Attribute( "number" );
										if( attrNumber != null )
											{
											sbyte noteNumber = Convert.ToSByte( attrNumber.Value );
											int buttonIndex = NoteNumberToButtonIndex( noteNumber );
											if( buttonIndex >= 0 )
												{
												m_NoteButtonColorIndex[ buttonIndex ] = newColorIndex;
                                                noteFlags[ buttonIndex ] = true;
												}
											}
										else
											{
											colorIndex = newColorIndex;
											}
										}
									}
								}


							// Buttons not named by any child take the fallback color, which starts
							// as the default index.
							for( int ii=0; ii < noteFlags.Length; ++ii )
								{
								if( noteFlags[ ii ] == false )
									{
									m_NoteButtonColorIndex[ ii ] = colorIndex;
									}
                                }
							foundColorNotes = true;
							}
						else
							{
							if( type == "control" )
								{
								bool[] ccFlags = new bool[m_ControlChangeButtonColorIndex.Count];

								foreach( XElement eleCC in element.Elements() )
									{
									var attrParam = eleCC.Attribute( "param" );
									if( attrParam != null )
										{
										sbyte midiParam = Convert.ToSByte( attrParam.Value );
										int newColorIndex = GetColorIndexForMidiParam( midiParam );
										if( newColorIndex >= 0 )
											{
											var attrNumber = eleCC.Attribute( "number" );
											if( attrNumber != null )
												{
												sbyte controlNumber = Convert.ToSByte( attrNumber.Value );
												int buttonIndex = ControlNumberToButtonIndex( controlNumber );
												if( buttonIndex >= 0 )
													{
													m_ControlChangeButtonColorIndex[ buttonIndex ] = newColorIndex;
                                                    ccFlags[ buttonIndex ] = true;
													}
												}
											else
												{
												colorIndex = newColorIndex;
												}
											}
										}
									}
                                for( int ii=0; ii < ccFlags.Length; ++ii )
                                    {
								    if( ccFlags[ ii ] == false )
									    {
									    m_ControlChangeButtonColorIndex[ ii ] = colorIndex;
									    }
                                    }
								foundColorControlChanges = true;
								}
							}
						}
					}
				}


			// if no color notes found, assign default values
			if( foundColorNotes == false )
				{
				for( int i = 0; i<m_NoteButtonColorIndex.Count; ++i )
					m_NoteButtonColorIndex[ i ] = m_defaultColorDefinitionIndex;
				}

			// if no color control changes found, assign default values
			if( foundColorControlChanges == false )
				{
				for( int i = 0; i<m_ControlChangeButtonColorIndex.Count; ++i )
					m_ControlChangeButtonColorIndex[ i ] = m_defaultColorDefinitionIndex;
				}
			}



		// Deserialize the color indexes from an XElement that represets the root surface element
		//--------------------------------------------------------------------
		private bool Deserialize( string directory, string filename, string surfaceType, int instance )
			{
			// Reads the color file, or the embedded default when the file cannot be read or
			// parsed, then applies the first direct surface child whose type matches. Returns true
			// only when such a surface was applied; any exception while applying yields false.
			XElement doc = null;
			try
				{
				string filepath = Path.Combine( directory, filename );
				StreamReader reader = new StreamReader( filepath );
				string text = reader.ReadToEnd();
				reader.Close();
				doc = XElement.Parse( text );
				}
			catch
				{
				doc = GetDefaultConfig();
				}

			if( doc == null )
				{
				return false;
				}

			try
				{
				IEnumerable<XElement> elements = doc.Elements( "surface" );
				foreach( XElement surface in elements )
					{
					if( surface.Attribute( "type" ).Value == surfaceType )
						{
						Deserialize( surface, instance );
						return true;
						}
					}
				}
			catch
				{
				}
			return false;
			}





		// Serializing updated info to surface element
		//--------------------------------------------------------------------
		private void Serialize( XElement root, string surfaceType, int instance )
			{
			var feedback = root.Element( "feedback" );
			if( feedback == null )
				return;

			var toggles = feedback.Element( "toggles" );
			if( toggles == null )
				return;

			// build the note/on info for the button color indices
			List<XElement> noteElements = new List<XElement>();
			for( int i=0; i<m_NoteButtonColorIndex.Count; ++i )
				{
				sbyte noteParam = ButtonIndexToNoteNumber( i, surfaceType );
				// Example: button 10 (column 1, row 1) is written as note 17, or 72 on MK2
				// surfaces, with that surface type's param for the stored color.
				sbyte colorParam = GetMidiParamForColorIndex( m_NoteButtonColorIndex[ i ], surfaceType );

				// Buttons whose color index has no definition get param -1 and are left out of the
				// written list.
				if( noteParam >= 0 && colorParam >= 0 )
					{
					XElement noteOn = new XElement( "note_on" );
					noteOn.Add( new XAttribute( "number", noteParam ) );
					noteOn.Add( new XAttribute( "param", colorParam ) );
					noteElements.Add( noteOn );
					}
				}
				

			// build the controlchange info for the button color indices
			List<XElement> ccElements = new List<XElement>();
			for( int i=0; i<m_ControlChangeButtonColorIndex.Count; ++i )
				{
				sbyte ccParam = ButtonIndexToControlNumber( i );
				sbyte colorParam = GetMidiParamForColorIndex( m_ControlChangeButtonColorIndex[i], surfaceType );

				if( ccParam >= 0 && colorParam >= 0 )
					{
					XElement ccOn = new XElement( "control_change" );
					ccOn.Add( new XAttribute( "number", ccParam ) );
					ccOn.Add( new XAttribute( "param", colorParam ) );
					ccElements.Add( ccOn );
					}
				}


			// add the notes or control change info for the specified instance and set as "on"
			//--------------------------------------------------------------
			IEnumerable<XElement> children = toggles.Descendants( "toggle" );

			// flags to indicate we found notes or controlchanges toggles for this Launchpad surface instance
			bool foundNotes = false;
			bool foundControlChanges = false;

			foreach( XElement child in children )
				{
				if( child.Attribute( "state" ).Value == "on" )
					{
					int localInstance = 0;
					var instanceAttrib = child.Attribute( "instance" );
					if( instanceAttrib != null )
						localInstance = Convert.ToInt32( instanceAttrib.Value );

					if( localInstance == instance )
						{
						// Writes the instance explicitly, so a toggle that relied on the implicit
						// 0 gains instance="0".
						child.SetAttributeValue( "instance", instance );
						string type = child.Attribute( "type" ).Value;
						if( type == "note" )
							{
							child.ReplaceNodes( noteElements );
							foundNotes = true;
							}
						else if( type == "control" )
							{
							child.ReplaceNodes( ccElements );
							foundControlChanges = true;
							}
						}
					}
				}
			

			if( foundNotes == false )
				{
				// create a 'note' toggle	
				XElement toggle = new XElement( "toggle" );
				toggle.Add( new XAttribute( "type", "note" ) );
				toggle.Add( new XAttribute( "state", "on" ) );
				toggle.Add( new XAttribute( "instance", instance ) );
				toggle.ReplaceNodes( noteElements);
				toggles.Add( toggle );
				}

			if( foundControlChanges == false )
				{
				// create a 'controlchange' toggle	
				XElement toggle = new XElement( "toggle" );
				toggle.Add( new XAttribute( "type", "control" ) );
				toggle.Add( new XAttribute( "state", "on" ) );
				toggle.Add( new XAttribute( "instance", instance ) );
				toggle.ReplaceNodes( ccElements);
				toggles.Add( toggle );
				}
			}





		// Serializing updated info to an XElement that represents the root surface element
		//--------------------------------------------------------------------
		private bool Serialize( string directory, string filename, string surfaceType, int instance )
			{
			string filepath = Path.Combine( directory, filename );
			bool wasFileEmpty = false;

			XElement doc = null;
			try
				{
				StreamReader reader = new StreamReader( filepath );
				string text = reader.ReadToEnd();
				reader.Close();
				doc = XElement.Parse( text );
				}
			catch
				{
				doc = GetDefaultConfig();
				wasFileEmpty = true;
				}

			if( doc == null )
				{
				return false;
				}

			try
				{
				XElement surface = null;
				IEnumerable<XElement> elements = doc.Elements( "surface" );
				foreach( XElement element in elements )
					{
					if( element.Attribute( "type" ).Value == surfaceType )
						{
						surface = element;
						break;
						}
					}

				if( wasFileEmpty == false && surface == null )
					{
					IEnumerable<XElement> eles = GetDefaultConfig().Elements( "surface" );
					foreach( XElement element in eles )
						{
						if( element.Attribute( "type" ).Value == surfaceType )
							{
							// Copying keeps the cached default's own surface element in place.
							surface = new XElement( element );
							doc.Add( surface );
							break;
							}
						}
					}

				if( surface != null )
					{
					Serialize( surface, surfaceType, instance );
					XmlWriterSettings settings = new XmlWriterSettings();
					// The file is written without an XML declaration line.
					settings.OmitXmlDeclaration = true;
					// Creating the writer overwrites the file; a missing directory throws and ends
					// in a false return.
					using( XmlWriter writer = XmlWriter.Create( filepath, settings ) )
						{
						doc.Save( writer );
						return true;
						}
					}
				}
			catch
				{
				}
			return false;
			}







		// Functions to convert between button params and the midi params that 
		// specify the control or notes and the midi params that specify the color.
		//--------------------------------------------------------------------
		private int NoteNumberToButtonIndex( int note )
			{
			const int rows = 9;
			int col = note / 16;
			int row = note % 16;

			if( col > 7 || row >= rows )
				return -1;

			return (col * rows) + row;
			}
		//--------------------------------------------------------------------
		private int ControlNumberToButtonIndex( int control )
			{
			// Control numbers 104 to 111 map to buttons 0 to 7, e.g. 106 gives 2.
			if( control >= 104 && control <= 111 )
				return control - 104;
			return -1;
			}
		//--------------------------------------------------------------------
		private sbyte ButtonIndexToNoteNumber( int index, string surfaceType )
			{
			// Surface types starting with the MK2 prefix, including its ID variant, use
			// (8-column)*10 + row + 1; others use column*16 + row. Example: index 0 gives 81 or 0,
			// index 71 (column 7, row 8) gives 19 or 120.
			const int rows = 9;
			int col = index / rows;
			int row = index % 9;

			if( col > 7 || row >= rows )
				return -1;
            if( surfaceType.StartsWith("Launchpad MK2") )
				{
				return (sbyte)( (( 8 - col) * 10) + row + 1);
				}
			else
				{
				return (sbyte)( ( col * 16 )  + row);
				}

			}
		//--------------------------------------------------------------------
		private sbyte ButtonIndexToControlNumber( int index )
			{
			// Indexes outside the control collection return -1, which Serialize uses to skip the
			// button.
			if( index < 0 || index >= m_ControlChangeButtonColorIndex.Count )
				return -1;
			return (sbyte)( 104 + index );
			}
		//--------------------------------------------------------------------
		private int GetColorIndexForMidiParam( sbyte param )
			{
			// Returns the first definition whose MidiParam matches, so with duplicate params the
			// earliest wins; -1 means no match. Only MidiParam is compared, never the MK2 value.
			if( m_colorDefinitions != null )
				{
				for( int i=0; i<m_colorDefinitions.Count; ++i )
					{
					if( m_colorDefinitions[ i ].MidiParam == param )
						{
						return i;
						}
					}
                }
			return -1;
            }
		//--------------------------------------------------------------------
		private sbyte GetMidiParamForColorIndex( int index, string surfaceType )
			{
			// -1 for an out-of-range index; MK2-prefixed surface types take the MK2 value, others
			// MidiParam.
			sbyte midiParam = -1;
			if( m_colorDefinitions != null && index >= 0 && index < m_colorDefinitions.Count )
				{
                if( surfaceType.StartsWith("Launchpad MK2") )
					midiParam = m_colorDefinitions[ index ].MK2;
				else
					midiParam = m_colorDefinitions[ index ].MidiParam;
				}
			return midiParam;
			}
#endregion MIDI_SERIALIZE_DESERIALIZE



		private void NotifyPropertyChanged( String info )
			{
			// With no subscribers the event is null, so it is raised only when someone listens.
			if( PropertyChanged != null )
				PropertyChanged( this, new System.ComponentModel.PropertyChangedEventArgs( info ) );
		    }
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        }



}

/*
 * Manages a fixed list of frame buffers numbered from 1 and the files shown in them. A pick in
 * SelectFile fires the framebuffer_add shortcut, and OnFBShortcutTrigger then writes a .lnkxml
 * link naming the file into the buffer's watch folder. An empty name or framebuffer_clear empties
 * that folder instead. Watcher reports come back through UpdateInput and InputLoaded with
 * zero-based indexes. LoadFile resolves links, reads playback mode through GetBufferInfo and sets
 * the display name; InputLoaded then starts DSK playback. LoadFile and GetBufferInfo share m_Path,
 * so the path must be set before the buffer info is read.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.FileBrowsers.FileBrowserHelper;
using Components.UI.Shortcuts;
using FrameWork.Versions.CLR;
using Framework.UI;

namespace Modules2.Replay.WPF
{
    public partial class FrameBuffers
    {
        /// <summary>
        /// The list index is BufferNumber minus 1, as the constructor builds it.
        /// </summary>
        private ObservableCollection<FrameBufferModel> m_FrameBuffers;
        /// <summary>
        /// The last resolved path. It is set in LoadFile, read by GetBufferInfo and cleared by
        /// Unload.
        /// </summary>
        private string m_Path;

        public FrameBuffers( int count )
        {
            m_FrameBuffers = new ObservableCollection<FrameBufferModel>();
            for ( int index = 0; index < count; index++ )
            {
                // A count of 3 gives buffers 1, 2 and 3 at indexes 0, 1 and 2.
                m_FrameBuffers.Add( new FrameBufferModel( index + 1 ) );
            }
        }

        /// <summary>
        /// A linear search by buffer number that returns null when none matches; each caller here
        /// checks for that.
        /// </summary>
        public FrameBufferModel GetCurrentFrameBuffer( int bufferNumber )
        {
            foreach ( FrameBufferModel model in m_FrameBuffers )
            {
                if ( model.BufferNumber == bufferNumber )
                    return model;
            }

            return null;
        }

        public ObservableCollection<FrameBufferModel> FrameBufferInputs
        {
            get { return m_FrameBuffers; }
        }

        /// <summary>
        /// The index is zero-based; an out-of-range value is ignored without error.
        /// </summary>
        public void UpdateInput( int index, string filename )
        {
            if ( m_FrameBuffers != null )
            {
                if ( index < 0 || index > m_FrameBuffers.Count - 1 )
                    return;

                if ( index < m_FrameBuffers.Count && m_FrameBuffers[index] != null )
                {
                    LoadFile( filename, index );
                }
            }
        }

        public void InputLoaded( int index, string filename )
        {
            if ( m_FrameBuffers != null )
            {
                if ( index < 0 || index > m_FrameBuffers.Count - 1 )
                    return;

                if ( index < m_FrameBuffers.Count )
                {
                    FrameBufferModel fbModel = m_FrameBuffers[index];
                    if ( fbModel != null )
                    {
                        // A buffer never marked loading, for example when no "loading" report came
                        // first, is loaded here so its name and playback mode are current.
                        if ( !fbModel.IsLoading )
                        {
                            UpdateInput( index, filename );
                        }

                        //image finished loading
                        fbModel.IsLoading = false;
                        // Playback starts after a finished load unless the buffer is single shot
                        // or the file name is empty.
                        if ( !fbModel.IsSingleShot && !string.IsNullOrEmpty( filename ) )
                            StartPlay( index );
                    }
                }
            }
        }

        public void LoadFile( string fileName, int index )
        {
            FrameBufferModel fbModel = m_FrameBuffers[index];
            // An empty name resets the path, so the display name and session entry below become
            // empty too, and the buffer is not marked loading.
            if ( string.IsNullOrEmpty( fileName ) )
            {
                m_Path = string.Empty;
                fbModel.IsLoading = false;
            }
            else
            {
                m_Path = fileName;
                fbModel.IsLoading = true;
            }

            string ext = Path.GetExtension( m_Path.ToLower() );
            // ".lnkxml" is tested before ".lnk" because it also contains "lnk". A .lnkxml resolves
            // to the file named in its filename attribute, or to an empty path if that can't be
            // read.
            if ( ext.Contains( "lnkxml" ) )
            {
                m_Path = GetLnkXmlTargetFile( m_Path );
            }
            else if ( ext.Contains( "lnk" ) )
            {
                m_Path = GetShortcutTargetFile( m_Path );
            }

            // This must follow the path resolution above, since it reads m_Path.
            GetBufferInfo( fbModel );

            // Uses the resolved target, so a link to "clips\intro.png" shows "intro".
            fbModel.DisplayName = Path.GetFileNameWithoutExtension( m_Path );

            // Stored under the zero-based index, so buffer 1 is saved as FrameBuffer_Names_0.
            SessionHandler.GetSessionHandler().SetAttribute( "display_name", m_FrameBuffers[index].DisplayName, string.Format( "FrameBuffer_Names_{0}", index ), false );
        }

        public void StartPlay( int index )
        {
            var app = Application.Current as App;
            if ( app == null )
                return;

            FrameBufferModel fbModel = m_FrameBuffers[index];
            if ( fbModel == null )
                return;

            // Nothing plays unless a DSK exists on the active output.
            var output = app.Model.GetOverlays().GetDSKOnOutput( app.Model.ActiveOutput );
            if ( output != null )
            {
                // Values are copied to locals before the call, and DSKBuffer receives the
                // zero-based buffer number.
                int number = fbModel.BufferNumber;
                bool isSingleShot = fbModel.IsSingleShot;
                Framework.UI.NetUtilities.InvokeIfNecessary( ( num, singleShot ) =>
                {
                    if ( app.Controller != null )
                    {
                        app.Controller.GetSwitcherConfig().DSKBuffer( num, singleShot );
                    }

                }, number - 1, isSingleShot );
            }
        }

        public void SelectFile( int bufferNumber )
        {
            FrameBufferModel model = GetCurrentFrameBuffer( bufferNumber );
            if ( model == null )
                return;

            // The browser opens over the main window with single selection, and the handler runs
            // when the user finishes.
            Window w = Application.Current.MainWindow;
            var fileBrowser = new XDFileBrowserController();
            fileBrowser.FileBrowserFinished += ( s, ee ) =>
            {
                if ( !string.IsNullOrEmpty( ee.Error ) )
                {
                    // Errors are reported but do not stop the handler; it still adds the file if
                    // exactly one asset came back.
                    NotificationSystem.Instance.AddMessage( "Unhandled Filebrowser Exception: " + ee.Error, PriorityLevel.VERY_IMPORTANT_INFORM );
                }

                if ( ee.ListOfAssets.Count() == 1 )
                {
                    // If the watch folder can't be created, the selection is dropped silently.
                    if ( !Directory.Exists( model.WatchFolder ) )
                    {
                        try
                        {
                            Directory.CreateDirectory( model.WatchFolder );
                        }
                        catch { return; }
                    }

                    ShortcutEventArgs e = new ShortcutEventArgs();
                    e.SetValue( "index", model.BufferNumber );
                    e.SetValue( "filename", ee.ListOfAssets.FirstOrDefault().Filename );
                    // Adding goes through the shortcut rather than calling AddFile, so it takes
                    // the same path as any other framebuffer_add trigger, including the .cgxml
                    // filter in OnFBShortcutTrigger.
                    Shortcuts.GetShortcuts().TriggerShortcut( "framebuffer_add", e );
                }
            };

            // Buffers that support animation browse a category that includes animations; others
            // browse video and images only.
            if ( model.SupportsAnimation )
            {
                fileBrowser.OpenFileBrowser( w, SelectionMode.Single, Components.UI.Config.DirectoryProperties.ShortcutType.eMAIN_DATA_VIDEO_AND_IMAGE_ANIMATION, Components.UI.Config.DirectoryProperties.ShortcutType.eMAIN_DATA_VIDEO_AND_IMAGE_ANIMATION );
            }
            else
            {
                fileBrowser.OpenFileBrowser( w, SelectionMode.Single, Components.UI.Config.DirectoryProperties.ShortcutType.eMAIN_DATA_VIDEO_AND_IMAGE, Components.UI.Config.DirectoryProperties.ShortcutType.eMAIN_DATA_VIDEO_AND_IMAGE );
            }
        }

        public void AttachToShortcuts()
        {
            // This must be called for the add and clear shortcuts to have any effect. Both go to
            // one handler that switches on the shortcut name.
            Shortcuts.GetShortcuts().AttachToShortcut( "framebuffer_add", OnFBShortcutTrigger );
            Shortcuts.GetShortcuts().AttachToShortcut( "framebuffer_clear", OnFBShortcutTrigger );
        }

        private void AddFile( string filename, int bufferNumber )
        {
            FrameBufferModel model = GetCurrentFrameBuffer( bufferNumber );
            if ( model == null )
                return;
            // An empty name clears the buffer folder instead of writing a link.
            if ( string.IsNullOrEmpty( filename ) )
            {
                CleanFolder( bufferNumber );
                return;
            }

            // Buffer 2 writes "BUFFER 2\BUFFER 2.lnkxml" under its watch folder, the same folder
            // CleanFolder empties.
            string path = Path.Combine( model.WatchFolder, "BUFFER " + model.BufferNumber.ToString() + "\\BUFFER " + model.BufferNumber.ToString() + ".lnkxml" );
            XElement lnkXml = new XElement( "lnkxml", new XAttribute( "filename", string.IsNullOrEmpty( filename ) ? string.Empty : filename ) );

            // Makes up to 200 tries 10 ms apart, about two seconds, since the save can throw while
            // the file is in use. Exceptions are swallowed, and the method returns quietly if
            // every try fails.
            for ( int i = 0; i < 200; i++ )
            {
                try
                {
                    string ext = Path.GetExtension( filename );
                    // For a file whose extension is neither .cgxml nor .livegfx, an existing link
                    // already naming the same file is left alone. Those two extensions, and names
                    // without an extension, are always rewritten.
                    if ( !string.IsNullOrEmpty( ext ) && !ext.ToLower().Contains( "cgxml" ) && !ext.ToLower().Contains( "livegfx" ) )
                    {
                        if ( File.Exists( path ) && GetLnkXmlTargetFile( path ) == filename )
                            break;
                    }
                    lnkXml.Save( path );
                    break;
                }
                catch { }
                Thread.Sleep( 10 );
            }
        }

        private void CleanFolder( int bufferNumber )
        {
            FrameBufferModel model = GetCurrentFrameBuffer( bufferNumber );
            if ( model == null )
                return;

            // Deletion is queued on the application dispatcher at Send priority, so it runs after
            // this method returns.
            Application.Current.Dispatcher.BeginInvoke( DispatcherPriority.Send, (System.Action) ( () =>
            {
                string directoryToClean = Path.Combine( model.WatchFolder, "BUFFER " + model.BufferNumber );
                DirectoryInfo info = new DirectoryInfo( directoryToClean );
                if ( info.Exists )
                {
                    // Only files directly in the buffer folder are deleted. Each delete gets up to
                    // 200 tries 10 ms apart, and a file that still fails after that is left in
                    // place.
                    foreach ( FileInfo i in info.GetFiles() )
                    {
                        string fullFile = Path.Combine( directoryToClean, i.Name );
                        for ( int iter = 0; iter < 200; iter++ )
                        {
                            try
                            {
                                File.Delete( fullFile );
                                break;
                            }
                            catch { }
                            Thread.Sleep( 10 );
                        }
                    }
                }
            } ) );
        }

        /// <summary>
        /// Returns the filename attribute of a .lnkxml file. It returns an empty string when the
        /// file is missing, has no such attribute, or still fails to load after 200 tries 10 ms
        /// apart.
        /// </summary>
        private string GetLnkXmlTargetFile( string lnkxml )
        {
            if ( string.IsNullOrEmpty( lnkxml ) || !File.Exists( lnkxml ) )
                return string.Empty;

            for ( int i = 0; i < 200; i++ )
            {
                try
                {
                    XElement xelement = XElement.Load( lnkxml );
                    if ( xelement.Attribute( "filename" ) != null )
                    {
                        return xelement.Attribute( "filename" ).Value;
                    }
                    break;
                }
                catch { }

                Thread.Sleep( 10 );
            }

            return string.Empty;
        }

        private void GetBufferInfo( FrameBufferModel model )
        {
            // Reads m_Path, so LoadFile must set it first.
            bool isAnimation = model.SupportsAnimation;
            bool isSingleShot = false;
            if ( !string.IsNullOrEmpty( m_Path ) && File.Exists( m_Path ) )
            {
                string path = m_Path;
                if ( Path.GetExtension( path.ToLower() ).Contains( "animbuf" ) )
                {
                    // An animation file in a buffer that does not support animation is cleared
                    // through the framebuffer_clear shortcut. The early return leaves IsSingleShot
                    // unchanged.
                    if ( !isAnimation )
                    {
                        ShortcutEventArgs e = new ShortcutEventArgs();
                        e.SetValue( "index", model.BufferNumber );
                        Shortcuts.GetShortcuts().TriggerShortcut( "framebuffer_clear", e );
                        return;
                    }

                    try
                    {
                        XElement xelement = XElement.Load( path );
                        if ( xelement.Element( "info" ) != null && xelement.Element( "info" ).HasAttributes )
                        {
                            XElement xinfo = xelement.Element( "info" );
                            if ( xinfo.Attribute( "playback_mode" ) != null && !string.IsNullOrEmpty( xinfo.Attribute( "playback_mode" ).Value ) )
                            {
                                // Any playback_mode containing "single", in any case, makes the
                                // buffer single shot. A file that fails to parse counts as not
                                // single shot.
                                isSingleShot = xinfo.Attribute( "playback_mode" ).Value.ToLower().Contains( "single" );
                            }
                        }
                    }
                    catch { }
                }
            }

            // IsSingleShot follows the file loaded now: only an animation buffer whose playback
            // mode names single shot sets it, so a file loaded after one is not left single shot.
            model.IsSingleShot = isSingleShot;
        }

        /// <summary>
        /// Clears the name and path at once; the files are deleted later on the dispatcher through
        /// CleanFolder.
        /// </summary>
        private void Unload( int bufferNumber )
        {
            FrameBufferModel model = GetCurrentFrameBuffer( bufferNumber );
            if ( model == null )
                return;

            m_Path = string.Empty;
            model.DisplayName = string.Empty;
            CleanFolder( bufferNumber );
        }

        private void OnFBShortcutTrigger( object sender, ShortcutEventArgs e )
        {
            // The index value is the one-based buffer number; a missing value or one below 1 is
            // ignored.
            int bufferNumber = e.HasValue( "index" ) ? (int) e.GetValue( "index" ) : -1;
            if ( bufferNumber < 1 )
                return;

            switch ( e.ShortcutName )
            {
                case "framebuffer_add":
                    {
                        string value = e.HasValue( "filename" ) ? (string) e.GetValue( "filename" ) : string.Empty;
                        // An empty filename clears the buffer through AddFile. A non-empty one is
                        // skipped when its extension contains "cgxml".
                        if ( string.IsNullOrEmpty( value ) )
                        {
                            AddFile( value, bufferNumber );
                        }
                        else
                        {
                            string ext = Path.GetExtension( value );
                            if ( string.IsNullOrEmpty( ext ) || !ext.ToLower().Contains( "cgxml" ) )
                            {
                                AddFile( value, bufferNumber );
                            }
                        }
                    }
                    break;
                case "framebuffer_clear":
                    Unload( bufferNumber );
                    break;
            }
        }
    }
}

/*
 * Deletes and renames the files selected in the browser's expander list boxes, and keeps each
 * file's companions in step: a PNG icon, a per-type directory and, for .mov files, files sharing
 * the full name as a prefix. DeleteFiles asks for confirmation, and its Delete button runs
 * RemoveLBSelectedItems. That method deletes files from disk, then removes from the list-box
 * sources and lookup tables only the entries whose deletion worked. The context-menu RenameFile
 * opens a text popup, and when it closes with Enter held it renames each selected item through
 * RenameFile(string, string). Both paths recompute Ok_Button's enabled state at Background
 * priority afterwards. The rest handles wheel scrolling, resize messages, repainting and resetting
 * the cursor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using static Components.UI.Config.DirectoryProperties;
using System.Windows.Markup;
using System.Windows.Shapes;
using Microsoft.Win32;
using Button = System.Windows.Controls.Button;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using Orientation = System.Windows.Controls.Orientation;
using Point = System.Windows.Point;
using TextBox = System.Windows.Controls.TextBox;
using Path = System.IO.Path;
using Components.UI.Controls;
using Components.UI.Styles;
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using Framework.UI.Video;
using System.Collections.Concurrent;
using ConcurrentCollections;
using System.Drawing;



namespace Components.UI.FileBrowsers
{
    public partial class FileBrowser : ModalWindow, IDisposable, IComponentConnector,IStyleConnector
        {
            /// <summary>
            /// Handler for the delete command. It builds and shows a modal confirmation dialog, and
            /// nothing is deleted unless the dialog's Delete button is clicked.
            /// </summary>
            private void DeleteFiles ( object sender , System.Windows.RoutedEventArgs e )
            {
                // Set before the dialog opens; this method never resets it.
                _ignoreEnter = true;

                CustomizableDialog dialogWindow = new CustomizableDialog
                                                      {
                                                          Focusable = true
                                                      };
                dialogWindow.Alert_Stack.Visibility = Visibility.Visible;
                dialogWindow.Dialog_Alert1.Text     = LocalizedString.GetStringResource ( "YouCannotUndoThisOperationPeriod" ) ;
                // The count shown is the total of selected items over all expanders, so 2 selected
                // in one and 3 in another gives 5. Each expander's Content is cast straight to
                // ListBox, so an expander holding anything else throws here.
                dialogWindow.Dialog_Alert2.Text = string.Format ( System.Globalization.CultureInfo.CurrentCulture ,
                                                                  LocalizedString.GetStringResource ( "AreYouSureYouWantToDeleteTheseOparenCparenFiles" ) ,
                                                                  _listOfExpanders.Sum ( ex => ( ( ListBox ) ex.Content ).SelectedItems.Count ) ) ;
                dialogWindow.Dialog_Title.Content    = LocalizedString.GetStringResource ( "DeleteFileOparenSCparen" ) ;
                dialogWindow.SizeToContent           = SizeToContent.Height;
                dialogWindow.Dialog_Message.Visibility = Visibility.Collapsed;
                dialogWindow.Button_1.Content        = LocalizedString.GetStringResource ( "Cancel" ) ;
                dialogWindow.Button_2.Content        = LocalizedString.GetStringResource ( "Delete" ) ;
                // Delete is the default button and Cancel is the cancel button, so Enter confirms
                // and Escape closes without deleting.
                dialogWindow.Button_2.IsDefault      = true;
                dialogWindow.Button_1.IsCancel       = true;
                dialogWindow.Width                   = 325;
                dialogWindow.Height                  = 150;
                dialogWindow.Owner                   = this;
                dialogWindow.WindowStartupLocation   = WindowStartupLocation.CenterOwner;
                DisplayMode dm                       = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                // Caps the dialog at 70% of the primary display's height; for a 1080-pixel display
                // that is 756.
                dialogWindow.MaxHeight               = dm.Height - (dm.Height * 0.30);
                
                // The deletion runs inside the click handler, synchronously, before the dialog is
                // closed.
                dialogWindow.Button_2.Click += ( zender , ee ) =>
                                               {
                                                   // All deletion and list updating happens here; this
                                                   // handler only deals with the button state and
                                                   // closing the dialog.
                                                   RemoveLBSelectedItems ( );

                                                   // Queued at Background priority so it runs after
                                                   // pending selection and layout updates from the
                                                   // removal. OK stays enabled only while some list box
                                                   // still has a selection.
                                                   Ok_Button.Dispatcher.BeginInvoke ( DispatcherPriority.Background , ( ) =>
                                                                                          {
                                                                                              if ( ( _listOfExpanders != null )
                                                                                                   && ( _listOfExpanders.Count ( ) > 0 ) )
                                                                                                  Ok_Button.IsEnabled = _listOfExpanders.Any ( ex =>
                                                                                                                                              {
                                                                                                                                                  ListBox i = ex.Content as ListBox;

                                                                                                                                                  // i comes from an as-cast, so an expander whose
                                                                                                                                                  // Content is not a ListBox would fail here on a null
                                                                                                                                                  // reference.
                                                                                                                                                  return ( ( i.SelectedItems != null ) && ( i.SelectedItems.Count != 0 ) );
                                                                                                                                              } );
                                                                                          } ) ;
                                                   // Marks the click handled, then walks up to the
                                                   // hosting Window and closes it by setting
                                                   // DialogResult to true.
                                                   ee.Handled = true;
                                                   ( ( FrameworkElement ) zender ).FindSpecificParentOrTemplatedParentAndDoAction<Window> ( window =>
                                                                                                                 {
                                                                                                                     // If the result is already true the window is
                                                                                                                     // closing, so it is not set again.
                                                                                                                     if ( ( window.DialogResult.HasValue
                                                                                                                            && window.DialogResult.Value ) )
                                                                                                                         return;

                                                                                                                     // Any exception from setting DialogResult is
                                                                                                                     // swallowed; setting it on a window not shown with
                                                                                                                     // ShowDialog throws InvalidOperationException.
                                                                                                                     try
                                                                                                                     {
                                                                                                                         window.DialogResult = true;
                                                                                                                     }
                                                                                                                     catch ( Exception )
                                                                                                                     {
                                                                                                                     }
                                                                                                                 } ) ;
                                               } ;
                // Blocks until the dialog closes, so the deletion has finished by the time
                // DeleteFiles returns.
                dialogWindow.ShowDialog ( ) ;
            }



            /// <summary>
            /// Deletes every selected file and its companions from disk, then updates the UI only
            /// for files actually deleted. Files that could not be deleted stay in their lists.
            /// Afterwards every selection and both work lists are cleared.
            /// </summary>
            private void RemoveLBSelectedItems ( )
            {
                bool ShouldClearControls   = false;
                // Computed before anything is removed, because removal changes the counts. It is
                // true when every list box has all its items selected. An empty list box counts as
                // fully selected (0 == 0), and an empty _listOfExpanders also gives true.
                ShouldClearControls = _listOfExpanders.TrueForAll(ex => 
                        (((ListBox)ex.Content).Items.Count == ((ListBox)ex.Content).SelectedItems.Count) );

                // Only list boxes with at least one selected item are visited.
                var listBoxes = _listOfExpanders.Where ( ex => ( ( ListBox )ex.Content ).SelectedItems.Count > 0 )
                                                .Select ( Ex => Ex.Content as ListBox ).ToList ( ) ;

                // All with a lambda that always returns true is used only to visit every selected
                // item, adding its Filename to _listOfDeletedFiles.
                listBoxes.ForEach ( ss => ss.SelectedItems.Cast < FileIconSource > ( ).All ( listboxitems =>
                                                                                                {
                                                                                                    _listOfDeletedFiles.Add ( listboxitems.Filename );

                                                                                                    return true;
                                                                                                } ) );
                listBoxes.Clear ( ) ;
                listBoxes       = null;

                // Tracks successful deletions, so that failures can be told apart later and left
                // in the UI.
                List<string> ListOfFilesThatWereActuallyDeleted = new List<string>();

                // Each file is handled on its own. An exception anywhere in this lambda is
                // swallowed by the outer catch, and that file is not recorded as deleted.
                _listOfDeletedFiles.ForEach(deletedFile => 
                {
                    try
                    {
                        // Missing or read-only files are skipped silently. They never reach
                        // ListOfFilesThatWereActuallyDeleted, so they stay in the list.
                        if ( File.Exists ( deletedFile ) && ( ( File.GetAttributes ( deletedFile ) & FileAttributes.ReadOnly ) != FileAttributes.ReadOnly  )  )
                        {
                            // The path is lower-cased before taking the extension, so "Clip.MOV"
                            // gives ".mov" and the comparisons below ignore case.
                            string Ext = Path.GetExtension(deletedFile.ToLower());
                            if ( Ext.Equals (".mov" , StringComparison.InvariantCulture) )
                            {
                                string path      = Path.GetDirectoryName(deletedFile);
                                string Filename  = Path.GetFileName(deletedFile);
                                // The pattern uses the file name with its extension, so for
                                // clip.mov it is "clip.mov.*". Each file found is deleted, and a
                                // failure on any one is ignored.
                                IEnumerable<string> filesEnum = Directory.EnumerateFiles(path, $"{Filename}.*");
                                foreach ( string files in filesEnum )
                                {
                                    try
                                    {
                                        File.Delete ( files );
                                    }
                                    catch ( Exception ) { }
                                }
                                // If the .mov file itself is still there, the lambda returns
                                // early. The file is then not counted as deleted, and its PNG and
                                // directory cleanup is skipped.
                                if ( File.Exists ( deletedFile ) )
                                    return;
                            }
                            else
                            {
                                // A failure here throws to the outer catch, so the file is neither
                                // counted nor cleaned up.
                                File.Delete ( deletedFile );
                            }
                           
                            ListOfFilesThatWereActuallyDeleted.Add ( deletedFile ) ;
                            
                            // Companion cleanup looks for a FileType whose suffix equals the
                            // lower-cased extension including its dot, for example ".avi".
                            if ( ( ListFileType != null )
                                 && ( ListFileType.Count > 0 ) )
                                foreach (FileType fileType in ListFileType)
                                {
                                    if ((fileType != null) && fileType.suffix == Ext)
                                    {
                                        // The icon sits beside the file with the extension
                                        // swapped: C:\v\clip.avi has the icon C:\v\clip.png. A
                                        // failure to delete it is ignored.
                                        if (fileType.pngicon && File.Exists(Path.ChangeExtension(deletedFile, ".png")))
                                        {
                                            try
                                            {
                                                File.Delete ( Path.ChangeExtension ( deletedFile , ".png" ) ) ;
                                            }
                                            catch ( Exception ) { }
                                        }
                                        // Every branch after the suffix match ends in break, so
                                        // only the first matching FileType is ever acted on.
                                        if (string.IsNullOrEmpty(fileType.directoryname)) break;
                                        string fnwoe = Path.GetFileNameWithoutExtension(deletedFile);
                                        string dn = Path.GetDirectoryName(deletedFile) + "\\";
                                        // "#basename#" in the template is replaced by the name
                                        // without its extension. With template "#basename#_data"
                                        // and file C:\v\clip.avi, the directory is C:\v\clip_data.
                                        string fullDir = dn + fileType.directoryname.Replace("#basename#", fnwoe);
                                        if (!Directory.Exists(fullDir)) break;

                                        try
                                        {
                                            // Deletes the directory recursively with everything in
                                            // it.
                                            Directory.Delete(fullDir, true);
                                            break;
                                        }
                                        catch { break; }
                                    }
                                }
                        }

                    }
                    catch (Exception) {}
                });

                // Files that were queued but not deleted. Their list-box entries are kept below.
                var listOfStringsNotInTheFilesDeletedList = _listOfDeletedFiles.Except(ListOfFilesThatWereActuallyDeleted).ToList ( ) ;
                
                // The list boxes are queried again. Deleting files on disk does not change the
                // selections, so the same list boxes are found.
                var listBoxItems = _listOfExpanders.Where ( ex => ( ( ListBox )ex.Content ).SelectedItems.Count > 0 )
                                                .Select ( Ex => Ex.Content as ListBox ).ToList ( ) ;

                for ( int i = 0 ; i < listBoxItems.Count ; i++ )
                {
                    // The selection is copied to a list first, because removing items from the
                    // ItemsSource changes SelectedItems during the loop.
                    List<FileIconSource> deletedFileIconSource = listBoxItems[i].SelectedItems.Cast < FileIconSource > ( ).ToList ( ) ;
                    // Obtained with an as-cast. ItemsSource is expected to be a
                    // ThreadSafeObservableCollection of FileIconSource; any other type gives null
                    // here.
                    var ListBoxItemsSource = listBoxItems[i].ItemsSource as ThreadSafeObservableCollection < FileIconSource > ;
                    foreach ( FileIconSource itemFileIconSource in deletedFileIconSource )
                    {
                        // Entries are matched by full Filename against the files that failed.
                        if ( listOfStringsNotInTheFilesDeletedList.Any ( filepath => filepath.Equals ( itemFileIconSource.Filename ) ) )
                        {
                            //The file was not deleted. DO NOT FUCK WITH IT.
                            continue ;
                        }
                        
                        // A disposed collection is left alone, but the lookup cleanup below still
                        // runs for the item.
                        if(!ListBoxItemsSource.IsDisposed)
                            ListBoxItemsSource.Remove ( itemFileIconSource ) ;
                        
                        string lmotherCategoryPath = Path.GetDirectoryName ( itemFileIconSource.Filename ) ;
                        // The file's parent folder counts as a capture directory when its name
                        // equals _capture.
                        bool isCaptureDirectory  = Path.GetFileName ( lmotherCategoryPath ).Equals ( _capture ) ;
                        // Builds a key suffix of a space plus the lower-case drive letter, so a
                        // file on D:\ gives " d". The per-expander dictionary is tried with this
                        // suffix first.
                        string pathSuffix = " " + Path.GetPathRoot(itemFileIconSource.Filename)[0].ToString().ToLower();

                        // Both checks need a separator on each side, so Stills and Capture must be
                        // inner segments. For D:\Proj\Capture\Stills\Sub\a.jpg the parent
                        // D:\Proj\Capture\Stills\Sub matches and is moved up to
                        // D:\Proj\Capture\Stills before the capture test is repeated.
                        if ( lmotherCategoryPath.Contains ( Path.DirectorySeparatorChar + "Stills" + Path.DirectorySeparatorChar )
                             && lmotherCategoryPath.Contains ( Path.DirectorySeparatorChar + "Capture" + Path.DirectorySeparatorChar ) )
                        {
                            lmotherCategoryPath    = Path.GetDirectoryName ( lmotherCategoryPath ) ;
                            isCaptureDirectory   = Path.GetFileName ( lmotherCategoryPath ).Equals ( _capture ) ;
                        }
                        
                        // The cached file tables are updated only for capture directories, and
                        // only when the lookup has an entry for the current location.
                        if ( ( lmotherCategoryPath.IsNOTNullOrEmptyOrEmptySpace ( ) )
                             && isCaptureDirectory
                             && ( LookUpMotherListBySideBarItemPath != null )
								&& LookUpMotherListBySideBarItemPath.Contains(m_CurrentLocationPath))
                        {
                            // Picks the cached entry for CurrentCategory; if there is none,
                            // nothing more is done for this item.
                            CatTVINameFilesPerExpander lmotherCatTVIFilesList = LookUpMotherListBySideBarItemPath[m_CurrentLocationPath].FirstOrDefault ( CCC => CCC.TheCat == CurrentCategory ) ;
                            if ( ( lmotherCatTVIFilesList != null )
                                 && ( lmotherCatTVIFilesList.TheFilesPerExpander != null ) )
	                            {
	                                ConcurrentDictionary < string , HashSet < string > > lmotherFilesPerExpanderForCategory = lmotherCatTVIFilesList.TheFilesPerExpander;
	                                // The drive-suffixed key is tried first, for example
	                                // "D:\Proj\Capture d".
	                                if ( lmotherFilesPerExpanderForCategory.TryGetValue ( lmotherCategoryPath + pathSuffix , out HashSet < string > thefileList )
	                                     && ( thefileList.Any  ( filePath => filePath.Equals ( itemFileIconSource.Filename ) ) ) )
	                                    {
		                                    // The matching recording entry is removed from the
		                                    // grab lists only if the name was actually removed
		                                    // from the set.
		                                    if ( lmotherFilesPerExpanderForCategory [ lmotherCategoryPath + pathSuffix ].Remove ( itemFileIconSource.Filename ) )
		                                    {
			                                    FileIconSource iconFound = null ;
			                                    if ( _listOfRecordingsGrabWBUSL != null )
			                                    {
				                                    // OfType skips anything in
				                                    // _listOfRecordingsGrabWBUSL that is not a
				                                    // ThreadSafeObservableCollection of FileIconSource.
				                                    _listOfRecordingsGrabWBUSL.OfType < ThreadSafeObservableCollection < FileIconSource >> ( )
				                                                              .ForEach ( WBUSL =>
				                                                                         {
					                                                                         if ( ! WBUSL.IsDisposed )
					                                                                         {
						                                                                         // Any sets iconFound to each element it visits and
						                                                                         // stops at the first match. When Any returns true,
						                                                                         // iconFound holds the matching element, and that
						                                                                         // element is what gets removed.
						                                                                         if ( WBUSL.Any ( WBUS =>
						                                                                                          {
							                                                                                          iconFound = WBUS ;
							                                                                                          return WBUS.Filename.Equals ( itemFileIconSource.Filename ) ;
						                                                                                          } ) )
							                                                                         WBUSL.Remove  ( iconFound ) ;
					                                                                         }
				                                                                         } ) ;
			                                    }
		                                    }
	                                    }
	                                else if ( ( lmotherFilesPerExpanderForCategory.TryGetValue ( lmotherCategoryPath , out HashSet < string > theFileList )
	                                            && ( theFileList.Any ( filePath => filePath.Equals ( itemFileIconSource.Filename ) ) ) )
	                                          )
	                                    {
		                                    // Fallback when the drive-suffixed key is absent or
		                                    // lacks the file: the same removal is done under the
		                                    // plain directory key, for example "D:\Proj\Capture".
		                                    if ( lmotherFilesPerExpanderForCategory [ lmotherCategoryPath ].Remove ( itemFileIconSource.Filename ) )
		                                    {
			                                    FileIconSource iconFound = null ;
			                                    if ( _listOfRecordingsGrabWBUSL != null )
			                                    {
				                                    _listOfRecordingsGrabWBUSL.OfType < ThreadSafeObservableCollection < FileIconSource >> ( )
				                                                              .ForEach ( WBUSL =>
				                                                                         {
					                                                                         if ( ! WBUSL.IsDisposed )
					                                                                         {
						                                                                         // The same Any-with-side-effect search as above:
						                                                                         // iconFound ends on the matching element when a
						                                                                         // match exists.
						                                                                         if ( WBUSL.Any ( WBUS =>
						                                                                                          {
							                                                                                          iconFound = WBUS ;
							                                                                                          return WBUS.Filename.Equals ( itemFileIconSource.Filename ) ;
						                                                                                          } ) )
							                                                                         WBUSL.Remove  ( iconFound ) ;
					                                                                         }
				                                                                         } ) ;
			                                    }
		                                    }
	                                    }
                            }
                        }
                    }
                    // Clears the selection in every list box that had one, including the entries
                    // kept because their deletion failed.
                    listBoxItems[i].SelectedItem   = null;
                }

                listBoxItems.Clear ( ) ;
                listBoxItems       = null;

                // Both lists are emptied so the next delete starts fresh.
                _listOfDeletedFiles.Clear ( ) ;
                _listOfSelectedItems.Clear ( ) ;

                // Resets the controls only when every item had been selected before deletion,
                // using the value captured at the start.
                if ( ShouldClearControls )
                    ClearControls ( true , true ) ;
            }


            /// <summary>
            /// Renames a file to a new full path, then moves its PNG icon and per-type directory
            /// along with it. It returns false only for empty arguments or when moving the main
            /// file fails. Failures moving companions are ignored, and true is still returned.
            /// </summary>
            private bool RenameFile ( string strFilePath , string strNewFileName )
            {
                if ( ( string.IsNullOrEmpty ( strFilePath ) ) || ( string.IsNullOrEmpty ( strNewFileName ) ) )
                    return false;

                try
                {
                    FileInfo _fileInfo = new FileInfo(strFilePath);
                    // strNewFileName must be a full path. MoveTo throws when the destination
                    // already exists, and that yields false.
                    _fileInfo.MoveTo ( strNewFileName );
                }
                catch ( Exception ) {
                    return false;
                }

                if ( ( ListFileType != null ) && ( ListFileType.Count > 0 ) )
                    {
	                    // Companions are found from the old path's lower-cased extension, so the
	                    // renamed file is expected to keep the same extension.
	                    string Ext = Path.GetExtension(strFilePath.ToLower());
                        foreach (FileType fileType in ListFileType)
                        {
                            if ((fileType == null) || (fileType.suffix != Ext)) continue;
	                            // The icon is moved only if one exists beside the old file, so
	                            // C:\v\a.png becomes C:\v\b.png when renaming a.avi to b.avi.
	                            if (fileType.pngicon && File.Exists(Path.ChangeExtension(strFilePath, ".png")))
	                            {
		                            try
		                            {
			                            File.Move ( Path.ChangeExtension ( strFilePath , ".png" ) , Path.ChangeExtension  ( strNewFileName , ".png" ) ) ;
		                            }
		                            catch { }
	                            }
	                            // As in deletion, the first FileType with a matching suffix ends
	                            // the loop whatever happens.
	                            if (string.IsNullOrEmpty(fileType.directoryname)) break;
	                            string   oldFileNameWoExt       = Path.GetFileNameWithoutExtension(strFilePath);
	                            string   sourceDir              = Path.GetDirectoryName(strFilePath) + "\\";
	                            // Both directories sit in the old file's folder. With template
	                            // "#basename#_data", renaming C:\v\a.avi to C:\v\b.avi moves
	                            // C:\v\a_data to C:\v\b_data.
	                            string   oldFullDir             = sourceDir + fileType.directoryname.Replace("#basename#", oldFileNameWoExt );
	                            string   newFileNameWoExt       = Path.GetFileNameWithoutExtension ( strNewFileName );
	                            string   newFullDir             = sourceDir +    fileType.directoryname.Replace ( "#basename#" , newFileNameWoExt );
	                            if (!Directory.Exists(oldFullDir)) break;
	                            try
	                            {
		                            // A failure here, such as the new directory already existing,
		                            // is swallowed.
		                            Directory.Move ( oldFullDir , newFullDir ) ;
	                                        break;
	                            }
	                            catch { break; }
                        }
                    }

                return true;
            }


            
            /// <summary>
            /// Walks obj's visual subtree depth-first, passing depth + 1 to each child.
            /// </summary>
            private void PrintVisualTree(int depth, DependencyObject obj)
            {
                for ( int i = 0 ; i < VisualTreeHelper.GetChildrenCount ( obj ) ; i++ )
                {
                    PrintVisualTree(depth + 1, VisualTreeHelper.GetChild(obj,i));
                }
            }
            
            
            /// <summary>
            /// Context-menu handler that starts an inline rename. It finds the item's StackPanel
            /// and TextBlock, opens a TextBoxPopup over it, and does the renaming when the popup
            /// closes.
            /// </summary>
            private void RenameFile ( object sender, RoutedEventArgs e)
            {
                TextBlock tblk   = null;
                StackPanel stack = null;

                ( ( MenuItem ) sender ).FindSpecificParentOrTemplatedParentAndDoAction < System.Windows.Controls.Primitives.Popup > ( pop =>
                                                                                                                     {
                                                                                                                         // The menu's Popup is placed on the item's
                                                                                                                         // StackPanel. Each TextBlock found overwrites tblk,
                                                                                                                         // so the last one visited is used.
                                                                                                                         stack = pop.PlacementTarget as System.Windows.Controls.StackPanel;
                                                                                                                         if ( stack is not null )
                                                                                                                             stack.FindAllCntrlsOfTypeTAndDoAction < TextBlock > ( tb => tblk = tb ) ;
                                                                                                                     } ) ;

                // Without both the panel and its text block there is nothing to anchor the popup
                // to, so the handler does nothing.
                if ( ( tblk is null ) || ( stack is null ) ) return;

                _ignoreEnter    = true;
                
                TextBoxPopup tbpp = new TextBoxPopup();

                // The characters not allowed in a file name, with '/' added, are passed to the
                // text box to be blocked.
                List<char> invchrs = Path.GetInvalidFileNameChars().ToList();
                invchrs.Add('/');

                // Sets InvalidChars through InvokeIfNecessary so the text box is touched on its
                // own thread.
                NetUtilities.InvokeIfNecessary(() => { tbpp.txtbx.InvalidChars = new string ( invchrs.ToArray ( ) ) ; });

                // The text box starts with the current name without its extension; the extension
                // is added back per file when renaming.
                tbpp.txtbx.Text  = Path.GetFileNameWithoutExtension ( tblk.Text ) ;
                Popup  _Popup           = new Popup();
                // The popup is stored in the Tag of the TextBoxPopup.
                tbpp.Tag                = _Popup;

                _Popup.PlacementTarget  = stack;
                _Popup.Child            = tbpp;
                _Popup.Placement        = PlacementMode.Center;
                _Popup.AllowsTransparency = true;
                _Popup.PopupAnimation   = PopupAnimation.Scroll;
                // StaysOpen is false, so clicking outside closes the popup, and the Closed
                // handlers below decide whether that means a rename.
                _Popup.StaysOpen        = false;
                _Popup.IsOpen           = true;

                // Two Closed handlers are attached. This one always brings the main window back to
                // the front, on the application dispatcher.
                _Popup.Closed +=  ( ss, ee ) =>
                                {
                                    Application.Current.Dispatcher.Invoke ( ( ) =>
                                                                            {
	                                                                            Application.Current.MainWindow.Activate ( ) ;
                                                                            } ) ;
                                } ;

	            _Popup.Closed += ( zender , ee ) =>
		                             {
			                             // A rename happens only if Enter is held down at the
			                             // moment the popup closes. Closing it by clicking away
			                             // discards the typed text.
			                             if ( System.Windows.Input.Keyboard.IsKeyDown ( System.Windows.Input.Key.Enter ) )
			                             {
				                             string txt  = ( ( ( Popup ) zender ).Child as TextBoxPopup ).txtbx.Text;
				                             // Empty text cancels the rename.
				                             if ( string.IsNullOrEmpty ( txt ) )
					                             return;

				                             IEnumerable < ListBox > listBoxes = _listOfExpanders.Where ( ex => ( ( ListBox )ex.Content ).SelectedItems.Count > 0 )
				                                                                                 .Select   ( Ex => Ex.Content as ListBox );

				                             List < ListBox > lbList = listBoxes.ToList ( ) ;

				                             int fileCount = 1;
                                             bool originalHasNotChanged = false;
				                             bool staysOpen = false;
				                             // A single file gets exactly the typed name. Several
				                             // selected files are numbered instead, for example
				                             // "trip(1).avi".
				                             bool isSingleFile = lbList.Count == 1 && lbList.ElementAt ( 0 ).SelectedItems.Count == 1;
				                             StringBuilder sbFileName    = new StringBuilder(200);
				                             StringBuilder sbNewFileName = new StringBuilder(200);

				                             // Selected items are grouped by extension, and the
				                             // groups are processed in order of extension.
				                             Func<string , string> grpBy = uri => Path.GetExtension ( uri ) ;

				                             foreach ( ListBox _listBox in lbList )
				                             {
				                                       foreach ( IGrouping<string, FileIconSource> wbusGroup in _listBox.SelectedItems.Cast < FileIconSource >
				                                                                                                                   ( )
				                                                                                                                   .GroupBy ( item => grpBy ( item.Filename ) )
				                                                                                                                   .OrderBy ( grp => grp.Key ) )
				                                       {
				                                                     // Within a group, the item whose full path equals
				                                                     // tblk.Tag (the clicked item) comes first.
				                                                     foreach ( FileIconSource wbus in wbusGroup.ToList ( )
				                                                                                  .OrderBy ( item => item.Filename
				                                                                                                         .Equals ( ( string )
				                                                                                                                    tblk.Tag )
				                                                                                                                 ? 1 : 2 ) )
				                                                     {
					                                                     // Items with no generated container, for example
					                                                     // ones virtualised out of view, are skipped and not
					                                                     // renamed.
					                                                     if ( ! ( _listBox.ItemContainerGenerator.ContainerFromItem ( wbus ) is ListBoxItem lbitem ) )
						                                                     continue ;
                                                             DataTemplate   dt   = lbitem.ContentTemplate;

					                                                     // Finds the file's TextBlock by going through
					                                                     // Border, ContentPresenter, the template's "topgrid"
					                                                     // StackPanel and its first Border. Its Tag holds the
					                                                     // full path and its Text the displayed name.
					                                                     if ( VisualTreeHelper.GetChild ( lbitem , 0 ) is Border border
					                                                          && border.Child is ContentPresenter presenter
					                                                          && dt.FindName ( "topgrid" , presenter ) is StackPanel sp
					                                                          && sp.Children.OfType < Border > ( ).FirstOrDefault ( ) is { } fileContentBorder
					                                                          && ( fileContentBorder.Child.GetType ( ) == typeof ( TextBlock ) ? fileContentBorder.Child as TextBlock : null ) is { } tbFile )
					                                                     {
					                                                         // Checked only for the first item reached. If that
					                                                         // file's name already equals the typed text, the
					                                                         // whole handler returns and no selected item is
					                                                         // renamed. Once the flag is set, the check is not
					                                                         // repeated.
					                                                         if ( !originalHasNotChanged && Path.GetFileNameWithoutExtension ( ( string )tbFile.Tag ).Equals(txt) )
					                                                         {
						                                                         sbFileName.Length    = 0 ;
						                                                         sbNewFileName.Length = 0 ;
                                                                                 return;
					                                                         }
                                                                             if(!originalHasNotChanged)
                                                                                 originalHasNotChanged = true;
                                                                         
					                                                         // For several files and text "trip", an .avi group
					                                                         // gives trip(1).avi, trip(2).avi and a .mov group
					                                                         // gives trip(1).mov, because the counter restarts
					                                                         // for each extension.
					                                                         if ( isSingleFile )
						                                                         sbFileName.Append ( txt ).Append (Path.GetExtension ( ( string )tbFile.Tag) );
					                                                         else
						                                                         sbFileName.Append ( txt ).Append ( "(" ).Append ( fileCount ).Append ( ")" ).Append(Path.GetExtension((string) tbFile.Tag));

					                                                         // The file already has this exact name, so nothing
					                                                         // is done and the counter is not advanced.
					                                                         if ( sbFileName.ToString ( ).Equals ( Path.GetFileName ( ( string ) tbFile.Tag ) ) )
					                                                         {
						                                                         sbFileName.Length    = 0 ;
						                                                         sbNewFileName.Length = 0 ;
						                                                         continue ;
					                                                         }

					                                                         // The new full path is the old file's folder, a
					                                                         // backslash and the new name.
					                                                         sbNewFileName.Append ( Path.GetDirectoryName ( ( string ) tbFile.Tag) )
							                                                                        .Append ( '\\' )
					                                                                                .Append ( sbFileName.ToString ( ) ) ;

					                                                         // An existing target is never overwritten. The item
					                                                         // is skipped, and staysOpen keeps this list box's
					                                                         // selection afterwards.
					                                                         if ( File.Exists ( sbNewFileName.ToString ( ) ) )
					                                                         {
						                                                         sbFileName.Length    = 0 ;
						                                                         sbNewFileName.Length = 0 ;
						                                                         staysOpen            = true ;

						                                                         continue ;
					                                                         }

					                                                         // The counter advances only on success, so a failed
					                                                         // rename's number is given to the next file.
					                                                         if ( RenameFile ( ( string ) tbFile.Tag , sbNewFileName.ToString ( ) ) )
					                                                         {
						                                                         // Updates both the visible text and the item's
						                                                         // stored Filename, so later operations use the new
						                                                         // path.
						                                                         tbFile.Text = sbFileName.ToString ( ) ;
						                                                         wbus.UpdateFilename ( sbNewFileName.ToString ( ) ) ;
						                                                         fileCount++ ;
					                                                         }
					                                                     }

			                                                             // The builders are reset after every item so the
			                                                             // next name starts empty.
			                                                             sbFileName.Length    = 0;
			                                                             sbNewFileName.Length = 0;

				                                                         // Queued at Background priority after each item. OK
				                                                         // stays enabled only while some list box still has a
				                                                         // selection.
				                                                         Ok_Button.Dispatcher.BeginInvoke ( DispatcherPriority.Background ,
				                                                                ( ) =>
				                                                                {
					                                                                if ( _listOfExpanders != null && (_listOfExpanders.Count()) > 0 )
						                                                                Ok_Button.IsEnabled =
							                                                                _listOfExpanders.Any (
								                                                                ex =>
									                                                                ( ( ListBox )
							                                                                                ex
							                                                                                .Content )
							                                                                .SelectedItems != null &&
									                                                                ( ( ListBox )
							                                                                                ex
							                                                                                .Content )
							                                                                .SelectedItems.Count != 0 );
				                                                                } ) ;
				                                                     }

				                                                     // Numbering restarts for the next extension group.
				                                                     fileCount = 1;
				                                       }

				                                       // A list box's selection is cleared only if none of
				                                       // the targets already existed. Because staysOpen is
				                                       // never reset, one collision keeps the selection in
				                                       // every list box handled after it too.
				                                       if ( !staysOpen )
				                                           _listBox.SelectedItem = null;
				                             }

				             lbList.Clear ( ) ;
				             lbList = null ;
			             }
		             } ;
            }
            
            /// <summary>
            /// Scrolls scrollViewer1 directly and marks the event handled so that child controls do
            /// not scroll as well.
            /// </summary>
            private void StackPanel1PreviewMouseWheel ( object sender , System.Windows.Input.MouseWheelEventArgs e )
            {
                e.Handled = true;
                // The wheel delta is reversed and divided by 4 in integer arithmetic: a delta of
                // 120 moves the offset up by 30, and -120 moves it down by 30.
                double newVerticalPos = scrollViewer1.VerticalOffset + ( e.Delta * -1 / 4);
                scrollViewer1.ScrollToVerticalOffset(newVerticalPos);
                // Forces layout at once so the new offset takes effect before the next wheel
                // event.
                scrollViewer1.UpdateLayout();
            }
            
            
            /// <summary>
            /// Window message hook. When a move or resize ends, it sets ModalCaptured on
            /// TheFileBrowser. It returns zero without setting handled, so every message still goes
            /// on to normal processing.
            /// </summary>
            private IntPtr WndProc ( nint hwnd , int msg , nint wParam , nint lParam , ref bool handled )
            {
                if (msg == WM_EXITSIZEMOVE)
                {
                    TheFileBrowser.ModalCaptured = true;
                }

                return IntPtr.Zero;
            }


            /// <summary>
            /// Starts a system-driven resize by sending WM_SYSCOMMAND with a base value of 61440
            /// plus the direction as wParam. It does nothing while _hwndSource is null.
            /// </summary>
            private void ResizeWindow ( ResizeDirection direction )
            {
                if ( _hwndSource != null )
                    SendMessage ( _hwndSource.Handle , WM_SYSCOMMAND , ( nint ) (61440 + direction) , nint.Zero ) ;
            }
            /// <summary>
            /// Each time the window moves, a full repaint is requested.
            /// </summary>
            private void FileBrowser_LocationChanged ( object sender , EventArgs e )
            {
                ForceRepaint ( ) ;
            }


            /// <summary>
            /// Once the left button is no longer pressed, it stops the polling timer and restores
            /// the arrow cursor.
            /// </summary>
            private void ResetCursor( object sender, System.Windows.Input.MouseEventArgs e )
            {
                if (System.Windows.Input.Mouse.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
                {
                    _mouseTimer.Stop();
                    Cursor = System.Windows.Input.Cursors.Arrow;
                }
            }
            
            /// <summary>
            /// The window handle is read immediately, and the repaint is queued at Render priority.
            /// InvalidateRect with a null rectangle marks the whole client area for repainting
            /// without erasing it, and UpdateWindow then paints it at once.
            /// </summary>
            private void ForceRepaint ( )
            {
                nint mainWindowPtr = new WindowInteropHelper(this).Handle;
                Dispatcher.BeginInvoke ( DispatcherPriority.Render ,
                                         ( ) =>
                                         {
                                             InvalidateRect    ( mainWindowPtr , nint.Zero , false ) ;
                                             UpdateWindow      ( mainWindowPtr ) ;
                                         } ) ;
            }
            
            /// <summary>
            /// Timer tick that polls the left mouse button. While the button is held the timer is
            /// started again. On the first tick after release the timer stops and the cursor
            /// returns to the arrow.
            /// </summary>
            private void MouseTimerEvent(object sender, EventArgs e)
            {
                if (System.Windows.Input.Mouse.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
                {
                    _mouseTimer.Stop();
                    Cursor = System.Windows.Input.Cursors.Arrow;
                }
                else
                    _mouseTimer.Start();
            }
            
    }
}

/*
 * Handles removing a user-created folder, selecting items on right click, turning double clicks
 * into a deferred close of the browser with the chosen file, and the OK and Cancel buttons.
 * RemoveFolder shows a confirmation dialog. Its Delete handler either deletes a subfolder shown as
 * an expander from disk, or removes the selected media location from the category, the
 * user-created map, the visited list and the mother list. Both paths rebuild the lookups through
 * SyncMotherListItemAndCategory. RemoveFolder sets _ignoreEnter, and OK_Click consumes it once
 * without closing. OK and Cancel raise FileBrowserClosing, stop the background collections and
 * tokens, clear the categories and then set DialogResult.
 */
using ConcurrentCollections;

using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Services;
using Components.UI.Styles;
using Components.UI.WindowedControls;

using Framework.UI;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using Framework.UI.Video;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using System.Runtime.CompilerServices;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;

using WindowsInput;
using WindowsInput.Native;


using Key = System.Windows.Input.Key;
using ListBox = System.Windows.Controls.ListBox;
using ListView = System.Windows.Controls.ListView;
using Point = System.Windows.Point;
using SelectionMode = System.Windows.Controls.SelectionMode;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;


namespace Components.UI.FileBrowsers
{
   /// <summary>
   /// Interaction logic for FileBrowser.xaml
   /// </summary>
   public partial class FileBrowser : ModalWindow , IDisposable
   {
      #region Private Methods

      /// <summary>
      /// The only way to remove a user created folder 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void RemoveFolder(object sender, RoutedEventArgs e)
      {
         // The flag is raised before the early return below, so the next OK_Click returns once
         // without closing even if no dialog was shown.
         _ignoreEnter = true;
         CustomizableDialog dialog = new CustomizableDialog();

         dialog.Focusable = true;
         // The two alert lines and the title are localized resource strings; the message below is
         // the plain path being removed.
         dialog.Alert_Stack.Visibility = Visibility.Visible;
         dialog.Dialog_Alert1.Text = LocalizedString.GetStringResource("YouCannotUndoThisOperationPeriod");
         dialog.Dialog_Alert2.Text = LocalizedString.GetStringResource("AreYouSureYouWantToDeleteFolderQmark");

         dialog.Dialog_Title.Content = LocalizedString.GetStringResource("DeleteFolder");
         StringBuilder msg = new StringBuilder(200);
         // The folder comes from the context menu's placement target: sender must be a MenuItem
         // whose parent is a ContextMenu, or these casts throw; a target that is not an Expander
         // yields null.
         Expander Exp = ((ContextMenu)((MenuItem)sender).Parent).PlacementTarget as Expander;


         // Nothing is shown when no category or location is selected, because every path built
         // below depends on nLoc.Path.
         MediaLocation nLoc = m_LastSelectedCategory?.SelectedLocation;
         if (nLoc == null)
            return;

         // The message is the full folder path, e.g. a location path D:\Media and an expander
         // header Clips give D:\Media\Clips.
         msg.Append(System.IO.Path.Combine(nLoc.Path, Exp.Header as string));
         dialog.Dialog_Message.TextWrapping = TextWrapping.Wrap;
         dialog.Dialog_Message.TextTrimming = TextTrimming.CharacterEllipsis;
         dialog.Dialog_Message.Text = msg.ToString();
         dialog.Button_1.Content = LocalizedString.GetStringResource("Cancel");
         dialog.Button_2.Content = LocalizedString.GetStringResource("Delete");
         // Delete is the default button, so Enter runs its Click handler; Cancel is the cancel
         // button, so Escape or Cancel closes the dialog without running the handler.
         dialog.Button_2.IsDefault = true; dialog.Button_1.IsCancel = true;
         // The fixed size is what the centering arithmetic below subtracts, so changing it here
         // keeps the dialog centered.
         dialog.Width = 325; dialog.Height = 150;
         dialog.Width = 325; dialog.Height = 150;
         dialog.Owner = (Window) this;
         // Manual startup makes WPF use the Left and Top computed below instead of placing the
         // dialog itself.
         dialog.WindowStartupLocation = WindowStartupLocation.Manual;

         DisplayMode mode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
         // Centers on the primary display, e.g. Left 0 and Width 1920 give 0 + 960 - 162.5 =
         // 797.5; Top 0 and Height 1080 give 540 - 75 = 465.
         dialog.Left = mode.Left + (mode.Width / 2) - (dialog.Width / 2);
         dialog.Top = mode.Top + (mode.Height / 2) - (dialog.Height / 2);

         // The handler captures Exp and nLoc from the enclosing call, so it acts on the expander
         // and location that were current when the menu was opened.
         dialog.Button_2.Click += (zender, ee) =>
                                  {
                                     Expander ztmpex = Exp;
                                     var SourceKey = nLoc.Path;

                                     var whatToRemove = System.IO.Path.Combine(SourceKey, ztmpex.Header as string);
                                     DirectoryInfo dirInfo = new DirectoryInfo(whatToRemove);
                                     // First branch: the combined path is an existing,
                                     // non-read-only folder known to the lookup, and it is deleted
                                     // from disk. Otherwise, if the location folder itself exists
                                     // and is writable, only the location is dropped from the
                                     // sidebar and nothing on disk is deleted.
                                     if (Directory.Exists(whatToRemove) &&
                                         !((dirInfo.Attributes & FileAttributes.ReadOnly) > 0) &&
                                         LookUpMotherListBySideBarItemPath != null &&
                                         LookUpMotherListBySideBarItemPath.Contains(SourceKey))
                                     {
                                        // A location path can map to several entries, one per
                                        // category; only the entry for CurrentCategory is used.
                                        CatTVINameFilesPerExpander jjkk =
                                           LookUpMotherListBySideBarItemPath[SourceKey].FirstOrDefault(CCC => CCC.TheCat == CurrentCategory);
                                        if (jjkk != null && jjkk.TheFilesPerExpander != null)
                                        {

                                           // This is the set of file paths recorded for the
                                           // expander's folder; ToList copies it before the checks
                                           // and removals below.
                                           List<String> ls = jjkk.TheFilesPerExpander[whatToRemove].ToList();
                                           // Deletion goes ahead only if no recorded file is
                                           // read-only; an empty list passes TrueForAll, so a
                                           // folder with no recorded files is deleted.
                                           // Directory.Delete with true removes all contents
                                           // recursively.
                                           if (ls.TrueForAll(filePath => !((new FileInfo(filePath).Attributes &
                                                                            FileAttributes.ReadOnly) > 0)))
                                           {
                                              Directory.Delete(whatToRemove, true);

                                              HashSet<string> SetName;
                                              // Both per-expander maps are keyed by the full
                                              // folder path and are cleared for it; the removed
                                              // values are not used.
                                              jjkk.TheFilesPerExpander.TryRemove(whatToRemove, out SetName);
                                              ThreadSafeObservableCollection<FileIconSource> WBUSCollection;
                                              jjkk.TheWBUSListPerExpander.TryRemove(whatToRemove, out WBUSCollection);

                                              // Rebuilds the lookups from TheMotherList after the
                                              // maps changed.
                                              SyncMotherListItemAndCategory();

                                              ((ListBox) ztmpex.Content).ItemsSource   // clean up reference cycle
                                              .Cast<FileIconSource>().ToList().ForEach(wbus =>
                                              {
                                                 //Release
                                                 wbus.Filename = String.Empty;
                                                 // Clearing the filename and image releases the image
                                                 // the item holds before the list's ItemsSource is
                                                 // detached.
                                                 wbus.IconImageSource = null;
                                                 wbus = null;
                                              }
                                                                                      );

                                              ((ListBox) ztmpex.Content).ItemsSource = null;
                                              // The expander stays in the visual tree; it is
                                              // emptied and collapsed rather than removed.
                                              ztmpex.Header = String.Empty;
                                              ztmpex.Visibility = Visibility.Collapsed;

                                           }
                                        }
                                     }
                                     else if (Directory.Exists(SourceKey) && !((new DirectoryInfo(SourceKey).Attributes &
                                                                                FileAttributes.ReadOnly) > 0))
                                     {
                                        // If no category matches CurrentCategory, the handler ends
                                        // here, leaving the dialog's result unset.
                                        MediaCategory mediacategory = CategoryCollection.FirstOrDefault(x => x.Type == CurrentCategory);

                                        if (mediacategory == null)
                                           return;

                                        mediacategory.Locations.Remove(nLoc);

                                        // Keys may or may not carry a trailing backslash, so a
                                        // failed removal retries with it toggled: D:\Media\
                                        // becomes D:\Media, and D:\Media becomes D:\Media\.
                                        if (!DictCategoryMappedToDirectory[DirectoryProperties.ShortcutType.USERCREATED].Remove(SourceKey))
                                        {
                                           DictCategoryMappedToDirectory[DirectoryProperties.ShortcutType.USERCREATED].Remove(SourceKey.EndsWith(@"\") ? SourceKey.TrimEnd('\\') : SourceKey + @"\");
                                        }

                                        // Finds the visited entry of user-created type whose path
                                        // equals the location path exactly.
                                        Pair<DirectoryProperties.ShortcutType, String> tobedel =
                                                   _directoriesVisited.FirstOrDefault(paer => paer.First.Equals(DirectoryProperties.ShortcutType.USERCREATED) && paer.Second.Equals(SourceKey));

                                        // The toggled-backslash lookup runs only when an exact
                                        // match was found but its removal returned false.
                                        if (tobedel != null && !_directoriesVisited.Remove(tobedel))
                                        {

                                           tobedel = _directoriesVisited.FirstOrDefault(paer => paer.First.Equals(DirectoryProperties.ShortcutType.USERCREATED) &&
                                                                                     paer.Second.Equals((SourceKey.EndsWith(@"\") ? SourceKey.TrimEnd('\\') : SourceKey + @"\")));

                                           if (tobedel != null)
                                              _directoriesVisited.Remove(tobedel);
                                        }

                                        // Same exact-then-toggled removal as for the user-created
                                        // map.
                                        if (!ListMediaLocations.Remove(SourceKey))
                                        {
                                           ListMediaLocations.Remove(SourceKey.EndsWith(@"\") ? SourceKey.TrimEnd('\\') : SourceKey + @"\");
                                        }

                                        // This lookup still reflects the state before the removal,
                                        // which is why the mother list entry is found here and the
                                        // lookup is rebuilt right after.
                                        if (LookUpMotherListBySideBarItemPath != null && LookUpMotherListBySideBarItemPath.Contains(SourceKey))
                                        {
                                           CatTVINameFilesPerExpander cf = LookUpMotherListBySideBarItemPath[SourceKey].FirstOrDefault(CCC => CCC.TheCat == CurrentCategory);

                                           if (cf != null)
                                              TheMotherList.TryRemove(cf);
                                        }
                                        SyncMotherListItemAndCategory();
                                        // Picks a new selected location, since the removed one may
                                        // have been selected.
                                        SetDefaultLocation();
                                        _removeAddMediaFolder = false;
                                     }

                                     // Walks up from the Delete button to its window and sets
                                     // DialogResult to true, which closes the dialog; the empty
                                     // catch ignores any failure from setting it.
                                     ControlsHelper.FindSpecificParentOrTemplatedParentAndDoAction<Window>(zender as FrameworkElement, window =>
                                                                           {
                                                                              if (window.DialogResult == null || !(bool) window.DialogResult)
                                                                              {
                                                                                 try
                                                                                 {
                                                                                    window.DialogResult = true;
                                                                                 }
                                                                                 catch
                                                                                 {
                                                                                 }
                                                                              }
                                                                           }
                                                                          );
                                     // Marks the click handled so it does not route further.
                                     ee.Handled = true;
                                  };

         // Blocks until the dialog closes, through Delete, Cancel or Escape.
         dialog.ShowDialog();

         return;

      }

      /// <summary>
      /// Turns on the FileBrowserRubberBanding attached behaviour on stackPanel1, but only in
      /// Multiple selection mode and once the panel exists; an ObjectDisposedException is ignored.
      /// </summary>
      private void SetupRubberBanding()
      {
         try
         {
            if (this._selectMode == SelectionMode.Multiple)
               if (stackPanel1 != null)
               {
                  stackPanel1.SetValue(FileBrowserRubberBanding.MultiSelectProperty, true);
                  stackPanel1.SetValue(FileBrowserRubberBanding.PreviewDragProperty, true);
               }
         }
         catch (ObjectDisposedException)
         {

         }
      }

      /// <summary>
      /// Rebuilds both lookups from TheMotherList, one keyed by sidebar path and one by category,
      /// and returns true. If the list is null or empty, the result is false and the previous
      /// lookups are left as they were.
      /// </summary>
      private Boolean SyncMotherListItemAndCategory()
      {
         if (TheMotherList != null && TheMotherList.Count > 0)
         {
            LookUpMotherListBySideBarItemPath = TheMotherList.ToLookup(ks => ks.SideBarItemPath);
            LookUpMotherListByCategory = TheMotherList.ToLookup(ks => ks.TheCat);

            if ((LookUpMotherListBySideBarItemPath != null) && (LookUpMotherListByCategory != null))
               return true; // everything is golden

            return false;
         }

         return false;
      }

      /// <summary>
      /// Right click selects the clicked file. It only reacts when the mouse is directly over an
      /// Image or a TextBlock, and it clears the selection in every expanded list first.
      /// </summary>
      private void ListBoxMouseRightButtonDown(object sender, MouseButtonEventArgs e)
      {
         ListBox listBox = sender as ListBox;
         if (listBox != null)
         {
            // Clicks on item padding, borders or empty space fall through without selecting
            // anything or marking the event handled.
            var r = (e.MouseDevice.DirectlyOver is Image || e.MouseDevice.DirectlyOver is TextBlock);

            if (r)
            {
               // ToList takes a snapshot of the expanded lists before their selection is changed.
               foreach (ListBox lsts in _listOfExpanders.Where(ex => ex.IsExpanded == true).Select(Ex => Ex.Content as ListBox).ToList())
                  lsts.SelectedItem = null;

               FileIconSource WBUS = null;

               if (listBox.SelectionMode == SelectionMode.Single)
               {
                  // An item matches if its filename equals the clicked TextBlock's Tag, ignoring
                  // case, or if it is the clicked element's DataContext; an Image has no such
                  // TextBlock and matches only by DataContext.
                  if (listBox.Items.Cast<FileIconSource>().Any(wbus =>
                                                               {
                                                                  if (String.Compare(wbus.Filename,
                                                                                     (((FrameworkElement) e.OriginalSource) as TextBlock)?.Tag as
                                                                                     string, ignoreCase: true) == 0 ||
                                                                      wbus.Equals(((FrameworkElement) e.OriginalSource)
                                                                                 .DataContext as FileIconSource))
                                                                  {
                                                                     WBUS = wbus;
                                                                     return true;
                                                                  }

                                                                  return false;
                                                               }))
                  {
                     // Single mode replaces the selection with the matched item; with no match
                     // nothing is selected and the event stays unhandled.
                     listBox.SelectedItem = WBUS;
                     e.Handled = true;
                     return;
                  }
               }
               else if (listBox.Items.Cast<FileIconSource>().Any(wbus =>
                                                                 {
                                                                    // As in the single mode branch, a right click on an
                                                                    // Image has no TextBlock tag and is matched by its
                                                                    // DataContext.
                                                                    if (String.Compare(wbus.Filename, (string)(e.OriginalSource as TextBlock)?.Tag, ignoreCase: true) == 0 ||
                                                                        wbus.Equals(((FrameworkElement)e.OriginalSource).DataContext as FileIconSource))
                                                                    {
                                                                       WBUS = wbus;
                                                                       return true;
                                                                    }

                                                                    return false;
                                                                 }))
               {
                  // In multiple mode the selection is kept if the clicked item is already part of
                  // it. Otherwise it is cleared first, e.g. with A and B selected, a right click
                  // on C leaves only C.
                  if (!listBox.SelectedItems.Cast<FileIconSource>().Any(wbus => String.Compare(wbus.Filename, (string)(e.OriginalSource as TextBlock)?.Tag, ignoreCase: true) == 0 ||
                                                                                wbus.Equals(((FrameworkElement)e.OriginalSource).DataContext as FileIconSource)))
                     listBox.SelectedItems.Clear();

                  listBox.SelectedItems.Add(WBUS);
                  e.Handled = true;
               }
            }
         }
      }

      /// <summary>
      /// Picks a location to show. A browser named Titles prefers the TITLES location whose Title
      /// matches that category's header, ignoring case. If the TITLES category has locations but
      /// none match, nothing is selected. Any other case uses the first location of the first
      /// non-empty category.
      /// </summary>
      private void SetDefaultLocation()
      {
         if (_parentFrameWorkName.Equals("Titles"))
         {
            var category = CategoryCollection.FirstOrDefault(x => x.Type == DirectoryProperties.ShortcutType.TITLES);

            if (category != null && (category.Locations.Count > 0))
            {
               var location = category.Locations.FirstOrDefault(x => string.Equals(x.Title, this._dictCategoryHeaders[DirectoryProperties.ShortcutType.TITLES], StringComparison.OrdinalIgnoreCase));

               if (location != null)
               {
                  this.SelectMediaLocation(category, location, true);
               }

               // Whether or not a Titles location was selected, the sidebar is scrolled to the top
               // and the general fallback is skipped.
               SideBarScrollViewer.ScrollToTop();
               return;
            }
         }

         // When no category has any location, nothing is selected but the sidebar still scrolls to
         // the top.
         var firstCategory = CategoryCollection.FirstOrDefault(x => x.Locations.Count > 0);
         if (firstCategory != null)
         {
            this.SelectMediaLocation(firstCategory, firstCategory.Locations[0], true);
         }

         SideBarScrollViewer.ScrollToTop();
      }

      /// <summary>
      /// Accepts the browser: raises FileBrowserClosing, stops background work, clears the
      /// categories and sets DialogResult to true, unless one of the two guards below returns
      /// first.
      /// </summary>
      private void OK_Click(object sender, RoutedEventArgs e)
      {
         if (txtFilter.IsKeyboardFocused)
         {
            // Enter is always either up or down, so this returns whenever the filter box holds
            // keyboard focus.
            if (Keyboard.IsKeyUp(Key.Enter) || Keyboard.IsKeyDown(Key.Enter))
               return;
         }

         // Consumes the flag raised by RemoveFolder, skipping exactly one OK after a removal
         // dialog.
         if (_ignoreEnter == true)
         {
            _ignoreEnter = false;
            return;
         }

         this.FileBrowserClosing?.Invoke(null, EventArgs.Empty);
         // Background producers are stopped before the categories are cleared, which the code they
         // feed may still be using.
         this.CancelAllBlockingCollections();
         this.CategoryCollection.Clear();

         // DialogResult is only set when it is not already true; the empty catch ignores a failure
         // when the window cannot take a result.
         if (this.DialogResult == null || !(bool) this.DialogResult)
         {
            try
            {
               this.DialogResult = true;
            }
            catch
            {
            }
         }
      }

      /// <summary>
      /// Cancels the browser: same shutdown order as OK_Click, but UserCancelled is set and
      /// DialogResult becomes false.
      /// </summary>
      private void Cancel_Click(object sender, RoutedEventArgs e)
      {
         this.FileBrowserClosing?.Invoke(null, EventArgs.Empty);
         this.UserCancelled = true;
         this.CancelAllBlockingCollections();
         this.CategoryCollection.Clear();

         // DialogResult is set unless it is already false, so a previous true result is
         // overwritten.
         if (DialogResult == null || (bool) DialogResult)
         {
            try
            {
               DialogResult = false;
            }
            catch
            {
            }
         }
      }

      /// <summary>
      /// Stops the folder and bitmap pipelines. CompleteAdding is called only on collections that
      /// still accept items, and both token sources are cancelled; after disposal this does
      /// nothing.
      /// </summary>
      private void CancelAllBlockingCollections()
      {
         if (this.m_isDisposed)
            return;

         if (_processFolders != null)
            if (!_processFolders.IsAddingCompleted)
               _processFolders.CompleteAdding();

         if (_processWriteableBitmaps != null)
            if (!_processWriteableBitmaps.IsAddingCompleted)
               _processWriteableBitmaps.CompleteAdding();

         if (_tviExpCanTokenSrc != null)
            _tviExpCanTokenSrc.Cancel();

         if (_cancellationWBToken != null)
            _cancellationWBToken.Cancel();
      }

      // If a property is IsMultiSelect == True, turn on RCntrl key
      private static void MyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         // Reacts only to changes of MultiSelect: true presses the simulated Right Ctrl, false
         // releases it. Release passes true so LetGoOfRCntrl's own guard does not skip it.
         if (e.Property.Name.Equals(nameof(FileBrowser.MultiSelect)))
            if ((Boolean) e.NewValue)
            {
               ((FileBrowser) d).TurnOnRCntrl(((FileBrowser) d), (Boolean) (e.NewValue));
            }
            else
               ((FileBrowser) d).LetGoOfRCntrl(((FileBrowser) d), true);
      }

      /// <summary>
      /// Sends a key-up for Right Ctrl only in multi-select mode and only if the key is currently
      /// down, so no unmatched key-up is simulated.
      /// </summary>
      internal void LetGoOfRCntrl(FileBrowser fb, Boolean IsMultiSelect)
      {
         if (IsMultiSelect)
            if (Keyboard.IsKeyDown(Key.RightCtrl))
               if (fb != null)
                  fb.TheInputSimulator.Keyboard.KeyUp(VirtualKeyCode.RCONTROL);
      }

      /// <summary>
      /// Sends a key-down for Right Ctrl only when it is not already down, so repeated calls do not
      /// stack key presses.
      /// </summary>
      internal void TurnOnRCntrl(FileBrowser fb, Boolean IsMultiSelect)
      {
         if (IsMultiSelect)
            if (!Keyboard.IsKeyDown(Key.RightCtrl))
               if (fb != null)
                  fb.TheInputSimulator.Keyboard.KeyDown(VirtualKeyCode.RCONTROL);
      }

      private void OnListViewItemPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
      {
         // Marking the preview handled keeps later right-button handlers that ignore handled
         // events from running for list view items.
         e.Handled = true;
      }

      private void ListBoxPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
      {
         //  If Updating the WhereMediaIs*LocalArray is taking place double clicking to close the FileBrowser is a BAD idea
         if (this._fileBrowserUnLoading == true) {
		
            return ;
            
         }

         // Finds the file from the element under the mouse. An Image or a ListBoxItem border named
         // Bd uses its FileIconSource. A TextBlock uses its Tag path. Border b2 uses the tagged
         // TextBlocks in the NotSoTop grid. Borders named Background1, Background1_onstate or
         // unnamed use the Tag of the t2 TextBlock in the parent StackPanel.
         if (e.MouseDevice.DirectlyOver is Image)
         {
            if (this.IsVisible == false)
               return;

            Image im = e.MouseDevice.DirectlyOver as Image;
            if (im != null)
            {
               // A null DataContext leaves the event unhandled and schedules nothing.
               if (im?.DataContext == null) return;
               e.Handled = true;
               FileIconSource wbus = im.DataContext as FileIconSource;
               if (wbus != null) CloseFileBrowserWhenDblClicked(e, wbus.Filename);
               return;
            }
         }
         else if (e.MouseDevice.DirectlyOver is Border && ((Border) e.MouseDevice.DirectlyOver).Name.Equals("Bd"))
         {
            if (((Border) e.MouseDevice.DirectlyOver)?.TemplatedParent is System.Windows.Controls.ListBoxItem)
            {
               if (this.IsVisible == false)
                  return;

               Border imageBorder = e.MouseDevice.DirectlyOver as Border;
               if (imageBorder != null)
               {
                  System.Windows.Controls.ListBoxItem iteminlist = imageBorder.TemplatedParent as System.Windows.Controls.ListBoxItem;
                  if (iteminlist?.DataContext != null)
                  {
                     e.Handled = true;
                     FileIconSource wbus = iteminlist.DataContext as FileIconSource;
                     if (wbus != null) CloseFileBrowserWhenDblClicked(e, wbus.Filename);
                     return;
                  }
               }
            }
         }
         else if (e.MouseDevice.DirectlyOver is TextBlock)
         {
            if (this.IsVisible == false)
               return;

            string filepath = (e.MouseDevice.DirectlyOver as TextBlock)?.Tag as string;
            if (filepath != null)
            {
               // filepath is non-null here, so only an empty Tag returns.
               if (string.IsNullOrEmpty(filepath))
                  return;

               e.Handled = true;
               CloseFileBrowserWhenDblClicked(e, filepath);
               return;
            }
         }
         else if (e.MouseDevice.DirectlyOver is Border && ((Border) e.MouseDevice.DirectlyOver).Name.Equals("b2"))
         {
            // Each TextBlock with a non-empty Tag in the NotSoTop grid triggers its own close
            // call, so two tagged TextBlocks give two calls.
            ControlsHelper.FindSpecificParentByNameAndDoAction<Grid>(e.MouseDevice.DirectlyOver as Border, "NotSoTop", grid =>
                                                                                                                       {
                                                                                                                          ControlsHelper.FindAllCntrlsOfTypeTAndDoAction<TextBlock>(grid,
                                                                                                                             tb =>
                                                                                                                                {
                                                                                                                                   if (string.IsNullOrEmpty((string)(tb?.Tag)))
                                                                                                                                      return;
                                                                                                                                   e.Handled = true;

                                                                                                                                   CloseFileBrowserWhenDblClicked(
                                                                                                                                      e,
                                                                                                                                      ((string)tb.Tag));
                                                                                                                                }
                                                                                                                              );
                                                                                                                       }
                                                                                   );
            return;
         }
         else if (e.MouseDevice.DirectlyOver is Border && (((Border) e.MouseDevice.DirectlyOver).Name.Equals("Background1_onstate") || ((Border) e.MouseDevice.DirectlyOver).Name
                                                                                                                                         .Equals("Background1")))
         {
            // The branch returns whether or not a tagged t2 TextBlock was found; without one the
            // event stays unhandled.
            ControlsHelper.FindSpecificParentAndDoAction<StackPanel>(e.MouseDevice.DirectlyOver as Border, stack =>
                                                                                                           {
                                                                                                              TextBlock tb = ControlsHelper.FindChild<TextBlock>(stack, "t2");
                                                                                                              if (tb != null && !string.IsNullOrEmpty((string)tb.Tag))
                                                                                                              {
                                                                                                                 e.Handled = true;
                                                                                                                 CloseFileBrowserWhenDblClicked(e,
                                                                                                                    ((string)tb.Tag));
                                                                                                              }
                                                                                                           }
                                                                                    );
            return;
         }
         else if (e.MouseDevice.DirectlyOver is Border && string.IsNullOrEmpty(((Border) e.MouseDevice.DirectlyOver).Name))
         {
            ControlsHelper.FindSpecificParentAndDoAction<StackPanel>(e.MouseDevice.DirectlyOver as Border, stack =>
                                                                                                           {
                                                                                                              TextBlock tb = ControlsHelper.FindChild<TextBlock>(stack, "t2");
                                                                                                              if (tb != null && !string.IsNullOrEmpty((string)tb.Tag))
                                                                                                              {
                                                                                                                 e.Handled = true;
                                                                                                                 CloseFileBrowserWhenDblClicked(e,
                                                                                                                    ((string)tb.Tag));
                                                                                                              }
                                                                                                           }
                                                                                    );
            return;
         }
         else if (e.MouseDevice.DirectlyOver == null && this._fileBrowserUnLoading)
         {
            e.Handled = true;
         }
      }

      private void ListBoxItemDoubleClick(object sender, MouseButtonEventArgs e)
      {
         // The Image branch casts sender to ListBoxItem directly, while the second branch checks
         // its type first; both pass the item's FileIconSource filename.
         if (e.MouseDevice.DirectlyOver is Image)
         {
            if (this.IsVisible == false)
               return;

            if (((System.Windows.Controls.ListBoxItem) sender)?.DataContext == null) return;
            e.Handled = true;
            CloseFileBrowserWhenDblClicked(e, ((FileIconSource)((System.Windows.Controls.ListBoxItem)sender).DataContext).Filename);
            return;
         }

         if (sender is System.Windows.Controls.ListBoxItem)
         {
            if (this.IsVisible == false)
               return;

            if (((System.Windows.Controls.ListBoxItem) sender)?.DataContext == null) return;
            e.Handled = true;
            CloseFileBrowserWhenDblClicked(e, ((FileIconSource)((System.Windows.Controls.ListBoxItem)sender).DataContext).Filename);
         }
      }

      private void CloseFileBrowserWhenDblClicked(MouseButtonEventArgs e, String filename)
      {
         // Hands the filename to deferMediaBrowserClose with a 55.5 millisecond delay, instead of
         // closing inside the mouse handler.
         deferMediaBrowserClose.Defer(TimeSpan.FromMilliseconds(55.5), filename);
      }
      #endregion //Private Methods

   }// class 

} //namespace

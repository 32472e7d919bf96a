/*
 * Handles keyboard focus and selection bookkeeping across the browser's expanders and their list
 * boxes, resets the filter box, and fills the view when a sidebar location is chosen. Selection
 * changes update _listOfSelectedItems, a list of filenames in selection order, and
 * _dictSelectedListBoxIndex, which holds the items at the ends of a range and which
 * ReturnListBoxItem reads back. DisplayLocationContentsAsync either loads a location afresh
 * through ProcessNewMedia, the filter debounce and the thumbnail deferral, or, for a location
 * already in _directoriesVisited, rebinds each expander from its cached per-expander collection on
 * the dispatcher. Unless it returns early, it ends by queueing an update of the OK button's
 * enabled state from the list box selections.
 */
using Components.UI;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.Macros;
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.Video;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Linq;
using WindowsInput;
using WindowsInput.Native;

namespace Components.UI.FileBrowsers
{
    /// <summary>
    /// Interaction logic for FileBrowser.xaml
    /// </summary>
    public partial class FileBrowser : ModalWindow
    {
        private void ListBoxItemUnselected(object sender, RoutedEventArgs e)
        {
            // While bIsUsingShift is set, nothing is removed from either selection record.
            if (bIsUsingShift) return;
            var fiS = ((ListBoxItem)sender).Content as FileIconSource;
            // The filename is removed only when the browser is not unloading, the item holds a
            // FileIconSource with a non-empty filename, and that filename is already in the list;
            // IndexOf means only its first occurrence goes.
            if ((!_fileBrowserUnLoading) &&
                (fiS != null &&
                (!string.IsNullOrEmpty(fiS.Filename))) &&
                _listOfSelectedItems.Any(uri => uri.Equals(((FileIconSource)((ListBoxItem)sender).Content).Filename)))
            {
                _listOfSelectedItems.RemoveAt(_listOfSelectedItems.IndexOf(((FileIconSource)((ListBoxItem)sender).Content).Filename));
            }

            // The anchor dictionary is cleared only when it has one key holding exactly one item
            // and that item is the one being unselected; in every other shape it is left as is.
            if (_dictSelectedListBoxIndex.Count() == 1)
            {
                if (_dictSelectedListBoxIndex.First().Value.Count() == 1)
                {
                    if (_dictSelectedListBoxIndex.First().Value.First() == (ListBoxItem)sender)
                    {
                        _dictSelectedListBoxIndex.Clear();          // can't take everything out
                    }
                }
            }
        }
        /// <summary>
        /// Acts only when the left mouse button is up, so focus changes made by clicking are not
        /// redirected.
        /// </summary>
        private void ExpanderGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                e.Handled = true;
                // Both branches walk up the visual or templated parent chain from the item that
                // lost focus to its Expander and null that list box's SelectedItem, so the
                // expander being left keeps no selection.
                if (e.OldFocus != null)
                {
                    if (e.OldFocus is FileIconSource)
                    {
                        ControlsHelper.FindSpecificParentOrTemplatedParentUsingVisualTreeAndDoAction<Expander>((ListBoxItem)e.OldFocus, (expOld) =>
                        {
                            if (((ContentControl)expOld).Content is ListBox lbOld) ((Selector)lbOld).SelectedItem = null;
                            
                        });
                    }
                    else
                    {
                        if ((FrameworkElement?)e.OldFocus is FrameworkElement fe) ControlsHelper.FindSpecificParentOrTemplatedParentUsingVisualTreeAndDoAction<Expander>(fe, (expOld) =>
                        {
                            if (((ContentControl)expOld).Content is ListBox lbOld) ((Selector)lbOld).SelectedItem = null;

                        });
                    }
                }
                if (Keyboard.IsKeyDown(Key.Up) && sender is Expander)
                {
                    int currentIndex = _listOfExpanders.FindIndex(EXP => EXP == (Expander)sender);
                    // Up arrow into any expander except the first selects and focuses the last
                    // item of the expander above. For example, entering expander 2 this way
                    // selects the last item of expander 1.
                    if (currentIndex != 0)
                    {
                        var exp = _listOfExpanders.ElementAt(currentIndex - 1);// go up to see if an "up Key" was used to exit previous
                        if (exp != null)
                        {
                            var lb = ((ContentControl)exp).Content as ListBox;
                            if (lb != null)
                            {
                                // SelectedIndex is set first. ContainerFromIndex returns null when
                                // that item's container has not been generated, and in that case
                                // focus is not moved.
                                lb.SelectedIndex = lb.Items.Count - 1;

                                if (lb.ItemContainerGenerator.ContainerFromIndex(lb.SelectedIndex)
                                       is ListBoxItem lbIItem)
                                {
                                    lbIItem.Focus();
                                }
                            }
                        }
                    }
                    else
                    {
                        // For the first expander, focus goes to its own first item, and index 0 is
                        // selected. This happens only when the list is not empty and focus came
                        // from a list item.
                        var exp = _listOfExpanders.ElementAt(currentIndex);// go down to see if at the first one already
                        var lb = ((ContentControl)exp).Content as ListBox;
                        if ((lb != null) && lb.Items.Count != 0)
                        {
                            if (e.OldFocus is ListBoxItem focusedLBI)
                            {
                                ListBoxItem listBoxItem = (ListBoxItem)lb.ItemContainerGenerator.ContainerFromIndex(0);

                                if (listBoxItem != null)
                                {
                                    listBoxItem.Focus();
                                    lb.SelectedIndex = 0;
                                }
                            }

                        }
                        return;
                    }
                }
                else if (Keyboard.IsKeyDown(Key.Down))
                {
                    // Down arrow: in the expander holding the new focus target, index 0 is
                    // selected and its container, if generated, takes focus.
                    e.Handled = true;
                    if (e.NewFocus != null)
                    {
                        if (e.NewFocus is FileIconSource)
                        {
                            ControlsHelper.FindSpecificParentOrTemplatedParentUsingVisualTreeAndDoAction<Expander>((ListBoxItem)e.NewFocus, (expNew) =>
                            {
                                if (((ContentControl)expNew).Content is ListBox lbNew)
                                {
                                    lbNew.SelectedIndex = 0;
                                    ListBoxItem listBoxItem = (ListBoxItem)lbNew.ItemContainerGenerator.ContainerFromIndex(0);

                                    if (listBoxItem != null)
                                    {
                                        listBoxItem.Focus();
                                    }
                                }
                            });
                        }
                        else
                        {
                            if ((FrameworkElement?)e.NewFocus is FrameworkElement fe) ControlsHelper.FindSpecificParentOrTemplatedParentUsingVisualTreeAndDoAction<Expander>(fe, (expNew) =>
                            {
                                if (((ContentControl)expNew).Content is ListBox lbNew)
                                {
                                    lbNew.SelectedIndex = 0;
                                    ListBoxItem listBoxItem = (ListBoxItem)lbNew.ItemContainerGenerator.ContainerFromIndex(0);

                                    if (listBoxItem != null)
                                    {
                                        listBoxItem.Focus();
                                    }
                                }

                            });

                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// The items are added to the list box selection later, at Background priority, but their
        /// filenames are recorded in _listOfSelectedItems at once, so the filename list is updated
        /// before the visual selection. _gotKeyboardFocus is cleared only after the queued
        /// selection has run.
        /// </summary>
        private void SelectListBoxItems(ListBox LB, List<FileIconSource> lst)
        {
            Dispatcher.BeginInvoke(new Action<ListBox, List<FileIconSource>>((listbox, ListOfWBUS) =>
            {
                ListOfWBUS.ForEach(wbus => listbox.SelectedItems.Add(wbus));
                _gotKeyboardFocus = false;
            }), DispatcherPriority.Background, LB, lst);

            // need to update ListOfSelectedItems
            if ((bSelectionIsInReverse == true))
            {
                // Each filename is inserted at index 0, so items A, B, C end up as C, B, A ahead
                // of the existing entries.
                lst.ForEach(wbus => _listOfSelectedItems.Insert(0, wbus.Filename));
            }
            else
            {
                lst.ForEach(wbus => _listOfSelectedItems.Add(wbus.Filename));
            }
        }
        /// <summary>
        /// Returns one end of a two-item anchor. With two keys it returns the first item of the
        /// first or last key. With one key holding two items it returns that key's first or last
        /// item. bFirstLBI picks the start. In any other shape it returns a new ListBoxItem, which
        /// belongs to no list, instead of null.
        /// </summary>
        private ListBoxItem ReturnListBoxItem(bool bFirstLBI)
        {
            if (bFirstLBI)
            {
                if (_dictSelectedListBoxIndex.Count == 2)
                {
                    return _dictSelectedListBoxIndex.First().Value.First();
                }
                if (_dictSelectedListBoxIndex.Count == 1)
                {
                    if (_dictSelectedListBoxIndex.First().Value.Count() == 2)
                    {
                        return _dictSelectedListBoxIndex.First().Value.First();
                    }
                }
            }
            else
            {
                if (_dictSelectedListBoxIndex.Count == 2)
                {
                    return _dictSelectedListBoxIndex.Last().Value.First();
                }
                if (_dictSelectedListBoxIndex.Count == 1)
                {
                    if (_dictSelectedListBoxIndex.First().Value.Count() == 2)
                    {
                        return _dictSelectedListBoxIndex.First().Value.Last();
                    }
                }
            }
            return new ListBoxItem();
        }
     
        private void XIconMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // Empties the filter buffer and the text box, then shows the localized placeholder.
            // DisplayLocationContentsAsync treats that placeholder as no filter.
            _filterText.Length = 0;

            txtFilter.Text = string.Empty;
            
            txtFilter.Text = Framework.UI.Localization.LocalizedString.GetStringResource("Filter");

            // Swaps the clear icon for the magnifying glass, moves focus back out of the box and
            // scrolls the contents to the top.
            Magnifying_Glass.Visibility = Visibility.Visible;
            X_icon.Visibility = Visibility.Collapsed;

            txtFilter.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
            scrollViewer1.ScrollToTop();
        }
      
        /// <summary>
        /// Displays the contents of the selected collection location
        /// </summary>
        private async void DisplayLocationContentsAsync(MediaLocation location)
        {
            // A null location changes nothing, not even the OK button. Otherwise the location's
            // type and its path, minus a trailing backslash, become CurrentCategory and
            // FolderName. The old values are kept so the pair they form can be dropped from the
            // visited list later.
            if (location == null) return;

            ExpandFolder = string.Empty;
            var oldCategory = CurrentCategory;
            CurrentCategory = location.Type;
            var oldFolderName = FolderName;
            FolderName = ControlsHelper.TrimIfEndsWith(location.Path, "\\");

            // retain original directories list
            bool bOriginalStill = ControlsHelper.FastEquals(FolderName, "Recent") || ControlsHelper.FastEquals(FolderName, "Recent");
            // Folders matching "Recent" or SessionName are never treated as visited before, so
            // they are reloaded each time.
            bool bOriginalSessionStill = ControlsHelper.FastEquals(FolderName, SessionName);

            IsCurrentTreeViewItemMedia = CurrentCategory == DirectoryProperties.ShortcutType.Media;
            try
            {
                if (string.IsNullOrEmpty(FolderName))
                    return;

                // A location counts as revisited when _directoriesVisited holds a pair of its
                // category and m_CurrentLocationPath.
                bool bVisitedBefore = !(bOriginalStill | bOriginalSessionStill) && _directoriesVisited.Any(dir => dir.First.Equals(CurrentCategory) && ControlsHelper.FastEquals(dir.Second, m_CurrentLocationPath));

                // The saved scroll offset is keyed by FolderName's string hash code; a folder with
                // no saved offset starts at 0.
                double dblVerticalOffsetScrollViewer = (ListOfScrollViewerPos.Count() != 0 && ListOfScrollViewerPos.ContainsKey(FolderName.GetHashCode())) ? ListOfScrollViewerPos[FolderName.GetHashCode()] : 0.0D;
                if (!bVisitedBefore)
                {
                    // First visit: the thumbnails processed so far are dropped, and the location
                    // is recorded as visited unless it is the "Recent" folder.
                    ProcessedThumbnails.Clear();

                    // remember which directory item and its place
                    if (bOriginalStill == false)
                        _directoriesVisited.Add(new Pair<DirectoryProperties.ShortcutType, string>(CurrentCategory, m_CurrentLocationPath));

                    // When SyncMotherListItemAndCategory returns false, the method returns without
                    // touching the view or the OK button.
                    if (SyncMotherListItemAndCategory() == false)
                        return;

                    // The cached lookup may hold the path with or without a trailing backslash, so
                    // both forms are tried. For example, "Media" may be stored as "Media\".
                    if (LookUpMotherListBySideBarItemPath.Contains(m_CurrentLocationPath) || (
                        !m_CurrentLocationPath.EndsWith("\\")
                          && LookUpMotherListBySideBarItemPath.Contains(m_CurrentLocationPath + "\\")))
                    {
                        var result = LookUpMotherListBySideBarItemPath[m_CurrentLocationPath].
                           Where(cCc => cCc.TheCat == CurrentCategory).FirstOrDefault();

                        if (result == null)
                        {
                            result = LookUpMotherListBySideBarItemPath[m_CurrentLocationPath + "\\"].
                              Where(cCc => cCc.TheCat == CurrentCategory).FirstOrDefault();
                        }
                        // With no entry for this category, or no per-expander lists, there is
                        // nothing to show, so the method returns.
                        if (result == null ||
                            result.TheCat != CurrentCategory ||
                             result.TheWBUSListPerExpander == null)
                        {
                            return;
                        }

                        ConcurrentDictionary<String, HashSet<String>> dictFilesPerExp = result.TheFilesPerExpander;
                        // blow away old, if any that don't match
                        bool bReload = (dictFilesPerExp.First().Value.Count == 0) || bOriginalStill || bOriginalSessionStill || (!UserSelectionFound && _listOfExpanders.Count == 0);
                        // A reload happens when the first expander's file set is empty, for the
                        // two special folders, or when no user selection was found and no
                        // expanders exist yet.
                        if (bReload)
                        {
                            UserSelectionFound = true;
                            // alwasy clear out the two top controls on the folder release visible is different in either Stills or Clips
                            ClearControls(true, Ignore1stExpander: false);
                            // For the session folder, the cached file sets and item lists are
                            // emptied so its contents are rebuilt from scratch.
                            if (bOriginalSessionStill)
                            {
                                dictFilesPerExp.ForEach(kv => kv.Value.Clear());
                                result.TheWBUSListPerExpander.ForEach(kv => kv.Value.Clear());
                            }
                            // The special folders load from a capture folder picked by category:
                            // StillStore selects CaptureClips, and any other category selects
                            // CaptureStills. Other locations load from result.InitDir. The chosen
                            // folder also becomes ExpandFolder.
                            string currentFolder = bOriginalStill | bOriginalSessionStill ? CurrentCategory == DirectoryProperties.ShortcutType.StillStore ? CaptureClips : CaptureStills : result.InitDir;
                            ExpandFolder = currentFolder;
                            ProcessNewMedia(result.TheCat, currentFolder);
                        }
                        // A real filter, one that is non-empty and is not the localized
                        // placeholder, is reapplied through the debounce timer. Otherwise, if any
                        // expander's first item is still marked filtered, filtering is switched
                        // off and the deferred filter pass is queued.
                        if (ControlsHelper.NotNullAndEmpty(_filterText.ToString()) &&
                           ControlsHelper.NotEquals(_filterText.ToString(), Framework.UI.Localization.LocalizedString.GetStringResource("Filter")))
                        {
                            debounceTimer.Debounce(55, _deferFiltering);
                        }
                        else
                        {
                            if (result.TheWBUSListPerExpander.Values.Any(va => va.FirstOrDefault() != null &&
                            (va).FirstOrDefault().IsFiltered))
                            {
                                Filtering(IsFiltering: !true);
                                debounceTimer.Debounce(55, _deferFiltering);
                            }
                        }
                        var firstDictItem = dictFilesPerExp.First();
                        {
                            // Outside the Titles frame, the saved offset is restored and layout
                            // updated at once; under Titles the view always starts at the top.
                            if (ControlsHelper.FastEquals(_parentFrameWorkName, "Titles") == false)
                            {
                                scrollViewer1.ScrollToVerticalOffset(dblVerticalOffsetScrollViewer);
                                scrollViewer1.UpdateLayout();
                            }
                            else
                            {
                                scrollViewer1.ScrollToTop();
                            }
                        }

                        // Controls for the visible items are created, then thumbnail creation is
                        // deferred by 55.3 ms. A stored new-file event, if one exists, is replayed
                        // afterwards.
                        CreateWB4Visible(false);
                        _deferThumbnailCreation.Defer(TimeSpan.FromMilliseconds(55.3));

                        if (_rfceaStored != null)
                        {
                            OnFileBrowserNewReceived(_rfceaStored);
                        }
                    }
                }
                else
                {
                    // Revisit while scrolling or resizing: pending expander work is cancelled, and
                    // the visited pair built from the previous category and folder name is
                    // removed. Because TryReset fails once Cancel has run, the token source is
                    // replaced by a new one.
                    if (scrollviewer1Schrolling | scrollviewer1Sizing)
                    {
                        _tviExpCanTokenSrc.Cancel();
                        if (!_tviExpCanTokenSrc.TryReset())          // otherwise, if we are stuck in a foreach iteration that created those threads, its broken, so this suppose to restart it
                        {
                            _tviExpCanTokenSrc.Dispose();
                            _tviExpCanTokenSrc = null;
                            _tviExpCanTokenSrc = new CancellationTokenSource();
                        }
                        _directoriesVisited.Remove(new Pair<DirectoryProperties.ShortcutType, string>(oldCategory, oldFolderName));
                    }
                    else if (_tviExpCanTokenSrc.IsCancellationRequested)
                    {
                        // A source that has already been cancelled cannot be reset, so here too it
                        // is disposed and replaced before being reused.
                        if (!_tviExpCanTokenSrc.TryReset())
                        {
                            _tviExpCanTokenSrc.Dispose();
                            _tviExpCanTokenSrc = new CancellationTokenSource();
                        }
                    }

                    // The controls are cleared, then the cached per-expander lists are rebound
                    // without rescanning the folder.
                    ClearControls(true, Ignore1stExpander: false);

                    var result1 = LookUpMotherListBySideBarItemPath[m_CurrentLocationPath].
                      Where(cCc => cCc.TheCat == CurrentCategory).FirstOrDefault();

                    if (result1 == null)
                    {
                        result1 = LookUpMotherListBySideBarItemPath[m_CurrentLocationPath + "\\"].
                          Where(cCc => cCc.TheCat == CurrentCategory).FirstOrDefault();
                    }

                    if (result1 != null) // can be the case if there is a duplicate folder in the orphan collection, and if that folder has not started printing thumbnails yet
                    {
                        if (result1.TheCat == CurrentCategory && result1.TheWBUSListPerExpander != null)
                        {
                            ConcurrentDictionary<String, ThreadSafeObservableCollection<FileIconSource>> dictWBUSListPerExp = result1.TheWBUSListPerExpander;

                            if (dictWBUSListPerExp.Count != 0)
                            {
                                // Keys are sorted so that the i-th sorted key goes to the expander
                                // returned by GetListBox(i). For example, keys B and A give A to
                                // expander 0 and B to expander 1.
                                var KeySorted = new List<string>(dictWBUSListPerExp.Keys);
                                KeySorted.Sort();

                                for (int count = 0; count < dictWBUSListPerExp.Count; ++count)
                                {
                                    ThreadSafeObservableCollection<FileIconSource> bitlist;
                                    if ((count < KeySorted.Count) && KeySorted.ElementAt(count) != null &&
                                       dictWBUSListPerExp.TryGetValue(KeySorted.ElementAt(count), out bitlist))
                                    {
                                        // AreWeClosingDownShop is checked before each expander, so
                                        // shutting down stops the loop between expanders.
                                        if (AreWeClosingDownShop()) break;
                                        Expander exp = GetListBox(count);
                                        // the pattern keeps getting useful when needing to stop the queing before it finishes
                                        ListBox lb = (ListBox)exp.Content;
                                        // ItemsSource is cleared before the list box is handed to
                                        // BeenHereBefore.
                                        lb.ItemsSource = null;
                                        
                                        try { 
                                        // InvokeAsync yields a task that wraps BeenHereBefore's
                                        // task. The double await waits for BeenHereBefore itself
                                        // before moving to the next expander. If the token is
                                        // cancelled, the wait ends with
                                        // OperationCanceledException, which is swallowed so the
                                        // loop carries on.
                                        await await Dispatcher.InvokeAsync(() =>
                                            BeenHereBefore(exp, lb, bitlist, result1, count)
                                            , DispatcherPriority.Background, _tviExpCanTokenSrc.Token);
                                        }
                                        catch (OperationCanceledException) { }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any other exception is only written to the trace, and execution continues to the
                // OK button update.
                Trace.WriteLine(e.Message);
            }
            // Queued at Background priority. When expanders exist, OK is enabled exactly when some
            // expander's list box has a selected item; with no expanders its state is left
            // unchanged.
            Ok_Button.Dispatcher.BeginInvoke(() =>
            {
                if (_listOfExpanders != null)
                {
                    if (_listOfExpanders.Count() > 0)
                        Ok_Button.IsEnabled = _listOfExpanders.Any(ex => { var lb = (ListBox)((Expander)ex).Content;
                            return lb.SelectedItems != null && lb.SelectedItems.Count != 0; 
                        });
                }
            }, DispatcherPriority.Background);
        }
    }
}

/*
 * Handles mouse clicks and keyboard focus on the file items shown in the browser's expander list
 * boxes. It keeps three pieces of shared state in step: the list boxes' own selections,
 * _listOfSelectedItems (the filenames handed out by GetSelectedPaths), and
 * _dictSelectedListBoxIndex, which maps each list box to the items it currently holds as the
 * selection start. A preview left click decides whether to leave the selection alone, collapse it
 * to the clicked item, or clear it. Each item's Selected event records its filename and may run
 * the focus handler directly. The focus handler then treats Shift ranges, arrow moves and plain
 * focus differently.
 */
using Components.UI.Controls;
using Components.UI.WindowedControls;
using Components.UI.Styles;
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Media.Animation;
namespace Components.UI.FileBrowsers
{
    public partial class FileBrowser : ModalWindow
    {
        #region Click Events

        /// <summary>
        /// Runs before the list box handles the click, so it can mark the event handled and stop
        /// the list box from changing the selection. It reads the element under the mouse, which
        /// may be the item's Image, TextBlock, or one of several named Borders from the item
        /// template, and resolves it to a filename to compare against the stored selection.
        /// </summary>
        private void ListBoxPreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Queued rather than run now, so it sees the selection after the list box has
            // processed this click; OK is enabled while any expander's list box has at least one
            // selected item.
            Ok_Button.Dispatcher.BeginInvoke(new Action( ()=> {
                if (_listOfExpanders != null && _listOfExpanders.Count()>0)
                    Ok_Button.IsEnabled = _listOfExpanders.Any(le => ((ListBox)le.Content).SelectedItems != null && ((ListBox)le.Content).SelectedItems.Count != 0);
            }));
            // Single-selection case: one list box holding one item. Clicking that same item again
            // is swallowed so the selection stays as it is. Clicking anything else falls through
            // to the list box's normal handling, because this branch always returns.
            if(_dictSelectedListBoxIndex.Count() == 1)
            {

                if(_dictSelectedListBoxIndex.First().Value.Count() == 1)
                {
                    var listBoxItem = _dictSelectedListBoxIndex.First().Value.First();
                    object lbContent = listBoxItem.Content;
                    string ListBoxItemImagePath = string.Empty;

                    // Content that is not a FileIconSource leaves the path empty, so none of the
                    // Tag comparisons below can match and the click is never swallowed.
                    if (lbContent is FileIconSource)
                    {
                     ListBoxItemImagePath = ((FileIconSource)lbContent).Filename;
                    }

                    // no need to clear anything if lbi was clicked on again
                    if ((e.MouseDevice.DirectlyOver is Image &&
                    ListBoxItemImagePath.Equals(((Image)e.MouseDevice.DirectlyOver).Tag)) ||
                     ((e.MouseDevice.DirectlyOver is Border &&
                     ((Border)e.MouseDevice.DirectlyOver).Name.Equals("Bd") &&
                     ((Border)e.MouseDevice.DirectlyOver).TemplatedParent is ListBoxItem &&
                     ListBoxItemImagePath.Equals(((FileIconSource)((ListBoxItem)((Border)e.MouseDevice.DirectlyOver).TemplatedParent).Content).Filename)) ||
                     (e.MouseDevice.DirectlyOver is TextBlock &&
                     ListBoxItemImagePath.Equals(((TextBlock)e.MouseDevice.DirectlyOver).Tag))))
                    {
                        e.Handled = true;
                    }
                    else if (e.MouseDevice.DirectlyOver is Border && 
                        (((Border)e.MouseDevice.DirectlyOver).Name.Equals("Background1_onstate") ||
                        ((Border)e.MouseDevice.DirectlyOver).Name.Equals("Background1") ||
                        ((Border)e.MouseDevice.DirectlyOver).Name.Equals("b2")))
                    {
                        // These inner template borders carry no filename themselves, so the
                        // filename is read from the Tag of the TextBlock named "t2" inside the
                        // nearest enclosing StackPanel.
                        ControlsHelper.FindSpecificParentAndDoAction<StackPanel>(e.MouseDevice.DirectlyOver as Border, (stack) =>
                        {
                            TextBlock child = ControlsHelper.FindChild<TextBlock>(stack, "t2");
                            if (child != null && ListBoxItemImagePath.Equals(child.Tag))
                            {
                                e.Handled = true;
                            }

                        });

                    }
                    else if (e.MouseDevice.DirectlyOver is Border && ((Border)e.MouseDevice.DirectlyOver).Name.Equals("outerborder"))
                    {
                        // The outer border contains "t2" itself, so the search starts at the
                        // border instead of at a parent.
                        TextBlock child = ControlsHelper.FindChild<TextBlock>(e.MouseDevice.DirectlyOver as Border, "t2");
                        if (child != null && ListBoxItemImagePath.Equals(child.Tag))
                        {
                            e.Handled = true;
                        }
                    }
                    return;
                }
            }

            // Clicks directly on an item's "Bd" border, on any TextBlock, or on a "b2" border are
            // left to the list box, and the state is not touched here.
            if (e.MouseDevice.DirectlyOver is Border && ((Border)e.MouseDevice.DirectlyOver).Name.Equals("Bd") && ((Border)e.MouseDevice.DirectlyOver).TemplatedParent is ListBoxItem)
            {
                return;
            }
            if (e.MouseDevice.DirectlyOver is TextBlock)
            {
                return;
            }
            if (e.MouseDevice.DirectlyOver is Border && ((Border)e.MouseDevice.DirectlyOver).Name.Equals("b2"))
            {
                return;
            }

            // A two-item selection is either two items in one list box or one item in each of two
            // list boxes. A plain click, with neither Shift alone nor Control alone held,
            // collapses it to the clicked item. The check is exact equality, so Shift and Control
            // held together still count as a plain click.
            if((_dictSelectedListBoxIndex.Count() == 1 && _dictSelectedListBoxIndex.First().Value.Count() == 2) ||
                (_dictSelectedListBoxIndex.Count()==2 &&
                _dictSelectedListBoxIndex.Values.All(list => list.Count() ==1)))
            {
                if (!(Keyboard.Modifiers == ModifierKeys.Shift || Keyboard.Modifiers == ModifierKeys.Control))
                {

                
                // Same element-to-filename resolution as above, but here the Tag values are read
                // out rather than compared; a Tag that is not a string gives null, which the
                // emptiness check below rejects.
                string ListBoxItemImagePath = string.Empty;
                if (e.MouseDevice.DirectlyOver is Image)
                {
                    ListBoxItemImagePath = ((Image)e.MouseDevice.DirectlyOver).Tag as string;
                }
                else if (e.MouseDevice.DirectlyOver is Border && ((Border)e.MouseDevice.DirectlyOver).Name.Equals("Bd") && ((Border)e.MouseDevice.DirectlyOver).TemplatedParent is ListBoxItem)
                {
                    ListBoxItemImagePath = ((FileIconSource)((ListBoxItem)((Border)e.MouseDevice.DirectlyOver).TemplatedParent).Content).Filename ;
                }
                else if (e.MouseDevice.DirectlyOver is TextBlock)
                {
                    ListBoxItemImagePath = ((TextBlock)e.MouseDevice.DirectlyOver).Tag as string;
                }
                else if (e.MouseDevice.DirectlyOver is Border && (((Border)e.MouseDevice.DirectlyOver).Name.Equals("Background1_onstate") || ((Border)e.MouseDevice.DirectlyOver).Name.Equals("Background1") || ((Border)e.MouseDevice.DirectlyOver).Name.Equals("b2")))
                {
                    ControlsHelper.FindSpecificParentAndDoAction<StackPanel>(e.MouseDevice.DirectlyOver as Border, (stack) =>
                    {
                        TextBlock child = ControlsHelper.FindChild<TextBlock>(stack, "t2");
                        if (child != null)
                        {
                            ListBoxItemImagePath = child.Tag as string;
                        }

                    });

                }
                else if (e.MouseDevice.DirectlyOver is Border && ((Border)e.MouseDevice.DirectlyOver).Name.Equals("outerborder"))
                {
                    TextBlock child = ControlsHelper.FindChild<TextBlock>(e.MouseDevice.DirectlyOver as Border, "t2");
                    if (child != null)
                    {
                        ListBoxItemImagePath = child.Tag as string;
                    }
                }


                // Looks in each list box under the mouse that has a selection for a selected item
                // whose filename matches the click. Only the first match is kept. The loop still
                // clears SelectedItem on every list box, the matching one included.
                if (!string.IsNullOrEmpty(ListBoxItemImagePath))
                {
                    
                        bool bFound = false;
                        ListBox lbx = null;
                        FileIconSource wbus = null;
                        if (_listOfExpanders != null)
                        {
                            _listOfExpanders.ForEach(Exp =>
                            {
                                var c = Exp.Content as ListBox;
                                if (!bFound && c.IsMouseOver && c.SelectedItems.Count != 0)
                                {
                                    foreach (FileIconSource p in c.SelectedItems.Cast<FileIconSource>())
                                    {
                                        if (p.Filename.Equals(ListBoxItemImagePath))
                                        {
                                            lbx = c;
                                            wbus = p;
                                            bFound = true;
                                            break;
                                        }
                                    }
                                }
                               (c as ListBox).SelectedItem = null;
                            });
                        }

                        if (!bFound || lbx == null || wbus == null)
                        {
                            // not found, listboxitem not clicked on properly
                            return;
                        }
                        
                        // The stored selection now holds just the clicked list box and its
                        // container for the matched item.
                        _dictSelectedListBoxIndex.Clear();
                        var lbi = lbx.ItemContainerGenerator.ContainerFromItem(wbus) as ListBoxItem;
                        _dictSelectedListBoxIndex.Add(lbx, new List<ListBoxItem>() { lbi });
                        // Reselection is queued because SelectedItem was just set to null in the
                        // loop above; doing it after the current input processing restores only
                        // the clicked item.
                        lbx.Dispatcher.BeginInvoke(new Action<ListBox, FileIconSource>((LB, WBUS) =>
                        {
                            LB.SelectedItem = WBUS;
                        }), lbx, wbus);

                        // Iterates over a copy because items are removed from _listOfSelectedItems
                        // during the loop. Afterwards only the clicked filename remains, or the
                        // list is empty if it was not recorded.
                        foreach (var s in new List<string>(_listOfSelectedItems))
                            if (!s.Equals(wbus.Filename))
                                _listOfSelectedItems.Remove(s);
                    } 
                }
            }
            else if (Keyboard.Modifiers != ModifierKeys.Control)
            {
                        // Any other selection shape, clicked without Control, clears every list
                        // box and both stores. With Control held, nothing here changes, so the
                        // list box's own toggle applies.
                        if (_listOfExpanders != null && _listOfExpanders.Count() > 0)
                        {
                            _listOfExpanders.All(Exp =>
                            {
                                (((ListBox)Exp.Content)).SelectedItem = null;
                                
                                return true;
                            });
                        }
                    _listOfSelectedItems.Clear();
                    _dictSelectedListBoxIndex.Clear();
            }
        }

        /// <summary>
        /// Only acts once the item is loaded. When bSelectionIsInReverse is exactly false (not
        /// null), the filename is added to _listOfSelectedItems, and duplicates are skipped.
        /// </summary>
        private void ListBoxItemSelected(object sender, RoutedEventArgs e)
        {
            var lbi = sender as ListBoxItem;
            if (lbi !=null && ((FrameworkElement)lbi).IsLoaded)
            {
                if (bSelectionIsInReverse != null)
                {
                    if (bSelectionIsInReverse == false)
                    {
                        FileIconSource fileiconsource = lbi.Content as FileIconSource;
                        if (fileiconsource != null)
                        {
                            string myfilename = fileiconsource.Filename;

                            if (!_listOfSelectedItems.Contains(myfilename))
                            {
                                _listOfSelectedItems.Add(myfilename);
                            }

                            // A selection that did not arrive through keyboard focus, and not
                            // during a rubber-band drag over stackPanel1, is passed to the focus
                            // handler with a null event. That way the stored selection is updated
                            // the same way as for a focused item.
                            if ( !_gotKeyboardFocus && !FileBrowserRubberBanding.GetIsDragging(stackPanel1))
                            {
                                ListBoxItemGotKeyboardFocus(sender as ListBoxItem, null);
                            }
                        }
                    }
                }

                // Queued at Background priority so the OK state is computed after the selection
                // change has settled.
                Ok_Button.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (_listOfExpanders != null && _listOfExpanders.Count() > 0)
                        Ok_Button.IsEnabled = _listOfExpanders.Any(exp => ((ListBox)exp.Content).SelectedItems != null && ((ListBox)exp.Content).SelectedItems.Count != 0);
                }),DispatcherPriority.Background, null);
            }

        }
        #endregion

        #region Other

        /// <summary>
        /// Returns the field itself rather than a copy, so later selection changes show up in the
        /// returned list and changes made by the caller affect the browser.
        /// </summary>
        public List<string> GetSelectedPaths()
        {
            return _listOfSelectedItems;
        }

        /// <summary>
        /// _gotKeyboardFocus is set first so that ListBoxItemSelected does not call back into this
        /// handler while selections are being changed below. Focus that arrives while the mouse is
        /// over a context menu is ignored, and the flag stays set in that case.
        /// </summary>
        private void ListBoxItemGotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            _gotKeyboardFocus = true;
            bool bCameHereFromContextMenu = false;
            ControlsHelper.FindSpecificParentOrTemplatedParentAndDoAction<ContextMenu>(Mouse.DirectlyOver as FrameworkElement, (cm) =>
            {
                bCameHereFromContextMenu = true;
            });

            if (bCameHereFromContextMenu)
            {
                return;
            }

            // A Shift range in multiple-select mode only runs when bIsUsingShift is set. Otherwise
            // the handler does nothing except mark the event handled.
            if (Keyboard.Modifiers == ModifierKeys.Shift && _selectMode == SelectionMode.Multiple)
            {
                if (bIsUsingShift)
                {
                    // Trims the stored selection back to its first entry. Three items in one list
                    // box become one; with two list boxes whose first holds one item, the second
                    // list box is dropped.
                    if (_dictSelectedListBoxIndex.Count == 1 && _dictSelectedListBoxIndex.First().Value.Count() >= 2)
                    {
                        _dictSelectedListBoxIndex.First().Value.RemoveRange(1, _dictSelectedListBoxIndex.First().Value.Count() - 1);
                    }
                    else if (_dictSelectedListBoxIndex.Count() == 2)
                    {
                        if (_dictSelectedListBoxIndex.First().Value.Count() == 1)
                        {
                            _dictSelectedListBoxIndex.Remove(_dictSelectedListBoxIndex.Last().Key);
                        }
                    }


                    // The focused item is added as the range end next to the kept start. All
                    // visible selections and recorded paths are cleared, and DoMultiSelect
                    // rebuilds them from the stored selection.
                    ControlsHelper.FindSpecificParentOrTemplatedParentUsingVisualTreeAndDoAction<ListBox>(((ListBoxItem)sender) as FrameworkElement, (listbox) =>
                    {
                        if (_dictSelectedListBoxIndex.ContainsKey(listbox))
                        {
                            _dictSelectedListBoxIndex[listbox].Add(((ListBoxItem)sender));
                        }
                        else
                        {
                            _dictSelectedListBoxIndex.Add(listbox, new List<ListBoxItem>() { (ListBoxItem)sender });
                        } 

                        _listOfExpanders.All(Exp =>
                        {
                            ((ListBox)Exp.Content).SelectedItems.Clear();

                            return true;
                        });

                        _listOfSelectedItems.Clear();

                        DoMultiSelect((ListBoxItem)sender);
                    });
                }
            }
            else if (Keyboard.IsKeyDown(Key.Down) || Keyboard.IsKeyDown(Key.Up) || Keyboard.IsKeyDown(Key.Left) || Keyboard.IsKeyDown(Key.Right))
            {
                // Arrow-key navigation moves to a single selection: only the focused item stays
                // selected, and it becomes the only stored entry.
                FileIconSource myWbus = ((ListBoxItem)sender).Content as FileIconSource;
                ControlsHelper.FindSpecificParentOrTemplatedParentUsingVisualTreeAndDoAction<ListBox>(((ListBoxItem)sender) as FrameworkElement, (listbox) =>
                {
                    if (_selectMode == SelectionMode.Multiple)
                    {
                        _listOfExpanders.All(Exp =>
                        {
                            ((Exp.Content) as ListBox).SelectedItem = null;
                            return true;
                        });
                    }

                    _listOfSelectedItems.Clear();

                    listbox.SelectedItem = myWbus;

                    _dictSelectedListBoxIndex.Clear();
                    _dictSelectedListBoxIndex.Add(listbox, new List<ListBoxItem>() { ((ListBoxItem)sender) });
                    
                    // Resetting the flag lets later mouse-driven Selected events call this handler
                    // again.
                    _gotKeyboardFocus = false;
                });
                bIsUsingShift = false;

            }
            else
            {
                // Plain focus, for example from a click: focus goes to the window itself. If this
                // item is already the only stored entry, nothing changes.
                base.Focus();
                if (_dictSelectedListBoxIndex.Count() == 1 && _dictSelectedListBoxIndex.First().Value.Any(lbi => lbi == ((ListBoxItem)sender)))
                {
                    return;
                }
                // In multiple mode with Control held, the existing list box selections are kept so
                // Control-click can add to them. In every other case all list boxes are cleared
                // first.
                if ((_selectMode == SelectionMode.Multiple && Keyboard.Modifiers != ModifierKeys.Control) ||
                     (_selectMode != SelectionMode.Multiple))
                {
                    _listOfExpanders.All(ex =>
                    {
                        ListBox lbcontent = (ListBox)ex.Content;
                        lbcontent.SelectedItem = null;
                        lbcontent.SelectedIndex = -1;
                            return true;
                    });

                    _gotKeyboardFocus = false;
                }
                // The stored selection is reset to only the focused item in every case, so the
                // next Shift range starts from it.
                _dictSelectedListBoxIndex.Clear();

                ControlsHelper.FindSpecificParentOrTemplatedParentUsingVisualTreeAndDoAction<ListBox>(((ListBoxItem)sender) as FrameworkElement, (listbox) =>
                {
                    _dictSelectedListBoxIndex.Add(listbox, new List<ListBoxItem>() { ((ListBoxItem)sender) });


                });

                bIsUsingShift = false;

            }


            // e is null when this handler is called from ListBoxItemSelected, so there is no
            // routed event to mark.
            if (e != null)
                e.Handled = true;

        }
        #endregion

    }
}

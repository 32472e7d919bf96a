/*
 * A window for editing the macro global variables in a two-column grid, working on a copy that is
 * written back to MacroVariables.GlobalVars only on Apply or OK. ResetDataGrid loads a working
 * dictionary and a DataTable from the globals. Each committed row edit is checked and mirrored
 * into the dictionary, and the table is rolled back with RejectChanges when the edit is refused.
 * Closing the window only hides it. Cancel clears the working dictionary, so the next time the
 * window is shown it reloads from the globals, and outside changes to the globals rebuild the grid
 * unless this window is the one applying them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Components.UI.Macros
{
    /// <summary>
    /// Interaction logic for GlobalVariablesConfiguration.xaml
    /// </summary>
    public partial class GlobalVariablesConfiguration : Window
    {
        /// <summary>
        /// Set while OnDataGridRowEditEnding calls CommitEdit, because that call raises
        /// RowEditEnding again and the nested call must do nothing.
        /// </summary>
        private bool m_committing_row;
        /// <summary>
        /// Column 0 holds the variable name and column 1 the value; the code reads both by index.
        /// Its last AcceptChanges marks the state that RejectChanges returns to.
        /// </summary>
        private DataTable m_item_source;

        /// <summary>
        /// Pending name-to-value pairs. Names are kept without surrounding spaces or braces, and
        /// the dictionary is empty while the window is closed.
        /// </summary>
        Dictionary<string, string> m_working_vars = new Dictionary<string, string>();
        private bool m_am_subscribed;

        /// <summary>
        /// True only while OnApplyButtonClicked rewrites the globals, so OnGlobalVariablesChanged
        /// skips reloading the grid from values this window just wrote.
        /// </summary>
        private bool m_applying_changes;


        //======================================================================
        public GlobalVariablesConfiguration()
        {
            InitializeComponent();
            this.Closing += Window_Closing;
        }

        //======================================================================
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close keeps this instance alive so it can be shown again; collapsing
            // it runs the same hide path as Cancel in OnVisibilityChanged.
            e.Cancel = true;
            Visibility = Visibility.Collapsed;
        }

        //======================================================================
        void OnDataGridRowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            if(e.EditAction == DataGridEditAction.Commit)
            {
                if(!m_committing_row)
                {
                    if(e.Row.Item is DataRowView view)
                    {
                        try
                        {
                            // A new row that has not yet been committed has no Current version, so
                            // its original name and value read as empty.
                            bool hasCurrent = view.Row.HasVersion(DataRowVersion.Current);
                            // Trimming spaces and braces makes "{ foo }" and "foo" the same key,
                            // for example "{ foo }" becomes "foo".
                            string originalName = (hasCurrent ? view.Row[0, DataRowVersion.Current] : "").ToString().Trim([' ', '{', '}']).Trim();
                            string originalValue = (hasCurrent ? view.Row[1, DataRowVersion.Current] : "").ToString();
                            // Values that are only whitespace are kept as typed; any other value
                            // loses its leading and trailing whitespace.
                            originalValue = String.IsNullOrWhiteSpace(originalValue) ? originalValue : originalValue.Trim();


                            m_committing_row = true;
                            // After this commit, ItemArray holds the edited values, while the
                            // strings captured above still hold the values from before the edit.
                            VariableDataGrid.CommitEdit(DataGridEditingUnit.Row, true);

                            string name = view.Row.ItemArray[0].ToString().Trim([' ', '{', '}']).Trim();
                            string value = view.Row.ItemArray[1].ToString();
                            value = String.IsNullOrWhiteSpace(value) ? value : value.Trim();

                            // Clearing the name deletes the selected row and drops the old key
                            // from the working set.
                            if (string.IsNullOrEmpty(name))
                            {
                                OnDeleteRowMenuItemClicked(sender, new RoutedEventArgs());
                                m_working_vars.Remove(originalName);
                                return;
                            }

                            if (MacroVariables.IsVariableNameValid(name))
                            {
                                // Accepted when the name is unchanged or not already used by
                                // another row. A rename such as "a" to "b" removes "a" before
                                // storing "b", so the dictionary keeps one key per row.
                                if (originalName == name || !m_working_vars.ContainsKey(name))
                                {
                                    if (originalName != name)
                                    {
                                        m_working_vars.Remove(originalName);
                                    }

                                    m_working_vars[name] = value;
                                    m_item_source.AcceptChanges();
                                    return;
                                }
                            }
                            // An invalid name, or one that duplicates another row, reverts the
                            // table to its last accepted state, which undoes this edit.
                            m_item_source.RejectChanges();
                        }
                        catch
                        {
                            m_item_source.RejectChanges();
                        }
                        finally
                        {
                            m_committing_row = false;
                        }
                    }
                }
            }
        }

        //======================================================================
        void OnApplyButtonClicked(object sender, RoutedEventArgs e)
        {
            m_applying_changes = true;
            // The globals are replaced as a whole, so names removed in the grid disappear from
            // GlobalVars too.
            MacroVariables.GlobalVars.Clear();
            foreach (KeyValuePair<string, string> kvp in m_working_vars)
                MacroVariables.GlobalVars[kvp.Key] = kvp.Value;

            MacroVariables.SerializeGlobals();

            m_applying_changes = false;
        }

        //======================================================================
        void OnOKButtonClicked(object sender, RoutedEventArgs e)
        {
            OnApplyButtonClicked(sender, e);
            // Cancel runs after Apply so the window hides and unsubscribes only once the new
            // values are stored and serialized.
            OnCancelButtonClicked(sender, e);
        }

        //======================================================================
        void OnCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            // Clearing the working set here is what makes OnVisibilityChanged reload from the
            // globals the next time the window is shown.
            MacroVariables.GlobalVariablesChanged -= OnGlobalVariablesChanged;
            m_am_subscribed = false;
            m_working_vars.Clear();
            Visibility = Visibility.Collapsed;
            e.Handled = true;
        }

        //======================================================================
        private void OnValueKeyDown(object sender, KeyEventArgs e)
        {
            TextBox text = sender as TextBox;
            if (text == null)
                return;

            if (e.Key == Key.Return || e.Key == Key.Enter)
            {
                // Shift+Enter inserts a line break at the caret instead of ending the edit. With
                // "abcdef" and the caret at 3, the text becomes "abc\r\ndef" and the caret moves
                // to 5. Plain Enter is left unhandled so the grid can commit the row.
                if(Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    int index = text.CaretIndex;
                    text.Text = text.Text.Insert(index, "\r\n");
                    text.CaretIndex = index + "\r\n".Length;
                    e.Handled = true;
                }
            }
        }

        //======================================================================
        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(Visibility == Visibility.Collapsed)
            {
                if(GlobalVariablesConfigurationWindow != null && GlobalVariablesConfigurationWindow.IsVisible)
                {
                    GlobalVariablesConfigurationWindow.Close();
                }
            }
            else
            {
                // Changes left pending in the working set survive a hide and show; the grid
                // reloads only when the working set is empty.
                if (m_working_vars == null || !m_working_vars.Any())
                {
                    ResetDataGrid();
                    if(!m_am_subscribed)
                        MacroVariables.GlobalVariablesChanged += OnGlobalVariablesChanged;
                }
            }
        }

        //======================================================================
        private void OnGlobalVariablesChanged(object sender, EventArgs e)
        {
            if (m_applying_changes)
                return;

            Framework.UI.NetUtilities.InvokeIfNecessary(() =>
            {
                // Pairs are stored as (column display index, table row index) so the selection can
                // be restored after the rebuild replaces every row object.
                List<KeyValuePair<int, int>> selected_cells = new List<KeyValuePair<int, int>>();
                foreach (DataGridCellInfo cell in VariableDataGrid.SelectedCells)
                {
                    DataRow data_row = (cell.Item as DataRowView)?.Row;
                    if(data_row != null)
                    {
                        int row_idx = m_item_source.Rows.IndexOf(data_row);
                        selected_cells.Add(new KeyValuePair<int, int>(cell.Column.DisplayIndex, row_idx));
                    }
                }

                ResetDataGrid();

                foreach (var item in selected_cells)
                {
                    // Cells whose row or column no longer exists after the rebuild are dropped
                    // from the selection.
                    if (VariableDataGrid.Items.Count > item.Value)
                    {
                        if (VariableDataGrid.Columns.Count > item.Key)
                        {
                            DataGridCellInfo cell = new DataGridCellInfo(VariableDataGrid.Items[item.Value], VariableDataGrid.Columns[item.Key]);
                            VariableDataGrid.SelectedCells.Add(cell);
                        }
                    }
                }
            });
        }

        //======================================================================
        private void ResetDataGrid()
        {
            // The copy drops any edits that were not applied and becomes the new working set.
            m_working_vars = new Dictionary<string, string>(MacroVariables.GlobalVars);
            m_item_source.Rows.Clear();
            foreach (var pair in m_working_vars)
            {
                var data_row = m_item_source.NewRow();

                if (data_row == null)
                    break;

                // Loading stops if the table has fewer than the two columns that are written
                // below.
                if (data_row.ItemArray.Length < 2)
                    break;

                data_row[0] = pair.Key;
                data_row[1] = pair.Value;
                m_item_source.Rows.Add(data_row);
            }

            if (m_item_source.Rows.Count == 0)
                m_item_source.Rows.Add(m_item_source.NewRow()); // There must be at least one row for direct editing to work correctly

            // Marks all rows as unchanged, so a later RejectChanges returns the grid to exactly
            // this loaded state.
            m_item_source.AcceptChanges();
        }

        //======================================================================
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                // Sets the private _ownerHandle field of Window through reflection to the main
                // window's native handle. It is skipped in the designer, where there is no running
                // application main window.
                typeof(Window).InvokeMember("_ownerHandle",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.SetField | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public,
                null, this, new object[] { new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle });

                CreateDataTable();

                IsVisibleChanged += OnVisibilityChanged;

                VariableDataGrid.ContextMenuOpening += OnDataGridContextMenuOpening;
            }
        }

        //======================================================================
        public void FixOwner()
        {
            IntPtr this_handle = IntPtr.Zero;
            // A main window that exposes a switcher handle is preferred as the owner; otherwise
            // its own native handle is used. A zero handle leaves the owner unchanged.
            if (Application.Current.MainWindow is Components.UI.Controls.ControlsHelper.IHasSwitcherHwnd handeled_window)
            {
                this_handle = handeled_window.GetSwitcherHandle();
            }
            else
            {
                this_handle = new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle;
            }

            if (this_handle != IntPtr.Zero)
            {
                new System.Windows.Interop.WindowInteropHelper(this).Owner = this_handle;
            }
        }

        //======================================================================
        private void CreateDataTable()
        {
            // Returns early once the grid already has a source, so the table is built and the
            // event handlers are attached only once.
            if (VariableDataGrid.ItemsSource != null)
                return;

            m_item_source = new DataTable();
            m_item_source.DefaultView.AllowEdit = true;
            m_item_source.DefaultView.AllowNew = true;
            m_item_source.DefaultView.AllowDelete = true;
            m_item_source.Columns.Add("Variable Name");
            m_item_source.Columns.Add("Value");

            ResetDataGrid();

            VariableDataGrid.ItemsSource = m_item_source.DefaultView;
            VariableDataGrid.RowEditEnding += OnDataGridRowEditEnding;

            // The flag records this subscription so OnVisibilityChanged does not add a second one
            // while it is still active.
            m_am_subscribed = true;
            MacroVariables.GlobalVariablesChanged += OnGlobalVariablesChanged;
        }

        //======================================================================
        private void OnDataGridContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (VariableDataGrid?.ContextMenu != null)
            {
                // The grid's context menu is opened directly and the event is marked handled.
                VariableDataGrid.ContextMenu.IsOpen = true;
            }
            e.Handled = true;
        }

        //======================================================================
        private void OnInsertMenuItemClicked(object sender, RoutedEventArgs e)
        {
            // assert
            if (m_item_source == null)
                return;

            var cheat_row = m_item_source.NewRow();

            // A blank row is inserted at the selected index, or appended when nothing is selected
            // or the index is at or past the row count. Accepting changes makes the blank row part
            // of the state that a later RejectChanges returns to.
            if (VariableDataGrid.SelectedIndex != -1 || VariableDataGrid.SelectedItems.Count > 0)
            {
                int row_index = VariableDataGrid.SelectedIndex;
                
                if(row_index < m_item_source.Rows.Count)
                {
                    m_item_source.Rows.InsertAt(cheat_row, row_index);
                }
                else
                {
                    m_item_source.Rows.Add(cheat_row);
                }
            }
            else
            {
                m_item_source.Rows.Add(cheat_row);
            }

            m_item_source.AcceptChanges();
        }

        //======================================================================
        private void OnDeleteRowMenuItemClicked(object sender, RoutedEventArgs e)
        {
            // assert
            if (m_item_source == null)
                return;

            // When whole rows are not selected, such as in cell selection, the rows of the
            // selected cells are added to SelectedItems so the loop below can remove them.
            if(VariableDataGrid.SelectedItems.Count < 1)
            { 
                foreach(DataGridCellInfo cell in VariableDataGrid.SelectedCells)
                {
                    if (cell.IsValid && cell.Item is DataRowView)
                    {
                        var data_row = (cell.Item as DataRowView).Row;
                        int index = m_item_source.Rows.IndexOf(data_row);
                        var obj = VariableDataGrid.Items[index];
                        if (obj != null && !VariableDataGrid.SelectedItems.Contains(obj))
                        {
                            VariableDataGrid.SelectedItems.Add(obj);
                        }
                    }
                }
            }

            List<DataRow> delete_rows = new List<DataRow>();
            foreach (var selected_row in VariableDataGrid.SelectedItems)
            {
                // Grid items are mapped to table rows by position.
                int row_index = VariableDataGrid.Items.IndexOf(selected_row);
                if( row_index > -1 && row_index < m_item_source.Rows.Count)
                    delete_rows.Add(m_item_source.Rows[row_index]);
            }

            bool changed = false;
            foreach (var row in delete_rows)
            {
                if (row.ItemArray[0] != null)
                {
                    try
                    {
                        // The key is normalized the same way as in row edits, so a row showing
                        // "{x}" removes the key "x".
                        string data = row.ItemArray[0].ToString().Trim([' ', '{', '}']).Trim();
                        if (m_working_vars.ContainsKey(data))
                        {
                            m_working_vars.Remove(data);
                            changed = true;
                        }

                        m_item_source.Rows.Remove(row);
                    }
                    catch { }
                }
            }

            // AcceptChanges runs only when a working-set key was removed.
            if (changed)
            {
                m_item_source.AcceptChanges();
            }
        }
    }
}

/*
 * Hosts one row of the publishing queue, bound through DataContext to a QueueItem, and turns
 * mouse, keyboard, context-menu and drag-drop input into calls on the static QueueManager and
 * QueueReorderManager. The constructor picks the standard or extended timecode and preset children
 * according to PublishBinWindow.UsingExtendedExportWindow and wires the input handlers, while
 * OnLoaded and OnUnloaded attach and detach the AccountManager events. The row's AccountInfo list
 * is rebuilt by UpdateAccountItems and merged by OnAccountCollectionChanged, and selection changes
 * on subscribed entries are saved through PublishingServices. Double-clicking an editable cell
 * starts in-place editing of the title, custom or comment text; that state lives in the editing
 * fields, is filtered by FieldBeingEdited_tb_TextChanged and is torn down by EndFieldEditing.
 */
using Components.UI.Publishing.Data;
using Framework.Publishing;
using Framework.Publishing.Descriptors;
using Framework.UI;
using Framework.UI.Localization;
using Modules.UI.Importing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static Framework.Publishing.QueueManager;
using Components.UI.Controls;
using Components.UI.Config;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Windows.Shapes;

namespace Components.UI.Publishing
{
	public partial class QueueItemControl
	{
		/// <summary>
		/// Points at either the standard or the extended timecode display from the XAML, chosen
		/// once in the constructor; all later code goes through this field rather than the named
		/// elements.
		/// </summary>
		private TimeCodeDisplay TimeCodeDisplay_tcd;
		/// <summary>
		/// Same choice as the timecode field, for the preset control; IsMouseOverControl tests
		/// against it to tell clicks on the preset area apart from clicks on the rest of the row.
		/// </summary>
		private QueueItemPresetControl QueueItemPreset_qipc;

        public GridHandler GridHandler
        {
            get { return GetValue(GridHandlerProperty) as GridHandler; }
            set { SetValue(GridHandlerProperty, value); }
        }

        public bool EnableUpdatedExportWindow
        {
            get { return (bool)GetValue(EnableUpdatedExportWindowProperty); }
            set { SetValue(EnableUpdatedExportWindowProperty, value); }
        }

        /// <summary>
        /// The default GridHandler given in the registration metadata is a single object, so every
        /// control that never sets this property shares that one instance.
        /// </summary>
        public static readonly DependencyProperty GridHandlerProperty;
        public static readonly DependencyProperty EnableUpdatedExportWindowProperty;

        const int MOUSE_SINGLE_CLICK = 1;
        const int MOUSE_DOUBLE_CLICK = 2;
        /// <summary>
        /// Found lazily in OnLoaded by walking the visual tree; the mouse handlers read
        /// ExportInProgress and isEditingExportName from it.
        /// </summary>
        PublishBinWindow _publishWindow;
        /// <summary>
        /// Set when PerformSelection selects an unselected row, and cleared by the next
        /// PerformSelection call on an already selected row.
        /// </summary>
        bool JustSelected = false;
        /// <summary>
        /// The nine characters backslash, less-than, greater-than, asterisk, question mark, slash,
        /// double quote, colon and pipe; IsValidChar rejects any of them in edited text.
        /// </summary>
        const string _invalidChars = "\\<>*?/\":|";

        /// <summary>
        /// Editing state: these fields are set together in SetControlsForEditing and cleared
        /// together in EndFieldEditing, so a null queueItemBeingEdited means no edit is open and
        /// both text controls are null too.
        /// </summary>
        QueueItem queueItemBeingEdited;
        FieldBeingEdited fieldBeingEdited = FieldBeingEdited.None;
        TextBox FieldBeingEdited_tb;
        TextBlock FieldBeingEdited_tbl;
        /// <summary>
        /// Text of the field when editing began; Escape restores it. It is not reset when editing
        /// ends, only overwritten by the next edit.
        /// </summary>
        string originalFieldBeingEditText = string.Empty;
        Guid queueItemBeingEditedID = Guid.Empty;
        bool isEditingFieldData = false;
  
        static QueueItemControl()
        {
            // The extended-window flag defaults to false, but the constructor overwrites it right
            // after InitializeComponent.
            EnableUpdatedExportWindowProperty = DependencyProperty.Register("EnableUpdatedExportWindow", typeof(bool), typeof(QueueItemControl), new PropertyMetadata(false));
			GridHandlerProperty = DependencyProperty.Register("GridHandler", typeof(GridHandler), typeof(QueueItemControl), new PropertyMetadata(new GridHandler()));
        }

        public QueueItemControl()
        {
            // Loaded and Unloaded are only wired outside the designer, so design-time instances
            // never touch AccountManager or the window.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Loaded += OnLoaded;
                Unloaded += OnUnloaded;
            }
            
			// Must run before the branch below, because the standard and extended child controls
			// it assigns exist only once the XAML is loaded.
			InitializeComponent();

            EnableUpdatedExportWindow = PublishBinWindow.UsingExtendedExportWindow;
            if (EnableUpdatedExportWindow)
            {
                TimeCodeDisplay_tcd = TimeCodeDisplay_tcd_Extended;
                QueueItemPreset_qipc = QueueItemPreset_qipc_Extended;
            }
            else
            {
                TimeCodeDisplay_tcd = TimeCodeDisplay_tcd_Standard;
                QueueItemPreset_qipc = QueueItemPreset_qipc_Standard;
            }

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Everything in this block talks to static managers or live input, so it is
                // skipped at design time like the Loaded wiring.
                GridHandler.AddInstance();

                // Also attached in OnLoaded after a removal, so the first Loaded does not add a
                // second subscription.
                AccountManager.Accounts.CollectionChanged += OnAccountCollectionChanged;
                AllowDrop = true;
                PreviewKeyDown += OnPreviewKeyDown;
                // PreviewMouseLeftButtonUp and MouseLeftButtonDown share one handler;
                // OnPreviewSelected tells them apart through e.ButtonState.
                LayoutRoot.PreviewMouseLeftButtonUp += OnPreviewSelected;
                LayoutRoot.MouseLeftButtonDown += OnPreviewSelected;
                LayoutRoot.MouseLeftButtonUp += OnSelected;
                TimeCodeDisplay_tcd.IsVisibleChanged += OnTimecodeDisplayVisibilityChanged;


                // Detached in OnUnloaded and attached again in OnLoaded, so the static event does
                // not keep an unloaded row reachable.
                AccountManager.AccountsPropertyChanged += OnAccountsPropertyChanged;
                // All four drag events are handled in the preview phase, so children inside the
                // row do not see queue drags before this control does.
                PreviewDragEnter += OnDragEnter;
                PreviewDragLeave += OnDragLeave;
                PreviewDragOver += OnDragOver;
                PreviewDrop += OnPreviewDrop;

                InitializeContextMenu();
            }
        }

        /// <summary>
        /// Recursively climbs the visual tree from elem and stores the first ancestor of type T in
        /// obj; if none is found obj keeps whatever value it came in with.
        /// </summary>
        private void GetParentByType<T>(DependencyObject elem, ref object obj) where T : class
        {
            DependencyObject parent = VisualTreeHelper.GetParent(elem);
            if (parent != null)
            {
                if (parent is T)
                {
                    obj = parent as T;
                }
                else
                {
                    GetParentByType<T>(parent, ref obj);
                }
            }
        }

		#region Initialization
 
        /// <summary>
        /// Builds the row's context menu in code: Cut, Copy, Paste, a separator and Delete, in that
        /// order. OnPreviewMouseRightButtonUp reaches Paste by its index 2, so inserting items
        /// before it shifts that lookup.
        /// </summary>
        void InitializeContextMenu()
        {
            ContextMenu = new ContextMenu();            
            // The Name values are what OnContextMenuItemClicked compares against to decide which
            // QueueManager operation to run.
            MenuItem cutMenuItem = new MenuItem() { Header = LocalizedString.GetStringResource("Cut"), Name = "Cut_mi", MinWidth = 96 };
            MenuItem copyMenuItem = new MenuItem() { Header = LocalizedString.GetStringResource("Copy"), Name = "Copy_mi" };
            MenuItem pasteMenuItem = new MenuItem() { Header = LocalizedString.GetStringResource("Paste"), Name = "Paste_mi" };
            MenuItem deleteMenuItem = new MenuItem() { Header = LocalizedString.GetStringResource("Delete"), Name = "Delete_mi" };
            cutMenuItem.Click += OnContextMenuItemClicked;
            copyMenuItem.Click += OnContextMenuItemClicked;
            pasteMenuItem.Click += OnContextMenuItemClicked;
            deleteMenuItem.Click += OnContextMenuItemClicked;
            ContextMenu.Items.Add(cutMenuItem);
            ContextMenu.Items.Add(copyMenuItem);
            ContextMenu.Items.Add(pasteMenuItem);
            // The separator is made non-hit-testable so clicking it does nothing.
            ContextMenu.Items.Add(new Separator() { IsHitTestVisible = false });
            ContextMenu.Items.Add(deleteMenuItem);
            PreviewMouseRightButtonDown += OnPreviewMouseRightButtonDown;
            PreviewMouseRightButtonUp += OnPreviewMouseRightButtonUp;
        }
		#endregion

		#region Selection
        /// <summary>
        /// Returns true when the click should be treated as handled, which is whenever the pointer
        /// is outside the preset control. With no modifiers the row becomes the single selection;
        /// with exactly Shift or exactly Control it is added to the multiselection; with both keys
        /// held neither call is made, because the checks use equality rather than HasFlag.
        /// </summary>
        bool PerformSelection()
        {
            bool selected = false;
        	if (DataContext is QueueItem)
        	{
                QueueItem queueItem = DataContext as QueueItem;
                if ( queueItem.IsSelected == false )
                {
                    if (Keyboard.Modifiers == ModifierKeys.None)
                    {
                        QueueManager.SelectItem(queueItem);
                    }

                    if (Keyboard.Modifiers == ModifierKeys.Shift || Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        QueueManager.MultiselectItem(queueItem);
                    }
                    // Example: a click landing inside the preset control returns false, so the
                    // event keeps routing and the preset control receives it.
                    selected = !IsMouseOverControl(QueueItemPreset_qipc);
                    JustSelected = true;
                    return selected;
                }
        	}

            // Second call on an already selected row: removes the drag handler and clears the
            // flag, returning the same handled value as above.
            if ( JustSelected == true)
            {
                MouseLeave -= OnMouseLeave;
                selected = !IsMouseOverControl(QueueItemPreset_qipc);
                JustSelected = false;
            }

        	return selected;
        }
		#endregion

		#region Data
		/// <summary>
		/// Rebuilds the row's AccountInfo list from AccountManager while keeping each account's
		/// previous IsSelected value by ID. Does nothing until the QueueItem reports IsInitialized
		/// true.
		/// </summary>
		void UpdateAccountItems()
		{
			QueueItem queueItem = DataContext as QueueItem;
			if (queueItem == null || queueItem.IsInitialized != true)
            {
                return;
            }
            // A copy taken before Clear, so previous selections can still be looked up after the
            // live collection is emptied.
            List<AccountInfo> accountItems = new List<AccountInfo>(queueItem.Accounts);
            foreach (AccountInfo accountInfo in queueItem.Accounts)
            {
                // Handlers come off the old entries so they stop calling OnItemPropertyChanged
                // once they leave the list.
                accountInfo.PropertyChanged -= OnItemPropertyChanged;
            }
			queueItem.Accounts.Clear();

			List<Account> clipAccounts = AccountManager.GetClipAccounts();
			List<Account> stillAccounts = AccountManager.GetStillAccounts();
			List<Account> accounts = null;
			// Clip accounts are used only for a clip that is not treated as a still; example:
			// IsClip true with ClipAsStill null or false gives clip accounts, and IsClip true with
			// ClipAsStill true gives still accounts.
			if (queueItem.MediaInfo.IsClip == true && queueItem.MediaInfo.ClipAsStill != true)
			{
				accounts = clipAccounts;
			}
			else
			{
				accounts = stillAccounts;
			}


            //  Find Accounts and add them into the queueItem's Account Info List
			foreach (Account account in accounts)
			{
				AccountInfo match = accountItems.Where(item => item.ID == account.ID).FirstOrDefault();

                // An account seen before keeps its old checkbox state; a new one starts from the
                // account's IsDefault flag.
                bool isSelected = (match == null) ? account.IsDefault : match.IsSelected;

				AccountInfo newAccount = new AccountInfo()
				{
					ID = account.ID,
					PresetName = account.PresetName,
					IsSelected = isSelected,
					SiteID = account.SiteID,
				};

				newAccount.PropertyChanged += OnItemPropertyChanged;
				queueItem.Accounts.Add(newAccount);
			}

            // With no matching accounts the row gets one read-only, preselected placeholder entry;
            // it is added without an OnItemPropertyChanged subscription.
            if (accounts.Count == 0)
            {
                AccountInfo newAccount = new AccountInfo()
                {
                    PresetName = "Export Media File",
                    IsReadOnly = true,
                    IsSelected = true,
                };
                queueItem.Accounts.Add(newAccount);
            }
        }
		#endregion
 
		#region Utilities
        /// <summary>
        /// Tests the current pointer position against the element's own render box, edges included.
        /// Example: for a 120 by 30 element, position (120, 0) counts as over it, (121, 5) and (10,
        /// -1) do not.
        /// </summary>
        bool IsMouseOverControl(UIElement element)
        {
            Point mousePos = Mouse.GetPosition(element);
            if (mousePos.X < 0 || mousePos.X > element.RenderSize.Width)
            {
                return false;
            }

            if (mousePos.Y < 0 || mousePos.Y > element.RenderSize.Height)
            {
                return false;
            }

            return true;
        }

 
        /// <summary>
        /// Null-tolerant; top and bottom bars are always set as a pair so only one drop indicator
        /// shows per row.
        /// </summary>
        void SetTopbarVisible(QueueItem controller)
        {
			if (controller != null)
			{
				controller.IsTopbarVisible = true;
				controller.IsBottombarVisible = false;
			}
        }
        void SetBottombarVisible(QueueItem controller)
        {
			if (controller != null)
			{
				controller.IsTopbarVisible = false;
				controller.IsBottombarVisible = true;
			}
        }

        /// <summary>
        /// Splits the row at half its rendered height. Example: height 40, Y 15 chooses the top
        /// bar; Y 20 is not below 20, so the bottom bar is shown.
        /// </summary>
        void PerformDragSettings(Point position, QueueItem controller)
        {
            if (position.Y < RenderSize.Height / 2)
            {
                SetTopbarVisible(controller);
            }
            else
            {
                SetBottombarVisible(controller);
            }
        }
		#endregion
 
		#region Events
        /// <summary>
        /// Subscribes to the events of the bound QueueItem and its account items.
        /// </summary>
		void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Each subscription is removed before it is added, so repeated Loaded events, and the
            // constructor's earlier subscription, never leave duplicate handlers.
            AccountManager.Accounts.CollectionChanged -= OnAccountCollectionChanged;
            AccountManager.Accounts.CollectionChanged += OnAccountCollectionChanged;
            AccountManager.AccountsPropertyChanged -= OnAccountsPropertyChanged;
            AccountManager.AccountsPropertyChanged += OnAccountsPropertyChanged;
            if (DataContext != null)
            {
                QueueItem queueitem = DataContext as QueueItem;
                if (queueitem != null)
                {
                    if (_publishWindow == null)
                    {
                        // Cached after the first successful lookup; later loads reuse the same
                        // window.
                        _publishWindow = WpfUtilities.FindVisualParent<PublishBinWindow>(this);
                    }
                    foreach (AccountInfo account in queueitem.Accounts)
                    {
                        account.PropertyChanged -= OnItemPropertyChanged;
                        account.PropertyChanged += OnItemPropertyChanged;
                    }
                    queueitem.SelectionsChanged -= OnSelectionsChanged;
                    queueitem.Initialized -= OnDataInitialized;

                    queueitem.SelectionsChanged += OnSelectionsChanged;
                    queueitem.Initialized += OnDataInitialized;
                }
            }
        }

        void OnDataInitialized(object sender, EventArgs e)
        {
            UpdateAccountItems();
        }

        private void OnAccountsPropertyChanged(object sender, EventArgs e)
        {
            UpdateAccountItems();
        }

        /// <summary>
        /// Forwards the account chosen on this row to QueueManager as the destination.
        /// </summary>
        void OnSelectionsChanged(object sender, AccountInfo accountInfo)
        {
            QueueManager.SetDestinations(accountInfo);
        }

        /// <summary>
        /// Select item and show the context menu
        /// </summary>
        void OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // While an export runs, right-clicks are swallowed so neither selection nor the
            // context menu changes.
            if (_publishWindow.ExportInProgress == true)
            {
                e.Handled = true;
            }
            else
            {
                if (DataContext != null && DataContext is QueueItem)
                {
                    QueueItem queueitem = DataContext as QueueItem;
                    if (queueitem.IsSelected)
                    {
                        // On an already selected row the existing selection is kept; highlights
                        // are reset and the comment cell is marked when the pointer is over it.
                        QueueManager.ResetHighlightSelections();
                        if (CommentCell.IsMouseOver)
                        {
                            queueitem.IsCommentSelected = true;
                        }

                    }
                    else if (_publishWindow.isEditingExportName == false)
                    {
                        PerformSelection();
                    }
                } 
            }
        }   

        /// <summary>
        /// Handles visuals indicating if the Paste button in the Context Menu should be available
        /// </summary>
        void OnPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_publishWindow.ExportInProgress == true)
            {
                e.Handled = true;
            }
            else
            {
                if (DataContext != null && DataContext is QueueItem)
                {
                    // Right-click release on a row that is still unselected closes the menu and
                    // marks the event handled, so the menu only opens for selected rows.
                    if ((DataContext as QueueItem).IsSelected == false)
                    {
                        ContextMenu.IsOpen = false;
                        e.Handled = true;
                    }

                    // Paste (item index 2) is enabled only while QueueManager's clipboard holds at
                    // least one item.
                    if (ClipboardItems.Count > 0)
                    {
                        (ContextMenu.Items[2] as MenuItem).IsEnabled = true;
                    }
                    else
                    {
                        (ContextMenu.Items[2] as MenuItem).IsEnabled = false;
                    }
                }
            }                      
        }   

        /// <summary>
        /// Cut/ Copy/ Paste/ Delete queue items.
        /// </summary>
        void OnContextMenuItemClicked(object sender, RoutedEventArgs args)
        {
            // Dispatches on the menu item's Name; a sender that is not one of the four named items
            // does nothing.
            if (sender is MenuItem)
            {
                MenuItem menuItem = sender as MenuItem;
                if (menuItem != null)
                {
                    if (menuItem.Name == "Cut_mi")
                    {                       
                        QueueManager.CutSelections();
                    }
                    else if (menuItem.Name == "Copy_mi")
                    {                        
                        QueueManager.CopySelections();
                    }
                    else if (menuItem.Name == "Paste_mi")
                    {                        
                        // Pasted items go above the row whose menu was opened.
                        QueueManager.PasteSelectionsAbove(DataContext as QueueItem);
                    }
                    else if (menuItem.Name == "Delete_mi")
                    {                        
                        QueueManager.DeleteSelections();
                        // After deleting, the first remaining queue item becomes the selection; an
                        // emptied queue leaves nothing selected.
                        if (QueueManager.QueueItems.Count > 0)
                        {
                            QueueManager.SelectItem(QueueManager.QueueItems[0]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan over the invalid-character list; returns false on the first match.
        /// </summary>
        bool IsValidChar(char currChar)
        {
            string invalidChars = _invalidChars;
            for (int i = 0; i < invalidChars.Length; ++i)
            {
                if (invalidChars[i] == currChar)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Closes the open edit: clears every editing and selected flag on the item, copies the
        /// text box value into the display text block, resets the editing fields and unhooks the
        /// text box. Calling it when no edit is open returns immediately.
        /// </summary>
        void EndFieldEditing()
        {
            if (queueItemBeingEdited == null) return;
            
            queueItemBeingEdited.IsCustomEditing = queueItemBeingEdited.IsCommentEditing = queueItemBeingEdited.IsTitleEditing = false;
            queueItemBeingEdited.IsCustomSelected = queueItemBeingEdited.IsCommentSelected = queueItemBeingEdited.IsTitleSelected = false;
            // The display block is updated here because the edited value is shown from the text
            // block once the text box is hidden again.
            FieldBeingEdited_tbl.Text = FieldBeingEdited_tb.Text;

            fieldBeingEdited = FieldBeingEdited.None;
            queueItemBeingEditedID = Guid.Empty;
            queueItemBeingEdited = null;
            isEditingFieldData = false;

            FieldBeingEdited_tb.TextChanged -= FieldBeingEdited_tb_TextChanged;
            FieldBeingEdited_tb.LostFocus -= FieldBeingEdited_tb_LostFocus;
            // Turning Focusable off again keeps the idle text box from taking keyboard focus until
            // the next edit.
            FieldBeingEdited_tb.Focusable = false;
            FieldBeingEdited_tb = null;
            FieldBeingEdited_tbl = null;
        }

        /// <summary>
        /// Only acts during an edit and only for keys coming from a TextBox. Enter and Tab call
        /// SelectItem on the edited item and are handled, so Tab does not move focus and Enter is
        /// not typed. Escape restores the original text with the caret at the end, but leaves the
        /// edit open.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {       
            if (isEditingFieldData)
            {
                TextBox field = e.OriginalSource as TextBox;
                if (field == null) return;
                
                if (e.Key == Key.Enter || e.Key == Key.Tab)
                {
                    QueueManager.SelectItem(queueItemBeingEdited);
                    e.Handled = true;
                }
                else if ( e.Key == Key.Escape)
                {
                    field.Text = originalFieldBeingEditText;       
                    field.CaretIndex = field.Text.Length;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// A cell rectangle is editable when its Tag is exactly two characters starting with E, for
        /// example "ET"; "E" or "ETX" are not.
        /// </summary>
        private bool IsRectangleFieldEditable(Rectangle rect)
        {
            if ( rect != null && rect.Tag != null && rect.Tag.ToString().Length == 2 && rect.Tag.ToString()[0] == 'E' )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the second tag character, such as 'T' for "ET", or '0' when the rectangle is
        /// null or its tag does not match that two-character form.
        /// </summary>
        private char GetRectangleEditableFieldCode(Rectangle rect)
        {
            if (rect != null && rect.Tag != null )
            {
                string rectTag = rect.Tag.ToString();
                if ( rectTag.Length == 2 && rectTag[0] == 'E')
                {
                    return rectTag[1];
                }
            }
            return '0';
        }

        /// <summary>
        /// Starts an edit: 'T' maps to the title cell (always the extended title controls), 'C' to
        /// the custom cell and 'M' to the comment cell. The matching text box takes the text
        /// block's current text, captures the mouse, gets focus and selects all its text.
        /// </summary>
        private void SetControlsForEditing(char fieldName, QueueItem queueItem)
        {
            if (fieldName == 'T')
            {
                fieldBeingEdited = FieldBeingEdited.Title;
                FieldBeingEdited_tb = TitleCell_tb_Extended;
                FieldBeingEdited_tbl = TitleCell_tbl_Extended;

                queueItem.IsTitleEditing = true;
                queueItem.IsTitleSelected = true;
                originalFieldBeingEditText = queueItem.Title;
            }
            else if (fieldName == 'C')
            {
                fieldBeingEdited = FieldBeingEdited.Custom;
                FieldBeingEdited_tb = CustomCell_tb;
                FieldBeingEdited_tbl = CustomCell_tbl;

                queueItem.IsCustomEditing = true;
                queueItem.IsCustomSelected = true;
                originalFieldBeingEditText = queueItem.Custom;
            }
            else if (fieldName == 'M')
            {
                fieldBeingEdited = FieldBeingEdited.Comment;
                FieldBeingEdited_tb = CommentCell_tb;
                FieldBeingEdited_tbl = CommentCell_tbl;

                queueItem.IsCommentEditing = true;
                queueItem.IsCommentSelected = true;
                originalFieldBeingEditText = queueItem.Comment;
            }

            queueItemBeingEdited = queueItem;
            queueItemBeingEditedID = queueItem.ID;
            isEditingFieldData = true;

            // Made focusable before Focus is called below, since EndFieldEditing leaves it
            // non-focusable.
            FieldBeingEdited_tb.Focusable = true;

            FieldBeingEdited_tb.Text = FieldBeingEdited_tbl.Text;
            FieldBeingEdited_tb.CaptureMouse();
            FieldBeingEdited_tb.CaretIndex = FieldBeingEdited_tb.Text.Length;

            // Handlers are attached after Text is set, so copying the text block's value does not
            // pass through the character filter.
            FieldBeingEdited_tb.TextChanged += FieldBeingEdited_tb_TextChanged;
            FieldBeingEdited_tb.LostFocus += FieldBeingEdited_tb_LostFocus;
            FieldBeingEdited_tb.Focus();
            FieldBeingEdited_tb.SelectAll();
        }

        /// <summary>
        /// Leaving the text box ends the edit the same way as clicking outside the field.
        /// </summary>
        private void FieldBeingEdited_tb_LostFocus(object sender, RoutedEventArgs e)
        {
            EndFieldEditingAndRefreshFilename();
        }

        /// <summary>
        /// Text field character restrictions up on paste. Removes invalid chars.
        /// </summary>
        private void FieldBeingEdited_tb_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Strips invalid characters from each inserted range right after the change. The
            // handler detaches itself while it edits Text, because each assignment raises
            // TextChanged again.
            TextBox tb = e.OriginalSource as TextBox;
            if (tb == null) return;
            
            int caretIndex = tb.CaretIndex;
            tb.TextChanged -= FieldBeingEdited_tb_TextChanged;
            foreach (TextChange change in e.Changes)
            {
                if (change.AddedLength > 0)
                {
                    // Walks each added range from its end back to its start so that removing a
                    // character does not shift the positions still to be checked. Example: pasting
                    // a:b at offset 0 checks indices 2, 1, 0; the colon at 1 is removed, leaving
                    // ab, and a caret of 3 moves to 2.
                    for (int insertionIndex = change.Offset + change.AddedLength - 1; insertionIndex >= change.Offset; --insertionIndex)
                    {
                        // Indices past the current text length are skipped, as earlier removals
                        // may have shortened the text.
                        if (insertionIndex >= tb.Text.Length || IsValidChar(tb.Text[insertionIndex]))
                        {
                            continue;
                        }
                        tb.Text = tb.Text.Remove(insertionIndex, 1);
                        --caretIndex;
                        // The caret drops by one per removed character and is clamped at zero.
                        tb.CaretIndex = caretIndex < 0 ? 0 : caretIndex;
                        e.Handled = true;
                    }
                }
            }
            tb.TextChanged += FieldBeingEdited_tb_TextChanged;
        }

        /// <summary>
        /// Used to trigger selection/ de-selection events on queue items.
        /// </summary>
        void OnPreviewSelected(object sender, MouseButtonEventArgs e)
        {
            // During an export every left click on the row is swallowed before any selection logic
            // runs.
            if (_publishWindow.ExportInProgress == true)
            {
                e.Handled = true;
                return;
            }

            QueueItem queueItem = DataContext as QueueItem;
            if ( queueItem == null )
            {
                return;
            }

            // Unlike PerformSelection, this check uses HasFlag, so Shift and Control held together
            // still count.
            bool isShiftOrCtrlKeyDown = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) || Keyboard.Modifiers.HasFlag(ModifierKeys.Control);
            // Clicks on the preset control first close any open edit, then select an unselected
            // row only without modifiers; every other preset click is handled so modifier clicks
            // there do not change the multiselection.
            if ( IsMouseOverControl(QueueItemPreset_qipc) == true )
            {
                if ( isEditingFieldData == true )
                {
                    EndFieldEditingAndRefreshFilename();
                }

                MouseLeave -= OnMouseLeave;
                if ( queueItem.IsSelected == false && !isShiftOrCtrlKeyDown)
                {
                    e.Handled = PerformSelection();
                }
                else
                {
                    e.Handled = true;
                }

                return;

            }
            else if (e.ClickCount == MOUSE_SINGLE_CLICK)
            {

                if (isEditingFieldData == false)
                {
                    QueueManager.ResetHighlightSelections();

                    if (queueItem.IsSelected == false)
                    {
                        if (Keyboard.Modifiers == ModifierKeys.None)
                        {
                            QueueManager.SelectItem(queueItem);
                        }

                        if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) || Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                        {
                            QueueManager.MultiselectItem(queueItem);
                        }
                    }
                    else if (e.ButtonState != MouseButtonState.Released)
                    {
                        QueueManager.SelectItem(queueItem);
                    }
                }
            }
            else if(e.ClickCount == MOUSE_DOUBLE_CLICK)
            {
                Rectangle rect = e.OriginalSource as Rectangle;
                if (rect == null) return;
                if ( rect.Tag != null && rect.Tag.ToString().Length == 2 && rect.Tag.ToString()[0] == 'E' )
                {
                    SetControlsForEditing(rect.Tag.ToString()[1], queueItem);
                }

                MouseLeave -= OnMouseLeave;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Performs item drag handling
        /// </summary>
        void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (isEditingFieldData == true)
            {
                e.Handled = true;
                return;
            }

            MouseLeave -= OnMouseLeave;
            if (IsMouseOverControl(QueueItemPreset_qipc) == false && e.MouseDevice.LeftButton == MouseButtonState.Pressed)
            {
                QueueReorderManager.ConfigureDrag(this);
            }
            e.Handled = true;
        }

        /// <summary>
        /// The edited item is kept in a local because EndFieldEditing nulls queueItemBeingEdited.
        /// Only the extended window then refreshes the export file name for that item and gives
        /// focus back to the export string box.
        /// </summary>
        private void EndFieldEditingAndRefreshFilename()
        {
            if (queueItemBeingEdited == null) return;

            QueueItem editingItem = queueItemBeingEdited;
            EndFieldEditing();

            if (EnableUpdatedExportWindow)
            {
                _publishWindow.RefreshExportFileName(editingItem);
                _publishWindow.ForceFocusToExportStringTextBox();
            }
        }

        /// <summary>
        /// Ends field editing or positions the caret in the field being edited
        /// </summary>
        void OnSelected(object sender, MouseButtonEventArgs e)
        {
            if ( !(DataContext is QueueItem) )
            {
                return;
            }

            if (isEditingFieldData == true)
            {
                Rectangle rect = e.OriginalSource as Rectangle;

                if ( IsRectangleFieldEditable(rect) == false)
                {
                    EndFieldEditingAndRefreshFilename();
                    e.Handled = true;
                    return;
                }

                char rectCode = GetRectangleEditableFieldCode(rect);
                // Moving between the title and custom cells ends the edit; any other editable cell
                // keeps the current edit open and only moves the caret in the current text box.
                if ( (rectCode == 'T' && fieldBeingEdited == FieldBeingEdited.Custom) || ( rectCode == 'C' && fieldBeingEdited == FieldBeingEdited.Title) )
                {
                    EndFieldEditingAndRefreshFilename();
                    e.Handled = true;
                    return;
                }

                //position cursor 
                Point pos = e.MouseDevice.GetPosition(FieldBeingEdited_tb);
                // With snapToText false the index is -1 when the point is not over a character;
                // within 10 units of the left edge that becomes the start. Example: a release at X
                // 4 puts the caret at 0, one at X 200 past the last character puts it at the end.
                int insertionIndex = FieldBeingEdited_tb.GetCharacterIndexFromPoint(pos, false);
                if ( insertionIndex == -1 && pos.X <= 10 )
                {
                    insertionIndex = 0;
                }
                FieldBeingEdited_tb.CaretIndex = insertionIndex == -1 ? FieldBeingEdited_tb.Text.Length : insertionIndex;
            }
        }


        /// <summary>
        /// Subscribes and updates item account items.
        /// </summary>
		void OnAccountCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) 
		{
			QueueItem queueItem = DataContext as QueueItem;
			if (queueItem == null)
			{
				return;
			}

			if (queueItem!= null && queueItem.IsInitialized != true)
			{
				return;
			}
			// The inverse of the clip test in UpdateAccountItems: true for stills and for clips
			// treated as stills.
			bool clipAsStill = (queueItem.MediaInfo.IsClip != true || queueItem.MediaInfo.ClipAsStill == true);
		    ObservableCollection<AccountInfo> accountItems = queueItem.Accounts;
			foreach (Account account in AccountManager.Accounts)
			{
		        // Accounts whose site cannot be found, or whose site does not support this media
		        // kind, are not added.
		        Site site = SiteManager.Find(account.SiteID);
		        if (site == null)
		        {
		            continue;
		        }
                if (clipAsStill && !site.Formats.StillsSupported)
                {
                    continue;
                }
                if (!clipAsStill && !site.Formats.ClipsSupported)
                {
                    continue;
                }

                AccountInfo newAccount;
			    AccountInfo match = accountItems.FirstOrDefault(localItem => localItem.ID == account.ID);
			    // Only accounts not already on the row are added, and they start unselected.
			    if (match == null)
			    {
			        newAccount = new AccountInfo()
			        {
			            ID = account.ID,
			            PresetName = account.PresetName,
			            IsSelected = false,
			            Site = site,
			            SiteID = site.Identifier,
			        };

			        newAccount.PropertyChanged += OnItemPropertyChanged;
			        queueItem.Accounts.Add(newAccount);
			    }
			}


			// Walks backwards so RemoveAt does not shift entries not yet visited; any entry whose
			// ID no longer exists in AccountManager.Accounts is unhooked and removed.
			for ( int i = accountItems.Count - 1; i >= 0; --i )
			{
				AccountInfo localItem = accountItems[i];
				Account match = AccountManager.Accounts.Where(item => item.ID == localItem.ID).FirstOrDefault();
				if ( match == null )
				{
					localItem.PropertyChanged -= OnItemPropertyChanged;
					queueItem.Accounts.RemoveAt(i);
				}
			}
        }
        
        /// <summary>
        /// Detects show/ hide events on the TimecodeDisplay.
        /// </summary>
        void OnTimecodeDisplayVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Showing or hiding the timecode display rebuilds the account list.
            UpdateAccountItems();
        }

        /// <summary>
        /// Handles AccountInfo "IsSelected" changed event.
        /// </summary>
        void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSelected")
            {
                QueueItemPreset_qipc.UpdateSelectionValue();

                if (DataContext is QueueItem)
                {
                    QueueItem controller = DataContext as QueueItem;
                    var match = controller.Accounts.Where(account => account.HasError).FirstOrDefault();
                    controller.HasAccountError = match != null;

                    PublishingServices.TriggerUpdateErrorState();
                }

                PublishingServices.Save();
            }
        }

        /// <summary>
        /// Only queue item data shows drop bars on this row; any other payload is refused with
        /// DragDropEffects.None. Existing indicators are reset first so only this row shows one.
        /// </summary>
        void OnDragEnter(object sender, DragEventArgs e)
        {
            QueueItem viewModel = DataContext as QueueItem;
            if (viewModel != null && QueueReorderManager.IsQueueItemData(e.Data))
            {
                QueueReorderManager.ResetDragIndicators();
                PerformDragSettings(e.GetPosition(this), viewModel);
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;

        }
        /// <summary>
        /// Leaving the row clears all drop indicators.
        /// </summary>
        void OnDragLeave(object sender, DragEventArgs e)
        {
            QueueReorderManager.ResetDragIndicators();
        }


        /// <summary>
        /// Recomputes top or bottom placement on every move, so the bar follows the pointer across
        /// the row's midpoint.
        /// </summary>
        void OnDragOver(object sender, DragEventArgs e)
        {
            QueueItem viewModel = DataContext as QueueItem;
            if (viewModel != null && QueueReorderManager.IsQueueItemData(e.Data))
            {                      
                PerformDragSettings(e.GetPosition(this), viewModel); 
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        /// <summary>
        /// The drop is handed to QueueReorderManager with this row as the target; the event is
        /// handled here whatever the data is.
        /// </summary>
        void OnPreviewDrop(object sender, DragEventArgs e)
        {
            QueueReorderManager.DoDragDrop(this, e.Data);
            e.Handled = true;
        }

        /// <summary>
        /// The window is notified and the static account events are detached. They are attached
        /// again in OnLoaded; other subscriptions stay attached.
        /// </summary>
        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            AccountManager.Accounts.CollectionChanged -= OnAccountCollectionChanged;
            AccountManager.AccountsPropertyChanged -= OnAccountsPropertyChanged;
            QueueItem queueItem = DataContext as QueueItem;
            // The window is notified only when it was found during load and the row is still bound
            // to a QueueItem.
            if (_publishWindow != null && queueItem != null)
            {
                _publishWindow.SetQueueItemUnloaded(queueItem);
            }
        }
		#endregion
	}
}

/*
 * Code-behind for a text box with a suggestion popup. Each user edit asks the data provider for
 * suggestions, either at once or on an abortable background task. PopulatePopupList fills the
 * list, opens the popup and can append the rest of the first match inline. Arrow keys, Enter,
 * Escape and mouse clicks then pick a suggestion and write it back. The _textChangedByCode flag
 * stops these writes from starting a new lookup. _textBeforeChangedByCode keeps the typed text so
 * a multipart provider can rebuild from it and plain navigation can restore it. Context-menu
 * spelling entries are rebuilt on every opening.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Resources;
using Components.UI.Config;
using Components.UI.Controls;
using Framework.UI;

namespace Components.UI.VideoControls
{
	public partial class AutoCompleteTextBox
	{
		#region Event Handlers
		/// <summary>
		/// Tagged entries left from the last opening are removed first. For a spelling error at the
		/// caret, items are then inserted at index 0, so the final order is: suggestions (reversed
		/// from their enumeration order), a separator, Ignore All, another separator, then the
		/// existing items.
		/// </summary>
		private void txtBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			ContextMenu menu = Resources["ctxMenu"] as ContextMenu;

			if (menu == null || _textBox == null) return;

			ClearSpellCheckMenuItems(menu);

			int selectionLength = _textBox.CaretIndex;
			SpellingError error = _textBox.GetSpellingError(selectionLength);

			if (error != null && _textBox != null && _textBox.ContextMenu != null && _textBox.ContextMenu.Items != null)
			{
				Separator sep = new Separator();
				// The tag lets ClearSpellCheckMenuItems find this entry and remove it on the next
				// opening.
				sep.Tag = "NTKSPELL";
				_textBox.ContextMenu.Items.Insert(0, sep);
				MenuItem item = GetMenu("Ignore All", EditingCommands.IgnoreSpellingError, _textBox);
				item.Tag = "NTKSPELL";
				_textBox.ContextMenu.Items.Insert(0, item);


				// The separator that goes above Ignore All is added only when suggestions exist.
				if (error.Suggestions.Count() > 0)
				{
					sep = new Separator();
					sep.Tag = "NTKSPELL";
					_textBox.ContextMenu.Items.Insert(0, sep);
				}
				foreach (string suggestions in error.Suggestions)
				{
					item = GetMenu(suggestions, EditingCommands.CorrectSpellingError, _textBox);
					item.Tag = "NTKSPELL";
					_textBox.ContextMenu.Items.Insert(0, item);
				}
			}
		}

		/// <summary>
		/// CommandParameter is set to the header, so CorrectSpellingError receives the suggested
		/// word as the replacement.
		/// </summary>
		private MenuItem GetMenu(string header, ICommand command, TextBoxBase target)
		{
			return new MenuItem()
			{
				Header = header,
				Command = command,
				CommandParameter = header,
				CommandTarget = target
			};
		}

		/// <summary>
		/// Matches are gathered first and removed afterwards, because removing inside the index
		/// loop would shift later items and skip some of them.
		/// </summary>
		private void ClearSpellCheckMenuItems(ContextMenu menu)
		{
			List<Object> ToRemove = new List<Object>();
			for (int index = 0; index < menu.Items.Count; index++)
			{
				FrameworkElement control = menu.Items[index] as FrameworkElement;
				if (control != null && control.Tag != null && control.Tag.GetType() == typeof(string))
				{
					if (control.Tag as string == "NTKSPELL")
						ToRemove.Add(control);
				}
			}

			foreach (var obj in ToRemove)
			{
				menu.Items.Remove(obj);
			}

			ToRemove.Clear();
		}
		#endregion
		public void SelectAll()
		{
			_textBox.SelectAll();
		}
		public void Select(int start, int length)
		{
			_textBox.Select(start, length);
		}
		public void Paste()
		{
			_textBox.Paste();
		}

		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string), typeof(AutoCompleteTextBox), new PropertyMetadata());

		public static readonly DependencyProperty SpellCheckProperty =
			DependencyProperty.Register("SpellCheck", typeof(bool), typeof(AutoCompleteTextBox), new PropertyMetadata(false, OnSpellCheckChanged));

		public static readonly DependencyProperty VerticalTextAlignmentProperty =
			DependencyProperty.Register("VerticalTextAlignment", typeof(VerticalAlignment), typeof(AutoCompleteTextBox), new PropertyMetadata(VerticalAlignment.Center));

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public bool SpellCheck
		{
			get { return (bool)GetValue(SpellCheckProperty); }
			set { SetValue(SpellCheckProperty, value); }
		}


		public VerticalAlignment VerticalTextAlignment
		{
			get { return (VerticalAlignment)GetValue(VerticalTextAlignmentProperty); }
			set { SetValue(VerticalTextAlignmentProperty, value); }
		}

		public int CaretIndex
		{
			get { return _textBox.CaretIndex; }
			set { _textBox.CaretIndex = value; }
		}

		public int SelectionStart
		{
			get { return _textBox.SelectionStart; }
			set { _textBox.SelectionStart = value; }
		}

		public int SelectionLength
		{
			get { return _textBox.SelectionLength; }
			set { _textBox.SelectionLength = value; }
		}

		public int MaxLength
		{
			get { return _textBox.MaxLength; }
			set { _textBox.MaxLength = value; }
		}

		public bool AcceptsReturn
		{
			get { return _textBox.AcceptsReturn; }
			set { _textBox.AcceptsReturn = value; }
		}

		public TextWrapping TextWrapping
		{
			get { return _textBox.TextWrapping; }
			set { _textBox.TextWrapping = value; }
		}

		public ScrollBarVisibility VerticalScrollBarVisibility
		{
			get { return _textBox.VerticalScrollBarVisibility; }
			set { _textBox.VerticalScrollBarVisibility = value; }
		}

		public ScrollBarVisibility HorizontalScrollBarVisibility
		{
			get { return _textBox.HorizontalScrollBarVisibility; }
			set { _textBox.HorizontalScrollBarVisibility = value; }
		}

		/// <summary>
		/// When this is null, TextBox_TextChanged skips the lookup and only raises TextChanged.
		/// </summary>
		IAutoCompleteDataProvider _dataProvider = new DataLinkDataProvider();
		public IAutoCompleteDataProvider DataProvider
		{
			get { return _dataProvider; }
			set { _dataProvider = value; }
		}

		private bool _disabled;
		/// <summary>
		/// Setting this to true also closes an open popup. While it is true, edits trigger no
		/// lookups.
		/// </summary>
		public bool Disabled
		{
			get { return _disabled; }
			set
			{
				_disabled = value;
				if (_disabled && _popup != null)
					_popup.IsOpen = false;
			}
		}

		public bool AutoCompleting
		{
			get { return _popup.IsOpen; }
		}

		private bool _asynchronous;
		/// <summary>
		/// When true, lookups run on an AbortableTask and their results are marshalled back through
		/// the application dispatcher.
		/// </summary>
		public bool Asynchronous
		{
			get { return _asynchronous; }
			set { _asynchronous = value; }
		}

		private bool _autoAppend;
		/// <summary>
		/// When true, the remainder of the first suggestion is inserted after the caret as selected
		/// text.
		/// </summary>
		public bool AutoAppend
		{
			get { return _autoAppend; }
			set { _autoAppend = value; }
		}

		public bool SelectAllOnFocus
		{
			get { return TextBoxProperties.GetSelectAllTextOnFocus(_textBox); }
			set { TextBoxProperties.SetSelectAllTextOnFocus(_textBox, value); }
		}

		///
		/// Event
		///
		public event TextChangedEventHandler TextChanged;
		double _itemHeight;
		public AutoCompleteTextBox(string initialText)
		{
			Text = initialText;
			SharedInit();
		}

		public AutoCompleteTextBox()
		{
			SharedInit();
		}

		/// <summary>
		/// InitializeComponent must run first, because _textBox, _listBox and _popup come from it.
		/// The spell checker's language follows the current input language. If the cursor resource
		/// fails to load, the failure is swallowed and the default cursor stays.
		/// </summary>
		private void SharedInit()
		{
			InitializeComponent();

			// Set spell checker to use the language of the Input manager
			CultureInfo lang = InputLanguageManager.Current.CurrentInputLanguage;
			_textBox.Language = XmlLanguage.GetLanguage(lang.Name);

			try
			{
				Uri dataLinkCursorUri = new Uri("pack://application:,,,/Components.UI.VideoControls;component/Resources/DataLink.cur", UriKind.RelativeOrAbsolute);

				if (dataLinkCursorUri != null)
				{
					StreamResourceInfo sri = Application.GetResourceStream(dataLinkCursorUri);

					if (sri != null)
					{
						var stream = sri.Stream;
						if (stream != null)
							_textBox.Cursor = new System.Windows.Input.Cursor(stream);
					}
				}
			}
			catch
			{ }

			// get teh hight of the item based on the style.
			ListBoxItem lstTemp = new ListBoxItem() { Content = "TEMP_ITEM_FOR_MEASUREMENT" };
			// A temporary item is added so its height can be read, then cleared so the list starts
			// empty.
			_listBox.Items.Add(lstTemp);
			_itemHeight = lstTemp.ActualHeight;
			_listBox.Items.Clear();
		}
		private static void OnSpellCheckChanged(object sender, DependencyPropertyChangedEventArgs e)
		{


		}
		#region TextBox Handlers

		/// <summary>
		/// Writes made by code, a disabled control or a null provider skip the lookup but still
		/// raise TextChanged. Empty text closes the popup.
		/// </summary>
		private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (_textChangedByCode || Disabled || _dataProvider == null)
			{
				if (TextChanged != null)
					TextChanged(sender, e);

				return;
			}

			string hintText = _textBox.Text;
			if (string.IsNullOrEmpty(hintText))
			{
				_popup.IsOpen = false;

				if (TextChanged != null)
					TextChanged(sender, e);

				return;
			}
			if (Asynchronous)
			{
				// Aborting the previous task means only the lookup for the latest keystroke can
				// populate the list.
				if (_asyncThread != null)
				{
					if (_asyncThread.IsAlive)
						_asyncThread.Abort();
				}

				// The caret is read here on the UI thread, because the task must not touch
				// _textBox directly.
				int caretIndex = _textBox.CaretIndex;
				_asyncThread = new AbortableTask(_ =>
				{
					try
					{
						var itemsource = _dataProvider.GetItems(hintText, caretIndex);

						var dispatcher = Application.Current.Dispatcher;
						// The text is read again through the dispatcher. If the user has typed
						// more since this lookup started, its results are dropped, and TextChanged
						// is raised a second time from the task's thread.
						string current = dispatcher.Invoke(new Func<string>(() => _textBox.Text)).ToString();

						if (hintText != current)
						{
							if (TextChanged != null)
								TextChanged(sender, e);

							return;
						}

						dispatcher.Invoke(new Action(() =>
						{
							PopulatePopupList(itemsource);
						}));
					}
					catch (Exception ex)
					{
						// Exceptions from the provider are logged and go no further.
						ExceptionLogger.LogException(ex);
					}
				});

				_asyncThread.StartVoid();
			}
			else
			{
				IEnumerable<string> source = _dataProvider.GetItems(hintText, _textBox.CaretIndex);
				PopulatePopupList(source);
			}

			// In the asynchronous case this fires at once, before the lookup finishes.
			if (TextChanged != null)
				TextChanged(sender, e);
		}



		private bool _supressAutoAppend;
		private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// PreviewKeyDown runs before the TextChanged that this key causes, so Delete or
			// Backspace stop the following lookup from re-appending the text just removed.
			_supressAutoAppend = e.Key == Key.Delete || e.Key == Key.Back;

			if (!_popup.IsOpen)
				return;

			if (e.Key == Key.Enter || e.Key == Key.Return)
			{
				_popup.IsOpen = false;
				e.Handled = true;
			}
			else if (e.Key == Key.Escape)
			{
				_popup.IsOpen = false;
				e.Handled = true;
			}

			// Enter or Escape have just closed the popup, so navigation is skipped.
			if (!_popup.IsOpen)
				return;

			// Get selected index based on Up or Down
			int newIndex = _listBox.SelectedIndex;

			// Up with nothing selected wraps to the last item. Up from index 0 gives -1, and Down
			// from the last item gives Count. With 3 items: -1 then Up gives 2, and 0 then Up
			// gives -1.
			if (e.Key == Key.Up)
			{
				if (newIndex == -1)
				{
					newIndex = _listBox.Items.Count - 1;
				}
				else
				{
					--newIndex;
				}
			}

			else if (e.Key == Key.Down)
			{
				++newIndex;
			}

			// if we are a new index
			if (newIndex != _listBox.SelectedIndex)
			{
				string newText;
				IAutoMultipartDataProvider provider = _dataProvider as IAutoMultipartDataProvider;

				// A multipart provider builds the new text from the originally typed text and the
				// chosen item, and moves the caret through the ref argument. The flag keeps this
				// write from starting a new lookup.
				if (provider != null)
				{
					_listBox.SelectedIndex = newIndex;
					_listBox.ScrollIntoView(_listBox.SelectedItem);

					string item = _listBox.SelectedItem as string;
					if (!string.IsNullOrEmpty(item))
					{
						int ExpectedCaretIndex = _textBox.CaretIndex;

						newText = provider.GetText(_textBeforeChangedByCode, item, ref ExpectedCaretIndex);
						_textChangedByCode = true;

						_textBox.Text = newText;
						_textBox.CaretIndex = ExpectedCaretIndex;

						_textChangedByCode = false;
					}
				}
				else
				{
					// Going out of range restores the originally typed text and clears the
					// selection.
					if (newIndex < 0 || newIndex > _listBox.Items.Count - 1)
					{
						newText = _textBeforeChangedByCode;
						_listBox.SelectedIndex = -1;
					}
					else
					{
						_listBox.SelectedIndex = newIndex;
						_listBox.ScrollIntoView(_listBox.SelectedItem);

						newText = _listBox.SelectedItem as string;
					}

					UpdateText(newText, false);
				}
				// The key is marked handled only when the selection moved, so other keys reach the
				// text box.
				e.Handled = true;
			}
		}

		#endregion

		#region Listbox Handlers
		// Using PreviewMouseLeftButtonDown to mimic not stealing focus.
		// Should really be using a better solution.
		private void ListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// A press on a ListBoxItem is found by walking up the visual tree from the hit
			// element. Marking it handled stops the list box from processing the press, and the
			// choice is applied on MouseLeftButtonUp.
			Point clickedPoint = e.GetPosition(_listBox);
			HitTestResult hitResult = VisualTreeHelper.HitTest(_listBox, clickedPoint);

			if (hitResult == null)
				return;

			DependencyObject originalSource = hitResult.VisualHit;
			while (originalSource != null)
			{
				if (originalSource is ListBoxItem)
				{
					e.Handled = true;
					return;
				}

				originalSource = VisualTreeHelper.GetParent(originalSource);
			}
		}

		private void ListBox_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			// Hovering selects the item under the pointer as a highlight, but not while the mouse
			// is captured.
			if (Mouse.Captured != null)
				return;

			Point clickedPoint = e.GetPosition(_listBox);
			HitTestResult hitResult = VisualTreeHelper.HitTest(_listBox, clickedPoint);

			if (hitResult == null)
				return;

			DependencyObject originalSource = hitResult.VisualHit;
			while (originalSource != null)
			{
				if (originalSource is ListBoxItem)
				{
					(originalSource as ListBoxItem).IsSelected = true;
					return;
				}

				originalSource = VisualTreeHelper.GetParent(originalSource);
			}
		}

		/// <summary>
		/// The clicked ListBoxItem is found by walking up the visual tree from OriginalSource. The
		/// popup closes and the item is applied the same way as in keyboard navigation, except that
		/// a plain provider's text is fully selected.
		/// </summary>
		private void ListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			ListBoxItem ListBoxItem = null;
			DependencyObject depobj = e.OriginalSource as DependencyObject;

			while (depobj != null)
			{
				if (depobj is ListBoxItem)
				{
					ListBoxItem = depobj as ListBoxItem;
					break;
				}

				depobj = VisualTreeHelper.GetParent(depobj);
			}

			if (ListBoxItem != null)
			{

				_popup.IsOpen = false;
				IAutoMultipartDataProvider provider = _dataProvider as IAutoMultipartDataProvider;

				if (provider != null)
				{
					string item = ListBoxItem.Content as string;
					if (!string.IsNullOrEmpty(item))
					{
						int ExpectedCaretIndex = _textBox.CaretIndex;

						string newText = provider.GetText(_textBeforeChangedByCode, item, ref ExpectedCaretIndex);
						_textChangedByCode = true;


						_textBox.Text = newText;
						_textBox.CaretIndex = ExpectedCaretIndex;
						_textChangedByCode = false;
					}
				}
				else
				{
					UpdateText(ListBoxItem.Content as string, true);
				}

			}
		}

		/// <summary>
		/// This must run on the UI thread, which is why the asynchronous path calls it through the
		/// dispatcher.
		/// </summary>
		private void PopulatePopupList(IEnumerable<string> items)
		{
			if (_listBox == null || _textBox == null)
				return;

			string hintText = _textBox.Text;
			_listBox.ItemsSource = items;

			// show the popup only we have items
			if (_listBox.Items.Count == 0)
			{
				_popup.IsOpen = false;
				return;
			}

			string first = _listBox.Items[0] as string;
			// A single suggestion equal to the typed text, ignoring case (typed "cam", only
			// "CAM"), closes the popup instead of showing it.
			if (_listBox.Items.Count == 1 && hintText.Equals(first, StringComparison.OrdinalIgnoreCase))
			{
				_popup.IsOpen = false;
				return;
			}

			_listBox.SelectedIndex = -1;

			// This snapshot is what keyboard navigation restores, or passes to a multipart
			// provider.
			_textBeforeChangedByCode = hintText;
			if (_listBox.Items.Count > 0)
				_listBox.ScrollIntoView(_listBox.Items[0]);

			ShowPopup();

			// AutoAppend
			if (AutoAppend && !_supressAutoAppend && _textBox.SelectionLength == 0 && _textBox.SelectionStart == _textBox.Text.Length)
			{
				_textChangedByCode = true;
				try
				{
					string appendText = string.Empty;
					IAutoAppendDataProvider provider = _dataProvider as IAutoAppendDataProvider;

					if (provider != null)
					{
						appendText = provider.GetAppendText(hintText, first);
					}
					// if they don't implement the IAutoAppendDataProvider interface
					// then just do a bog standard append.
					else if (first != null && _textBox.Text != null && first.Length > _textBox.Text.Length
						&& first.StartsWith(_textBox.Text, StringComparison.OrdinalIgnoreCase))
					{
						appendText = first.Substring(_textBox.Text.Length);
					}

					if (!string.IsNullOrEmpty(appendText))
						_textBox.SelectedText = appendText;
				}
				finally
				{
					_textChangedByCode = false;
				}
			}
		}
		#endregion

		private bool _popupOnTop = true;
		private bool PopupOnTop
		{
			get { return _popupOnTop; }
			set
			{
				if (_popupOnTop == value)
					return;

				_popupOnTop = value;
			}
		}

		private void ShowPopup()
		{
			bool top = false;
			// The row count is the item count capped at 9, and each row is 34 units high. 3 items
			// give 102; 20 items give 306.
			int items = Math.Min(10, _listBox.Items.Count + 1) - 1;
			PopupOnTop = top;

			_popup.Height = items * (double)34;
			_popup.IsOpen = true;
			// The handler is removed before it is added, so repeated calls leave a single
			// subscription.
			_popup.Closed -= ActivateMainWindowOnPopupClosed;
			_popup.Closed += ActivateMainWindowOnPopupClosed;
		}
		private void ActivateMainWindowOnPopupClosed(object sender, EventArgs e)
		{
			if (Application.Current.MainWindow != null)
				Application.Current.MainWindow.Activate();
		}


		/// <summary>
		/// With selectAll set, all text is selected; otherwise the caret goes to the end. The flag
		/// keeps this write from starting a lookup.
		/// </summary>
		private void UpdateText(string text, bool selectAll)
		{
			_textChangedByCode = true;
			_textBox.Text = text;
			if (selectAll)
				_textBox.SelectAll();
			else
				_textBox.SelectionStart = text.Length;

			_textChangedByCode = false;
		}


		#region User Focus

		/// <summary>
		/// The text the user had typed when the list was last populated.
		/// </summary>
		private string _textBeforeChangedByCode;
		private bool _textChangedByCode;
		private AbortableTask _asyncThread;

		/// <summary>
		/// These three handlers send focus on to the inner text box.
		/// </summary>
		private void _rootControl_GotFocus(object sender, RoutedEventArgs e)
		{
			_textBox.Focus();
		}

		private void _rootControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			_textBox.Focus();
		}

		private void _rootControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			_textBox.Focus();
		}

		/// <summary>Derived classes should call this at the start of their overrides.</summary>
		protected override void OnGotFocus(RoutedEventArgs e)
		{
			base.OnGotFocus(e);
			FocusChanged(HasFocus());
		}

		/// <summary>Derived classes should call this at the start of their overrides.</summary>
		protected override void OnLostFocus(RoutedEventArgs e)
		{
			base.OnLostFocus(e);
			FocusChanged(HasFocus());
		}
		/// <summary>Derived classes should call this at the start of their overrides.</summary>
		protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnIsKeyboardFocusWithinChanged(e);
			FocusChanged((bool)e.NewValue);
		}

		/// <summary>
		/// The popup closes whenever focus leaves the control.
		/// </summary>
		private void FocusChanged(bool hasFocus)
		{
			if (!hasFocus)
			{
				if (_popup != null && _popup.IsOpen)
					_popup.IsOpen = false;
			}
		}

		/// <summary>
		/// The walk goes up through visual parents. Where the visual chain ends, it falls back to
		/// the logical Parent, so elements hosted apart from the main visual tree can still reach
		/// this control.
		/// </summary>
		protected bool HasFocus()
		{
			//if focus is in a textbox WPF incorrectly reports this.HasFocus as being true even when the textbox isn't in our children
			//so check that the parent chain is valid
			DependencyObject focusedElement = IsKeyboardFocusWithin
				? Keyboard.FocusedElement as DependencyObject
				: FocusManager.GetFocusedElement(this) as DependencyObject;
			while (focusedElement != null)
			{
				if (focusedElement == this)
					return true;

				DependencyObject parent = VisualTreeHelper.GetParent(focusedElement);
				if (parent == null)
				{
					FrameworkElement fe = focusedElement as FrameworkElement;
					if (fe != null)
						parent = fe.Parent;
				}

				focusedElement = parent;
			}
			return false;
		}
		#endregion


	}
}

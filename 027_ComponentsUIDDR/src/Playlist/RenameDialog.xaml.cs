/*
 * Inline rename editor shown inside a Popup. Once loaded, it focuses the text box, selects its
 * text and keeps the current FieldValue as undo text. Enter closes the popup. Escape writes the
 * kept text back into the text box and then closes the popup.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Components.UI.Controls;

namespace Components.UI.DDR.Playlist
{
	public partial class RenameDialog : UserControl
	{
		/// <summary>
		/// FieldValue as it was when the dialog finished loading; the Escape branch restores it.
		/// </summary>
		private string m_UndoString;

		public RenameDialog()
		{
			this.InitializeComponent();
		}

		public string FieldValue
		{
			get => (string)GetValue(FieldValueProperty);
			set => SetValue(FieldValueProperty, value);
		}

		private void EnterKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
                e.Handled = true;
				Popup popup = ControlsHelper.FindSpecificParent<Popup>(this);
				popup.IsOpen = false;
			}
			if (e.Key == Key.Escape)
			{
                e.Handled = true;
				Popup popup = ControlsHelper.FindSpecificParent<Popup>(this);
                // The text is restored before the popup closes, so the box already holds the undo
                // text when it goes away.
                TheTextBox.Text = m_UndoString;
				popup.IsOpen = false;
			}
		}

		public static readonly DependencyProperty FieldValueProperty = DependencyProperty.Register("FieldValue", typeof(string), typeof(RenameDialog), new UIPropertyMetadata(""));
		
		private void OnDialogLoaded(object sender, RoutedEventArgs e)
		{
			// Focus, selection and the undo snapshot are queued on the dispatcher rather than run
			// directly in the Loaded handler.
			this.Dispatcher.BeginInvoke(new Action(() =>{
					this.TheTextBox.Focus();
					m_UndoString = FieldValue;
                    this.TheTextBox.SelectAll();
			}));
        }
	}
}

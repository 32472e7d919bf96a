using System.Windows;
using Components.UI.Styles;

namespace Components.UI.Switcher
{
	/// <summary>
	/// A toggle button whose checked state follows IsSelected, so only the row decides which button
	/// is lit.
	/// </summary>
	public class CrosspointButton : OnyxToggleButton
	{
		/// <summary>
		/// The button is selected (hook up to IsChecked)
		/// </summary>
		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}
		public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
		"IsSelected", typeof(bool), typeof(CrosspointButton),
		new PropertyMetadata(false, OnIsSelectedPropertyChanged));

		/// <summary>
		/// Pushes every IsSelected change straight into IsChecked, so setting IsSelected lights or
		/// clears the button.
		/// </summary>
		static void OnIsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{ ((CrosspointButton)d).IsChecked = (bool)e.NewValue; }

		/// <summary>
		/// The name of column (input) for this button - defaults null if not yet hooked up
		/// </summary>
		public string ColumnId
		{
			get { return (string)GetValue(ColumnIdProperty); }
			set { SetValue(ColumnIdProperty, value); }
		}
		public static readonly DependencyProperty ColumnIdProperty = DependencyProperty.Register(
		"ColumnId", typeof(string), typeof(CrosspointButton),
		new PropertyMetadata(null));

		/// <summary>
		/// The base handler is not called, so a press by itself never toggles the button; it only
		/// re-checks a button that is already selected, and the row's Click handler does the
		/// selecting.
		/// </summary>
		protected override void OnIsPressedChanged(DependencyPropertyChangedEventArgs e)
		{
			if (IsSelected)
			{
				IsChecked = true;
			}
		}

		/// <summary>
		/// A click does not toggle the button; the checked state always follows IsSelected.
		/// </summary>
		protected override void OnToggle()
		{
			IsChecked = IsSelected;
		}
	}
}

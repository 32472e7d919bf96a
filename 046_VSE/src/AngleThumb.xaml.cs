/*
 * Provides a selectable thumbnail with a title that can be renamed in place. The Selected
 * dependency property drives the border color through a static change callback. A rename menu item
 * finds the popup that hosts it and locates the text block inside that popup's target border. It
 * then opens a text-entry popup prefilled with that text. When the popup closes, a non-empty entry
 * becomes the new Title and the Renamed event is raised. Event handlers are removed on unload
 * outside design mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Interop;
using Brush = System.Windows.Media.Brush;
using System.ComponentModel;
using System.Windows.Media.Animation;
using Components.UI.Controls;
using System.Windows.Media;

namespace VSE
{
    /// <summary>
    /// Interaction logic for AngleThumb.xaml
    /// </summary>
    public partial class AngleThumb : System.Windows.Controls.UserControl
    {

			  public static readonly DependencyProperty SelectedProperty = DependencyProperty.Register("Selected", typeof(bool), typeof(AngleThumb), new PropertyMetadata(false, new PropertyChangedCallback(SelectionChangedCallback)));

		public bool Selected
		{
			get { return (bool)GetValue(SelectedProperty); }
			set { SetValue(SelectedProperty, value); }
		}

        /// <summary>
        /// Runs on every change of Selected, including changes from bindings. Selected gives a
        /// fixed blue border and unselected a transparent one, and a new BrushConverter parses the
        /// color string on each call.
        /// </summary>
        static private void SelectionChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Retrieve the Control object that changed.
			var tb = sender as AngleThumb;
            if (tb == null)
                return;

			BrushConverter bc = new BrushConverter();
            tb.border.BorderBrush = tb.Selected ? (Brush)bc.ConvertFrom("#FF0089FF") : Brushes.Transparent;
        }

        /// <summary>
        /// The setter also writes the text box, but the getter returns the stored field, so text
        /// typed directly into the box is not returned here.
        /// </summary>
        public string Title
		{
            get
            {
                return this.m_title;
            }
            set
            {
                this.m_title = value;
                this.TitleTextBox.Text = value;
			}
		}

        private ImageBrush thumbbrush = new ImageBrush();






        private string m_title = string.Empty;
		public EventHandler Renamed; 
		public AngleThumb()
		{
			InitializeComponent();
		}


		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			if (DesignerProperties.GetIsInDesignMode(this))
				return;
			// remove out EventHandlers from the tree
		cEventHelper.RemoveAllEventHandlers(this);
		}


		/// <summary>
		/// The sender must sit inside a popup whose PlacementTarget is a Border. If several
		/// TextBlocks are found, the last one visited is used, and if none is found nothing opens.
		/// </summary>
		private void RenameMenu_Click(object sender, RoutedEventArgs e)
		{
			//get to the popup object
			TextBlock tblk = null;
			Border theborder = null;
			ControlsHelper.FindSpecificParentOrTemplatedParentAndDoAction<Popup>((FrameworkElement)sender, pop =>
																{
																	theborder = pop.PlacementTarget as Border;
																	if (theborder != null)
																	{
																		ControlsHelper.FindAllCntrlsOfTypeTAndDoAction<TextBlock>((DependencyObject)theborder, tb =>
																															   {
																																   tblk = tb;
																															   });
																	}
																});
			if (tblk == null || theborder == null)
				return;


			var textboxpopup = new TextBoxPopup();
			textboxpopup.txtbx.Text = tblk.Text;


			var popup = new Popup();
			textboxpopup.Tag = popup;
			popup.PlacementTarget = theborder;
			popup.Child = textboxpopup;
			popup.Placement = PlacementMode.Center;
			popup.AllowsTransparency = true;
			popup.PopupAnimation = PopupAnimation.Scroll;
			// With StaysOpen false, a click outside closes the popup, and the Closed handler below
			// then decides whether to commit the new name.
			popup.StaysOpen = false;
			popup.IsOpen = true;

			// Closing while Escape is held down, or with empty text, keeps the old title.
			// Otherwise Title is set, which also updates the text box, and Renamed fires with this
			// control as sender.
			popup.Closed += (zender, ee) =>
            {
              if (Keyboard.IsKeyDown(Key.Escape))
                return;
              
              if (string.IsNullOrEmpty(((TextBoxPopup)((Popup)zender).Child).txtbx.Text))
					  return;


              var sNewName = ((TextBoxPopup)((Popup)zender).Child).txtbx.Text;
              Title = sNewName;
              // tell the caller that we've been renamed!
              if (Renamed != null)
                Renamed(this, EventArgs.Empty);
            };

		}
    }
}

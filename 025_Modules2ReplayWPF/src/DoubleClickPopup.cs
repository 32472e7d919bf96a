/*
 * Builds a popup that can swallow the left-button release of the click that opened it, so a double
 * click does not act on the newly shown content. IgnoreMouseActivity blocks that release until the
 * mouse moves while the popup is open and StaysOpen is false. m_IsOpened follows OnOpened and
 * OnClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


namespace Components.UI.Controls
{
	public class DoubleClickPopup : Popup
	{
		#region Members

		private bool m_IgnoreMouseActivity;
        private bool m_IsOpened;

		#endregion


		// these things are to ignore mouse action that was used to keep the popup open
		public bool IgnoreMouseActivity
		{
			get
			{
				return m_IgnoreMouseActivity;
			}
			set
			{
				m_IgnoreMouseActivity = value;
			}
		}

		/// <summary>
		/// While ignoring is on, the release never reaches base handling or the popup's own
		/// handlers.
		/// </summary>
		protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			if ( IgnoreMouseActivity )
			{
				return ;
			}

			base.OnPreviewMouseLeftButtonUp(e);
		}

		protected override void OnPreviewMouseMove(MouseEventArgs e)
		{
			CancelIgnoreMouseActivity(e);

			base.OnPreviewMouseMove(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			CancelIgnoreMouseActivity(e);

			base.OnMouseMove(e);
		}

		/// <summary>
		/// The flag is cleared only for popups that close on outside clicks, and only once the
		/// popup has actually opened.
		/// </summary>
		private void CancelIgnoreMouseActivity(MouseEventArgs e)
		{
			if ( StaysOpen || !IgnoreMouseActivity )
			{
				return ;
			}

            if (m_IsOpened)
            {
                IgnoreMouseActivity = false;
            }
		}

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);

            m_IsOpened = true;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            m_IsOpened = false;
        }
	}
}

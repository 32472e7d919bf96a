/*
 * Code-behind for a positioning view whose IPositioning model comes from DataContext. A scale
 * change turns positioning on, and a context that is not IPositioning is ignored.
 */
using System;
using System.Windows.Controls;
using Components.UI.Controls;
using Components.UI.Switcher;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces.Models;

namespace Components.UI.IsoMonitors
{
	public partial class Positioning
	{
		public Positioning()
		{
			InitializeComponent();

			// The setting is read and its value discarded.
			_ = Versioning.InputTracker_Enabled;
		}

		public IPositioning Model
		{
			get { return this.DataContext as IPositioning; }
		}

		private void ScaleStarted(object sender, EventArgs e)
		{
		}
		private void ScaleChanged(object sender, QuadChangedEventArgs e)
		{
			if (!(this.DataContext is IPositioning model)) {
				return;
			}
			model.IsPositioningEnabled = true;
		}
	}
}

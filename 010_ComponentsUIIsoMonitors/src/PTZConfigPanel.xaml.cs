/*
 * A WPF panel for choosing and configuring the PTZ control protocol of the camera that belongs to
 * the current switcher column. The constructor fills ProtocolsCombo from the shared Config
 * singleton. It builds either a nested protocol menu or, when a setting restricts it, just NDI,
 * None and a single Ethernet entry. DataContext changes pick the camera by the column's switcher
 * input number. Setting Camera moves the change subscription to the new camera and reselects the
 * matching combo item through UpdateProtocol. User choices flow back to the camera, and the
 * editing handlers send IP, port, serial and chain index values as prefixed shortcut commands to
 * macros.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using System.Windows;
using System.Windows.Controls;

using Components.UI.Controls;
using Components.UI.PTZ.Models;
using FrameWork.Versions;
using FrameWork.Versions.CLR;
using Components.UI.Shortcuts;
using Components.UI.PTZ.Constants;
using static FrameWork.Data.PTZ.config;
using Components.UI.WindowedControls;
using System.IO.Ports;
using Components.UI.PTZ;
using Components.UI.Switcher;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Models;

namespace Components.UI.IsoMonitors
{
	public partial class PTZConfigPanel : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Raised only while UpdateProtocol forces the fallback selection, so the SelectionChanged
		/// that follows neither writes a protocol to the camera nor sends a macro.
		/// </summary>
		private bool _ignoreProtocolsComboSelectionChanged = false;
		protected Camera _camera;
		protected bool _ViscaAndNdiOnly = false;

		public event PropertyChangedEventHandler PropertyChanged;

		public PTZConfigPanel()
		{
			InitializeComponent();

			// Restricted mode is on only for "true" in any letter case; any other value, or a
			// missing setting, keeps the full protocol menu.
			this.ViscaAndNdiOnly = string.Equals(FrameWork.Versions.CLR.Access.Setting("/ptz/visca_ethernet_only"), "true", StringComparison.OrdinalIgnoreCase);

			// Root protocols have an Id and no ParentId; each one becomes a top-level category or
			// item.
			var rootProtocols = Model.Protocols.Where(p => !string.IsNullOrEmpty(p.Id) && string.IsNullOrEmpty(p.ParentId)).ToArray();

			var lorvolinProtocols = rootProtocols.Where(rp => string.Equals(rp.Name, "Lorvolin", StringComparison.OrdinalIgnoreCase) || string.Equals(rp.Name, "VISCA", StringComparison.OrdinalIgnoreCase));

			// NDI and None are added before any protocol entries.
			this.ProtocolsCombo.AddMenuItem("NDI");
			this.ProtocolsCombo.AddMenuItem("None");

			if (ViscaAndNdiOnly) {
				// In restricted mode only the "Ethernet" child of the first root named Lorvolin
				// or VISCA is offered, shown under the label "Lorvolin"; with no such root or
				// child only NDI and None remain.
				var ethernetProtocol = Model.Protocols.Where(p => !string.IsNullOrEmpty(p.Name) && string.Equals(p.Name, "Ethernet", StringComparison.OrdinalIgnoreCase) && lorvolinProtocols.Count() > 0 && p.ParentId == lorvolinProtocols.First().Id).ToArray();

				if (ethernetProtocol.Count() > 0) {
					this.ProtocolsCombo.AddMenuItem("Lorvolin", null, ethernetProtocol.First());
				}
			}
			else {
				foreach (var protocol in rootProtocols) {
					this.CreateProtocolMenu(protocol);
				}
			}

			// Only an IroNode column whose input number indexes into the configured cameras gets a
			// camera. For example, input 2 with three cameras picks Cameras[2], while input 3 or a
			// null number clears Camera.
			this.DataContextChanged += delegate (object c, DependencyPropertyChangedEventArgs e) {
				if (this.DataContext is Components.UI.Switcher.Column column && column.Type == ColumnType.IroNode && column.SwitcherInputNumber != null && Components.UI.PTZ.Models.Config.Singleton.Cameras.Count > column.SwitcherInputNumber) {
					Camera = Components.UI.PTZ.Models.Config.Singleton.Cameras[column.SwitcherInputNumber.Value];
				}
				else {
					Camera = null;
				}
			};
		}

		/// <summary>
		/// Recursive menu builder: a protocol with visible children becomes a category that holds
		/// them, and one without becomes a selectable item under parentItem, carrying the protocol
		/// with it.
		/// </summary>
		private void CreateProtocolMenu(Protocol protocol, MenuItem parentItem = null)
		{
			string labelReplacements = Access.Setting("/ptz/label_replacements");
			List<string> whitelist = null;

			// A pipe-separated list of names compared in lower case; when it is absent, every
			// child is kept. It filters children only, so a root whose children are all filtered
			// out is added as a plain item itself.
			string protocolsWhitelist = Access.Setting("/ptz/whitelist");

			if (!string.IsNullOrEmpty(protocolsWhitelist)) {
				whitelist = protocolsWhitelist.ToLower().Split('|').ToList();
			}

			var children = Model.Protocols.Where(p => !string.IsNullOrEmpty(p.Id) && p.ParentId == protocol.Id && (whitelist == null || whitelist.Contains(p.Name?.ToLower()))).ToArray();

			if (children.Length != 0) {
				string label = string.IsNullOrEmpty(protocol.Name) ? protocol.Id : protocol.Name;

				// Pipe-separated from:to pairs applied in order to category labels only. For
				// example, "Old:New" turns "Old Cams" into "New Cams", and entries without exactly
				// one colon are ignored.
				if (labelReplacements != null) {
					foreach (var s in labelReplacements.Split('|')) {
						var parts = s.Split(':');

						if (parts.Count() == 2) {
							label = label.Replace(parts[0], parts[1]);
						}
					}
				}

				var item = ProtocolsCombo.AddCategory(label);

				foreach (var child in children) {
					this.CreateProtocolMenu(child, item);
				}
			}
			else {
				string label = string.IsNullOrEmpty(protocol.Name) ? protocol.Id : protocol.Name;

				// Four known protocol IDs get a model suffix, but only when the label came from a
				// non-empty Name rather than from the Id fallback.
				if (protocol.Id.Equals(Camera.PTZ1_PROTOCOL_ID) && label.Equals(protocol.Name)) {
					label += " PTZ1";
				}
				else if (protocol.Id.Equals(Camera.PTZ2_PROTOCOL_ID) && label.Equals(protocol.Name)) {
					label += " PTZ2";
				}
				else if (protocol.Id.Equals(Camera.PTZ3_PROTOCOL_ID) && label.Equals(protocol.Name)) {
					label += " PTZ3";
				}
				else if (protocol.Id.Equals(Camera.PTZUHD_PROTOCOL_ID) && label.Equals(protocol.Name)) {
					label += " PTZUHD";
				}

				this.ProtocolsCombo.AddMenuItem(label, parentItem, protocol);
			}
		}

		/// <summary>
		/// Always the shared Config singleton; the panel keeps no model of its own.
		/// </summary>
		public Components.UI.PTZ.Models.Config Model
		{
			get
			{
				return Components.UI.PTZ.Models.Config.Singleton;
			}
		}

		public Camera Camera
		{
			get { return _camera; }
			set
			{
				// Assigning the same camera again does nothing. Otherwise the handler moves from
				// the old camera to the new one, so only the current camera can trigger
				// UpdateProtocol.
				if (value != _camera) {
					if (_camera != null) {
						_camera.PropertyChanged -= Camera_PropertyChanged;
					}

					_camera = value;

					if (_camera != null) {
						_camera.PropertyChanged += Camera_PropertyChanged;
					}

					if (PropertyChanged != null) {
						PropertyChanged(this, new PropertyChangedEventArgs("Camera"));
					}

					UpdateProtocol();
				}
			}
		}

		public bool ViscaAndNdiOnly {
			get { return _ViscaAndNdiOnly; }
			set {
				if (_ViscaAndNdiOnly != value) {
					_ViscaAndNdiOnly = value;

					if (PropertyChanged != null) {
						PropertyChanged(this, new PropertyChangedEventArgs("ViscaAndNdiOnly"));
					}
				}
			}
		}

		/// <summary>
		/// A change to the camera's ProtocolId, from this panel or elsewhere, resyncs the combo
		/// selection.
		/// </summary>
		private void Camera_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ProtocolId") {
				UpdateProtocol();
			}
		}

		/// <summary>
		/// The IP grid shows for Ethernet, the COM port grid for serial, and the chain index grid
		/// needs serial plus CanSetChainIndex. With no camera or no protocol, all three collapse.
		/// </summary>
		private void UpdateVisibilities()
		{
			var cam = this.Camera;
			this.IpGrid.Visibility = cam != null && cam.Protocol != null && cam.Protocol.Type == Types.connection_type_enum.ETHERNET ? Visibility.Visible : Visibility.Collapsed;
			this.IP_Port.IsEnabled = cam != null && cam.Protocol != null && cam.Protocol.CanSetIpPort;
			this.ComPortGrid.Visibility = cam != null && cam.Protocol != null && cam.Protocol.Type == Types.connection_type_enum.SERIAL ? Visibility.Visible : Visibility.Collapsed;
			this.IndexGrid.Visibility = cam != null && cam.Protocol != null && cam.Protocol.Type == Types.connection_type_enum.SERIAL && cam.Protocol.CanSetChainIndex ? Visibility.Visible : Visibility.Collapsed;
		}

		private void ProtocolsComboSelectionChanged(object sender, EventArgs eventArgs)
		{
			var cam = this.Camera;

			if (cam != null) {
				if (this.ProtocolsCombo.SelectedItem != null) {
					// Choosing None only blocks PTZ commands and leaves the camera's existing
					// ProtocolId unchanged.
					if (this.ProtocolsCombo.SelectedItem.Tag.ToString() == "None") {
						cam.PreventPTZCommands = true;
					}
					else {
						if (!_ignoreProtocolsComboSelectionChanged) { // #162674678 (Native PTZ Camera disconnects when iConfig changes on the PTZ tab with keyboard only)
							cam.PreventPTZCommands = false;
							// An item whose tag is not a Protocol sets ProtocolId to null, and
							// then no SetProtocol shortcut is sent.
							cam.ProtocolId = ProtocolsCombo.SelectedItem.Tag is Protocol ? (ProtocolsCombo.SelectedItem.Tag as Protocol).Id : null;
							if (cam.ProtocolId != null) {
								Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(cam.ShortcutPrefix + Commands.SetProtocol, cam.ProtocolId);
							}
						}
					}
				}

				if (cam.Protocol != null) {
					// The port box is reset to the protocol default on every selection change,
					// including the forced fallback, which replaces any port the user typed.
					IP_Port.Text = cam.Protocol.DefaultIpPort.ToString();
				}
			}

			UpdateVisibilities();
			// Cleared first so a stale prefix never survives. In full mode, a selected child gets
			// its parent's name followed by {0}; for example, parent "VISCA" gives "VISCA {0}".
			this.ProtocolsCombo.FormatString = string.Empty;

			if (ViscaAndNdiOnly) {
				// In restricted mode the single Ethernet entry carries the label Lorvolin, so its
				// format spells out the transport.
				if (this.ProtocolsCombo.SelectedItem != null && string.Equals(this.ProtocolsCombo.SelectedItem.Header as string, "lorvolin", StringComparison.OrdinalIgnoreCase)) {
					this.ProtocolsCombo.FormatString = "Lorvolin Ethernet";
				}
			}
			else {
				if (this.ProtocolsCombo.SelectedItem != null && this.ProtocolsCombo.SelectedItem.Tag is Protocol) {
					var parentId = (this.ProtocolsCombo.SelectedItem.Tag as Protocol).ParentId;
					var parentProtocol = string.IsNullOrEmpty(parentId) ? null : Model.Protocols.FirstOrDefault(x => x.Id == parentId);

					if (parentProtocol != null) {
						this.ProtocolsCombo.FormatString = parentProtocol.Name + " {0}";
					}
				}
			}
		}

		/// <summary>
		/// The port list is reread from the system each time the dropdown opens, so newly attached
		/// serial ports appear.
		/// </summary>
		private void ComPort_Value_Opened(object sender, EventArgs e)
		{
			var combo = sender as ComboBox;

			if (combo != null) {
				combo.ItemsSource = SerialPort.GetPortNames();
			}
		}

		private void UpdateProtocol()
		{
			// Goes through InvokeIfNecessary so the combo is only touched on its own thread.
			Framework.UI.NetUtilities.InvokeIfNecessary(() => {
				if (this.ProtocolsCombo == null || this.ProtocolsCombo.Items == null) {
					return;
				}

				// Selects the item whose Protocol tag has the camera's ProtocolId; with no camera
				// or no match, the selection becomes null.
				this.ProtocolsCombo.SelectedItem = Camera == null ? null : this.ProtocolsCombo.Items.FirstOrDefault(x => x.Tag is Protocol && (x.Tag as Protocol)?.Id == Camera.ProtocolId);

				// Falls back to the first item with the guard flag raised, so the fallback changes
				// only what is shown and not the camera's protocol.
				if (this.ProtocolsCombo.SelectedItem == null) {
					_ignoreProtocolsComboSelectionChanged = true;
					this.ProtocolsCombo.SelectedIndex = 0;
					_ignoreProtocolsComboSelectionChanged = false;
				}
			});
		}

		private void OnIPAddressFinishedEditing(object sender, FinishedEditingEventArgs e)
		{
			var cam = this.Camera;

			if (cam != null) {
				var textBox = sender as ClickAwayTextBox;
				// Sends the address text exactly as typed.
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(cam.ShortcutPrefix + Commands.SetIPAddress, textBox.Text);
			}
		}

		private void OnIPPortFinishedEditing(object sender, FinishedEditingEventArgs e)
		{
			var cam = this.Camera;

			if (cam != null) {
				int port;
				// Text that does not parse as an int, such as "80a", is dropped without sending
				// anything.
				if (int.TryParse((sender as ClickAwayTextBox).Text, out port)) {
					Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(cam.ShortcutPrefix + Commands.SetIPPort, port);
				}
			}
		}

		private void OnComPortFinishedEditing(object sender, RoutedEventArgs e)
		{
			var cam = this.Camera;

			if (cam != null) {
				var combo = sender as ComboBox;
				// Sends the selected item as it is, without parsing it.
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(cam.ShortcutPrefix + Commands.SetSerialPort, combo.SelectedItem);
			}
		}

		private void OnBaudFinishedEditing(object sender, RoutedEventArgs e)
		{
			var cam = this.Camera;

			if (cam != null) {
				var combo = sender as ComboBox;

				// Only a boxed int is sent; a null selection or an item of another type sends
				// nothing.
				if (combo.SelectedItem?.GetType() == typeof(int)) {
					Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(cam.ShortcutPrefix + Commands.SetSerialBaudrate, (int)combo.SelectedItem);
				}
			}
		}

		private void OnChainIndexFinishedEditing(object sender, FinishedEditingEventArgs e)
		{
			var cam = this.Camera;

			if (cam != null) {
				int value;
				bool isValid = int.TryParse((sender as ClickAwayTextBox).Text, out value);

				// Text that does not parse as an int is ignored.
				if (isValid) {
					Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(cam.ShortcutPrefix + Commands.SetChainIndex, value);
				}
			}
		}
	}
}

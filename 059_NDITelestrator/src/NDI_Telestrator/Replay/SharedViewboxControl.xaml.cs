using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Media.Imaging;
using JaldeZo;
using NDI;
using System.Net;
using System.Diagnostics;
using System.Windows.Ink;
using Microsoft.Win32;
using Framework.UI.Localization;
using System.Windows.Controls.Primitives;
using System.Xml.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Media;
using ZennoNia;
using ZennoNia.NDI;

namespace NDI_Telestrator.Replay
{
	/// <summary>
	/// Interaction logic for SharedViewboxControl.xaml
	/// </summary>
	public partial class SharedViewboxControl : UserControl
	{
		#region fields
		// these fields remove the constant heap of gen0
		private static NdiFinderController _ndiFinderController = null;
        // shared view box control's parent window
        private MainWindow _parentWindow;

		// dependency properties
        public static readonly DependencyProperty ViewboxModelProperty = DependencyProperty.Register("ViewboxModel", typeof(ViewboxModel), typeof(SharedViewboxControl), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ShortcutClientProperty = DependencyProperty.Register("ShortcutClient", typeof(ShortcutClient), typeof(SharedViewboxControl), new UIPropertyMetadata(null));
        public static readonly DependencyProperty FeedbackModelProperty = DependencyProperty.Register("FeedbackModel", typeof(FeedbackModel), typeof(SharedViewboxControl), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ActiveOutputProperty = DependencyProperty.Register("ActiveOutput", typeof(int), typeof(SharedViewboxControl), new UIPropertyMetadata(0));

        /// <summary>
        /// Find and recv
        /// </summary>
        private nint _recvInstancePtr = IntPtr.Zero;
		#endregion

		#region events
		public event EventHandler<DependencyPropertyChangedEventArgs> SelectedSourceChanged;
		#endregion

		#region constructors
		public SharedViewboxControl(MainWindow parentWindow, JaldeZoTools inkTools, int activeOut)
		{
			// create preview source
			if (_ndiFinderController == null)
			{
				_ndiFinderController = new NdiFinderController();
			}
            _parentWindow = parentWindow;
			ActiveOutput = activeOut;

			// initialize control
			InitializeComponent();

			// createviewbox model
			if (ViewboxModel == null)
			{
				ViewboxModel = new ViewboxModel(activeOut, inkTools, ndiCanvas, NDI_Send);
				ViewboxModel.PropertyChanged += OnViewboxModelPropertyChanged;
			}
			// add in ink tools
			ndiCanvas.JaldeZoTools = inkTools;

			//------------------------------------------------------------------------------
			// update button states, etc
			//------------------------------------------------------------------------------
			if (activeOut == 0)
			{
				SourceAToggleButton.IsChecked = true;
			}

			// do this to hide the setup panel off stage
			this.SetupGrid.Margin = new Thickness(0, -145, 20, 0);
			// create comm to tablet/phones
			if (FeedbackModel == null)
			{
				FeedbackModel = new FeedbackModel(activeOut);
			}
			// Each output restores its own saved source: output 0 uses ndiSource_A and any other
			// output uses ndiSource_B.
			string lastSettingString = (activeOut == 0) ? Properties.Settings.Default.ndiSource_A : Properties.Settings.Default.ndiSource_B;
			if (!string.IsNullOrEmpty(lastSettingString))
			{
				SetComboSelectedItem(lastSettingString);
			}
			else
			{
				SetComboSelectedItemToNone();
			}
		}
		#endregion

		#region properties
		public NdiFinderController NdiFinderController => _ndiFinderController;
		public ViewboxModel ViewboxModel
        {
            get { return (ViewboxModel)GetValue(ViewboxModelProperty); }
            set { SetValue(ViewboxModelProperty, value); }
        }

        public ShortcutClient ShortcutClient
        {
            get { return (ShortcutClient)GetValue(ShortcutClientProperty); }
            set { SetValue(ShortcutClientProperty, value); }
        }

        public FeedbackModel FeedbackModel
        {
            get { return (FeedbackModel)GetValue(FeedbackModelProperty); }
            set { SetValue(FeedbackModelProperty, value); }
        }

        public int ActiveOutput
        {
            get { return (int)GetValue(ActiveOutputProperty); }
            set { SetValue(ActiveOutputProperty, value); }
        }

        public ConnectionStatus ConnectionStatus { get; set; }
        #endregion

        #region event handling
        /// <summary>
        /// handle viewbox model property change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnViewboxModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "LowQualityMode" && SourcesComboBox.SelectedValue != null)
			{
				// Switching quality mode checks the replay server again and reconnects, so the new
				// low_quality flag ends up in the source Uri.
				ConnectionStatus = CanConnect((string)SourcesComboBox.SelectedValue);
				if (ConnectionStatus == ConnectionStatus.Replay)
				{
					Connect((string)SourcesComboBox.SelectedValue);
					this.ShowHideNDIButton.IsChecked = true;
					ViewboxModel.ComboSelect = SourcesComboBox.SelectedValue.ToString();
				}
			}
		}

		/// <summary>
		/// handle preview mouse left button down.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnNdiCanvasPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			JaldeZoCanvas ndiCanvas = sender as JaldeZoCanvas;
			if (ndiCanvas == null) return;
			// Handle image tool
			if (ndiCanvas.JaldeZoTools != null && ndiCanvas.JaldeZoTools._toolMode == ToolModes.Image && ndiCanvas.EditingMode == InkCanvasEditingMode.Ink)
			{
				// create image control
				Image image = new Image();
				image.Width = ViewboxModel.ImageWidth;
				image.Height = ViewboxModel.ImageWidth;
				// set image source
				if (ndiCanvas.JaldeZoTools.ImageSource != null)
				{
					AnimatedImage.SetImageSource(image, ndiCanvas.JaldeZoTools.ImageSource);
					var pos = e.GetPosition(ndiCanvas);
					// put image in the center of the mouse
					double left = pos.X;
					double top = pos.Y;
					ImageCanvas.Children.Add(image);
					// The stamp is centred on the click point. Its height also uses ImageWidth, so
					// stamps are always square.
					Canvas.SetLeft(image, left - (ViewboxModel.ImageWidth / 2));
					Canvas.SetTop(image, top - (ViewboxModel.ImageWidth / 2));
					// Walking the children from last to first removes the front-most stamp under
					// the pointer first.
					Canvas.SetZIndex(image, 1);
				}
			}

			if (ndiCanvas.EditingMode == InkCanvasEditingMode.EraseByPoint)
			{
				// Get the position of the mouse relative to the parent
				Point mousePosition = e.GetPosition(ndiCanvas);
				double x = mousePosition.X;
				double y = mousePosition.Y;

				// Perform a hit test at the specific coordinates
				IInputElement hitTestResult = ImageCanvas.InputHitTest(mousePosition);

				if (hitTestResult != null && hitTestResult is Image)
				{
					UIElement found = null;
					// Remove the last/visually frontier element at the hit position
					for (int i = ImageCanvas.Children.Count - 1; i >= 0; --i)
					{
						UIElement element = ImageCanvas.Children[i];
						found = element;

						// Check if the element is the image that was hit
						if (element is Image && found == (hitTestResult as UIElement))
						{
							ImageCanvas.Children.Remove(found);
							break;
						}
					}
				}
			}
			// Any click on the canvas closes the paint raiser, the setup raiser and the stamp
			// preset popup.
			_parentWindow.paintOuterRaiser.IsChecked = false;
			this.outerRaiser.IsChecked = false;
			_parentWindow.StampPresetPopup.IsOpen = false;
        }

		public void OnDrawingAttributesAttributeChanged(object sender, PropertyDataChangedEventArgs e)
		{
			DrawingAttributes da = (DrawingAttributes)sender;
			if (da != null)
			{
				if (da.StylusTip == StylusTip.Rectangle)
				{
					_parentWindow.IsStylusSquare = true;
				}
				else if (da.StylusTip == StylusTip.Ellipse)
				{
					_parentWindow.IsStylusSquare = false;
				}
			}
		}

		/// <summary>
		/// handle on selection changed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox combo = (ComboBox)sender;
			DependencyPropertyChangedEventArgs selectionChangedArgs = default(DependencyPropertyChangedEventArgs);

			string selectedName = (string)combo.SelectedValue;
			// This returns early when the selection already matches the model. That stops the loop
			// when SetComboSelectedItem or OnDropDownClosed write the combo value back.
			if (string.Equals(selectedName, ViewboxModel.ComboSelect))
			{
				return;
			}

			if (selectedName == "None")
			{
				SetComboSelectedItemToNone();
			}
			else
			if (!string.IsNullOrEmpty(selectedName))
			{
				SelectedSourceChanged?.Invoke(this, selectionChangedArgs);
				SetComboSelectedItem(selectedName);
			}
		}

		/// <summary>
		/// fire connection.
		/// </summary>
		/// <param name="selectedName"></param>
		public void SetComboSelectedItem(string selectedName)
		{
			if (string.IsNullOrEmpty(selectedName))
			{
				return;
			}

			// capture current combo selected value
			ViewboxModel.ComboSelect = selectedName;

			// connect
			if (selectedName.Equals("None", StringComparison.OrdinalIgnoreCase))
			{
				return;
			}
			else
			{
				// check connection
				ConnectionStatus = CanConnect(selectedName);
				if (ConnectionStatus == ConnectionStatus.Replay)
				{
					// connect
					Connect(selectedName);
					this.ShowHideNDIButton.IsChecked = true;
					// create
					this.CreateShortcutClient();
				}
				else if (ConnectionStatus == ConnectionStatus.Other)
				{
					// disconnect
					this.Disconnect();
					// show dialog
					ShowConnectionWarningDialog();
				}
			}
		}

		public void SetComboSelectedItemToNone()
		{
			// ComboSelect becomes "None" before Disconnect, and null is saved so the next start
			// chooses None for this output.
			ViewboxModel.ComboSelect = "None";
			// disconnect
			this.Disconnect();
			// serialize setting
			SerializeSelectedNdiSource(null);
		}

		/// <summary>
		/// handle drop down closed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDropDownClosed(object sender, EventArgs e)
		{
			ComboBox combo = (ComboBox)sender;
			string selectedName = (string)combo.SelectedValue;
			// This restores the combo to the last accepted source, so a dropdown pick that was
			// rejected is not left showing.
			SourcesComboBox.SelectedItem = ViewboxModel.ComboSelect;
		}

        /// <summary>
        /// event handler: outer raise click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void outerRaiseClick(object sender, RoutedEventArgs e)
        {
            //Refresh source list
			if (_ndiFinderController != null)
            {
				// The current selection is passed in when refreshing, so it can be kept while the
				// list rebuilds.
				_ndiFinderController.UpdateFindList(this.ViewboxModel.ComboSelect);
			}
			SourcesComboBox.SelectedItem = ViewboxModel.ComboSelect;
			// The inner and outer raiser toggles are kept in step so the XAML storyboards for both
			// stay consistent.
			innerRaiser.IsChecked = outerRaiser.IsChecked;
		}

        /// <summary>
        /// load bug button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void loadBug(object sender, RoutedEventArgs e)
        {
			OpenFileDialog openFileDialog = new OpenFileDialog
			{
				Title = LocalizedString.GetStringResource("SelectAPicture"),
				Filter = "All supported graphics|*.jpg;*.jpeg;*.png|JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|Portable Network Graphic (*.png)|*.png"
			};

			if (openFileDialog.ShowDialog() == true)
            {
				// With OnLoad caching the file is read fully at EndInit, so the image file is not
				// kept locked afterward.
				if (SafeLoadImageSource(ref this.BugLayer, openFileDialog.FileName))
                {
					// they tend to scale down the bug image.  This forces it to leave it alone
					this.BugLayer.Source.Freeze();
					//Load button background
					this.BugLoader.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF940747");
					BugVisibility.IsChecked = true;
                }
                else
                {
					BugVisibility.IsChecked = false;
				}
			}
		}

        /// <summary>
        /// event handler: inner raie click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void innerRaiseClick(object sender, RoutedEventArgs e)
		{
			outerRaiser.IsChecked = innerRaiser.IsChecked;
			HelpLayerToggle.IsChecked = false;
		}

		/// <summary>
		/// handle on click url.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnUrlClicked(object sender, RoutedEventArgs e)
		{
			Process.Start(new ProcessStartInfo
			{
				FileName = "http://ndi.tv",
				UseShellExecute = true
			});
		}

		/// <summary>
		/// handle disconnect button click.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDisconnectButtonClick(object sender, RoutedEventArgs e)
		{
			this.Disconnect();
		}

		/// <summary>
		/// handle source tag toggle button click.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSourceToggleClicked(object sender, RoutedEventArgs e)
		{
			RadioButton source = sender as RadioButton;
			if (source != null)
			{
				// The Tag values 0 and 1 in XAML choose output A or B. A Tag that is not a number
				// makes int.Parse throw.
				int index = int.Parse(source.Tag.ToString());
				_parentWindow.SwitchVideoPreview(index);
			}
		}

		/// <summary>
		/// handle update button click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnUpdateButtonClick(object sender, RoutedEventArgs e)
		{
			//Refresh source list
			if (_ndiFinderController != null)
			{
				_ndiFinderController.UpdateFindList(null);
			}
		}
		#endregion

		#region methods
		/// <summary>
		/// this method should only get called AFTER we successfully connect to an NDI source.
		/// </summary>
		public void CreateShortcutClient()
		{
			string _ipAddress = this.GetRemoteIpAddress();
			if (string.IsNullOrEmpty(_ipAddress))
			{
				return;
			}
			// IPAddress.Parse throws if the extracted host is a name rather than a numeric
			// address.
			ShortcutClient = new ShortcutClient(IPAddress.Parse(_ipAddress), ActiveOutput, this.FeedbackModel);

			// relaunch connection
			if (!ShortcutClient.IsConnected())
			{
				ShortcutClient.DestroyTcpClientConnection();
			}
		}

		/// <summary>
		/// destroy NDI lib
		/// </summary>
		public void DestroyNDIlib()
		{
			VideoSurface = null;
			if (_ndiFinderController != null)
			{
				_ndiFinderController.DestroyNDIFind();
			}
			if (NDI_Send != null)
			{
				NDI_Send.Shutdown();
			}
		}

		/// <summary>
		/// method to safely load image source.
		/// </summary>
		/// <param name="destImage"></param>
		/// <param name="filename"></param>
		/// <returns></returns>
		private bool SafeLoadImageSource(ref Image destImage, string filename)
		{
			if (destImage == null || string.IsNullOrEmpty(filename) || !File.Exists(filename))
			{
				return false;
			}

			// read copy image source
			try
			{
				// cause of locking the image source
				Uri imagePath = new(filename);
				BitmapImage tempImage = new();
				tempImage.BeginInit();
				tempImage.CacheOption = BitmapCacheOption.OnLoad;
				tempImage.UriSource = imagePath;
				tempImage.EndInit();

				// assign new one to the image control
				destImage.Source = tempImage;
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// get remote ip address from selected item.
		/// </summary>
		/// <returns></returns>
		public string GetRemoteIpAddress()
		{
			if (string.IsNullOrEmpty(ViewboxModel.ComboSelect))
			{
				return string.Empty;
			}

			string root, child, leafChild;
			this.ParseNDISourceNameLayers(ViewboxModel.ComboSelect, out root, out child, out leafChild);
			// When there is no nested sub-child, the whole selected name is passed to the finder.
			// Otherwise only the middle layer is passed.
			string name = string.IsNullOrEmpty(leafChild) ? ViewboxModel.ComboSelect : child;
			if (string.IsNullOrEmpty(name))
			{
				return string.Empty;
			}

			string address = _ndiFinderController.GetIpAddress(name);
			if (string.IsNullOrEmpty(address))
			{
				return string.Empty;
			}

			string remoteIpAddress;
			// An address with a scheme is parsed as a Uri to get the host. A plain "host:port"
			// keeps the text before the first ":".
			if (address.Contains("://"))
			{
				try
				{
					// URI parsing are probably more precise (not testing .. not sure if there are IPv6 issues)
					Uri uri = new(address);
					remoteIpAddress = uri.Host;
				}
				catch
				{
					remoteIpAddress = string.Empty;
				}
			}
			else
			{
				// address without a scheme: take the part before the port
				return NetworkUtilities.GetUntilOrEmpty(address, ":");
			}
			return remoteIpAddress;
		}

		/// <summary>
		/// serialize settings with the selected item.
		/// This doesn't get called when in "try a connection" mode.
		/// </summary>
		/// <param name="selectedName"></param>
		private void SerializeSelectedNdiSource(string selectedName)
		{
			if (ActiveOutput == 0)
			{
				Properties.Settings.Default.ndiSource_A = selectedName;
			}
			else
			{
				Properties.Settings.Default.ndiSource_B = selectedName;
			}
			Properties.Settings.Default.Save();
		}

		/// <summary>
		/// return true if source is replay source
		/// </summary>
		/// <param name="msg"></param>
		/// <returns></returns>
		private bool ParseProductInfo(string msg)
		{
			try
			{
				// only accept Replay only
				XElement xe = XElement.Parse(msg);
				if (xe != null)
				{
					string name = xe.Attribute("long_name")?.Value;
					// A source counts as a replay server only when the long_name attribute starts
					// with "3Play", compared case-insensitively. Bad XML is caught and treated as
					// not a replay server.
					if (!string.IsNullOrEmpty(name) && name.StartsWith("3Play", StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
				}
			}
			catch
			{
				return false;
			}
			return false;
		}

		/// <summary>
		/// "can't connect" dialog
		/// </summary>
		public void ShowConnectionWarningDialog()
		{
			this.ConnectionWarningPopup.IsOpen = true;
		}

		/// <summary>
		/// register and open selected source.
		/// </summary>
		public void Connect(string sourceName)
		{
			if (string.IsNullOrEmpty(sourceName))
			{ return;  }
			// first disconnect previous source
			Disconnect();

			// ignore for none select
			if (string.IsNullOrWhiteSpace(sourceName))
			{
				return;
			}

			try
			{
				bool quality = (ViewboxModel != null) ? ViewboxModel.LowQualityMode : false;

				string sub, machineName;
				this.ParseNDISourceName(sourceName, out machineName, out sub);

				Uri builtUri;
				if (!string.IsNullOrEmpty(machineName) && BuildSourceUri(machineName, sub, quality, out builtUri))
				{
					// A fresh MediaElement replaces the old one instead of just taking a new
					// Source. The old element is taken out of PreviewGrid first so only one
					// preview stays in the grid.
					PreviewGrid.Children.Remove(VideoSurface);
					VideoSurface = null;

					VideoSurface = new MediaElement();
					VideoSurface.BeginInit();
					VideoSurface.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
					VideoSurface.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
					VideoSurface.Source = builtUri;
					VideoSurface.EndInit();
					PreviewGrid.Children.Add(VideoSurface);
				}
			}
			catch
			{
				if (VideoSurface != null)
				{
					VideoSurface.Source = null;
				}
			}
			// serialize setting
			this.SerializeSelectedNdiSource(sourceName);
		}

		/// <summary>
		/// to parse ndi source name.
		/// </summary>
		/// <param name="ndiName"></param>
		/// <param name="rootName"></param>
		/// <param name="childName"></param>
		/// <param name="subChildName"></param>
		private void ParseNDISourceNameLayers(string ndiName, out string rootName, out string childName, out string subChildName)
		{
			rootName = childName = subChildName = string.Empty;
			try
			{
				// The name is split at the first "(" and must end with ")". For example, "HOST
				// (Chan (Sub))" gives root "HOST", child "Chan (Sub)" and sub-child "Sub".
				int startPos = ndiName.IndexOf("(");
				int endPos = (ndiName.EndsWith(")")) ? ndiName.Length - 1 : -1;
				if (startPos < 0 || endPos < 0 || endPos < startPos)
				{
					rootName = ndiName;
				}
				else
				{
					// right side pass
					rootName = ndiName.Substring(0, startPos).Trim();
					childName = ndiName.Substring(startPos + 1, endPos - startPos - 1);

					// left side pass
					startPos = childName.IndexOf("(");
					endPos = (childName.EndsWith(")")) ? childName.Length - 1 : -1;
					if (!(startPos < 0 || endPos < 0 || endPos < startPos))
					{
						subChildName = childName.Substring(startPos + 1, endPos - startPos - 1);
					}
				}
			}
			catch
			{
				rootName = childName = string.Empty;
			}
		}

		/// <summary>
		/// return machine name and source name from ndi source name. NDI source name is made of Machine_Name (Source_Name).
		/// </summary>
		/// <param name="ndiName"></param>
		private void ParseNDISourceName(string ndiName, out string name, out string subName)
		{
			name = subName = string.Empty;
			try
			{
				// For "HOST (Chan)" this gives name "HOST" and subName "Chan". A name without a
				// closing ")" at the end is returned whole, with an empty subName.
				int startPos = ndiName.IndexOf("(");
				int endPos = (ndiName.EndsWith(")")) ? ndiName.Length - 1 : -1;
				if (startPos < 0 || endPos < 0 || endPos < startPos)
				{
					name = ndiName;
				}
				else
				{
					name = ndiName.Substring(0, startPos).Trim();
					subName = ndiName.Substring(startPos + 1, endPos - startPos - 1);
				}
			}
			catch
			{
				name = subName = string.Empty;
			}
		}

		/// <summary>
		/// build source url from machine name and source name.
		/// </summary>
		/// <param name="machineName"></param>
		/// <param name="sourceName"></param>
		/// <returns></returns>
		private bool BuildSourceUri(string machineName, string sourceName, bool quality, out Uri builtUri)
		{
			// The aspect value is formatted with the en-US culture, so it is written with a dot
			// (about 1.7777778); a comma decimal separator from another culture would change the
			// query string.
			return Uri.TryCreate(string.Format("ndi:///{0}/{1}?low_quality={2}&force_aspect={3}", WebUtility.UrlEncode(machineName), WebUtility.UrlEncode(sourceName), quality, (16.0f / 9.0f).ToString(System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))), UriKind.Absolute, out builtUri);
		}

		/// <summary>
		/// check connection.
		/// </summary>
		/// <param name="sourceName"></param>
		/// <returns></returns>
		public ConnectionStatus CanConnect(string sourceName)
		{
			string remoteIpAddress = _ndiFinderController.GetIpAddress(sourceName);
			if (string.IsNullOrEmpty(remoteIpAddress))
			{
				// A source that GetIpAddress cannot resolve returns Offline before any receiver is
				// created. Callers react only to Replay and Other, so Offline is ignored without
				// any message.
				return ConnectionStatus.Offline;
			}

			// try to receive video from ndi source headlessly
			var source = ZennoNia.NDI.UTF.StringToUtf8(sourceName);
			var ip = ZennoNia.NDI.UTF.StringToUtf8(remoteIpAddress);
			var src = new NDIlib.source_t()
			{
				p_ndi_name = source,
				p_url_address = ip
			};

			var recvs = new NDIlib.recv_create_v3_t()
			{
				source_to_connect_to = src,
				color_format = NDIlib.recv_color_format_e.recv_color_format_BGRX_BGRA,
				bandwidth = NDIlib.recv_bandwidth_e.recv_bandwidth_metadata_only,
				allow_video_fields = false,
				p_ndi_recv_name = ZennoNia.NDI.UTF.StringToUtf8(this.ViewboxModel.NdiOutName)
			};

			// This receiver asks only for metadata bandwidth, so it can check what product the
			// source is without pulling video. The handle is kept in _recvInstancePtr, and
			// Disconnect destroys it later.
			_recvInstancePtr = NDIlib.recv_create_v3(ref recvs);
			// Free the memory we allocated with StringToUtf8.
			Marshal.FreeHGlobal(source);
			Marshal.FreeHGlobal(ip);
			Marshal.FreeHGlobal(recvs.p_ndi_recv_name);

			// If no product frame arrives within the attempts, or the receiver could not be
			// created, the result stays Other rather than Offline.
			ConnectionStatus status = ConnectionStatus.Other;

			// This is the one place this module appears to allow an NDIlib method. We need this to
			// register as a metadata-only receiver, and the NDI class doesn't make provision for that.
			if (_recvInstancePtr != IntPtr.Zero)
			{
				NDIlib.recv_clear_connection_metadata(_recvInstancePtr);
				// this NDI lib is tricky to capture consistently... so, keep capturing at 5 times... 5 times frame rate..
				// to try to get a capture.
				bool found = false;
				// The loop makes at most 5 capture attempts of 100 ms each, so the check can block
				// the calling thread for about half a second.
				int loop = 5;
				while (!found && loop > 0)
				{
					loop--;

					var t = new NDIlib.metadata_frame_t();

					//this can return an empty string...
					switch (NativeMethods.recv_capture_v2(_recvInstancePtr, IntPtr.Zero, IntPtr.Zero, ref t, 100))
					{
						case NDIlib.frame_type_e.frame_type_none:
							status = ConnectionStatus.Other;
							break;

						case NDIlib.frame_type_e.frame_type_metadata:
							if (t.p_data != IntPtr.Zero)
							{
								// catch a valid (we hope) captured string and see if it's a Replay instance
								string connection = ZennoNia.NDI.UTF.Utf8ToString(t.p_data);
								// Only a metadata frame that starts with "<ndi_product" ends the
								// loop. Any other metadata, or an empty string, leaves found false
								// and the loop tries again.
								if (!string.IsNullOrEmpty(connection) && connection.StartsWith("<ndi_product"))
								{
									status = ParseProductInfo(connection) ? ConnectionStatus.Replay : ConnectionStatus.Other;
									found = true;
								}
								else
								{
									status = ConnectionStatus.Other;
									found = false;
								}
							}
							// Every metadata frame that is captured is freed, including one with a
							// null p_data.
							NDIlib.recv_free_metadata(_recvInstancePtr, ref t);
							break;
					}
				}
			}
			return status;
		}

		/// <summary>
		/// disconnect from remote source.
		/// </summary>
		public void Disconnect()
		{
			if (VideoSurface != null)
			{
				VideoSurface.Source = null;
			}

			if (ShortcutClient != null)
			{
				ShortcutClient.DestroyTcpClientConnection();
			}

			if (_recvInstancePtr != IntPtr.Zero)
			{
				NDIlib.recv_destroy(_recvInstancePtr);
				_recvInstancePtr = IntPtr.Zero;
			}
			// Disconnect can be called safely more than once, because each resource is checked and
			// the receiver pointer is reset to zero after it is destroyed.
			ShowHideNDIButton.IsChecked = false;
		}

		/// <summary>
		/// handle connection warning dialog's close button click.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ConnectionWarningClose(object sender, RoutedEventArgs e)
		{
			// close
			ConnectionWarningPopup.IsOpen = false;
		}

		/// <summary>
		/// handle connection warning dialog's visit web button click.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ConnectionWarningVisitWeb(object sender, RoutedEventArgs e)
		{
			Process.Start(new ProcessStartInfo
			{
				FileName = "https://www.telestrator-vendor.example/software/telestrator/",
				UseShellExecute = true
			});

			// close
			ConnectionWarningPopup.IsOpen = false;
		}

		/// <summary>
		/// added the check to ensure no extra meadiaelements remained. 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if(VideoSurface == null) { return; }
			// The preview is muted while the control is hidden, so only the visible output plays
			// audio.
			VideoSurface.IsMuted = !base.IsVisible;
		}
		#endregion
	}
}

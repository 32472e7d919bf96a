/*
 * Edits one MappingLayerGroup through a WPF panel of sliders, spinners, checkboxes and source
 * menus. SetLayer must run first: it stores the layer, the shared recent-image list and the
 * owner's change handler, and binds each control two-way to a layer property. It also records the
 * layer's starting values as the defaults that the reset actions restore. The menu handlers switch
 * the layer's source between video inputs A to D and image files, then call ReloadProxy and the
 * owner's handler. The updateson flag and the sizeratio field are shared by the size handlers to
 * keep width and height in proportion when the aspect lock is on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Components.LiveSet.Preview.CLR;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.FileBrowsers;
using Components.UI.IsoMonitors;
using FileBrowserHelper = Components.UI.FileBrowsers.FileBrowserHelper;
using Framework.UI;
using Framework.UI.Localization;
using Microsoft.Win32;

#pragma warning disable CS8625 // Cannot convert null literal to non-nullable reference type.
namespace VSE
{
	public partial class MappingLayerGroupControl : UserControl
	{
		/// <summary>
		/// Wraps LogoExpandProperty, whose change callback is empty, so setting it only stores the
		/// value.
		/// </summary>
		public bool LogoExpand
		{
			get { return (bool)GetValue(LogoExpandProperty); }
			set { SetValue(LogoExpandProperty, value); }
		}
		/// <summary>
		/// Holds the indentation margin; Indent writes it, so the XAML can bind to it instead of to
		/// Indent.
		/// </summary>
		public Thickness TabMargin
		{
			get { return (Thickness)GetValue(TabMarginProperty); }
			set { SetValue(TabMarginProperty, value); }
		}

		private int m_indent;

		public int Indent
		{
			get { return m_indent; }
			set
			{
				m_indent = value;
				// The left margin is 20 times the converted indent, and the other three sides stay
				// zero.
				TabMargin = new Thickness(20.0 * FixedConvert.ToDouble(m_indent), 0, 0, 0);
			}
		}

		/// <summary>
		/// Passes straight through to MyLayer, so reading or writing it before SetLayer has
		/// assigned a layer throws NullReferenceException.
		/// </summary>
		public bool Enabled
		{
			get
			{
				return MyLayer.Enabled;
			}
			set
			{
				MyLayer.Enabled = value;
			}
		}

		/// <summary>
		/// Passes through to MyLayer.Index, with the same dependence on SetLayer as Enabled.
		/// </summary>
		public int LayerIndex
		{
			get
			{
				return MyLayer.Index;
			}
			set
			{
				MyLayer.Index = value;
			}
		}

		/// <summary>
		/// Assigned only by SetLayer when it gets a non-null layer; every handler below reads it
		/// without a null check except KeyableChanged.
		/// </summary>
		public MappingLayerGroup MyLayer;
		/// <summary>
		/// The owner's handler, called after each source change, keyable change or position reset
		/// so the owner can refresh.
		/// </summary>
		private RoutedEventHandler parentnotify;
		/// <summary>
		/// While false, SizeSlider_ValueChanged and Lock_Scale_Checked do nothing, so slider writes
		/// made by code do not rescale the partner slider or overwrite sizeratio.
		/// </summary>
		private bool updateson = false;

		/// <summary>
		/// Supplied by the owner; it replaces the current list only when a non-null list is passed,
		/// and it is read each time the recent submenu opens.
		/// </summary>
		private ObservableCollection<string> MRUimages;

		/// <summary>
		/// When true, Browse opens the Win32 open-file dialog; when false, it opens the
		/// application's file browser.
		/// </summary>
		public bool standalone = false;

		/// <summary>
		/// Only SetLayer reads this, and a value of exactly 2 hides inputs C and D, so a change
		/// takes effect at the next SetLayer call.
		/// </summary>
		public int MaxVideoSources
		{
			get { return m_maxVideoSources; }
			set { m_maxVideoSources = value; }
		}

		private int m_maxVideoSources = 4;

		/// <summary>
		/// Width divided by height in slider units, used to keep the aspect ratio while Lock_Scale
		/// is checked; for example, sizes 160 and 90 give about 1.78.
		/// </summary>
		private double sizeratio = 1;
		private double defRotX = 0;
		private double defRotY = 0;
		private double defRotZ = 0;
		/// <summary>
		/// These fields are the targets for the reset actions. SetLayer overwrites the position,
		/// size, rotation, alpha, shadow-opacity and keyable fields from the layer, with
		/// percentages as the layer value times 100. Brightness, hue, contrast and saturation keep
		/// the fixed values below.
		/// </summary>
		private double defBrightness = 0;
		private double defHue = 0;
		private double defPosX = 100;
		private double defPosY = 100;
		private double defSizeX = 100;
		private double defSizeY = 100;
		private bool defLockAspect = true;
		private double defAlpha = 100;
		private double defContrast = 100;
		private double defSaturation = 100;
		private double defShadowOpacity = 60;
		private bool defKeyable = false;

		public MappingLayerGroupControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Stores the source count before InitializeComponent so that it is in place before
		/// SetLayer reads it.
		/// </summary>
		public MappingLayerGroupControl(int maxSources)
		{
			m_maxVideoSources = maxSources;
			InitializeComponent();
		}

		private void ToggleRoot()
		{
		}

		/// <summary>
		/// Binds this control to targetlayer, captures its defaults, and chooses the source header,
		/// the visible input items and the visible control grids. A null targetlayer only updates
		/// the owner handler and, if given, the recent-image list.
		/// </summary>
		public void SetLayer(MappingLayerGroup targetlayer, ObservableCollection<string> MRUlist, RoutedEventHandler parentevent)
		{
			Visibility visVar = new Visibility();
			// Exactly two sources hide inputs C and D; any other count shows them.
			if (m_maxVideoSources == 2)
			{
				visVar = Visibility.Collapsed;
			}
			else
			{
				visVar = Visibility.Visible;
			}
			parentnotify = parentevent;

			if(MRUlist != null)
			{
				MRUimages = MRUlist;
			}
			if (targetlayer != null)
			{
				MyLayer = targetlayer;

				this.Visibility = targetlayer.UserVisible ? Visibility.Visible : Visibility.Collapsed;

				ComboSourceSelected.Header = targetlayer.ProxyName;

				// CheckBox.IsChecked binds two-way by default, so ticking the box writes Keyable
				// on the layer; the Checked and Unchecked handlers then reload the proxy.
				var KeyableBinding = new Binding("Keyable");
				KeyableBinding.Source = targetlayer;
				KeyableBinding.NotifyOnSourceUpdated = true;
				KeyableBinding.NotifyOnTargetUpdated = true;
				KeyableCheckBox.SetBinding(CheckBox.IsCheckedProperty, KeyableBinding);
				KeyableCheckBox.Checked += KeyableChanged;
				KeyableCheckBox.Unchecked += KeyableChanged;
				// The layer's Keyable value is captured here so that DefaultMenuClick can restore
				// it.
				defKeyable = MyLayer.Keyable;
				MyLayer.Keyable = defKeyable;

				var headerBinding = new Binding("DisplayName");
				headerBinding.Source = targetlayer;
				NameHeader.SetBinding(Label.ContentProperty, headerBinding);

				// Defaults are stored in the same percent scale as the sliders that use
				// FloatToPercentageConverter; for example, a PositionX of 0.35 becomes 35.
				defPosX = MyLayer.PositionX *100.0;
				defPosY = MyLayer.PositionY * 100.0;
				defSizeX = MyLayer.SizeX * 100.0;
				defSizeY = MyLayer.SizeY * 100.0;
				defRotX = MyLayer.RotationX;
				defRotY = MyLayer.RotationY;
				defRotZ = MyLayer.RotationZ;
				defAlpha = MyLayer.Alpha * 100.0;
				defShadowOpacity = MyLayer.ShadowOpacity * 100.0;

				var PosXBinding = new Binding("PositionX");
				PosXBinding.Source = targetlayer;
				PosXBinding.Mode = BindingMode.TwoWay;
				PosXBinding.NotifyOnTargetUpdated = true;
				PosXBinding.NotifyOnSourceUpdated = true;
				PosXBinding.Converter = new FloatToPercentageConverter();
				PosXSlider.SetBinding(TextSlider.ValueProperty, PosXBinding);
				PosXSlider.ChangeDefault(defPosX);

				var PosYBinding = new Binding("PositionY");
				PosYBinding.Source = targetlayer;
				PosYBinding.Mode = BindingMode.TwoWay;
				PosYBinding.NotifyOnTargetUpdated = true;
				PosYBinding.NotifyOnSourceUpdated = true;
				PosYBinding.Converter = new FloatToPercentageConverter();
				PosYSlider.SetBinding(TextSlider.ValueProperty, PosYBinding);
				PosYSlider.ChangeDefault(defPosY);

				// The spinner keeps a separate default per axis, so each axis gets its own call.
				Position_Spinner.ChangeDefault(defPosX, QuadSpinner.XValueProperty);
				Position_Spinner.ChangeDefault(defPosY, QuadSpinner.YValueProperty);

				// Setting updateson to false before the size bindings are attached stops the
				// initial values pushed into the size sliders from rescaling each other through a
				// stale sizeratio.
				updateson = false;

				// A SizeY of 0 is raised to 0.0001 on the layer itself so that the ratio below
				// does not divide by zero; for example, SizeX 1 with SizeY 0 gives a ratio of
				// 10000.
				if (targetlayer.SizeY == 0)
				{
					targetlayer.SizeY = 0.0001;
				}
				sizeratio = targetlayer.SizeX / targetlayer.SizeY;

				var SizeXBinding = new Binding("SizeX");
				SizeXBinding.Source = targetlayer;
				SizeXBinding.Mode = BindingMode.TwoWay;
				SizeXBinding.NotifyOnTargetUpdated = true;
				SizeXBinding.NotifyOnSourceUpdated = true;
				SizeXBinding.Converter = new FloatToPercentageConverter();
				SizeXSlider.SetBinding(TextSlider.ValueProperty, SizeXBinding);
				SizeXSlider.ChangeDefault(defSizeX);

				var SizeYBinding = new Binding("SizeY");
				SizeYBinding.Source = targetlayer;
				SizeYBinding.Mode = BindingMode.TwoWay;
				SizeYBinding.NotifyOnTargetUpdated = true;
				SizeYBinding.NotifyOnSourceUpdated = true;
				SizeYBinding.Converter = new FloatToPercentageConverter();
				SizeYSlider.SetBinding(TextSlider.ValueProperty, SizeYBinding);
				SizeYSlider.ChangeDefault(defSizeY);

				Size_Spinner.ChangeDefault(defSizeX, QuadSpinner.XValueProperty);
				Size_Spinner.ChangeDefault(defSizeY, QuadSpinner.YValueProperty);

				defLockAspect = targetlayer.LockAspect;
				var LockAspectRatioBinding = new Binding("LockAspect");
				LockAspectRatioBinding.Source = targetlayer;
				LockAspectRatioBinding.NotifyOnSourceUpdated = true;
				LockAspectRatioBinding.NotifyOnTargetUpdated = true;
				Lock_Scale.SetBinding(CheckBox.IsCheckedProperty, LockAspectRatioBinding);

				// From here on, user edits to the size sliders are coupled whenever Lock_Scale is
				// checked.
				updateson = true;

				// The rotation bindings have no converter, so the sliders show the layer's
				// rotation values unscaled.
				var RotZBinding = new Binding("RotationZ");
				RotZBinding.Source = targetlayer;
				RotZBinding.Mode = BindingMode.TwoWay;
				RotZBinding.NotifyOnTargetUpdated = true;
				RotZBinding.NotifyOnSourceUpdated = true;
				RotZSlider.SetBinding(TextSlider.ValueProperty, RotZBinding);
				RotZSlider.ChangeDefault(defRotZ);

				var RotXBinding = new Binding("RotationX");
				RotXBinding.Source = targetlayer;
				RotXBinding.Mode = BindingMode.TwoWay;
				RotXBinding.NotifyOnTargetUpdated = true;
				RotXBinding.NotifyOnSourceUpdated = true;
				RotXSlider.SetBinding(TextSlider.ValueProperty, RotXBinding);
				RotXSlider.ChangeDefault(defRotX);

				var RotYBinding = new Binding("RotationY");
				RotYBinding.Source = targetlayer;
				RotYBinding.Mode = BindingMode.TwoWay;
				RotYBinding.NotifyOnTargetUpdated = true;
				RotYBinding.NotifyOnSourceUpdated = true;
				RotYSlider.SetBinding(TextSlider.ValueProperty, RotYBinding);
				RotYSlider.ChangeDefault(defRotY);

				Rotation_Spinner.ChangeDefault(defRotX, QuadSpinner.XValueProperty);
				Rotation_Spinner.ChangeDefault(defRotY, QuadSpinner.YValueProperty);
				Rotation_Spinner.ChangeDefault(defRotZ, QuadSpinner.ZValueProperty);

				var AlphaBinding = new Binding("Alpha");
				AlphaBinding.Source = targetlayer;
				AlphaBinding.Mode = BindingMode.TwoWay;
				AlphaBinding.NotifyOnTargetUpdated = true;
				AlphaBinding.NotifyOnSourceUpdated = true;
				AlphaBinding.Converter = new FloatToPercentageConverter();
				AlphaSlider.SetBinding(TextSlider.ValueProperty, AlphaBinding);
				AlphaSlider.ChangeDefault(defAlpha);

				// Contrast is bound as a percentage, but its reset default stays fixed at 100
				// rather than being read from the layer.
				var ContrastBinding = new Binding("Contrast");
				ContrastBinding.Converter = new FloatToPercentageConverter();
				ContrastBinding.Source = targetlayer;
				ContrastBinding.Mode = BindingMode.TwoWay;
				ContrastBinding.NotifyOnTargetUpdated = true;
				ContrastBinding.NotifyOnSourceUpdated = true;
				ContrastSlider.SetBinding(TextSlider.ValueProperty, ContrastBinding);
				ContrastSlider.ChangeDefault(defContrast);

				// Hue has no converter, so the slider shows the raw layer value, and reset returns
				// it to 0.
				var HueBinding = new Binding("Hue");
				HueBinding.Source = targetlayer;
				HueBinding.Mode = BindingMode.TwoWay;
				HueBinding.NotifyOnTargetUpdated = true;
				HueBinding.NotifyOnSourceUpdated = true;

				HueSlider.SetBinding(TextSlider.ValueProperty, HueBinding);
				HueSlider.ChangeDefault(defHue);

				var BrightnessBinding = new Binding("Brightness");
				BrightnessBinding.Converter = new FloatToPercentageConverter();
				BrightnessBinding.Source = targetlayer;
				BrightnessBinding.Mode = BindingMode.TwoWay;
				BrightnessBinding.NotifyOnTargetUpdated = true;
				BrightnessBinding.NotifyOnSourceUpdated = true;

				BrightnessSlider.SetBinding(TextSlider.ValueProperty, BrightnessBinding);
				BrightnessSlider.ChangeDefault(defBrightness);


				var SaturationBinding = new Binding("Saturation");
				SaturationBinding.Converter = new FloatToPercentageConverter();
				SaturationBinding.Source = targetlayer;
				SaturationBinding.Mode = BindingMode.TwoWay;
				SaturationBinding.NotifyOnTargetUpdated = true;
				SaturationBinding.NotifyOnSourceUpdated = true;

				SaturationSlider.SetBinding(TextSlider.ValueProperty, SaturationBinding);
				SaturationSlider.ChangeDefault(defSaturation);


				var ShadowEnabledBinding = new Binding("ShadowEnabled");
				ShadowEnabledBinding.Source = targetlayer;
				ShadowEnabledBinding.Mode = BindingMode.TwoWay;
				ShadowEnabledBinding.NotifyOnTargetUpdated = true;
				ShadowEnabledBinding.NotifyOnSourceUpdated = true;
				ShadowEnabledButton.SetBinding(CheckBox.IsCheckedProperty, ShadowEnabledBinding);

				var ShadowOpacityBinding = new Binding("ShadowOpacity");
				ShadowOpacityBinding.Source = targetlayer;
				ShadowOpacityBinding.Mode = BindingMode.TwoWay;
				ShadowOpacityBinding.NotifyOnTargetUpdated = true;
				ShadowOpacityBinding.NotifyOnSourceUpdated = true;
				ShadowOpacityBinding.Converter = new FloatToPercentageConverter();
				ShadowOpacitySlider.SetBinding(TextSlider.ValueProperty, ShadowOpacityBinding);
				ShadowOpacitySlider.ChangeDefault(defShadowOpacity);


				// Inputs A and B always start out visible, and C and D follow the source count;
				// the AllowVideo branch below can still hide all four.
				InputA.Visibility = Visibility.Visible;
				InputB.Visibility = Visibility.Visible;
				InputC.Visibility = visVar;
				InputD.Visibility = visVar;

				if (MyLayer.KeyOptional) KeyableCheckBox.Visibility = Visibility.Visible;
				else KeyableCheckBox.Visibility = Visibility.Collapsed;

				// VideoInput 0 to 3 select inputs A to D and store a marker in DefaultProxy that
				// DefaultMenuClick recognises. Any other value means an image source: the keyable
				// box is disabled and the current proxy name becomes the default.
				if (MyLayer.VideoInput == 0)
				{
					ComboSourceSelected.Header = LocalizedString.GetStringResource("InputA");
					MyLayer.DefaultProxy = "###inputa###";
					KeyableCheckBox.IsEnabled = true;
				}
				else if (MyLayer.VideoInput == 1)
				{
					ComboSourceSelected.Header = LocalizedString.GetStringResource("InputB");
					MyLayer.DefaultProxy = "###inputb###";
					KeyableCheckBox.IsEnabled = true;
				}
				else if (MyLayer.VideoInput == 2)
				{
					ComboSourceSelected.Header = LocalizedString.GetStringResource("InputC");
					MyLayer.DefaultProxy = "###inputc###";
					KeyableCheckBox.IsEnabled = true;
				}
				else if (MyLayer.VideoInput == 3)
				{
					ComboSourceSelected.Header = LocalizedString.GetStringResource("InputD");
					MyLayer.DefaultProxy = "###inputd###";
					KeyableCheckBox.IsEnabled = true;
				}
				else
				{
					// Both branches show the proxy name as the header; a layer that does not allow
					// video also loses all four input menu items.
					if (MyLayer.AllowVideo)
					{
						ComboSourceSelected.Header = MyLayer.ProxyName;
					}
					else
					{
						ComboSourceSelected.Header = MyLayer.ProxyName;
						InputA.Visibility = Visibility.Collapsed;
						InputB.Visibility = Visibility.Collapsed;
						InputC.Visibility = Visibility.Collapsed;
						InputD.Visibility = Visibility.Collapsed;
					}
					KeyableCheckBox.IsEnabled = false;
					MyLayer.DefaultProxy = MyLayer.ProxyName;
				}

				bool bMapping = false;
				bool bShadow = false;

				// The check uses exact type equality, so subclasses of MappingLayerEx or
				// ShadowMappingLayer do not count.
				foreach (var item in MyLayer.Layers)
				{
					if (item.GetType() == typeof(MappingLayerEx))
					{
						bMapping = true;
					}
					else if (item.GetType() == typeof(ShadowMappingLayer))
					{
						bShadow = true;
					}
				}


				// The shadow grid appears when any child is a ShadowMappingLayer. When there is no
				// MappingLayerEx, the colour grid is collapsed and the shadow grid gets its own
				// margin.
				if(bShadow)
				{
					ShadowControl_grid.Visibility = Visibility.Visible;
					if(!bMapping)
					{
						ShadowControl_grid.Margin = new Thickness(14, 21, 0, 0);
					}
				}
				else
				{
					ShadowControl_grid.Visibility = Visibility.Collapsed;
				}

				if(bMapping)
				{
					Color_Control_grid.Visibility = Visibility.Visible;
				}
				else
				{
					Color_Control_grid.Visibility = Visibility.Collapsed;
				}
			}
		}

		/// <summary>
		/// While Lock_Scale is checked, changing one size slider sets the other through sizeratio.
		/// For example, with a ratio of 2, setting X to 80 gives Y 40, and setting Y to 30 gives X
		/// 60. The write to the partner slider fires this handler again, which computes the value
		/// the first slider already has.
		/// </summary>
		private void SizeSlider_ValueChanged(object sender, TextSliderValueChangedEventArgs e)
		{
			if (!updateson) return;
			TextSlider changedslider = sender as TextSlider;

			if (changedslider != null)
			{
				if (Lock_Scale.IsChecked == true)
				{
					// Guards the division below against a zero ratio.
					if (sizeratio == 0) sizeratio = 0.0001;
					// The slider is identified by its XAML Name string, so renaming SizeXSlider in
					// markup would route every change to the else branch.
					if (changedslider.Name == "SizeXSlider")
					{
						SizeYSlider.Value = SizeXSlider.Value / sizeratio;
					}
					else
					{
						SizeXSlider.Value = SizeYSlider.Value * sizeratio;
					}
				}
			}
		}

		private static void OnLogoExpandCallback(object sender, DependencyPropertyChangedEventArgs e)
		{
		}

		private void SourceCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{

		}

		/// <summary>
		/// Ignores events that arrive before a layer is set, such as those raised while the Keyable
		/// binding is first applied.
		/// </summary>
		private void KeyableChanged(object sender, RoutedEventArgs e)
		{
			if (MyLayer == null) return;
			MyLayer.ReloadProxy();
			parentnotify(this, new RoutedEventArgs());
		}

		/// <summary>
		/// Restores the keyable flag and the source captured by SetLayer. DefaultProxy holds either
		/// an input marker or a file path.
		/// </summary>
		private void DefaultMenuClick(object sender, RoutedEventArgs e)
		{
			if (sender is MenuItem == false) return;

			MyLayer.Keyable = defKeyable;
			KeyableCheckBox.IsChecked = defKeyable;

			// With no recorded default, only the keyable flag is restored.
			if (string.IsNullOrEmpty(MyLayer.DefaultProxy)) return;

			if (MyLayer.DefaultProxy == "###inputa###")
			{
				ComboSourceSelected.Header = LocalizedString.GetStringResource("InputA");
				MyLayer.ProxyName = "A_Graphic.png";
				MyLayer.VideoInput = 0;
				KeyableCheckBox.IsEnabled = true;
				MyLayer.ReloadProxy();
				parentnotify(this, new RoutedEventArgs());
			}
			else if (MyLayer.DefaultProxy == "###inputb###")
			{
				ComboSourceSelected.Header = LocalizedString.GetStringResource("InputB");
				MyLayer.ProxyName = "B_Graphic.png";
				MyLayer.VideoInput = 1;
				KeyableCheckBox.IsEnabled = true;
				MyLayer.ReloadProxy();
				parentnotify(this, new RoutedEventArgs());
			}
			else if (MyLayer.DefaultProxy == "###inputc###")
			{
				ComboSourceSelected.Header = LocalizedString.GetStringResource("InputC");
				MyLayer.ProxyName = "C_Graphic.png";
				MyLayer.VideoInput = 2;
				KeyableCheckBox.IsEnabled = true;
				MyLayer.ReloadProxy();
				parentnotify(this, new RoutedEventArgs());
			}
			else if (MyLayer.DefaultProxy == "###inputd###")
			{
				ComboSourceSelected.Header = LocalizedString.GetStringResource("InputD");
				MyLayer.ProxyName = "D_Graphic.png";
				MyLayer.VideoInput = 3;
				KeyableCheckBox.IsEnabled = true;
				MyLayer.ReloadProxy();
				parentnotify(this, new RoutedEventArgs());
			}
			else
			{
				// A VideoInput of -1 marks an image source; the header shows only the file name,
				// while ProxyName keeps the full path.
				MyLayer.VideoInput = -1;
				MyLayer.ProxyName = MyLayer.DefaultProxy;
				ComboSourceSelected.Header = System.IO.Path.GetFileName(MyLayer.DefaultProxy);
				KeyableCheckBox.IsEnabled = false;

				MyLayer.ReloadProxy();
				parentnotify(this, new RoutedEventArgs());
			}
		}

		/// <summary>
		/// Dispatches on the clicked item's Name. Inputs set a placeholder graphic and the input
		/// index; Browse lets the user pick an image.
		/// </summary>
		private void InputClick(object sender, RoutedEventArgs e)
		{
			MenuItem menuitem = sender as MenuItem;
			if (menuitem == null) return;

			if (menuitem.Name == "InputA")
			{
				ComboSourceSelected.Header = LocalizedString.GetStringResource("InputA");
				MyLayer.ProxyName = "A_Graphic.png";
				MyLayer.VideoInput = 0;
				KeyableCheckBox.IsEnabled = true;
				MyLayer.ReloadProxy();
				parentnotify(this, new RoutedEventArgs());
			}
			else if (menuitem.Name == "InputB")
			{
				ComboSourceSelected.Header = LocalizedString.GetStringResource("InputB");
				MyLayer.ProxyName = "B_Graphic.png";
				MyLayer.VideoInput = 1;
				KeyableCheckBox.IsEnabled = true;
				MyLayer.ReloadProxy();
				parentnotify(this, new RoutedEventArgs());
			}
			else if (menuitem.Name == "InputC")
			{
				ComboSourceSelected.Header = LocalizedString.GetStringResource("InputC");
				MyLayer.ProxyName = "C_Graphic.png";
				MyLayer.VideoInput = 2;
				KeyableCheckBox.IsEnabled = true;
				MyLayer.ReloadProxy();
				parentnotify(this, new RoutedEventArgs());
			}
			else if (menuitem.Name == "InputD")
			{
				ComboSourceSelected.Header = LocalizedString.GetStringResource("InputD");
				MyLayer.ProxyName = "D_Graphic.png";
				MyLayer.VideoInput = 3;
				KeyableCheckBox.IsEnabled = true;
				MyLayer.ReloadProxy();
				parentnotify(this, new RoutedEventArgs());
			}
			else if (menuitem.Name == "Browse")
			{
				if (standalone)
				{
					string filter = "VSE Images|*.BMP;*.JPG;*.PNG" + "|All Files|*.*";

					// Only the first chosen file is used. The cursor override is cleared even when
					// nothing was picked.
					Action<List<string>> action = (openfiles) =>
					{
						if (openfiles.Count > 0)
						{
							MyLayer.VideoInput = -1;
							MyLayer.ProxyName = openfiles.First();
							ComboSourceSelected.Header = System.IO.Path.GetFileName(openfiles.First());
							MyLayer.ReloadProxy();
							parentnotify(this, new RoutedEventArgs());
							// The image is added to the recent list only when the hosting window
							// is the application's MainWindow.
							MainWindow m = Window.GetWindow(this) as MainWindow;
							if (m != null)
							{
								m.AddMRUimage(openfiles.First());
							}
						}
						Mouse.OverrideCursor = null;
					};

					Components.UI.Config.Win32OpenFileDialogUtil.ShowOpenFileDialog("Select Image", null, filter, false, action, null, Application.Current.MainWindow);
				}
				else
				{
					// Only the first returned path is used, through the break; an empty result
					// leaves the layer unchanged.
					foreach (var item in FileBrowserHelper.XDFileBrowserController.StartFileBrowser(this, SelectionMode.Single, DirectoryProperties.ShortcutType.FrameTemplate, DirectoryProperties.ShortcutType.Default))
					{
						MyLayer.VideoInput = -1;
						MyLayer.ProxyName = item;
						ComboSourceSelected.Header = System.IO.Path.GetFileName(item);
						MyLayer.ReloadProxy();
						parentnotify(this, new RoutedEventArgs());
						MainWindow m = Window.GetWindow(this) as MainWindow;
						if (m != null)
						{
							m.AddMRUimage(item);
						}
						break;
					}

					Mouse.OverrideCursor = null;
				}

				
			}
		}



		/// <summary>
		/// The handler reads e.OriginalSource because it may be reached from a nested item. The
		/// full path comes from Tag, since the header shows only the file name.
		/// </summary>
		private void RecentMenu_Click(object sender, RoutedEventArgs e)
		{
			MenuItem menuitem;
			menuitem = e.OriginalSource as MenuItem;
			if (menuitem == null || menuitem.Header == null)
			{
				return;
			}
			// get corresponding file name
			string strFileName = menuitem.Tag as string;
			if (strFileName == null)
			{
				return;
			}

			// Marks the event handled so that the click does not bubble up to the parent menu
			// items.
			e.Handled = true;
			MyLayer.VideoInput = -1;
			KeyableCheckBox.IsEnabled = false;
			MyLayer.ProxyName = strFileName;
			ComboSourceSelected.Header = System.IO.Path.GetFileName(strFileName);
			MyLayer.ReloadProxy();
			parentnotify(this, new RoutedEventArgs());
			MainWindow m = Window.GetWindow(this) as MainWindow;
			if (m != null)
			{
				m.AddMRUimage(strFileName);
			}
		}

		/// <summary>
		/// Restores position, rotation, size and the lock state with updateson off. This stops the
		/// size writes from coupling through the old ratio and stops the lock toggle from
		/// recomputing the ratio mid-reset. The ratio is then rebuilt from the restored sizes; for
		/// example, 160 and 90 give about 1.78.
		/// </summary>
		private void ResetPosition()
		{
			updateson = false;

			PosXSlider.Value = defPosX;
			PosYSlider.Value = defPosY;
			RotZSlider.Value = defRotZ;
			RotXSlider.Value = defRotX;
			RotYSlider.Value = defRotY;
			SizeYSlider.Value = defSizeY;
			SizeXSlider.Value = defSizeX;
			Lock_Scale.IsChecked = defLockAspect;
			sizeratio = SizeXSlider.Value / SizeYSlider.Value;

			updateson = true;

			parentnotify(this, new RoutedEventArgs());
		}

		private void OnResetPositionClick(object sender, RoutedEventArgs e)
		{
			ResetPosition();
		}

		/// <summary>
		/// These sliders are not coupled, so no guard is needed. Unlike ResetPosition, this reset
		/// does not call the owner's handler.
		/// </summary>
		private void OnResetColorClick(object sender, RoutedEventArgs e)
		{
			AlphaSlider.Value = defAlpha;
			ContrastSlider.Value = defContrast;
			BrightnessSlider.Value = defBrightness;
			HueSlider.Value = defHue;
			SaturationSlider.Value = defSaturation;
			ShadowOpacitySlider.Value = defShadowOpacity;
		}

		/// <summary>
		/// The items are rebuilt on every open, so the submenu always shows the current recent
		/// list. Each item's Tag keeps the full path for RecentMenu_Click, and an empty or missing
		/// list produces one disabled placeholder item.
		/// </summary>
		private void RecentMenu_SubmenuOpened(object sender, RoutedEventArgs e)
		{
			MenuItem menuitem;
			menuitem = sender as MenuItem;
			if (menuitem == null) return;

			menuitem.Items.Clear();

			if (MRUimages == null || MRUimages.Count < 1)
			{
				// empty 
				MenuItem none = new MenuItem();
				none.Header = LocalizedString.GetStringResource("NoRecentItems");
				none.IsEnabled = false;
				menuitem.Items.Add(none);
				return;
			}

			foreach (string strFileName in MRUimages)
			{
				MenuItem menuitemx = new MenuItem();

				TextBlock text = new TextBlock();
				text.Text = Path.GetFileName(strFileName);

				menuitemx.Header = text;
				menuitemx.Tag = strFileName;
				menuitemx.Click += new RoutedEventHandler(RecentMenu_Click);
				menuitem.Items.Add(menuitemx);
			}
		}

		/// <summary>
		/// Captures the proportions at the moment the lock is switched on, so later edits keep that
		/// shape; for example, 120 and 60 fix a ratio of 2. This step is skipped while SetLayer or
		/// ResetPosition holds updateson false.
		/// </summary>
		private void Lock_Scale_Checked(object sender, RoutedEventArgs e)
		{
			if (updateson)
			{
				sizeratio = SizeXSlider.Value / SizeYSlider.Value;
			}
		}


		/// <summary>
		/// The two properties are registered as attached properties and also wrapped by the
		/// instance accessors above. LogoExpand defaults to false, and TabMargin defaults to zero
		/// on all sides.
		/// </summary>
		public static readonly DependencyProperty LogoExpandProperty = DependencyProperty.RegisterAttached("LogoExpand", typeof(bool), typeof(MappingLayerGroupControl), new UIPropertyMetadata(false, OnLogoExpandCallback));
		public static readonly DependencyProperty TabMarginProperty = DependencyProperty.RegisterAttached("TabMargin", typeof(Thickness), typeof(MappingLayerGroupControl), new UIPropertyMetadata(new Thickness(0.0, 0.0, 0.0, 0.0)));
	}
}
#pragma warning restore CS8625 // Cannot convert null literal to non-nullable reference type.

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Components.UI.VideoControls.AppDesktop.Help;

/// <summary>
/// Registers this control as the help panel for the "skypetx" application tag.
/// </summary>
[HelpTarget("skypetx")]
public partial class AppDesktopSkypeHelp : HelpControl, IComponentConnector
{
#if DECOMPILED_XAML_CONNECT
	// The decompiled generated code (these fields, InitializeComponent and Connect below) stays out
	// of the build: this part's AppDesktopSkypeHelp.xaml generates the same.
	/// <summary>
	/// Fields below are filled by Connect when the XAML loads; they stay null until
	/// InitializeComponent has run.
	/// </summary>
	internal Grid HelpMainGrid;

	internal Grid HelpMainBGGrid;

	internal System.Windows.Shapes.Rectangle OverallBGBlue;

	internal System.Windows.Shapes.Rectangle OverallBGGrey;

	internal Viewbox ZennoNiaLogoViewbox;

	internal Viewbox SelrotoLogoViewbox;

	internal Grid HelpSlide01Grid;

	internal TextBlock Slide01TitleLine;

	internal TextBlock Slide01SecondTitleLine;

	internal Viewbox SkypeTXLogoViewBox;

	internal Image SkypeTXLogo;

	internal Grid HelpSlide02Grid;

	internal Viewbox Slide02Image01Viewbox;

	internal Image Slide02Image01;

	internal System.Windows.Shapes.Path Slide02Arrow01;

	internal Grid Slide02Text01;

	internal Grid HelpSlide03Grid;

	internal Viewbox Slide03Image01Viewbox;

	internal Image Slide03Image;

	internal System.Windows.Shapes.Path Slide03Arrow;

	internal Grid Slide03Text01;

	internal Grid HelpSlide04Grid;

	internal Viewbox Slide04Image01Viewbox;

	internal Image Slide04Image1;

	internal Image Slide04Image1_Orange;

	internal System.Windows.Shapes.Path Slide04Arrow;

	internal Grid Slide04Text;

	internal Grid HelpSlide05Grid;

	internal Viewbox Slide05Image02Viewbox;

	internal Image Slide05Image2;

	internal Viewbox Slide05Image01Viewbox;

	internal Image Slide05Image1;

	internal System.Windows.Shapes.Path Slide05Arrow1;

	internal System.Windows.Shapes.Path Slide05Arrow2;

	internal Grid Slide05Text;

	internal Grid HelpSlide06Grid;

	internal Viewbox Slide06Image02Viewbox;

	internal Image Slide06Image2;

	internal Image Slide06Image2_Orange;

	internal Viewbox Slide06Image01Viewbox;

	internal Image Slide06Image1;

	internal Grid Slide06Text1;

	internal Grid grid;

	internal Grid HelpSlide07Grid;

	internal Grid Slide07Text1;

	internal TextBlock textBlock;

	internal Grid ActionButtonGrid;

	internal Grid FwdBackButtonsGrid;

	internal Button GoForwardButton;

	internal Button GoBackButton;

	private bool _contentLoaded;
#endif

	/// <summary>
	/// Each HelpControl base hook (commands, Loaded and visibility handlers) is wired before
	/// InitializeComponent runs here, because base constructors execute first.
	/// </summary>
	public AppDesktopSkypeHelp()
	{
		InitializeComponent();
	}

#if DECOMPILED_XAML_CONNECT
	/// <summary>
	/// The _contentLoaded guard makes repeated calls load the XAML only once per instance.
	/// </summary>
	[DebuggerNonUserCode]
	public void InitializeComponent()
	{
		if (!_contentLoaded)
		{
			_contentLoaded = true;
			Application.LoadComponent(this, new Uri("/Components.UI.VideoControls;component/appdesktop/help/appdesktopskypehelp.xaml", UriKind.Relative));
		}
	}

	/// <summary>
	/// Each connection id matches one x:Name in the compiled XAML, in document order. Adding,
	/// removing or reordering named elements shifts these ids, so this switch must match the XAML.
	/// </summary>
	[DebuggerNonUserCode]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		// A target whose runtime type differs from the cast throws InvalidCastException while the
		// XAML loads.
		switch (connectionId)
		{
		case 1:
			HelpMainGrid = (Grid)target;
			break;
		case 2:
			HelpMainBGGrid = (Grid)target;
			break;
		case 3:
			OverallBGBlue = (System.Windows.Shapes.Rectangle)target;
			break;
		case 4:
			OverallBGGrey = (System.Windows.Shapes.Rectangle)target;
			break;
		case 5:
			ZennoNiaLogoViewbox = (Viewbox)target;
			break;
		case 6:
			SelrotoLogoViewbox = (Viewbox)target;
			break;
		case 7:
			HelpSlide01Grid = (Grid)target;
			break;
		case 8:
			Slide01TitleLine = (TextBlock)target;
			break;
		case 9:
			Slide01SecondTitleLine = (TextBlock)target;
			break;
		case 10:
			SkypeTXLogoViewBox = (Viewbox)target;
			break;
		case 11:
			SkypeTXLogo = (Image)target;
			break;
		case 12:
			HelpSlide02Grid = (Grid)target;
			break;
		case 13:
			Slide02Image01Viewbox = (Viewbox)target;
			break;
		case 14:
			Slide02Image01 = (Image)target;
			break;
		case 15:
			Slide02Arrow01 = (System.Windows.Shapes.Path)target;
			break;
		case 16:
			Slide02Text01 = (Grid)target;
			break;
		case 17:
			HelpSlide03Grid = (Grid)target;
			break;
		case 18:
			Slide03Image01Viewbox = (Viewbox)target;
			break;
		case 19:
			Slide03Image = (Image)target;
			break;
		case 20:
			Slide03Arrow = (System.Windows.Shapes.Path)target;
			break;
		case 21:
			Slide03Text01 = (Grid)target;
			break;
		case 22:
			HelpSlide04Grid = (Grid)target;
			break;
		case 23:
			Slide04Image01Viewbox = (Viewbox)target;
			break;
		case 24:
			Slide04Image1 = (Image)target;
			break;
		case 25:
			Slide04Image1_Orange = (Image)target;
			break;
		case 26:
			Slide04Arrow = (System.Windows.Shapes.Path)target;
			break;
		case 27:
			Slide04Text = (Grid)target;
			break;
		case 28:
			HelpSlide05Grid = (Grid)target;
			break;
		case 29:
			Slide05Image02Viewbox = (Viewbox)target;
			break;
		case 30:
			Slide05Image2 = (Image)target;
			break;
		case 31:
			Slide05Image01Viewbox = (Viewbox)target;
			break;
		case 32:
			Slide05Image1 = (Image)target;
			break;
		case 33:
			Slide05Arrow1 = (System.Windows.Shapes.Path)target;
			break;
		case 34:
			Slide05Arrow2 = (System.Windows.Shapes.Path)target;
			break;
		case 35:
			Slide05Text = (Grid)target;
			break;
		case 36:
			HelpSlide06Grid = (Grid)target;
			break;
		case 37:
			Slide06Image02Viewbox = (Viewbox)target;
			break;
		case 38:
			Slide06Image2 = (Image)target;
			break;
		case 39:
			Slide06Image2_Orange = (Image)target;
			break;
		case 40:
			Slide06Image01Viewbox = (Viewbox)target;
			break;
		case 41:
			Slide06Image1 = (Image)target;
			break;
		case 42:
			Slide06Text1 = (Grid)target;
			break;
		case 43:
			grid = (Grid)target;
			break;
		case 44:
			HelpSlide07Grid = (Grid)target;
			break;
		case 45:
			Slide07Text1 = (Grid)target;
			break;
		case 46:
			textBlock = (TextBlock)target;
			break;
		case 47:
			ActionButtonGrid = (Grid)target;
			break;
		case 48:
			FwdBackButtonsGrid = (Grid)target;
			break;
		case 49:
			GoForwardButton = (Button)target;
			break;
		case 50:
			GoBackButton = (Button)target;
			break;
		// An unknown id assigns no field and only marks the content as loaded.
		default:
			_contentLoaded = true;
			break;
		}
	}
#endif
}

/*
 * A WPF panel for choosing network input sources for one output, selected by OutputIndex. When it
 * loads, it creates a view model for that index if none is bound and sets its title from the
 * index. It passes close clicks to RequestCloseEvent subscribers and user source changes to the
 * view model. Opening the sources drop-down refreshes the list.
 */
namespace Modules2.Replay.WPF;
using Components.UI.Ext;
using Components.UI.Ext.Controls;
using Components.UI.Styles;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

/// <summary>
/// Interaction logic for NetInputConfigPanel.xaml
/// </summary>
public partial class NetInputConfigPanel : UserControl
{
	/// <summary>
	/// Defaults to 0, so a panel with no index set is titled "DSK A NDI Sources".
	/// </summary>
	public static readonly DependencyProperty OutputIndexProperty = DependencyProperty.Register("OutputIndex", typeof(int), typeof(NetInputConfigPanel), new PropertyMetadata(0));
	public static readonly DependencyProperty PanelDisplayNameProperty = DependencyProperty.Register("PanelDisplayName", typeof(string), typeof(NetInputConfigPanel), new UIPropertyMetadata("DSK NDI Sources"));
	public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(NetInputViewModel), typeof(NetInputConfigPanel), new PropertyMetadata(null));

	public event EventHandler RequestCloseEvent;

	public NetInputConfigPanel() => InitializeComponent();

	public NetInputViewModel ViewModel
	{
		get => (NetInputViewModel)GetValue(ViewModelProperty);
		set => SetValue(ViewModelProperty, value);
	}

	private void OnLoaded(object sender, EventArgs e)
	{
		// The view model is built from OutputIndex at load time, so set the index before Loaded; a
		// later change will not rebuild it.
		if (ViewModel == null)
			ViewModel = new NetInputViewModel(OutputIndex);

		// Index 0 gives "A" and every other value below 2, negatives included, gives "B". Indexes
		// of 2 and up keep the bound or default name.
		if (OutputIndex < 2)
			PanelDisplayName = $"DSK {(OutputIndex == 0 ? "A" : "B")} NDI Sources";
	}

	private void OnCloseClicked(object sender, RoutedEventArgs e)
	{
		// With no subscriber, the close button does nothing.
		if (RequestCloseEvent != null)
			RequestCloseEvent(this, EventArgs.Empty);
	}

	public string PanelDisplayName
	{
		get => (string)GetValue(PanelDisplayNameProperty);
		set => SetValue(PanelDisplayNameProperty, value);
	}

	public int OutputIndex
	{
		get => (int)GetValue(OutputIndexProperty);
		set => SetValue(OutputIndexProperty, value);
	}

	private void OnVideoSourceChangedByUser(object sender, EventArgs e)
	{
		// A selection made before any view model exists is dropped.
		if (ViewModel != null)
			ViewModel.NetInputSelectedByUser();
	}

	private void OnSourcesDropDownOpened(object sender, EventArgs e)
	{
		if (!(sender is ExtSourcesMenu menu))
			return;
		// The menu's DataContext is the view model's controller, so the list refreshes only once
		// that controller exists; until then opening the list does nothing.
		if (!(menu.DataContext is ExternalInputSourceController controller))
			return;
		controller?.RefreshSourceList();
	}
}

/*
 * Makes a tab whose header is an editable text box holding its name, which starts as "Untitled".
 * The content passed in is wrapped in a ScrollViewer with hidden scrollbars. A new tab selects
 * itself, and focusing the name box selects the tab.
 */
using System.Windows;
using System.Windows.Controls;

namespace Application.WorkspaceDesigner.Controls;

public class CustomTabItem<T> : TabItem
{
	private readonly ScrollViewer sc;
	private readonly TextBox tabName;

	public CustomTabItem(T content)
	{
		sc = new ScrollViewer();
		tabName = new TextBox
		{
			MinWidth = 75
		};
		Header = tabName;
		SetContent(content);
		tabName.Text = "Untitled";
		tabName.GotFocus += tabName_GotFocus;
		sc.Focusable = false;
		sc.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
		sc.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
		sc.VerticalAlignment = VerticalAlignment.Stretch;
		sc.HorizontalAlignment = HorizontalAlignment.Stretch;
		IsSelected = true;
	}

	public T GetContent()
	{
		// This relies on Content still being the ScrollViewer set by SetContent; any other content
		// makes the cast throw an InvalidCastException.
		return (T)((ScrollViewer)Content).Content;
	}

	public string GetName()
	{
		return tabName.Text;
	}

	public void SetContent(T control)
	{
		Content = sc;
		sc.Content = control;
	}

	public void SetName(string name)
	{
		tabName.Text = name;
	}

	private void tabName_GotFocus(object sender, RoutedEventArgs e)
	{
		IsSelected = true;
	}
}

/*
 * Makes a menu item whose header is a horizontal stack panel that AddChild fills with controls,
 * and which can refuse to stay highlighted. A private event is attached to IsHighlighted value
 * changes; when CanHighlight is false, the handler detaches it, resets IsHighlighted to false and
 * reattaches, so its own reset does not re-enter the handler.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Application.WorkspaceDesigner.Controls;

public class CustomMenuItem : MenuItem
{
	private readonly StackPanel stackPanel;
	public bool CanHighlight { get; set; }

	public CustomMenuItem()
	{
		stackPanel = new StackPanel { Orientation = Orientation.Horizontal };
		Header = stackPanel;
		// The event needs a subscriber before it is registered, because registration throws when
		// the event is null.
		isHightlightedChanged += customMenuItem_isHightlightedChanged;
		registerIsHighlightedChanged();
	}

	public void AddChild(Control cntrl)
	{
		cntrl.VerticalAlignment = VerticalAlignment.Center;
		cntrl.HorizontalAlignment = HorizontalAlignment.Left;
		stackPanel.Children.Add(cntrl);
	}

	private void customMenuItem_isHightlightedChanged(object sender, EventArgs e)
	{
		if (!CanHighlight)
		{
			unregisterIsHighlightedChanged();
			IsHighlighted = false;
			registerIsHighlightedChanged();
		}
	}

	private void registerIsHighlightedChanged()
	{
		DependencyPropertyDescriptor.FromProperty(IsHighlightedProperty, typeof(MenuItem)).AddValueChanged(
			this, isHightlightedChanged ?? throw new InvalidOperationException());
	}

	private void unregisterIsHighlightedChanged()
	{
		DependencyPropertyDescriptor.FromProperty(IsHighlightedProperty, typeof(MenuItem)).RemoveValueChanged(
			this, isHightlightedChanged ?? throw new InvalidOperationException());
	}

	private event EventHandler? isHightlightedChanged;
}

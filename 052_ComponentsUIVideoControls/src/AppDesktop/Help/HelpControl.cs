/*
 * Base help panel that steps through slide storyboards kept in its own resources. On Loaded it
 * gathers resources whose string keys start with "Slide", orders them by the number KeyTarget
 * parses, and plays the first. Forward and Backward commands move m_sbIndex and play that slide
 * along with Buttons_DOWN. When a slide completes, StopSlide sets forward and back opacities for
 * its position and plays Buttons_UP, clearing the flag that blocks navigation. Unloading plays
 * ResetAll and returns to slide 0, and becoming visible replays the current slide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Components.UI.VideoControls.AppDesktop.Help;

public abstract class HelpControl : System.Windows.Controls.UserControl
{
	public static readonly DependencyProperty IsBlueProductProperty = DependencyProperty.Register("IsBlueProduct", typeof(bool), typeof(HelpControl), new PropertyMetadata(false));

	public static readonly DependencyProperty IsOrangeProductProperty = DependencyProperty.Register("IsOrangeProduct", typeof(bool), typeof(HelpControl), new PropertyMetadata(false));

	public static readonly DependencyProperty ForwardOpacityProperty = DependencyProperty.Register("ForwardOpacity", typeof(double), typeof(HelpControl), new PropertyMetadata(0.0));

	public static readonly DependencyProperty BackwardOpacityProperty = DependencyProperty.Register("BackwardOpacity", typeof(double), typeof(HelpControl), new PropertyMetadata(0.0));

	public string ApplicationName
	{
		get
		{
			return (string)GetValue(ApplicationNameProperty);
		}
		set
		{
			SetValue(ApplicationNameProperty, value);
		}
	}

	public string ApplicationTag
	{
		get
		{
			return (string)GetValue(ApplicationTagProperty);
		}
		set
		{
			SetValue(ApplicationTagProperty, value);
		}
	}

	public double ForwardOpacity
	{
		get
		{
			return (double)GetValue(ForwardOpacityProperty);
		}
		set
		{
			SetValue(ForwardOpacityProperty, value);
		}
	}

	public double BackwardOpacity
	{
		get
		{
			return (double)GetValue(BackwardOpacityProperty);
		}
		set
		{
			SetValue(BackwardOpacityProperty, value);
		}
	}

	public bool IsTC1PRO
	{
		get
		{
			return (bool)GetValue(IsTC1PROProperty);
		}
		set
		{
			SetValue(IsTC1PROProperty, value);
		}
	}

	/// <summary>
	/// Position of the current slide in m_sbList; the handlers clamp it to 0..Count-1 before
	/// indexing.
	/// </summary>
	private int m_sbIndex;

	/// <summary>
	/// Set by BeginSlide and cleared by StopSlide; while it is true, both navigation commands do
	/// nothing.
	/// </summary>
	private bool m_sbIsPlaying;

	private readonly List<Storyboard> m_sbList = new List<Storyboard>();

	private Storyboard m_sbDown;

	private Storyboard m_sbUp;

	private Storyboard m_sbReset;

	public static readonly DependencyProperty ApplicationTagProperty = DependencyProperty.Register("ApplicationTag", typeof(string), typeof(HelpControl), new PropertyMetadata(null));

	public static readonly DependencyProperty ApplicationNameProperty = DependencyProperty.Register("ApplicationName", typeof(string), typeof(HelpControl), new PropertyMetadata(null));

	/// <summary>
	/// Each constructor call replaces both static commands, so these fields hold the latest
	/// instance's commands, while every instance binds the pair it created itself.
	/// </summary>
	public static RoutedCommand ForwardCommand;

	public static RoutedCommand BackwardCommand;

	public static readonly DependencyProperty IsTC1PROProperty = DependencyProperty.Register("IsTC1PRO", typeof(bool), typeof(HelpControl), new PropertyMetadata(false));

	public HelpControl()
	{
		// Makes XAML bindings in derived controls resolve against these dependency properties.
		base.DataContext = this;
		base.Loaded += HelpControl_Loaded;
		base.Unloaded += HelpControl_Unloaded;
		base.MouseDown += HelpControl_MouseDown;
		base.IsVisibleChanged += HelpControl_IsVisibleChanged;
		ForwardCommand = new RoutedCommand("ForwardCommand", GetType());
		BackwardCommand = new RoutedCommand("BackwardCommand", GetType());
		base.CommandBindings.Add(new CommandBinding(ForwardCommand, GoForward_Click));
		base.CommandBindings.Add(new CommandBinding(BackwardCommand, GoBackward_Click));
		// The blue and orange flags are always set to opposite values.
		SetValue(IsBlueProductProperty, !ProcessOrchestrator.IsOrangeProduct);
		SetValue(IsOrangeProductProperty, ProcessOrchestrator.IsOrangeProduct);
		if (FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.IxtezoConnectONE_PRO)
		{
			IsTC1PRO = true;
		}
	}

	public void StartAnimation()
	{
		BeginStoryboard(m_sbList[0]);
		BeginSlide();
	}

	public void BeginSlide()
	{
		BeginStoryboard(m_sbDown);
		m_sbIsPlaying = true;
	}

	public void StopSlide()
	{
		// Opacities follow position: with three slides, index 0 gives forward 1 and back 0, index
		// 2 gives 0 and 1, and index 1 gives 1 and 1; a single slide takes this first branch.
		if (m_sbIndex == 0)
		{
			ForwardOpacity = 1.0;
			BackwardOpacity = 0.0;
		}
		else if (m_sbIndex == m_sbList.Count - 1)
		{
			ForwardOpacity = 0.0;
			BackwardOpacity = 1.0;
		}
		else
		{
			ForwardOpacity = 1.0;
			BackwardOpacity = 1.0;
		}
		BeginStoryboard(m_sbUp);
		m_sbIsPlaying = false;
	}

	public void ResetAnimation()
	{
		if (m_sbReset != null)
		{
			m_sbReset.Begin();
			// StopSlide runs before the index is reset, so its opacities match the slide shown
			// before the reset.
			StopSlide();
			m_sbIndex = 0;
		}
	}

	private void HelpControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
		if (base.IsVisible && m_sbList != null && m_sbList.Count > 0)
		{
			// The index is clamped first, and HoldEnd keeps the slide's final state once its
			// storyboard ends.
			m_sbIndex = Math.Max(0, Math.Min(m_sbIndex, m_sbList.Count - 1));
			m_sbList[m_sbIndex].FillBehavior = FillBehavior.HoldEnd;
			BeginStoryboard(m_sbList[m_sbIndex]);
			BeginSlide();
		}
	}

	private void GoForward_Click(object sender, ExecutedRoutedEventArgs e)
	{
		e.Handled = true;
		// Ignored while a slide plays or when on the last slide; e.g. with four slides, index 1
		// moves to 2.
		if (!m_sbIsPlaying && m_sbList.Count >= 1 && m_sbIndex != m_sbList.Count - 1)
		{
			m_sbIndex = Math.Max(0, Math.Min(m_sbIndex, m_sbList.Count - 1));
			m_sbIndex++;
			m_sbIndex = Math.Max(0, Math.Min(m_sbIndex, m_sbList.Count - 1));
			Storyboard sb = m_sbList[m_sbIndex];
			BeginStoryboard(sb);
			BeginSlide();
		}
	}

	private void GoBackward_Click(object sender, ExecutedRoutedEventArgs e)
	{
		e.Handled = true;
		if (!m_sbIsPlaying && m_sbList.Count >= 1)
		{
			m_sbIndex = Math.Max(0, Math.Min(m_sbIndex, m_sbList.Count - 1));
			// At index 0 this gives -1 and the clamp brings it back to 0, so slide 0 replays.
			m_sbIndex--;
			m_sbIndex = Math.Max(0, Math.Min(m_sbIndex, m_sbList.Count - 1));
			Storyboard sb = m_sbList[m_sbIndex];
			BeginStoryboard(sb);
			BeginSlide();
		}
	}

	private void HelpControl_Unloaded(object sender, RoutedEventArgs e)
	{
		ResetAnimation();
	}

	private void HelpControl_MouseDown(object sender, MouseButtonEventArgs e)
	{
		// Marking presses handled keeps ancestor handlers that skip handled events from receiving
		// them.
		e.Handled = true;
	}

	private void HelpControl_Loaded(object sender, RoutedEventArgs e)
	{
		// Clearing first stops repeated Loaded events from appending the slides twice.
		m_sbList.Clear();
		m_sbIndex = 0;
		m_sbReset = TryFindResource("ResetAll") as Storyboard;
		m_sbReset.FillBehavior = FillBehavior.HoldEnd;
		m_sbDown = TryFindResource("Buttons_DOWN") as Storyboard;
		m_sbUp = TryFindResource("Buttons_UP") as Storyboard;
		// Sorting by the parsed number, not resource order, fixes slide order; e.g. Slide02 plays
		// before Slide10.
		List<KeyTarget> sortedList = (from x in GetSlideStoryboards()
			orderby x.Index
			select x).ToList();
		m_sbList.AddRange(from x in sortedList
			select x.Storyboard);
		m_sbList.ForEach(delegate(Storyboard x)
		{
			// Completion of any slide runs StopSlide, and HoldEnd keeps that slide's end state
			// afterwards.
			x.Completed += Sb_Completed;
			x.FillBehavior = FillBehavior.HoldEnd;
		});
		BeginStoryboard(m_sbList[0]);
		BeginSlide();
	}

	private List<KeyTarget> GetSlideStoryboards()
	{
		List<KeyTarget> rList = new List<KeyTarget>();
		foreach (object key in base.Resources.Keys)
		{
			// Keys such as "ResetAll" or "Buttons_UP" fail this test and are not treated as
			// slides.
			if (key is string s && s.StartsWith("Slide"))
			{
				rList.Add(new KeyTarget(s, base.Resources));
			}
		}
		return rList;
	}

	private void Sb_Completed(object sender, EventArgs e)
	{
		StopSlide();
	}
}

/*
 * A list-item user control that shows one CompDataItem, offers rename, update and clear actions,
 * and plays the "UpdateAnimation_ON" storyboard to mark selection. On Loaded it takes its
 * DataContext as the data item once and binds its own AnimateSelection to the item's property, so
 * when the item turns that property true, MyValueChanged starts the animation. A left click, when
 * CloseOnClick is false, selects the data in the enclosing selector. It replays the animation only
 * if the item's saved XML file exists and is non-empty.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Input;
using Components.UI.Controls;
using Framework.UI;
using System.IO;

namespace Components.UI.Switcher
{
	/// <summary>
	/// Interaction logic for CompBinItem.xaml
	/// </summary>
	public partial class CompBinItem : UserControl
	{
		#region DependencyProperties
		/// <summary>
		/// This property is to be set (if possible) on either the owner window or outer usercontrol if used inside a Window already
		/// </summary>
		public static readonly DependencyProperty CloseOnClickProperty =
			DependencyProperty.Register("CloseOnClick", typeof(bool), typeof(CompBinItem), new PropertyMetadata(true));
		[Description("Should clicking this item close the popup?"), Category("ZennoNia")]
		public bool CloseOnClick
		{
			get { return (bool)GetValue(CloseOnClickProperty); }
			set { SetValue(CloseOnClickProperty, value); }
		}


		public static readonly DependencyProperty AnimateSelectionProperty =
		   DependencyProperty.Register("AnimateSelection", typeof(bool), typeof(CompBinItem),
		   new PropertyMetadata(false, new PropertyChangedCallback(MyValueChanged)));
		[Description("Should I Animate Current Selection?"), Category("ZennoNia")]
		public bool AnimateSelection
		{
			get { return (bool)GetValue(AnimateSelectionProperty); }
			set { SetValue(AnimateSelectionProperty, value); }
		}
		#endregion DependencyProperties

		/// <summary>
		/// Set on the first Loaded from the DataContext; the update and clear handlers assume it is
		/// already set.
		/// </summary>
		CompDataItem _compDataItem = null;
		Storyboard storyboard;
		/// <summary>
		/// Becomes true after the first started animation; from then on a click restarts the
		/// animation only once its clock has stopped.
		/// </summary>
		bool StoryboardCompletedEventHandled = false;

		public CompBinItem()
		{
			this.InitializeComponent();
			// Null when the resource is missing, in which case AnimateThisSelection does nothing.
			this.storyboard = this.TryFindResource("UpdateAnimation_ON") as Storyboard;
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Loaded can fire again when the control re-enters the visual tree; the null check
			// sets the binding up only once.
			if (_compDataItem == null)
			{
				_compDataItem = this.DataContext as CompDataItem;
				// Set Up Binding Here
				Binding animateSelectionBinding = new Binding();
				animateSelectionBinding.Path = new PropertyPath("AnimateSelection");
				animateSelectionBinding.Mode = BindingMode.OneWay;
				animateSelectionBinding.Source = _compDataItem;
				animateSelectionBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
				// One-way from the data item: when its AnimateSelection changes to true,
				// MyValueChanged starts the storyboard.
				this.SetBinding(AnimateSelectionProperty, animateSelectionBinding);
			}
		}

		public void OnRenameClicked(object sender, RoutedEventArgs e)
		{
			this.TheTextEntryBox.Visibility = Visibility.Visible;
			this.TheTextEntryBox.Focus();
			Keyboard.Focus(this.TheTextEntryBox);
		}

		public void OnUpdateClicked(object sender, RoutedEventArgs e)
		{
			_compDataItem.UpdateRequest();
		}

		public void OnClearPresetClicked(object sender, RoutedEventArgs e)
		{
			_compDataItem.Clear();
		}

		public void OnTextEntryFinishedEditing(object sender, FinishedEditingEventArgs e)
		{
			this.TheTextEntryBox.Visibility = Visibility.Hidden;
		}

		public void AnimateThisSelection()
		{
			if (this.storyboard != null)
			{
				// Watch the store boards for a complete...
				this.storyboard.Completed -= storyboard_Completed;
				this.storyboard.Completed += storyboard_Completed;
				// Begin with isControllable true so that Stop(this) and GetCurrentState(this) can
				// act on this clock later.
				this.storyboard.Begin(this, true);
				this.StoryboardCompletedEventHandled = true;
			}
		}

		void storyboard_Completed(object sender, EventArgs e)
		{
			if(this.storyboard != null)
			{
				// Stopping on completion returns the animated properties to their base values and
				// leaves the clock in the Stopped state, which the click handler tests before
				// replaying.
				this.storyboard.Stop(this);
			}
		}

		static void MyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Only a change to true animates; a change to false leaves any running animation
			// alone.
			if ((bool)e.NewValue && e.Property.Name.Equals("AnimateSelection"))
			{
				(d as CompBinItem).AnimateThisSelection();
			}

		}

		private void CompBinItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// With CloseOnClick true the method returns without selecting anything or marking the
			// event handled.
			if (this.CloseOnClick == true)
				return;

			// copied from MouseSwitchBlade_MouseLeftButtonUp... works for expressionButton Poc.
			ListBoxItem lbi = this.FindVisualParent<ListBoxItem>();
			if (lbi == null)    return;

			var selector = ItemsControl.ItemsControlFromItemContainer(lbi) as Selector;
			if (selector != null)
			{
				selector.SelectedItem = this.DataContext;
				// Items with a missing or empty saved XML file are only selected, not animated.
				if(_compDataItem != null && File.Exists(_compDataItem.SavedXmlFilename))
				{
					var fi = new FileInfo(_compDataItem.SavedXmlFilename);
					if (fi.Length != 0)
					{
						try
						{
							if (!this.StoryboardCompletedEventHandled)
							{
								// 1st Time Running...
								this.AnimateThisSelection();
							}
							else
							{
								if (this.storyboard.GetCurrentState(this) == ClockState.Stopped)
								{
									this.AnimateThisSelection();
								}
							}
						}
						catch
						{
							// Suppressed Exception that probably should not Be Suppressed.
							// Solved the reported Problem.
						}
					}
				}

				// Marked handled whenever a selector was found, whether or not the animation ran.
				e.Handled = true;
			}
		}
	}
}

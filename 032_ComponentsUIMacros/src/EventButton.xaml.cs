/*
 * Hosts a popup where the user picks a macro to run on an "on" event and another for an "off"
 * event, plus an enable flag. Opening the popup rebuilds both hierarchical menus from
 * ConfigurationManager's favorites and controllers, reselects the stored identifiers and snapshots
 * the current values. Picking an entry stores its tag as a string in SelectedOnEvent or
 * SelectedOffEvent, and their change callbacks raise PropertyChanged. Continue closes the popup
 * through the toggle and raises ChangesApplied, while Cancel first writes the snapshots back.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Components.UI.Controls;

namespace Components.UI.Macros
{
	#region Component Connector

	/// <summary>
	/// Interaction logic for EventButton.xaml
	/// </summary>
	public partial class EventButton : UserControl, INotifyPropertyChanged
	{
		#region Dependency Properties

		/// <summary>
		/// Identifies the ShowButton dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowButtonProperty = DependencyProperty.Register(
			"ShowButton", typeof (bool), typeof (EventButton), new PropertyMetadata (true));

		/// <summary>
		/// Identifies the IsPopupOpen dependency property.
		/// </summary>
		public static readonly DependencyProperty IsPopupOpenProperty = DependencyProperty.Register(
			"IsPopupOpen", typeof (bool), typeof (EventButton), new PropertyMetadata (false));

		/// <summary>
		/// Identifies the EventsEnabled dependency property
		/// </summary>
		public static readonly DependencyProperty EventsEnabledProperty = DependencyProperty.Register(
			"EventsEnabled", typeof (bool), typeof (EventButton), new UIPropertyMetadata (false));

		/// <summary>
		/// Identifies the SelectedOnEvent dependency property
		/// </summary>
		public static readonly DependencyProperty SelectedOnEventProperty = DependencyProperty.Register(
			"SelectedOnEvent", typeof (string), typeof (EventButton), new UIPropertyMetadata (null, OnSelectedOnEventChanged));

		/// <summary>
		/// Identifies the SelectedOffEvent dependency property
		/// </summary>
		public static readonly DependencyProperty SelectedOffEventProperty = DependencyProperty.Register(
			"SelectedOffEvent", typeof (string), typeof (EventButton), new UIPropertyMetadata (null, OnSelectedOffEventChanged));

		public bool EventsEnabled
		{
			get { return (bool) GetValue (EventsEnabledProperty); }
			set { SetValue (EventsEnabledProperty, value); }
		}

		public string SelectedOnEvent
		{
			get { return (string) GetValue (SelectedOnEventProperty); }
			set { SetValue (SelectedOnEventProperty, value); }
		}

		public string SelectedOffEvent
		{
			get { return (string) GetValue (SelectedOffEventProperty); }
			set { SetValue (SelectedOffEventProperty, value); }
		}

		/// <summary>
		/// Snapshot of EventsEnabled, retaken each time the popup opens, which ConfigCancel
		/// restores from; the two fields below work the same way for the selections.
		/// </summary>
		private bool _originalEventEnable;
		public bool OriginalEventsEnabled
		{
			get { return this._originalEventEnable; }
			set { this._originalEventEnable = value; }
		}

		private string _originalSelectedOnEvent;
		public string OriginalSelectedOnEvent
		{
			get { return this._originalSelectedOnEvent; }
			set { this._originalSelectedOnEvent = value; }
		}

		private string _originalSelectedOffEvent;
		public string OriginalSelectedOffEvent
		{
			get { return this._originalSelectedOffEvent; }
			set { this._originalSelectedOffEvent = value; }
		}

		/// <summary>
		/// Identifies the MinimumMillisecondsBetweenTriggers dependency property
		/// </summary>
		public static readonly DependencyProperty MinimumMillisecondsBetweenTriggersProperty = DependencyProperty.Register(
			"MinimumMillisecondsBetweenTriggers", typeof (int), typeof (EventButton), new PropertyMetadata (0));

		public int MinimumMillisecondsBetweenTriggers
		{
			get { return (int) GetValue (MinimumMillisecondsBetweenTriggersProperty); }
			set { SetValue (MinimumMillisecondsBetweenTriggersProperty, value); }
		}

		/// <summary>
		/// Stored in the named text block rather than in a dependency property, so it cannot be a
		/// binding target; the same holds for EventOffLabel.
		/// </summary>
		public string EventOnLabel
		{
			get { return this.EventOnTBlock.Text; }
			set { this.EventOnTBlock.Text = value; }
		}

		public string EventOffLabel
		{
			get { return this.EventOffTBlock.Text; }
			set { this.EventOffTBlock.Text = value; }
		}

		public bool IsEnabledGlobally { get; set; }

		public bool ShowButton
		{
			get { return (bool) GetValue (ShowButtonProperty); }
			set { SetValue (ShowButtonProperty, value); }
		}

		public bool IsPopupOpen
		{
			get { return (bool) GetValue (IsPopupOpenProperty); }
			set { SetValue (IsPopupOpenProperty, value); }
		}

		#endregion

		public event PropertyChangedEventHandler PropertyChanged;
		public event EventHandler ChangesApplied;

		public EventButton()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Setting IsOpen fires the Opened handler wired in OnInitialized, so the menus are rebuilt
		/// and the snapshot is retaken.
		/// </summary>
		public void Open()
		{
			this.Events_Popup.IsOpen = true;
		}

		/// <summary>
		/// Fills both menus with the same entries: favorites first, then macros, then one category
		/// for each non-macro controller that has children, and finally a separator and a "[none]"
		/// entry. It then reselects the stored identifiers.
		/// </summary>
		private void UpdateButtonHierarchy()
		{
			this.Event_On_Combo.Clear();
			this.Event_Off_Combo.Clear();

			// Duplicates are checked only against the on menu's top-level items, and the off menu
			// gets the same additions so both stay aligned. Every tag here is cast to Guid, which
			// holds because the "[none]" entry, whose value is a string, is added only after these
			// loops.
			foreach(MacroController favorite in ConfigurationManager.Favorites)
			{
				bool exists = false;
				foreach(MenuItem item in this.Event_On_Combo.Items)
				{
					if(exists = favorite.Identifier == (Guid) item.Tag)
						break;
				}

				if(!exists)
				{
					this.Event_On_Combo.AddMenuItem(favorite.Name, favorite.Identifier);
					this.Event_Off_Combo.AddMenuItem(favorite.Name, favorite.Identifier);
				}
			}

			foreach(MacroController controller in ConfigurationManager.Controllers)
			{
				bool exists = false;
				if(controller.Type == ElementType.Macro)
				{
					foreach(MenuItem item in this.Event_On_Combo.Items)
					{
						if(exists = controller.Identifier == (Guid) item.Tag)
							break;
					}

					if(!exists)
					{
						this.Event_On_Combo.AddMenuItem(controller.Name, controller.Identifier);
						this.Event_Off_Combo.AddMenuItem(controller.Name, controller.Identifier);
					}
				}
				else if(controller.Children.Count > 0)
				{
					// Children are compared only with items already under this new category, so a
					// child that is also a favorite appears in both places.
					MenuItem onCategory = this.Event_On_Combo.AddCategory(controller.Name);
					MenuItem offCategory = this.Event_Off_Combo.AddCategory(controller.Name);

					foreach(MacroController child in controller.Children)
					{
						foreach(object entry in onCategory.Items)
						{
							MenuItem childItem = entry as MenuItem;
							if(childItem != null && (exists = child.Identifier == (Guid) childItem.Tag))
								break;
						}

						if(!exists)
						{
							this.Event_On_Combo.AddMenuItem(child.Name, onCategory, child.Identifier);
							this.Event_Off_Combo.AddMenuItem(child.Name, offCategory, child.Identifier);
						}
					}
				}
			}

			// "[none]" is the value written to SelectedOnEvent and SelectedOffEvent when no macro
			// is chosen.
			this.Event_On_Combo.AddSeperator();
			this.Event_On_Combo.AddMenuItem("[none]", "[none]");
			this.Event_Off_Combo.AddSeperator();
			this.Event_Off_Combo.AddMenuItem("[none]", "[none]");

			this.Event_On_Combo.SuperimposedLable = null;
			this.Event_Off_Combo.SuperimposedLable = null;

			// Stored values come from a Guid tag's ToString, so they parse back here. A string
			// that is not in Guid format would make the Guid constructor throw FormatException.
			if(!string.IsNullOrEmpty(this.SelectedOnEvent) && this.SelectedOnEvent != "[none]")
				this.Event_On_Combo.SelectedIndex = this.Event_On_Combo.FindValue(new Guid(this.SelectedOnEvent));

			if(!string.IsNullOrEmpty(this.SelectedOffEvent) && this.SelectedOffEvent != "[none]")
				this.Event_Off_Combo.SelectedIndex = this.Event_Off_Combo.FindValue(new Guid(this.SelectedOffEvent));

			// When the index is still -1 after the lookups, the "[none]" entry is selected
			// instead.
			if(this.Event_On_Combo.SelectedIndex == -1)
				this.Event_On_Combo.SelectedIndex = this.Event_On_Combo.FindValue("[none]");

			if(this.Event_Off_Combo.SelectedIndex == -1)
				this.Event_Off_Combo.SelectedIndex = this.Event_Off_Combo.FindValue("[none]");
		}

		#region Event Handlers

		protected override void OnInitialized(EventArgs e)
		{
			// The handler is not attached in the designer, so design mode does not run the rebuild
			// against ConfigurationManager.
			if(!DesignerProperties.GetIsInDesignMode(this))
			{
				this.Events_Popup.Opened += delegate(Object s, EventArgs evnt)
                                            {
												// Holding Shift while opening resets both selections
												// to "[none]" before the rebuild and the snapshot.
												// The menus then show "[none]", and Cancel restores
												// "[none]" rather than the earlier choices.
												if(Keyboard.Modifiers == ModifierKeys.Shift)
												{
													// clear the selected event on both
													this.SelectedOnEvent = this.SelectedOffEvent = "[none]";
												}

                                            	this.UpdateButtonHierarchy();
                                            	this.OriginalEventsEnabled = this.EventsEnabled;
                                            	this.OriginalSelectedOnEvent = this.SelectedOnEvent;
                                            	this.OriginalSelectedOffEvent = this.SelectedOffEvent;

												// With StaysOpen false, a click outside closes the
												// popup. Selections made up to that point stay in
												// place, because they were written as they were
												// made, and ChangesApplied is not raised. The popup
												// is anchored to the toggle with zero offsets.
												this.Events_Popup.StaysOpen = false;
                                            	this.Events_Popup.PlacementTarget = this.EventToggle;
                                            	this.Events_Popup.HorizontalOffset = this.Events_Popup.VerticalOffset = 0;
                                            };
				}

			base.OnInitialized(e);
		}

		private void NotifyPropertyChanged(string property)
		{
			if(this.PropertyChanged != null)
				this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(property));
		}

		/// <summary>
		/// Marks the click handled so it stops bubbling, and notifies listeners under the name
		/// "Enable_Events", which differs from the property name EventsEnabled.
		/// </summary>
		private void OnEventsEnabledClick(object sender, RoutedEventArgs e)
		{
			e.Handled = true;
			this.NotifyPropertyChanged("Enable_Events");
		}

		/// <summary>
		/// Dispatches on the combo's Name. When the value changes, the dependency-property callback
		/// already raises PropertyChanged for SelectedOnEvent or SelectedOffEvent. The call at the
		/// end adds a second notification under the combo's name, for example "Event_On_Combo".
		/// </summary>
		private void OnSelectedItemChanged(object sender, EventArgs e)
		{
			if(sender is HierarchicalCombo)
			{
				HierarchicalCombo control = (HierarchicalCombo) sender;

				if(control.SelectedItem != null)
				{
					if(control.Name == "Event_On_Combo")
					{
						var tag = ((FrameworkElement)control.SelectedItem).Tag.ToString();
						this.SelectedOnEvent = tag;
						this.Event_On_Combo.SuperimposedLable = null;
					}

					else if(control.Name == "Event_Off_Combo")
					{
						var tag = ((FrameworkElement)control.SelectedItem).Tag.ToString();
						this.SelectedOffEvent = tag;
						this.Event_Off_Combo.SuperimposedLable = null;
					}

					this.NotifyPropertyChanged(control.Name);
				}
			}
		}

		/// <summary>
		/// Selections were already written as they were made, so continuing only closes the popup
		/// and raises ChangesApplied with null event args.
		/// </summary>
		private void ConfigContinue(object sender, RoutedEventArgs e)
		{
			// Note - Sets Checked = false; therefore, closes the tray
			this.EventToggle.IsChecked = false;

			if(this.ChangesApplied != null)
				this.ChangesApplied.Invoke(this, null);
		}

		/// <summary>
		/// Writing the snapshots back fires the change callbacks, and so PropertyChanged, only for
		/// values that differ from the current ones.
		/// </summary>
		private void ConfigCancel(object sender, RoutedEventArgs e)
		{
			this.EventsEnabled = this.OriginalEventsEnabled;
			this.SelectedOnEvent = this.OriginalSelectedOnEvent;
			this.SelectedOffEvent = this.OriginalSelectedOffEvent;

			this.EventToggle.IsChecked = false;
		}

		#endregion

		#region CLR Property Change Handlers

		/// <summary>
		/// Passes dependency-property changes on to INotifyPropertyChanged listeners, whether they
		/// come from a combo, from Cancel or from a binding.
		/// </summary>
		private static void OnSelectedOnEventChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			if(sender != null && sender is EventButton)
			{
				EventButton button = sender as EventButton;
				if(button != null)
					button.NotifyPropertyChanged("SelectedOnEvent");
			}
		}

		private static void OnSelectedOffEventChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			if(sender != null && sender is EventButton)
			{
				EventButton button = sender as EventButton;
				if(button != null)
					button.NotifyPropertyChanged("SelectedOffEvent");
			}
		}

		#endregion
	}

	#endregion
}

using System;
using Modules2.Replay.WPF;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Media.Animation;
using Components.UI.VideoControls;
using System.Windows.Controls.Primitives;
using Components.UI.Styles;
using Framework.UI;
using Framework.UI.Localization;

namespace Components.UI.VideoControls
{
	/// <summary>
	/// Interaction logic for Onyx_TransitionPreset.xaml
	/// </summary>
	public partial class Onyx_TransitionPreset : UserControl, INotifyPropertyChanged
	{ 
		/// <summary>
		/// The Set event.  
		/// </summary>
		public static RoutedEvent SetEvent = EventManager.RegisterRoutedEvent("Set", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Onyx_TransitionPreset));

		/// <summary>
		/// Occurs when Set
		/// </summary>
		public event RoutedEventHandler Set
		{
			add { AddHandler(SetEvent, value); }
			remove { RemoveHandler(SetEvent, value); }
		}

		/// <summary>
		/// The Clear event.  
		/// </summary>
		public static RoutedEvent ClearEvent = EventManager.RegisterRoutedEvent("Clear", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Onyx_TransitionPreset));

		/// <summary>
		/// Occurs when Clear
		/// </summary>
		public event RoutedEventHandler Clear
		{
			add { AddHandler(ClearEvent, value); }
			remove { RemoveHandler(ClearEvent, value); }
		}

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Occurs when the preset becomes selected.
		/// </summary>
		public event EventHandler Selected;

		/// <summary>Identifies the PathProperty dependency property.</summary>
		public static readonly DependencyProperty PathProperty =
			DependencyProperty.Register("Path", typeof(string), typeof(Onyx_TransitionPreset),
			new PropertyMetadata(DP_PathChanged));

		/// <summary>Identifies the IsSelectedProperty dependency property.</summary>
		public static readonly DependencyProperty IsSelectedProperty =
			DependencyProperty.Register("IsSelected", typeof(bool), typeof(Onyx_TransitionPreset), new UIPropertyMetadata(false, OnIsSelectedChanged));

		/// <summary>Identifies the WasLastSelectedProperty dependency property.</summary>
		public static readonly DependencyProperty WasLastSelectedProperty =
			DependencyProperty.Register("WasLastSelected", typeof(bool), typeof(Onyx_TransitionPreset), new UIPropertyMetadata(false));

		/// <summary>Identifies the IsLoadingProperty dependency property.</summary>
		public static readonly DependencyProperty IsLoadingProperty =
			DependencyProperty.Register("IsLoading", typeof(bool), typeof(Onyx_TransitionPreset), new UIPropertyMetadata(false));

		/// <summary>Identifies the TitleProperty dependency property.</summary>
		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register("Title", typeof(string), typeof(Onyx_TransitionPreset), new PropertyMetadata(""));

		/// <summary>Identifies the ShowTitleProperty dependency property.</summary>
		public static readonly DependencyProperty ShowTitleProperty =
			DependencyProperty.Register("ShowTitle", typeof(bool), typeof(Onyx_TransitionPreset), new PropertyMetadata(true));

		/// <summary>Identifies the ShowPlusButtonProperty dependency property.</summary>
		public static readonly DependencyProperty ShowPlusButtonProperty =
			DependencyProperty.Register("ShowPlusButton", typeof(bool), typeof(Onyx_TransitionPreset), new PropertyMetadata(true));

		/// <summary>Identifies the AllowDimOffProperty dependency property.</summary>
		public static readonly DependencyProperty AllowDimOffProperty =
			DependencyProperty.Register("AllowDimOff", typeof(bool), typeof(Onyx_TransitionPreset), new PropertyMetadata(true));

		/// <summary>
		/// Initializes a new instance of the <see cref="Onyx_TransitionPreset"/> class.
		/// </summary>
		public Onyx_TransitionPreset()
		{
			InitializeComponent();
		}

		bool _firstRender = true;

		/// <summary>
		/// The on render
		/// </summary>
		/// <param name="drawingContext">The drawing context.</param>
		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);

			if (ShowPlusButton && _firstRender)
			{
				_firstRender = false;

				// Hover wiring is built once, on the first render where ShowPlusButton is true,
				// and runs 200 ms later. The _firstRender flag stops later renders from adding the
				// Click handler and the triggers a second time. If ShowPlusButton is false at
				// first render, the flag stays set and the wiring can still run on a later render
				// once it turns true.
				DeferredAction.Create(() => 
				{
					Add_Button.Click += Add_Button_Click;

					// Each of these animations has a single key frame at time zero, so the opacity
					// jumps at once instead of fading. The 10000 ms Duration only keeps the held
					// value alive for that span.
					var a1 = new DoubleAnimationUsingKeyFrames
					{
						BeginTime = TimeSpan.FromMilliseconds(0),
						Duration = TimeSpan.FromMilliseconds(10000)
					};

					a1.KeyFrames.Add(new SplineDoubleKeyFrame(1, TimeSpan.FromMilliseconds(0)));

					// Targets are resolved by name through the storyboard, so Add_Button and
					// border must keep their x:Name values in the XAML.
					Storyboard.SetTargetName(a1, Add_Button.Name);
					Storyboard.SetTargetProperty(a1, new PropertyPath(OpacityProperty));

					var a2 = new DoubleAnimationUsingKeyFrames
					{
						BeginTime = TimeSpan.FromMilliseconds(0),
						Duration = TimeSpan.FromMilliseconds(10000)
					};

					a2.KeyFrames.Add(new SplineDoubleKeyFrame(1, TimeSpan.FromMilliseconds(0)));

					Storyboard.SetTargetName(a2, border.Name);
					Storyboard.SetTargetProperty(a2, new PropertyPath(OpacityProperty));

					var s = new Storyboard();
					s.Children.Add(a1);
					s.Children.Add(a2);

					// Entering the control shows the add button and border at opacity 1. The
					// MouseLeave trigger below sets both back to 0. The two triggers must stay
					// paired, or the button stays visible or hidden after hover.
					var t = new EventTrigger(Mouse.MouseEnterEvent);
					t.Actions.Add(new BeginStoryboard { Storyboard = s });
					this.Triggers.Add(t);

					var a3 = new DoubleAnimationUsingKeyFrames
					{
						BeginTime = TimeSpan.FromMilliseconds(0),
						Duration = TimeSpan.FromMilliseconds(10000)
					};

					a3.KeyFrames.Add(new SplineDoubleKeyFrame(0, TimeSpan.FromMilliseconds(0)));

					Storyboard.SetTargetName(a3, Add_Button.Name);
					Storyboard.SetTargetProperty(a3, new PropertyPath(OpacityProperty));

					var a4 = new DoubleAnimationUsingKeyFrames
					{
						BeginTime = TimeSpan.FromMilliseconds(0),
						Duration = TimeSpan.FromMilliseconds(10000)
					};

					a4.KeyFrames.Add(new SplineDoubleKeyFrame(0, TimeSpan.FromMilliseconds(0)));

					Storyboard.SetTargetName(a4, border.Name);
					Storyboard.SetTargetProperty(a4, new PropertyPath(OpacityProperty));

					var s2 = new Storyboard();
					s2.Children.Add(a3);
					s2.Children.Add(a4);

					var t2 = new EventTrigger(Mouse.MouseLeaveEvent);
					t2.Actions.Add(new BeginStoryboard { Storyboard = s2 });
					this.Triggers.Add(t2);
				}).Defer(TimeSpan.FromMilliseconds(200));

			} 
		}

		/// <summary>
		/// Sets ShowAddButton.
		/// </summary>
		public bool ShowAddButton
        {
            get { return _showAddButton; }
            set {
                _showAddButton = value;
                // Visibility depends on three inputs: shown only when the flag is set and the
                // preset is neither a Fade nor a Cut. IsFade and IsCut recompute the same rule in
                // their own setters.
                Add_Button.Visibility = value && !IsFade && !IsCut ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        bool _showAddButton = true;	

		/// <summary>
		/// The thumbnail source
		/// </summary>
		public ImageSource ThumbnailSource
        {
            get
            {
                return _preset.ThumbnailSource;
            }
            private set
            {
                _preset.ThumbnailSource = value;
            }
        }

		/// <summary>
		/// Gets or sets whether this was the last preset selected in order to support rapid take
		/// </summary>
		public bool WasLastSelected
		{
			get { return (bool)GetValue(WasLastSelectedProperty); }
			set { SetValue(WasLastSelectedProperty, value); }
		}
		
        /// <summary>
		/// Gets or sets whether this preset is selected.
		/// </summary>
		public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets if this transition should render as a Fade thumbnail.
        /// </summary>
        public bool IsFade
        {
            get
            {
                return _preset.IsFade;
            }
            set
            {
                _preset.IsFade = value;
				// A Fade has no file. Clearing Path runs SetPath, which rebuilds the tooltip with
				// the localized "Fade" or "Cut" text.
				if (value) Path = string.Empty;
				// This ignores IsCut, unlike the rule in ShowAddButton. Setting IsFade to false
				// while IsCut is true will show the button.
				Add_Button.Visibility = ShowAddButton && !value ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Gets or sets whether the transition should render as a Cut thumbnail
		/// </summary>
		public bool IsCut
		{
            get
            {
                return _preset.IsCut;
            }
            set
            {
                _preset.IsCut = value;
				if (value) Path = string.Empty;
				Add_Button.Visibility = ShowAddButton && !IsFade && !value ? Visibility.Visible : Visibility.Collapsed;
                
            }
        }
        
        /// <summary>
        /// Gets or sets whether the transition runs reversed. Always false for a Fade.
        /// </summary>
        public bool IsReversed
        {
            get
            {
                return _isReverse;
            }
            set
            {
                // The reversal is decided when the value is assigned. If IsFade becomes true
                // later, the stored value is not cleared.
                if (IsFade)
                    _isReverse = false;
                else
                    _isReverse = value;
            }
        }
        bool _isReverse;

		/// <summary>
		/// Gets or sets if the transition supports ping pong mode
		/// </summary>
		public bool IsPingPong
        {
            get;
            set;
        }
            
        /// <summary>
		/// Read Only Property - Returns the Name of the Transition
		/// </summary>
		public string TransitionName
		{
			// A null or empty Path gives an empty name, not an exception. For example,
			// "C:\x\Wipe.mov" gives "Wipe".
			get { return System.IO.Path.GetFileNameWithoutExtension(this.Path); }
		}

		/// <summary>
		/// Gets or sets if this preset is loading and an indeterminate loading status should be displayed on top of the Transition
		/// </summary>
		public bool IsLoading
		{
			get { return (bool)GetValue(IsLoadingProperty); }
			set { SetValue(IsLoadingProperty, value); }
		}

        public bool HasAudio
        {
            get { return _preset.HasAudio; }
            set { _preset.HasAudio = value; }
        }

        public string AudioPathFwd
        {
            get { return _preset.AudioPathFwd; }
            set { _preset.AudioPathFwd = value; }
        }

        public string AudioPathRev
        {
            get { return _preset.AudioPathRev; }
            set { _preset.AudioPathRev = value; }
        }

        /// <summary>
        /// DIsplays Transition Duration
        /// </summary>
        public double Duration
        {
            get { return _preset.Duration; }
            set { _preset.Duration = value; }
        }

        /// <summary>
        /// The path
        /// </summary>
        public string? Path
        {
            get { return (string?)GetValue(PathProperty); }
            set { SetValue(PathProperty, value); }
        }

        /// <summary>
        /// Sets the path.
        /// </summary>
        /// <param name="value">The value.</param>
        private void SetPath(string? value)
        {
            // The inner preset gets the path before the tooltip is built. The tooltip text comes
            // from _preset.Path, not from the argument.
            _preset.Path = value;
            var name = System.IO.Path.GetFileNameWithoutExtension(_preset.Path);

            // A new tooltip replaces the old one on every Path change. Placement follows the
            // mouse, relative to this control.
            ToolTip toolTip = new SafeToolTip();
            toolTip.Placement = PlacementMode.Mouse;
            toolTip.PlacementTarget = this;

            // An empty file name means the preset is a built-in Cut or Fade. The label is chosen
            // by IsCut, so any other empty-path preset is labelled "Fade". The Path setter inside
            // IsCut runs before this check, while IsCut is already true.
            if (String.IsNullOrEmpty(name))
                toolTip.Content = IsCut ? LocalizedString.GetStringResource("Cut") : LocalizedString.GetStringResource("Fade");
            else
                toolTip.Content = name;
            // The tooltip closes when the pointer moves onto it, so it never stays covering the
            // tile.
            toolTip.MouseEnter += (sender, args) =>
            {
                (sender as ToolTip).IsOpen = false;
            };
            this.ToolTip = toolTip;
        }

		/// <summary>
		/// Gets or sets if the title overlay should be displayed
		/// </summary>
		public bool ShowTitle
		{
			get { return (bool)GetValue(ShowTitleProperty); }
			set { SetValue(ShowTitleProperty, value); }
		}

		/// <summary>
		/// Gets or sets if the plus button overlay should be displayed
		/// </summary>
		public bool ShowPlusButton
		{
			get { return (bool)GetValue(ShowPlusButtonProperty); }
			set { SetValue(ShowPlusButtonProperty, value); }
		}

		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		public bool AllowDimOff
		{
			get { return (bool)GetValue(AllowDimOffProperty); }
			set { SetValue(AllowDimOffProperty, value); }
		}

		/// <summary>
		/// Raises Selected when the preset becomes selected.
		/// </summary>
		/// <param name="o">O.</param>
		/// <param name="e">The EventArgs</param>
		protected static void OnIsSelectedChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var trans = o as Onyx_TransitionPreset;
            // Selected is raised only on the change to true; deselection raises nothing. The cast
            // assumes the property is only registered on this type.
            if (trans.IsSelected && trans.Selected != null)
                trans.Selected(trans, EventArgs.Empty);
        }

		protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

		private void Add_Button_Click(object sender, RoutedEventArgs e)
        {
            // The Set event bubbles so that a host higher in the tree can assign the transition.
            // It is raised only through the button's Click handler, which is attached after the
            // deferred first-render setup.
            RaiseEvent(new RoutedEventArgs(SetEvent));
        }

		/// <summary>
		/// Dps the path changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private static void DP_PathChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as Onyx_TransitionPreset).SetPath(e.NewValue as string);
        }

		UIElement _icon;

        /// <summary>
		/// Gets or sets an icon element shown in the root panel.
		/// </summary>
		public UIElement Icon
        {
            get => _icon;
			set
			{
				// Assigning the same element again is a no-op, which keeps it from being added to
				// rootPanel twice. The new icon is added after the XAML children, so it is drawn
				// on top of them.
				if (_icon == value)
					return;
				if (_icon != null)
					rootPanel.Children.Remove(_icon);
				_icon = value;
				if (value != null)
					rootPanel.Children.Add(value);
			}
        }
    }
}

/*
 * Shows one LayerGroup as a row in a layer tree: its name, an Enabled toggle, a style picker and
 * an expandable panel of children. SetLayer must be called first, because it stores the group in
 * MyLayer, which every other handler dereferences. It also wires the parent callbacks, fills the
 * style list from child style groups and binds the name and toggle. User changes go upward through
 * parentnotify (toggle, style choice), and hovering highlights the layer and raises needredraw.
 * RootExpand and RootVisibility animate the height of the AllChildren panel. The eventson flag
 * keeps SetLayer's own combo setup from being treated as a user choice.
 */
using Components.LiveSet.Preview.CLR;
using Components.UI.LiveSetControls;
using Framework.UI;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace VSE
{
    /// <summary>
    /// Interaction logic for LayerGroupControl.xaml
    /// </summary>
    public partial class LayerGroupControl : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Defaults to false (collapsed). Each change runs OnRootExpandCallback, which animates the
        /// children panel.
        /// </summary>
        public static readonly DependencyProperty RootExpandProperty =
            DependencyProperty.RegisterAttached("RootExpand", typeof(bool), typeof(LayerGroupControl), new UIPropertyMetadata(false, OnRootExpandCallback));

        public bool RootExpand
        {
            get { return (bool)GetValue(RootExpandProperty); }
            set { SetValue(RootExpandProperty, value); }
        }

        /// <summary>
        /// Defaults to true. Changes run OnRootVisibilityCallback.
        /// </summary>
        public static readonly DependencyProperty RootVisibilityProperty =
            DependencyProperty.RegisterAttached("RootVisibility", typeof(bool), typeof(LayerGroupControl), new UIPropertyMetadata(true, OnRootVisibilityCallback));

        public bool RootVisibility
        {
            get { return (bool)GetValue(RootVisibilityProperty); }
            set { SetValue(RootVisibilityProperty, value); }
        }

        public static readonly DependencyProperty TabMarginProperty =
            DependencyProperty.RegisterAttached("TabMargin", typeof(Thickness), typeof(LayerGroupControl), new UIPropertyMetadata(new Thickness(0, 0, 0, 0)));

        public Thickness TabMargin
        {
            get { return (Thickness)GetValue(TabMarginProperty); }
            set { SetValue(TabMarginProperty, value); }
        }

        private int m_indent;

        /// <summary>
        /// Each indent level adds 10 units of left margin; for example, Indent 3 gives a left
        /// margin of 30.
        /// </summary>
        public int Indent
        {
            get { return m_indent; }
            set
            {
                m_indent = value;
                TabMargin = new Thickness(10 * m_indent, 0, 0, 0);
            }
        }

        #endregion

        /// <summary>
        /// Set by SetLayer. Handlers that run before SetLayer dereference it while it is still
        /// null.
        /// </summary>
        public LayerGroup MyLayer;
        /// <summary>
        /// Called synchronously when the toggle or the style selection changes; it receives the
        /// toggle or this control as sender.
        /// </summary>
        public RoutedEventHandler parentnotify;
        public EventHandler needredraw;
        public EventHandler FadeIn;
        public EventHandler FadeOut;
        /// <summary>
        /// Gates OnFoldoutDoubleClick: only controls marked as having children can be expanded by
        /// double-click.
        /// </summary>
        private bool m_haschildren;
        public bool Enabled
        {
            get { return MyLayer.Enabled; }
            set { MyLayer.Enabled = value; }
        }
        public ObservableCollection<string> stylelist = new ObservableCollection<string>();
        /// <summary>
        /// False while SetLayer fills the controls, so StylesCombo_SelectionChanged ignores the
        /// selection it sets.
        /// </summary>
        private bool eventson = true;
        public string PreviousStyle = string.Empty;

        public LayerGroupControl()
        {
            this.InitializeComponent();
        }

        private void Property_Item_Header_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // A 0.2 highlight on entry and 0 on exit; needredraw lets the owner repaint the
            // preview.
            MyLayer.Highlight(0.2);
            if (needredraw != null)
            {
                needredraw(this, EventArgs.Empty);
            }
        }

        private void Property_Item_Header_MouseExit(object sender, System.Windows.Input.MouseEventArgs e)
        {
            MyLayer.Highlight(0);
            if (needredraw != null)
            {
                needredraw(this, EventArgs.Empty);
            }
        }

        public bool IsUsed(int angle)
        {
            return MyLayer.usedangles[angle];
        }

        public void haschildren(bool onoff)
        {
            // Header-less and style groups always count as having children, whatever the caller
            // passes.
            if (MyLayer.HideHeader || MyLayer.IsStyle)
            {
                this.m_haschildren = true;
            }
            else
            {
                this.m_haschildren = onoff;
            }
        }

        public void SetLayer(object layer, RoutedEventHandler parentevent, EventHandler FadeInEventHandler, EventHandler FadeOutEventHandler)
        {
            eventson = false;
            parentnotify += parentevent;
            FadeIn += FadeInEventHandler;
            FadeOut += FadeOutEventHandler;
            this.stylelist.Clear();

            // The check is for the exact type, so any other object leaves MyLayer unchanged and
            // only clears the style list.
            if (layer.GetType() == typeof(LayerGroup))
            {
                LayerGroup group = layer as LayerGroup;
                MyLayer = group;
                Visibility = MyLayer.UserVisible ? Visibility.Visible : Visibility.Hidden;

                // Only direct children that are exactly LayerGroup and flagged IsStyle become
                // style choices; deeper levels are not searched.
                foreach (Layer l in MyLayer.Layers)
                {
                    if (l.GetType() == typeof(LayerGroup))
                    {
                        LayerGroup lg = l as LayerGroup;
                        if (lg.IsStyle)
                        {
                            stylelist.Add(lg.Name);
                        }
                    }
                }
                // With no styles, the style grid keeps its XAML default and m_haschildren keeps
                // its earlier value.
                if (stylelist.Count > 0)
                {
                    this.m_haschildren = true;
                    StyleGrid.Visibility = Visibility.Visible;
                    StylesCombo.ItemsSource = stylelist;
                    // This selection happens while eventson is false, so it does not change the
                    // style or notify the parent.
                    StylesCombo.SelectedItem = MyLayer.SelectedStyle;
                }

                Binding binding = new Binding("DisplayName");
                binding.Source = group;
                LayerName.SetBinding(TextBox.TextProperty, binding);

                // TwoWay writes the toggle state back to group.Enabled; the Notify flags raise the
                // TargetUpdated and SourceUpdated binding events.
                Binding cbin = new Binding("Enabled");
                cbin.Source = group;
                cbin.Mode = BindingMode.TwoWay;
                cbin.NotifyOnTargetUpdated = true;
                cbin.NotifyOnSourceUpdated = true;
                // Tag points back to this control so handlers holding only the button can reach
                // the row.
                Hide_Group_Toggle.Tag = this;
                Hide_Group_Toggle.SetBinding(ToggleButton.IsCheckedProperty, cbin);
                Hide_Group_Toggle.IsEnabled = group.Optional;
                Hide_Group_Toggle.Visibility = group.Optional ? Visibility.Visible : Visibility.Hidden;

                // For these groups the header row is removed and the children are forced open,
                // with the toggle disabled, so the children are always shown.
                if (MyLayer.HideHeader || MyLayer.IsStyle)
                {
                    this.m_haschildren = true;
                    Parent_Expander_Toggle.IsChecked = true;
                    Hide_Group_Toggle.IsEnabled = false;
                    Property_Item_Header.Visibility = Visibility.Collapsed;
                }
            }
            eventson = true;
        }

        void Hide_Group_Toggle_Checked(object sender, RoutedEventArgs e)
        {
            ToggleButton s = sender as ToggleButton;
            if (s == null) { return; }

            // The parent is told first, then the expander is adjusted. Unchecking collapses
            // ordinary groups, but checking does not expand them.
            parentnotify(s, e);
            if (MyLayer.HideHeader || MyLayer.IsStyle)
            {
                Parent_Expander_Toggle.IsChecked = true;
            }
            else
            {
                if (s.IsChecked == false)
                {
                    Parent_Expander_Toggle.IsChecked = false;
                }
            }
        }

        private static void OnRootExpandCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            LayerGroupControl me = sender as LayerGroupControl;
            if (me != null)
            {
                // FillBehavior.Stop drops the animated value when the animation ends, so each
                // Completed handler sets the final local Height: NaN (Auto) after expanding, and 0
                // plus Hidden after collapsing.
                if (me.RootExpand)
                {
                    me.AllChildren.Height = 0;
                    me.AllChildren.Visibility = Visibility.Visible;
                    DoubleAnimation expandAnimation = new DoubleAnimation();
                    // ActualHeight here is the value from the last layout pass, not a fresh
                    // measure of the children.
                    expandAnimation.To = me.AllChildren.ActualHeight;
                    expandAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.15));
                    expandAnimation.Completed += me.CollapseComplete;
                    expandAnimation.FillBehavior = FillBehavior.Stop;
                    me.AllChildren.BeginAnimation(StackPanel.HeightProperty, expandAnimation);
                }
                else
                {
                    // Auto (NaN) height cannot be animated, so the current rendered height is
                    // pinned first as the start value.
                    me.AllChildren.Height = me.AllChildren.ActualHeight;
                    DoubleAnimation collapseAnimation = new DoubleAnimation();
                    collapseAnimation.To = 0.0;
                    collapseAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.15));
                    collapseAnimation.Completed += me.ExpandComplete;
                    collapseAnimation.FillBehavior = FillBehavior.Stop;
                    me.AllChildren.BeginAnimation(StackPanel.HeightProperty, collapseAnimation);
                }
            }
        }

        private void CollapseComplete(object sender, EventArgs e)
        {
            AllChildren.Height = double.NaN;
        }

        private void ExpandComplete(object sender, EventArgs e)
        {
            AllChildren.Height = 0;
            AllChildren.Visibility = Visibility.Hidden;
        }

        private static void OnRootVisibilityCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            LayerGroupControl me = sender as LayerGroupControl;
            if (me != null)
            {
                // Branches on the current RootExpand value over 5 seconds. With the default
                // HoldEnd fill, the final height stays applied after the animation.
                if (me.RootExpand)
                {
                    me.AllChildren.Visibility = Visibility.Visible;
                    DoubleAnimation expandAnimation = new DoubleAnimation();
                    expandAnimation.To = me.AllChildren.Height;
                    expandAnimation.Duration = new Duration(TimeSpan.FromSeconds(5.0));
                    me.AllChildren.BeginAnimation(StackPanel.HeightProperty, expandAnimation);
                }
                else
                {
                    me.AllChildren.Visibility = Visibility.Hidden;
                    DoubleAnimation collapseAnimation = new DoubleAnimation();
                    collapseAnimation.To = 0.0;
                    collapseAnimation.Duration = new Duration(TimeSpan.FromSeconds(5.0));
                    me.AllChildren.BeginAnimation(StackPanel.HeightProperty, collapseAnimation);
                }
            }
        }

        private void StylesCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (eventson)
            {
                ComboBox s = sender as ComboBox;
                if (s != null)
                {
                    // Picking a style also enables the group. PreviousStyle keeps the old value so
                    // receivers of parentnotify can compare against it.
                    Enabled = true;
                    Mouse.OverrideCursor = Cursors.Wait;
                    PreviousStyle = MyLayer.SelectedStyle;
                    MyLayer.SelectedStyle = s.SelectedItem.ToString();
                    s.Tag = this;
                    parentnotify(this, new RoutedEventArgs());
                    // The wait cursor covers only the synchronous parent notification and is
                    // cleared right after it.
                    Mouse.OverrideCursor = null;
                }
            }
        }

        private void OnFoldoutDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (m_haschildren)
            {
                // IsChecked is a nullable bool, so negating it flips true and false but leaves
                // null as null.
                Parent_Expander_Toggle.IsChecked = !Parent_Expander_Toggle.IsChecked;
            }
        }
    }
}

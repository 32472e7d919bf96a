/*
 * Code-behind for a user control with a label property and a list view whose items are strings
 * shown through a template holding a toggle button. When the control or its list gets a new data
 * context, and when the list loads, it selects and checks the item at CurrentItemIndex. When
 * CurrentItemIndex is -1 it picks the first item instead. A preview mouse handler blocks clicks on
 * an already checked button, so the current choice cannot be unchecked by clicking it again.
 */
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;
using Components.UI.Styles;
using System.Windows.Input;
using System.Linq;

namespace Modules.UI
{
    /// <summary>
    /// Interaction logic for SelectorBar.xaml
    /// </summary>
    public partial class SelectorBar : UserControl
    {
        public int CurrentItemIndex { get; set; }
        public bool IsLoading { get; set; }
        /// <summary>
        /// SelectorBarListView is only available after InitializeComponent, so its handler is
        /// attached afterwards.
        /// </summary>
        public SelectorBar()
        {
            this.DataContextChanged += SelectorBar_DataContextChanged;
            InitializeComponent();
            this.SelectorBarListView.DataContextChanged += SelectorBar_DataContextChanged;
        }
        public static readonly DependencyProperty SelectorBarLabelProperty = DependencyProperty.Register("SelectorBarLabel", typeof(string), typeof(SelectorBar), new PropertyMetadata(default(string)));

        public string SelectorBarLabel
        {
            get { return (string)GetValue(SelectorBarLabelProperty); }
            set { SetValue(SelectorBarLabelProperty, value); }
        }

        /// <summary>
        /// Marking the event handled on a checked button stops the click before it toggles, so the
        /// button stays checked.
        /// </summary>
        private void TB_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnyxToggleButton toggleButton = sender as OnyxToggleButton;
            if (toggleButton != null)
            {
                if (toggleButton.IsChecked == true)
                {
                    e.Handled = true;
                }
            }
        }
        private void SelectorBar_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetInitSelection(this.SelectorBarListView);
        }
        /// <summary>
        /// IsLoading is true only while this selection pass runs.
        /// </summary>
        private void SelectorBarListView_Loaded(object sender, RoutedEventArgs e)
        {
            IsLoading = true;
            ListView lv = sender as ListView;
            SetInitSelection(lv);
            IsLoading = false;
        }
        /// <summary>An item of the list with its place in it.</summary>
        private sealed class h<TValue, TIndex>
        {
            public h(TValue value, TIndex index)
            {
                Value = value;
                Index = index;
            }

            public TValue Value { get; }

            public TIndex Index { get; }
        }

        /// <summary>
        /// Pairs each item with its position and skips items that have no generated ListViewItem
        /// yet. It also skips items whose template root is not a Grid with a toggle button as its
        /// first child. With CurrentItemIndex -1, item 0 is chosen and the loop stops. Otherwise
        /// the item whose position equals CurrentItemIndex is chosen; for example, 2 picks the
        /// third item.
        /// </summary>
        private void SetInitSelection(ListView lv)
        {
            if (lv != null)
            {
                foreach (var item in lv.Items.Cast<string>().Select((x, ii) => new h<string, int>(x, ii)))
                {
                    if (item != null)
                    {
                        if (lv.ItemContainerGenerator.ContainerFromItem(item.Value) is ListViewItem lbi)
                        {
                            if (lbi.ContentTemplate is DataTemplate dt)
                            {
                                if (dt.LoadContent() is Grid gg)
                                {
                                    if (gg.Children.Count > 0 && gg.Children[0] is OnyxToggleButton tb)
                                    {
                                        if (CurrentItemIndex == -1 && item.Index == 0)
                                        {
                                            tb.IsChecked = (lbi.IsSelected = true);
                                            return;
                                        }
                                        else if (item.Index == CurrentItemIndex)
                                        {
                                            tb.IsChecked = (lbi.IsSelected = true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

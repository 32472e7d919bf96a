using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace XD300_Launcher
{
    /// <summary>
    /// Lets the user reorder a ListView's items by dragging them: the ListView's ItemsSource must be
    /// an ObservableCollection of ItemType. ProcessDrop, when handled, decides the move; else the
    /// item moves to where it was dropped.
    /// </summary>
    public class ListViewDragDropManager<ItemType> where ItemType : class
    {
        private readonly ListView listView;
        private Point dragStart;
        private int dragIndex = -1;

        public event EventHandler<ProcessDropEventArgs<ItemType>> ProcessDrop;

        public ListViewDragDropManager(ListView listView)
        {
            this.listView = listView;
            listView.AllowDrop = true;
            listView.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            listView.PreviewMouseMove += OnPreviewMouseMove;
            listView.DragOver += OnDragOver;
            listView.Drop += OnDrop;
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            dragStart = e.GetPosition(listView);
            dragIndex = IndexUnder(e.GetPosition(listView));
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed || dragIndex < 0)
                return;
            Vector moved = e.GetPosition(listView) - dragStart;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            // A drag that starts on an editing control (combo box, text box) stays with it.
            if (e.OriginalSource is DependencyObject source && FindAncestor<ComboBox>(source) != null)
                return;
            ItemType item = listView.Items[dragIndex] as ItemType;
            dragIndex = -1;
            if (item != null)
                DragDrop.DoDragDrop(listView, new DataObject(typeof(ItemType), item), DragDropEffects.Move);
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            e.Effects = e.Data.GetDataPresent(typeof(ItemType)) ? DragDropEffects.Move : DragDropEffects.None;
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            ObservableCollection<ItemType> items = listView.ItemsSource as ObservableCollection<ItemType>;
            ItemType item = e.Data.GetData(typeof(ItemType)) as ItemType;
            if (items == null || item == null)
                return;
            int oldIndex = items.IndexOf(item);
            int newIndex = IndexUnder(e.GetPosition(listView));
            if (newIndex < 0)
                newIndex = items.Count - 1;
            if (oldIndex < 0 || oldIndex == newIndex)
            {
                e.Effects = DragDropEffects.None;
                return;
            }
            if (ProcessDrop != null)
            {
                var args = new ProcessDropEventArgs<ItemType>(items, item, oldIndex, newIndex, e.AllowedEffects);
                ProcessDrop(this, args);
                e.Effects = args.Effects;
            }
            else
            {
                items.Move(oldIndex, newIndex);
                e.Effects = DragDropEffects.Move;
            }
        }

        private int IndexUnder(Point position)
        {
            DependencyObject hit = listView.InputHitTest(position) as DependencyObject;
            ListViewItem row = hit == null ? null : FindAncestor<ListViewItem>(hit);
            return row == null ? -1 : listView.ItemContainerGenerator.IndexFromContainer(row);
        }

        private static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            return element as T;
        }
    }
}

/*
 * Carries one drop in a drag reorder of an observable collection: the collection, the dragged
 * item, its old and new positions and the effects allowed, all fixed when created. Only Effects
 * can be set, so a handler can report what the drop did; until then it holds the enum default,
 * None.
 */
#nullable disable
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace XD300_Launcher
{
  public class ProcessDropEventArgs<ItemType> : EventArgs where ItemType : class
  {
    private ObservableCollection<ItemType> itemsSource;
    private ItemType dataItem;
    private int oldIndex;
    private int newIndex;
    private DragDropEffects allowedEffects;
    private DragDropEffects effects;

    /// <summary>
    /// Internal, so only code in this assembly can create these arguments.
    /// </summary>
    internal ProcessDropEventArgs(
      ObservableCollection<ItemType> itemsSource,
      ItemType dataItem,
      int oldIndex,
      int newIndex,
      DragDropEffects allowedEffects)
    {
      this.itemsSource = itemsSource;
      this.dataItem = dataItem;
      this.oldIndex = oldIndex;
      this.newIndex = newIndex;
      this.allowedEffects = allowedEffects;
    }

    public ObservableCollection<ItemType> ItemsSource => this.itemsSource;

    public ItemType DataItem => this.dataItem;

    public int OldIndex => this.oldIndex;

    public int NewIndex => this.newIndex;

    public DragDropEffects AllowedEffects => this.allowedEffects;

    public DragDropEffects Effects
    {
      get => this.effects;
      set => this.effects = value;
    }
  }
}

/*
 * Base for the selectable entries; its three virtual auto-properties are overridden by subclasses
 * that need keyed storage.
 */
using Components.UI.Controls;

namespace Components.UI.RemoteStreaming.Items
{
  public class SelectableItem : DynamicBindableObject
  {
    public virtual string Name { get; set; }
    public virtual bool IsSelected { get; set; }
    public virtual bool IsSelectable { get; set; }
  }
}

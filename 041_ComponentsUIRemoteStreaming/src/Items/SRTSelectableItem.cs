/*
 * Selectable entry holding a display name and a string value. Name, Value and IsSelected go
 * through GetPropertyValue/SetPropertyValue under matching string keys, while IsSelectable stays
 * the base class's auto-property.
 */
namespace Components.UI.RemoteStreaming.Items
{
  public sealed class SRTSelectableItem : SelectableItem
  {
    public override string Name
    {
      get
      {
        return GetPropertyValue<string>("Name");
      }
      set
      {
        SetPropertyValue("Name", value);
      }
    }
    public string Value
    {
      get
      {
        return GetPropertyValue<string>("Value");
      }
      set
      {
        SetPropertyValue("Value", value);
      }
    }
    public override bool IsSelected
    {
      get
      {
        return GetPropertyValue<bool>("IsSelected");
      }
      set
      {
        SetPropertyValue("IsSelected", value);
      }
    }
  }
}

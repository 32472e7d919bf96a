/*
 * Selectable entry pairing a display name with an integer value; Name, Value and IsSelected are
 * each read and written through GetPropertyValue/SetPropertyValue, keyed by the property's own
 * name string.
 */
using Components.UI.Controls;

namespace Components.UI.RemoteStreaming.Items
{
  public sealed class CustomKeyframeSelectableItem : SelectableItem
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
    public int Value
    {
      get
      {
        return GetPropertyValue<int>("Value");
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

/*
 * Selectable entry with a display name and a string value, all routed through
 * GetPropertyValue/SetPropertyValue by name. Unlike the sibling item classes it is internal and
 * not sealed.
 */
namespace Components.UI.RemoteStreaming.Items
{
  internal class RestreamSelectableItem : SelectableItem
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

/*
 * Selectable entry carrying a display name, a URL template string and a default flag. Each
 * property is read and written through GetPropertyValue/SetPropertyValue under its own name;
 * IsSelectable is not overridden and stays an auto-property.
 */
namespace Components.UI.RemoteStreaming.Items
{
  public sealed class TwitchSelectableItem : SelectableItem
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
    public string UrlTemplate
    {
      get
      {
        return GetPropertyValue<string>("UrlTemplate");
      }
      set
      {
        SetPropertyValue("UrlTemplate", value);
      }
    }
    /// <summary>
    /// IsDefault is independent of IsSelected; setting one here does not change the other.
    /// </summary>
    public bool IsDefault
    {
      get
      {
        return GetPropertyValue<bool>("IsDefault");
      }
      set
      {
        SetPropertyValue("IsDefault", value);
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

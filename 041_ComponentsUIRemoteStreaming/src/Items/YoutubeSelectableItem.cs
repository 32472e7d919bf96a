/*
 * Selectable entry that holds a display name, an ID and three token strings. Each property,
 * including IsSelected, is read and written through GetPropertyValue/SetPropertyValue keyed by its
 * own name; IsSelectable is not overridden and stays an auto-property.
 */
namespace Components.UI.RemoteStreaming.Items
{
  public sealed class YoutubeSelectableItem : SelectableItem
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
    public string ID
    {
      get
      {
        return GetPropertyValue<string>("ID");
      }
      set
      {
        SetPropertyValue("ID", value);
      }
    }
    /// <summary>
    /// Token, RefreshToken and TokenType are plain strings; this class does no validation or expiry
    /// handling on them.
    /// </summary>
    public string Token
    {
      get
      {
        return GetPropertyValue<string>("Token");
      }
      set
      {
        SetPropertyValue("Token", value);
      }
    }
    public string RefreshToken
    {
      get
      {
        return GetPropertyValue<string>("RefreshToken");
      }
      set
      {
        SetPropertyValue("RefreshToken", value);
      }
    }
    public string TokenType
    {
      get
      {
        return GetPropertyValue<string>("TokenType");
      }
      set
      {
        SetPropertyValue("TokenType", value);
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

/*
 * Maps a settings document with a secure_settings root and a network_settings element to objects,
 * whose enable_insecure_networking attribute is a boolean that defaults to false.
 */
using System;
using System.Xml.Serialization;

namespace Framework.UI.Admin.SecureSettings
{
  public sealed class NetworkSettings
  {
    [XmlAttribute("enable_insecure_networking")]
    public bool EnableInsecureNetworking { get; init; } = false; // default to false for safety!
  }

  [Serializable]
  [XmlRoot("secure_settings")]
  public sealed class SecureSettings
  {
    [XmlElement("network_settings")]
    public NetworkSettings NetworkSettings { get; init; } = new NetworkSettings();
  }
}

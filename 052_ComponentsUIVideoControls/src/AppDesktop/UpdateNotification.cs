/*
 * Serializable notification whose message, always-show flag and priority are written as XML
 * attributes. Priority defaults to Low when it is not set.
 */
using System;
using System.Xml.Serialization;
using Components.UI.Config;

namespace Components.UI.VideoControls.AppDesktop;

[Serializable]
public class UpdateNotification
{
  [XmlAttribute]
  public string Message { get; set; }

  [XmlAttribute]
  public bool AlwaysShow { get; set; }

  [XmlAttribute]
  public PriorityLevel Priority { get; set; } = PriorityLevel.Low;

  public UpdateNotification()
  {
  }
}

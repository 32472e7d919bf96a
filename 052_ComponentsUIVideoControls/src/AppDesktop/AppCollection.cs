/*
 * XML-serializable root that holds update notifications and app groups. Both lists start empty,
 * and Version is written as an attribute.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Components.UI.VideoControls.AppDesktop;

[Serializable]
	public class AppCollection
	{
		public List<UpdateNotification> UpdateNotifications { get; set; } = new List<UpdateNotification>();
		public List<AppGroup> AppGroups { get; set; } = new List<AppGroup>();

		[XmlAttribute]
		public int Version;
		public AppCollection()
		{
		}
	}

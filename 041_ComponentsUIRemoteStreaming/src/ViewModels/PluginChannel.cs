/*
 * Bindable record for one plugin channel. It holds endpoint URLs, identifiers and tokens as
 * strings in the base class's property store rather than in fields, so every write goes through
 * SetPropertyValue.
 */
using Components.UI.Controls;
using Components.UI.RemoteStreaming.Items;
using Newtonsoft.Json.Linq;
using System;
using System.Xml.XPath;

namespace Components.UI.RemoteStreaming.ViewModels
{
    public sealed class PluginChannel : DynamicBindableObject
    {
        public String Name
        {
            get { return GetPropertyValue<String>(nameof(Name)); }
            set { SetPropertyValue(nameof(Name), value); }
        }

        public String Protocol
        {
            get { return GetPropertyValue<String>(nameof(Protocol)); }
            set { SetPropertyValue(nameof(Protocol), value); }
        }

        public String StreamId
        {
            get { return GetPropertyValue<String>(nameof(StreamId)); }
            set { SetPropertyValue(nameof(StreamId), value); }
        }

        /// <summary>
        /// PrimaryUrl and BackupUrl are independent values; nothing here fills one from the other.
        /// </summary>
        public String PrimaryUrl
        {
            get { return GetPropertyValue<String>(nameof(PrimaryUrl)); }
            set { SetPropertyValue(nameof(PrimaryUrl), value); }
        }

        public String BackupUrl
        {
            get { return GetPropertyValue<String>(nameof(BackupUrl)); }
            set { SetPropertyValue(nameof(BackupUrl), value); }
        }

        public String ID
        {
            get { return GetPropertyValue<String>(nameof(ID)); }
            set { SetPropertyValue(nameof(ID), value); }
        }

        public String AccessToken
        {
            get { return GetPropertyValue<String>(nameof(AccessToken)); }
            set { SetPropertyValue(nameof(AccessToken), value); }
        }

        public String RefreshToken
        {
            get { return GetPropertyValue<String>(nameof(RefreshToken)); }
            set { SetPropertyValue(nameof(RefreshToken), value); }
        }

        public String Foramt
        {
            // Reads and writes the store entry keyed "Format", not the property's own name, so
            // code that addresses the entry by key has to use "Format".
            get { return GetPropertyValue<String>("Format"); }
            set { SetPropertyValue("Format", value); }
        }
    }
}

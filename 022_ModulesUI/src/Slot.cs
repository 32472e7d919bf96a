/*
 * Represents a named slot under a parent whose template key and display name are stored in the
 * session, in a section named "slot_<ParentName>_<Name>". The constructor reads both values back
 * and assigns them through the property setters, which write them again. An empty stored display
 * name becomes the upper-cased slot name.
 */
using System;
using System.Collections.ObjectModel;
using Components.UI.IsoMonitors;
using Components.UI.Config;

namespace Modules.UI
{
    public class Slot
    {
        public ObservableCollection<IsoMonitorData> IsoDataList { get; set; }

        private string templateKey;
        public string TemplateKey { get =>templateKey; set
            {
                templateKey = value;
                // Builds the section key from ParentName and Name, so both must be set before this
                // setter runs.
                session.SetAttribute("template_key", templateKey, "slot_"+ ParentName + "_" + Name);
            }
        }
        private string displayName;
        public string DisplayName { get => displayName; set
            {
                displayName = value;
                session.SetAttribute("display_name", displayName, "slot_" + ParentName + "_" + Name);
            }
        }

        public string ParentName { get; set; }
        public string Name { get; set; }
        public string SavePrefix
        {
            get
            {
                // Gives the key prefix "slot_<ParentName>_<Name>_isodata_" for the iso data
                // entries. It is computed on each read, so it follows later renames.
                return "slot_" + ParentName + "_" + Name + "_isodata_";
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so session is available when the
        /// constructor calls the setters.
        /// </summary>
        SessionHandler session = SessionHandler.GetSessionHandler();

        public Slot(string name, string parentName)
        {
            // Name and ParentName are assigned first because the TemplateKey and DisplayName
            // setters below use them to build the session section.
            this.Name = name;
            this.ParentName = parentName;
            string dn = session.GetAttribute("display_name", "slot_" + ParentName + "_" + this.Name);
            this.TemplateKey =  session.GetAttribute("template_key", "slot_" + ParentName + "_" + this.Name);
            // For example, name "a1" with no stored display name gives "A1", and that value is
            // then written to the session.
            this.DisplayName = (string.IsNullOrEmpty(dn))? name.ToUpper() : dn;

            this.IsoDataList = new ObservableCollection<IsoMonitorData>();
        }
    }
}

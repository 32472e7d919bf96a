/*
 * Object model for the shortcut mapping XML: shorcut_mappings holds the list of shortcut_map
 * elements, and shorcut_map holds one entry's attributes as strings, ints and bools. After
 * XmlSerializer fills the list, Init writes default bank and button-process names and replaces
 * entries carrying an index_range with one copy per index in the range, so the lookups then match
 * on single indexes. Typed views such as GetBank and GetLayoutMode parse the string attributes
 * into enums on each read, falling back to a None-style default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using Components.UI.Controls;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{

    /// <summary>
    /// This is the root element; each repeated shortcut_map child element becomes one shorcut_map
    /// in the list.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class shorcut_mappings
    {

        private List<shorcut_map> shortcut_mapField;

        [System.Xml.Serialization.XmlElementAttribute("shortcut_map")]
        public List<shorcut_map> shortcut_map
        {
            get
            {
                return this.shortcut_mapField;
            }
            set
            {
                this.shortcut_mapField = value;
            }
        }

        /// <summary>
        /// Returns a new list of the entries whose shortcut attribute equals the argument under
        /// ControlsHelper.FastEquals; the list is empty when nothing matches.
        /// </summary>
        public List<shorcut_map> GetShortCutMapsByShortcut(String Shortcut)
        {
            return shortcut_map.Where(shortcut => ControlsHelper.FastEquals(shortcut.shortcut, Shortcut)).ToList();
        }

        /// <summary>
        /// Returns the first entry with the given mode, type and index whose double_punch attribute
        /// was present in the XML (XmlSerializer then sets double_punchSpecified), or null. The
        /// attribute's own true or false value is not checked.
        /// </summary>
        public shorcut_map GetDblPunchedShortCutMapsByModeTypeIndex(String mode, String type, int index)
        {
            return shortcut_map.Where(shortcut => ControlsHelper.FastEquals(shortcut.mode, mode, true) &&
            ControlsHelper.FastEquals(shortcut.type, type, true) &&
            shortcut.index == index &&
            shortcut.double_punchSpecified).FirstOrDefault();
        }


        /// <summary>
        /// Runs once after deserialisation. Until it runs, ranged entries keep index -1 unless the
        /// XML gave one, so GetKeyData misses them. A second run finds no index_range left and only
        /// reapplies the defaults.
        /// </summary>
        public void Init()
        {
            // Expanded copies are gathered aside because changing shortcut_mapField while the
            // foreach walks it would throw.
            List<shorcut_map> IndexRangedShortcuts = new List<shorcut_map>();
            foreach (shorcut_map maps in shortcut_mapField)
            {
                // Defaults are written into the originals before cloning, so every expanded copy
                // inherits them; bank is defaulted when null or empty, btnprocess only when null.
                if (string.IsNullOrEmpty(maps.bank))
                    maps.bank = Enum.GetName(typeof(NxGenCS.Bank), NxGenCS.Bank.BankNone);
                if (maps.btnprocess == null)
                    maps.btnprocess = Enum.GetName(typeof(NxGenCS.BtnProcess), NxGenCS.BtnProcess.ProcessBeginningBtnPress);
                // Ranges take the form "start,end", with spaces removed; only the first two parts
                // are read. An entry with no comma or an unparsable bound gives no copies but is
                // still removed below.
                if (!String.IsNullOrEmpty(maps.index_range) && maps.index_range.Contains(","))
                {
                    String[] indexrange = maps.index_range.Replace(" ", String.Empty).Split(',');
                    int startIndex, endIndex;
                    if (int.TryParse(indexrange[0], out startIndex) && int.TryParse(indexrange[1], out endIndex))
                    {
                        // For example, "3,5" gives Range(3, 3), which makes three copies with
                        // index 3, 4 and 5, each with index_range cleared.
                        if (startIndex < endIndex)
                        {
                            foreach (int indexRealValue in Enumerable.Range(startIndex, endIndex - startIndex + 1))
                            {
                                shorcut_map NewXEShortcutMap = maps.CloneMe();
                                NewXEShortcutMap.index_range = String.Empty;
                                NewXEShortcutMap.index = indexRealValue;
                                IndexRangedShortcuts.Add(NewXEShortcutMap);
                            }
                            continue;
                        }
                        else
                        {
                            // Reversed or equal bounds cover the same span counted from the
                            // smaller one: "5,3" also gives 3, 4 and 5, and "4,4" gives one copy
                            // with index 4.
                            foreach (int indexRealValue in Enumerable.Range(endIndex, startIndex - endIndex + 1))
                            {
                                shorcut_map NewXEShortcutMap = maps.CloneMe();
                                NewXEShortcutMap.index_range = String.Empty;
                                NewXEShortcutMap.index = indexRealValue;
                                IndexRangedShortcuts.Add(NewXEShortcutMap);
                            }
                        }
                    }
                }
            }

            // Drops every original that had a range, whether or not it expanded; the copies are
            // appended only afterwards, at the end of the list.
            shortcut_mapField.RemoveAll(map => !String.IsNullOrEmpty(map.index_range));

            shortcut_mapField.AddRange(IndexRangedShortcuts);

        }

        /// <summary>
        /// Returns the first entry, or null, whose index, parsed mode and parsed type equal the
        /// arguments, whose double_punch equals IsDoublePunch, and whose parsed bank contains every
        /// bit of bank. Because the test is (bank &amp; map.GetBank) == bank, a map whose bank
        /// combines several flags matches a query for any one of them.
        /// </summary>
        public shorcut_map GetKeyData(int keyIndex, NxGenCS.SurfaceModes layoutmode, NxGenCS.HWType hwtype, NxGenCS.Bank bank, bool IsDoublePunch = false)
        {
            return shortcut_mapField.Find(map =>
            map.index == keyIndex &&
            map.GetLayoutMode == layoutmode &&
            map.GetHWType == hwtype &&
            (bank & map.GetBank) == bank &&
            map.double_punch == IsDoublePunch);
        }

    }

    /// <summary>
    /// One mapping entry, with every property an XML attribute. Each *Specified flag is not written
    /// as an attribute itself; it tells whether the matching attribute was present.
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class shorcut_map
    {

        private string modeField;

        private string typeField;

        /// <summary>
        /// This is -1 when the XML gives no index, and ranged entries keep that value until Init
        /// expands them.
        /// </summary>
        private int indexField = -1;

        private bool indexFieldSpecified;

        private string shortcutField;

        private string index_rangeField;

        private string suffix_shorcutField;

        private string bankField;

        private string btnprocessField;

        private bool index_zero_baseField;

        private bool index_zero_baseFieldSpecified;

        private string shortcut_valueField;

        private string shortcut_typeField;

        private bool double_punchField;

        private bool double_punchFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string mode
        {
            get
            {
                return this.modeField;
            }
            set
            {
                this.modeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public Int32 index
        {
            get
            {
                return this.indexField;
            }
            set
            {
                this.indexField = value;
            }
        }

        /// <summary>
        /// Under XmlSerializer's Specified convention, this turns true when the index attribute is
        /// read; while it is false, index is left out when writing.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool indexSpecified
        {
            get
            {
                return this.indexFieldSpecified;
            }
            set
            {
                this.indexFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string shortcut
        {
            get
            {
                return this.shortcutField;
            }
            set
            {
                this.shortcutField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string index_range
        {
            get
            {
                return this.index_rangeField;
            }
            set
            {
                this.index_rangeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string suffix_shortcut
        {
            get
            {
                return this.suffix_shorcutField;
            }
            set
            {
                this.suffix_shorcutField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string bank
        {
            get
            {
                return this.bankField;
            }
            set
            {
                this.bankField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string btnprocess
        {
            get
            {
                return this.btnprocessField;
            }
            set
            {
                this.btnprocessField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool index_zero_base
        {
            get
            {
                return this.index_zero_baseField;
            }
            set
            {
                this.index_zero_baseField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool index_zero_baseSpecified
        {
            get
            {
                return this.index_zero_baseFieldSpecified;
            }
            set
            {
                this.index_zero_baseFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string shortcut_value
        {
            get
            {
                return this.shortcut_valueField;
            }
            set
            {
                this.shortcut_valueField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string shortcut_type
        {
            get
            {
                return this.shortcut_typeField;
            }
            set
            {
                this.shortcut_typeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool double_punch
        {
            get
            {
                return this.double_punchField;
            }
            set
            {
                this.double_punchField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool double_punchSpecified
        {
            get
            {
                return this.double_punchFieldSpecified;
            }
            set
            {
                this.double_punchFieldSpecified = value;
            }
        }

        #region Xe specific methods

        /// <summary>
        /// Makes a shallow copy. Every field is a string, int or bool, so changes to a copy never
        /// reach the original, which Init relies on when it sets each copy's index.
        /// </summary>
        public shorcut_map CloneMe()
        {
            return (shorcut_map)this.MemberwiseClone();
        }

        /// <summary>
        /// Parses bank on every read, ignoring case. Enum.TryParse also accepts a number or
        /// comma-separated names, and null or unknown text gives BankNone.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public NxGenCS.Bank GetBank
        {
            get
            {
                NxGenCS.Bank defbank;
                if (Enum.TryParse(this.bank, true, out defbank))
                {
                    return defbank;
                }
                return NxGenCS.Bank.BankNone;
            }
        }

        /// <summary>
        /// Follows the same pattern for btnprocess and defaults to ProcessBeginningBtnPress, the
        /// value Init also writes when the attribute is missing.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public NxGenCS.BtnProcess ButtonProcess
        {
            get
            {
                NxGenCS.BtnProcess defbank;
                if (Enum.TryParse(this.btnprocess, true, out defbank))
                {
                    return defbank;
                }
                return NxGenCS.BtnProcess.ProcessBeginningBtnPress;
            }
        }

        /// <summary>
        /// Reads shortcut_type into AbstractShorcutMappings.ShortcutType; an absent or unknown
        /// value gives None.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public AbstractShorcutMappings.ShortcutType GetShortcutType
        {
            get
            {
                AbstractShorcutMappings.ShortcutType deftype;
                if (Enum.TryParse(this.shortcut_type, true, out deftype))
                {
                    return deftype;
                }
                return AbstractShorcutMappings.ShortcutType.None;
            }
        }


        /// <summary>
        /// Parsed from the type attribute; unparsable text gives HWType.None, which GetKeyData then
        /// compares like any other value.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public NxGenCS.HWType GetHWType
        {
            get
            {
                NxGenCS.HWType defbank;
                if (Enum.TryParse(this.type, true, out defbank))
                {
                    return defbank;
                }
                return NxGenCS.HWType.None;
            }
        }

        /// <summary>
        /// Parsed from the mode attribute with the same fallback, to SurfaceModes.None.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public NxGenCS.SurfaceModes GetLayoutMode
        {
            get
            {
                NxGenCS.SurfaceModes layoutmode;
                if (Enum.TryParse(this.mode, true, out layoutmode))
                {
                    return layoutmode;
                }
                return NxGenCS.SurfaceModes.None;
            }
        }
        #endregion
    }
}

/*
 * Maps a surface_config XML document onto objects through XmlSerializer. The root holds a list of
 * switch entries, each describing one control by stripe row, index, type, grouping and optional
 * ranges. After deserialization, Init numbers each entry within its group_scope and group, per
 * stripe row, into InternalIndex. The lookups then find entries by index and hardware type, or by
 * grouping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class surface_config {
    
    /// <summary>
    /// Init and every lookup read this list directly, so it must be set before they are called.
    /// </summary>
    private  List< SurfaceConfigEntry> switchField;

    [System.Xml.Serialization.XmlElementAttribute("switch")]
    public  List< SurfaceConfigEntry> @switch {
        get {
            return this.switchField;
        }
        set {
            this.switchField = value;
        }
    }

    //This function is needed mainly for XML deserialization
    public void Init()
    {
        //Setup the Internal Indexes for our User defined Mappings
        var GroupScopedItems = new Dictionary<string, List<int>>();


        // Collects the distinct group_scope values, then for each one numbers its entries per
        // stripe row from 0 in list order. Example: entries A (row 1), B (row 1) and C (row 2) in
        // one scope become A 0, B 1, C 0.
        foreach (var entry in switchField)
        {
            if (!string.IsNullOrEmpty(entry.group_scope))
                if (GroupScopedItems.ContainsKey(entry.group_scope))
                    GroupScopedItems[entry.group_scope].Add(entry.index);
                else
                    GroupScopedItems.Add(entry.group_scope, new List<int>() { entry.index });
        }

        // go through groups
        foreach (KeyValuePair<string, List<int>> buttonGroup in (GroupScopedItems))
        {
            // go through stripe rows
            foreach (var stripe in GetSurfConfigEntriesByGroupScope(buttonGroup.Key).GroupBy(a => a.striperow))
            {
                // rebase indexes
                foreach (var rebased_item in stripe.Select((x, i) => new { entry = x, internal_index = i }))
                {
                    // An entry in several sets keeps the last value written.
                    rebased_item.entry.InternalIndex = rebased_item.internal_index;
                }
            }
        }

        // The group pass runs after the scope pass, so an entry with both group and group_scope
        // ends with its index within the group.
        var ButtonsWithGrp = new Dictionary<string, List<int>>();

        foreach (var entry in switchField)
        {
            if (!string.IsNullOrEmpty(entry.group))
                if (ButtonsWithGrp.ContainsKey(entry.group))
                    ButtonsWithGrp[entry.group].Add(entry.index);
                else
                    ButtonsWithGrp.Add(entry.group, new List<int>() { entry.index });
        }

        // go through groups
        foreach (KeyValuePair<string, List<int>> buttonGroup in (ButtonsWithGrp))
        {
            // go through stripe rows
            foreach (var stripe in GetSurfConfigEntriesByGroup(buttonGroup.Key).GroupBy(a => a.striperow))
            {
                // rebase indexes
                foreach (var rebased_item in stripe.Select((x, i) => new { entry = x, internal_index = i }))
                {
                    // Entries with neither group nor group_scope are not touched and keep their
                    // current InternalIndex, which is 0 on a new object.
                    rebased_item.entry.InternalIndex = rebased_item.internal_index;
                }
            }
        }
    }

    /// <summary>
    /// Returns the first entry with that index and hardware type, or null; entries whose type does
    /// not parse count as HWType.None.
    /// </summary>
    public SurfaceConfigEntry GetSurfEntry(int Index, NxGenCS.HWType type)
    {
        return switchField.Find(entry => (entry.index == Index && entry.GetHWType == type));
    }

    public List<SurfaceConfigEntry> GetSurfConfigEntriesByGroupScope(string GrpScp)
    {
        // Uses string equality, so passing null matches entries with no group_scope.
        return switchField.Where(entry => entry.group_scope == GrpScp).ToList();
    }

    public List<SurfaceConfigEntry> GetSurfConfigEntriesByGroup(string Grp)
    {
        // Same as the scope lookup, on the group attribute; null matches entries with no group.
        return switchField.Where(entry => entry.group == Grp).ToList();
    }
}

/// <summary>
/// One switch element. Each attributed property maps to an XML attribute of the same name, and an
/// absent attribute leaves numbers at 0, strings null and bools false.
/// </summary>
[System.SerializableAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class SurfaceConfigEntry {
    
    private int striperowField;
    
    private int indexField;
    
    private string typeField;
    
    private string nameField;
    
    private string group_scopeField;
    
    private float minField;
    
    /// <summary>
    /// The min, max, delta and deadzone Specified flags follow XmlSerializer's convention: they
    /// record whether the attribute was present, and when one is false its value is not written on
    /// serialization.
    /// </summary>
    private bool minFieldSpecified;
    
    private float maxField;
    
    private bool maxFieldSpecified;
    
    private string groupField;
    
    private double deltaField;
    
    private bool deltaFieldSpecified;
    
    private string double_punchField;
    
    private float deadzoneField;
    
    private bool deadzoneFieldSpecified;

    private bool ignore_btn_colourField;
    
    private bool long_press_enabledField;
    
    /// <summary>
    /// Backs pulse only; it is not read from or written to XML.
    /// </summary>
    private bool pulseFieldSpecified;

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int striperow {
        get {
            return this.striperowField;
        }
        set {
            this.striperowField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int index {
        get {
            return this.indexField;
        }
        set {
            this.indexField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string type {
        get {
            return this.typeField;
        }
        set {
            this.typeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string group_scope {
        get {
            return this.group_scopeField;
        }
        set {
            this.group_scopeField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float min {
        get {
            return this.minField;
        }
        set {
            this.minField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool minSpecified {
        get {
            return this.minFieldSpecified;
        }
        set {
            this.minFieldSpecified = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float max {
        get {
            return this.maxField;
        }
        set {
            this.maxField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool maxSpecified {
        get {
            return this.maxFieldSpecified;
        }
        set {
            this.maxFieldSpecified = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string group {
        get {
            return this.groupField;
        }
        set {
            this.groupField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public double delta {
        get {
            return this.deltaField;
        }
        set {
            this.deltaField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool deltaSpecified {
        get {
            return this.deltaFieldSpecified;
        }
        set {
            this.deltaFieldSpecified = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string double_punch {
        get {
            return this.double_punchField;
        }
        set {
            this.double_punchField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public float deadzone {
        get {
            return this.deadzoneField;
        }
        set {
            this.deadzoneField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool deadzoneSpecified {
        get {
            return this.deadzoneFieldSpecified;
        }
        set {
            this.deadzoneFieldSpecified = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public NxGenCS.HWType GetHWType {
        get 
        {
            NxGenCS.HWType hwtype;

            // The parse ignores case. A numeric string also parses, even to a value the enum does
            // not name, while a null or unknown name gives None.
            if (Enum.TryParse(type, true, out hwtype))
                return hwtype;

            return NxGenCS.HWType.None;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public bool ignore_btn_colour {
        get {
            return this.ignore_btn_colourField;
        }
        set {
            this.ignore_btn_colourField = value;
        }
    }
    
    /// <summary>
    /// Not serialized; Init assigns it, counting from 0 within each stripe row of a group or
    /// group_scope.
    /// </summary>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public int InternalIndex
    {
        get; set;
    }

    [System.Xml.Serialization.XmlAttributeAttribute()]
    public bool long_press_enabled {
        get {
            return this.long_press_enabledField;
        }
        set {
            this.long_press_enabledField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool pulse {
        get {
            return this.pulseFieldSpecified;
        }
        set {
            this.pulseFieldSpecified = value;
        }
    }
}
}

/*
 * Holds the state of a lighting configuration dialog: a list of modes, the string choices or
 * colour lists for the selected mode, and flags telling the view which option panel to show.
 * Choosing a mode through SelectedMode clears all four panel flags, restores the mode's saved
 * option values or its default colour indexes, and then turns on the one matching panel. Each
 * option setter reports its new value through LEDOptionChanged as a name and string pair, and
 * LEDModeChanged follows once all of the mode's options are applied. Bindings learn of changes
 * through PropertyChanged.
 */
using System.ComponentModel;
using Framework.UI;
using static Modules.UI.LEDControl;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Linq;
using Framework.UI.Localization;

namespace Modules.UI
{
    public class LightingConfigDialogModel : DialogModel, INotifyPropertyChanged
    {
        /// <summary>
        /// At most one of the four panel flags is true after a mode is selected; all four stay
        /// false for a mode without options or with an unknown option type.
        /// </summary>
        private bool _stringOptVis = false;
        private bool _oneColVis = false;
        private bool _twoColVis = false;
        private bool _fourColVis = false;
        private bool _haveOPt = false;
        private string _description;
        private ModeItem _selectedMode;
        private string _selectedString;
        private ColorItem _selectedColor1;
        private ColorItem _selectedColor2A;
        private ColorItem _selectedColor2B;
        private ColorItem _selectedColor4A;
        private ColorItem _selectedColor4B;
        private ColorItem _selectedColor4C;
        private ColorItem _selectedColor4D;

        public List<ModeItem> LightingModes {get;set;}
        public List<string> StringOptions {get;set;}
        /// <summary>
        /// ColorSet1 keeps the given colour names, while ColorSet2 to ColorSet4 hold the same
        /// colours under one localized label each, so all four lists have the same length and order
        /// and one index from a mode's defaultColors picks the same colour in each list.
        /// </summary>
        public List<ColorItem> ColorSet1 {get;set;}
        public List<ColorItem> ColorSet2 {get;set;}
        public List<ColorItem> ColorSet3 {get;set;}
        public List<ColorItem> ColorSet4 {get;set;}

        #region Event

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Carries no data, so handlers read SelectedMode and the option properties, which are
        /// already set when it fires.
        /// </summary>
        public event EventHandler LEDModeChanged;

        /// <summary>
        /// Reports one option at a time, with the option name, its value as a string, and whether
        /// the value differs from the previous one.
        /// </summary>
        public event EventHandler<OptionChangedEventArgs> LEDOptionChanged;

        #endregion
        
        
        #region Constructor
        
        /// <summary>
        /// _modes must hold at least one item, because the first mode is selected once the
        /// string options and colour sets exist.
        /// </summary>
        public LightingConfigDialogModel(List<ModeItem> _modes, List<ColorItem> _colors) {    
            //set ledModes
            LightingModes = _modes;

            // These labels replace every item name in the second, third and fourth colour lists,
            // so each list shows a single label for all its colours.
            string color2 = LocalizedString.GetStringResource("Color2");
            string color3 = LocalizedString.GetStringResource("Color3");
            string color4 = LocalizedString.GetStringResource("Color4");

            StringOptions = new List<string>();
            // Each list gets new ColorItem objects, so the selected colours handed out later are
            // never the caller's own items; a null _colors throws here.
            ColorSet1 = _colors.Select(xItem => new ColorItem(xItem.Color,xItem.Name)).ToList();
            ColorSet2 = _colors.Select(xItem => new ColorItem(xItem.Color,color2)).ToList();
            ColorSet3 = _colors.Select(xItem => new ColorItem(xItem.Color,color3)).ToList();
            ColorSet4 = _colors.Select(xItem => new ColorItem(xItem.Color,color4)).ToList();
            // This must stay last: the SelectedMode setter reads StringOptions and the colour
            // lists, which are only filled above. An empty _modes throws
            // ArgumentOutOfRangeException. No handlers can be attached yet, so this first
            // selection raises no events outside the object.
            SelectedMode = LightingModes[0];
        }
        #endregion

        #region Properties
        
        /// <summary>
        /// Raises PropertyChanged only when the value really changes, so the repeated resets to
        /// false in SelectedMode stay silent for flags that were already false; the other flag
        /// properties and Description work the same way.
        /// </summary>
        public bool StringOptVis {
            get{
                return _stringOptVis;
            }
            set{
                if(_stringOptVis != value) {
                    _stringOptVis = value;
                    if (PropertyChanged != null) {
                        PropertyChanged(this,new PropertyChangedEventArgs("StringOptVis"));
                    }
                }
            }
        }
        public bool OneColVis {
            get{
                return _oneColVis;
            }
            set{
                if(_oneColVis != value) {
                    _oneColVis = value;
                    if (PropertyChanged != null) {
                        PropertyChanged(this,new PropertyChangedEventArgs("OneColVis"));
                    }
                }
            }
        }
        public bool TwoColVis {
            get{
                return _twoColVis;
            }
            set{
                if(_twoColVis != value) {
                    _twoColVis = value;
                    if (PropertyChanged != null) {
                        PropertyChanged(this,new PropertyChangedEventArgs("TwoColVis"));
                    }
                }
            }
        }
        public bool FourColVis {
            get{
                return _fourColVis;
            }
            set{
                if(_fourColVis != value) {
                    _fourColVis = value;
                    if (PropertyChanged != null) {
                        PropertyChanged(this,new PropertyChangedEventArgs("FourColVis"));
                    }
                }
            }
        }

        public bool HaveOpt {
            get{
                return _haveOPt;
            }
            set{
                if(_haveOPt != value) {
                    _haveOPt = value;
                    if (PropertyChanged != null) {
                        PropertyChanged(this,new PropertyChangedEventArgs("HaveOpt"));
                    }
                }
            }
        }
         
        
        public string Description {
            get{
                return _description;
            }
            set{
                if(_description != value) {
                    _description = value;
                    if (PropertyChanged != null) {
                        PropertyChanged(this,new PropertyChangedEventArgs("Description"));
                    }
                }
            }
        }
        public ModeItem SelectedMode {
            get{return _selectedMode;}
            set{
                // Selecting the mode that is already selected does nothing, so its saved options
                // are not reapplied and LEDModeChanged is not raised again.
                if(_selectedMode != value) {
                    _selectedMode = value;

                    this.Description = _selectedMode.Description;
                    // All panels are hidden first, so switching, for example, from a two-colour
                    // mode to a string mode never leaves both panels visible.
                    StringOptVis = false;
                    OneColVis = false;
                    TwoColVis = false;
                    FourColVis = false;
                    // HaveOpt is true for every option type except OT_None, including types that
                    // reach the default branch.
                    this.HaveOpt = _selectedMode.optionType != OptionType.OT_None;
                    switch (_selectedMode.optionType)
                    {
                        case OptionType.OT_None:
                            break;
                        case OptionType.OT_String:
                            // StringOptions is an auto property, so the change notification below
                            // is raised by hand for the view to reload the list.
                            this.StringOptions = _selectedMode.optionNames;

                            if (PropertyChanged != null) {
                                PropertyChanged(this,new PropertyChangedEventArgs("StringOptions"));
                            }
                            // With saved options but no SelectedString attribute, SelectedString
                            // keeps whatever it held before; only when options is null does it
                            // fall back to the first name, which throws if optionNames is empty.
                            if (_selectedMode.options != null)
                            {
                                if (_selectedMode.options.HasAttribute("SelectedString"))
                                    SelectedString = _selectedMode.options.Attribute("SelectedString").Value;
                            }
                            else
                                SelectedString = StringOptions[0];
                            StringOptVis = true;
                            break;
                        case OptionType.OT_OneColor:
                            // Saved options win over defaults; without options, or without the
                            // attribute, the colour at index defaultColors[0] is used, so a
                            // default index of 2 selects the third item of ColorSet1.
                            if (_selectedMode.options != null) {
                                if (_selectedMode.options.HasAttribute("SelectedColor1"))
                                {
                                    // The saved string is compared with each item's
                                    // Color.ToString(), the same form the setters send through
                                    // LEDOptionChanged; if no item matches, SelectedColor1 keeps
                                    // its earlier value and no option event is raised.
                                    foreach(var item in ColorSet1){
                                        if(item.Color.ToString() == _selectedMode.options.Attribute("SelectedColor1").Value)
                                        {
                                            SelectedColor1 = item;
                                            break;
                                        }
                                    }
                                }
                                else
                                    SelectedColor1 = ColorSet1[_selectedMode.defaultColors[0]] ;
                            }
                            else
                                SelectedColor1 = ColorSet1[_selectedMode.defaultColors[0]] ;
                            OneColVis = true;
                            break;
                        case OptionType.OT_TwoColor:
                        {
                            if (_selectedMode.options != null) {
                                // Colour A is looked up in ColorSet1 and colour B in ColorSet2,
                                // and each attribute is checked on its own, so a saved A can be
                                // combined with a default B.
                                if (_selectedMode.options.HasAttribute("SelectedColor2A"))
                                {
                                    foreach(var item in ColorSet1){
                                        if(item.Color.ToString() == _selectedMode.options.Attribute("SelectedColor2A").Value)
                                        {
                                            SelectedColor2A = item;
                                            break;
                                        }
                                    }
                                }
                                else
                                    SelectedColor2A = ColorSet1[_selectedMode.defaultColors[0]] ;
                            
                                if (_selectedMode.options.HasAttribute("SelectedColor2B"))
                                {
                                    foreach(var item in ColorSet2){
                                        if(item.Color.ToString() == _selectedMode.options.Attribute("SelectedColor2B").Value)
                                        {
                                            SelectedColor2B = item;
                                            break;
                                        }
                                    }
                                }
                                else
                                    SelectedColor2B = ColorSet2[_selectedMode.defaultColors[1]] ;
                            }
                            else
                            {
                                // Defaults need at least two entries in defaultColors, and each
                                // index must lie within the colour lists.
                                SelectedColor2A = ColorSet1[_selectedMode.defaultColors[0]] ;
                                SelectedColor2B = ColorSet2[_selectedMode.defaultColors[1]] ;
                            }
                            TwoColVis = true;
                            break;
                        }
                        case OptionType.OT_FourColor:
                        {
                            if (_selectedMode.options != null) {
                                // The four colours A to D map in order to ColorSet1 to ColorSet4
                                // and to defaultColors[0] to defaultColors[3], so a four-colour
                                // mode needs four default indexes.
                                if (_selectedMode.options.HasAttribute("SelectedColor4A"))
                                {
                                    foreach(var item in ColorSet1){
                                        if(item.Color.ToString() == _selectedMode.options.Attribute("SelectedColor4A").Value)
                                        {
                                            SelectedColor4A = item;
                                            break;
                                        }
                                    }
                                }
                                else
                                    SelectedColor4A = ColorSet1[_selectedMode.defaultColors[0]] ;
                            
                                if (_selectedMode.options.HasAttribute("SelectedColor4B"))
                                {
                                    foreach(var item in ColorSet2){
                                        if(item.Color.ToString() == _selectedMode.options.Attribute("SelectedColor4B").Value)
                                        {
                                            SelectedColor4B = item;
                                            break;
                                        }
                                    }
                                }
                                else
                                    SelectedColor4B = ColorSet2[_selectedMode.defaultColors[1]] ;
                                
                                if (_selectedMode.options.HasAttribute("SelectedColor4C"))
                                {
                                    foreach(var item in ColorSet3){
                                        if(item.Color.ToString() == _selectedMode.options.Attribute("SelectedColor4C").Value)
                                        {
                                            SelectedColor4C = item;
                                            break;
                                        }
                                    }
                                }
                                else
                                    SelectedColor4C = ColorSet3[_selectedMode.defaultColors[2]] ;
                                
                                if (_selectedMode.options.HasAttribute("SelectedColor4D"))
                                {
                                    foreach(var item in ColorSet4){
                                        if(item.Color.ToString() == _selectedMode.options.Attribute("SelectedColor4D").Value)
                                        {
                                            SelectedColor4D = item;
                                            break;
                                        }
                                    }
                                }
                                else
                                    SelectedColor4D = ColorSet4[_selectedMode.defaultColors[3]] ;
                            }
                            else
                            {
                                SelectedColor4A = ColorSet1[_selectedMode.defaultColors[0]] ;
                                SelectedColor4B = ColorSet2[_selectedMode.defaultColors[1]] ;
                                SelectedColor4C = ColorSet3[_selectedMode.defaultColors[2]] ;
                                SelectedColor4D = ColorSet4[_selectedMode.defaultColors[3]] ;
                            }
                            // The panel is shown only after all four colours are set, so the view
                            // never shows this panel with colours left from an earlier mode before
                            // they are replaced.
                            FourColVis = true;
                            break;
                        }
                        default:
                            break;
                    }

                    // By this point every option setter for the new mode has already raised
                    // LEDOptionChanged, so handlers of this event see a complete option set.
                    if (LEDModeChanged != null) {
                        LEDModeChanged(this,EventArgs.Empty);
                    }
                }
            }
        }
        
        public string SelectedString {
            get{return _selectedString;}
            set{
                // Unlike the panel flags, PropertyChanged is raised on every assignment;
                // needUserDefinedUpdate only tells LEDOptionChanged handlers whether the string
                // actually changed.
                bool needUserDefinedUpdate = _selectedString != value;
                _selectedString = value;
                PropertyChanged?.Invoke(this,new PropertyChangedEventArgs("SelectedString"));
                // A null or empty string is stored and announced to bindings but never reported as
                // an option change.
                if (!string.IsNullOrEmpty(_selectedString))
                    LEDOptionChanged?.Invoke(this,new OptionChangedEventArgs("SelectedString", value, needUserDefinedUpdate));
            }
        }
        public ColorItem SelectedColor1 {
            get{return _selectedColor1;}
            set{
                // The colour setters raise both events even when the same item is set again, in
                // which case Update is false; a null value throws, since its Color is read.
                bool needUserDefinedUpdate = _selectedColor1 != value;
                _selectedColor1 = value;
                this.PropertyChanged?.Invoke(this,new PropertyChangedEventArgs("SelectedColor1"));
                // The string form sent here is the same one SelectedMode compares against saved
                // attributes, so a value a handler stores can be matched on a later mode
                // selection.
                string val = value.Color.ToString();
                LEDOptionChanged?.Invoke(this,new OptionChangedEventArgs("SelectedColor1", val, needUserDefinedUpdate));
            }
        }
        public ColorItem SelectedColor2A {
            get{return _selectedColor2A;}
            set{
                bool needUserDefinedUpdate = _selectedColor2A != value;
                _selectedColor2A = value;
                
                PropertyChanged?.Invoke(this,new PropertyChangedEventArgs("SelectedColor2A"));
                string val = value.Color.ToString();
                LEDOptionChanged?.Invoke(this,new OptionChangedEventArgs("SelectedColor2A", val, needUserDefinedUpdate));
            }
        }
        public ColorItem SelectedColor2B {
            get{return _selectedColor2B;}
            set{
                // Each colour reports under its own option name, so handlers can tell the pickers
                // of a mode apart even though the lists hold the same colours.
                bool needUserDefinedUpdate = _selectedColor2B != value;
                _selectedColor2B = value;
                PropertyChanged?.Invoke(this,new PropertyChangedEventArgs("SelectedColor2B"));
                string val = value.Color.ToString();
                LEDOptionChanged?.Invoke(this,new OptionChangedEventArgs("SelectedColor2B", val, needUserDefinedUpdate));
            }
        }
        
        public ColorItem SelectedColor4A {
            get{return _selectedColor4A;}
            set{
                bool needUserDefinedUpdate = _selectedColor4A != value;
                _selectedColor4A = value;
                PropertyChanged?.Invoke(this,new PropertyChangedEventArgs("SelectedColor4A"));
                // For four-colour modes, SelectedMode sets A to D in order, so handlers receive
                // four option events before LEDModeChanged.
                string val = value.Color.ToString();
                LEDOptionChanged?.Invoke(this,new OptionChangedEventArgs("SelectedColor4A", val, needUserDefinedUpdate));
            }
        }
        public ColorItem SelectedColor4B{
            get{return _selectedColor4B;}
            set{
                bool needUserDefinedUpdate = _selectedColor4B != value;
                _selectedColor4B = value;
                PropertyChanged?.Invoke(this,new PropertyChangedEventArgs("SelectedColor4B"));
                string val = value.Color.ToString();
                LEDOptionChanged?.Invoke(this,new OptionChangedEventArgs("SelectedColor4B", val, needUserDefinedUpdate));
            }
        }
        public ColorItem SelectedColor4C {
            get{return _selectedColor4C;}
            set{
                bool needUserDefinedUpdate = _selectedColor4C != value;
                _selectedColor4C = value;
                PropertyChanged?.Invoke(this,new PropertyChangedEventArgs("SelectedColor4C"));
                string val = value.Color.ToString();
                LEDOptionChanged?.Invoke(this,new OptionChangedEventArgs("SelectedColor4C", val, needUserDefinedUpdate));
            }
        }
        public ColorItem SelectedColor4D {
            get{return _selectedColor4D;}
            set{
                bool needUserDefinedUpdate = _selectedColor4D != value;
                _selectedColor4D = value;
                PropertyChanged?.Invoke(this,new PropertyChangedEventArgs("SelectedColor4D"));
                string val = value.Color.ToString();
                LEDOptionChanged?.Invoke(this,new OptionChangedEventArgs("SelectedColor4D", val, needUserDefinedUpdate));
            }
        }
        
        #endregion

        public override object Clone()
        {
            // The copy shares the same mode list and rebuilds its colour lists from ColorSet1,
            // which still holds the given names; its constructor selects the first mode again, so
            // the copy does not keep this model's current selection.
            return new LightingConfigDialogModel(LightingModes, ColorSet1);
        }
    }

    /// <summary>
    /// Sent with LEDOptionChanged; Name is the property name, such as SelectedColor2B, and Value is
    /// the option's string form.
    /// </summary>
    public class OptionChangedEventArgs: EventArgs
    {
        public string Value {get;set;}
        public string Name{get;set;}
        public bool Update{get;set;}

        /// <summary>
        /// Update defaults to true, so callers that omit it report the option as changed.
        /// </summary>
        public OptionChangedEventArgs (string name, string newValue, bool update = true) {
            this.Value = newValue;
            this.Name = name;
            this.Update = update;
        }
    }
}

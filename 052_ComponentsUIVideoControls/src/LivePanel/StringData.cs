/*
 * Holds the settings of one live-panel button and raises change notifications as they are edited.
 * Brush, font and alignment values are kept out of XML and mirrored into string properties that
 * are saved instead, with each typed setter updating its string twin. OnPropertyChanged is the one
 * path for notifications and also sets DataChanged, but stays silent while Constructing or
 * DeserializingData is true. ResetData walks every property marked IncludeInReset by reflection
 * and puts back its default. It then rebuilds the underline, the slot-numbered labels and the
 * themed backgrounds.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Components.UI.Controls;
using static Components.UI.VideoControls.LivePanel.StringData;
using System.Xml.Serialization;

namespace Components.UI.VideoControls.LivePanel
{
    public class StringData : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts true, so setters run by the constructor and initializers raise no events;
        /// OnPropertyChanged stays silent until something sets this to false.
        /// </summary>
        public bool Constructing {  set; get; } = true;

        /// <summary>
        /// Runs while Constructing is still true, so none of these assignments notify listeners or
        /// set DataChanged.
        /// </summary>
        public StringData() 
        {
            //Create an underline to the button text
            TextUnderline = new TextDecorationCollection();
            TextDecoration td = new TextDecoration();
            td.Location = TextDecorationLocation.Underline;
            TextUnderline.Add(td);

            // The backing fields are still null in a new object, so both backgrounds take the
            // theme brush; if the resource is missing or is not a Brush, the setter receives null
            // and the saved brush text stays unset.
            if (TButtonOnBackground == null)
            {
                TButtonOnBackground = Application.Current.TryFindResource("UIButtonBrush") as Brush;  //Get the standard brush from the theme and set as default
            }
            if (TButtonOffBackground == null)
            {
                TButtonOffBackground = Application.Current.TryFindResource("UIButtonBrush") as Brush;  //Get the standard brush from the theme and set as default
            }
        }

        private string _preset;

        /// <summary>
        /// Marked ImportIgnore, so CopyTo leaves the destination's own preset in place.
        /// </summary>
        [ImportIgnore]
        public string Preset
        {
            get { return _preset; }
            set
            {
                _preset = value;
                OnPropertyChanged();
            }
        }

        private int _slot;

        /// <summary>
        /// Also skipped by CopyTo and not reset by ResetData, which reads it to number the labels:
        /// slot 0 gives the label "1".
        /// </summary>
        [ImportIgnore]
        public int Slot
        {
            get { return _slot; }
            set
            {
                _slot = value;
                OnPropertyChanged();
            }
        }

        #region not saved but used when the project is saved and reloaded

        /// <summary>
        /// Kept out of XML and out of CopyTo; the two trigger methods below store the opposite of
        /// the state they fire, and ResetData clears it.
        /// </summary>
        [XmlIgnore]
        [IncludeInReset]
        public bool CurrentCheckedState { get; set; }
        
        /// <summary>
        /// Records the unchecked state first, then fires the on macro through
        /// TheeLivePanelBtnMacros, which has to exist by then.
        /// </summary>
        public void TriggerMacroOn()
        {
            CurrentCheckedState = false;
            TheeLivePanelBtnMacros.TriggerOnEvent();
        }

        /// <summary>
        /// Mirror of TriggerMacroOn: records the checked state, then fires the off macro.
        /// </summary>
        public void TriggerMacroOff()
        {
            CurrentCheckedState = true;
            TheeLivePanelBtnMacros.TriggerOffEvent();
        }

        #endregion

        #region These items can be altered in the UI and need to saved and hence are data items for datagrid

        private bool? _isTwoStateMode;

        /// <summary>
        /// Reads as false when unset; ResetData writes null, so after a reset the getter still
        /// returns false rather than null.
        /// </summary>
        [IncludeInReset]
        public bool? IsTwoStateMode 
        {
            get { return _isTwoStateMode ?? false; }
            set
            {
                _isTwoStateMode = value;
                OnPropertyChanged();
            }
        }

        #region TouchButton  On/Off

        private string _tButtonOnLabel;

        public string TButtonOnLabel
        {
            get { return _tButtonOnLabel; }
            set
            {
                _tButtonOnLabel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// _onBrush holds the text form of the brush, and that text is the part that is saved.
        /// </summary>
        private Brush _tButtonOnBackground;
        private string _onBrush;

        /// <summary>
        /// A null value is stored but leaves OnBrush at its old text and raises no event; a
        /// non-null brush rewrites OnBrush from its ToString, such as the "#AARRGGBB" text of a
        /// solid brush.
        /// </summary>
        [XmlIgnore]
        public Brush TButtonOnBackground
        {
            get { return _tButtonOnBackground ; }
            set
            {
                _tButtonOnBackground = value ;
                if (value != null) 
                { 
                    OnBrush = value.ToString();
                    OnPropertyChanged();
                }
                
            }
        }

        /// <summary>
        /// Used for the saving and reloading TButtonOnBackground
        /// </summary>
        public string OnBrush
        {
            get { return _onBrush; }
            // Plain setter: loading text here raises no event and does not rebuild
            // TButtonOnBackground.
            set { _onBrush = value; }
        }

        private string _tButtonOffLabel;

        public string TButtonOffLabel
        {
            get { return _tButtonOffLabel; }
            set
            {
                _tButtonOffLabel = value;
                OnPropertyChanged();
            }
        }

        private Brush _tButtonOffBackground;
        private string _offBrush;

        /// <summary>
        /// Follows the same rules as TButtonOnBackground, writing OffBrush instead.
        /// </summary>
        [XmlIgnore]
        public Brush TButtonOffBackground
        {
            get { return _tButtonOffBackground; }
            set 
            {
                _tButtonOffBackground = value;
                if (value != null)
                { 
                    OffBrush = value.ToString();
                    OnPropertyChanged();
                }
                
            }
        }


        /// <summary>
        /// Used for the saving and reloading TButtonOffBackground
        /// </summary>
        public string OffBrush
        {
            get { return _offBrush; }
            // As with OnBrush, setting this alone leaves TButtonOffBackground unchanged.
            set { _offBrush = value; }
        }

        #endregion

        #region On and Off Button Events

        /// <summary>
        /// Reads the macro object's selected off event, or "[none]" while there is no macro object.
        /// </summary>
        [IncludeInReset]
        public string OffState
        {
            get { return TheeLivePanelBtnMacros?.SelectedOffEvent ?? "[none]"; }
            set
            {
                if (TheeLivePanelBtnMacros == null)
                {
                    // Any value other than "[none]", null included, creates the macro object;
                    // "[none]" with no object does nothing, and the getter keeps reporting
                    // "[none]".
                    if (value != "[none]")
                    {
                        // The first real selection creates the macro object and raises a change
                        // event, as later changes do.
                        TheeLivePanelBtnMacros = new LivePanelButtonMacros();
                        TheeLivePanelBtnMacros.SelectedOffEvent = value;
                        OnPropertyChanged();
                    }

                }
                else
                {
                    // Once the object exists, every value including "[none]" is passed through and
                    // notified.
                    TheeLivePanelBtnMacros.SelectedOffEvent = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Plain flag with no change event; ResetData clears it.
        /// </summary>
        [IncludeInReset]
        public bool IsMacroOffStateNone { get; set; }


        /// <summary>
        /// Follows the same creation rules as OffState, for SelectedOnEvent.
        /// </summary>
        [IncludeInReset]
        public string OnState
        {
            get { return TheeLivePanelBtnMacros?.SelectedOnEvent  ?? "[none]"; }
            set
            {
                if (TheeLivePanelBtnMacros == null)
                {
                    if (value != "[none]")
                    {
                        TheeLivePanelBtnMacros = new LivePanelButtonMacros();
                        TheeLivePanelBtnMacros.SelectedOnEvent = value;
                        OnPropertyChanged();
                    }

                }
                else
                {
                    TheeLivePanelBtnMacros.SelectedOnEvent = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Counterpart of IsMacroOffStateNone; it also raises no change event.
        /// </summary>
        [IncludeInReset]
        public bool IsMaacroOnStateNone { get; set; }

        #endregion

        /// <summary>
        /// Test to see if the button was already meant to span before merging button sections
        /// </summary>
        [IncludeInReset]
        public bool IsAlreadySpanning { get; set; }

        /// <summary>
        /// Has no setter, so ResetData skips it despite the attribute; the number is parsed from
        /// ColumnSpan by ControlsHelper on every read.
        /// </summary>
        [IncludeInReset]
        public int ColumnSpanInt
        {
            get
            {
                return ControlsHelper.ExtractNumbersAsInt(ColumnSpan);
            }
        }

        /// <summary>
        /// Span text as shown in the UI; the integer forms are derived from it and not stored.
        /// </summary>
        private string _columnSpan = "Width:  1";

        [IncludeInReset("Width:  1")]
        public string ColumnSpan
        {
            get { return _columnSpan; }
            set { _columnSpan = value;OnPropertyChanged(); }
        }

        private string _rowSpan = "Height:  1";
        /// <summary>
        /// Carries no reset attribute, but follows RowSpan, which ResetData does reset.
        /// </summary>
        public int RowSpanInt
        {
            get
            {
                return ControlsHelper.ExtractNumbersAsInt(RowSpan);
            }
        }


        [IncludeInReset("Height:  1")]
        public string RowSpan
        {
            get { return _rowSpan; }
            set
            {
                _rowSpan = value; OnPropertyChanged();

            }
        }

        /// <summary>
        /// Writes the fields directly, so no change event fires and DataChanged is not set; bound
        /// readers of ColumnSpan and RowSpan are not told.
        /// </summary>
        public void ResetColRowSpan()
        {
            _columnSpan ="Width:  1";
            _rowSpan = "Height:  1";
        }

        #region Images

        /// <summary>
        /// The path strings are saved; the ImageSource values are XmlIgnore, and these setters
        /// neither rebuild them from the paths nor update the paths from them.
        /// </summary>
        private string _imageONSourcePath;
        private ImageSource _imageONSource;
        private string _imageOFFSourcePath;
        private ImageSource _imageOFFSource;

        [IncludeInReset]
        public string ImageONSourcePath
        {
            get { return _imageONSourcePath; }
            set
            {
                _imageONSourcePath = value;
                OnPropertyChanged();
            }
        }

        [IncludeInReset]
        [XmlIgnore]
        public ImageSource ImageONSource
        {
            get { return _imageONSource; }
            set
            {
                _imageONSource = value;
                OnPropertyChanged();
            }
        }

        [IncludeInReset]
        public string ImageOFFSourcePath
        {
            get { return _imageOFFSourcePath; }
            set
            {
                _imageOFFSourcePath = value;
                OnPropertyChanged();
            }
        }

        [IncludeInReset]
        [XmlIgnore]
        public ImageSource ImageOFFSource
        {
            get { return _imageOFFSource; }
            set
            {
                _imageOFFSource = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Text Colour

        private Brush _textOnColour;
        /// <summary>
        /// Both default to "#FFFFFFFF", opaque white in ARGB hex, which is used until a brush is
        /// assigned.
        /// </summary>
        private string _textOnColourString = "#FFFFFFFF";
        private Brush _textOffColour;
        private string _textOffColourString = "#FFFFFFFF";

        [IncludeInReset]
        [XmlIgnore]
        public Brush TextONColour
        {
            // With no brush stored, a new brush is parsed from the string on every read; after
            // ResetData sets the brush to null and the string back to "#FFFFFFFF", reads give
            // white again.
            get { return _textOnColour ?? (Brush)(new BrushConverter().ConvertFromString(_textOnColourString)); }
            set
            {
                _textOnColour = value;
                // A null brush clears the field but keeps the string and raises nothing.
                if (value != null)
                {
                    TextONColourString = value.ToString();
                    OnPropertyChanged();
                }

            }

        }

        /// <summary>
        /// Saved form of TextONColour; setting it raises no event, and the getter above uses it
        /// only while no brush is stored.
        /// </summary>
        [IncludeInReset("#FFFFFFFF")]
        public string TextONColourString
        {
            get { return _textOnColourString; }
            set { _textOnColourString = value; }

        }

        [IncludeInReset]
        [XmlIgnore]
        public Brush TextOFFColour
        {
            // Same fallback as TextONColour, parsing TextOFFColourString.
            get { return _textOffColour ?? (Brush)(new BrushConverter().ConvertFromString(_textOffColourString)); }
            set
            {
                _textOffColour = value;
                if (value != null)
                {
                    TextOFFColourString = value.ToString();
                    OnPropertyChanged();
                }

            }

        }

        [IncludeInReset("#FFFFFFFF")]
        public string TextOFFColourString
        {
            get { return _textOffColourString; }
            set { _textOffColourString = value; }
        }
        #endregion

        #region Text Style
        //On Text

        private FontWeight _onFontWeight = FontWeights.Normal;
        /// <summary>
        /// Each typed weight, style and underline value below is paired with a string that is
        /// saved, while the typed property is XmlIgnore.
        /// </summary>
        private string _onFontWeightString = FontWeights.Normal.ToString();
        private FontWeight _offFontWeight = FontWeights.Normal;
        private string _offFontWeightString = FontWeights.Normal.ToString();
        private FontStyle _onTextStyle = FontStyles.Normal;
        private string _onTextStyleString = FontStyles.Normal.ToString();
        private FontStyle _offTextStyle = FontStyles.Normal;
        private string _offTextStyleString = FontStyles.Normal.ToString();
        private TextDecorationCollection _onTextUnderline;
        private string _onTextUnderlineString;
        private TextDecorationCollection _offTextUnderline;
        private string _offTextUnderlineString;

        [IncludeInReset]
        [XmlIgnore]
        public FontWeight ONFontWeight
        {
            get { return _onFontWeight; }
            set
            {
                _onFontWeight = value;
                // Goes through the string property's setter, so one assignment raises two events:
                // ONFontWeightString first, then ONFontWeight.
                ONFontWeightString = value.ToString();
                OnPropertyChanged();
            }
        }

        [IncludeInReset]
        public string ONFontWeightString
        {
            get { return _onFontWeightString; }
            // Setting the string alone leaves _onFontWeight unchanged.
            set { _onFontWeightString = value; OnPropertyChanged(); }
        }


        [IncludeInReset]
        [XmlIgnore]
        public FontWeight OFFFontWeight
        {
            get { return _offFontWeight; }
            set
            {
                _offFontWeight = value;
                // Same two-event pattern as ONFontWeight.
                OFFFontWeightString = value.ToString();
                OnPropertyChanged();
            }
        }

        [IncludeInReset]
        public string OFFFontWeightString
        {
            get { return _offFontWeightString; }
            set { _offFontWeightString = value; OnPropertyChanged(); }
        }

        [IncludeInReset]
        [XmlIgnore]
        public FontStyle ONTextStyle
        {
            get { return _onTextStyle; }
            set
            {
                _onTextStyle = value;
                // Style values follow the same pairing, and each assignment raises two events.
                ONTextStyleString = value.ToString();
                OnPropertyChanged();
            }
        }

        [IncludeInReset]
        public string ONTextStyleString
        {
            get { return _onTextStyleString; }
            set { _onTextStyleString = value; OnPropertyChanged(); }
        }

        [IncludeInReset]
        [XmlIgnore]
        public FontStyle OFFTextStyle
        {
            get { return _offTextStyle; }
            set
            {
                _offTextStyle = value;
                OFFTextStyleString = value.ToString();
                OnPropertyChanged();
            }
        }

        [IncludeInReset]
        public string OFFTextStyleString
        {
            get { return _offTextStyleString; }
            set { _offTextStyleString = value; OnPropertyChanged(); }
        }
        [IncludeInReset]
        [XmlIgnore]
        public TextDecorationCollection ONTextUnderline
        {
            get { return _onTextUnderline; }
            set
            {
                _onTextUnderline = value;
                // A null collection is allowed and stores a null string.
                ONTextUnderlineString = value?.ToString();
                OnPropertyChanged();
            }
        }

        [IncludeInReset]
        public string ONTextUnderlineString
        {
            get { return _onTextUnderlineString; }
            set { _onTextUnderlineString = value; OnPropertyChanged(); }
        }

        [IncludeInReset]
        [XmlIgnore]
        public TextDecorationCollection OFFTextUnderline
        {
            get { return _offTextUnderline; }
            set
            {
                _offTextUnderline = value;
                OFFTextUnderlineString = value?.ToString();
                OnPropertyChanged();
            }
        }

        [IncludeInReset]
        public string OFFTextUnderlineString
        {
            get { return _offTextUnderlineString; }
            set { _offTextUnderlineString = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Saved twin of ONHorizontalText; its reset default "Center" matches the enum default
        /// given to ONHorizontalText, so after a reset both agree whichever is written last.
        /// </summary>
        [IncludeInReset("Center")]
        public string ONTextHorizontal
        {
            get { return _onTextHorizontal; }
            set { _onTextHorizontal = value; OnPropertyChanged(); }
        }

        private string _onTextHorizontal = "Center";
        private HorizontalAlignment _onHorizontalText = HorizontalAlignment.Center;

        [XmlIgnore]
        [IncludeInReset(HorizontalAlignment.Center)]
        public HorizontalAlignment ONHorizontalText
        {
            get { return _onHorizontalText; }
            // Writes the string twin through its setter, so two events are raised here as well.
            set { _onHorizontalText = value; ONTextHorizontal = value.ToString(); OnPropertyChanged(); }
        }


        [IncludeInReset("Center")]
        public string OFFTextHorizontal
        {
            get { return _offTextHorizontal; }
            set { _offTextHorizontal = value; OnPropertyChanged(); }
        }

        private string _offTextHorizontal = "Center";
        private HorizontalAlignment _offHorizontalText = HorizontalAlignment.Center;

        [XmlIgnore]
        [IncludeInReset(HorizontalAlignment.Center)]
        public HorizontalAlignment OFFHorizontalText
        {
            get { return _offHorizontalText; }
            // Same pairing as ONHorizontalText, for the off state.
            set { _offHorizontalText = value; OFFTextHorizontal= value.ToString(); OnPropertyChanged(); }
        }

        /// <summary>
        /// Both sizes start at 16, the same value their reset attribute restores.
        /// </summary>
        private double _onTextSize = 16d;
        private double _offTextSize = 16d;

        [IncludeInReset(16d)]
        public double ONTextSize
        {
            get => _onTextSize;
            set { _onTextSize = value; OnPropertyChanged(); }
        }


        [IncludeInReset(16d)]
        public double OFFTextSize
        {
            get => _offTextSize;
            set { _offTextSize = value; OnPropertyChanged(); }
        }


        [IncludeInReset("Center")]
        public string ONTextVertical
        {
            get { return _onTextVertical; }
            set { _onTextVertical = value; OnPropertyChanged(); }
        }

        private string _onTextVertical = "Center";
        private VerticalAlignment _onVerticalText = VerticalAlignment.Center;

        [XmlIgnore]
        [IncludeInReset(VerticalAlignment.Center)]
        public VerticalAlignment ONVerticalText
        {
            get { return _onVerticalText; }
            // The vertical pair works the same way as the horizontal one, with "Center" as the
            // default for both the string and the enum.
            set { _onVerticalText = value; ONTextVertical = value.ToString(); OnPropertyChanged(); }
        }

        [IncludeInReset("Center")]
        public string OFFTextVertical
        {
            get { return _offTextVertical; }
            set { _offTextVertical = value; OnPropertyChanged(); }
        }

        private string _offTextVertical = "Center";
        private VerticalAlignment _offVerticalText = VerticalAlignment.Center;

        [XmlIgnore]
        [IncludeInReset(VerticalAlignment.Center)]
        public VerticalAlignment OFFVerticalText
        {
            get { return _offVerticalText; }
            set { _offVerticalText = value; OFFTextVertical = value.ToString(); OnPropertyChanged(); }
        }

        #endregion

        /// <summary>
        /// Null until the first OnState or OffState value other than "[none]"; ResetData writes
        /// null to it.
        /// </summary>
        [IncludeInReset]
        public LivePanelButtonMacros TheeLivePanelBtnMacros { get; set; }
        #endregion

        #region These items are not shown in the UI but are still needed in the saved project

        /// <summary>
        /// Not marked XmlIgnore; the constructor and ResetData both fill it with a single underline
        /// decoration.
        /// </summary>
        [IncludeInReset]
        public TextDecorationCollection TextUnderline { get; set; }

        #endregion

        #region Not Saved

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // While either flag is set, no listener hears the change and DataChanged keeps its
            // value; CallerMemberName supplies the calling property's name, such as "ColumnSpan".
            if (!DeserializingData && !Constructing)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                //Signal to the Save function so that the IsDataChanged can be set to true
                DataChanged = true;
            }
        }

        /// <summary>
        /// Unlike the constructor, these assignments notify listeners and set DataChanged once
        /// Constructing is false.
        /// </summary>
        public void ResetData()
        {
            //Get all the proporties that have the attribute [IncludeInReset]
            var properties = typeof(StringData).GetProperties()
            .Where(x => x.GetCustomAttributes<IncludeInReset>().Any());

            foreach (PropertyInfo prop in properties)
            {
                //Only set this property if it has a setter. This means that there is a public set method
                //This avoids subsequent errors where the set method could be private
                if (prop.SetMethod !=null)  
                {
                    // A null DefaultValue, from the parameterless attribute, writes null:
                    // reference properties become null, and value-type ones such as bool get their
                    // type's default through reflection.
                    var inReset = prop.GetCustomAttribute<IncludeInReset>();
                    if (inReset.DefaultValue != null)
                    { 
                        // The boxed default has to match the property type, such as 16d for the
                        // double sizes and HorizontalAlignment.Center for the enum ones.
                        prop.SetValue(this, inReset.DefaultValue);
                    }
                    else
                    {
                        prop.SetValue(this, null);
                    }
                }
            }

            //Create an underline to the button text
            TextUnderline = new TextDecorationCollection();
            TextDecoration td = new TextDecoration();
            td.Location = TextDecorationLocation.Underline;
            TextUnderline.Add(td);

            // Slot is not among the reset properties, so its current value numbers both labels:
            // slot 4 gives "5".
            TButtonOnLabel = $"{Slot+1}";
            TButtonOffLabel = $"{Slot+1}";
            	

            // The backgrounds carry no reset attribute and are reset only here; if the lookup
            // fails, the setter stores null while OnBrush and OffBrush keep their old text.
            TButtonOnBackground = Application.Current.TryFindResource("UIButtonBrush") as Brush;  //Get the standard brush from the theme and set as default
            TButtonOffBackground = Application.Current.TryFindResource("UIButtonBrush") as Brush;  //Get the standard brush from the theme and set as default

        }

        /// <summary>
        /// Private, so only StringData marks and reads it; DefaultValue stays null when the
        /// parameterless constructor is used.
        /// </summary>
        private class IncludeInReset : Attribute
        {
            public readonly object DefaultValue;

            public IncludeInReset()
            {

            }

            public IncludeInReset(object value)
            {
                DefaultValue = value;
            }
        }

        /// <summary>
        /// Internal, which lets CopyTo filter on it; it carries no data.
        /// </summary>
        internal class ImportIgnore : Attribute
        {

        }
        /// <summary>
        /// Being public and settable, this flag, Constructing and DataChanged are all copied by
        /// CopyTo along with the settings.
        /// </summary>
        public bool DeserializingData { get; set; }
        /// <summary>
        /// Set to true by OnPropertyChanged; nothing in this class sets it back to false.
        /// </summary>
        public bool DataChanged { get; set; }

       #endregion
    }
}

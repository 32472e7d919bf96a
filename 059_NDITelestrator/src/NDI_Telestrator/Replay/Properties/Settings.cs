namespace NDI_Telestrator.Replay.Properties
{
    /// <summary>
    /// The telestrator's user settings (saved per user by Save): the last sources, tools, colours,
    /// stamps and sizes. An empty text or a null list means "not saved yet"; the readers then use
    /// their defaults.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ActiveOut
        {
            get
            {
                return ((string)(this["ActiveOut"]));
            }
            set
            {
                this["ActiveOut"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AltColor1
        {
            get
            {
                return ((string)(this["AltColor1"]));
            }
            set
            {
                this["AltColor1"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AltColor2
        {
            get
            {
                return ((string)(this["AltColor2"]));
            }
            set
            {
                this["AltColor2"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AltColor3
        {
            get
            {
                return ((string)(this["AltColor3"]));
            }
            set
            {
                this["AltColor3"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Color
        {
            get
            {
                return ((string)(this["Color"]));
            }
            set
            {
                this["Color"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FitToCurve
        {
            get
            {
                return ((string)(this["FitToCurve"]));
            }
            set
            {
                this["FitToCurve"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string HighlighterMode
        {
            get
            {
                return ((string)(this["HighlighterMode"]));
            }
            set
            {
                this["HighlighterMode"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double ImageResizerWidth
        {
            get
            {
                return ((double)(this["ImageResizerWidth"]));
            }
            set
            {
                this["ImageResizerWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ImageResizerOffset
        {
            get
            {
                return ((string)(this["ImageResizerOffset"]));
            }
            set
            {
                this["ImageResizerOffset"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BrushResizerOffset
        {
            get
            {
                return ((string)(this["BrushResizerOffset"]));
            }
            set
            {
                this["BrushResizerOffset"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastSelectedShape
        {
            get
            {
                return ((string)(this["LastSelectedShape"]));
            }
            set
            {
                this["LastSelectedShape"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastSelectedStamp
        {
            get
            {
                return ((string)(this["LastSelectedStamp"]));
            }
            set
            {
                this["LastSelectedStamp"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection StampImageList
        {
            get
            {
                return ((global::System.Collections.Specialized.StringCollection)(this["StampImageList"]));
            }
            set
            {
                this["StampImageList"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection StampPresetList
        {
            get
            {
                return ((global::System.Collections.Specialized.StringCollection)(this["StampPresetList"]));
            }
            set
            {
                this["StampPresetList"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ndiSource_A
        {
            get
            {
                return ((string)(this["ndiSource_A"]));
            }
            set
            {
                this["ndiSource_A"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ndiSource_B
        {
            get
            {
                return ((string)(this["ndiSource_B"]));
            }
            set
            {
                this["ndiSource_B"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string previewMode_A
        {
            get
            {
                return ((string)(this["previewMode_A"]));
            }
            set
            {
                this["previewMode_A"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string previewMode_B
        {
            get
            {
                return ((string)(this["previewMode_B"]));
            }
            set
            {
                this["previewMode_B"] = value;
            }
        }
    }
}

/*
 * A DpSerializer whose dependency property changes travel as shortcuts in both directions.
 * Initialize registers a dynamic shortcut named after the save name and attaches HandleDpData.
 * Incoming args carrying property_name, property_value and an optional as_delta flag set that
 * property through SetProperty. Outgoing, OnPropertyChanged packs the name and new value into
 * shortcut args and sends them to the macro system. Two flags prevent echoes: SuppressShortcuts
 * during the base load in Initialize, and SuppressMacrosSpoofing while an incoming shortcut is
 * being applied.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Components.UI.Config;
using Framework.UI;

namespace Components.UI.Shortcuts
{
    /// <summary>
    /// DP recorder.
    /// </summary>
    public class DpRecorder : DpSerializer
    {
        public DpRecorder(string saveName)
            : base(saveName)
        {
        }

        public DpRecorder()
            : base()
        {
        }

        public bool SuppressShortcuts { get; set; }
        public bool SuppressMacrosSpoofing { get; set; }

        public override bool Initialize(string saveName)
        {
            // Property values set while the base class loads are not sent on as shortcuts.
            SuppressShortcuts = true;
            bool toReturn = base.Initialize(saveName);
            SuppressShortcuts = false;
            SuppressMacrosSpoofing = false;

            // The shortcut is registered after the load, so only later changes travel through it.
            Shortcuts.GetShortcuts().AddDynamicShortcut(saveName);
            Shortcuts.GetShortcuts().AttachToShortcut(saveName, HandleDpData);
            return toReturn;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(m_serializationName) && !SuppressShortcuts)
            {
                ShortcutEventArgs args = new ShortcutEventArgs();
                args.ShortcutName = m_serializationName;
                args.SetValue("property_name", e.Property.Name);
                // The value is sent as a string, or as null, so it can go back through SetProperty
                // on the receiving side.
                args.SetValue("property_value", e.NewValue == null ? null : e.NewValue.ToString());

                // The args are still built while spoofing is suppressed; only sending them to the
                // macro system is skipped.
                if (!SuppressMacrosSpoofing)
                {
                    Shortcuts.GetShortcuts().SendShortcutToMacro(m_serializationName, args);
                }
            }

            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Finds properties by exact name. Color values are always set outright, while int, double
        /// and float values are added to the current value when asDelta is set; e.g. an int at 10
        /// given "3" becomes 13. A failed conversion posts a notification instead of throwing.
        /// </summary>
        public void SetProperty(string propertyName, string propertyValue, bool asDelta)
        {
            foreach (var dp in GetDependencyProperties())
            {
                if (dp.Name == propertyName)
                {
                    try
                    {
                        if (dp.PropertyType == typeof(Color))
                        {
                            SetValue(dp, ColorConverter.ConvertFromString(propertyValue));
                        }
                        else if (asDelta && dp.PropertyType == typeof(int))
                        {
                            SetValue(dp, ((int)FixedConvert.ChangeType(propertyValue, dp.PropertyType) + (int)GetValue(dp)));
                        }
                        else if (asDelta && (dp.PropertyType == typeof(double) || dp.PropertyType == typeof(float)))
                        {
                            // The sum is taken in double and converted back to the property's own
                            // type, so float properties keep their type.
                            SetValue(dp, Convert.ChangeType(Convert.ToDouble(FixedConvert.ChangeType(propertyValue, dp.PropertyType)) + Convert.ToDouble(GetValue(dp)), dp.PropertyType));
                        }
                        else
                        {
                            SetValue(dp, FixedConvert.ChangeType(propertyValue, dp.PropertyType));
                        }
                    }
                    catch
                    {
                        NotificationSystem.Instance.AddMessage("Property Value for  " + dp.Name + " property is wrong type, should be " + dp.PropertyType.ToString(), false, false);
                    }
                }
            }
        }

        private void HandleDpData(object sender, ShortcutEventArgs e)
        {
            /* NOTE: From the time that we receive the shortcut, it is assumed that all property
             * sets that occur until this method returns have been initiated by the shortcut event.  */
            SuppressMacrosSpoofing = true;

            // Treated as a delta only for a bool true or a string equal to "true" in any case;
            // anything else, including a missing key, sets the value outright.
            bool asDelta = (e.GetValue("as_delta") != null && ((e.GetValue("as_delta") is bool && (bool)e.GetValue("as_delta")) || (e.GetValue("as_delta") is string && ((string)e.GetValue("as_delta")).Equals("true", StringComparison.OrdinalIgnoreCase))));

            SetProperty(e.GetValue("property_name") as string, e.GetValue("property_value") as string, asDelta);

            // Cleared so that later local changes reach the macro system again.
            SuppressMacrosSpoofing = false;
        }
    }
}

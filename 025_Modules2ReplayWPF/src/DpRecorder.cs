/*
 * Extends the session serializer so that changes to this object's dependency properties are sent
 * to the macro recorder as shortcut messages, and shortcut messages under the same save name are
 * applied back as property values. Initialize attaches HandleDpData to the shortcut named after
 * the save name, and OnPropertyChanged sends each qualifying change out. Suppression flags keep
 * values loaded from the session, values applied from a replayed macro and changes coming from the
 * data model out of the recording; the nested converter sets the data-model flag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using Components.UI.Config;
using Components.UI.Shortcuts;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Use this extention of DpSerializer for DependencyObjects which should be macro and shortcut handable
    /// </summary>
    public class DpRecorder : DpSerializer
    {
        /// <summary>
        /// Binding converter that passes values through unchanged and records which direction the
        /// last value went: Convert sets DataModelChange and ConvertBack clears it.
        /// </summary>
        public class ViewModelDataModelConverter : IValueConverter
        {
            bool m_datamodel_change = false;
            public bool DataModelChange
            {
                set { m_datamodel_change = value; }
                get { return m_datamodel_change; }
            }

            /// <summary>
            /// A value moving from the binding source into this object sets the flag, so the
            /// property change it causes is not recorded by OnPropertyChanged.
            /// </summary>
            public object Convert(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
            {
                m_datamodel_change = true;
                return value;
            }

            /// <summary>
            /// A value moving from this object back to the source clears the flag, so that change
            /// stays recordable.
            /// </summary>
            public object ConvertBack(object value, Type TargetType, object param, System.Globalization.CultureInfo Culture)
            {
                m_datamodel_change = false;
                return value;
            }
        }

        /// <summary>
        /// Properties whose public static fields carry DpNotRecordedAttribute; changes to these are
        /// never sent to the macro recorder.
        /// </summary>
        List<DependencyProperty> m_doNotRecord;

        private ViewModelDataModelConverter m_converter = new ViewModelDataModelConverter();

        public bool SuppressShortcuts { get; set; }
        public bool SuppressMacrosSpoofing { get; set; }

        /// <summary>
        /// Default constructor for DpRecorder.
        /// </summary>
        public DpRecorder(string saveName) : base(saveName) 
        {
            m_doNotRecord = GetDependencyPropertiesRequiring(typeof(DpNotRecordedAttribute));
        }

        /// <summary>
        /// Empty constructor for DpRecorder, call initialize later
        /// </summary>
        public DpRecorder() 
        {
            m_doNotRecord = GetDependencyPropertiesRequiring(typeof(DpNotRecordedAttribute));
        }

        /// <summary>
        /// Called after empty constructor
        /// </summary>
        /// <param name="saveName">Name that the settings will be saved under.</param>
        public override bool Initialize(string saveName)
        {
            // Values loaded from the session inside base.Initialize raise property changes;
            // holding SuppressShortcuts true keeps them from being recorded as user actions.
            SuppressShortcuts = true;
            bool success = base.Initialize(saveName);
            SuppressShortcuts = false;
            SuppressMacrosSpoofing = false;
            // In the designer the object is not attached to the shortcut system, though the result
            // of base.Initialize is still returned.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return success;
            }
            // New Attach method that recording just this item on this processor
            Shortcuts.GetShortcuts().AttachToShortcut(saveName, new EventHandler<ShortcutEventArgs>(this.HandleDpData));

            return success;
        }

        /// <summary>
        /// Overrides the method but adds macro message when DP changes
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // A change is recorded only when the object has a save name, no suppression flag is
            // set, ShortcutHandlerPair.SyncCount is zero, the change did not come from the data
            // model through Converter, and the property is not marked as not recorded.
            if (string.IsNullOrEmpty(this.m_serializationName) == false &&
                SuppressShortcuts == false &&
                SuppressMacrosSpoofing == false &&   
                ShortcutHandlerPair.SyncCount == 0 &&
                Converter.DataModelChange == false && 
                !m_doNotRecord.Contains(e.Property))
            {
                ShortcutEventArgs e_args = new ShortcutEventArgs();
                e_args.ShortcutName = this.m_serializationName;
                e_args.SetValue("property_name", e.Property.Name);
                // A null new value is recorded as a null string.
                e_args.SetValue("property_value", e.NewValue == null ? null : e.NewValue.ToString());
                // The message carries the property name and its value as a string; HandleDpData
                // reads the same two keys back when the macro is replayed.
                Shortcuts.GetShortcuts().SendShortcutToMacro(this.m_serializationName, e_args);
            }
            base.OnPropertyChanged(e);

            // Data model change finish
            Converter.DataModelChange = false;
        }

        /// <summary>
        /// Sets a dependency property by its exact name from a string; if no property has that name
        /// nothing happens. Colors go through ColorConverter, all other types through
        /// FixedConvert.ChangeType, and a conversion or SetValue failure becomes a notification
        /// naming the expected type.
        /// </summary>
        public void SetProperty(String propertyName, String propertyValue)
        {
            foreach (DependencyProperty dependency_property in this.GetDependencyProperties())
            {
                if (dependency_property.Name == propertyName)
                {
                    try
                    {
                        if (dependency_property.PropertyType == typeof(System.Windows.Media.Color))
                        {
                            this.SetValue(dependency_property, System.Windows.Media.ColorConverter.ConvertFromString(propertyValue));
                        }
                        else
                        {
                            this.SetValue(dependency_property, Framework.UI.FixedConvert.ChangeType((Object)propertyValue, dependency_property.PropertyType));
                        }
                    }
                    catch
                    {
                        Components.UI.Config.NotificationSystem.Instance.AddMessage("Property Value for  " + dependency_property.Name +
                            " property is wrong type, should be " + dependency_property.PropertyType.ToString(), false, false); 
                    }
                }
            }
        }

        void HandleDpData(object o_sender, ShortcutEventArgs e)
        {
            // Raised while a recorded macro is replayed; the flag stops the resulting property
            // change from being sent back to the recorder as a new action.
            SuppressMacrosSpoofing = true;
            this.SetProperty(e.GetValue("property_name") as String, e.GetValue("property_value") as String);
            SuppressMacrosSpoofing = false;
        }

        public ViewModelDataModelConverter Converter { get { return m_converter; } }
    }
}

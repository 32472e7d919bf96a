/*
 * Offers the production clock source as a description string picked from a list, and keeps the
 * choice in the session under ProductionClockType. The list starts with the system clock
 * description and adds one entry per input, taken from ClockSourceType values. The constructor
 * restores a saved choice when one exists, and each real change to ClockType raises
 * PropertyChanged and writes the value back to the session. Two static helpers map enum values to
 * their Description text and back.
 */
using Components.UI.Config;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Modules2.Replay.WPF
{
    public class ProductionClockModel : INotifyPropertyChanged
    {
        private string m_clock_type;
        public string ClockType
        {
            get
            {
                return m_clock_type;
            }
            set
            {
                // Assigning the same string does nothing: no notification and no session write.
                if (value == m_clock_type)
                    return;

                m_clock_type = value;
                NotifyPropertyChanged("ClockType");
                SessionHandler.GetSessionHandler().SetAttribute("ProductionClockType", ClockType, true);
            }
        } 
        public List<string> SourceDescriptions
        {
            get
            {
                return m_source_description_list;
            }
        }

        private List<string> m_source_description_list = new List<string>();

        public ProductionClockModel(int no_inputs)                       // no_inputs = number of inputs
        {
            string clock_type_default = GetEnumDescription<ClockSourceType>(ClockSourceType.eSystemclock);    

            m_source_description_list.Add(clock_type_default);
            // Each index 0 to no_inputs-1 is cast to ClockSourceType; an index with no named
            // member yields an empty string, which is still added.
            for (int i = 0; i < no_inputs; i++)
            {
                string inputxx = GetEnumDescription<ClockSourceType>((ClockSourceType)i);
                m_source_description_list.Add(inputxx);
            }

            string last_clock_type = SessionHandler.GetSessionHandler().GetAttribute("ProductionClockType");
            // Goes through the setter, so the restored or default value is written back to the
            // session.
            ClockType = (!string.IsNullOrEmpty(last_clock_type)) ? last_clock_type : clock_type_default;
        }

        public static string GetEnumDescription<T>(Enum value)
        {
            Type type = typeof(T);

            if (!type.IsEnum) throw new InvalidOperationException();

            // Compares the value's name with T's names ignoring case; a number with no named
            // member formats as digits and matches nothing.
            string name = (from field in Enum.GetNames(type)
                           where field.Equals(value.ToString(), StringComparison.CurrentCultureIgnoreCase)
                           select field).FirstOrDefault();

            if (name == null) return string.Empty;

            object[] attributes = type.GetField(name).GetCustomAttributes(typeof(DescriptionAttribute), false);
            // Falls back to the member name when it has no Description attribute.
            return attributes.Length == 0 ? name : ((DescriptionAttribute)attributes[0]).Description;
        }

        public static T GetValueFromDescription<T>(string description)
        {
            Type type = typeof(T);

            if (!type.IsEnum) throw new InvalidOperationException();

            // Compares exactly, case included, against the Description, or against the name for
            // fields without one; throws when nothing matches.
            foreach (var field in type.GetFields())
            {
                if (System.Attribute.GetCustomAttribute(field,
                    typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                {
                    if (attribute.Description == description)
                        return (T)field.GetValue(null);
                }
                else
                {
                    if (field.Name == description)
                        return (T)field.GetValue(null);
                }
            }

            throw new ArgumentException("Not found.", nameof(description));
        }


        public event PropertyChangedEventHandler PropertyChanged;
        void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}

/*
 * Defines types nested in the output configuration window: an int-based enum of its tabs, and a
 * RotationType constructor that stores its arguments in properties.
 */
using Components.UI.Services.Interfaces.Entities;
using System.ComponentModel;
using System.Windows;

namespace Modules.UI
{
    public partial class OutputConfigPanel : Window, IOutputConfigPanel, INotifyPropertyChanged
    {
        /// <summary>
        /// Members take implicit values from zero in order, so Ptz is 0 and Input is 5.
        /// </summary>
        public enum OutputTabType : int { Ptz, Outputs, Genlock, Record, Grab, Input };
        public partial class RotationType
        {
            /// <summary>
            /// Callers that omit the last two arguments get SupportsOverlap false and a null
            /// IconResource.
            /// </summary>
            public RotationType(string name, float value, string switcher_value, bool supportsOverlap = false, string iconResource = null)
            {
                Name = name;
                Value = value;
                SwitcherValue = switcher_value;
                SupportsOverlap = supportsOverlap;
                IconResource = iconResource;
            }
        }
    }
}

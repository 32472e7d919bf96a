// Stand-in for Components.UI.Controls' TextSlider event data: the product's shared WPF controls are not here.
using System;

namespace Components.UI.Controls
{
    public class TextSliderFinishedEditingEventArgs : EventArgs
    {
        /// <summary>
        /// True when the edit changed the value.
        /// </summary>
        public bool ValueChanged { get; set; }
    }
}

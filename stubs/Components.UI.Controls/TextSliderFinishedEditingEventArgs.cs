// Components.UI.Controls' TextSlider event data, the product's own, written from its callers.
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

namespace Components.UI.Switcher.SimulatedInputNS
{
    /// <summary>
    /// Carries one attribute change with its values typed as object, so any value type arrives
    /// boxed.
    /// </summary>
    public class AttributeChangedEventArgs : System.EventArgs
    {
        public readonly string attrChgd;
        public readonly object NewValue;
        public readonly object OldValue;

        /// <summary>
        /// The new value comes before the old one here, the reverse of
        /// PropertyChangedEventArgs&lt;T&gt;.
        /// </summary>
        public AttributeChangedEventArgs(string AttrChgd, object newValue, object oldValue)
        {
            attrChgd = AttrChgd;
            NewValue = newValue;
            OldValue = oldValue;
        }
    }


    /// <summary>
    /// A generic class for passing along details about the changes made to a property.
    /// </summary>
    /// <typeparam name="T">The type of the property that has changed.</typeparam>
    class PropertyChangedEventArgs<T> : System.ComponentModel.PropertyChangedEventArgs
    {
        /// <summary>
        /// Gets the previous value of the property.
        /// </summary>
        public T PreviousValue { get; private set; }

        /// <summary>
        /// Gets the current value of the property.
        /// </summary>
        public T CurrentValue { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyChangedEventArgs&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="propertyName">Name of the property that has changed.</param>
        /// <param name="previousValue">The property's value before the change occurred.</param>
        /// <param name="currentValue">The property's value after the change occurred.</param>
        public PropertyChangedEventArgs(string propertyName, T previousValue, T currentValue)
            : base(propertyName)
        {
            // Handlers match on T to write the XML attribute, and only string, double, int, bool
            // and short are matched. Any other T still marks the XML as changed and reaches the
            // parent, but writes no attribute.
            PreviousValue = previousValue;
            CurrentValue = currentValue;
        }
    }

}

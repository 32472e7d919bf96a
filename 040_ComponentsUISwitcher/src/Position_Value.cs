/*
 * Wraps a single value of any type together with a name, and reports each assignment to Value
 * through INotifyPropertyChanged so WPF bindings can refresh.
 */
using System.ComponentModel;

namespace Components.UI.Switcher
{
    public class Position_Value<TValue> : INotifyPropertyChanged
    {
        private TValue _value;
        private string _name;
        public TValue Value
        {
            get => _value;
            set
            {
                _value = value;
                // Notification fires on every assignment, even when the stored value is equal to
                // the old one; changing Name raises nothing.
                OnPropertyChanged("Value");
            }
        }
        public string Name { get => _name; set => _name = value; }
        public Position_Value(TValue value)
        {
            Value = value;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
    }
}

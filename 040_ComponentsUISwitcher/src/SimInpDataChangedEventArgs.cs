/*
 * Carries one simulated-input change to event handlers: which field changed, the XML direction,
 * and the new and optional previous values.
 */
namespace Components.UI.Switcher
{   
    public class SimInpDataChangedEventArgs : System.EventArgs
    {
        public readonly eSimInpDataChanged enumSimInpDataChanged;
        public readonly ProcessSourceChanges.xml_direction XmlDir;
        public readonly object value;
        public readonly object prevValue;
        public readonly bool IsString;
        public readonly bool IsInt;

        public SimInpDataChangedEventArgs(eSimInpDataChanged eSIDC, ProcessSourceChanges.xml_direction XMLDIR, object Value,object PrevValue = null)
        {
            enumSimInpDataChanged = eSIDC;
            XmlDir = XMLDIR;
            value = Value;
            // Both flags come from the new value only, so a null Value leaves both false and
            // prevValue's type is never checked.
            IsString = (Value is string);
            IsInt = (Value is int);
            prevValue = PrevValue;
        }
    }
}

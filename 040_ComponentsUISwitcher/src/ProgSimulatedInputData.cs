/*
 * Holds a plain data record: a base string, a list of per-key enabled flags and a public in-use
 * count, with no logic beyond get and set.
 */
namespace Components.UI.Switcher
{
    public class ProgSimulatedInputData
    {
        private string baseField;
        /// <summary>
        /// Null until assigned; the setter keeps the caller's list itself, so later edits to that
        /// list show here.
        /// </summary>
        private System.Collections.Generic.List<bool> key_enabledField;
        public int num_inuse;

        public string @base
        {
            get
            {
                return this.baseField;
            }
            set
            {
                this.baseField = value;
            }
        }

        public System.Collections.Generic.List<bool> key_enabled
        {
            get
            {
                return this.key_enabledField;
            }
            set
            {
                this.key_enabledField = value;
            }
        }
    }
}

/*
 * A mutable struct that pairs the text shown to the user with a string value; each assignment
 * copies it.
 */
namespace Framework.UI.Admin.TELDEVEL
{
    public struct ComboBoxTuple
    {
        public string DisplayName { get; set; }
        public string SelectedValue { get; set; }

        public ComboBoxTuple(string displayName, string selectedValue)
        {
            DisplayName = displayName;
            SelectedValue = selectedValue;
        }
    }
}

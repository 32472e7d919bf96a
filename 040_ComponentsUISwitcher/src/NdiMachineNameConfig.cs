/*
 * Two plain property bags that nest a machine-name string under an ndi member, with no logic of
 * their own.
 */
namespace Components.UI.Switcher
{
    public class NdiMachineNameConfig
    {
        #region Public Properties
        public Ndi ndi
        {
            get;
            set;
        }
        #endregion // Public Properties
    }

    public class Ndi
    {
        #region Public Properties
        public string machinename
        {
            get;
            set;
        }
        #endregion // Public Properties
    }
}

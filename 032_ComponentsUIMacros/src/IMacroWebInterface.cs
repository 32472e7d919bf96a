namespace Components.UI.Macros
{
    /// <summary>
    /// This interface is to be used to easily allow event components to push their
    /// state to a given web page of their exposure.  All components of any IMacroEventComponent
    /// derivation are turned into WebPageComponents of this interface for easy access.
    /// </summary>
    public interface IMacroWebInterface
    {
        string PageName { get; }
        /// <summary>
        /// Takes the page state as an XML string that the implementation applies to the page named
        /// by PageName.
        /// </summary>
        void UpdatePage(string xmlString);
    }
}

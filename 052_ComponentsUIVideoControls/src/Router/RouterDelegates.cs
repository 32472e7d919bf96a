namespace Components.UI.VideoControls
{
    /// <summary>
    /// Tells the host which router input a system input now shows, with that router's input names.
    /// </summary>
    public delegate void RouterMappingsChangedDelegate(int routerInput, int systemInput, string[] inputNames);

    /// <summary>
    /// Tells the host the names that the router setup gives the input a system input now shows.
    /// </summary>
    public delegate void RouterRenameInputDelegate(int systemInput, string switcherLongName, string switcherShortName, string audioLongName);
}

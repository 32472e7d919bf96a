namespace Modules.UI.OutputConfig
{
    /// <summary>
    /// OutputConfigToolbarCombo enumeration for activation of filtering on the combo boxes in the Toolbar.
    /// </summary>
    public enum ComboType
    {
        /// <summary>
        /// No configuration.
        /// </summary>
        None,
        /// <summary>
        /// Video Source.
        /// </summary>
        VideoSource,
        /// <summary>
        /// Audio Source.
        /// </summary>
        AudioSource,
        /// <summary>
        /// Signal Type.
        /// </summary>
        SignalType,
        /// <summary>
        /// Connection type.
        /// </summary>
        ConnectionType,
        /// <summary>
        /// Rotations.
        /// </summary>
        Rotation,
    }
}

namespace Framework.UI.Admin
{
    /// <summary>
    /// The licence agreements that a product shows: the brand's own or the generic one, for
    /// software alone or for software with the product's hardware, or the long form that the effect
    /// editors show.
    /// </summary>
    public enum EulaType
    {
        GenericSoftware,
        GenericHardwareAndSoftware,
        SELROTOSoftware,
        SELROTOHardwareAndSoftware,
        LongFormEula
    }
}

namespace Framework.Licensing.TELDEVEL;

/// <summary>
/// Identifies a container kind by firm code and CmActId, and reports what that kind supports.
/// </summary>
public readonly struct TELDEVELContainerType
{
    /// <summary>
    /// TestEnvironment compares only against this firm code, so any other firm code counts as
    /// production.
    /// </summary>
    public const uint TestFirmcode = 6001709;
    public const uint ProductionFirmcode = 6000203;

    /// <summary>
    /// CmActIde for SmartBind container, for use in development
    /// </summary>
    public const string SmartBind = "200D";

    /// <summary>
    /// CmActIde for cloud container, for use in development
    /// </summary>
    public const string UniversalCloud = "3000";

    /// <summary>
    /// CmActIde for USD
    /// </summary>
    public const string UniversalDongle = "1000";

    /// <summary>
    /// Teldevel dongle identifier
    /// </summary>
    public const string UniversalPhysical = "2002";

    /// <summary>
    /// Teldevel dongle identifier
    /// </summary>
    public const string CmActLicenseIxteZo = "200E";

    /// <summary>
    /// For use in development
    /// </summary>
    public const string TestSmartBind = "200D";

    /// <summary>
    /// For use in development
    /// </summary>
    public const string TestUniversalCloud = "3000";

    /// <summary>
    /// For use in development
    /// </summary>
    public const string TestUniversalDongle = "1000";

    /// <summary>
    /// For use in development
    /// </summary>
    public const string TestCmActLicenseUP = "2004";

    /// <summary>
    /// For use in development.
    /// </summary>
    public const string TestCmActLicensePhysical = "2000";
        
    /// <summary>
    /// For use in development.
    /// </summary>
    public const string TestCmActLicenseIxteZo = "2003";

    /// <summary>
    /// Only the TestFirmcode value is treated as a test environment.
    /// </summary>
    public readonly uint Firmcode;

    /// <summary>
    /// Several production and test constants have the same value, for example SmartBind and
    /// TestSmartBind, so CmActId by itself cannot tell the environments apart.
    /// </summary>
    public readonly string CmActId;

    public bool TestEnvironment => Firmcode == TestFirmcode;

    /// <summary>
    /// Will return true if the container type supports restoring to a license file.
    /// </summary>
    public bool CanRestore => CmActId is CmActLicenseIxteZo or TestCmActLicenseIxteZo or TestCmActLicenseUP;

    /// <summary>
    /// Will return true if the container can be used inside a virtual machine.
    /// </summary>
    public bool CanRunInVm => CmActId is SmartBind or CmActLicenseIxteZo
        or TestSmartBind or TestCmActLicenseIxteZo or TestCmActLicenseUP;

    /// <summary>
    /// True when the container type supports being created.
    /// </summary>
    public bool CanCreate => CmActId is CmActLicenseIxteZo or UniversalPhysical or TestCmActLicensePhysical or TestCmActLicenseIxteZo;

    internal TELDEVELContainerType(uint firmcode, string cmActId)
    {
        CmActId = cmActId;
        Firmcode = firmcode;
    }

    /// <summary>
    /// Copies the identifiers of an existing container, so its capabilities can be checked.
    /// </summary>
    internal TELDEVELContainerType(Container container)
    {
        CmActId = container.CmActId;
        Firmcode = container.Firmcode;
    }
}

using System;

namespace Framework.Licensing.TELDEVEL;

/// <summary>
/// Built for ContainerType.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public sealed class ContainerTypeAttribute : Attribute
{
    /// <summary>
    /// Built once per attribute use, for the firm code and CM ActID given in the attribute
    /// arguments.
    /// </summary>
    public readonly TELDEVELContainerType ContainerType;

    /// <summary>
    /// Creates the container type for the given firmcode and CM ActID.
    /// </summary>
    /// <param name="firmcode">Firmcode of the container.</param>
    /// <param name="cmActId">CM ActID of the container.</param>
    public ContainerTypeAttribute(uint firmcode, string cmActId)
    {
        // AllowMultiple lets one field carry several firm code and CM ActID pairs, each with its
        // own container type.
        ContainerType = new TELDEVELContainerType(firmcode, cmActId);
    }
}

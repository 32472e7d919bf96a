using System;

namespace Application.TORRALIX.Common.Attributes;

/// <summary>
/// The name shown or sent for an enum value, e.g. a telemetry event's name.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
public sealed class DisplayNameAttribute : Attribute
{
    public DisplayNameAttribute(string name)
    {
        Name = name;
    }

    public string Name { get; }
}

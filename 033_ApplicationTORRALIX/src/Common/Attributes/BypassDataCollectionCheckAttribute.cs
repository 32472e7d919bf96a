using System;

namespace Application.TORRALIX.Common.Attributes;

/// <summary>
/// Marks a telemetry event that is sent whatever the user chose about data collection (the opt-in
/// and opt-out events themselves).
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class BypassDataCollectionCheckAttribute : Attribute
{
}

/*
 * A LUT entry with an id and display name; ToString returns Name.
 */
using System;

namespace Components.UI.VideoControls.Models;

public class LutOption
{
    public Guid Id { get; init; }
    public string Name { get; init; }

    public bool IsUserImported { get; init; } = true;
    public override string ToString() => Name;
}

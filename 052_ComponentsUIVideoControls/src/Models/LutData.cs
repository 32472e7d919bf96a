/*
 * Holds the list of LUT options serialized to and from XML.
 */
using System.Collections.Generic;

namespace Components.UI.VideoControls.Models;

public sealed class LutData
{
    public List<LutOption> Options { get; init; } = [];
}

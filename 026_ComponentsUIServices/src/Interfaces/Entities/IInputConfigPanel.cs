using System.Collections;
using System.Collections.Generic;

#nullable enable
namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>
    /// Both lists may be null, so callers must check before enumerating.
    /// </summary>
    public interface IInputConfigPanel
    {
        IList? NetoutInputClones { get; }
        IList? NetoutDDRClones { get; }
    }
}
#nullable disable

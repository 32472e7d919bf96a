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

        /// <summary>
        /// Whether this is the panel selected (the one whose source the clicks configure).
        /// </summary>
        bool IsSelected { get; }

        /// <summary>
        /// Makes this the one selected panel, as a plain click on its source's window does.
        /// </summary>
        void SelectOnlyMeImplicit();

        /// <summary>
        /// The title graphic that the panel's source carries, if any.
        /// </summary>
        object? GraphicMaterialTitle { get; }
    }
}
#nullable disable

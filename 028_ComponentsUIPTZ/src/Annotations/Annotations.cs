/*
 * Two bit-flag enums whose values combine with bitwise OR: one for kinds of implicit use, one for
 * the targets that use covers.
 */
using System;

namespace Components.UI.PTZ.Annotations
{
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default is Access, Assign and the fixed-signature bit, so 1 | 2 | 4 = 7; bit 8 stays
        /// out.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8
    }

    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = 1,
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members
    }
}

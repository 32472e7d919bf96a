using System;

namespace Components.UI.DDR.Interfaces
{
    /// <summary>
    /// A DDR that the host's auto play tells when its column is taken to or from program.
    /// </summary>
    public interface IDDRSwitchedOnOffMain
    {
        string Name { get; }

        Object Tag { get; set; }

        void DDRSwitchedOnMain(bool extendPlay);

        void DDRSwitchedOffMain(bool extendPlay = false);
    }
}

using System;

namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>
    /// Raised when an output's video source changes.
    /// </summary>
    public class OutputVideoSourceChanged : EventArgs
    {
    }
}

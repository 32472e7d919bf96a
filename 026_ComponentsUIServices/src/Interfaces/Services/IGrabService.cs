using System.Collections;
using System.Collections.Generic;

#nullable enable
namespace Components.UI.Services.Interfaces.Services
{
    /// <summary>
    /// Grab sources are untyped objects; either lookup returns null when nothing matches.
    /// </summary>
    public interface IGrabService
    {
        public object? GetOutputGrabSource(int index);

        public object? GetInputGrabSource(object column);

        /// <summary>
        /// Returns a list of IGrabSource. Each IGrabSource implementer can be anything.  
        /// </summary>
        /// <returns>A list of IGrabSource enabled recorders</returns>
        IList GetOutputGrabSources();
    }
}
#nullable disable

/*
 * Social media plugin keyed by Guid, with a name, two TImage logos, an active flag and supported
 * media kinds.
 */
using System;

namespace Components.UI.Services.Interfaces.Entities
{
    public interface ISocialMediaPlugin<TImage>
    {
        Guid Id { get; }
        string DisplayName { get; }
        TImage MainLogoImage { get; }
        TImage SmallLogoImage { get; }
        bool IsActive { get; }
        bool SupportsVideo { get; }
        bool SupportsStill { get; }
        bool SupportsAudio { get; }
    }
}

/*
 * A recently changed file: location, name, clip flag and creation time.
 */
using System;

namespace Components.UI.Services.Interfaces.Entities
{
    public interface IRecentFile
    {
        string FileLocation { get; }
        string FileName { get; }
        bool IsClip { get; }
        DateTime DateCreated { get; }
    }
}

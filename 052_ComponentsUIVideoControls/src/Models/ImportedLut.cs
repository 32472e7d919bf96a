using System.IO;

namespace Components.UI.VideoControls.Models;

/// <summary>
/// An imported LUT backed by a copied file in the LUT directory.
/// </summary>
public sealed class ImportedLut : LutOption
{
    public string FilePath { get; init; }

    /// <summary>
    ///  File exists check needed to make sure file still exists
    ///  in LUT directory before users can apply it and crash ffmpeg.
    /// </summary>
    public bool IsValid => File.Exists(FilePath);
}

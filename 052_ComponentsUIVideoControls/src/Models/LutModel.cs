using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Components.UI.Config;

namespace Components.UI.VideoControls.Models;

/// <summary>
/// Process-wide list of LUT options, loaded from disk on first access to Instance.
/// </summary>
public sealed class LutModel
{
    private LutModel()
    {
        Load();
    }

    public static LutModel Instance => lazy.Value;

    private static readonly Lazy<LutModel> lazy =
        new(() => new LutModel());

    /// <summary>
    /// Fixed id so the "None" entry is the same across runs; it is never written to disk.
    /// </summary>
    public static readonly LutOption NoneOption = new()
    {
        Name         = "None",
        Id            = Guid.Parse("00000000-0000-0000-0000-000000000001"),
        IsUserImported = false
    };

    public LutData LutData { get; private set; }

    /// <summary>
    ///  Path to LUT data directory.
    ///  Creates directory when called if it doesn't yet exist.
    /// </summary>
    private string LutDirectory
    {
        // Resolves and creates the directory on first access, then reuses the cached path.
        get
        {
            if (!string.IsNullOrEmpty(m_lutDirectory))
                return m_lutDirectory;

            var dir = Path.Combine(SessionHandler.GetSessionHandler().GetDirectory(), "luts");

            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            m_lutDirectory = dir;
            return m_lutDirectory;
        }
    }
    private string m_lutDirectory;

    private string LutDataFile => Path.Combine(LutDirectory, "lut_data.xml");
    public IEnumerable<LutOption> Options => LutData.Options;

    private void Load()
    {
        // When not serializing ImportedLut it is running into serious (known) issue where the type
        // is not resolved in the serializer, probably due to UserControl not having the right reference.
        // Probably safest to just pass the reference one way or another
        try
        {
            // A missing file, unreadable file or bad XML all fall through to an empty list.
            if (File.Exists(LutDataFile))
            {
                var xml = File.ReadAllText(LutDataFile);
                LutData = XmlUtil<LutData>.Deserialize(xml, [typeof(ImportedLut)]);
            }
        }
        catch
        {
            // do nothing
        }
        finally
        {
            // Runs after both success and failure, so Options always ends with the None entry.
            if (LutData is null)
            {
                LutData = new LutData();
            }

            LutData.Options.Add(NoneOption);
        }
    }

    /// <summary>
    ///  Imports LUT file into local LUT folder, once complete,
    ///  calls provided callback with valid Lut.
    /// </summary>
    /// <param name="file"></param>
    /// <param name="importComplete"></param>
    public async Task ImportAsync(string file,  Action<ImportedLut> importComplete)
    {
        var id = Guid.NewGuid();
        var filePath = Path.Combine(LutDirectory, $"{id}.cube");

        // Copies under a fresh GUID name, so importing the same file twice keeps two copies.
        File.Copy(file, filePath, true);

        var lut = new ImportedLut
        {
            Id = id,
            FilePath = filePath,
            Name = Path.GetFileNameWithoutExtension(file)
        };

        LutData.Options.Add(lut);
        // The callback runs before saving, so it sees the new entry even if the save later fails.
        importComplete(lut);

        await SaveAsync();
    }

    /// <summary>
    ///  Deletes LUT from data
    /// </summary>
    public async Task DeleteAsync(Guid id)
    {
        // SingleOrDefault throws if two options share the id.
        var data = LutData.Options.SingleOrDefault(x => x.Id == id);

        // Only imported entries can be removed; None and unknown ids are ignored. The copied file
        // stays on disk.
        if (data is not ImportedLut)
            return;

        LutData.Options.Remove(data);
        await SaveAsync();
    }


    private async Task SaveAsync()
    {
        // Only imported entries are saved, so None is not duplicated on the next load.
        var data = LutData.Options.Where(x => x is ImportedLut).ToList();
        var xml = XmlUtil<LutData>.Serialize(new LutData { Options = data}, [typeof(ImportedLut)]);
        await File.WriteAllTextAsync(LutDataFile, xml);
    }
}

using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text.Json;

namespace Application.TORRALIX.Common;

/// <summary>
/// Loads each settings class once from its JSON file in the settings folder and saves it back on
/// request. A missing or unreadable file gives the class's defaults.
/// </summary>
public sealed class ApplicationSettingsService
{
    private static readonly JsonSerializerOptions _options = new() { WriteIndented = true };

    private readonly ConcurrentDictionary<Type, ApplicationSettings> _settings = new();

    /// <summary>
    /// Settings go to TORRALIX under the user's application data folder.
    /// </summary>
    public ApplicationSettingsService()
    {
        Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TORRALIX");
    }

    public string Folder { get; }

    public T Load<T>() where T : ApplicationSettings
    {
        return (T)Load(typeof(T));
    }

    /// <summary>
    /// The one instance of the settings class: read from its file on the first call.
    /// </summary>
    public ApplicationSettings Load(Type type)
    {
        return _settings.GetOrAdd(type, Read);
    }

    /// <summary>
    /// Writes the loaded instance of T to its file; nothing is written for a class never loaded.
    /// </summary>
    public void Save<T>() where T : ApplicationSettings
    {
        if (!_settings.TryGetValue(typeof(T), out var settings))
        {
            return;
        }

        lock (settings)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, settings.GetSettingsFileName()), JsonSerializer.Serialize(settings, typeof(T), _options));
        }
    }

    private ApplicationSettings Read(Type type)
    {
        var defaults = (ApplicationSettings)Activator.CreateInstance(type);
        var path = Path.Combine(Folder, defaults.GetSettingsFileName());
        try
        {
            if (File.Exists(path) && JsonSerializer.Deserialize(File.ReadAllText(path), type, _options) is ApplicationSettings stored)
            {
                return stored;
            }
        }
        catch (Exception ex) when (ex is IOException || ex is JsonException || ex is UnauthorizedAccessException)
        {
        }
        return defaults;
    }
}

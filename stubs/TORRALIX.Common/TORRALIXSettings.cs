// Replacement for the TORRALIX common library's Access Manager settings file, written from its callers.
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TORRALIX.Common
{
    /// <summary>
    /// The machine's network settings that the Access Manager writes, in the configuration format
    /// that the discovery tool itself hands to the finder: <c>{"ndi": {"networks": {"discovery":
    /// "host1,host2"}}}</c>. The discovery entry may list several servers, comma separated.
    /// </summary>
    public class TORRALIXSettings
    {
        [JsonPropertyName("ndi")]
        public TORRALIXRootSettings TORRALIXRoot { get; set; } = new TORRALIXRootSettings();

        /// <summary>
        /// The full path of the settings file: <c>TORRALIX\torralix_settings.json</c> under the
        /// machine-wide application data folder.
        /// </summary>
        public virtual string GetSettingsFileName()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TORRALIX", "torralix_settings.json");
        }

        /// <summary>
        /// Reads the settings file; a missing, empty or unreadable file gives empty settings.
        /// </summary>
        public static TORRALIXSettings Load()
        {
            var settings = new TORRALIXSettings();
            try
            {
                var path = settings.GetSettingsFileName();
                if (File.Exists(path))
                {
                    settings = JsonSerializer.Deserialize<TORRALIXSettings>(File.ReadAllText(path)) ?? settings;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is JsonException || ex is UnauthorizedAccessException)
            {
            }
            settings.TORRALIXRoot ??= new TORRALIXRootSettings();
            return settings;
        }
    }
}

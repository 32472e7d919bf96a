using System.Configuration;

namespace PrisaDex.ndiSourceManager.Properties;

internal sealed class Settings : ApplicationSettingsBase
{
    private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());

    public static Settings Default => defaultInstance;

    public Settings()
    {
    }
}

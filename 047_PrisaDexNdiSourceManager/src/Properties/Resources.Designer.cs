using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace PrisaDex.ndiSourceManager.Properties;

internal class Resources
{
    private static ResourceManager? resourceMan;
    private static CultureInfo? resourceCulture;

    internal Resources()
    {
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static ResourceManager ResourceManager
    {
        get
        {
            if (resourceMan == null)
            {
                resourceMan = new ResourceManager("PrisaDex.ndiSourceManager.Properties.Resources",
                    typeof(Resources).Assembly);
            }

            return resourceMan;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static CultureInfo? Culture
    {
        get => resourceCulture;
        set => resourceCulture = value;
    }
}

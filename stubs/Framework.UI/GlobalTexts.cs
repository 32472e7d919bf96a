// Stand-in for Framework.UI's global texts (the "global" resource of Globalization.xaml): the product's string tables are not here.
namespace Framework.UI
{
    /// <summary>
    /// The views' texts by group, as XAML binds them: Path='PTZ/connection' is PTZ's connection.
    /// </summary>
    public class GlobalTexts
    {
        public PtzTexts PTZ { get; } = new PtzTexts();

        public class PtzTexts
        {
            public string connection => "Connection";
        }
    }
}

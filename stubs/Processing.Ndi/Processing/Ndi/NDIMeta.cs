// Stand-in for the NDI interop's NDIMeta: the native NDI runtime, which reports its version, is not here.
namespace Processing.Ndi
{
    /// <summary>
    /// Facts about the NDI runtime. With no runtime there is no version to report.
    /// </summary>
    public static class NDIMeta
    {
        public static string GetNDIVersion()
        {
            return string.Empty;
        }
    }
}

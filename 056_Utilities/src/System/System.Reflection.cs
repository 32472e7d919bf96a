/*
 * Exposes the current application domain's base directory as a static property.
 */
namespace System
{
    public static class AssemblyResolver
    {
        public static string BaseDirectory
            => AppDomain.CurrentDomain.BaseDirectory;
    }
}

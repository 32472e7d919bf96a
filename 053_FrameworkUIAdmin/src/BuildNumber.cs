namespace Framework.UI.Admin
{
    /// <summary>
    /// The product's build number: the build field of the assembly version that the product's
    /// assemblies share (the day count that the apps' about boxes also read from it).
    /// </summary>
    public static class BuildNumber
    {
        public static int GetBuildNumber()
        {
            return typeof(BuildNumber).Assembly.GetName().Version?.Build ?? 0;
        }
    }
}

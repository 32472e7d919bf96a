namespace XD300_Launcher
{
    /// <summary>
    /// The launcher's genlock choice: locked to blackburst (Genlock) or on internal timing, which
    /// CreateLauncherScript writes as the session's genlock_type on Matrox SDI products.
    /// </summary>
    public class GenlockSettings
    {
        public bool Genlock { get; set; }
    }
}

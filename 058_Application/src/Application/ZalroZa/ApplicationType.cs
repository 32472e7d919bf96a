namespace Application.ZalroZa
{
    

    /// <summary>
    /// Desktop applications the viewer knows how to launch.
    /// </summary>
    public enum ApplicationType
    {
        Teams,
        Zoom,
        LAMA_Connect,
        LAMA_Mix,
        SnsSharebrowser,
        Chrome,
        Edge,
        Firefox,            
        Brave,  
        Opera,
        TORRALIX_Tools,
        TORRALIX_Webcam,
        TORRALIX_StudioMonitor,
        TORRALIX_ScreenCapture,
        TORRALIX_TestPatterns,
        TORRALIX_AccessManager,
        TORRALIX_Bridge,
        TORRALIX_Remote,
        TORRALIX_Router
    }
}

/*
 * Enumerates desktop applications, from conferencing and browser apps to a set of NDI tools.
 * Ordinals follow declaration order, starting from zero.
 */
namespace Application.ZalroZa
{
    

    public enum ApplicationType
    {
        Microsoft_Teams,
        Zoom,
        LAMA_Connect,
        LAMA_Mix,
        SnsSharebrowser,
        Chrome,
        Edge,
        Firefox,            
        Brave,  
        Opera,
        NDI_Tools,
        NDI_Webcam,
        NDI_StudioMonitor,
        NDI_ScreenCapture,
        NDI_TestPatterns,
        NDI_AccessManager,
        NDI_Bridge,
        NDI_Remote,
        NDI_Router
    }
}

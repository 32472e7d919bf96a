/*
 * Notifications that a record module started or finished its video and audio files, or that a
 * capture finished.
 */
#nullable enable
namespace Components.UI.Services.Interfaces.Services
{
    public interface IFC3ThirdParty
    {
        void NotifyRecordStarted(int recordModuleIndex, string videoFilePath, string audioFilePath);
        void NotifyRecordFinished(int recordModuleIndex, string videoFilePath, string audioFilePath);
        void NotifyCaptureFinished(string path);
    }
}
#nullable disable

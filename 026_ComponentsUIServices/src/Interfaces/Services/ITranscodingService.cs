/*
 * Starts or cancels transcoding from source to destination, or creates a transcoder item.
 */
using System.Threading;
using Components.UI.Services.Interfaces.Entities;

#nullable enable
namespace Components.UI.Services.Interfaces.Services
{
    public interface ITranscodingService
    {
        /// <summary>
        /// Returns whether transcoding started; result may be null.
        /// </summary>
        bool StartTranscoding(string source, string destination, out IImportableItem? result);
        void CancelTranscoding();

        IImportableItem? CreateTranscoder(string source, string destination, bool force_copy, EventWaitHandle wait_handle);
    }
}
#nullable disable

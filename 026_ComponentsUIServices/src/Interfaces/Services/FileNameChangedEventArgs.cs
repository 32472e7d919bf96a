using System;

namespace Components.UI.Services.Interfaces.Services
{
    /// <summary>
    /// Raised through IFileNotificationService.FileNameChanged.
    /// </summary>
    public class FileNameChangedEventArgs : EventArgs
    {
    }
}

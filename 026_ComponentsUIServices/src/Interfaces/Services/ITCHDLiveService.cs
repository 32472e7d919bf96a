using System;
using System.Collections.Generic;
using System.Windows;
using Components.UI.Services.Interfaces.Entities;

#nullable enable
namespace Components.UI.Services.Interfaces.Services
{
    /// <summary>
    /// Expose TC HD live service
    /// Service name: "TCHDLiveService"
    /// </summary>
    public interface ITCHDLiveService
    {
        /// <summary>
        /// Fires when a change in TC HD live resource acquisition state takes effect.
        /// </summary>
        public event EventHandler? ConfigProcessed;

        /// <summary>
        /// Lists the DDR indices used for replay.
        /// </summary>
        public int[] DDRIndeciesForReplay { get; }

        /// <summary>
        /// Get preference as of 17-09-15
        /// </summary>
        public double BoostNonNativeClipsDb { get; }

        /// <summary>Autoplay holder in NetOut is a toggleswitch</summary>
        public bool IsAutoPlayEnabledForMEs { get; }

        /// <summary>Direct access to the timecode server (for NetOut)</summary>
        public ITimecodeServer TimecodeServer { get; }

        ///<summary>Access to the external input source controllers so NetOut can provide sources with selected device for a given input.</summary>
        public IReadOnlyList<IExternalInputSourceController> ExternalInputSourceControllers { get; }

        /// <summary>
        /// Use to offload GL context intercation to the live instance.
        /// Otherwise pips may transition or resize abruptly.
        /// </summary>
        public void ProcessMonitorsSizeChange();

        /// <summary>
        /// The current TC HD app will attach previews to its GLControl, and on window resize, updates layouts and then monitor sizes.
        /// NetOut does not have that GL control, but it has chosen to work with the TCHD opengl context on the same UI thread.
        /// 
        /// This method allows NetOut (or another app) to work with the TCHD opengl context. It leverages the app's shared opengl context.
        /// This method notifies the server that the NetOut UI has been resized, and that layout may have changed.
        /// 
        /// When the NetOut CACEF UI attaches a monitor, The server will call painter refresh, and that will notify the app to do its sizing
        /// dance on the OpenGL context.
        /// </summary>
        public void AttachPreviewToOpenGL(object preview);

        /// <summary>
        /// Is like AttachPreviewToOpenGL, but in this case, important if this is called when the preview is removed. Needed so
        /// that NetOut does not hold a reference to the monitor that was just removed/deleted.
        /// </summary>
        public void RemovePreviewFromOpenGL(object preview);

        /// <summary>
        /// Opens the PTZ presets window for the given column. The window will auto-size itself on the opengl context.
        /// </summary>
        public void ShowPTZPresets(object column, bool auto_close = true);

        /// <summary>
        /// Shows the configuration panel for a given panel.
        /// </summary>
        public void ShowConfigPanel(FrameworkElement target, object data, object? column = null);
    }
}
#nullable disable

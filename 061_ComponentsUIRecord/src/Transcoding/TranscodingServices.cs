using Components.UI.Services.Interfaces.Services;

namespace Components.UI.Record.Transcoding
{
    /// <summary>
    /// The transcoding service that recordings are handed to, once the host has registered one.
    /// </summary>
    public static class TranscodingServices
    {
        private static bool ms_initialized;

        public static ITranscodingService Service { get; private set; }

        /// <summary>
        /// Starts following the registered transcoding service (once per process).
        /// </summary>
        public static void Initialize()
        {
            if (ms_initialized)
                return;
            ms_initialized = true;
            ServiceResolver.AddServiceNotifier<ITranscodingService>(service => Service = service);
        }
    }
}

// Replacement for Components.UI.Controls' LazySingleton, written from its callers.
using System;

namespace Components.UI.Controls.Utilities
{
    /// <summary>
    /// One shared instance of T per process, created on first use (thread-safe).
    /// </summary>
    public class LazySingleton<T> where T : new()
    {
        private static readonly Lazy<T> ms_instance = new Lazy<T>(() => new T());

        public static T Instance
        {
            get { return ms_instance.Value; }
        }
    }
}

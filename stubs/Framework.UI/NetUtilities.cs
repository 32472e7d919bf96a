// Replacement for Framework.UI's dispatcher helpers (NetUtilities), written from its callers.
using System;
using System.Windows;
using System.Windows.Threading;

namespace Framework.UI
{
    public static class NetUtilities
    {
        /// <summary>
        /// Runs the action on the application's UI thread and waits for it; runs it at once when
        /// already there or when there is no application.
        /// </summary>
        public static void InvokeIfNecessary(Action action)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// Queues the action on the application's UI thread without waiting; runs it at once when
        /// already there or when there is no application.
        /// </summary>
        public static void BeginInvokeIfNecessary(Action action)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action);
            }
        }
    }
}

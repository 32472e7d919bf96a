// Replacement for Components.UI.Config's exception log (ExceptionLogger), written from its callers.
using System;
using System.Diagnostics;

namespace Components.UI.Config
{
    public static class ExceptionLogger
    {
        /// <summary>
        /// Whether exceptions also go to the product's log file; no log file is kept here.
        /// </summary>
        public static bool EnableExceptionFileLogger { get; set; }

        public static void LogException(Exception ex)
        {
            Trace.WriteLine("Exception: " + ex);
        }

        /// <summary>
        /// Runs the action; an exception it throws is logged instead of passed on.
        /// </summary>
        public static void PerformActionAndLogExceptions(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        /// <summary>
        /// Runs the action with its argument; an exception it throws is logged instead of passed on.
        /// </summary>
        public static void PerformActionAndLogExceptions<T>(Action<T> action, T argument)
        {
            try
            {
                action(argument);
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }
    }
}

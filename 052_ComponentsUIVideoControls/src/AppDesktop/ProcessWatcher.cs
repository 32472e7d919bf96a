using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// Polls the machine's processes for the app desktop: once a second every registered app gets
    /// the current process list (SetProcesses) and updates its running state, window and position
    /// (Update). The first registration starts the polling.
    /// </summary>
    public static class ProcessWatcher
    {
        private static readonly TimeSpan ms_interval = TimeSpan.FromSeconds(1);
        private static readonly List<AppModel> ms_appModels = new List<AppModel>();
        private static Timer ms_timer;
        private static int ms_polling;

        public static void RegisterAppModel(AppModel appModel)
        {
            lock (ms_appModels)
            {
                if (!ms_appModels.Contains(appModel))
                {
                    ms_appModels.Add(appModel);
                }
                if (ms_timer == null)
                {
                    ms_timer = new Timer(_ => Poll(), null, TimeSpan.Zero, ms_interval);
                }
            }
        }

        private static void Poll()
        {
            // A poll that takes longer than the interval is not overlapped by the next one.
            if (Interlocked.Exchange(ref ms_polling, 1) == 1)
            {
                return;
            }
            try
            {
                List<AppModel> appModels;
                lock (ms_appModels)
                {
                    appModels = ms_appModels.ToList();
                }
                List<Process> processes = Process.GetProcesses().ToList();
                foreach (AppModel appModel in appModels)
                {
                    appModel.SetProcesses(processes);
                    appModel.Update();
                }
            }
            catch
            {
                // The next poll tries again.
            }
            finally
            {
                Interlocked.Exchange(ref ms_polling, 0);
            }
        }
    }
}

using System.Diagnostics;
using System.Reactive.Subjects;

namespace ZalroZa
{
    /// <summary>
    /// A Process that carries the id of the desktop item it launched, so exit handlers can tell
    /// which item ended.
    /// </summary>
    public class AppDesktopProcess : Process
    {
        public delegate void ProcessHasExited(int id);
        public event ProcessHasExited AppDesktopProcessExited;    

        public AppDesktopProcess(int appDesktopItemID)
        {
            AppDesktopItemID = appDesktopItemID;
        }

        public int AppDesktopItemID { get; private set; }

        /// <summary>
        /// Opens fileName through the shell. A failure to start throws to the caller.
        /// </summary>
        public void StartProcess(string fileName)
        {
            ProcessStartInfo info = new ProcessStartInfo {FileName = fileName, UseShellExecute = true};
            this.StartInfo = info;
            this.Start();
        }


        

    }
}

/*
 * Loads a list of process names from an XML file and ends every running process with one of those
 * names. Entries marked as services are first matched to a running service with the same name
 * whose process ID equals the process found, and that service is stopped through the service
 * controller. Processes that are not matched this way are killed directly. A missing or unreadable
 * list file makes the call do nothing, and failures on single processes are ignored.
 */
using System;
using System.Collections;
using System.IO;
using System.ServiceProcess;
using System.Xml.Serialization;

namespace PrisaDex.XDControlPanel
{
    /// <summary>
    /// One list entry: Name is matched against process names and service names, and IsService
    /// chooses whether a service stop is tried before a kill.
    /// </summary>
    [Serializable()]
    public class SafeProcessTask
    {
        [XmlAttribute]
        public string Name;
        
        [XmlAttribute]
        public string Description;
        
        [XmlAttribute]
        public bool IsService;
    }

    /// <summary>
    /// Maps to XML where the root holds a Tasks element containing one Task element per entry, with
    /// Name, Description and IsService as attributes.
    /// </summary>
    [Serializable()]
    public class ProcessList
    {
        [XmlArray("Tasks"), XmlArrayItem(typeof(SafeProcessTask), ElementName = "Task")]
        public ArrayList Tasks = new ArrayList();
    }

    public class SafeProcess
    {
        /// <summary>
        /// Works synchronously and can block for up to 3 seconds per stopped service.
        /// </summary>
        public static void Clean(string BlacklistFilePath )
        {
            // A missing file returns without doing anything.
            if ( File.Exists( BlacklistFilePath ) )
            {
                XmlSerializer ser = new XmlSerializer(typeof(ProcessList));

                FileStream file = null;
                ProcessList PList = null;

                // If deserialization throws, the file is closed and the method returns without
                // touching any process.
                try
                {
                    file = File.OpenRead(BlacklistFilePath);
                    PList = ser.Deserialize(file) as ProcessList;

                    file.Close();
                }
                catch ( Exception )
                {
                    // Close the file
                    if (file != null)
                        file.Close();

                        return;
                }

                if (PList != null)
                {
                    // The list of services is read once and reused for every task and process.
                    ServiceController[] services = ServiceController.GetServices();

                    foreach (SafeProcessTask task in PList.Tasks)
                    {
                        if (!string.IsNullOrEmpty(task.Name))
                        {
                            // Every running process whose name equals the task name is handled, so
                            // an entry can end several processes.
                            foreach (System.Diagnostics.Process proc in System.Diagnostics.Process.GetProcessesByName(task.Name))
                            {
                                // protected against an unknown exception being thrown by this.
                                try
                                {
                                    // For a service entry, a direct kill is done only when no
                                    // running service with this name has the same process ID.
                                    if (task.IsService)
                                    {
                                        bool killed = false;

                                        // Because apparently we can't seem to read process service status without first killing it we have to stop the service and then wait for it to stop
                                        foreach (ServiceController svr in services)
                                        {
                                            if (svr.ServiceName == task.Name && svr.Status == ServiceControllerStatus.Running)
                                            {
                                                // Just get the actual PID from the service
                                                System.Management.ManagementObject service = new System.Management.ManagementObject("Win32_service.Name='" + svr.ServiceName + "'");
                                                // Win32_Service is read through WMI to get the
                                                // service's process ID, which is compared with the
                                                // process found by name.
                                                UInt32 processId = (UInt32)service.GetPropertyValue("ProcessId");

                                                if (proc.Id == processId)
                                                {
                                                    killed = true;
                                                    // If the service does not stop within 3 seconds,
                                                    // WaitForStatus throws, the empty catch below
                                                    // swallows it, and the loop moves on to the next
                                                    // process.
                                                    if (svr.CanStop)
                                                    {
                                                        svr.Stop();
                                                        svr.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(3));
                                                    }
                                                    else
                                                    {
                                                        FrameWork.Win32Utilities.Utilities
                                                            .FrameworkDebugOutput("Could not stop blacklisted service " + task.Name);
                                                    }
                                                }
                                            }
                                        }
                                        // A matched service that cannot be stopped still counts as
                                        // handled, so its process is not killed here.
                                        if (!killed)
                                        {
                                            if (!proc.HasExited)
                                                proc.Kill();
                                        }
                                    }
                                    else
                                    {
                                        // HasExited is checked first, because the process may have
                                        // ended since the list of processes was taken.
                                        if (!proc.HasExited)
                                            proc.Kill();
                                    }
                                }
                                catch
                                {
                                    
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

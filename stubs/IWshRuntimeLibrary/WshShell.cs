// Replacement for the Windows Script Host object model's shell (IWshRuntimeLibrary), written from its callers: the COM reference is not built here.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// Windows' own WScript.Shell object, reached by late binding. Where Windows Script Host is
    /// not there, creating it throws a COMException.
    /// </summary>
    public class WshShell
    {
        private readonly object m_shell;

        public WshShell()
        {
            Type type = OperatingSystem.IsWindows() ? Type.GetTypeFromProgID("WScript.Shell") : null;
            if (type == null)
            {
                throw new COMException("WScript.Shell is not registered on this machine.");
            }
            m_shell = Activator.CreateInstance(type);
        }

        /// <summary>
        /// The shortcut at the path (an IWshShortcut), read by Windows.
        /// </summary>
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(Invoke(m_shell, "CreateShortcut", BindingFlags.InvokeMethod, pathLink));
        }

        private static object Invoke(object target, string name, BindingFlags flags, params object[] args)
        {
            return target.GetType().InvokeMember(name, flags, null, target, args);
        }

        private sealed class WshShortcut : IWshShortcut
        {
            private readonly object m_shortcut;

            public WshShortcut(object shortcut)
            {
                m_shortcut = shortcut;
            }

            public string FullName => Get("FullName");
            public string TargetPath => Get("TargetPath");
            public string WorkingDirectory => Get("WorkingDirectory");
            public string IconLocation => Get("IconLocation");
            public string Arguments => Get("Arguments");

            private string Get(string property)
            {
                return (string)Invoke(m_shortcut, property, BindingFlags.GetProperty);
            }
        }
    }
}

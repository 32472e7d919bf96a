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
        /// Windows' special folders (such as "Desktop"), by name.
        /// </summary>
        public IWshCollection SpecialFolders => new WshCollection(Invoke(m_shell, "SpecialFolders", BindingFlags.GetProperty));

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
            public string TargetPath { get => Get("TargetPath"); set => Set("TargetPath", value); }
            public string WorkingDirectory { get => Get("WorkingDirectory"); set => Set("WorkingDirectory", value); }
            public string IconLocation { get => Get("IconLocation"); set => Set("IconLocation", value); }
            public string Arguments { get => Get("Arguments"); set => Set("Arguments", value); }

            public void Save()
            {
                Invoke(m_shortcut, "Save", BindingFlags.InvokeMethod);
            }

            private string Get(string property)
            {
                return (string)Invoke(m_shortcut, property, BindingFlags.GetProperty);
            }

            private void Set(string property, string value)
            {
                Invoke(m_shortcut, property, BindingFlags.SetProperty, value);
            }
        }

        private sealed class WshCollection : IWshCollection
        {
            private readonly object m_collection;

            public WshCollection(object collection)
            {
                m_collection = collection;
            }

            public object Item(ref object index)
            {
                return Invoke(m_collection, "Item", BindingFlags.InvokeMethod, index);
            }
        }
    }
}

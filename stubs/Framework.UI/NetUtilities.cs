// Replacement for Framework.UI's dispatcher and local-network helpers (NetUtilities), written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Threading;

namespace Framework.UI
{
    public static class NetUtilities
    {
        /// <summary>
        /// The endpoint written as "address:port" (IPv6 in brackets); null when the text is not
        /// one.
        /// </summary>
        public static IPEndPoint CreateIPEndPoint(string endPoint)
        {
            return IPEndPoint.TryParse(endPoint ?? string.Empty, out IPEndPoint result) ? result : null;
        }

        /// <summary>
        /// Whether the assembly holds the WPF resource of that relative path (as a pack URI
        /// "pack://application:,,,/&lt;assembly&gt;;component/&lt;path&gt;" finds it).
        /// </summary>
        public static bool ResourceExists(System.Reflection.Assembly assembly, string path)
        {
            string resources = assembly.GetName().Name + ".g.resources";
            using (var stream = assembly.GetManifestResourceStream(resources))
            {
                if (stream == null)
                {
                    return false;
                }
                using (var reader = new System.Resources.ResourceReader(stream))
                {
                    string key = path.Replace('\\', '/').TrimStart('/').ToLowerInvariant();
                    foreach (System.Collections.DictionaryEntry entry in reader)
                    {
                        if (string.Equals(entry.Key as string, key, StringComparison.Ordinal))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the action on the application's UI thread and waits for it; runs it at once when
        /// already there or when there is no application.
        /// </summary>
        public static void InvokeIfNecessary(Action action)
        {
            InvokeIfNecessary(action, DispatcherPriority.Send);
        }

        /// <summary>
        /// Runs the action on the application's UI thread at the given priority and waits for it;
        /// runs it at once when already there or when there is no application.
        /// </summary>
        public static void InvokeIfNecessary(Action action, DispatcherPriority priority)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action, priority);
            }
        }

        /// <summary>
        /// Runs the action with its argument on the application's UI thread and waits for it.
        /// </summary>
        public static void InvokeIfNecessary<T>(Action<T> action, T argument)
        {
            InvokeIfNecessary(() => action(argument));
        }

        /// <summary>
        /// Runs the function on the application's UI thread and gives its result; runs it at once
        /// when already there or when there is no application.
        /// </summary>
        public static T InvokeIfNecessary<T>(Func<T> function)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                return function();
            }
            return dispatcher.Invoke(function);
        }

        /// <summary>As InvokeIfNecessary(Action&lt;T&gt;, T), with two values.</summary>
        public static void InvokeIfNecessary<T1, T2>(Action<T1, T2> action, T1 value1, T2 value2)
        {
            InvokeIfNecessary(() => action(value1, value2));
        }

        /// <summary>
        /// Queues the action on the application's UI thread without waiting; runs it at once when
        /// already there or when there is no application.
        /// </summary>
        public static void BeginInvokeIfNecessary(this Action action)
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

        /// <summary>
        /// Runs the action with the value on the application's UI thread: at once when called from
        /// it (or when there is no application), else queued without waiting.
        /// </summary>
        public static void BeginInvokeIfNecessary<T>(Action<T> action, T value)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action(value);
            }
            else
            {
                dispatcher.BeginInvoke(action, value);
            }
        }

        /// <summary>
        /// Runs the action with the three values on the application's UI thread: at once when
        /// called from it (or when there is no application; then there is no operation, null),
        /// else queued, and the queued operation is handed back for the caller to wait on.
        /// </summary>
        public static DispatcherOperation BeginInvokeIfNecessaryWithResult<T1, T2, T3>(Action<T1, T2, T3> action, T1 value1, T2 value2, T3 value3)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action(value1, value2, value3);
                return null;
            }
            return dispatcher.BeginInvoke(action, value1, value2, value3);
        }

        /// <summary>
        /// Queues the action on the application's UI thread at the given priority without waiting;
        /// runs it at once when there is no application.
        /// </summary>
        public static void BeginInvokeIfNecessary(this Action action, DispatcherPriority priority)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action, priority);
            }
        }

        /// <summary>
        /// Queues the action on the application's UI thread, so it runs after what that thread is
        /// doing now (even when called from it); runs it at once when there is no application.
        /// </summary>
        public static void Dispatch(this Action action)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action);
            }
        }

        /// <summary>
        /// Makes the culture of the name (such as "en-US") the culture and UI culture of the
        /// calling thread and of every thread started after.
        /// </summary>
        public static void SetApplicationLocale(string locale)
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.GetCultureInfo(locale);
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = culture;
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
        }

        /// <summary>
        /// The IPv4 addresses of this machine's network interfaces that are up, and of its loopback.
        /// </summary>
        public static IEnumerable<IPAddress> GetLocalIPAddresses()
        {
            return LocalIPv4Addresses().Select(unicast => unicast.Address).ToList();
        }

        /// <summary>
        /// Whether the address lies in the subnet of one of the given local addresses, each masked
        /// with the mask of the interface that holds it (a local address that no interface holds
        /// matches only itself).
        /// </summary>
        public static bool IsInSameSubnet(this IEnumerable<IPAddress> localAddresses, IPAddress address)
        {
            if (localAddresses == null || address == null || address.AddressFamily != AddressFamily.InterNetwork)
            {
                return false;
            }

            List<UnicastIPAddressInformation> unicasts = LocalIPv4Addresses().ToList();
            byte[] remote = address.GetAddressBytes();
            foreach (IPAddress local in localAddresses.Where(a => a != null && a.AddressFamily == AddressFamily.InterNetwork))
            {
                UnicastIPAddressInformation unicast = unicasts.FirstOrDefault(u => u.Address.Equals(local));
                byte[] mask = unicast != null && unicast.IPv4Mask != null ? unicast.IPv4Mask.GetAddressBytes() : new byte[] { 255, 255, 255, 255 };
                byte[] own = local.GetAddressBytes();
                if (Enumerable.Range(0, 4).All(i => (own[i] & mask[i]) == (remote[i] & mask[i])))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first IPv4 address of this machine's network interfaces that are up, other than a
        /// loopback address, as text; null when there is none.
        /// </summary>
        public static string GetLocalIPAddressString()
        {
            return LocalIPv4Addresses().Select(unicast => unicast.Address).FirstOrDefault(address => !IPAddress.IsLoopback(address))?.ToString();
        }

        private static IEnumerable<UnicastIPAddressInformation> LocalIPv4Addresses()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(ni => ni.OperationalStatus == OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                .SelectMany(ni => ni.GetIPProperties().UnicastAddresses)
                .Where(unicast => unicast.Address.AddressFamily == AddressFamily.InterNetwork);
        }
    

        private static volatile bool ms_applicationExited;

        /// <summary>
        /// Whether the application has begun to shut down: its dispatcher is ending, or the host
        /// said so (setting it true as it starts to close, so that waiting loops end at once).
        /// </summary>
        public static bool ApplicationExited
        {
            get
            {
                if (ms_applicationExited)
                {
                    return true;
                }
                Application application = Application.Current;
                return application != null && application.Dispatcher.HasShutdownStarted;
            }
            set
            {
                ms_applicationExited = value;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace Components.UI.Services.Interfaces.Services
{
    /// <summary>
    /// The registry of services by contract: what a host registers under a contract is what the
    /// parts resolve under it. A part that needs a service before its host registers it leaves a
    /// notifier, which is called with each service registered under that contract.
    /// </summary>
    public static class ServiceResolver
    {
        private static readonly object ms_lock = new object();
        private static readonly Dictionary<Type, object> ms_services = new Dictionary<Type, object>();
        private static readonly Dictionary<Type, List<Delegate>> ms_notifiers = new Dictionary<Type, List<Delegate>>();

        /// <summary>
        /// Registers the service under T, replacing any earlier one, then hands it to the notifiers
        /// left for T.
        /// </summary>
        public static void Register<T>(T service)
        {
            Action<T>[] notifiers;
            lock (ms_lock)
            {
                ms_services[typeof(T)] = service;
                notifiers = ms_notifiers.TryGetValue(typeof(T), out List<Delegate> list) ? list.Cast<Action<T>>().ToArray() : new Action<T>[0];
            }

            foreach (Action<T> notifier in notifiers)
            {
                notifier(service);
            }
        }

        /// <summary>
        /// The service registered under T, or the default (null) when there is none.
        /// </summary>
        public static T ResolveService<T>()
        {
            lock (ms_lock)
            {
                return ms_services.TryGetValue(typeof(T), out object service) ? (T)service : default(T);
            }
        }

        /// <summary>
        /// Calls the notifier with the service registered under T: at once when there is one, and
        /// again each time one is registered.
        /// </summary>
        public static void AddServiceNotifier<T>(Action<T> notifier)
        {
            object service;
            bool registered;
            lock (ms_lock)
            {
                if (!ms_notifiers.TryGetValue(typeof(T), out List<Delegate> list))
                {
                    ms_notifiers[typeof(T)] = list = new List<Delegate>();
                }
                list.Add(notifier);
                registered = ms_services.TryGetValue(typeof(T), out service);
            }

            if (registered)
            {
                notifier((T)service);
            }
        }
    }
}

/*
 * Provides, process-wide, IPSourceNotifier objects keyed by a save name. The static constructor
 * creates the single instance and registers it with ServiceResolver as the ISourceService.
 * GetNotifierForExternalInputViewModel creates one notifier per lower-cased name on first request
 * and caches it. Every notifier made by an instance shares that instance's IdentifySources object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Components.UI.Switcher;
using Framework.UI.Video.AudioControl;
using Framework.UI.Video.RemoteSource;
using Components.UI.Services;
using Components.UI.Services.Interfaces.Services;

namespace Components.UI.Ext
{
    /// <summary>
    /// External IP Source provider with RemoteSouce context
    /// Allows applications to get IP Sources & find their status
    /// </summary>
     public class IPSourceService : ISourceService, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// One IdentifySources per service instance, handed to every notifier it creates.
        /// </summary>
        private readonly IdentifySources m_identify_sources;
        private static object _syncSingleton;

 		#region ctors

        /// <summary>
        /// The CLR runs this once before first use of the type, so Singleton is assigned and
        /// registered before any caller can read it.
        /// </summary>
        static IPSourceService()
        {
            _syncSingleton = new Object();
            if (Singleton == null)
            {
                lock (_syncSingleton)
                {
                    if (Singleton == null)
                    {
                        Singleton = new IPSourceService();
                        ServiceResolver.Register<ISourceService>(Singleton);
                    }
                }
            }
        }

        public static IPSourceService Singleton
        {
            get;
            private set;
        }

        /// <summary>
        /// Keyed by lower-cased save names; entries are never removed.
        /// </summary>
        protected Dictionary<String, IPSourceNotifier> _notifierDict = new Dictionary<String, IPSourceNotifier>();


        public IPSourceService()
        {
            m_identify_sources = new IdentifySources("RemoteSource.identify_sources");
        }

        #endregion ctors

        public IEnumerable<ISourceNotifier> IpNotifiers
        {
            get { return _notifierDict.Values; }
        }

        /// <summary>
        /// Returns the cached notifier for the name, or creates and stores a new one.
        /// </summary>
        public ISourceNotifier GetNotifierForExternalInputViewModel(string saveName)
        {
            IPSourceNotifier ipNotifier;
            // Lower-casing the key means "Cam1" and "cam1" share one notifier.
            _notifierDict.TryGetValue(saveName.ToLower(), out ipNotifier);
            if (ipNotifier == null)
            {                
                ipNotifier = new IPSourceNotifier(this, m_identify_sources);
                _notifierDict[saveName.ToLower()] = ipNotifier;
            }
            return ipNotifier;
        }

        /// <summary>
        /// Plain flag with no change notification; OnPropertyChanged is not called from its setter.
        /// </summary>
        public bool LoadCompleted { get; set; }
        
        protected void OnPropertyChanged(string prop) 
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(prop)); }
        }   

    }
}

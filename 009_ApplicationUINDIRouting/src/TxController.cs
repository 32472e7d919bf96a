/*
 * Discovers NDI sources through the native finder library and keeps a tree of senders, grouped by
 * host, in the bound collection. The constructor creates a finder, takes its update handle and
 * starts a background loop that waits on that handle. On each signal the loop queues one rebuild
 * on the WPF dispatcher. The rebuild reads the native source array, drops routing-server entries
 * and repeated names, refills SourceNames and _sources, and reconciles host nodes. The 64-bit or
 * 32-bit DLL is chosen by process pointer size, and the finalizer destroys the finder.
 */
using FrameWork.Communication4.CLR;
using static FrameWork.Data.Network.NDI.router;
using static FrameWork.Data.Network.NDI.router.Types;
using Framework.UI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Collections.ObjectModel;

namespace Application.UI.NDIRouting
{
    #region TxController

    public class TxController
    {
        #region SandardInterfaces

        /// <summary>
        /// Sequential layout makes field order match the native descriptor, so fields must not be
        /// reordered.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NDI_find_create_desc
        {
            /* The list of extra groups to look in for sources. This can be NULL, which means the "public" group. THIS MIGHT NOT
            * EXIST for a sources lifetime and will need to be copied. */
            public System.IntPtr p_groups;

            /* Should we find sources with local only? This means that they are only locally accessible. */
            public bool filter_local_sources;

            /// <summary>
            /// InitRemoteIdentifySources never sets these three pointers, so they stay zero from
            /// the default constructor.
            /// </summary>
            public System.IntPtr p_extra_ips;

            public System.IntPtr p_directory_service_ip;
            public System.IntPtr p_config_data;
        }

        /// <summary>
        /// Both strings belong to the native finder; UpdateHostTreeViewModel decodes p_ndi_name
        /// into a managed string before releasing the array.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NDI_recv_source_desc
        {
            /* A UTF8 string of the name of the source. This will have a form such as  "MY-COMPUTER-NAME (SourceName)" */
            public System.IntPtr p_ndi_name;

            /* A UTF8 string specifing the name of the sources URL. Although it is not expected, this can be NULL in which case it will
            * be ignored. */
            public System.IntPtr p_url_address;
        }

        /// <summary>
        /// Backed by uint to match the native field size. Only the routing-server value changes
        /// behavior: those sources are skipped.
        /// </summary>
        public enum NDI_find_source_type : uint
        {
            NDI_find_source_type_unknown = 0,
            NDI_find_source_type_plugin = 1,
            NDI_find_source_type_routing = 2,
            NDI_find_source_type_routing_server = 3,
        }

        /// <summary>
        /// One element of the array returned by NDI_find_get_sources; its stride is taken from
        /// Marshal.SizeOf.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NDI_find_source_desc
        {
            public NDI_recv_source_desc source;
            public NDI_find_source_type source_type;
        }

    #endregion

        #region PInvokes

        /// <summary>
        /// Each native function is declared twice, once per DLL bitness, under the same entry
        /// point. The static wrappers below pick one by IntPtr.Size. The attribute skips the
        /// runtime security stack walk on each call.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        internal static class UnsafeNativeMethods
        {
			/// <summary>
			/// DllImport resolves a library on first call, so only the DLL matching the process
			/// bitness is ever loaded.
			/// </summary>
			[DllImport("Processing.NDI.Find.x64.dll", EntryPoint = "NDI_find_create", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
			internal static extern IntPtr NDI_find_create_64(ref NDI_find_create_desc p_create_desc);
			[DllImport("Processing.NDI.Find.x86.dll", EntryPoint = "NDI_find_create", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
			internal static extern IntPtr NDI_find_create_32(ref NDI_find_create_desc p_create_desc);

			/// <summary>
			/// Destroy a finder instance and all associated resources.
			/// </summary>
			[DllImport("Processing.NDI.Find.x64.dll", EntryPoint = "NDI_find_destroy", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
			internal static extern IntPtr NDI_find_destroy_64(IntPtr p_instance);
			[DllImport("Processing.NDI.Find.x86.dll", EntryPoint = "NDI_find_destroy", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
			internal static extern IntPtr NDI_find_destroy_32(IntPtr p_instance);

			/// <summary>
			/// Get the update event of finder
			/// </summary>
			[DllImport("Processing.NDI.Find.x64.dll", EntryPoint = "NDI_find_get_update_HANDLE", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
			internal static extern IntPtr NDI_find_get_update_HANDLE_64(IntPtr p_instance);
			[DllImport("Processing.NDI.Find.x86.dll", EntryPoint = "NDI_find_get_update_HANDLE", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
			internal static extern IntPtr NDI_find_get_update_HANDLE_32(IntPtr p_instance);

			/// <summary>
			/// Get the current list of sources. This can be called at any time, but the data is guaranteed to be valid until the next
			/// time this function is called or until the NDI find instance is destroyed.
			/// </summary>
			[DllImport("Processing.NDI.Find.x64.dll", EntryPoint = "NDI_find_get_sources", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
			internal static extern IntPtr NDI_find_get_sources_64(IntPtr p_instance, ref UInt32 p_no_sources);
			[DllImport("Processing.NDI.Find.x86.dll", EntryPoint = "NDI_find_get_sources", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
			internal static extern IntPtr NDI_find_get_sources_32(IntPtr p_instance, ref UInt32 p_no_sources);

			[DllImport("Processing.NDI.Find.x64.dll", EntryPoint = "NDI_find_get_sources", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
			internal static extern void NDI_find_free_sources_64(IntPtr p_instance, ref IntPtr p_sources_list);
			[DllImport("Processing.NDI.Find.x86.dll", EntryPoint = "NDI_find_get_sources", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
			internal static extern void NDI_find_free_sources_32(IntPtr p_instance, ref IntPtr p_sources_list);
        }

        /// <summary>
        /// IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one. Callers treat a zero return
        /// as failure to create a finder.
        /// </summary>
        public static IntPtr NDI_find_create(ref NDI_find_create_desc p_create_desc)
        {
            if (8 == IntPtr.Size)
            {
                return UnsafeNativeMethods.NDI_find_create_64(ref p_create_desc);
            }
            else
            {
                return UnsafeNativeMethods.NDI_find_create_32(ref p_create_desc);
            }
        }
        /// <summary>
        /// The native return value is discarded.
        /// </summary>
        public static void find_destroy(IntPtr p_instance)
        {
            if (8 == IntPtr.Size)
            {
                UnsafeNativeMethods.NDI_find_destroy_64(p_instance);
            }
            else
            {
                UnsafeNativeMethods.NDI_find_destroy_32(p_instance);
            }
        }
        /// <summary>
        /// The returned handle is what StartUpdates blocks on.
        /// </summary>
        public static IntPtr NDI_find_get_update_HANDLE(IntPtr p_instance)
        {
            if (8 == IntPtr.Size)
            {
                return UnsafeNativeMethods.NDI_find_get_update_HANDLE_64(p_instance);
            }
            else
            {
                return UnsafeNativeMethods.NDI_find_get_update_HANDLE_32(p_instance);
            }
        }
        /// <summary>
        /// Writes the element count into p_no_sources and returns the address of the first element.
        /// </summary>
        public static IntPtr NDI_find_get_sources(IntPtr p_instance, ref UInt32 p_no_sources)
        {
            if (8 == IntPtr.Size)
            {
                return UnsafeNativeMethods.NDI_find_get_sources_64(p_instance, ref p_no_sources);
            }
            else
            {
                return UnsafeNativeMethods.NDI_find_get_sources_32(p_instance, ref p_no_sources);
            }
        }
        public static void NDI_find_free_sources(IntPtr p_instance, IntPtr p_sources_list)
        {
            if (8 == IntPtr.Size)
            {
                UnsafeNativeMethods.NDI_find_free_sources_64(p_instance, ref p_sources_list);
            }
            else
            {
                UnsafeNativeMethods.NDI_find_free_sources_32(p_instance, ref p_sources_list);
            }
        }

        #endregion

        /// <summary>
        /// Distinct source names in discovery order, routing-server entries excluded; cleared and
        /// refilled on every rebuild that gets a source array.
        /// </summary>
        public List<string> SourceNames { get; private set; } = new List<string>();

        [DllImport("kernel32.dll", EntryPoint = "WaitForSingleObject", SetLastError = true)]
        static extern uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);

        /// <summary>
        /// Zero until a finder exists. If creation fails, each rebuild tries again.
        /// </summary>
        private IntPtr _NdiFind = IntPtr.Zero;
        /// <summary>
        /// Keyed by full name; the first descriptor seen for a name is kept.
        /// </summary>
        private Dictionary<string, NDI_find_source_desc> _sources = new Dictionary<string, NDI_find_source_desc>();

        /// <summary>
        /// Stays zero if the constructor could not create a finder.
        /// </summary>
        IntPtr m_UpdateHandle { get; set; } = IntPtr.Zero;

        IList<TxHostTreeItemVM> _ViewModel;

        /// <summary>
        /// The update handle is fetched only when a finder was created, but the wait loop starts in
        /// either case.
        /// </summary>
        public TxController(ObservableCollection<TxHostTreeItemVM> viewModel)
        {
            _ViewModel = viewModel;

            if (_NdiFind == IntPtr.Zero)
            {
                InitRemoteIdentifySources();
            }

            if (_NdiFind != IntPtr.Zero)
            {
                m_UpdateHandle = NDI_find_get_update_HANDLE(_NdiFind);
            }

            StartUpdates();
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the object, since the class has no other
        /// release path.
        /// </summary>
        ~TxController()
        {
            if (_NdiFind != IntPtr.Zero)
            {
                find_destroy(_NdiFind);
                _NdiFind = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Being async void, the method returns to the constructor at the first await. The loop
        /// then occupies a thread-pool thread for the life of the process. It waits with no
        /// timeout, and any result other than 0xffffffff posts an update.
        /// </summary>
        private async void StartUpdates()
        {
            await Task.Run(async () =>
            {
                while (true)
                {
                    uint nResult = WaitForSingleObject(m_UpdateHandle, 0xffffffff);
                    if (!nResult.Equals(0xffffffff))
                    {
                        PostDataChanged();
                    }
                }
            });
        }

        /// <summary>
        /// Called from the background thread. The lock serializes callers. Only the 0-to-1 flag
        /// swap queues a DoPendingUpdate, so signals arriving while one is queued add nothing; the
        /// queued rebuild reads the whole current list anyway.
        /// </summary>
        protected void PostDataChanged()
        {
            lock (_protoLock)
            {
                if (System.Windows.Application.Current != null)
                {
                    if (System.Windows.Application.Current.Dispatcher != null)
                    {
                        if (!System.Windows.Application.Current.Dispatcher.HasShutdownStarted)
                        {
                            if (Interlocked.CompareExchange(ref _pending_update, 1, 0) == 0)
                            {
                                System.Windows.Application.Current.Dispatcher.BeginInvoke(
                                    System.Windows.Threading.DispatcherPriority.Input,
                                    new Action(() =>
                                    {
                                        DoPendingUpdate();
                                    })
                                );
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Runs on the dispatcher thread. The flag is reset after the rebuild, including its early
        /// returns, so the next signal can queue another.
        /// </summary>
        protected void DoPendingUpdate()
        {
            UpdateHostTreeViewModel();
            _pending_update = 0;
        }

        /// <summary>
        /// If no finder can be created, or the source array pointer is zero, this returns before
        /// clearing anything, and the previous names and tree stay as they were.
        /// </summary>
        protected void UpdateHostTreeViewModel()
        {
            List<TxHostTreeItemVM> hosts = new List<TxHostTreeItemVM>();

            TxHostTreeItemVM host = new TxHostTreeItemVM("");

            if (_NdiFind == IntPtr.Zero)
            {
                InitRemoteIdentifySources();
            }

            if (_NdiFind != IntPtr.Zero)
            {
                UInt32 no_sources = 0;
                int size = 0;
                IntPtr p_sources = IntPtr.Zero;

                // Element i lies at p_sources + i * size. In a 64-bit process the struct holds two
                // 8-byte pointers plus a 4-byte enum padded to 24 bytes, so element 2 starts at
                // offset 48.
                size = Marshal.SizeOf(typeof(NDI_find_source_desc));
                p_sources = NDI_find_get_sources(_NdiFind, ref no_sources);

                if (p_sources == IntPtr.Zero)
                {
                    return;
                }

                SourceNames.Clear();
                _sources.Clear();
                string hostName = "";
                for (int i = 0; i < no_sources; ++i)
                {
                    NDI_find_source_desc desc = (NDI_find_source_desc)Marshal.PtrToStructure(IntPtr.Add(p_sources, i * size), typeof(NDI_find_source_desc));

                    if (desc.source_type.Equals(NDI_find_source_type.NDI_find_source_type_routing_server))
                    {
                        continue;
                    }

                    // Decoded now because the native string is released with the array below.
                    string fullName = Framework.UI.Utf8.Utf8ToString(desc.source.p_ndi_name);
                    // A name seen earlier in this pass is skipped, so SourceNames holds no
                    // duplicates.
                    if (_sources.ContainsKey(fullName))
                    {
                        continue;
                    }
                    _sources.Add(fullName, desc);
                    SourceNames.Add(fullName);

                    // The host and item split matches the receiver tree's: "PC1 (Cam 2)" gives
                    // host "PC1" and sender "Cam 2". Names without that shape still reach
                    // SourceNames and _sources but get no tree node.
                    int indHostStart = fullName.IndexOf(" (");
                    int indHostEnd = indHostStart > 0 ? fullName.IndexOf(")", indHostStart + 2) : -1;
                    if (indHostEnd > indHostStart)
                    {
                        string name1 = fullName.Substring(0, indHostStart);
                        if (name1 != hostName)
                        {
                            hostName = name1;
                            host = new TxHostTreeItemVM(hostName);
                            hosts.Add(host);
                        }
                        int hostStrLen = indHostEnd - (indHostStart + 2);
                        string name2 = fullName.Substring(indHostStart + 2, hostStrLen);
                        host.Senders.Add(new TxTreeItemVM(fullName, name2));
                    }
                }

                // The array is released only after every element has been read and decoded.
                NDI_find_free_sources(_NdiFind, p_sources);
            }
            else
            {
                return;
            }


            // Removes nodes whose host has vanished, highest index first, so the remaining indices
            // stay valid.
            var toRemove = new List<int>();

            for (int i = _ViewModel.Count; i > 0; i--)
            {
                int _i = i - 1;
                if (!hosts.Exists(j => j.HostName == _ViewModel[_i].HostName))
                {
                    toRemove.Add(_i);
                }
            }

            for (int i = 0; i < toRemove.Count; ++i)
            {
                _ViewModel.RemoveAt(toRemove[i]);
            }

            int addIndex = 0;
            // Unlike the insert-or-merge pass, this loop also stops at the end of hosts, so
            // hosts[addIndex] stays in range.
            for (; addIndex < _ViewModel.Count && addIndex < hosts.Count; ++addIndex)
            {
                if (_ViewModel[addIndex].HostName != hosts[addIndex].HostName)
                {
                    _ViewModel.Insert(addIndex, hosts[addIndex]);
                }
                else
                {
                    _ViewModel[addIndex].Merge(hosts[addIndex].Senders);
                }
            }

            while (addIndex < hosts.Count)
            {
                _ViewModel.Add(hosts[addIndex++]);
            }

            // Inserts can push old nodes past the new count. Example: existing [B, A] and new [A,
            // B]: index 0 inserts A giving [A, B, A], index 1 merges B, and this loop drops the
            // trailing A.
            while (_ViewModel.Count > hosts.Count)
            {
                _ViewModel.RemoveAt(_ViewModel.Count - 1);
            }
        }

        /// <summary>
        /// Creates the finder only once. filter_local_sources set to false lets sources from other
        /// machines be found too.
        /// </summary>
        private void InitRemoteIdentifySources()
        {
            if (_NdiFind == IntPtr.Zero)
            {
                NDI_find_create_desc desc = new NDI_find_create_desc();
                desc.p_groups = IntPtr.Zero;
                desc.filter_local_sources = false;
                _NdiFind = NDI_find_create(ref desc);
            }
        }

        internal object _protoLock = new object();

        /// <summary>
        /// 0 when idle, 1 while a rebuild is queued.
        /// </summary>
        int _pending_update;
    }

    #endregion
}

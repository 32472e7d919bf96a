/*
 * Runs one NDI sender that carries XML metadata both ways between this program and control
 * surfaces. A background receive thread polls the sender for incoming metadata frames and hands
 * their text to ProcessIncomingMsgs. A background send thread drains a queue that SendMetaData
 * fills and sends each XML element out as a metadata frame. A reader-writer lock keeps the native
 * sender handle from being replaced while a capture is running. GetFlexCSByID looks up surfaces by
 * ID, builds missing ones, and raises FlexConnectionChanged. ConcurrentHashSet is a set built on a
 * dictionary whose values are unused bytes.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using FrameWork.Win32Utilities;
using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;
using ZennoNia;
using ZennoNia.NDI;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public class NDItoSurfaceConnection : IDisposable
    {
        /// <summary>
        /// FIFO queue of outgoing messages. SendMetaData produces them, SendThreadProc consumes
        /// them, and Dispose disposes the queue.
        /// </summary>
        private readonly BlockingCollection<(IFlexCS flexcs,System.Xml.Linq.XElement xl)> _xmlFlexQueue = new BlockingCollection<(IFlexCS flexcs,System.Xml.Linq.XElement xl)>(new ConcurrentQueue<(IFlexCS flexcs,System.Xml.Linq.XElement xl)>());
        private Thread _receiveThread;
        private Thread _sendThread;
        /// <summary>
        /// isDisposing stops the receive loop and makes SendMetaData reject new messages.
        /// isDisposed makes a second Dispose call return at once.
        /// </summary>
        private bool isDisposed;
        private bool isDisposing;
        private ProcessIncomingMsgs ProcessIncomingMsgs;
        public event EventHandler FlexConnectionChanged;
        private ConcurrentHashSet<IFlexCS> _flexCSList;

        public bool IsMatando { get; set; }

        public ConcurrentHashSet<IFlexCS> FlexCSList { get => _flexCSList; set => _flexCSList = value; }

        public object LockMe = new object();
        /// <summary>
        /// The write lock is held while the sender is destroyed or created. The receive thread
        /// holds the read lock for each capture.
        /// </summary>
        private ReaderWriterLockSlim sendInstanceLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Native NDI sender handle; IntPtr.Zero means no sender exists yet.
        /// </summary>
        private IntPtr _sendInstancePtr = IntPtr.Zero;

        public NDItoSurfaceConnection()
        {
            this.FlexCSList = new ConcurrentHashSet<IFlexCS>();
            // The sender must exist before either thread starts, because both loops use
            // _sendInstancePtr.
            InitializeNdi(); //we send the metadata out to NDI receivers
            // Created before the receive thread starts, because that loop calls it for every
            // metadata frame.
            this.ProcessIncomingMsgs = new ProcessIncomingMsgs(this); //we receive the buttpushed events from the NDI receivers
            _receiveThread = new Thread(ReceiveThreadProc) { IsBackground = true, Priority = ThreadPriority.Normal, Name = "tcflexReceiveThread" };
            _receiveThread.Start();
            _sendThread = new Thread(SendThreadProc) { IsBackground = true, Priority = ThreadPriority.Normal, Name = "tcflexSendThread" };
            _sendThread.Start();
        }

        /// <summary>
        /// Turns off heartbeat acknowledgements for every registered surface; the surfaces stay in
        /// FlexCSList.
        /// </summary>
        public void SendOutSignalWeClosingDown()
        {
            foreach (var flexcs in this.FlexCSList.Keys)
            {
                LazySingleton<BackgroundHeartbeat>.Instance.DisableAckForFlexCs(flexcs);
            }
        }

        ~NDItoSurfaceConnection()
        {
            // With disposing false, the managed block is skipped and the object is only marked
            // disposed.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag is set first so that the receive loop and SendMetaData stop before the queue is
        /// disposed. Surfaces are disposed last; only NxGenCS and FlexDual instances are disposed
        /// here, and the send thread is not joined.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed) return;

            if (disposing)
            {
                isDisposing = true;
                _xmlFlexQueue.Dispose();
                // The receive loop ends within about a second of isDisposing being set and releases
                // its read lock first, so the lock is disposed only after that thread has finished.
                // A thread still busy after two seconds keeps the lock undisposed.
                if (_receiveThread.Join(2000))
                    sendInstanceLock.Dispose();
                foreach (var p in FlexCSList)
                {
                    NxGenCS t = p.Key as NxGenCS;
                    if (t != null) t.Dispose();
                    else
                    {
                        FlexDual d = p.Key as FlexDual;
                        if (d != null) d.Dispose();
                    }
                }
            }
            isDisposed = true;
        }

        private void InitializeNdi()
        {
            // StringToUtf8 returns unmanaged buffers, which are freed with FreeHGlobal once
            // send_create has returned.
            var ndiName = UTF.StringToUtf8("NDI Surface");
            var groups = UTF.StringToUtf8("Control Surfaces");

            sendInstanceLock.EnterWriteLock();
            // Destroys any existing sender so that a repeat call replaces the handle rather than
            // adding a second one.
            if (_sendInstancePtr != IntPtr.Zero)
            {
                NDIlib.send_destroy(_sendInstancePtr);
                _sendInstancePtr = IntPtr.Zero;
            }

            var send_instance_description = new NDIlib.send_create_t()
            {
                p_ndi_name = ndiName,
                p_groups = groups
            };


            _sendInstancePtr = NDIlib.send_create(ref send_instance_description);

            Marshal.FreeHGlobal(ndiName);
            Marshal.FreeHGlobal(groups);

            sendInstanceLock.ExitWriteLock();
        }

        private void ReceiveThreadProc()
        {
            while (!isDisposing)
            {
                // Zero timeout: if InitializeNdi holds the write lock, the loop sleeps 20 ms and
                // retries instead of blocking.
                if (sendInstanceLock.TryEnterReadLock(0))
                {
                    try
                    {
                        NDIlib.metadata_frame_t xmlMessage = new NDIlib.metadata_frame_t();

                        // Waits up to 1000 ms for a frame, which bounds how long the loop takes to
                        // notice isDisposing. Frames that are not metadata are ignored.
                        if (NDIlib.send_capture(_sendInstancePtr, ref xmlMessage, 1000) ==
                            NDIlib.frame_type_e.frame_type_metadata)
                        {
                            // Decodes exactly length bytes of UTF-8 from the native buffer into a
                            // string.
                            string incomingMessage = UTF.Utf8ToString(xmlMessage.p_data, (uint)xmlMessage.length);
                            //present this for further processing immediately
                            ProcessIncomingMsgs.ProcessIncomingMessage(incomingMessage);

                        }
                    }
                    catch (OperationCanceledException) { }
                    catch (System.Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex.Message);
                    }
                    // Placed after the try block so the read lock is released even when processing
                    // throws.
                    sendInstanceLock.ExitReadLock();
                }
                else
                {
                    Thread.Sleep(20);
                }
            }
        }

        private void SendThreadProc()
        {
            try
            {
                // Blocks until an item arrives. Any exception, including one from the disposed
                // queue, ends the thread silently through the outer catch.
                foreach (var item in _xmlFlexQueue.GetConsumingEnumerable())
                {
                    var dataPacket = new NDIlib.metadata_frame_t();
                    // Length is the UTF-8 byte count of the serialized element. For example,
                    // "<a><b/></a>" gives 11.
                    dataPacket.length = System.Text.Encoding.UTF8.GetByteCount(item.xl.ToString());
                    dataPacket.p_data = UTF.StringToUtf8(item.xl.ToString());
                    NDIlib.send_send_metadata(_sendInstancePtr, ref dataPacket);
                    // The buffer is freed right after the send call returns.
                    Marshal.FreeHGlobal(dataPacket.p_data);

                    Trace.WriteLineIf(NxGenCS.PrintOutMessages, item.xl, "Outgoing--->");
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns true only when the element was queued. For example, an element with no child
        /// elements such as &lt;a/&gt; returns false, as do calls made while SendNada is set or
        /// during disposal.
        /// </summary>
        internal bool SendMetaData(IFlexCS iflexcs, System.Xml.Linq.XElement xe, bool IgnoreIsConnected = false, bool DebugOut = false)
        {
            bool r = false;
            // Readiness comes from a static flag on the surface's class, not from the instance.
            // Any surface that is not NxGenCS uses FlexDual's flag.
            bool IsConnected = iflexcs is NxGenCS ? NxGenCS.IsReadyToSendFullResponses : FlexDual.IsReadyToSendFullResponses;
            if (!NxGenCS.SendNada && (IsConnected || IgnoreIsConnected) && xe != null && xe.HasElements && _xmlFlexQueue != null && !isDisposed && !isDisposing)
            {
                if (DebugOut) Trace.WriteLine(xe.ToString(), "INN");
                _xmlFlexQueue.Add((iflexcs, xe));
                r = true;
            }
            return r;
        }

        internal IFlexCS GetFlexCSByID(string id,string surfaceName = "",string surfaceType = "")
        {
            // AlreadyExists is true when the list is empty or no surface has this ID, and that is
            // the case that builds a new surface.
            bool AlreadyExists = this.FlexCSList.Count == 0 || !this.FlexCSList.Keys.Any(iflex => iflex.SurfaceID.FastEquals(id));
            if (AlreadyExists)
            {
                var NewSurface = FlexCSFactory.Build(id, surfaceName, surfaceType);
                lock (this.LockMe)
                {                    
                    if (NewSurface != null)
                    {
                        Trace.WriteLine($"(1) Created {id} Instance; surface name {surfaceName}; type {surfaceType}", "FlexCS");
                        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"Created {id} Instance; surface name {surfaceName}; type {surfaceType}", "FlexCS");
                        this.FlexCSList.Add(NewSurface);                        
                    }
                }
                // Raised outside the lock and even when Build returned null, in which case null is
                // returned.
                this.OnFlexConnectionChanged(EventArgs.Empty);                
                Trace.WriteLine("Flex Init", "FlexCS");

                return NewSurface;
            }
            else
            {
                // If the matching surface has been removed since the check above, the loop finds
                // nothing and execution falls through to the error output and null.
                foreach (var item in this.FlexCSList.Keys)
                {
                    if (item.SurfaceID.FastEquals(id)) return item;
                }
            }
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"Error Creating/Accessing {id} Instance; surface name {surfaceName}; type {surfaceType}", "FlexCS");
            return null;
        }

        protected virtual void OnFlexConnectionChanged(EventArgs e)
        {
            FlexConnectionChanged?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Values are a constant dummy byte, so Add returns false for an item that is already present
    /// and Remove returns false for a missing one. Items are compared with the dictionary's default
    /// equality for T.
    /// </summary>
    public class ConcurrentHashSet<T> : ConcurrentDictionary<T, byte>
    {

        private const byte DummyByte = 0;

        public bool Contains(T item)
        {
            return this.ContainsKey(item);
        }

        public bool Add(T item)
        {
            return this.TryAdd(item, DummyByte);
        }

        public bool Remove(T item)
        {
            byte removedItemValue;

            return this.TryRemove(item, out removedItemValue);
        }

    }
}

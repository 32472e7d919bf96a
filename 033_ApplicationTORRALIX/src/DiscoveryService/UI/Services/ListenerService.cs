/*
 * Maintains a live, machine-grouped list of network receivers and their events by polling a native
 * listener handle. Connect creates the handle from an address and a JSON identity config, then
 * starts a one-second DispatcherTimer whose Tick runs UpdateLists: check the connection, merge the
 * polled receivers into _receivers, pull queued events and hand them to the matching receivers.
 * Receivers are grouped into Listeners by MachineName, and NewReceiver fires for each one added.
 * Disconnect stops the timer, clears the lists, destroys the handle and frees the unmanaged
 * strings; the finalizer also calls it.
 */
using Application.TORRALIX.Common;
using Application.TORRALIX.DiscoveryService.PInvoke;
using Application.TORRALIX.DiscoveryService.UI.Models;
using Application.TORRALIX.DiscoveryService.UI.ViewModels;
using ReactiveUI.Fody.Helpers;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace Application.TORRALIX.DiscoveryService.UI.Services
{
    public sealed class ListenerService : ReactiveObjectBase, ISingletonService
    {
        /// <summary>
        /// Drives polling on the dispatcher thread; nulling it in Disconnect also makes the polling
        /// helpers return early.
        /// </summary>
        private DispatcherTimer _timer;
        private nint _ndiListener = IntPtr.Zero;


        /// <summary>
        /// UTF-8 copies of the address and config passed at creation; they stay allocated while the
        /// handle lives and are freed only in Disconnect.
        /// </summary>
        private nint _addressPointer = IntPtr.Zero;
        private nint _ndiConfigPointer = IntPtr.Zero;

        public ObservableCollection<ListenerViewModel> Listeners { get; set; } = new ObservableCollection<ListenerViewModel>();
        public ObservableCollection<ReceiverViewModel> SearchReceivers { get; set; } = new ObservableCollection<ReceiverViewModel>();
        private readonly ObservableCollection<EventModel> _events = new ObservableCollection<EventModel>();
        /// <summary>
        /// Maps each tracked receiver to the number of consecutive polls it was missing from; the
        /// count resets to 0 when it reappears.
        /// </summary>
        private readonly Dictionary<ReceiverViewModel, uint> _receivers = new Dictionary<ReceiverViewModel, uint>();
        public event EventHandler NewReceiver;

        [Reactive] public bool IsConnected { get; set; } = false;
        /// <summary>
        /// Recomputed on every successful receiver poll from the IsLocked flags of all tracked
        /// receivers.
        /// </summary>
        [Reactive] public bool HasLockedReceivers { get; set; } = false;

        ~ListenerService()
        {
            Disconnect();
        }

        public void Disconnect()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer = null;
            }

            // With no handle the method ends here, after stopping the timer.
            if (_ndiListener == IntPtr.Zero) return;

            ClearServiceLists();

            NDIlibAdvanced.ReceiverListenerDestroy(_ndiListener);

            IsConnected = false;
            _ndiListener = IntPtr.Zero;

            Marshal.FreeCoTaskMem(_addressPointer);
            Marshal.FreeCoTaskMem(_ndiConfigPointer);
        }
        /// <summary>
        /// Asks the listener to connect the given receiver to a named source, and does nothing
        /// without a handle. Both strings are marshalled to UTF-8 unmanaged memory only for the
        /// duration of the call.
        /// </summary>
        public void ConnectReceiverToSource(string sourceName, ReceiverViewModel receiver)
        {
            if (_ndiListener == IntPtr.Zero) return;

            var receiverIdPtr = Marshal.StringToCoTaskMemUTF8(receiver.ReceiverId);
            var sourceNamePtr = Marshal.StringToCoTaskMemUTF8(sourceName);
            NDIlibAdvanced.ReceiverListenerSendConnect(_ndiListener, receiverIdPtr, sourceNamePtr);
            Marshal.FreeCoTaskMem(receiverIdPtr);
            Marshal.FreeCoTaskMem(sourceNamePtr);
        }
        public bool Connect(string address)
        {
            try
            {
                if (_ndiListener != IntPtr.Zero)
                {
                    Disconnect();
                }

                // JSON vendor block passed as the listener's config, carrying the id from
                // Models.Utils.GetId().
                string idConfiguration = "{\r\n    \"ndi\": {\r\n        \"vendor\": {\r\n            \"name\": \"Selroto NDI AB\",\r\n            \"id\": \"" + Models.Utils.GetId() + "\"\r\n        }\r\n    }\r\n} ";
                _addressPointer = Marshal.StringToCoTaskMemUTF8(address);
                _ndiConfigPointer = Marshal.StringToCoTaskMemUTF8(idConfiguration);

                NDIlibAdvanced.NDIlib_recv_listener_create_t recvConfig = new NDIlibAdvanced.NDIlib_recv_listener_create_t()
                {
                    p_url_address = _addressPointer

                };
                _ndiListener = NDIlibAdvanced.ReceiverListenerCreate(ref recvConfig, _ndiConfigPointer);

                // The timer starts even if creation returned a zero handle; each tick then returns
                // at once.
                _timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1)
                };
                _timer.Tick += UpdateLists;
                _timer.Start();

                // Success means a non-zero handle; any exception is swallowed and reported as
                // false.
                return _ndiListener != IntPtr.Zero;
            }
            catch
            {
                return false;
            }
        }


        public string GetServerUrl()
        {
            var ptr = NDIlibAdvanced.ReceiverListenerGetServerUrl(_ndiListener);
            return Marshal.PtrToStringUTF8(ptr);
        }

        /// <summary>
        /// Adds the receiver to the ListenerViewModel with the same MachineName, or creates one
        /// seeded with it, then raises NewReceiver with a null sender.
        /// </summary>
        private void AddReceiver(ReceiverViewModel receiverToAdd)
        {
            //add by machine
            var listener = Listeners.FirstOrDefault(x => x.MachineName == receiverToAdd.MachineName);

            if (listener != null)
            {
                listener.AddReceiver(receiverToAdd);
            }
            else
            {
                var newListener = new ListenerViewModel(receiverToAdd);
                Listeners.Add(newListener);
            }

            NewReceiver?.Invoke(null, EventArgs.Empty);
        }

        private void ClearServiceLists()
        {
            Listeners.Clear();
            _receivers.Clear();
            _events.Clear();
        }

        private bool CheckConnection()
        {
            if (_ndiListener == IntPtr.Zero || _timer == null) return false;
            return NDIlibAdvanced.ReceiverListenerIsConnected(_ndiListener);
        }

        /// <summary>
        /// Reads the native receiver array into fresh ReceiverViewModel objects and subscribes to
        /// events for any receiver not yet subscribed. Returns null without a handle or when the
        /// native array pointer is zero; callers then treat every tracked receiver as missing.
        /// </summary>
        private unsafe List<ReceiverViewModel> GetReceivers()
        {
            if (_ndiListener == IntPtr.Zero || _timer == null) return null;

            uint numReceivers = 0;
            var receivers = NDIlibAdvanced.ReceiverListenerGetReceivers(_ndiListener, ref numReceivers);

            if (receivers == IntPtr.Zero) return null;

            var ndiSpan = new Span<NDIlibAdvanced.NDIlib_receiver_t>(receivers.ToPointer(), (int)numReceivers);

            var output = new List<ReceiverViewModel>();
            foreach (ref var curReceiver in ndiSpan)
            {
                var receiver = new ReceiverViewModel(curReceiver);

                if (!curReceiver.events_subscribed)
                {
                    NDIlibAdvanced.ReceiverListenerSubscribeEvents(_ndiListener, curReceiver.p_uuid);
                }

                string name = Marshal.PtrToStringUTF8(curReceiver.p_name);

                // An entry whose native name matches the FullName of one already collected is
                // dropped, so the first occurrence wins.
                if (!output.Any(x => x.FullName == name))
                    output.Add(receiver);
            }

            return output;
        }

        /// <summary>
        /// Offers each queued event to the tracked receiver whose ReceiverId equals the event Id.
        /// Events that ParseEvent accepts are dequeued, and the rest stay in _events for later
        /// ticks. PostEventsProcess runs for every tracked receiver, even one with no events.
        /// </summary>
        private void ProcessEvents()
        {
            if (_events.Count == 0) return;

            foreach (var curReceiver in _receivers.Keys)
            {
                // ToList snapshots the matches, because removing from _events while enumerating
                // the Where query would throw.
                foreach (var ev in _events.Where(x => x.Id == curReceiver.ReceiverId).ToList())
                {
                    if (curReceiver.SourceInformation.ParseEvent(ev))
                    {
                        _events.Remove(ev);
                    }
                }

                curReceiver.SourceInformation.PostEventsProcess();
            }
        }
        /// <summary>
        /// Pulls pending native events and copies each into an EventModel before the native buffer
        /// is released.
        /// </summary>
        private unsafe void UpdateEvents()
        {
            if (_ndiListener == IntPtr.Zero || _timer == null) return;

            uint numEvents = 0;
            var events = NDIlibAdvanced.ReceiverListenerGetEvents(_ndiListener, ref numEvents, 20);
            if (events == IntPtr.Zero) return;

            var ndiSpan = new Span<NDIlibAdvanced.NDIlib_listener_event>(events.ToPointer(), (int)numEvents);
            foreach (ref var curEvent in ndiSpan)
            {
                _events.Add(new EventModel(curEvent));
            }

            // Freeing comes only after the loop, because EventModel decodes its strings from
            // pointers into this buffer.
            NDIlibAdvanced.ReceiverListenerFreeEvents(_ndiListener, events);
        }

        /// <summary>
        /// Timer tick. Receivers are refreshed before events are fetched and processed, so events
        /// from a receiver first seen on this tick can match it. When the connection is lost, every
        /// tracked receiver is handled as missing, with a retry threshold of 0.
        /// </summary>
        public void UpdateLists(object sender, EventArgs e)
        {
            if (_ndiListener == IntPtr.Zero || _timer == null) return;

            IsConnected = CheckConnection();
            if (!IsConnected)
            {
                CheckReceiversRemoval();
                return;
            }

            UpdateReceivers();
            UpdateEvents();
            ProcessEvents();
        }
        /// <summary>
        /// Merges a poll into _receivers. For example, a receiver absent from this poll goes from 0
        /// to 1 misses, and the CheckReceiversRemoval(1) call at the end removes it, or marks it
        /// unavailable if pinned. A pinned receiver keeps counting up until it returns; its count
        /// then resets to 0 and IsAvailable becomes true.
        /// </summary>
        private void UpdateReceivers()
        {
            var receivers = GetReceivers();
            if (receivers == null)
            {
                CheckReceiversRemoval();
                return;
            }

            bool hasLockedReceivers = false;
            foreach (var curReceiver in _receivers.Keys)
            {
                var newReceiver = receivers.FirstOrDefault(x => x.FullName == curReceiver.FullName);
                if (newReceiver != null)
                {
                    _receivers[curReceiver] = 0;
                    // The existing instance is kept and refreshed in place; the polled object with
                    // the same FullName is not added.
                    curReceiver.ReceiverId = newReceiver.ReceiverId; //receiver can influence his id
                    curReceiver.AvailableCommands = newReceiver.AvailableCommands;

                    // The input name is compared only when the receiver returns from being
                    // unavailable; a change moves the receiver within its machine's listener.
                    if (!curReceiver.IsAvailable)
                    {
                        curReceiver.IsAvailable = true;

                        //if receiver was unavailable and current machine changed input name, update listener also
                        if (curReceiver.InputName != newReceiver.InputName)
                        {
                            ChangeInputName(curReceiver, newReceiver.InputName);
                        }
                    }
                    curReceiver.BuildTooltip();
                }
                else
                {
                    _receivers[curReceiver] += 1;
                }

                if (curReceiver.IsLocked)
                {
                    hasLockedReceivers = true;
                }
            }
            HasLockedReceivers = hasLockedReceivers;

            foreach (var curNewReceiver in receivers)
            {
                //add unique subscriptions
                bool hasAlreadyInList = _receivers.ContainsKey(curNewReceiver) || _receivers.Keys.Any(x => x.FullName == curNewReceiver.FullName);
                // New receivers start with 0 misses and are added to the machine-grouped
                // Listeners.
                if (!hasAlreadyInList)
                {
                    _receivers[curNewReceiver] = 0;

                    AddReceiver(curNewReceiver);
                }
            }

            //Check if it's time to remove unavailable receivers
            CheckReceiversRemoval(1);
        }

        /// <summary>
        /// Handles receivers whose miss count reaches numberRetries: pinned ones are kept but
        /// marked unavailable and disconnected, and the others are removed. With the default of 0,
        /// every tracked receiver qualifies. The loop runs over an array copy because
        /// RemoveReceiver changes _receivers.
        /// </summary>
        private void CheckReceiversRemoval(int numberRetries = 0)
        {
            foreach (var curReceiver in _receivers.ToArray())
            {
                if (curReceiver.Value >= numberRetries)
                {
                    if (curReceiver.Key.IsPinned)
                    {
                        curReceiver.Key.IsAvailable = false;
                        curReceiver.Key.SourceInformation.IsConnected = false;
                    }
                    else
                    {
                        RemoveReceiver(curReceiver.Key);
                    }
                }
            }
        }

        private void ChangeInputName(ReceiverViewModel receiverToMove, string newInputName)
        {
            var listener = Listeners.FirstOrDefault(x => x.MachineName == receiverToMove.MachineName);
            listener?.MoveReceiver(receiverToMove, newInputName);
        }

        /// <summary>
        /// Removes the receiver from its machine's listener and drops that listener once both its
        /// Receivers and InputReceivers are empty. It then unsubscribes the receiver's native
        /// events by ReceiverId and stops tracking it in _receivers and SearchReceivers.
        /// </summary>
        private void RemoveReceiver(ReceiverViewModel receiverToRemove)
        {
            //remove from listener
            var listener = Listeners.FirstOrDefault(x => x.MachineName == receiverToRemove.MachineName);
            if (listener != null)
            {
                listener.RemoveReceiver(receiverToRemove);

                //remove listener if no receivers
                if (listener.Receivers.Count == 0 && listener.InputReceivers.Count == 0)
                {
                    Listeners.Remove(listener);
                }
            }

            //remove from event list
            var receiverIdPtr = Marshal.StringToCoTaskMemUTF8(receiverToRemove.ReceiverId);
            NDIlibAdvanced.ReceiverListenerUnsubscribeEvents(_ndiListener, receiverIdPtr);
            Marshal.FreeCoTaskMem(receiverIdPtr);

            //No more needs of subscriptions, remove from the list
            _receivers.Remove(receiverToRemove);
            SearchReceivers.Remove(receiverToRemove);
        }
    }
}

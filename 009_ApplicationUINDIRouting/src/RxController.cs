/*
 * Keeps an observable tree of receivers, grouped by host, in step with a shared state object, and
 * writes route choices back into it. The constructor builds the tree and subscribes to
 * DataChanged. Each change either updates existing receiver items in place or, when
 * RepeatedChangeTime moves, queues a full rebuild on the WPF dispatcher, which then drains further
 * changes. AssignRoute edits one receiver's wanted sender and retries until ChangedAndSync returns
 * true. The _pending_update flag keeps at most one update in flight.
 */
using FrameWork.Communication4.CLR;
using static FrameWork.Data.Network.NDI.router;
using static FrameWork.Data.Network.NDI.router.Types;
using Framework.UI.Video;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Interop;

using System.Linq;
using System.Collections.ObjectModel;

namespace Application.UI.NDIRouting
{
    public class RxController
    {
        /// <summary>
        /// GetData returns a builder whose ReceiverList both feeds the tree and is edited in place
        /// by AssignRoute.
        /// </summary>
        VmStateData<Builder> _State = new VmStateData<Builder>("Network.ndi_routing_server");

        IList<RxHostTreeItemVM> _ViewModel;

        public RxController(ObservableCollection<RxHostTreeItemVM> viewModel)
        {
            _ViewModel = viewModel;
            UpdateHostTreeViewModel();

            _State.DataChanged += PostDataChanged;
        }

        public void AssignRoute(RxTreeItemVM receiverVM, string srcFullName)
        {
            // Starts at -1 so the first pass skips the fast path and goes to the binary search. On
            // a retry it holds the index found in the previous pass, and that index is checked
            // first.
            int index = -1;
            do
            {
                bool findRx = false;
                if ((index > -1) && (index < _State.GetData().ReceiverCount))
                {
                    if (_State.GetData().ReceiverList[index].RxId.Name == receiverVM.FullName)
                    {
                        // One full name can have adjacent entries of different kinds. This scans
                        // forward until an entry of the wanted kind turns up or the list ends. A
                        // view model with ForVideo set matches only video entries, even if
                        // ForAudio is also set.
                        while (_State.GetData().ReceiverList[index].RxId.Name == receiverVM.FullName)
                        {
                            if (receiverVM.ForVideo)
                            {
                                if (_State.GetData().ReceiverList[index].RxBasicNfo.ForVideo)
                                {
                                    findRx = true;
                                    break;
                                }
                            }
                            else if (receiverVM.ForAudio && _State.GetData().ReceiverList[index].RxBasicNfo.ForAudio)
                            {
                                findRx = true;
                                break;
                            }


                            if (++index >= _State.GetData().ReceiverCount)
                            {
                                break;
                            }
                        }
                    }
                }

				if (!findRx)
				{
                    // Relies on ReceiverList being ordered by RxId.Name. A negative result or a
                    // different name counts as not found, and this pass changes nothing.
                    index = _State.GetData().ReceiverList.BinarySearch(i => i.RxId.Name, receiverVM.FullName);

					if ((index > -1) && (index < _State.GetData().ReceiverCount) && (_State.GetData().ReceiverList[index].RxId.Name == receiverVM.FullName))
					{
						// The search can land on any of several equal names, so step back to the
						// first one before scanning forward.
						while ((index > 0) && (_State.GetData().ReceiverList[index - 1].RxId.Name == receiverVM.FullName))
						{
							--index;
						}
						while (_State.GetData().ReceiverList[index].RxId.Name == receiverVM.FullName)
						{
							if (receiverVM.ForVideo)
							{
								if (_State.GetData().ReceiverList[index].RxBasicNfo.ForVideo)
								{
									findRx = true;
									break;
								}
							}
							else if (receiverVM.ForAudio && _State.GetData().ReceiverList[index].RxBasicNfo.ForAudio)
							{
								findRx = true;
								break;
							}

							if (++index >= _State.GetData().ReceiverCount)
							{
								break;
							}
						}
					}
				}


                if (findRx)
                {
                    // The edit copies the basic info and the receiver into builders, sets the
                    // sender, and stores the rebuilt receiver at the same index.
                    var rx_copy = _State.GetData().ReceiverList[index];

                    var rx_basic_nfo_builder = rx_copy.RxBasicNfo.ToBuilder();
                    rx_basic_nfo_builder.SetWantedSender(srcFullName);
                    
                    var receiver_builder = rx_copy.ToBuilder();
                    receiver_builder.SetRxBasicNfo(rx_basic_nfo_builder);

                    _State.GetData().SetReceiver(index, receiver_builder);
                }

            } while (!_State.ChangedAndSync());
        }

        public void ClearRoute(RxTreeItemVM receiverVM)
        {
            AssignRoute(receiverVM, "");
        }

        public receiver_type GetDataModel(RxTreeItemVM viewModel)
        {
            return null;
        }

        /// <summary>
        /// Runs on the thread that raises DataChanged and does nothing once shutdown has begun. The
        /// lock serializes callers. The 0-to-1 flag swap lets only one update proceed, and events
        /// that arrive while it is set are dropped.
        /// </summary>
        protected void PostDataChanged(object sender, EventArgs e)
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
                                _State.Sync();
                                // A changed RepeatedChangeTime means the tree must be rebuilt.
                                // That work goes to the dispatcher at Input priority, and the flag
                                // stays 1 until DoPendingUpdateInternal clears it.
                                if (_State.GetData().RepeatedChangeTime != _repeatedChangeTime)
                                {
                                    _repeatedChangeTime = _State.GetData().RepeatedChangeTime;
                                    System.Windows.Application.Current.Dispatcher.BeginInvoke(
                                        System.Windows.Threading.DispatcherPriority.Input,
                                        new Action(() =>
                                        {
                                            DoPendingUpdate();
                                        })
                                    );
                                    return;
                                }

                                // rxIndex walks the flat ReceiverList while the nested loops walk
                                // hosts and their receivers in the same order. For example, host A
                                // with two receivers and host B with one take entries 0, 1 and 2.
                                int rxIndex = 0;
                                for (int hostIndex = 0; hostIndex < _ViewModel.Count; ++hostIndex)
                                {
                                    int intRxIndex = 0;
                                    while (intRxIndex < _ViewModel[hostIndex].Receivers.Count)
                                    {
                                        _ViewModel[hostIndex].Receivers[intRxIndex++].UpdateParams(_State.GetData().ReceiverList[rxIndex++]);
                                    }
                                }
                                Interlocked.CompareExchange(ref _pending_update, 0, 1);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Runs on the dispatcher thread and calls itself until SyncNeeded returns false. Each
        /// round syncs, then rebuilds or updates in place. The flag is cleared only on the final
        /// round, so changes that arrive meanwhile are still applied.
        /// </summary>
        protected void DoPendingUpdateInternal()
        {
            if (!_State.SyncNeeded())
            {
                Interlocked.CompareExchange(ref _pending_update, 0, 1);
                return;
            }

            _State.Sync();
            if (_State.GetData().RepeatedChangeTime != _repeatedChangeTime)
            {
                _repeatedChangeTime = _State.GetData().RepeatedChangeTime;
                UpdateHostTreeViewModel();
            }
            else
            {
                int rxIndex = 0;
                for (int hostIndex = 0; hostIndex < _ViewModel.Count; ++hostIndex)
                {
                    int intRxIndex = 0;
                    while (intRxIndex < _ViewModel[hostIndex].Receivers.Count)
                    {
                        _ViewModel[hostIndex].Receivers[intRxIndex++].UpdateParams(_State.GetData().ReceiverList[rxIndex++]);
                    }
                }
            }

            DoPendingUpdateInternal();
        }

        protected void DoPendingUpdate()
        {
            UpdateHostTreeViewModel();

            DoPendingUpdateInternal();
        }

        /// <summary>
        /// Groups receiver names of the form "Host (Name)" into host nodes, then reconciles them
        /// into _ViewModel. A new node starts only when the host part differs from the previous
        /// entry.
        /// </summary>
        protected void UpdateHostTreeViewModel()
        {
            List<RxHostTreeItemVM> hosts = new List<RxHostTreeItemVM>();

            RxHostTreeItemVM host = new RxHostTreeItemVM("");
            string hostName = "";
            for (int i = 0; i < _State.GetData().ReceiverCount; ++i)
            {
                string fullName = _State.GetData().ReceiverList[i].RxId.Name;
                // Example: for "PC1 (Cam 2)", indHostStart is 3 and indHostEnd is 10, giving host
                // "PC1" and receiver "Cam 2" of length 10 - 5 = 5. Names with no " (" after the
                // first character, or no ")", are skipped.
                int indHostStart = fullName.IndexOf(" (");
                int indHostEnd = indHostStart > 0 ? fullName.IndexOf(")", indHostStart + 2) : -1;
                if (indHostEnd > indHostStart)
                {
                    string name1 = fullName.Substring(0, indHostStart);
                    if (name1 != hostName)
                    {
                        hostName = name1;
                        host = new RxHostTreeItemVM(hostName);
                        hosts.Add(host);
                    }
                    int hostStrLen = indHostEnd - (indHostStart + 2);
                    string name2 = fullName.Substring(indHostStart + 2, hostStrLen);
                    host.Receivers.Add(new RxTreeItemVM(fullName, name2, _State.GetData().ReceiverList[i]));
                }
            }

            // Indices are gathered from the end backwards, so removing them in list order deletes
            // higher positions first and never shifts a pending one.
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

            // Compares nodes position by position: a name mismatch inserts the new host there, and
            // a match merges the fresh receivers into the existing node object. Remaining new
            // hosts are appended.
            int addIndex = 0;
            for (; addIndex < _ViewModel.Count; ++addIndex)
            {
                if (_ViewModel[addIndex].HostName != hosts[addIndex].HostName)
                {
                    _ViewModel.Insert(addIndex, hosts[addIndex]);
                }
                else
                {
                    _ViewModel[addIndex].Merge(hosts[addIndex].Receivers);
                }
            }

            while (addIndex < hosts.Count)
            {
                _ViewModel.Add(hosts[addIndex++]);
            }
        }


        internal object _protoLock = new object();

        /// <summary>
        /// 0 when idle, 1 while an update is queued or running.
        /// </summary>
        int _pending_update;

        /// <summary>
        /// Last RepeatedChangeTime seen. Starting at -1 makes the first value count as a change
        /// unless that value is -1.
        /// </summary>
        long _repeatedChangeTime = -1;
    }
}

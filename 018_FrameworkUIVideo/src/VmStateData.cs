/*
 * Wraps protobuf state data for view models and turns native event signals into DataChanged
 * notifications. VmStateData registers its ManagedEvent callback with the single
 * VmStateEventThreader, which spreads events over EventBatch objects of at most seven events, each
 * with its own background thread. When a watched event is signalled, that thread calls
 * TriggerDataChanged by reflection on the matching object, which raises DataChanged and then the
 * callback's Changed.
 */
using System;
using FrameWork.Communication4.CLR;
using System.Reflection;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using Google.ProtocolBuffers;

namespace Framework.UI.Video
{
	/// <summary>
	/// Wrapper class around state data and an event handler for the property changed event.
	/// This should work much like property changed we currently use now.
	/// </summary>
	/// <typeparam name="TBuilder">The Protobuf type of the state data object this object will wrap.</typeparam>
	public class VmStateDataBase<TBuilder, TCallback> : StateData<TBuilder> where TBuilder : IBuilderLite where TCallback : ICallbackInterface, new()
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="fcName">The name of the state data object on the FC</param>
		public VmStateDataBase(String fcName)
			: base(fcName, Activator.CreateInstance(typeof(TBuilder)) as IBuilderLite, new TCallback()) { }
		/// <summary>
		/// Takes a caller-made callback instead of a new TCallback; TBuilder still needs a public
		/// parameterless constructor for Activator.CreateInstance.
		/// </summary>
		public VmStateDataBase(String fcName, TCallback callback)
			: base(fcName, Activator.CreateInstance(typeof(TBuilder)) as IBuilderLite, callback) { }

		/// <summary>
		/// Get the internal protobuf builder object
		/// </summary>
		/// <returns>The builder object</returns>
		public IBuilderLite GetBuilder()
		{
			return (IBuilderLite)GetData();
		}
	}

	public class VmStateEventThreader
	{
		static VmStateEventThreader _VmStateEventThread = null;
		public static VmStateEventThreader GetVmStateEventThreader()
		{
			// Double-checked locking: the outer test skips the lock once the instance exists, and
			// the inner one stops two threads that both saw null from each creating an instance.
			if (_VmStateEventThread == null)
			{
				lock (_InstanceCreationLock)
				{
					if (_VmStateEventThread == null)
					{
						_VmStateEventThread = new VmStateEventThreader();
					}
				}
			}
			return _VmStateEventThread;
		}
		static Object _InstanceCreationLock = new Object();

		private VmStateEventThreader() { }

		List<EventBatch> _EventBatches = new List<EventBatch>();

		public bool AddWaitEvent(ManagedEvent mevent, Object stateData)
		{
			if (mevent == null) { return false; }
			bool ret = false;
			lock (_EventBatches)
			{
			// Batches are tried in order and a full batch returns false, so with seven events
			// registered the eighth creates a second batch; an event already in a batch returns
			// true there without being added again.
			foreach (var batch in _EventBatches)
			{
				ret = batch.AddWaitEvent(mevent, stateData);
				if (ret) { break; }
			}
			if (!ret)
			{
				EventBatch newBatch = new EventBatch();
				ret = newBatch.AddWaitEvent(mevent, stateData);
				_EventBatches.Add(newBatch);
			}
			}
			return ret;
		}

		public bool RemoveWaitEvent(ManagedEvent mevent)
		{
			bool ret = false;
			lock (_EventBatches)
			{
			foreach (var batch in _EventBatches)
			{
				// ORs across every batch, so the event is removed wherever it appears and true
				// means at least one batch held it.
				ret |= batch.RemoveWaitEvent(mevent);
			}
			}
			return ret;
		}

		public class EventBatch
		{
			const int MaxBatchSize = 7;
			Thread EventWaitThread;

			public bool AddWaitEvent(ManagedEvent mevent, Object stateData)
			{
				// The first add on a batch creates its cancel event and starts its background wait
				// thread.
				if (CancelEvent == IntPtr.Zero && EventWaitThread == null)
				{
					//Create cancel event
					CancelEvent = NativeUtilities.CreateEvent(IntPtr.Zero, false, false, null);

					//Create and start WaitThread
					EventWaitThread = new Thread(new ThreadStart(this.WaitForDataChange));
					EventWaitThread.IsBackground = true;
					EventWaitThread.Name = "VmStateEventThread Wait for Event";
					EventWaitThread.Start();
				}

				lock (ListLock)
				{
					if (Events.Count >= MaxBatchSize || StateDataObjects.Count >= MaxBatchSize) { return false; }
					if (Events.Contains(mevent)) { return true; }

					Events.Add(mevent);
					// Held weakly so that registration alone does not keep the state data from
					// being collected and finalized; the two lists stay parallel, index for index.
					StateDataObjects.Add(new WeakReference(stateData));
					// Signalling CancelEvent, which the wait loop passes to WaitForMultipleEvents,
					// lets a pending wait end so the next pass copies the updated lists.
					NativeUtilities.SetEvent(CancelEvent);
					return true;
				}
			}
			public bool RemoveWaitEvent(ManagedEvent mevent)
			{
				if (Events.Contains(mevent))
				{
					lock (ListLock)
					{
						int index = Events.IndexOf(mevent);
						if (index >= 0)
						{
							Events.RemoveAt(index);
							StateDataObjects.RemoveAt(index);
							NativeUtilities.SetEvent(CancelEvent);
							return true;
						}
					}
				}
				return false;
			}

			void WaitForDataChange()
			{
				while (true)
				{
					List<ManagedEvent> WaitObj;
					List<Object> WaitList;
					lock (ListLock)
					{
						// Copies are taken under the lock so the wait and the index lookup use one
						// consistent snapshot while other threads add or remove.
						WaitObj = Events.ToList();
						WaitList = StateDataObjects.ToList();
					}
					int index = ManagedEvent.WaitForMultipleEvents(WaitObj.Select(e => e.GetEventHandle()).ToList(), CancelEvent, UInt32.MaxValue);
					// Only an index inside the snapshot names a watched object; any other result
					// just loops back to a fresh snapshot.
					if (index < WaitList.Count())
					{
						var ChangedVm = ((WeakReference)WaitList[index]).Target;
						// A collected target gives null and is skipped; otherwise
						// TriggerDataChanged is found by name and invoked with no arguments.
						var methodInfo = ChangedVm == null ? null : ChangedVm.GetType().GetMethod("TriggerDataChanged");
						if (methodInfo != null) { methodInfo.Invoke(ChangedVm, new object[] { }); }
					}
				}
			}

			object ListLock = new Object();
			List<ManagedEvent> Events = new List<ManagedEvent>();
			List<Object> StateDataObjects = new List<Object>();

			IntPtr CancelEvent = IntPtr.Zero;
		}
	}

	public class VmStateData<TBuilder> : VmStateDataBase<TBuilder, ManagedEvent>, IVmStateData where TBuilder : IBuilderLite
	{
		public event EventHandler DataChanged;
		VmStateEventThreader VmStateEventThreader = VmStateEventThreader.GetVmStateEventThreader();

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="fcName">The name of the state data object on the FC</param>
		public VmStateData(String fcName)
			: base(fcName)
		{
			VmStateEventThreader.AddWaitEvent(GetCallback() as ManagedEvent, this);
		}

		public VmStateData(String fcName, ManagedEvent callback)
			: base(fcName, callback)
		{
			VmStateEventThreader.AddWaitEvent(GetCallback() as ManagedEvent, this);
		}

		~VmStateData()
		{
			VmStateEventThreader.RemoveWaitEvent(GetCallback() as ManagedEvent);
		}

		public void StartWatchingForDataChanges() { }

		public void TriggerDataChanged()
		{
			// Notify the old-style event handlers
			if (DataChanged != null) { DataChanged(this, EventArgs.Empty); }

			// Notify the new-style Changed event
			(GetCallback() as ManagedEvent).Changed(this);
		}

		#region Explicit IVmStateData implementation
		bool IVmStateData.Sync() { return base.Sync(); }
		bool IVmStateData.SyncNeeded() { return base.SyncNeeded(); }
		bool IVmStateData.ChangedAndSync() { return base.ChangedAndSync(); }
		bool IVmStateData.RequiresRestoreDefaults() { return base.RequiresRestoreDefaults(); }
		#endregion
	}
}

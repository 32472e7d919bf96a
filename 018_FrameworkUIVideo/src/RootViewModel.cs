using System;
using System.Collections.Generic;
using System.Linq;
using Google.ProtocolBuffers;
using FrameWork.Data.Switcher;
using SB = System.Windows;
using System.Collections;
using System.Threading.Tasks;
using Framework.UI.Video.Launcher;
using FrameWork.Communication4.CLR;

namespace Framework.UI.Video 
{
	/// <summary>
	/// Class definition for the VM root node.
	/// </summary>
	public class RootViewModel : ViewModel 
	{
        public event EventHandler DataChanged;

		/// <summary>
		/// A node that indicates an update should be sent.
		/// </summary>
		public class ChangeBlock : IDisposable 
		{
			/// <summary>
			/// While any block is registered, OnDataChanged drops data events and other callers'
			/// ChangedAndSync defers.
			/// </summary>
			private RootViewModel _Parent;
			/// <summary>
			/// Initializes a new instance of the <see cref="ChangeBlock"/> class.
			/// </summary>
			/// <param name="parent">The parent of this node.</param>
			public ChangeBlock(RootViewModel parent) 
			{
				// With a null parent the block registers nothing and its Dispose does nothing.
				if (parent != null) 
				{
					_Parent = parent;
					lock (_Parent._ProtoDataLock) 
					{
						_Parent.m_ChangeBlocks.Add(this);
					}
				}
			}

            /// <summary>
            /// Finalizes an instance of the <see cref="ChangeBlock"/> class.
            /// </summary>
            ~ChangeBlock() 
			{
				// A block that is never disposed keeps events suppressed until it is finalized.
				Dispose();
			}

			/// <summary>
			/// A user-definable method for releasing managed and unmanaged resources.
			/// </summary>
			public void Dispose() 
			{
				// This can run twice, explicitly and from the finalizer. Removing a block that is
				// already gone leaves the set unchanged.
				if (_Parent != null) 
				{
					lock (_Parent._ProtoDataLock) 
					{
						_Parent.m_ChangeBlocks.Remove(this);
					}
				}
			}
		}

		private HashSet<ChangeBlock> m_ChangeBlocks = new HashSet<ChangeBlock>();

		/// <summary>
		/// <para>Holds a list of the ::VmStateData objects managing ProtoBuffer
		/// builders that back this object.</para>
		/// </summary>
		protected List<IVmStateData> m_VmDataList
			= new List<IVmStateData>();

		internal object _ProtoDataLock = new object();

		/// <summary>
		/// Initializes a new instance of the <see cref="RootViewModel"/> class.
		/// </summary>
		/// <param name="vmDataEnum">Connection between protobuffer builders 
		/// and this object.</param>
		public RootViewModel(IEnumerable<IVmStateData> vmDataEnum) :
            base(null, (ViewModel) null) {
			// The root is its own owner.
			_owner = this;
            bool needRestore = false;
			foreach (IVmStateData vmData in vmDataEnum) {
				AddVmData(vmData);
                if (vmData.RequiresRestoreDefaults()) {
                    needRestore = true;
                }

			}
            // Init runs only after every state data is attached. Defaults are restored afterwards
            // if any state data asked for them.
            Init();
            if (needRestore) {
                this.RestoreDefaults(false);
            }
		}

        /// <summary>
        /// A member of the C# interface in which we would prefer to query
        /// the concrete VM's > builder block for the owner (here, this object).
        /// </summary>
        /// <param name="sender">The concrete VmStateData > builder.</param>
        /// <param name="e">The event args; here, not used.</param>
        protected void OnDataChanged(object sender, EventArgs e) {
			lock (_ProtoDataLock) {
				// Events arriving while blocked are dropped, not queued.
				if (m_ChangeBlocks.Count > 0) {
					// We don't do anything with events while blocked...
					return;
				}
				if (SB.Application.Current == null ||
				    SB.Application.Current.Dispatcher == null ||
				    SB.Application.Current.Dispatcher.HasShutdownStarted) 
				{
					// We are shutting down...
					return;
				}
				try 
				{
					IVmStateData vmData = sender as IVmStateData;
					if (vmData == null) 
					{
						return;
					}
					

					// Snapshot the builder before Sync so SetNewData can compare old and new
					// values.
					IBuilderLite oldData = vmData.GetBuilder().WeakClone();
					vmData.Sync();
					SetNewData(oldData, vmData.GetBuilder());
					// Triggering a callback...
                    TriggerDataChanged();

				} catch (Exception) {
					return;
				}
			}
		}

        protected void TriggerDataChanged()
        {
            // DataChanged is raised on a thread-pool thread, so handlers must marshal any UI
            // access.
            Task.Run(() => {
                if (DataChanged != null) {
                    DataChanged(this, EventArgs.Empty);
                }
            });
        }

		/// <summary>
		/// Connects a state data object to this root, unless one with the same
		/// builder type is already connected.
		/// </summary>
		/// <param name="vmdata">The state data to connect.</param>
		/// <returns>True if the state data was added.</returns>
		public bool AddVmData(IVmStateData vmdata) {
			IBuilderLite newData;
			lock (_ProtoDataLock) {
				vmdata.DataChanged += OnDataChanged;
				newData = vmdata.GetBuilder();
				foreach (IBuilderLite data in _buffers) {
					// Only one state data per builder type. A duplicate type returns false and is
					// not listed.
					if (data.GetType() == newData.GetType()) {
						return false;
					}
				}
				m_VmDataList.Add(vmdata);
				_buffers.Add(newData);

			}
			// State data added after initialisation is pushed at once with no old data.
			if (_isInitialized) {
				SetNewData(null, newData);
			}
			return true;
		}

        public virtual bool Sync()
        {
            bool retval = false;

            lock (_ProtoDataLock) {
                foreach (IVmStateData vmData in m_VmDataList) {
                    IBuilderLite oldData = vmData.GetBuilder() == null ? null : vmData.GetBuilder().WeakClone();
                    if (vmData.SyncNeeded()) {
                        // The result is true if any state data's Sync returned true.
                        retval |= vmData.Sync();
                        SetNewData(oldData, vmData.GetBuilder());
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Syncs and also sends data to FC if it was changed
        /// </summary>
        /// <returns>True if no state data had to be resynchronised</returns>
        public virtual bool ChangedAndSync(ChangeBlock changeBlock = null)
        {
            bool retVal = true;
            lock (_ProtoDataLock) {
                // The caller's own block is excluded. Any other live block makes this return true
                // without sending.
                if (m_ChangeBlocks.Where(cb => (cb != changeBlock) && cb != null).Count() > 0) {
                    // Another ChangeBlock will take care of FC update
                    return true;
                }
                if (RequiresSync) {
                    SyncProto();
                    foreach (var vmData in m_VmDataList) {
                        lock (_ProtoDataLock) {
                            // ChangedAndSync is tried only when no sync is pending. A pending sync
                            // or a false result forces a resync and makes the method return false,
                            // which Lcd uses to retry.
                            if (vmData.SyncNeeded() || !vmData.ChangedAndSync()) {
                                retVal = false;
                                IBuilderLite oldData = vmData.GetBuilder() == null ? null : vmData.GetBuilder().WeakClone();
                                vmData.Sync();
                                SetNewData(oldData, vmData.GetBuilder());
                            }
                        }
                    }
                }
            }

            return retVal;
        }
    }
}

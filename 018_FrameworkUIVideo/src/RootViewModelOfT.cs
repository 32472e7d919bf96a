using System;
using System.Collections.ObjectModel;
using System.Windows;
using Google.ProtocolBuffers;
using Framework.UI;
using FrameWork.Communication4.CLR;
using System.Windows.Threading;

namespace Framework.UI.Video 
{
	/// <summary>
	/// Class definition for the VM root node.
	/// </summary>
	public class RootViewModel<TBuilder> : RootViewModel
		where TBuilder : IBuilderLite
    {
		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="RootViewModel&lt;TBuilder&gt;"/> class.
		/// </summary>
		/// <param name="fcName">The name to use when communicating
		/// with FrameControl.</param>
		public RootViewModel(string fcName) : 
            base(new[] { new VmStateData<TBuilder>(fcName) }) { }

		/// <summary>
		/// Registers the list.
		/// </summary>
		/// <typeparam name="I"></typeparam>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="ownerType">Type of the owner.</param>
		/// <returns>The dependency, to save in a context variable.</returns>
		public static DependencyProperty RegisterList<I>(
			string propertyName, Type ownerType)
		{
			// Registers an ObservableCollection<I> dependency property on ownerType.
			return DependencyProperty.Register(
				propertyName, typeof(ObservableCollection<I>), ownerType);
		}
	}

    public class RootViewModelEvent<TBuilder> : RootViewModel
        where TBuilder : IBuilderLite
    {
        /// <summary>
        /// A single state data for TBuilder under the given name, as in
        /// RootViewModel&lt;TBuilder&gt;.
        /// </summary>
        public RootViewModelEvent(string fcName) : base(new[] { new VmStateData<TBuilder>(fcName) })
        {
            // The timer ticks on the UI thread every 100 ms at Background priority, polling for
            // changes.
            var timer = new DispatcherTimer(DispatcherPriority.Background);
            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.Tick += (tickSender, args) => {
                foreach (var vmDataMaybe in m_VmDataList) {
                    VmStateData<TBuilder> vmData = vmDataMaybe as VmStateData<TBuilder>;
                    if (vmData == null) {
                        continue;
                    }
                    // State data with no ManagedEvent callback is skipped.
                    var callback = vmData.GetCallback() as ManagedEvent;
                    // Wait(0) polls without blocking; only a signalled event triggers a sync.
                    if (callback?.Wait(0) == true) {
                        IBuilderLite oldData = vmData.GetBuilder().WeakClone();
                        vmData.Sync();
                        SetNewData(oldData, vmData.GetBuilder());
                        // Unlike OnDataChanged, this path does not check ChangeBlocks.
                        TriggerDataChanged();
                    }
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Registers the list.
        /// </summary>
        /// <typeparam name="I"></typeparam>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="ownerType">Type of the owner.</param>
        /// <returns>The dependency, to save in a context variable.</returns>
        public static DependencyProperty RegisterList<I>(
            string propertyName, Type ownerType)
        {
            return DependencyProperty.Register(
                propertyName, typeof(ObservableCollection<I>), ownerType);
        }
    }
}

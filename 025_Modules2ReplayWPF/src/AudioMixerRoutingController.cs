/*
 * Exposes one mixer channel's routing mask for WPF binding, with commands to clear it, reset it to
 * the default matrix, and copy and paste it through a copy slot kept on the mixer. The setter does
 * not raise notifications; the mixer's RoutingMasks collection does. When a Replace covering this
 * channel arrives, the controller raises RoutingMask and reapplies both routing mappings for the
 * channel. It then pushes the mask to a shortcut state and, while the NDI recorder is in use,
 * sends an XML routing notice.
 */
using System;
using System.Windows.Input;

using Framework.UI.Commands;

using Components.UI.Config;
using Components.UI.Shortcuts;

namespace Modules2.Replay.WPF
{
	public class AudioMixerRoutingController : ObservableObject
	{
		private AudioMixer    m_Mixer;
		private int           m_Num;
		private MainController m_MainController;

		public AudioMixerRoutingController(AudioMixer mixer, int num, MainController mainController)
		{
			m_Mixer = mixer;
			m_Num = num;
			m_MainController = mainController;
			// The weak event manager lets the collection refer to this controller weakly, so this
			// subscription alone does not keep it alive.
			System.Collections.Specialized.CollectionChangedEventManager.AddHandler(m_Mixer.RoutingMasks, OnRoutingMaskCollectionChanged);
		}

		/// <summary>
		/// Removes any direct handler from the mixer's routing collection; the constructor's handler is held weakly.
		/// </summary>
		~AudioMixerRoutingController()
		{
			m_Mixer.RoutingMasks.CollectionChanged -= OnRoutingMaskCollectionChanged;
		}

		public ulong RoutingMask
		{
			get {
				return m_Mixer.GetRoutingMask(m_Num);
			}
			set {
				m_Mixer.SetRoutingMask(m_Num, value);
			}
		}

		public bool CanCopy
		{
			get {
				// The copy slot lives on the mixer, so a mask copied from one channel can be
				// pasted into another; a zero slot counts as nothing copied.
				return m_Mixer.RoutingMaskCopy != 0;
			}
		}

		public ICommand ClearMaskCommand
		{
			get {
				// A new command object is created on each access of the property.
				return new DelegateCommand(ClearMask);
			}
		}
		public void ClearMask()
		{
			RoutingMask = 0;
		}
		public ICommand ResetMaskCommand
		{
			get {
				return new DelegateCommand(ResetMask);
			}
		}
		public void ResetMask()
		{
			RoutingMask = AudioMixer.DefaultRoutingMatrix;
		}

		public ICommand CopyMaskCommand
		{
			get {
				return new DelegateCommand(CopyMask);
			}
		}
		public void CopyMask()
		{
			m_Mixer.RoutingMaskCopy = RoutingMask;
			OnPropertyChanged("CanCopy");
		}

		public ICommand PasteMaskCommand
		{
			get {
				return new DelegateCommand(PasteMask);
			}
		}
		public void PasteMask()
		{
			// Writes only when the masks differ, so pasting an equal mask raises no collection
			// change.
			if(RoutingMask != m_Mixer.RoutingMaskCopy) {
				RoutingMask = m_Mixer.RoutingMaskCopy;
			}
		}

		private void OnRoutingMaskCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if(e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
				return;

			// Proceeds only if this channel lies in the replaced range. With NewStartingIndex 2
			// and one new item, channel 2 passes, but channel 3 returns because 2 + 1 <= 3.
			if(m_Num < e.NewStartingIndex ||
			   e.NewStartingIndex + e.NewItems.Count <= m_Num)
				return;

			OnPropertyChanged("RoutingMask");
			m_Mixer.ApplyRoutingToMapping(m_Num);
			m_Mixer.ApplyInputRoutingToMapping(m_Num);
			ulong mask = m_Mixer.GetRoutingMask(m_Num);

			// Channel numbers are zero-based here and one-based in the shortcut name, so channel 0
			// maps to input1_routing_mask_0. The mask is sent to the macro only when SetState
			// returns true.
			string shortcutName = String.Format("input{0}_routing_mask_0", m_Num + 1);
			if(Shortcuts.GetShortcuts().SetState(shortcutName, mask))
				Shortcuts.GetShortcuts().SendShortcutToMacro(shortcutName, mask);

			if(m_MainController.UsingNdiRecorder) {
				// is_routed is formatted from a bool as True or False. It is True whenever the
				// channel's mask differs from the default matrix.
				string xml = String.Format("<record_routing input_no=\"{0}\" is_routed=\"{1}\" />",
					m_Num,
					m_Mixer.GetRoutingMask(m_Num) != AudioMixer.DefaultRoutingMatrix);
				m_MainController.SendXmlString(m_MainController.ProxyServerName, xml);
			}
		}
	}
}

/*
 * Adapts one input channel or one output channel of the audio mixer to IVolumeController for WPF
 * binding, choosing the side once from the constructor flag. Reads and writes go straight to the
 * mixer. Change notifications come only from the mixer's volume and enabled-state collections.
 * Their Replace events are filtered to this channel's index, then mapped to CurrentVolume, or to
 * Mute and CanChangeVolume.
 */
using System;

namespace Modules2.Replay.WPF
{
	public class AudioMixerVolumeController : ObservableObject, IVolumeController
	{
		private AudioMixer m_Mixer;
		private bool       m_IsOutputVolume;
		private int        m_Num;

		public AudioMixerVolumeController(AudioMixer mixer, bool isOutput, int num)
		{
			m_Mixer = mixer;
			m_IsOutputVolume = isOutput;
			m_Num = num;
			// Both the volume collection and the enabled-state collection of the chosen side feed
			// one handler, which uses the sender to decide which properties to raise.
			if(m_IsOutputVolume) {
				System.Collections.Specialized.CollectionChangedEventManager.AddHandler(m_Mixer.OutputVolumes, OnOutputVolumeCollectionChanged);
				System.Collections.Specialized.CollectionChangedEventManager.AddHandler(m_Mixer.IsOutputEnabledStates, OnOutputVolumeCollectionChanged);
			} else {
				System.Collections.Specialized.CollectionChangedEventManager.AddHandler(m_Mixer.InputVolumes, OnInputVolumeCollectionChanged);
				System.Collections.Specialized.CollectionChangedEventManager.AddHandler(m_Mixer.IsInputEnabledStates, OnInputVolumeCollectionChanged);
			}
		}

		/// <summary>
		/// Removes any direct handlers from the mixer collections; the constructor's handlers are
		/// held weakly.
		/// </summary>
		~AudioMixerVolumeController()
		{
			if(m_IsOutputVolume) {
				m_Mixer.OutputVolumes.CollectionChanged -= OnOutputVolumeCollectionChanged;
				m_Mixer.IsOutputEnabledStates.CollectionChanged -= OnOutputVolumeCollectionChanged;
			} else {
				m_Mixer.InputVolumes.CollectionChanged -= OnInputVolumeCollectionChanged;
				m_Mixer.IsInputEnabledStates.CollectionChanged -= OnInputVolumeCollectionChanged;
			}
		}

		// Implementation of IVolumeController

		#region Public Methods

		public double MinimumVolume
		{
			get {
				// These are fixed limits for every channel: volumes range from -60 to 20, with 0
				// as the default.
				return -60f;
			}
		}

		public double MaximumVolume
		{
			get {
				return 20f;
			}
		}

		public double DefaultVolume
		{
			get {
				return 0f;
			}
		}

		public int Num
		{
			get {
				return m_Num;
			}
		}

		public double CurrentVolume
		{
			get {
				if(m_IsOutputVolume)
					return m_Mixer.GetOutputVolume(m_Num);
				else
					return m_Mixer.GetInputVolume(m_Num);
			}
			// The setter raises no notification itself; CurrentVolume is raised again when the
			// mixer replaces the matching entry in its volume collection.
			set {
				if(m_IsOutputVolume) {
					m_Mixer.SetOutputVolume(m_Num, value);
				} else {
					m_Mixer.SetInputVolume(m_Num, value);
				}
			}
		}

		public bool Mute
		{
			// Mute is the inverse of the mixer's enabled flag, so setting Mute to true disables
			// the channel.
			get {
				if(m_IsOutputVolume) {
					return !m_Mixer.IsOutputEnabled(m_Num);
				} else {
					return !m_Mixer.IsInputEnabled(m_Num);
				}
			}
			set {
				if(m_IsOutputVolume) {
					m_Mixer.SetOutputEnabled(m_Num, !value);
				} else {
					m_Mixer.SetInputEnabled(m_Num, !value);
				}
			}
		}

		public bool CanChangeVolume
		{
			get {
				// Volume can be changed only while the channel is not muted; this property is
				// raised together with Mute.
				return !Mute;
			}
		}

		public bool IsVolumeChanging
		{
			// A plain auto-property with no change notification and no effect on the mixer in this
			// class.
			get;
			set;
		}

		#endregion

		private void OnInputVolumeCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if(e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
				return;

			// Skips replacements that do not cover this channel. For example, a replace starting
			// at index 4 with one item is ignored by channel 5, since 4 + 1 <= 5.
			if(m_Num < e.NewStartingIndex ||
			   e.NewStartingIndex + e.NewItems.Count <= m_Num)
				return;

			// Compared by reference, so only the two input collections subscribed in the
			// constructor lead to notifications.
			if(sender == m_Mixer.InputVolumes) {
				OnPropertyChanged("CurrentVolume");
			} else if(sender == m_Mixer.IsInputEnabledStates) {
				OnPropertyChanged("Mute");
				OnPropertyChanged("CanChangeVolume");
			}
		}

		private void OnOutputVolumeCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if(e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
				return;

			// Uses the same index filter and sender dispatch as the input handler, applied to the
			// output collections.
			if(m_Num < e.NewStartingIndex ||
			   e.NewStartingIndex + e.NewItems.Count <= m_Num)
				return;

			if(sender == m_Mixer.OutputVolumes) {
				OnPropertyChanged("CurrentVolume");
			} else if(sender == m_Mixer.IsOutputEnabledStates) {
				OnPropertyChanged("Mute");
				OnPropertyChanged("CanChangeVolume");
			}
		}
	}
}

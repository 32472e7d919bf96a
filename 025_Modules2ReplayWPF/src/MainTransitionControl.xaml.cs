using Components.UI.Styles;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Interfaces;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Modules2.Replay.WPF
{
	public partial class MainTransitionControl : UserControl
	{

		#region Constructors

		/// <summary>
		/// Default Constructor
		/// </summary>
		public MainTransitionControl()
		{
			// The view model is created before InitializeComponent because the Loaded handler and
			// the bindings depend on it.
			ViewModel = new MainTransitionViewModel();
			InitializeComponent();
			Effects_Slider.ChangeDefault(0.0);
		}
		#endregion Constructors


		#region Properties

		public MainTransitionViewModel ViewModel { get; private set; }

		public bool IsBackgroundAnimation { get; private set; }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Handler triggered when individual Primary Transition Control is loaded
		/// Loads predefined animation preset into Transition-Out Control
		/// </summary>
		/// <param name="sender">Transition Control</param>
		/// <param name="e">EventArgs</param>
		private void TransOut_CtrlLoaded(object sender, EventArgs e)
		{
			// Do nothing if this isn't a Transition Control
			Onyx_TransitionCombo TCtrl = sender as Onyx_TransitionCombo;
			if (TCtrl != null)
			{
				// Setting the transition types (sets available transitions)
				TCtrl.HasAnimationDefaults = true;
				TCtrl.TransitionType = eTransitionTypes.Animation;
				IsBackgroundAnimation = true;

				// Set transition names
				int presetCount = TCtrl.PresetCount;
				// Takes only as many default names as the combo has preset slots, so Presets never
				// exceeds PresetItems.
				TCtrl.Presets = Onyx_TransitionCombo.GetDefaultTransitionsFor3Play(IsBackgroundAnimation).Take(presetCount).ToArray();

				for (int i = 0; i < TCtrl.Presets.Length; i++)
				{
					// Slot 0, empty names and fade presets are treated as fades with no add
					// button.
					if (String.IsNullOrEmpty(TCtrl.Presets[i]) || TCtrl.Presets[i].Contains("fade") || i == 0)//firstitem assumes transition so no add button
					{
						TCtrl.PresetItems[i].HasAdd = false;
						TCtrl.PresetItems[i].IsFade = true;
					}

					if (i < ViewModel.FXPaths.Count && !String.IsNullOrEmpty(ViewModel.FXPaths[i]))
					{
						TCtrl.PresetItems[i].Filename = ViewModel.FXPaths[i];
					}
				}

				// Apply the data binding
				var indexBinding = new Binding("SelectedFXIndex"){ Mode=BindingMode.TwoWay, Source=ViewModel};
				TCtrl.SetBinding(Onyx_TransitionCombo.SelectedIndexProperty, indexBinding);
				ViewModel.FXCount = TCtrl.PresetCount;

				// Register the FXPath list for changes
				if (m_comboCtrl == null)
				{
					ViewModel.FXPaths.CollectionChanged += OnFXPathsCollectionChanged;
				}

				m_comboCtrl = TCtrl;
			}
		}

		private void OnFXPathsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Reacts only to single-item in-place replacements made from outside; changes echoed
			// from this control's own preset edits are ignored through m_ignoreChange.
			if (e.Action == NotifyCollectionChangedAction.Replace
				&& !m_ignoreChange
				&& m_comboCtrl != null
				&& e.NewStartingIndex == e.OldStartingIndex)
			{
				int index = e.NewStartingIndex;
				m_comboCtrl.SetPreset(index, ViewModel.FXPaths[index]);
				UpdateTransitionParams(m_comboCtrl);
			}
		}

		/// <summary>
		/// Handler triggered when transition name changes in a Transition Control
		/// </summary>
		/// <param name="sender">Transition Control</param>
		/// <param name="e">EventArgs</param>
		private void TransOut_ComboIndexChanged(object sender, EventArgs e)
		{
			Onyx_TransitionCombo combo = sender as Onyx_TransitionCombo;
			if (combo == null)
			{
				return;
			}

			UpdateTransitionParams(combo);
		}

		private void TransOut_ComboPresetChanged(object sender, PresetChangedEventArgs e)
		{
			Onyx_TransitionCombo combo = sender as Onyx_TransitionCombo;
			if (combo == null)
			{
				return;
			}

			// Suppresses the collection-changed handler so the combo's own preset change is not
			// written back into it.
			m_ignoreChange = true;
			ViewModel.SetFXPathAt(e.Index, e.Path);
			m_ignoreChange = false;
			UpdateTransitionParams(combo);
		}

		private void UpdateTransitionParams(Onyx_TransitionCombo combo)
		{
			ViewModel.UpdateSelectedFXParams(combo.EffectDuration, combo.EffectPath, combo.EffectAudioFilePath, combo.EffectReverseAudioFilePath);

			// Gives focus to the preset button only when nothing holds keyboard focus, so focus is
			// never taken from another element.
			if (Keyboard.FocusedElement == null)
			{//Focus was getting lost; now it follows selected Transition
				var button = UiUtils.GetVisualChild<OnyxButton>(combo);
				if (button != null && button.Name == "presetButton")
				{
					button.Focus();
				}
			}
		}
		#endregion Methods

		#region private fields

		Onyx_TransitionCombo m_comboCtrl;
		bool m_ignoreChange = false;

		#endregion private fields
	}
}

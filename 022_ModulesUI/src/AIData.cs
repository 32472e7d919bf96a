/*
 * Holds the editable state of one row in the output configuration and raises change notifications
 * for its checkbox, target and feature selection. Choosing a feature index maps it to a localized
 * feature name, which then sets the three feature flags by substring tests. ToFeaturesXml turns
 * those flags into a comma-separated list, keeping only features whose plugin the checker reports
 * as valid. Changing the target or feature stores the old values in the Previous properties.
 */
using System;
using System.ComponentModel;
using Framework.UI.Localization;

namespace Modules.UI
{
    /// <summary>
    /// Model class for a row in the output configuration
    /// </summary>
    public class AIData : INotifyPropertyChanged, ICloneable
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion INotifyPropertyChanged Members

        /// <summary>
        /// Most of these assignments match the field initializers, so the setters return early.
        /// SelectedTarget does no input-number lookup here, and nothing is raised through
        /// PropertyChanged.
        /// </summary>
        public AIData()
        {
            RowNumber = 0;
            IsChecked = false;
            PhysicalInputNumber = string.Empty;
            SelectedTarget = Strings.None;
            PreviousAIFeature = Strings.None;
            AIFeature = Strings.None;
            SelectedTargetIndex = 0;
            SelectedAIFeatureIndex = 0;
        }

        #region Columns

        /// <summary>
        /// The row number of ai_config
        /// </summary>
        public int RowNumber { get; set; }

        /// <summary>
        /// Filled from OutputConfigPanel.PhysicalInputNumbers when SelectedTarget changes, not set
        /// by that setter's value.
        /// </summary>
        public string PhysicalInputNumber { get; set; } = string.Empty;
        public string PreviousPhysicalInputNumber { get; set; } = string.Empty;

        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked == value) return;

                _isChecked = value;
                NotifyPropertyChanged(nameof(IsChecked));
            }
        }

        public string PreviousSelectedTarget { get; set; } = Strings.None;
        private string _selectedTarget = Strings.None;
        public string SelectedTarget
        {
            get { return _selectedTarget; }
            set
            {
                if (_selectedTarget == value) return;

                // The old target and input number are saved before anything changes. The lookup
                // below reads whatever SelectedTargetIndex holds now, so the index must be set
                // before the target for the two to agree.
                PreviousSelectedTarget = _selectedTarget;
                PreviousPhysicalInputNumber = PhysicalInputNumber;

                // An index of -1 skips the lookup and leaves PhysicalInputNumber at its old value,
                // which still ends up equal to PreviousPhysicalInputNumber.
                if (SelectedTargetIndex != -1)
                {
                    PhysicalInputNumber = OutputConfigPanel.PhysicalInputNumbers![SelectedTargetIndex];
                }

                _selectedTarget = value;

                NotifyPropertyChanged(nameof(SelectedTarget));
            }
        }

        private int _selectedTargetIndex;
        public int SelectedTargetIndex
        {
            get { return _selectedTargetIndex; }
            set
            {
                if (_selectedTargetIndex == value) return;
                _selectedTargetIndex = value;
                NotifyPropertyChanged(nameof(SelectedTargetIndex));
            }
        }

        public string PreviousAIFeature { get; set; } = Strings.None;
        private string _aiFeature = Strings.None;
        public string AIFeature
        {
            get { return _aiFeature; }
            set
            {
                // A null value is ignored, and so is the same value. In both cases the flags and
                // PreviousAIFeature stay unchanged.
                if (value == null || _aiFeature == value) return;

                // Update GazeCorrection, GreenScreenBlurred, and GreenScreenRemoved when AIFeature is updated
                PreviousAIFeature = _aiFeature;
                _aiFeature = value;

                // Each flag is recomputed from the new text, so an empty feature string clears all
                // three flags.
                GazeCorrection = _aiFeature.Contains("Gaze");
                GreenScreenBlurred = _aiFeature.Contains("Blur");
                GreenScreenRemoved = _aiFeature.Contains("Remove");
            }
        }

        private int _selectedAIFeatureIndex;
        public int SelectedAIFeatureIndex
        {
            get { return _selectedAIFeatureIndex; }
            set
            {
                if (_selectedAIFeatureIndex == value) return;
                _selectedAIFeatureIndex = value;

                // The index drives the feature text. For example, index 2 gives
                // Strings.BlurBackground, and the AIFeature setter then updates the flags.
                AIFeature = GetAIFeature(value);

                NotifyPropertyChanged(nameof(SelectedAIFeatureIndex));
            }
        }

        public bool GazeCorrection { get; set; } = false;

        public bool GreenScreenBlurred { get; set; } = false;

        public bool GreenScreenRemoved { get; set; } = false;

        #endregion Columns

        /// <summary>
        /// Indexes outside 0 to 3, including negative ones, return an empty string rather than
        /// Strings.None.
        /// </summary>
        private string GetAIFeature(int idx)
        {
            if (idx == 0) return Strings.None;
            if (idx == 1) return Strings.GazeCorrection;
            if (idx == 2) return Strings.BlurBackground;
            if (idx == 3) return Strings.RemoveBackground;

            return string.Empty;
        }

        /// <summary>
        /// Items are added in a fixed order with commas only between them. For example, gaze plus
        /// remove, with both plugins valid, gives "gaze_redirect,greenscreen_remove". If no flag
        /// passes its plugin check, the result is empty.
        /// </summary>
        public string ToFeaturesXml()
        {
            System.Text.StringBuilder featureBuilder = new System.Text.StringBuilder(54);

            if (GazeCorrection && GalvavikAIPluginChecker.IsGazePluginValid)
            {
                featureBuilder.Append("gaze_redirect");
            }

            if (GreenScreenBlurred && GalvavikAIPluginChecker.IsGreenRoomPluginValid)
            {
                if (featureBuilder.Length > 0)
                {
                    featureBuilder.Append(",");
                }

                featureBuilder.Append("greenscreen_blur");
            }

            if (GreenScreenRemoved && GalvavikAIPluginChecker.IsGreenRoomPluginValid)
            {
                if (featureBuilder.Length > 0)
                {
                    featureBuilder.Append(",");
                }

                featureBuilder.Append("greenscreen_remove");
            }

            return featureBuilder.ToString();
        }

        /// <summary>
        /// Notify subscribers that a property has changed
        /// </summary>
        /// <param name="propertyName"></param>
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public object Clone()
        {
            // This is a shallow copy, so the clone also copies the current PropertyChanged
            // delegate and starts with the same subscribers.
            return MemberwiseClone();
        }
    }
}

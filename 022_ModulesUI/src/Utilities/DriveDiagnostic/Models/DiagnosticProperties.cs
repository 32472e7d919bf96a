using System;
using System.Collections.ObjectModel;
using Components.UI.Controls;

namespace Modules.UI.Utilities.DriveDiagnostic.Models
{
    /// <summary>
    /// The drive speed window's bound state: the drives to choose from, the chosen one (its change
    /// is raised as SelectedDriveRootChangedEvent), whether a test runs, and the results shown for
    /// the 1080p60 and 2160p60 tests.
    /// </summary>
    public sealed class DiagnosticProperties : DynamicBindableObject
    {
        public event EventHandler SelectedDriveRootChangedEvent;

        public ObservableCollection<string> HardDriveCollection { get; } = new ObservableCollection<string>();

        public string SelectedDriveRoot
        {
            get => GetPropertyValue<string>();
            set
            {
                bool changed = !string.Equals(value, SelectedDriveRoot, StringComparison.Ordinal);
                SetPropertyValue(value);
                if (changed)
                    SelectedDriveRootChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsCurrentlyTesting
        {
            get => GetPropertyValue<bool>();
            set => SetPropertyValue(value);
        }

        public DiagnosticTestResults FHD60Results { get; } = new DiagnosticTestResults();

        public DiagnosticTestResults UHD60Results { get; } = new DiagnosticTestResults();
    }

    /// <summary>
    /// One test's results as shown: the recording time left and its share of the bar, the number
    /// of streams and its share of the configured recorders, and the test's format.
    /// </summary>
    public sealed class DiagnosticTestResults : DynamicBindableObject
    {
        public string RecordingTimeInfoText
        {
            get => GetPropertyValue<string>();
            set => SetPropertyValue(value);
        }

        public float RecordingTimeRatio
        {
            get => GetPropertyValue<float>();
            set => SetPropertyValue(value);
        }

        public string StreamsInfoText
        {
            get => GetPropertyValue<string>();
            set => SetPropertyValue(value);
        }

        public float StreamNumberRatio
        {
            get => GetPropertyValue<float>();
            set => SetPropertyValue(value);
        }

        public string TestMode
        {
            get => GetPropertyValue<string>();
            set => SetPropertyValue(value);
        }
    }
}

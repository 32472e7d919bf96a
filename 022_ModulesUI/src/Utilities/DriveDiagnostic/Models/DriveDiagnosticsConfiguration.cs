/*
 * Measures recording capacity for a selected drive and publishes the results to bindable
 * DiagnosticProperties. A static constructor records every ready drive, and static fields share
 * the selected drive and the per-drive results across all instances. StartDriveDiagnostics runs an
 * external test executable twice on a background task, once per video format, and parses a stream
 * count from its XML output. It then returns to the dispatcher to raise OnCompleteEvent and
 * refresh. UpdateBindingResults turns free space and the stored stream counts into time estimates,
 * ratios and status text.
 */
using Components.UI.Controls;
using Components.UI.WindowedControls;
using FrameWork.Versions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml;

namespace Modules.UI.Utilities.DriveDiagnostic.Models
{
    public sealed class DriveDiagnosticsConfiguration : DynamicBindableObject
    {
        public event DriveDiagnosticTestDelegate OnCompleteEvent;

        public DiagnosticProperties DiagnosticProperties
        {
            get => GetPropertyValue<DiagnosticProperties>();
            set => SetPropertyValue(value);
        }

        private Process? RunningProcess;
        private bool IsCurrentlyTesting = false;

        private static List<string> HardDriveCollection = new();
        /// <summary>
        /// Static, so a selection made in one instance is seen by every instance and by the next
        /// test run.
        /// </summary>
        private static string SelectedRootDrive = Path.GetPathRoot(Environment.SystemDirectory)!;
        private static Dictionary<string, DiagnosticTestResultCache> DrivespeedResultsMapping = new();
        private static DiagnosticTestResultCache DefaultDrivespeedResult = new() { DriveRoot = Path.GetPathRoot(Environment.SystemDirectory) };

        /// <summary>
        /// Only drives reporting IsReady are added. Each one gets a result entry with its total
        /// size and free space, and its root is added to the drive list.
        /// </summary>
        static DriveDiagnosticsConfiguration()
        {
            foreach (var drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady)
                {
                    string root_directory = drive.RootDirectory.FullName;
                    DrivespeedResultsMapping.Add(root_directory, new()
                    {
                        DriveRoot = root_directory,
                        TotalSpace = drive.TotalSize,
                        AvailableFreeSpace = drive.AvailableFreeSpace
                    });
                    HardDriveCollection.Add(root_directory);
                }
            }
        }

        public DriveDiagnosticsConfiguration()
        {
            DiagnosticProperties = new();
            DiagnosticProperties.ForceNotifications = true;

            foreach (string drive in HardDriveCollection)
                DiagnosticProperties.HardDriveCollection.Add(drive);

            DiagnosticProperties.SelectedDriveRoot = SelectedRootDrive;
            DiagnosticProperties.ForceNotifications = false;

            UpdateBindingResults();

            // Saves each new selection to the shared static and refreshes the bound results.
            DiagnosticProperties.SelectedDriveRootChangedEvent += (sender, args) =>
            {
                SelectedRootDrive = DiagnosticProperties.SelectedDriveRoot;
                UpdateBindingResults();
            };
        }

        public void CancelDriveDiagnostics()
        {
            if (RunningProcess != null)
                RunningProcess.Kill();
            UpdateBindingResults();
        }

        public void StartDriveDiagnostics(string DirectoryLocation)
        {
            // Set on the calling thread before the task starts, so a second call made while a run
            // is in progress returns at once.
            if (IsCurrentlyTesting) return;
            IsCurrentlyTesting = DiagnosticProperties.IsCurrentlyTesting = true;

            var Properties = DiagnosticProperties;
            Task.Factory.StartNew(() =>
            {
                //run 1080p60 test, then run 2160p60 test
                for (int i = 0; i < 2; i++)
                {
                    SelectedRootDrive = Properties.SelectedDriveRoot;
                    DiagnosticTestResultCache TestResult = new()
                    {
                        DriveRoot = SelectedRootDrive
                    };

                    string TestModeFormat = string.Empty;
                    if (i == 0) TestModeFormat = "1080p60";
                    else TestModeFormat = "2160p60";

                    // Uses only the first letter of the root. For example, "D:\" in the 1080p60
                    // pass gives -root "d:/" -s "44" -t "1080p60".
                    string DriveTestArguments = $"-root \"{SelectedRootDrive.Substring(0, 1).ToLower()}:/\" -s \"44\" -t \"{TestModeFormat}\"";
                    string ExecutableName = "./Utilities.NDI.DriveRecorderTest.x86.exe";
                    // IntPtr.Size is 8 in a 64-bit process, which selects the x64 executable.
                    if (IntPtr.Size == 8) ExecutableName = "./Utilities.NDI.DriveRecorderTest.x64.exe";

                    string AbsoluteExecutablePath = Path.GetFullPath(AppContext.BaseDirectory + ExecutableName);
                    // If the executable is missing, that pass is skipped without any result or
                    // error.
                    if (File.Exists(AbsoluteExecutablePath))
                    {
                        ProcessStartInfo startInfo = new(AbsoluteExecutablePath, DriveTestArguments)
                        {
                            CreateNoWindow = true,
                            RedirectStandardOutput = true,
                            UseShellExecute = false,
                            WindowStyle = ProcessWindowStyle.Hidden
                        };

                        RunningProcess = new() { StartInfo = startInfo };
                        RunningProcess.Start();

                        // Standard output is read to the end before waiting for exit, so the child
                        // cannot block on a full output pipe.
                        var Output = RunningProcess.StandardOutput.ReadToEnd();
                        RunningProcess.WaitForExit();
                        if (RunningProcess.ExitCode != 0)
                        {
                            // Invoke runs on the UI dispatcher and blocks this task until it
                            // finishes. The return ends the task, so a failed first pass also
                            // skips the second.
                            base.Dispatcher.Invoke(() =>
                            {
                                OnCompleteEvent?.Invoke(this);
                                IsCurrentlyTesting = Properties.IsCurrentlyTesting = false;
                                UpdateBindingResults();
                            }, DispatcherPriority.Background);
                            return;
                        }

                        XmlDocument document = new();
                        document.LoadXml(Output);
                        string XPath = $"diagnostic_result";

                        // Takes the value of the first attribute on the first diagnostic_result
                        // node and parses it as the stream count.
                        var Result = document.SelectNodes(XPath)![0]!.Attributes![0]!.Value;
                        RunningProcess.WaitForExit();
                        if (RunningProcess.ExitCode != -1)
                        {
                            // The parsed count is stored only when the root is already mapped:
                            // pass 0 sets FHDStreams and pass 1 sets UHDStreams. An unmapped root
                            // gets the fresh entry added without the count.
                            if (!DrivespeedResultsMapping.ContainsKey(TestResult.DriveRoot))
                                DrivespeedResultsMapping.Add(TestResult.DriveRoot, TestResult);
                            else if (i == 0)
                                DrivespeedResultsMapping[TestResult.DriveRoot].FHDStreams = int.Parse(Result);
                            else
                                DrivespeedResultsMapping[TestResult.DriveRoot].UHDStreams = int.Parse(Result);
                        }
                        RunningProcess = null;
                    }
                }

                // Runs after both passes. Completion is raised before the testing flags are
                // cleared and the view is refreshed.
                base.Dispatcher.Invoke(() =>
                {
                    OnCompleteEvent?.Invoke(this);
                    IsCurrentlyTesting = Properties.IsCurrentlyTesting = false;
                    UpdateBindingResults();
                }, DispatcherPriority.Background);
            });

            // Runs right after the task is queued, while IsCurrentlyTesting is true. A drive with
            // zero stream counts therefore shows "Testing in progress...".
            UpdateBindingResults();
        }

        public DiagnosticTestResultCache GetResultForDrive(string DriveRoot)
        {
            var DrivespeedResults = DefaultDrivespeedResult;

            // Matches on the first letter, ignoring case, so "d:/" finds the "D:\" entry. A null
            // or empty root, or a letter with no entry, returns the shared default for the system
            // drive.
            if (!string.IsNullOrEmpty(DriveRoot))
            {
                var DriveRootLetter = DriveRoot.Substring(0, 1).ToLower();
                foreach (var DriveInformationRoot in DrivespeedResultsMapping.Keys)
                {
                    if (string.CompareOrdinal(DriveInformationRoot.Substring(0, 1).ToLower(), DriveRootLetter) == 0)
                    {
                        return DrivespeedResultsMapping[DriveInformationRoot];
                    }
                }
            }

            return DrivespeedResults;
        }

        private void UpdateBindingResults()
        {
            var DriveResults = GetResultForDrive(SelectedRootDrive);

            int maximumRecorders;
            bool successParsed = Int32.TryParse(FrameWork.Versions.CLR.Access.Setting("/recording/number_of_ndi_recordings"), out maximumRecorders);
            // If the setting is missing, not a number or not positive, nothing is updated except
            // the selected root on the last line.
            if (successParsed && maximumRecorders > 0)
            {
                var streamRatio = maximumRecorders;

                DriveInfo info = new(DriveResults.DriveRoot);
                float statePercent = (float)info.AvailableFreeSpace / info.TotalSize * 100; //%

                // Free bytes times 8e-6 gives megabits. Each length below is those megabits
                // divided by a fixed rate.
                float DriveFreeMegabits = info.AvailableFreeSpace * 8E-6f; //Megabits

                TimeSpan FHD30Length = TimeSpan.FromSeconds(DriveFreeMegabits / 156.24985f);
                TimeSpan FHD60Length = TimeSpan.FromSeconds(DriveFreeMegabits / 132.14256f);
                TimeSpan UHD60Length = TimeSpan.FromSeconds(DriveFreeMegabits / 249.99985f);

                int FHD60Hours = (int)Math.Floor(FHD60Length.TotalHours);
                // For example, 1e11 free bytes give 8e5 megabits, and 8e5 / 132.14256 ≈ 6054 s ≈
                // 100.9 min. That gives floor 1 hour and ceil(40.9) = 41 minutes.
                int FHD60Minutes = (int)Math.Ceiling(FHD60Length.TotalMinutes % 60);

                int fhdStreamResult = DriveResults.FHDStreams;
                DiagnosticProperties.FHD60Results.RecordingTimeInfoText = $"{FHD60Hours} hours and {FHD60Minutes} minutes available to record";
                DiagnosticProperties.FHD60Results.RecordingTimeRatio = statePercent * (float)(FHD60Length.TotalSeconds / FHD30Length.TotalSeconds * 0.5);

                // The stream count is given as a percentage of the configured maximum: 3 streams
                // with a maximum of 4 gives 75. A count of zero or less gives 0.
                DiagnosticProperties.FHD60Results.StreamNumberRatio = (fhdStreamResult > 0) ? (float)fhdStreamResult / (float)streamRatio * 100 : 0.0f; //%
                DiagnosticProperties.FHD60Results.StreamsInfoText = fhdStreamResult > 0
                    ? $"{fhdStreamResult} streams can be reliably recorded at once"
                    : (fhdStreamResult == 0 && DiagnosticProperties.IsCurrentlyTesting ? "Testing in progress..." : "Run a drive speed test to determine stream recording capability.");

                DiagnosticProperties.FHD60Results.TestMode = "1080p60";

                int UHD60Hours = (int)Math.Floor(UHD60Length.TotalHours);
                int UHD60Minutes = (int)Math.Ceiling(UHD60Length.TotalMinutes % 60);

                int uhdStreamResult = DriveResults.UHDStreams;
                DiagnosticProperties.UHD60Results.RecordingTimeInfoText = $"{UHD60Hours} hours and {UHD60Minutes} minutes available to record";
                DiagnosticProperties.UHD60Results.RecordingTimeRatio = statePercent * (float)(UHD60Length.TotalSeconds / FHD30Length.TotalSeconds * 0.5);

                DiagnosticProperties.UHD60Results.StreamNumberRatio = (uhdStreamResult > 0) ? (float)uhdStreamResult / (float)streamRatio * 100 : 0.0f; //%
                DiagnosticProperties.UHD60Results.StreamsInfoText = uhdStreamResult > 0
                    ? $"{uhdStreamResult} streams can be reliably recorded at once"
                    : (uhdStreamResult == 0 && DiagnosticProperties.IsCurrentlyTesting ? "Testing in progress..." : "Run a drive speed test to determine stream recording capability.");

                DiagnosticProperties.UHD60Results.TestMode = "4kp60";
            }

            // When the lookup fell back to the default, this moves the selection to the system
            // drive root.
            DiagnosticProperties.SelectedDriveRoot = DriveResults.DriveRoot;
        }
    }
}

using System.Windows;

namespace Components.UI.RemoteCapture
{
    /// <summary>
    /// Starts and stops the inputs' recordings (one input, or all with -1): the NDI recorders, or
    /// the switcher's recorders through the record configuration. Only recorders that can record
    /// and have a path are touched. With the smart drive monitor on, the main window watches the
    /// recording drives while anything records.
    /// </summary>
    public class SmartDriveMonitor
    {
        private static readonly SmartDriveMonitor ms_Instance = new SmartDriveMonitor();

        private readonly object m_Lock = new object();

        public static SmartDriveMonitor Instance
        {
            get { return ms_Instance; }
        }

        public void StartRecording(int input)
        {
            SetRecording(input, true);
        }

        public void StopRecording(int input)
        {
            SetRecording(input, false);
        }

        private void SetRecording(int input, bool record)
        {
            RemoteCaptureApp app = Application.Current as RemoteCaptureApp;
            if (app == null)
            {
                return;
            }

            lock (m_Lock)
            {
                if (app.UsingNDIRecorder)
                {
                    for (int i = 0; i < app.NDIRecorderList.Count; i++)
                    {
                        Components.UI.Ext.NDIRecorder recorder = app.NDIRecorderList[i];
                        if ((input >= 0 && i != input) || recorder.NDIRecordModel == null ||
                            !recorder.NDIRecordModel.CanRecord || string.IsNullOrEmpty(recorder.NDIRecordModel.RecordPath))
                        {
                            continue;
                        }

                        if (record)
                        {
                            recorder.StartRecording();
                        }
                        else
                        {
                            recorder.StopRecording();
                        }
                    }
                }
                else
                {
                    using (Framework.UI.Video.RootViewModel.ChangeBlock cb = new Framework.UI.Video.RootViewModel.ChangeBlock(app.RecordConfiguration))
                    {
                        do
                        {
                            for (int i = 0; i < app.RecordConfiguration.Recorders.Count; i++)
                            {
                                Framework.UI.Video.Network.Output.Recorder recorder = app.RecordConfiguration.Recorders[i];
                                if ((input < 0 || i == input) && recorder.CanRecord && !string.IsNullOrEmpty(recorder.Path))
                                {
                                    recorder.IsRecording = record;
                                }
                            }
                        }
                        while (!app.RecordConfiguration.Owner.ChangedAndSync(cb));
                    }
                }
            }

            TeldeFenWindow window = app.Window as TeldeFenWindow;
            if (app.EnableSmartDriveMonitor && window != null)
            {
                window.UpdateDrivesTimer(record);
            }
        }
    }
}

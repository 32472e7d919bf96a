/*
 * Connects a recorder view model to a remote recording service, using the recorder, input and
 * switcher-input index as one shared id. When a recorder's IsRecording changes, the change handler
 * adjusts that input's DisplayRefCount in shared switcher state and sends a start or stop XML
 * command to "record|{id}:command". Replies reach ProcessXml, which copies frame rates, frame
 * counts, errors and end notices back into the model. m_changing_outputs_model is raised around
 * model updates caused by replies, so the handler still adjusts the reference count but sends no
 * command back. StartRecordingDelayed queues a start 500 ms ahead, and StopRecording can cancel
 * it.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Xml.Linq;
using System.Xml;
using System.Collections.ObjectModel;
using FrameWork.Communication4.CLR;
using FrameWork.Data.Switcher;
using FrameWork.Versions.CLR;
using Framework.UI;
using Framework.UI.Video.Network.Output;
using FrameWork.Communication3.CLR;
using Components.UI.Ext;

using Components.UI.Config;
using Modules2.Replay.WPF;

namespace NDIIsoCorder
{
    public class RecordingController : CommunicationsServerInterface, INotifyPropertyChanged
    {
        /// <summary>
        /// Built with this controller as its CommunicationsServerInterface, whose ProcessXml
        /// override below handles incoming messages.
        /// </summary>
        Server m_svr;
        ObservableCollection<ExtInputConfigViewModel> m_inputs_model;
        Record m_outputs_model;
        /// <summary>
        /// True only while this class sets IsRecording from service feedback, so the change handler
        /// knows not to echo a start or stop command.
        /// </summary>
        bool m_changing_outputs_model = false;
        /// <summary>
        /// Incremented or decremented on each IsRecording change event; IsAnySourceRecording
        /// reports whether it is nonzero.
        /// </summary>
        int m_num_sources_recording = 0;
        /// <summary>
        /// Per switcher input, whether this controller currently holds one display reference on it,
        /// so repeated calls cannot add or remove more than one.
        /// </summary>
        List<bool> m_RecordQualities = new List<bool>();
        /// <summary>
        /// Pending delayed starts keyed by input index; entries are reused for later calls rather
        /// than removed after firing.
        /// </summary>
        Dictionary<int, RecordAction> m_DeferredRecordAction = new Dictionary<int, RecordAction>();
        /// <summary>
        /// Read once at construction; alpha is requested only when the setting is exactly "true",
        /// since the comparison is case-sensitive.
        /// </summary>
        bool m_record_alpha = 0 == string.Compare(Access.Setting("/features/record_alpha"), "true");

        /// <summary>
        /// Shared switcher state whose per-input DisplayRefCount this class raises while an input
        /// is recording.
        /// </summary>
        StateDataNonblocking<FrameWork.Data.Switcher.input_priority.Builder> m_switcher_input_qualities = new StateDataNonblocking<FrameWork.Data.Switcher.input_priority.Builder>("Switcher.input_priority", FrameWork.Data.Switcher.input_priority.CreateBuilder());

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Subscribes only to recorders present at construction; recorders added to the collection
        /// later raise no events here.
        /// </summary>
        public RecordingController(string myName, Record outputs_model, ObservableCollection<ExtInputConfigViewModel> inputs_model)
        {
            m_inputs_model = inputs_model;
            m_outputs_model = outputs_model;
            m_svr = new Server(myName, this);

            // Listen for recorders' IsRecording property changing.
            for (int i = 0; i < m_outputs_model.Recorders.Count; ++i)
            {
                m_outputs_model.Recorders[i].IsRecordingChanged += new EventHandler(RecordingController_IsRecordingChanged);
            }
        }

        /// <summary>
        /// Counts the change and raises IsAnySourceRecording first, then finds the sender's index
        /// to adjust its reference and, unless the change came from feedback, send the command.
        /// </summary>
        private void RecordingController_IsRecordingChanged(object sender, EventArgs e)
        {
            Recorder recorder = sender as Recorder;

            if(recorder != null)
            {
                if(recorder.IsRecording)
                {
                    ++m_num_sources_recording;
                }
                else
                {
                    --m_num_sources_recording;
                }

                NotifyPropertyChanged("IsAnySourceRecording"); 
            }
            
            for (int i=0; i< m_outputs_model.Recorders.Count; ++i)
            {
                if(sender == m_outputs_model.Recorders[i])
                {
                    if(m_outputs_model.Recorders[i].IsRecording)
                    {
                        // Recording turned on.
                        AdjustQualityForRecordingState(i, true);
                        if (!m_changing_outputs_model)
                        {
                            // Takes the folder from the input at the same index, so the inputs and
                            // recorders collections must line up.
                            StartRecording(i, m_inputs_model[i].RecordFolder);
                        }
                    }
                    else
                    {
                        // Recording turned off.
                        AdjustQualityForRecordingState(i, false);
                        if (!m_changing_outputs_model)
                        {
                            StopRecording(i);
                        }
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Idempotent per input: two calls with true for input 2 raise its DisplayRefCount once,
        /// and a later false lowers it once; the loop repeats the read-modify-write until
        /// ChangedAndSync returns true.
        /// </summary>
        private void AdjustQualityForRecordingState(int switcher_in, bool recording)
        {
            // Pads with false so the index is valid; a first call for input 3 on an empty list
            // adds four entries.
            while (m_RecordQualities.Count <= switcher_in)
                m_RecordQualities.Add(false);

            if (m_RecordQualities[switcher_in] == recording)
                return;

            m_RecordQualities[switcher_in] = recording;

            while (true)
            {
                // Ensure enough inputs in state.
                while (m_switcher_input_qualities.GetData().InputsCount <= switcher_in)
                    m_switcher_input_qualities.GetData().AddInputs(new FrameWork.Data.Switcher.input_priority.Types.input_type.Builder());

                // Adjust the display reference count of this input.
                FrameWork.Data.Switcher.input_priority.Types.input_type.Builder iq = m_switcher_input_qualities.GetData().GetInputs(switcher_in).ToBuilder();
                // Changes the count relative to its current value, so references held by other
                // users of this state are preserved.
                iq.DisplayRefCount += recording ? 1 : -1;
                m_switcher_input_qualities.GetData().SetInputs(switcher_in, iq);

                // Sync state.
                if (m_switcher_input_qualities.ChangedAndSync())
                    break;
            }
        }

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public bool IsAnySourceRecording
        {
            get { return m_num_sources_recording != 0; }
        }

        /// <summary>
        /// Returns the first free name among "Cam.mov", "Cam (1).mov", "Cam (2).mov" and so on; if
        /// the first two exist, "Cam (2).mov" in the same folder is returned.
        /// </summary>
        static private string CreateAutoIncrementedFile(string baseFilename)
        {
            var result = baseFilename;

            string directory = Path.GetDirectoryName(baseFilename);
            // Directory creation sits outside the try, so its failures reach the caller, which
            // reports them and skips recording.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            bool FileExist = false;
            int i = 0;

            try
            {
                string[] files = null;
                var filenameBase = Path.GetFileNameWithoutExtension(baseFilename);
                var extension = Path.GetExtension(baseFilename);
                const string formatString = "{0} ({1}){2}";

                do
                {
                    if (i == 0)
                    {
                        // The file name is used as a GetFiles search pattern, and any match counts
                        // as taken.
                        files = Directory.GetFiles(directory, Path.GetFileName(baseFilename));
                    }
                    else
                    {
                        files = Directory.GetFiles(directory, string.Format(formatString, filenameBase, i, extension));
                    }
                    FileExist = files.Length > 0;

                    if(!FileExist)
                    {
                        if (i == 0)
                        {
                            result = baseFilename;
                        }
                        else
                        {
                            result = Path.Combine(directory, string.Format(formatString, filenameBase, i, extension));
                        }
                    }

                    ++i;
                } while (FileExist);
            }
            catch
            {
                result = baseFilename;
            }

            return result;
        }

        /// <summary>
        /// Creates or refreshes the pending entry, takes the display reference at once, and
        /// schedules the start through the entry's action with a 500 ms Defer.
        /// </summary>
        public void StartRecordingDelayed(int id, string directory)
        {
            if(!m_DeferredRecordAction.ContainsKey(id))
            {
                // Create the omission.
                m_DeferredRecordAction[id] = new RecordAction
                {
                    Directory = directory,
                    StartRecording = true,
                    Action = DeferredAction.Create(() =>
                    {
                        StartRecordingDelayed(id);
                    })
                };
            }
            else
            {
                // Modify the omission.
                RecordAction ra = m_DeferredRecordAction[id];
                ra.Directory = directory;
                ra.StartRecording = true;
                m_DeferredRecordAction[id] = ra;
            }

            AdjustQualityForRecordingState(id, true);

            m_DeferredRecordAction[id].Action.Defer(TimeSpan.FromMilliseconds(500));
        }

        /// <summary>
        /// Runs when the deferred action fires; StartRecording set to false by StopRecording during
        /// the wait suppresses the start.
        /// </summary>
        private void StartRecordingDelayed(int id)
        {
            // If somehow this action is called without omission existing, just return.
            if (!m_DeferredRecordAction.ContainsKey(id))
            {
                return;
            }

            // If recording was stopped during the defer period, don't start it.
            if(!m_DeferredRecordAction[id].StartRecording)
            {
                return;
            }

            StartRecording(id, m_DeferredRecordAction[id].Directory);
        }

        /// <summary>
        /// Uses the input's RecordFileName, else its network output Id, then swaps invalid
        /// characters for '-'; "Cam:1" becomes "Cam-1" and writes back to the model before the
        /// numbered .mov path is chosen.
        /// </summary>
        public void StartRecording(int id, string directory)
        {
            string address = string.Format("record|{0}:command", id);

            string baseName;
            baseName = string.IsNullOrEmpty(m_inputs_model[id].RecordFileName) ? string.Empty : m_inputs_model[id].RecordFileName;

            if (string.IsNullOrEmpty(baseName))
            {
                NetUtilities.InvokeIfNecessary(() =>
                    {
                        baseName = m_inputs_model[id].NetworkOutput.Id; // from main thread.
                    });
            }

            foreach (char c in InvalidChars)
                baseName = baseName.Replace(c, '-');

            m_inputs_model[id].RecordFileName = baseName;

            string filename = Path.Combine(directory, baseName + ".mov");

            try
            {
                filename = CreateAutoIncrementedFile(filename);
            }
            catch
            {
                // Inputs are shown 1-based in the message, so id 0 reads as recording 1.
                string message = string.Format("Could not create file {0} for recording {1}", filename, id + 1);
                NotificationSystem.Instance.AddMessage(message, false, false);
                return;
            }

            // Builds the start command for the address above, with fixed format and hint
            // attributes and an alpha request only when the feature setting is on.
            var body = new XElement("record");
            {
                body.SetAttributeValue("filename", filename);
                body.SetAttributeValue("hints", "two_per_drive");
                body.SetAttributeValue("format", "422");
                body.SetAttributeValue("video", "true");
                body.SetAttributeValue("audio", "true");
                body.SetAttributeValue("is_shq", "false");
                if (m_record_alpha)
                {
                    body.SetAttributeValue("support_alpha", "true");
                }
                
            }
            new Xml(body.ToString()).Send(address);
        }

        /// <summary>
        /// Releases the display reference, cancels any pending delayed start by clearing its flag
        /// and re-deferring it with -1 ms, then sends a command with an empty filename and video
        /// and audio off.
        /// </summary>
        public void StopRecording(int id)
        {
            AdjustQualityForRecordingState(id, false);

            if (m_DeferredRecordAction.ContainsKey(id))
            {
                RecordAction ra = m_DeferredRecordAction[id];
                ra.StartRecording = false;
                ra.Action.Defer(TimeSpan.FromMilliseconds(-1));
                m_DeferredRecordAction[id] = ra;
            }

            string address = string.Format("record|{0}:command", id);
            
            var bodyElement = new XElement("record");
            bodyElement.SetAttributeValue("filename", "");
            bodyElement.SetAttributeValue("video", "false");
            bodyElement.SetAttributeValue("audio", "false");
            
            new Xml(bodyElement.ToString()).Send(address);
        }

        /// <summary>
        /// Dispatches on the root element: "record" with id and no_frames is progress or a first
        /// frame, "record" with id and error is reported, and "record_end" marks the recorder
        /// stopped.
        /// </summary>
        public override void ProcessXml(Xml p_msg)
        {
            XElement root = XElement.Parse(p_msg.GetDataString());

            if (root.Name == "record")
            {
                string idStr = (string)root.Attribute("id");
                if (idStr != null)
                {
                    string numFramesStr = (string)root.Attribute("no_frames");
                    if (numFramesStr != null)
                    {
                        // Both values come from the message and are parsed with Convert.ToInt32,
                        // which throws on non-numeric text; id also indexes Recorders directly.
                        int numFrames = Convert.ToInt32(numFramesStr);
                        int id = Convert.ToInt32(idStr);
                        // A frame count without a frame rate, arriving while the model already
                        // shows recording, is a progress update; otherwise it is the first frame
                        // and carries the frame rate.
                        if (m_outputs_model.Recorders[id].IsRecording && root.Attribute("frame_rate_n") == null)
                        {
                            RecordingFeedback(id, numFrames);
                        }
                        else
                        {
                            // First frame message. Get frame rate.
                            string numStr = (string)root.Attribute("frame_rate_n");
                            string denStr = (string)root.Attribute("frame_rate_d");
                            int frNum = Convert.ToInt32(numStr);
                            int frDen = Convert.ToInt32(denStr);
                            RecordingFeedback(id, frNum, frDen, numFrames);
                        }
                    }
                    else
                    {
                        string error = (string)root.Attribute("error");
                        if (error != null)
                        {
                            var id = Convert.ToInt32(idStr);
                            NotificationSystem.Instance.AddMessage(string.Format("Input {0} recording error: {1}", id + 1, error), false, false);
                        }
                    }
                }
            }
            else if (root.Name == "record_end")
            {
                string idStr = (string)root.Attribute("id");
                if (idStr != null)
                {
                    var id = Convert.ToInt32(idStr);
                    // If the setter raises IsRecordingChanged during the assignment, the handler
                    // sees this flag, releases the display reference and sends no stop command.
                    m_changing_outputs_model = true;
                    m_outputs_model.Recorders[id].IsRecording = false;
                    m_changing_outputs_model = false;
                }
            }
        }

        /// <summary>
        /// First-frame feedback: sets IsRecording under the guard flag so no start command is sent,
        /// then stores the frame rate as numerator and denominator and the frame count.
        /// </summary>
        private void RecordingFeedback(int id, int frNum, int frDen, int numFrames)
        {
            m_changing_outputs_model = true;
            m_outputs_model.Recorders[id].IsRecording = true;
            m_changing_outputs_model = false;
            m_outputs_model.Recorders[id].FrameRateN = frNum;
            m_outputs_model.Recorders[id].FrameRateD = frDen;
            m_outputs_model.Recorders[id].NumFramesWritten = numFrames;
        }

        /// <summary>
        /// Progress feedback updates only the written frame count.
        /// </summary>
        private void RecordingFeedback(int id, int numFrames)
        {
            m_outputs_model.Recorders[id].NumFramesWritten = numFrames;
        }

        /// <summary>
        /// Held by value in the dictionary, so changes to a local copy take effect only after it is
        /// written back.
        /// </summary>
        private struct RecordAction
        {
            public string Directory;
            public bool StartRecording;
            public DeferredAction Action;
        }

        /// <summary>
        /// Union removes characters present in both sets; StartRecording replaces each listed
        /// character in the base name with '-'.
        /// </summary>
        public static char[] InvalidChars = Path.GetInvalidFileNameChars().Union(Path.GetInvalidPathChars()).ToArray();
    }
}

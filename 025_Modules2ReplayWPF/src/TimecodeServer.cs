/*
 * Sends the timecodes of outputs A and B to clients that register by name over XML. Model, output
 * and HUD change events call UpdateTimeCodeInfo, which takes a snapshot in a TcUpdate and queues
 * it. A background thread waits on two manual-reset events, dequeues one update per wake and
 * broadcasts it as a "timecode_update" message. ReceiveXml adds and removes clients, and a client
 * is dropped after two failed sends in a row. The queue and the client list each have their own
 * lock object, and the SaveForExit event tells the thread to stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Components.UI.VideoControls;

using FrameWork.Communication3.CLR;
using Framework.UI;

using Components.UI.Config;

namespace Modules2.Replay.WPF
{
    public class TimecodeServer : IXmlMessageReceiver
    {
        private MainModel m_mainModel = null;
        private XmlCommunicationServer m_XmlServer = null;
        private List<TcClient> m_TcClientList = null;
        object m_TcClientsLockObject = new object();

        private Queue<TcUpdate> m_TcUpdateQueue = new Queue<TcUpdate>();
        private object m_lockTcUpdateOueue = new object();

        private enum TimecodeEventTypes
        {
            TimecodeUpdated = 0,
            ThreadExit,
            NumberOfTimecodeEvents
        }
        /// <summary>
        /// Indexed by TimecodeEventTypes, so the index WaitAny returns names the event.
        /// TimecodeUpdated must stay at index 0 for the worker loop's test to hold.
        /// </summary>
        private ManualResetEvent[] m_TcEvents = new ManualResetEvent[(int)TimecodeEventTypes.NumberOfTimecodeEvents];

        App m_App;

        /// <summary>
        /// Handlers are attached only to outputs that exist at construction; an output reported as
        /// null is skipped.
        /// </summary>
        public TimecodeServer(string input_response, MainController controller)
        {
            m_TcClientList = new List<TcClient>();
            m_mainModel = controller.Model;

            m_App = System.Windows.Application.Current as App;

            if (m_mainModel != null)
            {
                m_mainModel.PropertyChanged += OnMainModelPropertyChanged;
                for (int i = 0; i < m_mainModel.NumOutputs; ++i)
                {
                    if (null != m_mainModel.Output(i))
                    {
                        m_mainModel.Output(i).PropertyChanged += OnOutputModelPropertyChanged;
                        m_mainModel.Output(i).HUD.UpdatedEvent += OnHudModelPropertyChanged;
                    }
                }
            }

            SessionHandler.GetSessionHandler().SaveForExit += OnTimecodeServerSaveForExit;

            // Messages arriving on input_response are passed to ReceiveXml.
            m_XmlServer = new XmlCommunicationServer(this, input_response, false);

            for (int i = 0; i < (int)TimecodeEventTypes.NumberOfTimecodeEvents; ++i)
            {
                m_TcEvents[i] = new ManualResetEvent(false);
            }

            // Create a new thread to process items in the queue.
            Thread wokerThread = new Thread(new ThreadStart(TimecodeThreadProc));
            wokerThread.Name = "UI.3PTimecodeServer";
            wokerThread.Priority = ThreadPriority.Normal;
            // A background thread does not keep the process running, even if ThreadExit is never
            // set.
            wokerThread.IsBackground = true;
            wokerThread.Start();
        }


        private void OnTimecodeServerSaveForExit(object sender, System.EventArgs e)
        {
            // This stops the worker only once TimecodeUpdated is no longer set, because WaitAny
            // reports the lowest signalled index.
            m_TcEvents[(int)TimecodeEventTypes.ThreadExit].Set();
        }

        private void OnCurrentMasterTimecodeChanged(object sender, System.EventArgs e)
        {
            if (e == null)
            {
                return;
            }
            UpdateTimeCodeInfo();
        }

        private void OnOutputModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            string propName = e.PropertyName;
            if (propName == "ActiveMode" || propName == "LiveCamera")
            {
                UpdateTimeCodeInfo();
            }
        }

        private void OnHudModelPropertyChanged(object sender, System.EventArgs e)
        {
            UpdateTimeCodeInfo();
        }

        private void OnMainModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e == null || m_mainModel == null)
            {
                return;
            }
            string propName = e.PropertyName;
            if (propName == "ActiveOutput" ||
                propName == "SynchronizedOutputs" ||
                propName == "TotalSecondsRecorded")
            {
                UpdateTimeCodeInfo();
            }
        }

        // --------------------------------------------------------
        // Timecode update section
        // --------------------------------------------------------
        private void UpdateTimeCodeInfo()
        {
            try
            {
                // Don't bother generating anything if there is no one listening
                if (m_mainModel == null || m_TcClientList.Count == 0)
                {
                    return;
                }
                TcUpdate update = new TcUpdate();

                for (int i = 0; i < m_mainModel.NumOutputs; i++)
                {
                    OutputModel outputMdel = m_mainModel.Output(i);
                    if (outputMdel != null)
                    {
                        // Live outputs show the recording position from the main model; other
                        // outputs show the HUD's current item position.
                        if (m_mainModel.Output(i).ActiveMode == OutputModel.Mode.eLive)
                        {
                            int cur_count;
                            double cur_float;
                            double cur_sec;
                            m_mainModel.GetRecordingStatus(out cur_count, out cur_float, out cur_sec);

                            // Uses the app's frame rate when the output has no HUD.
                            double frame_rate = (m_mainModel.Output(i).HUD != null) ? m_mainModel.Output(i).HUD.CurrentItemFrameRate : m_App.Settings.FrameRate;
                            string currentTC = TimeCodeUtilities.ConvertSecondsToString(cur_sec, frame_rate).TrimStart();
                            // Index 0 fills OutATimeCode and every other index fills OutBTimeCode,
                            // so with more than two outputs the highest index wins for B. A slot
                            // left unset is sent as an empty string.
                            if (i == 0)
                            {
                                update.OutATimeCode = currentTC;
                            }
                            else
                            {
                                update.OutBTimeCode = currentTC;
                            }
                        }
                        else
                        {
                            string currentTC = TimeCodeUtilities.ConvertSecondsToString(m_mainModel.Output(i).HUD.CurrentItemTimecode, m_mainModel.Output(i).HUD.CurrentItemFrameRate).TrimStart();
                            if (i == 0)
                            {
                                update.OutATimeCode = currentTC;
                            }
                            else
                            {
                                update.OutBTimeCode = currentTC;
                            }
                        }
                    }
                }

                UpdateTcUpdateQueue(update);
            }
            catch (System.Exception ex)
            {
                // Failures are reported as a notification and not rethrown, so the event source
                // that called in is not affected.
                NotificationSystem.Instance.AddMessage("TimecodeServer Exception while UpdateTimeCodeInfo: " + ex.Message);
            }
        }


        private void UpdateTcUpdateQueue(TcUpdate update)
        {
            // Enqueue and Set share the lock that guards Dequeue and Reset, so the worker cannot
            // reset the event after a new update has gone in.
            lock (m_lockTcUpdateOueue)
            {
                m_TcUpdateQueue.Enqueue(update);
                // Signal the timecode thread that there are messages to process.
                m_TcEvents[(int)TimecodeEventTypes.TimecodeUpdated].Set();
            }
        }

        private void TimecodeThreadProc()
        {
            // Returns 0 while TimecodeUpdated is set, even if ThreadExit is also set. A return of
            // 1 ends the loop and the thread.
            while (WaitHandle.WaitAny(m_TcEvents) == 0)
            {
                if (m_TcUpdateQueue.Count > 0 && m_TcClientList.Count > 0)
                {
                    TcUpdate update;
                    lock (m_lockTcUpdateOueue)
                    {
                        update = m_TcUpdateQueue.Dequeue();
                        // The event is reset only when the queue is empty. One wake sends one
                        // update, and the event that is still set brings the loop straight back
                        // for the next.
                        if (m_TcUpdateQueue.Count == 0)
                        {
                            m_TcEvents[(int)TimecodeEventTypes.TimecodeUpdated].Reset();
                        }
                    }

                    XElement xml = new XElement("timecode_update",
                        new XAttribute("outA_tc", update.OutATimeCode),
                        new XAttribute("outB_tc", update.OutBTimeCode));

                    SendToClients(xml.ToString());
                }
            }
        }

        // -------------------------------------------------------------
        // XML client communication
        // -------------------------------------------------------------
        private void SendToClients(string msg)
        {
            // The client lock is held through every send, so ReceiveXml waits until a whole
            // broadcast finishes.
            using (FrameWork.Communication3.CLR.Xml xml = new FrameWork.Communication3.CLR.Xml(msg))
            {
                string dbg_msg = xml.GetDataString();
                List<TcClient> failedList = new List<TcClient>();
                lock (m_TcClientsLockObject)
                {
                    foreach (TcClient i in m_TcClientList)
                    {
                        if (!xml.Send(i.Name))
                        {
                            i.NumFailures++;
                        }
                        else
                        {
                            i.NumFailures = 0;
                        }
                        // NumFailures counts failures in a row, since a success resets it. A
                        // client is therefore dropped on its second consecutive failure.
                        if (i.NumFailures > 1)
                        {
                            failedList.Add(i);
                        }
                    }

                    // Removal happens after the loop because a List cannot be changed while it is
                    // being enumerated.
                    foreach (TcClient i in failedList)
                    {
                        m_TcClientList.Remove(i);
                    }
                }
            }
        }

        // --------------------------------------------------------
        // XML receiver methods
        // --------------------------------------------------------
        public void ReceiveXml(XElement xml)
        {
            // A name already in the list is ignored, and a message with no name attribute does
            // nothing.
            if (xml.Name == "new_tc_client")
            {
                bool found = false;
                if (xml.Attribute("name") != null)
                {
                    string new_name = xml.Attribute("name").Value;
                    lock (m_TcClientsLockObject)
                    {
                        foreach (TcClient i in m_TcClientList)
                        {
                            if (i.Name == new_name)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            m_TcClientList.Add(new TcClient(new_name));
                            // Gives the new client current values without waiting for a model
                            // change. It runs while the client lock is held and takes the queue
                            // lock inside it.
                            UpdateTimeCodeInfo();
                        }
                    }
                }
            }
            else if (xml.Name == "remove_tc_client")
            {
                if (xml.Attribute("name") != null)
                {
                    string removeName = xml.Attribute("name").Value;
                    lock (m_TcClientsLockObject)
                    {
                        // Removes every entry with that name. ToList copies the matches first
                        // because the list is changed inside the loop.
                        List<TcClient> removeClients = m_TcClientList.Where(client => removeName == client.Name).ToList();
                        foreach (TcClient i in removeClients)
                        {
                            m_TcClientList.Remove(i);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only SendToClients changes NumFailures, and it does so under the client lock.
    /// </summary>
    public class TcClient
    {
        public string Name { get; set; }
        public int NumFailures { get; set; }

        public TcClient(string name)
        {
            Name = name;
            NumFailures = 0;
        }
    }

    /// <summary>
    /// Both strings start empty, so an output that was not filled in still yields a valid attribute
    /// in the message.
    /// </summary>
    public class TcUpdate
    {
        public TcUpdate()
        {
            OutATimeCode = string.Empty;
            OutBTimeCode = string.Empty;
        }
        public string OutATimeCode { get; set; }
        public string OutBTimeCode { get; set; }
    }
}

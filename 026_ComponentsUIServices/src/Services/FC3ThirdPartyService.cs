/*
 * Lets outside programs subscribe over a communications server endpoint to recording and capture
 * notifications, and pushes those notifications to them as XML events. Incoming messages named
 * add_client, change_client or remove_client carry a client name and a pipe-separated event list,
 * which ExtractEvents turns into the client's three subscription flags. Each Notify method builds
 * an event element and passes a flag selector to Send. Send snapshots the matching clients under
 * the registry lock and sends to them outside it, dropping any client whose send returns false.
 */
using Components.UI.Services.Interfaces.Services;
using FrameWork.Communication3.CLR;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Components.UI.Services.Services
{
    public class FC3ThirdPartyService : CommunicationsServerInterface, IFC3ThirdParty
    {
        private Server _server;
        /// <summary>
        /// Client registry keyed by the name given in the control message; every access locks this
        /// dictionary.
        /// </summary>
        private Dictionary<string, FC3ThirdPartyClient> _clients;

        public FC3ThirdPartyService()
        {
            _server = new Server("UI|FC3ThirdParty|command", this, true);
            _clients = new Dictionary<string, FC3ThirdPartyClient>();
        }

        public void NotifyRecordStarted(int recordModuleIndex, string videoFilePath, string audioFilePath)
        {
            var element = new XElement("event",
                new XAttribute("name", "record_start"),
                new XAttribute("record_module_index", recordModuleIndex),
                new XAttribute("video_file_path", videoFilePath),
                new XAttribute("audio_file_path", audioFilePath));

            // Only clients whose RecordStart flag is set receive this event.
            System.Func<FC3ThirdPartyClient, bool> criteria = x => x.RecordStart;

            Send(element.ToString(), criteria);
        }

        public void NotifyRecordFinished(int recordModuleIndex, string videoFilePath, string audioFilePath)
        {
            var element = new XElement("event",
                new XAttribute("name", "record_finish"),
                new XAttribute("record_module_index", recordModuleIndex),
                new XAttribute("video_file_path", videoFilePath),
                new XAttribute("audio_file_path", audioFilePath));

            System.Func<FC3ThirdPartyClient, bool> criteria = x => x.RecordFinish;

            Send(element.ToString(), criteria);
        }

        public void NotifyCaptureFinished(string path)
        {
            var element = new XElement("event",
                new XAttribute("name", "capture_finish"),
                new XAttribute("path", path));

            System.Func<FC3ThirdPartyClient, bool> criteria = x => x.CaptureFinish;

            Send(element.ToString(), criteria);
        }

        #region >> Private

        private void Send(string xml, System.Func<FC3ThirdPartyClient, bool> criteria)
        {
            if (string.IsNullOrEmpty(xml) || criteria == null)
                return;

            try
            {
                FC3ThirdPartyClient[] targets = null;
                // The matching clients are copied while locked, so sending happens without holding
                // the registry lock.
                lock (_clients)
                    targets = _clients.Select(x => x.Value).Where(x => criteria(x)).ToArray();

                // One Xml message is built and then sent to each target by its name.
                var xxml = new Xml(xml);
                foreach (var target in targets)
                {
                    try
                    {
                        bool sent;
                        // Locking the client serializes the send with ExtractEvents changing that
                        // client's flags.
                        lock (target)
                        {
                            sent = xxml.Send(target.Name);
                        }
                        // A false result removes the client, while an exception only skips that
                        // client, which stays registered.
                        if (!sent)
                            RemoveClient(target.Name);
                    }
                    catch { }
                }
            }
            catch { }
        }

        public override void ProcessXml(Xml p_msg)
        {
            // The element's own name is the command and its name attribute is the client; messages
            // without a name attribute are ignored, and malformed XML makes XElement.Parse throw
            // out of this method.
            var element = XElement.Parse(p_msg.GetDataString());
            if (element.Attribute("name") == null)
                return;

            switch (element.Name.LocalName.ToLower())
            {
                case "add_client":
                    // add_client without an events attribute is ignored; the event list is
                    // lower-cased, while client names are matched case-sensitively.
                    if (element.Attribute("events") != null)
                        AddClient(element.Attribute("name").Value, (element.Attribute("events").Value.ToLower()));
                    break;
                case "change_client":
                    // A change with no events attribute passes null, which clears all three flags.
                    ChangeClient(element.Attribute("name").Value, element.Attribute("events") != null ? element.Attribute("events").Value.ToLower() : null);
                    break;
                case "remove_client":
                    RemoveClient(element.Attribute("name").Value);
                    break;
                default:
                    return;
            }
        }

        private void AddClient(string name, string events)
        {
            lock (_clients)
            {
                // A repeated add keeps the existing client and its flags unchanged.
                if (_clients.ContainsKey(name)) return;

                var client = new FC3ThirdPartyClient(name);
                ExtractEvents(client, events);
                _clients.Add(name, client);
            }
        }

        private void ChangeClient(string name, string events)
        {
            lock (_clients)
            {
                if (!_clients.ContainsKey(name)) return;

                ExtractEvents(_clients[name], events);
            }
        }

        private void RemoveClient(string name)
        {
            lock (_clients)
            {
                if (!_clients.ContainsKey(name)) return;

                _clients.Remove(name);
            }
        }

        private void ExtractEvents(FC3ThirdPartyClient client, string events)
        {
            lock (client)
            {
                // All flags are reset first, so the new list replaces the old one rather than
                // adding to it; e.g. "record_start|capture_finish" leaves RecordFinish false, and
                // unknown tokens are ignored.
                client.RecordStart = false;
                client.RecordFinish = false;
                client.CaptureFinish = false;

                foreach (var item in events?.Split('|') ?? new string[0])
                {
                    switch (item)
                    {
                        case "record_start":
                            client.RecordStart = true;
                            break;
                        case "record_finish":
                            client.RecordFinish = true;
                            break;
                        case "capture_finish":
                            client.CaptureFinish = true;
                            break;
                    }
                }
            }
        }

        #endregion

        #region >> FC3ThirdPartyClient

        private class FC3ThirdPartyClient
        {
            public FC3ThirdPartyClient(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }
            public bool RecordStart { get; set; }
            public bool RecordFinish { get; set; }
            public bool CaptureFinish { get; set; }
        }

        #endregion
    }
}

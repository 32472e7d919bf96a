/*
 * Keeps an observable list of active input numbers in step with XML messages received on a fixed
 * mailbox. Each message is parsed as one element with name and value attributes. Only when the
 * name matches TriggerName is the comma-separated value reconciled into ActiveInputs.
 * Reconciliation removes inputs no longer listed and appends new ones, rather than clearing and
 * refilling, so observers of the collection see only the real differences.
 */
using FrameWork.Communication3.CLR;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace Components.UI.AudioMixer
{
    public class FocusServer : CommunicationsServerInterface
    {
        private const string Mailbox = "UI|Audiomixer.FocusServer:server";
        private Server _server = null;
        private bool _isFiltered = true;
        private ObservableCollection<int> _activeInputs = new System.Collections.ObjectModel.ObservableCollection<int>();

        public FocusServer()
        {
            // Passing this makes the overridden ProcessXml the receiver for messages sent to
            // Mailbox.
            _server = new Server(Mailbox, this, true);
        }

        public ObservableCollection<int> ActiveInputs
        {
            get
            {
                return _activeInputs;
            }
        }

        public override void ProcessXml(Xml p_msg)
        {
            XElement point = XElement.Parse(p_msg.GetDataString());
            string triggerName = (string)point.Attribute("name");
            string value = (string)point.Attribute("value");
            if (!string.IsNullOrEmpty(triggerName) && triggerName.Equals(TriggerName, StringComparison.OrdinalIgnoreCase))
            {
                // The snapshot is needed because removing items while enumerating the collection
                // itself would throw.
                var oldValue = _activeInputs.ToArray();
                // Example: with current inputs {1,2,3} and value "2,3,5", 1 is removed and 5 is
                // appended, giving {2,3,5}.
                var newValue = InputsFromString(value);
                foreach (int input in oldValue)
                {
                    if (!newValue.Contains(input))
                    {
                        _activeInputs.Remove(input);
                    }
                }
                foreach (int input in newValue)
                {
                    if (!_activeInputs.Contains(input))
                    {
                        _activeInputs.Add(input);
                    }
                }
            }
        }

        private IEnumerable<int> InputsFromString(string value)
        {
            // Pieces that fail to parse are skipped, and int.TryParse accepts surrounding
            // whitespace, so "1, 4,x" yields 1 and 4. An empty value yields nothing, which removes
            // every active input. Duplicates such as "2,2" are added once because of the Contains
            // check.
            string[] inputs = value.Split(',');
            foreach (string input in inputs)
            {
                int inputNumber = -1;
                if (int.TryParse(input, out inputNumber))
                    yield return inputNumber;
            }
        }

        private string TriggerName
        {
            get
            {
                // _isFiltered is only set at its declaration, so this yields
                // "audio_focus_filtered", which is matched case-insensitively.
                return _isFiltered ? "audio_focus_filtered" : "audio_focus";
            }
        }
    }
}

/*
 * Queues switcher command XML by priority and sends it on the switcher:command channel. Until
 * Switcher.bLoadedAllSwitcherPreset is true, pushed messages wait until one with Switcher priority
 * is queued, and then the whole queue is sent in priority order. Once that flag is set, every push
 * is queued as NoPriority and the queue is sent on each push.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Components.UI.Controls.Utilities;
using FrameWork.Communication3.CLR;

namespace Components.UI.Switcher
{
    public class SwitcherCommands
    {
        /// <summary>
        /// The order of these members matters, because the comparer ranks entries by their numeric
        /// value.
        /// </summary>
        public enum Priority
        {
            NoPriority,
            NonSwitcher,
            Switcher
        }
        private PriorityOrderedQueue3<(Priority, XElement)> priorityQueue;
        private const string _switcherCmd = "switcher:command";
        public SwitcherCommands()
        {
            priorityQueue = new PriorityOrderedQueue3<(Priority, XElement)>(Comparer<(Priority,XElement)>.Create((x, y) =>
            {
                // Subtracting x from y puts higher values first: Switcher (2) before NonSwitcher
                // (1) before NoPriority (0). For example, with x Switcher and y NoPriority the
                // result is 0 - 2 = -2, so x sorts ahead.
                return ((int)y.Item1) - ((int)x.Item1);
            }));//greater priority at the top
        }
        public void Push(XElement xElement, Priority priority = Priority.NoPriority)
        {
            if (Switcher.bLoadedAllSwitcherPreset)
            {
                priorityQueue.Enqueue((Priority.NoPriority, xElement), !Switcher.bLoadedAllSwitcherPresetSpecial);
            }
            else
            {
                priorityQueue.Enqueue((priority, xElement), true);
            }
            ProcessMessages();
        }
        private void ProcessMessages()
        {
            if (Switcher.bLoadedAllSwitcherPreset)
            {
                foreach((Priority,XElement) prioritized_xml in priorityQueue.GetAllElements(true))
                {
                    var (p, message) = prioritized_xml;
                    SendXML(message);
                }
            }
            else
            {
                bool isSwitcherPrioritySeen = priorityQueue.GetAllElements(false).Any(prioritized_xml => prioritized_xml.Item1 == Priority.Switcher);
                //The commands are accounted for when the Switcher Definitions are loaded
                if (isSwitcherPrioritySeen)
                {
                    foreach ((Priority, XElement) prioritized_xml in priorityQueue.GetAllElements(true))
                    {
                        var (p, message) = prioritized_xml;
                        SendXML(message);
                    }
                }
            }
        }
        private void SendXML(XElement message)
        {
            // XElement.IsEmpty is true for any element with no content, so a self-closing command
            // that carries only attributes is skipped as well.
            if (message.IsEmpty)
                return;
            // The Xml wrapper is disposed as soon as Send returns.
            using (var XMLMessage = new Xml(message.ToString()))
            {
                XMLMessage.Send(_switcherCmd);
            }
        }
    }
}

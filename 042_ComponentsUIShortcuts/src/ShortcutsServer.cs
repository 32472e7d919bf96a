/*
 * Connects the shortcut system to external clients through the communication server. Incoming XML
 * is queued and parsed on a receive thread, where it becomes shortcut triggers. Shortcut state
 * changes are stored per name and pushed out on a send thread. Handlers store changes in
 * dictionaries under m_MsgsLock and wake the send loop through m_StateMsgResetEvent; requests for
 * a full dump or for build info set flags and signal the same event. The send loop sends to local
 * destinations directly and hands destinations starting with a double backslash to a task that
 * drains m_NetworkedStateMsgQueue. Both worker threads run until the session exit handler sets
 * m_IsClosing.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Input;

using FrameWork.Versions.CLR;
using FrameWork.Communication3.CLR;
using FrameWork.Win32Utilities;
using Components.UI.Config;
using Components.UI.Controls;

namespace Components.UI.Shortcuts {
	/// <summary>
	/// The communication Server created in the constructor delivers data through the ProcessXml
	/// override. All other work is driven by shortcut handlers and the two background threads.
	/// </summary>
	public class ShortcutsServer : CommunicationsServerInterface {
		/// <summary>
		/// Retry bound for both send paths. With 2, a local send gets up to 3 attempts. A networked
		/// destination is dropped after its third failed attempt.
		/// </summary>
		public static readonly int NumTries = 2;
		/// <summary>
		/// Minimum gap between two thread-pool warnings, so a burst of state changes logs at most
		/// one warning per interval.
		/// </summary>
		public static readonly int ThreadPoolWarningIntervalMs = 500;

		/// <summary>
		/// Surface destination given to the constructor. SendSurfaceCommand only ever uses this
		/// one, even though it is also copied into m_OutputCommandStrings.
		/// </summary>
		string m_SurfaceCommandString = null;
		Server m_Server = null;
		Shortcuts m_Shortcuts;

		/// <summary>
		/// Every destination for outgoing state messages. Client registration adds to it, and
		/// client removal or repeated network failure removes from it. The send paths copy it under
		/// m_DestinationLockObject before using it.
		/// </summary>
		private List<string> m_OutputCommandStrings = new List<string>();

		public ShortcutsServer(string input_response, string output_command, ArrayList shortcuts_string_list, Shortcuts par) {
			// CurrentSurfaceName starts null and is replaced by every surface_connected event.
			CurrentSurfaceName = null;
			IsEnabled = true;

			//Use this to check the number of worker threads we make as a sanity check for leaks
			ThreadPool.GetMinThreads(out m_NumInstantThreadpoolThreads, out _);

			// Duplicates are removed and the list is sorted, so each name is attached only once
			// and complete dumps come out in alphabetical order. A null list leaves the empty list
			// created by the field initializer.
			if (shortcuts_string_list != null) {
				m_ShortcutsStringList = shortcuts_string_list.Cast<String>().Distinct().ToList();

				m_ShortcutsStringList.Sort();
			}

			// An empty output_command adds no destination, and SendSurfaceCommand then always
			// returns false.
			m_SurfaceCommandString = output_command;
			if (!string.IsNullOrEmpty(m_SurfaceCommandString))
				m_OutputCommandStrings.Add(m_SurfaceCommandString);

			m_Shortcuts = par;

			// The server is given this instance. Its ProcessXml override only queues data, so
			// messages that arrive before the threads start wait in m_CommandMsgQueue.
			m_Server = new Server(input_response, this);

			m_Shortcuts.AttachToShortcut("surface_connected", OnSurfaceConnected);
			m_Shortcuts.AttachToShortcut("surface_disconnected", OnSurfaceDisconnected);
			m_Shortcuts.AttachToShortcut("joystickmode_reset", OnJoystickReset);

			// Each distinct name is subscribed to OnAnyStateChange. These names are also the only
			// ones included in complete state dumps.
			for (int i = 0; i < m_ShortcutsStringList.Count; i++) {
				string shortcutString = m_ShortcutsStringList[i];
				m_Shortcuts.AttachToStateChange(shortcutString, OnAnyStateChange);
			}

			// Both threads are background threads, so they do not keep the process alive at exit.
			Thread threadSend = new Thread(SendThreadSafeThreadProc) {
				Name = "UI.Shortcuts.ShortcutServer.SendThreadProcessor",
				Priority = ThreadPriority.Normal,
				IsBackground = true
			};
			threadSend.Start();

			Thread threadReceive = new Thread(ReceiveThreadSafeThreadProc) {
				Name = "UI.Shortcuts.ShortcutServer.ReceiveThreadProcessor",
				Priority = ThreadPriority.Normal,
				IsBackground = true
			};
			threadReceive.Start();

			// At session exit, OnTCHDExit sends a shutdown to every destination and stops both
			// loops.
			Components.UI.Config.SessionHandler.GetSessionHandler().SaveForExit += OnTCHDExit;
		}

		/// <summary>
		/// Subscribes an extra name to state changes without adding it to m_ShortcutsStringList.
		/// Its changes are sent as they happen but never appear in complete dumps.
		/// </summary>
		public void AddState(string stateString) {
			m_Shortcuts.AttachToStateChange(stateString, OnAnyStateChange);
		}

		/// <summary>
		/// Sets the stored connect time of every surface whose key contains "gemini" (ignoring
		/// case) to the earliest Unix time. The next connect of that surface then passes the window
		/// check in OnSurfaceConnected and notifies again. TryUpdate skips an entry whose value
		/// changed in the meantime.
		/// </summary>
		public void ResetRemoteGeminiNotification() {
			foreach (var surface_conn in SurfaceConnected) {
				if (surface_conn.Key.Contains("gemini", StringComparison.OrdinalIgnoreCase)) {
					SurfaceConnected.TryUpdate(surface_conn.Key, DateTimeOffset.MinValue.ToUnixTimeMilliseconds(), surface_conn.Value);
				}
			}
		}

		/// <summary>
		/// Sorted, distinct shortcut names that complete state messages walk through.
		/// </summary>
		List<string> m_ShortcutsStringList = new List<string>();

		/// <summary>
		/// Raised on the thread that reported the change, right after the storing task is queued.
		/// The new state may not be in m_StateMsgs yet.
		/// </summary>
		public event EventHandler FullStateChanged;

		private object m_MsgsLock = new object();
		/// <summary>
		/// Both dictionaries are keyed by name, so only the latest element per name survives until
		/// the next send. For example, three changes to one shortcut before the loop wakes produce
		/// a single element.
		/// </summary>
		private Dictionary<string, XElement> m_StateMsgs = new Dictionary<string, XElement>();
		private Dictionary<string, XElement> m_ReferMsgs = new Dictionary<string, XElement>();

		/// <summary>
		/// Wakes the send loop. WaitOne resets it automatically, and the loop also resets it
		/// explicitly only when nothing is pending.
		/// </summary>
		AutoResetEvent m_StateMsgResetEvent = new AutoResetEvent(false);

		/// <summary>
		/// Messages for networked destinations, drained by SendNetworkMessage on a pool task.
		/// </summary>
		private BlockingCollection<string> m_NetworkedStateMsgQueue = new BlockingCollection<string>(new ConcurrentQueue<string>());
		/// <summary>
		/// Raw incoming command strings, consumed one by one by ReceiveThreadProcessor.
		/// </summary>
		private BlockingCollection<string> m_CommandMsgQueue = new BlockingCollection<string>(new ConcurrentQueue<string>());

		private object m_NetworkedStateLockObject = new object();
		private object m_CommandLockObject = new object();
		/// <summary>
		/// Guards every change to m_OutputCommandStrings and the snapshots taken from it.
		/// </summary>
		private object m_DestinationLockObject = new object();

		/// <summary>
		/// Human-readable surface name mapped to the Unix milliseconds of its last connect
		/// notification.
		/// </summary>
		private ConcurrentDictionary<string, long> SurfaceConnected = new ConcurrentDictionary<string, long>();

		/// <summary>
		/// Human-readable surface name paired with the Unix milliseconds of its last disconnect
		/// notification. Entries are replaced but never removed on reconnect.
		/// </summary>
		private List<(string, long)> SurfaceDisConnected = new List<(string, long)>();

		/// <summary>
		/// When false, incoming commands are dropped; outgoing state messages still flow.
		/// </summary>
		public bool IsEnabled { get; set; }
		public string CurrentSurfaceName { get; set; }

		/// <summary>
		/// The tag is built synchronously only to skip changes that produce nothing. Parsing and
		/// storing run on a pool task so the shortcut system's thread returns quickly.
		/// </summary>
		private void OnAnyStateChange(object sender, FeedbackEventArgs e) {
			string generatedElement = GenerateShortcutStateTag(e);

			if (!string.IsNullOrEmpty(generatedElement)) {
				//Run async
				ThreadPool.GetMaxThreads(out int maxWorkers, out _);
				ThreadPool.GetAvailableThreads(out int availableWorkers, out _);
				// Busy workers equal the maximum minus the available count. For example, a maximum
				// of 32767 with 32760 available gives 7, which is compared with the minimum
				// recorded in the constructor.
				int runningWorkers = maxWorkers - availableWorkers;
				//Probably not the most perfect, but easier than pretending 1 second is something precise.
				if(runningWorkers > m_NumInstantThreadpoolThreads) {
					// The warning is throttled: if less than ThreadPoolWarningIntervalMs has
					// passed since the last one, nothing is logged.
					if(DateTime.Now.Subtract(m_LastThreadpoolWarning).TotalMilliseconds > ThreadPoolWarningIntervalMs) {
						m_LastThreadpoolWarning = DateTime.Now;
						Utilities.FrameworkDebugOutput("Warning - high number of worker threads active: " + runningWorkers, "TPOOL");
					}
				}
				Task.Run(() => {
					StringBuilder messageBuilder = new StringBuilder("<shortcut_states>\n");
					messageBuilder.Append(GenerateShortcutStateTag(e));
					messageBuilder.Append("\n</shortcut_states>");

					XElement message = null;
					try {
						// If the generated text does not parse, the change is dropped without
						// notice.
						message = XElement.Parse(generatedElement);
					} catch (Exception) {
						message = null;
					}
					if (message != null) {
						lock (m_MsgsLock) {
							// Overwrites any pending element for the same name. The event is set
							// inside the lock so the send loop sees the stored entry when it
							// wakes.
							m_StateMsgs[e.ShortcutName] = message;
							m_StateMsgResetEvent.Set();
						}
					}
				});
				
				// Fires even if the later parse fails, and possibly before the task has stored the
				// state.
				if(FullStateChanged != null) {
					FullStateChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Every call sets CurrentSurfaceName, even to null, and ends by requesting a complete dump
		/// for all destinations.
		/// </summary>
		private void OnSurfaceConnected(object sender, ShortcutEventArgs e) {
			string connected_surface_name = e.Value as string;

			CurrentSurfaceName = connected_surface_name;
			if (connected_surface_name != null) {
				NotificationSystem m_ns = NotificationSystem.Instance;
				// Connection bookkeeping is keyed by the human-readable name, not the raw value.
				string surface_conn = SurfaceLookupTable.GetHumanReadable(connected_surface_name);

				// Matching uses substring containment, so any existing key that contains this name
				// counts as already connected.
				if (!SurfaceConnected.Any(csSTF => csSTF.Key.Contains(surface_conn))) {
					SurfaceConnected.TryAdd(surface_conn, DateTimeOffset.Now.ToUnixTimeMilliseconds());
					m_ns.AddMessage($"Surface: {surface_conn} connected.", PriorityLevel.DEFCON_3);
					// Lower-cased names containing "tw" or "replay" set timewarp_connected, and
					// names containing "shatner" set shatner_connected.
					if (connected_surface_name.ToLower().Contains("tw") || connected_surface_name.ToLower().Contains("replay")) {
						Shortcuts.GetShortcuts().SetState("timewarp_connected", true);
					}
					if (connected_surface_name.ToLower().Contains("shatner")) {
						Shortcuts.GetShortcuts().SetState("shatner_connected", true);
					}
				} else {
					var surface = SurfaceConnected.FirstOrDefault(csSTF => csSTF.Key.Contains(surface_conn));
					// A repeated connect notifies again only after more than
					// DEFAULT_OKAY_WITHIN_MILLIE milliseconds. For example, a stored 1,000,000 and
					// a current 1,010,000 differ by 10,000, so nothing is posted.
					if (DateTimeOffset.Now.ToUnixTimeMilliseconds() - surface.Value > DEFAULT_OKAY_WITHIN_MILLIE) {
						SurfaceConnected.TryUpdate(surface_conn, DateTimeOffset.Now.ToUnixTimeMilliseconds(), surface.Value);
						m_ns.AddMessage($"Surface: {surface_conn} connected.", PriorityLevel.DEFCON_3);
						if (connected_surface_name.ToLower().Contains("tw") || connected_surface_name.ToLower().Contains("replay")) {
							Shortcuts.GetShortcuts().SetState("timewarp_connected", true);
						}
						if (connected_surface_name.ToLower().Contains("shatner")) {
							Shortcuts.GetShortcuts().SetState("shatner_connected", true);
						}
					}
				}
			}

			// This runs even for null or throttled events. The send loop then rebuilds and sends
			// every registered state.
			m_GenerateCompleteShortcutsMessage = true;
			m_StateMsgResetEvent.Set();
		}

		/// <summary>
		/// Throttle window in milliseconds, compared against differences of Unix millisecond
		/// timestamps.
		/// </summary>
		private readonly long DEFAULT_OKAY_WITHIN_MILLIE = 13579L;

		/// <summary>
		/// Mirrors OnSurfaceConnected. It also always removes the surface from SurfaceConnected, so
		/// the next connect notifies at once.
		/// </summary>
		private void OnSurfaceDisconnected(object sender, ShortcutEventArgs e) {
			string disconnected_surface_name = e.Value as string;
			if (disconnected_surface_name != null) {
				NotificationSystem m_ns = NotificationSystem.Instance;
				string surface_conn = SurfaceLookupTable.GetHumanReadable(disconnected_surface_name);

				// The first disconnect of a surface is recorded, the connected flags are cleared,
				// and a DEFCON_2 message is posted.
				if (!SurfaceDisConnected.Any(csSTF => csSTF.Item1.Contains(surface_conn))) {
					SurfaceDisConnected.Add((surface_conn, DateTimeOffset.Now.ToUnixTimeMilliseconds()));

					if (SurfaceConnected.ContainsKey(surface_conn)) {
						_ = SurfaceConnected.TryRemove(surface_conn, out long val);
					}

					m_ns.AddMessage(
						$"Lost connection with surface: {SurfaceLookupTable.GetHumanReadable(disconnected_surface_name)}, please reconnect to continue use.",
						PriorityLevel.DEFCON_2
					);
					if (disconnected_surface_name.ToLower().Contains("tw") || disconnected_surface_name.ToLower().Contains("replay")) {
						Shortcuts.GetShortcuts().SetState("timewarp_connected", false);
					}
					if (disconnected_surface_name.ToLower().Contains("shatner")) {
						Shortcuts.GetShortcuts().SetState("shatner_connected", false);
					}
				} else {
					// A repeat disconnect posts again only once the window has passed since the
					// recorded time, and then it replaces the record with the current time.
					var surf_disconn = SurfaceDisConnected.FirstOrDefault(csSTF => csSTF.Item1.Contains(surface_conn));

					if (SurfaceConnected.ContainsKey(surface_conn)) {
						_ = SurfaceConnected.TryRemove(surface_conn, out long val);
					}

					if (DateTimeOffset.Now.ToUnixTimeMilliseconds() - surf_disconn.Item2 > DEFAULT_OKAY_WITHIN_MILLIE) {
						_ = SurfaceDisConnected.Remove(surf_disconn);
						SurfaceDisConnected.Add((surface_conn, DateTimeOffset.Now.ToUnixTimeMilliseconds()));
						m_ns.AddMessage(
						$"Lost connection with surface: {SurfaceLookupTable.GetHumanReadable(disconnected_surface_name)}, please reconnect to continue use.",
						PriorityLevel.DEFCON_2
						);
						if (disconnected_surface_name.ToLower().Contains("tw") || disconnected_surface_name.ToLower().Contains("replay")) {
							Shortcuts.GetShortcuts().SetState("timewarp_connected", false);
						}
						if (disconnected_surface_name.ToLower().Contains("shatner")) {
							Shortcuts.GetShortcuts().SetState("shatner_connected", false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds a referred_command element with the command as its name attribute and one
		/// attribute per dictionary entry. Only the latest element per command is kept until the
		/// next send. A dictionary key "name" collides with the command attribute and makes the
		/// XElement constructor throw.
		/// </summary>
		public void ReferCommandToStateListeners(string command, Dictionary<string, string> attributesDictionary) {
			XElement message = new XElement(
				"referred_command",
				new XAttribute("name", command),
				attributesDictionary.Keys.Select(key => new XAttribute(key, attributesDictionary[key]))
			);
			lock (m_MsgsLock) {
				m_ReferMsgs[command] = message;
			}
			m_StateMsgResetEvent.Set();
			Utilities.FrameworkDebugOutput(message.ToString(), "REFER");
		}

		/// <summary>
		/// Forwards a joystick reset to clients as the referred command joystickraw_reset.
		/// </summary>
		private void OnJoystickReset(object sender, ShortcutEventArgs e) {
			XElement message = new XElement("referred_command",
				new XAttribute("name", "joystickraw_reset")
			);
			lock (m_MsgsLock) {
				m_ReferMsgs["joystickraw_reset"] = message;
			}
			m_StateMsgResetEvent.Set();
		}

		/// <summary>
		/// Sends synchronously on the exit caller's thread, then sets the flag. The loops check the
		/// flag only between iterations, so a thread blocked in Take or WaitOne stops after its
		/// next item or signal.
		/// </summary>
		private void OnTCHDExit(object sender, EventArgs e) {
			Xml msg = new Xml("<shutdown />");
			foreach (var str in m_OutputCommandStrings) {
				msg.Send(str);
			}
			m_IsClosing = true;
		}

		/// <summary>
		/// Only the data string is queued; all parsing happens on the receive thread.
		/// </summary>
		public override void ProcessXml(Xml p_msg) {
			if (!IsEnabled)
				return;

			m_CommandMsgQueue.Add(p_msg.GetDataString());
		}

		/// <summary>
		/// Feeds a raw string into the same command queue, as if it had arrived from the server.
		/// </summary>
		public void SendXmlDirectly(string msg) {
			if (!IsEnabled)
				return;
			m_CommandMsgQueue.Add(msg);
		}

		/// <summary>
		/// Returns null for null arguments, an empty name or a null value. Types are matched
		/// exactly, so any other type (for example string) gets an empty type attribute and its
		/// ToString value. For example, name "x" with value 5 gives a shortcut_state element with
		/// name "x", value "5", type "int" and an empty sender.
		/// </summary>
		public static string GenerateShortcutStateTag(FeedbackEventArgs e) {
			if (e == null || string.IsNullOrEmpty(e.ShortcutName))
				return null;

			string typeName = null;
			bool isDictionary = false;

			if (e.Value == null) {
				return null;
			}

			if (e.Value.GetType() == typeof(bool))
				typeName = "bool";
			else if (e.Value.GetType() == typeof(int))
				typeName = "int";
			else if (e.Value.GetType() == typeof(Int64))
				typeName = "long";
			else if (e.Value.GetType() == typeof(double))
				typeName = "double";
			else if (e.Value.GetType() == typeof(float))
				typeName = "float";
			else if (e.Value.GetType() == typeof(Dictionary<string, object>)) {
				typeName = "state_dictionary";
				isDictionary = true;
			}

			XElement message = new XElement(
				"shortcut_state",
				new XAttribute("name", e.ShortcutName)
			);

			if (!isDictionary && e.Value != null) {
				// Bool values are lower-cased to "true" or "false".
				message.SetAttributeValue("value", e.Value.GetType() == typeof(bool) ? e.Value.ToString().ToLower() : e.Value.ToString());
			}

			message.SetAttributeValue("type", typeName ?? "");
			message.SetAttributeValue("sender", e.SenderName ?? "");

			// Dictionary values have no value attribute. Each pair becomes an entry child instead,
			// and null values are written as empty strings.
			if (isDictionary) {
				Dictionary<string, object> args_dictionary = e.Value as Dictionary<string, object>;

				foreach (KeyValuePair<string, object> entry in args_dictionary) {
					message.Add(new XElement("entry",
						new XAttribute("key", entry.Key),
						new XAttribute("value", entry.Value ?? "")
					));
				}
			}

			return message.ToString();
		}

		/// <summary>
		/// Concatenates the tag of every state that GetStates returns for every registered name,
		/// with no separators, inside a shortcut_states wrapper. Null tags add nothing.
		/// </summary>
		public string GenerateCompleteStatesMessage() {
			StringBuilder updateMessage = new StringBuilder("<shortcut_states>\n");

			for (int i = 0; i < m_ShortcutsStringList.Count; i++) {
				string shortcutStr = m_ShortcutsStringList[i];

				IEnumerable<object> states = m_Shortcuts.GetStates(shortcutStr);

				foreach (var state in states) {
					FeedbackEventArgs arg = new FeedbackEventArgs();
					arg.ShortcutName = shortcutStr;
					arg.Value = state;
					updateMessage.Append(GenerateShortcutStateTag(arg));
				}
			}

			updateMessage.Append("\n</shortcut_states>");

			return updateMessage.ToString();
		}

		/// <summary>
		/// XML form of the complete dump. Tags whose type is "unknown" are left out, and any
		/// exception returns null instead of a partial tree.
		/// </summary>
		public XElement GenerateCompleteStatesMessageXML() {
			try {
				XElement updateMessage = new XElement("shortcut_states");
				for (int i = 0; i < m_ShortcutsStringList.Count; i++) {
					string shortcutStr = m_ShortcutsStringList[i];

					IEnumerable<object> states = m_Shortcuts.GetStates(shortcutStr);

					foreach (var state in states) {
						FeedbackEventArgs arg = new FeedbackEventArgs();
						arg.ShortcutName = shortcutStr;
						arg.Value = state;

						string msg = GenerateShortcutStateTag(arg);

						// The first null tag stops reading the remaining states of that name; the
						// loop moves on to the next name.
						if (String.IsNullOrEmpty(msg))
							break;

						XElement r = XElement.Parse(msg);

						if (r != null) {
							var attrib = r.Attribute("type");
							if (attrib != null && attrib.Value != "unknown") {
								updateMessage.Add(r);
							}
						}
					}
				}

				return updateMessage;
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Returns false for a null command, when no surface destination exists, or when Send
		/// fails. Other destinations are never used here.
		/// </summary>
		public bool SendSurfaceCommand(XElement command) {

			if (command == null)
				return false;

			if (!string.IsNullOrEmpty(m_SurfaceCommandString)) {
				Xml xmlCommand = new Xml(command.ToString());

				if (!xmlCommand.Send(m_SurfaceCommandString)) {
					return false;
				}
			} else {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Runs only on the receive thread, one command at a time. Text that does not parse is
		/// dropped. The root element name decides the action, and the checks are independent ifs.
		/// </summary>
		private void ProcessCommand(string command) {
			try {
				XElement document = null;

				try {
					document = XElement.Parse(command);
				} catch {
					document = null;
				}

				if (document != null) {
					// Registers the name attribute as a new destination and wakes the send loop to
					// send build info. A complete dump is included only if one is already pending.
					if (document.Name == "new_ixtezo_fc3_client") {
						string ipName = (string) document.Attribute("name");
						if (ipName != null) {
							if (!m_OutputCommandStrings.Contains(ipName)) {
								lock (m_DestinationLockObject) {
									m_OutputCommandStrings.Add(ipName);
									m_SendBuildInfo = true;
									m_StateMsgResetEvent.Set();
								}
							}
						}
					}

					// Removing a name that is not present has no effect.
					if (document.Name == "remove_ixtezo_fc3_client") {
						lock (m_DestinationLockObject) {
							string ipName = (string) document.Attribute("name");
							if (ipName != null) {
								m_OutputCommandStrings.Remove(ipName);
							}
						}
					}

					if (document.Name == "shortcuts" || document.Name == "shortcut") {
						string key = "None";

						// Defaults apply when neither the root nor a child sets sender or key.
						string sender = "external";

						string senderTransform = (string)document.Attribute("sender");
						string keyTransform = (string)document.Attribute("key");
						// Logging defaults to true. A value that is present but unparseable
						// becomes false, because bool.TryParse sets its output to false on
						// failure.
						bool islogged = true;

						if (document.Attribute("islogged") != null) {
							XAttribute attrib = document.Attribute("islogged");
							if (!string.IsNullOrEmpty(attrib.Value)) {
								bool.TryParse(attrib.Value, out islogged);
							}
						}

						if (!string.IsNullOrEmpty(senderTransform))
							sender = senderTransform;

						if (!string.IsNullOrEmpty(key))
							key = keyTransform;

						//Batch Mode
						bool isBatchMode = document.Name == "shortcuts" && document.Elements("shortcut").Count() > 1;
						if (isBatchMode) {
							ShortcutEventArgs switcher_args = new ShortcutEventArgs();
							switcher_args.ShortcutName = Delegate.SWITCHER_BEGIN_CHANGES;
							m_Shortcuts.TriggerShortcut(switcher_args.ShortcutName, switcher_args, false);
						}

						try {
							//So we can normalize
							List<XElement> shortcutCommands = new List<XElement>();
							// Both forms are reduced to one list of shortcut elements.
							if (document.Name == "shortcut") {
								shortcutCommands.Add(document);
							}
							if (document.Name == "shortcuts") {
								foreach (XElement child in document.Elements("shortcut")) {
									shortcutCommands.Add(child);
								}
							}

							foreach (XElement shortcutCommand in shortcutCommands) {

								// sender and key are variables of the outer scope, so a later
								// child without its own sender or key inherits the last one set by
								// an earlier child.
								string senderSc = null;
								string keySc = null;
								string valueSc = null;
								string name = (string)shortcutCommand.Attribute("name");
								bool isDictionarySC = false;

								Dictionary<string, string> shortcutEntryDictionary = new Dictionary<string, string>();

								ShortcutHandlerPair shsp = Shortcuts.GetShortcuts().FindShortcutHandlerPair(name, true);

								// Dictionary handling applies when the shortcut is registered with
								// a Dictionary<string, object> type or as a dynamic dictionary.
								isDictionarySC = shsp != null && shsp.Properties.ShortcutType != null && (shsp.Properties.ShortcutType.Type == typeof(Dictionary<string, object>) || shsp.Properties.ShortcutType.IsDynamicDictionary);


								// sender is always taken from the child. key and value are kept
								// only for non-dictionary shortcuts. For dictionary shortcuts
								// every other attribute except name, including key and value,
								// becomes a dictionary entry.
								foreach (XAttribute attrib in shortcutCommand.Attributes()) {
									if (attrib.Name.ToString().Equals("sender", StringComparison.InvariantCultureIgnoreCase)) {
										senderSc = attrib.Value.Trim();
									} else if (attrib.Name.ToString().Equals("key", StringComparison.InvariantCultureIgnoreCase) && !isDictionarySC) {
										keySc = attrib.Value.Trim();
									} else if (attrib.Name.ToString().Equals("value", StringComparison.InvariantCultureIgnoreCase) && !isDictionarySC) {
										valueSc = attrib.Value.Trim();
									} else if (isDictionarySC && !attrib.Name.ToString().Equals("name", StringComparison.OrdinalIgnoreCase)) {
										shortcutEntryDictionary.Add(attrib.Name.ToString(), attrib.Value);
									}
								}

								if (!string.IsNullOrEmpty(senderSc))
									sender = senderSc;

								if (!string.IsNullOrEmpty(keySc))
									key = keySc;

								// For non-dictionary shortcuts, an entry whose key is "value"
								// overrides the value attribute. An entry with no key attribute
								// throws here, and the outer catch then ends the whole command.
								foreach (XElement element in shortcutCommand.Elements("entry")) {
									if (!isDictionarySC && ((string)element.Attribute("key")).Equals("value", StringComparison.OrdinalIgnoreCase)) {
										if (!string.IsNullOrEmpty((string)element.Attribute("value"))) {
											valueSc = ((string)element.Attribute("value")).Trim().ToString();
										}
									}

									// Entries are added only if both key and value are non-empty
									// and the key is not already present, so attributes win over
									// entries.
									if (!string.IsNullOrEmpty((string)element.Attribute("key")) && !shortcutEntryDictionary.ContainsKey((string)element.Attribute("key"))) {
										string k = (string)element.Attribute("key");
										string v = (string)element.Attribute("value");
										if (!string.IsNullOrEmpty(k) && !string.IsNullOrEmpty(v)) {
											shortcutEntryDictionary.Add(k, v);
										}
									}
								}

								if (!string.IsNullOrEmpty(name)) {
									ShortcutEventArgs shortcutEventArgs = new ShortcutEventArgs();

									// Unregistered shortcuts, or ones without a declared type,
									// convert their value as a string.
									Type shortcutType = typeof(string);

									//Find out what type the shortcut is, if there is one.
									if (shsp != null) {
										if (shsp.Properties.ShortcutType != null) {
											shortcutType = shsp.Properties.ShortcutType.Type;
										}
									}

									// Dynamic dictionaries take every non-empty key with its raw
									// string value, without any type conversion.
									if (shsp != null && shsp.Properties.ShortcutType != null && shsp.Properties.ShortcutType.IsDynamicDictionary) {
										Dictionary<string, object> arbitraryDict = new Dictionary<string, object>();
										foreach (var entry in shortcutEntryDictionary) {
											if (!string.IsNullOrEmpty(entry.Key)) {
												arbitraryDict[entry.Key] = entry.Value;
											}
										}
										shortcutEventArgs.Value = arbitraryDict;
										
									} else if (shortcutType == typeof(Dictionary<string, object>)) {
										// Each declared key is converted to its declared type. A
										// key that is missing, empty or fails to convert becomes
										// null, so the resulting dictionary always holds exactly
										// the declared keys.
										Dictionary<string, object> arguments_dictionary = new Dictionary<string, object>();

										do {

											foreach (KeyValuePair<string, Type> pair in shsp.Properties.ShortcutType.DictionaryTypes) {
												if (!shortcutEntryDictionary.ContainsKey(pair.Key)) {
													arguments_dictionary[pair.Key] = null;
												} else {
													try {
														if (string.IsNullOrEmpty(shortcutEntryDictionary[pair.Key])) {
															arguments_dictionary[pair.Key] = null;
														} else {
															arguments_dictionary[pair.Key] = Framework.UI.FixedConvert.ChangeType(shortcutEntryDictionary[pair.Key], pair.Value);
														}
													} catch {
														arguments_dictionary[pair.Key] = null;
													}
												}
											}

											// Stops as soon as one value is non-null. If all are
											// null and a "value" entry contains "=", that entry is
											// unpacked and the declared keys are tried again.
											if (!arguments_dictionary.Values.All((Value) => { return Value == null; })) {
												break;
											} else {
												//this whole block is stupid, the problem is really unpacking this dictionary in javascript, but it sorta works, i apologize.
												//In javascript all the shortcuts were passed as strings so a NexterWidget would pack "value=ENTR;menu_type=move" and jam that as the value,
												//which I think is incorrect but also fine because I guess it can be emulated. We emulate it here.
												if (shortcutEntryDictionary.Any((Pair) => { return Pair.Key.Equals("value") && Pair.Value.Contains("="); })) {
													// For example, "a=1;b=2;" loses the trailing ';' and
													// splits into "a=1" and "b=2". The dictionary is
													// then rebuilt as a→1 and b→2. A part without '='
													// throws at pair[1].
													string[] subValues = shortcutEntryDictionary["value"].TrimEnd(';').Split(';');

													shortcutEntryDictionary.Clear();

													foreach (string value in subValues) {
														string[] pair = value.Split('=');

														shortcutEntryDictionary.AddOrUpdate(pair[0], pair[1]);
													}


												} else {
													break;
												}
											}


										} while (shsp.Properties.ShortcutType.DictionaryTypes.Keys.Intersect(shortcutEntryDictionary.Keys).Count() != 0);

										// The dictionary is assigned even when every value is
										// null.
										shortcutEventArgs.Value = arguments_dictionary;
									}

									if (!string.IsNullOrEmpty(valueSc)) {
										try {
											int value = -1;
											long longValue = 0;

											// Bool shortcuts also accept integers: "0" or "-3"
											// becomes false and "2" becomes true. Non-numeric text
											// such as "true" falls through to
											// FixedConvert.ChangeType.
											if (int.TryParse(valueSc, out value) && shortcutType == typeof(bool)) {
												if (value <= 0) {
													shortcutEventArgs.Value = false;
												}

												if (value > 0) {
													shortcutEventArgs.Value = true;
												}

											} else if (shortcutType == typeof(int) && !int.TryParse(valueSc, out value) && Int64.TryParse(valueSc, out longValue)) {
												// An int shortcut given a number outside the int
												// range but inside the long range, such as
												// "3000000000", receives a boxed long.
												shortcutEventArgs.Value = Convert.ToInt64(valueSc);
											} else {
												shortcutEventArgs.Value = Framework.UI.FixedConvert.ChangeType(valueSc, shortcutType);
											}
										} catch {
											// If conversion fails, Value keeps whatever it had,
											// and the shortcut is still triggered below.
											NotificationSystem.Instance.AddMessage("Shortcut " + shortcutEventArgs.ShortcutName + " is wrong type, should be " + shsp.Properties.ShortcutType?.ToString());
										}


									}

									shortcutEventArgs.SenderName = sender;

									try {
										if (!string.IsNullOrEmpty(key)) {
											// Enum.Parse matches Key member names
											// case-sensitively; unknown names fall back to
											// Key.None.
											shortcutEventArgs.Key = (Key)Enum.Parse(typeof(Key), key);
										}
									} catch {
										shortcutEventArgs.Key = Key.None;
									}

									if (shortcutEventArgs.Value != null) {
										string str = shortcutEventArgs.Value.ToString();
									}

									// Every child uses the root's islogged flag, including
									// children in a batch.
									m_Shortcuts.TriggerShortcut(name, shortcutEventArgs, islogged);
								}
							}

						} catch (Exception ex) {
							// Any exception ends the remaining children of a batch and is shown as
							// a notification.
							NotificationSystem.Instance.AddMessage("Error processing Shortcut: " + ex.Message);
						} finally {
							if (isBatchMode) {
								ShortcutEventArgs switcher_args = new ShortcutEventArgs();
								switcher_args.ShortcutName = Delegate.SWITCHER_FINISH_CHANGES;
								m_Shortcuts.TriggerShortcut(switcher_args.ShortcutName, switcher_args, islogged);
							}
						}
					}

					// A full dump is produced by the send loop, not here; this only raises the
					// flag and wakes it.
					if (document.Name == "complete_states_request") {
						m_GenerateCompleteShortcutsMessage = true;

						m_StateMsgResetEvent.Set();

					} else if (document.Name == "surface_oleds_request") {
						m_Shortcuts.HandleOledRequest();
					}
				}
			} catch (Exception ex) {
				// Anything the inner handlers miss, including failures of the OLED request, is
				// logged and the thread continues.
				ExceptionLogger.LogException(ex);
			}
		}

		/// <summary>
		/// Runs the processor through ExceptionLogger.PerformActionAndLogExceptions and re-enters
		/// it whenever it returns before closing.
		/// </summary>
		void ReceiveThreadSafeThreadProc(object state) {
			while (!m_IsClosing) {
				ExceptionLogger.PerformActionAndLogExceptions(ReceiveThreadProcessor);
			}
		}

		void ReceiveThreadProcessor() {
			while (!m_IsClosing) {
				string message = null;

				// Take blocks until a command arrives. A null string can only come from
				// SendXmlDirectly(null) and is skipped.
				message = m_CommandMsgQueue.Take();

				if (message != null) {
					ProcessCommand(message);
				}
			}
		}

		/// <summary>
		/// Drains the networked queue on a pool task, sending each message to a fresh snapshot of
		/// the networked destinations.
		/// </summary>
		void SendNetworkMessage() {
			try {
				while (m_NetworkedStateMsgQueue.Count > 0) {
					string message = null;

					if (m_NetworkedStateMsgQueue.Count > 0) {
						message = m_NetworkedStateMsgQueue.Take();
						List<string> networkedDestination;
						lock (m_DestinationLockObject) {
							networkedDestination = new List<string>(m_OutputCommandStrings.Where(comStr => comStr.StartsWith("\\\\")));
						}
						foreach (string destination in networkedDestination) {
							using (Xml networkMessage = new Xml(message)) {
								int numTries = 0;
								bool response = false;
								// Each destination gets up to three attempts, 10 ms apart. After
								// that it is removed from m_OutputCommandStrings and gets no more
								// messages until a new client registration adds it back.
								while (!response && !networkMessage.Send(destination)) {
									Thread.Sleep(10);
									if (++numTries > ShortcutsServer.NumTries) {
										lock (m_DestinationLockObject) {
											m_OutputCommandStrings.Remove(destination);
											response = true;
										}
									}
								}
							}
						}
						// With no networked destinations left, the remaining queued messages are
						// discarded instead of waiting.
						if (networkedDestination.Count == 0) {
							while (m_NetworkedStateMsgQueue.Count > 0) {
								m_NetworkedStateMsgQueue.TryTake(out var _);
							}
						}
					}
				}
			} catch (Exception ex) {
				// An exception stops the draining. Remaining items wait until the send loop starts
				// another task.
				NotificationSystem.Instance.AddMessage($"ShortcutServer Exception in SendNetworkMessage: {ex.Message}", PriorityLevel.DEFCON_0);

			}
		}

		/// <summary>
		/// Same restart pattern as the receive thread: the processor is re-entered until closing.
		/// </summary>
		void SendThreadSafeThreadProc(object state) {
			while (!m_IsClosing) {
				ExceptionLogger.PerformActionAndLogExceptions(SendThreadProcessor);
			}
		}

		/// <summary>
		/// Waits for a signal, then builds one outgoing message. A pending full dump or build info
		/// takes priority over the per-name state and refer dictionaries.
		/// </summary>
		void SendThreadProcessor() {
			Queue<string> messagesAlreadySent = new Queue<string>();
			while (!m_IsClosing) {
				try {
					string message = null;

					List<string> nonNetworkedDestination = null;
					List<string> networkedDestination = null;

					m_StateMsgResetEvent.WaitOne();

					// The short pause lets changes stored right after the signal join the same
					// batch.
					Thread.Sleep(1);

					if (m_GenerateCompleteShortcutsMessage == true || m_SendBuildInfo == true) {
						StringBuilder updateMessage = new StringBuilder();
						if (m_SendBuildInfo) {
							// Build element holding the application's build_number property, the
							// product name and the session name.
							string buildString = "<build number=\"" + Application.Current.Properties["build_number"] + "\" product=\"" + FrameWork.Versions.CLR.Access.ProductName() + "\" session=\"" + Components.UI.Config.SessionHandler.GetSessionHandler().GetSessionName() + "\" />";
							updateMessage.Append(buildString);
							if (m_GenerateCompleteShortcutsMessage == true) {
								updateMessage.Append('\n');
							}
							m_SendBuildInfo = false;
						}
						if (m_GenerateCompleteShortcutsMessage == true) {
							updateMessage.Append(GenerateCompleteStatesMessage());

							m_GenerateCompleteShortcutsMessage = false;

							lock (m_MsgsLock) {
								// The complete dump already holds current states, so pending state
								// entries are dropped. Pending refer messages are kept and go out
								// on a later wakeup.
								m_StateMsgs.Clear();
							}
						}
						message = updateMessage.ToString();
					} else {
						//Is there anything in the state queue?
						if (m_StateMsgs.Count > 0 || m_ReferMsgs.Count > 0) {
							// All pending states and refers go out as children of one
							// shortcut_states root. Both dictionaries are cleared in the same lock
							// so no entry is sent twice.
							XElement root = new XElement("shortcut_states");

							lock (m_MsgsLock) {
								foreach (string shortcut in m_StateMsgs.Keys) {
									root.Add(m_StateMsgs[shortcut]);
								}
								foreach (string shortcut in m_ReferMsgs.Keys) {
									root.Add(m_ReferMsgs[shortcut]);
								}

								m_ReferMsgs.Clear();
								m_StateMsgs.Clear();
							}

							message = root.ToString();
						}
					}
					// Resets only when both dictionaries are empty, so a change stored after the
					// batch was taken keeps the event set and is not lost.
					lock (m_MsgsLock) {
						if (m_StateMsgs.Count == 0 && m_ReferMsgs.Count == 0) {
							m_StateMsgResetEvent.Reset();
						}
					}
					if (message != null) {
						lock (m_DestinationLockObject) {
							// Destinations starting with a double backslash take the networked
							// path; all others are sent from this thread.
							nonNetworkedDestination = new List<string>(m_OutputCommandStrings.Where(comStr => !comStr.StartsWith("\\\\")));
							networkedDestination = new List<string>(m_OutputCommandStrings.Where(comStr => comStr.StartsWith("\\\\")));
						}

						if (networkedDestination.Count > 0) {
							m_NetworkedStateMsgQueue.Add(message);
							// A drain task is started only when this message is the only one
							// queued. A task that is already draining picks up later additions.
							if (m_NetworkedStateMsgQueue.Count == 1) {
								Task.Run(() => {
									SendNetworkMessage();
								});
							}
						}
						foreach (string destination in nonNetworkedDestination) {
							int numTries = 0;
							using (Xml csmessage = new Xml(message)) {
								// Local sends use a timeout of 50 on each attempt and stop after
								// NumTries retries. Failed destinations are logged but kept.
								while (!csmessage.Send(destination, 50) && numTries < ShortcutsServer.NumTries) {
									Utilities.FrameworkDebugOutput("Failed to send state message from shortcuts to: " + destination, "FC3");
									numTries++;
								}
							}
						}

						// With the macros_automation setting equal to "true", each shortcut_state
						// with a non-empty name, type and value becomes a scheduler trigger valued
						// "name|value", for example "x|5". Names starting with tbar1_ or tbar2_
						// are skipped, as are dictionary and string states, which lack a value or
						// a type.
						if ("true".Equals(FrameWork.Versions.CLR.Access.Setting("/features/macros_automation"))) {
							XElement shortcutStates = XElement.Parse(message);
							XElement macros_triggers = new XElement("trigger_batch");

							foreach (XElement element in shortcutStates.Elements()) {
								if (element.Name.ToString().Equals("shortcut_state", StringComparison.OrdinalIgnoreCase)
									&& !string.IsNullOrEmpty((string)element.Attribute("name"))
									&& !string.IsNullOrEmpty((string)element.Attribute("type"))
									&& !string.IsNullOrEmpty((string)element.Attribute("value"))
									&& !((string)element.Attribute("name")).StartsWith("tbar1_")
									&& !((string)element.Attribute("name")).StartsWith("tbar2_")
								) {
									macros_triggers.Add(new XElement("scheduler_trigger",
										new XAttribute("name", "shortcut_state"),
										new XAttribute("value", ((string)element.Attribute("name")) + "|" + ((string)element.Attribute("value")))
									));
								}
							}
							if (macros_triggers.Elements().Count() > 0) {
								using (Xml msg = new Xml(macros_triggers.ToString())) {
									msg.Send("UI|Scheduler:server");
								}
							}
						}

						lock (m_DestinationLockObject) {
							while (messagesAlreadySent.Count > 0) {
								m_OutputCommandStrings.Remove(messagesAlreadySent.Dequeue());
							}
						}
					}
				} catch (Exception ex) {
					// Errors are logged and the loop waits for the next signal.
					ExceptionLogger.LogException(ex);
				}
			}
		}

		/// <summary>
		/// Both flags start true, so the first wakeup sends build info followed by a complete dump.
		/// </summary>
		bool m_GenerateCompleteShortcutsMessage = true;
		bool m_SendBuildInfo = true;
		/// <summary>
		/// Set only by the session exit handler; both worker loops and their restart wrappers read
		/// it.
		/// </summary>
		bool m_IsClosing = false;

		/// <summary>
		/// Minimum worker threads recorded at construction, used as the baseline for the
		/// busy-thread warning.
		/// </summary>
		private int m_NumInstantThreadpoolThreads;
		/// <summary>
		/// Starts at MinValue so the first warning is never throttled.
		/// </summary>
		private DateTime m_LastThreadpoolWarning = DateTime.MinValue;
	}
}

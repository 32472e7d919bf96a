/*
 * Maintains an XML tally of switcher input columns, recording whether each column is on program,
 * on preview and visible, and sends it to every registered mailbox string. All of this state is
 * static, so every instance shares it. Creating an instance subscribes to the switcher's
 * finished-processing and input-changed events and registers its own mailbox. The first incoming
 * finished-processing message sends the tally once and turns on later sends. After that, each
 * input change rewrites the column attributes, pushes pipe-joined program and preview ids to
 * shortcut states, and resends the XML only when it differs from the last copy.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Components.UI.Controls;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Shortcuts;
using Components.UI.Services.Interfaces.Entities;
using System.Text;
using FrameWork.Communication3.CLR;

namespace Components.UI.Switcher
{
	public class ProcessTally
	{
		#region Static Variables
		private static List<string> _FC3OutputCmdStrings = new List<string>();
		/// <summary>
		/// Built once when the type initializes, with one column element for each column of the six
		/// tallied types and every attribute false; keys without a matching element are never added
		/// later.
		/// </summary>
		private static XElement _xeFC3Tally = new XElement("tally", Switcher.TheColumnList.Where(col => col.Type == ColumnType.HardwareInput || col.Type == ColumnType.Network || col.Type == ColumnType.DDR || col.Type == ColumnType.PhysicalDdr || col.Type == ColumnType.FrameBuffer || col.Type == ColumnType.VirtualInput).Select(Col => Col.ColumnIndex).Select(i => new XElement("column", new XAttribute("index", i), new XAttribute("on_pgm", false), new XAttribute("on_prev", false), new XAttribute("visible", false))));
		/// <summary>
		/// Deep copy of the last processed tally; it stays null until the first change, so that
		/// change always counts as different.
		/// </summary>
		private static XElement _xePrevousFC3Tally = null;
		/// <summary>
		/// Stays null until the first input change, so the first program string is only stored and
		/// never pushed to shortcuts.
		/// </summary>
		private static string _previousPrg = null;
		private static string _previousPrv = null;
		private static StringBuilder _sbProgram = new StringBuilder();
		private static StringBuilder _sbPreview = new StringBuilder();
		private static ColumnList TheColumnList = ColumnList.GetColumnList();
		#endregion

		#region member variables
		List<ColumnType> ListOfAllowedColumnTypes = new List<ColumnType>()
		{
			ColumnType.HardwareInput,
			ColumnType.VirtualInput
		};
		#endregion

		#region Constructor 
		public ProcessTally()
		{
			Switcher.FinishedProcessingMsgs += FinishedProcessingIncXml;
			// Sends straight away only if the switcher has already finished loading; otherwise the
			// first incoming finished-processing message sends it.
			AddFc3ClientToTally(FC3MailBox);
			Switcher.process_Incoming_Source_Changes.InputChanged += new System.EventHandler<InputChangedArgs>(ProcessSourceChanges_InputChanged);
		}
		#endregion Constructor
		#region Private Variables
		/// <summary>
		/// Set by the first incoming finished-processing message and never cleared; until then,
		/// input changes update the XML without sending it.
		/// </summary>
		private bool bOnly1Time = false;
		private const string FC3MailBox = "tally|0:command";
		#endregion
		//Do not remove this Calls the updated store state for button displays.
		private void ProcessSourceChanges_InputChanged(object sender, InputChangedArgs e)
		{
			if (e != null)
				ProcessFC3Tally(e);
		}

		//Adds arrays of mailslot names to the list for output, and optionally automatically outputs the xml if Switcher has loaded
		public static void AddFc3ClientToTally(string fc3Mailbox)
		{
			// Duplicate mailbox strings are ignored, so each mailbox gets one copy per send.
			if (!_FC3OutputCmdStrings.Contains(fc3Mailbox))
			{
				_FC3OutputCmdStrings.Add(fc3Mailbox);
				if (Switcher.bFinishedLoading)
					SendFC3Tally();
			}
		}

		// Remove arrays of mailslot names from the tally mailslots after processing is complete
		public static void RemoveFc3ClientFromTally(string fc3Mailbox)
		{
			if(_FC3OutputCmdStrings.Contains(fc3Mailbox))
				_FC3OutputCmdStrings.Remove(fc3Mailbox);
		}

		//Sends the XML to FC3 mailslots
		private static void SendFC3Tally()
		{
			_FC3OutputCmdStrings.ForEach(fc3CmdStr =>
			{
				// Serializes the current tally anew for each mailbox, and the client is disposed
				// right after its send.
				using (var fc3Client = new FrameWork.Communication3.CLR.Xml(_xeFC3Tally.ToString()))
				{
					fc3Client.Send(fc3CmdStr);
				}
			});
		}

		private void FinishedProcessingIncXml(object sender, FinishedProcessingMsgsEventArgs e)
		{
			// Outgoing message batches are ignored, and only the first incoming batch sends
			// anything.
			if (!bOnly1Time && e.Direction == ProcessSourceChanges.xml_direction.Incoming)
			{
				SendFC3Tally();
				bOnly1Time = true;
			}

			return;
		}

		private void ProcessFC3Tally(InputChangedArgs e)
		{
			if (e.ActiveColumnSources == null || e.ActiveColumnSources.Count() == 0)
			{
				// With no active sources, only visibility is cleared; on_pgm, on_prev and the
				// program and preview strings keep their last values.
				_xeFC3Tally.Elements("column").ForEach(xe => xe.SetAttributeValue("visible", false));
			}
			else
			{
				// Ensure we are tracking the switcher columns correctly in terms of assigned input source
				var ActiveSources = e.ActiveColumnSources;

				//clear prevoius data it should now be stored locally
				_sbProgram.Length = 0;
				_sbPreview.Length = 0;
				XElement xeColumn = null;
				System.Func<ColumnType, bool> IsCorrectColumnType = Type =>
				{
					switch (Type)
					{
						case ColumnType.HardwareInput:
						case ColumnType.Network:
						case ColumnType.DDR:
						case ColumnType.PhysicalDdr:
						case ColumnType.FrameBuffer:
						case ColumnType.VirtualInput:
							return true;
					}

					return false;
				};

				// Keeps one key from being applied twice within this change.
				List<int> AlreadyProcessed = new List<int>();

				ActiveSources
				.Where(KV => Switcher.TheColumnList.GetColumn(KV.Key) != null && IsCorrectColumnType(Switcher.TheColumnList.GetColumn(KV.Key).Type))
				.ForEach(kv =>
				{
					// Keys with no column element of that index are skipped.
					if (_xeFC3Tally.Elements("column").Any(xe => kv.Key == (int)xe.Attribute("index")) && !AlreadyProcessed.Contains(kv.Key))
					{
						int Index = kv.Key;
						var Val = kv.Value;
						if (e.IpSourceNotifier != null)
						{
							ISourceBase Source = e.IpSourceNotifier.GetSourceOnSwitcher(kv.Key);
							// in the cases of where a SDP file is pointed to port 5004 at a multicast address where the source doesn't exist anymore when the program is loaded again
							// it causes an index exception, validate the column and index
							if (Val != SourceActive.Inactive && Source != null && kv.Key < _xeFC3Tally.Elements("column").Count() && !(Source is IRemoteSource))
							{
								Index = kv.Key;
								xeColumn = _xeFC3Tally.Elements("column").FirstOrDefault(xe => kv.Key == (int)xe.Attribute("index"));

								if (xeColumn != null)
								{
									xeColumn.SetAttributeValue("on_pgm", false);
									xeColumn.SetAttributeValue("on_prev", false);
									xeColumn.SetAttributeValue("visible", false);
								}
							}
						}

						xeColumn = _xeFC3Tally.Elements("column").FirstOrDefault(xe => Index == (int)xe.Attribute("index"));

						if (xeColumn != null)
						{
							// Visible ends up equal to on_pgm, because the main branch overwrites
							// it. For example, preview only gives on_prev true and visible false,
							// while main plus preview gives all three true.
							if ((Val & SourceActive.ActiveOnPreview) == SourceActive.ActiveOnPreview)
							{
								xeColumn.SetAttributeValue("on_prev", true);
								xeColumn.SetAttributeValue("visible", false);
							}
							else
							{
								xeColumn.SetAttributeValue("on_prev", false);
								xeColumn.SetAttributeValue("visible", false);
							}
							if ((Val & SourceActive.ActiveOnMain) == SourceActive.ActiveOnMain)
							{
								xeColumn.SetAttributeValue("on_pgm", true);
								xeColumn.SetAttributeValue("visible", true);
							}
							else
							{
								xeColumn.SetAttributeValue("on_pgm", false);
								xeColumn.SetAttributeValue("visible", false);
							}
							AlreadyProcessed.Add(Index);
						}
					}
				});

				// This second pass looks up columns by column index rather than by key, and skips
				// virtual inputs for the shortcut strings.
				foreach (var kv in ActiveSources.Where(k => Switcher.TheColumnList.GetColumnByColumnIndex(k.Key) != null).ToDictionary(k => Switcher.TheColumnList.GetColumnByColumnIndex(k.Key), v => v.Value))
				{
					if (kv.Key.Type != ColumnType.VirtualInput)
					{
						if (kv.Value.HasFlag(SourceActive.ActiveOnMain))
						{
							// Ids join with pipes: columns A then B on main give "A|B".
							if (_sbProgram.Length == 0)
								_sbProgram.Append(kv.Key.Id);
							else
								_sbProgram.Append('|').Append(kv.Key.Id);
						}
						if (kv.Value.HasFlag(SourceActive.ActiveOnPreview))
						{
							if (_sbPreview.Length == 0)
								_sbPreview.Append(kv.Key.Id);
							else
								_sbPreview.Append('|').Append(kv.Key.Id);
						}
					}
				}
				// Pushes the state only when the new string is non-empty, a previous value exists,
				// and the previous value was empty or differs from the new one.
				if (_sbProgram.Length != 0 && _previousPrg != null)
					if (_previousPrg.Equals(string.Empty) || _previousPrg.NotEquals(_sbProgram.ToString()))
						Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("program_tally", _sbProgram.ToString());
				// Stored even when empty, so an empty previous value lets the next non-empty
				// string through.
				_previousPrg = _sbProgram.ToString();
				if (_sbPreview.Length != 0 && _previousPrv != null)
					if (_previousPrv.Equals(string.Empty) || _previousPrv.NotEquals(_sbPreview.ToString()))
						Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("preview_tally", _sbPreview.ToString());
				_previousPrv = _sbPreview.ToString();
			}

			//Dont send a new tally if it's deep equal to the last tally
			if (_xePrevousFC3Tally == null || _xePrevousFC3Tally.IsXElementDeepEqual(_xeFC3Tally) == false)
			{
				if (bOnly1Time) //Only send a TSL is Switcher has already loaded
					SendFC3Tally();

				// The copy constructor deep-copies the tally, so later attribute changes don't
				// alter this snapshot.
				_xePrevousFC3Tally = new XElement(_xeFC3Tally);
			}
		}
	}
}

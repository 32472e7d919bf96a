/*
 * Keeps one simulated switcher input in step with the switcher. A set of Setup methods picks the
 * kind of input object to build from the column (main, DDR, virtual, preview or follow) and hooks
 * its AttributeChanged event. Each attribute change is recorded in DataChanged and PreviousData,
 * and on the outgoing side it also rebuilds the full XML and the change XML. When the switcher
 * raises FinishedProcessingMsgs, FinishedSourceChanges sends the gathered changes in one event and
 * clears them. GetChanges serves full, partial or change-only XML, and for the main input it moves
 * overlay elements under a switcher_overlays element. A shared one-shot timer marks T-bars left
 * part-way, and not auto-transitioning, as held in the middle.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.SimulatedInputNS;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Timers;
using System.Windows;
using System.Xml.Linq;

namespace Components.UI.Switcher
{
	public partial class SimulatedInputData
	{
		/// <summary>
		/// Builds the shared T-bar timer but leaves it disabled. With AutoReset off, each Start
		/// fires Elapsed once, 333.3 ms later. System.Timers.Timer with no SynchronizingObject
		/// raises Elapsed on a thread-pool thread, so the handler runs off the UI thread.
		/// </summary>
		internal static void PostIncSetup()
		{
			SimulatedInputData.TBarChangingTimer = new Timer();
			SimulatedInputData.TBarChangingTimer.Enabled = false;
			SimulatedInputData.TBarChangingTimer.AutoReset = false;
			SimulatedInputData.TBarChangingTimer.Interval = 333.3;
			SimulatedInputData.TBarChangingTimer.Elapsed += delegate (object sender, ElapsedEventArgs args)
			{
				// The projection passes each item's Twin to the loop, so simInpData below is that
				// twin, and simInpData.Twin is the twin's own twin.
				Switcher.ListOfAllOutSimulatedInputData.Select(delegate (SimulatedInputData simInpData)
				{
					return simInpData.Twin;
				}).ForEach(delegate (SimulatedInputData simInpData)
				{
					// Each `return` inside this lambda ends only the current T-bar entry. The loop
					// then goes on with the next key.
					simInpData.TBarDirections.ForEach(delegate (KeyValuePair<eDSK, Position_Value<TBarDirection>> kv)
					{
						// Only keys known to eDskToSVModel are checked, and nothing is marked
						// while drag mode is on in the twin's pane.
						if (Switcher.eDskToSVModel.ContainsKey(kv.Key) && !simInpData.Twin.SwitModel.TheSwitcherPaneData.bDragModeEnabled)
						{
							eTBarType eTBARtype = ProcessSourceChanges.dictEDSK2ETBARTYPE[kv.Key];
							// A position other than exactly 0.0 or 1.0 counts as left part-way.
							// For example 0.4, with no BKGD auto running, makes the bar
							// HELD_IN_MIDDLE.
							if (eTBARtype == eTBarType.BKGD && (simInpData.BKGDTBarPositionDbl.Value != 0.0 && simInpData.BKGDTBarPositionDbl.Value != 1.0) && !simInpData.IsBKGDAUTOing)
							{
								// Writes the same direction into both this object and its twin, so
								// the two copies agree.
								simInpData.Twin.TBarDirections[kv.Key].Value = (simInpData.TBarDirections[kv.Key].Value = TBarDirection.HELD_IN_MIDDLE);
								simInpData.SwitModel.ManualGrabTbar(false);
								if (simInpData.SwitModel.TheSwitcherPaneData.DSKs != null && simInpData.SwitModel.TheSwitcherPaneData.DSKs.Count > 0)
								{
									if (simInpData.SwitModel.TheSwitcherPaneData.DSKs.Count > 1)
									{
										object DSK1TBarUpdateWithTransition = simInpData.Twin.DSK1TBarUpdateWithTransition;
									}
									if (simInpData.SwitModel.TheSwitcherPaneData.DSKs.Count > 2)
									{
										object DSK2TBarUpdateWithTransition = simInpData.Twin.DSK2TBarUpdateWithTransition;
									}
									if (simInpData.SwitModel.TheSwitcherPaneData.DSKs.Count > 3)
									{
										object DSK3TBarUpdateWithTransition = simInpData.Twin.DSK3TBarUpdateWithTransition;
									}
									if (simInpData.SwitModel.TheSwitcherPaneData.DSKs.Count > 4)
									{
										object DSK4TBarUpdateWithTransition = simInpData.Twin.DSK4TBarUpdateWithTransition;
									}
								}
								Switcher.UpdatePage();
								return;
							}
							// DSK1 and DSK2 are checked without a DSK count test. DSK3 and DSK4
							// below also need iDSKCount above 2 and above 3.
							if (eTBARtype == eTBarType.DSK1 && simInpData.DSK1TBarPosition != 0.0 && simInpData.DSK1TBarPosition != 1.0 && !simInpData.GetIfDskAutoingByIndex(1))
							{
								simInpData.Twin.TBarDirections[kv.Key].Value = (simInpData.TBarDirections[kv.Key].Value = TBarDirection.HELD_IN_MIDDLE);
								simInpData.SwitModel.ManualGrabTbar(false);
								Switcher.UpdatePage();
								return;
							}
							if (eTBARtype == eTBarType.DSK2 && simInpData.DSK2TBarPosition != 0.0 && simInpData.DSK2TBarPosition != 1.0 && !simInpData.GetIfDskAutoingByIndex(2))
							{
								simInpData.Twin.TBarDirections[kv.Key].Value = (simInpData.TBarDirections[kv.Key].Value = TBarDirection.HELD_IN_MIDDLE);
								simInpData.SwitModel.ManualGrabTbar(false);
								Switcher.UpdatePage();
								return;
							}
							if (simInpData.iDSKCount > 2 && eTBARtype == eTBarType.DSK3 && simInpData.DSK3TBarPosition != 0.0 && simInpData.DSK3TBarPosition != 1.0 && !simInpData.GetIfDskAutoingByIndex(3))
							{
								simInpData.Twin.TBarDirections[kv.Key].Value = (simInpData.TBarDirections[kv.Key].Value = TBarDirection.HELD_IN_MIDDLE);
								simInpData.SwitModel.ManualGrabTbar(false);
								Switcher.UpdatePage();
								return;
							}
							if (simInpData.iDSKCount > 3 && eTBARtype == eTBarType.DSK4 && simInpData.DSK4TBarPosition != 0.0 && simInpData.DSK4TBarPosition != 1.0 && !simInpData.GetIfDskAutoingByIndex(4))
							{
								simInpData.Twin.TBarDirections[kv.Key].Value = (simInpData.TBarDirections[kv.Key].Value = TBarDirection.HELD_IN_MIDDLE);
								simInpData.SwitModel.ManualGrabTbar(false);
								Switcher.UpdatePage();
								return;
							}
							// Fade-to-black has no auto check and does not call ManualGrabTbar. It
							// only marks the direction and refreshes the page.
							if (eTBARtype == eTBarType.FTB && simInpData.FTBTBarPosition != 0.0 && simInpData.FTBTBarPosition != 1.0)
							{
								simInpData.Twin.TBarDirections[kv.Key].Value = (simInpData.TBarDirections[kv.Key].Value = TBarDirection.HELD_IN_MIDDLE);
								Switcher.UpdatePage();
							}
						}
					});
				});
			};
		}

		/// <summary>
		/// Subscribes to the switcher's end-of-batch event. Without this call, DataChanged and
		/// PreviousData only grow and are never sent as an event.
		/// </summary>
		internal void Setup()
		{
			Switcher.FinishedProcessingMsgs += new EventHandler<FinishedProcessingMsgsEventArgs>(FinishedSourceChanges);
		}

		/// <summary>
		/// Returns XML for the requested type. Full gives the whole serialized input, PartialFull
		/// gives the change XML in full form, and any other type gives the changes only. For the
		/// main input with a head name, the result is renamed or rewrapped, and overlay children go
		/// under switcher_overlays. Null means nothing is available or nothing changed.
		/// </summary>
		public XElement GetChanges(SimulatedInputData.XmlType xml, string HeadElementName = "")
		{
			if (xml == SimulatedInputData.XmlType.Full)
			{
				// Copies attributes and children into a new head element. LINQ to XML clones an
				// element that already has a parent when it is added, so the cached _simInpFullXml
				// is not changed.
				if (this.bIsMain && this._simInpFullXml != null && !string.IsNullOrEmpty(HeadElementName))
				{
					XElement headXml = new XElement(HeadElementName);
					this._simInpFullXml.Attributes().ForEach(delegate (XAttribute xa)
					{
						headXml.Add(xa);
					});
					// Adds the overlay container first, so overlays gather in it ahead of the
					// other children. An existing switcher_overlays child is skipped so it appears
					// only once.
					headXml.Add(new XElement("switcher_overlays"));
					this._simInpFullXml.Elements().ForEach(delegate (XElement xe)
					{
						if (!xe.Name.LocalName.Equals("switcher_overlays"))
						{
							if (xe.Name.LocalName.Equals("overlay"))
							{
								headXml.Element("switcher_overlays").Add(xe);
								return;
							}
							headXml.Add(xe);
						}
					});
					return headXml;
				}
				// DDR and WEB_FOLLOW inputs are serialized again on each Full request. All other
				// inputs return the cached full XML, which stays null until BuildXElement has run.
				if (this.bIsDDR)
				{
					this._simInpFullXml = XmlSerializerCache.Serialize<ISimulatedInput>(this.DynSimInp, this.DynSimInp.GetType(), null);
				}
				else if (this.SimInpDataType == eSimInpDataType.WEB_FOLLOW)
				{
					this._simInpFullXml = XmlSerializerCache.Serialize<ISimulatedInput>(this.DynSimInp, this.DynSimInp.GetType(), null);
				}
				return this._simInpFullXml;
			}
			else if (xml == SimulatedInputData.XmlType.PartialFull)
			{
				if (this.bIsMain && !string.IsNullOrEmpty(HeadElementName))
				{
					XElement changedXml;
					if (this._simInpChangedXml.HasAttributes || this._simInpChangedXml.HasElements)
					{
						if (this._simInpChangedXml.Element("overlay") != null)
						{
							// Works on a copy so the stored change XML keeps its overlay children.
							// SetElementValue with null removes the first matching child, so the
							// loop strips every overlay.
							changedXml = new XElement(this._simInpChangedXml);
							while (changedXml.Element("overlay") != null)
							{
								changedXml.SetElementValue("overlay", null);
							}
							changedXml.Add(new XElement("switcher_overlays"));
							(from xe in this._simInpChangedXml.Elements("overlay")
							 select xe).Reverse<XElement>().ForEach(delegate (XElement xeOverlay)
							{
								// The overlays are copied in reverse of their order in the change
								// XML.
								changedXml.Element("switcher_overlays").Add(new XElement(xeOverlay));
							});
						}
						else
						{
							changedXml = this._simInpChangedXml;
						}
					}
					else
					{
						changedXml = null;
					}
					if (changedXml == null)
					{
						return null;
					}
					// Renames a copy rather than _simInpChangedXml itself, because changedXml may
					// be that same element.
					XElement renamedXml = new XElement(changedXml);
					renamedXml.Name = HeadElementName;
					return renamedXml;
				}
				else
				{
					if (this._simInpChangedXml == null || (!this._simInpChangedXml.HasAttributes && !this._simInpChangedXml.HasElements))
					{
						return null;
					}
					return this._simInpChangedXml;
				}
			}
			else
			{
				// Main input with a head name. Attributes are copied, and switcher_overlays is
				// created only when the first overlay appears. An empty change set still gives an
				// empty head element instead of null.
				if (this.bIsMain && !string.IsNullOrEmpty(HeadElementName) && this._simInpChangedXml != null)
				{
					if (this._simInpChangedXml.HasAttributes || this._simInpChangedXml.HasElements)
					{
						XElement headXml = new XElement(HeadElementName);
						this._simInpChangedXml.Attributes().ForEach(delegate (XAttribute xa)
						{
							headXml.Add(xa);
						});
						this._simInpChangedXml.Elements().ForEach(delegate (XElement xe)
						{
							if (xe.Name.LocalName.Equals("overlay"))
							{
								if (headXml.Element("switcher_overlays") == null)
								{
									headXml.Add(new XElement("switcher_overlays"));
								}
								headXml.Element("switcher_overlays").Add(xe);
								return;
							}
							headXml.Add(xe);
						});
						return headXml;
					}
					return new XElement(HeadElementName);
				}
				// Other inputs report changes only when the change XML differs from the default
				// template. A change XML that was seeded but never filled in therefore gives null.
				if (this._simInpChangedXml != null && !this.IsSimInpChangedXmlDefault() && (this._simInpChangedXml.HasAttributes || this._simInpChangedXml.HasElements))
				{
					return this._simInpChangedXml;
				}
				return null;
			}
		}

		/// <summary>
		/// Builds a fresh default element and compares string forms. Equal text, including
		/// attribute order, counts as default.
		/// </summary>
		private bool IsSimInpChangedXmlDefault()
		{
			XElement defaultXml = this.SetDefaultSimInpChangedXml(this.DynSimInp);
			return this._simInpChangedXml != null && defaultXml != null && this._simInpChangedXml.ToString().FastEquals(defaultXml.ToString(), EqualityComparer<string>.Default);
		}

		/// <summary>
		/// Runs once per processed batch. Only the instance whose direction matches the batch sends
		/// an event and resets its change tracking.
		/// </summary>
		private void FinishedSourceChanges(object sender, FinishedProcessingMsgsEventArgs e)
		{
			if (this.XMLDirection == e.Direction)
			{
				if (this.DataChanged.Count > 0)
				{
					// The change and previous-value maps are copied and then cleared before the
					// event is raised. Handlers get their own copies, and changes recorded while
					// they run start a new batch.
					Dictionary<eSimInpDataChanged, IValueWrapper> dataChanged = this.DataChanged.ToDictionary((KeyValuePair<eSimInpDataChanged, IValueWrapper> kv) => kv.Key, (KeyValuePair<eSimInpDataChanged, IValueWrapper> kv) => kv.Value);
					this.DataChanged.Clear();
					Dictionary<eSimInpDataChanged, IValueWrapper> previousData = this.PreviousData.ToDictionary((KeyValuePair<eSimInpDataChanged, IValueWrapper> kv) => kv.Key, (KeyValuePair<eSimInpDataChanged, IValueWrapper> kv) => kv.Value);
					this.PreviousData.Clear();
					this.OnSimulatedInputDataChanged(new SimulatedInputDataChangedEventArgs(dataChanged, previousData));
				}
				// Also clears the partial builder's current XML and the update_ids of the input
				// object, so the next batch starts from nothing.
				this.ClearSimInpChangedXml(e.Direction);
				IXmlPartialBuilder xmlPartialBuilder = this.DynSimInp as IXmlPartialBuilder;
				if (xmlPartialBuilder != null)
				{
					xmlPartialBuilder.ClearCurrentXml();
				}
				IMASimulatedInput masimulatedInput = this.DynSimInp as IMASimulatedInput;
				if (masimulatedInput != null)
				{
					masimulatedInput.update_ids.Clear();
				}
			}
			// Incoming instances clear WasInRossMode on themselves and on their twin after any
			// batch, whatever its direction.
			if (this.XMLDirection == ProcessSourceChanges.xml_direction.Incoming)
			{
				if (this.WasInRossMode)
				{
					this.Twin.WasInRossMode = (this.WasInRossMode = false);
				}
			}
		}

		/// <summary>
		/// Copies the _defXml template so it is never changed. For a non-main input it writes
		/// simulated_input_number, read through the IMESimulatedInput cast.
		/// </summary>
		private XElement SetDefaultSimInpChangedXml(ISimulatedInput ISI)
		{
			XElement defaultXml = new XElement(this._defXml);
			if (!this.bIsMain)
			{
				defaultXml.SetAttributeValue("simulated_input_number", ((IMESimulatedInput)ISI).simulated_input_number);
			}
			return defaultXml;
		}

		/// <summary>
		/// Empties the change XML only for outgoing batches. Incoming change XML is left as it is.
		/// </summary>
		private void ClearSimInpChangedXml(ProcessSourceChanges.xml_direction Direction)
		{
			if (Direction == ProcessSourceChanges.xml_direction.Outgoing && this._simInpChangedXml != null && (this._simInpChangedXml.HasAttributes || this._simInpChangedXml.HasElements))
			{
				this._simInpChangedXml.RemoveAll();
			}
		}

		/// <summary>
		/// Outgoing instances compute the T-bar indexes here before building the input. Incoming
		/// instances build first and then get the same indexes from PrepareIncomingAUTOing.
		/// </summary>
		private void SetupMESimInp(Column col)
		{
			if (this.XMLDirection == ProcessSourceChanges.xml_direction.Outgoing)
			{
				// T-bar indexes are laid out as BKGD, then each DSK, then FTB. For example, with
				// iTotalMainTBars 6, VirtualIndex 2 and 6 T-bars per pane, iBkgdIndex is 6 + 12 -
				// 6 = 12. With 4 ME DSKs, iFtbIndex is 12 + 4 + 1 = 17. The main input gets 0 and
				// iMain_num_dsks + 1.
				this.iBkgdIndex = (this.bIsMain ? 0 : (Switcher.iTotalMainTBars + this.VirtualIndex.Value * Switcher.iTotalMETBarsPerSwitcherPane - Switcher.iTotalMETBarsPerSwitcherPane));
				this.iFtbIndex = (this.bIsMain ? (this.iBkgdIndex + Switcher.iMain_num_dsks + 1) : (this.iBkgdIndex + Switcher.iME_num_dsks + 1));
				this.SetupExpandoObj();
				return;
			}
			this.SetupExpandoObj();
			this.PrepareIncomingAUTOing();
		}

		/// <summary>
		/// Builds DynSimInp from the column kind, using default sources, and the black column's
		/// module id as the last argument. Each call adds another AttributeChanged subscription for
		/// the new object.
		/// </summary>
		private void SetupExpandoObj()
		{
			string id = Switcher.TheColumnList.GetColumnByName("black").SwitcherModuleId;
			string sourceA;
			string sourceB;
			string sourceC;
			string sourceD;
			string dsk1Source;
			string dsk2Source;
			string dsk3Source;
			string dsk4Source;
			ProcessSourceChanges.GetDefaultSources(SimulatedInputData.SaveSourceAsInputName.No, out sourceA, out sourceB, out sourceC, out sourceD, out dsk1Source, out dsk2Source, out dsk3Source, out dsk4Source);
			if (this.bIsMain)
			{
				this.DynSimInp = new SimulatedInputMain(string.Empty, string.Empty, dsk1Source, dsk2Source, dsk3Source, dsk4Source, id);
			}
			else if (this.bIsDDR)
			{
				this.DynSimInp = new SimulatedInputDDR(this.TheeColumn.SwitcherInputNumber.Value, this.TheeColumn.DdrSourceA.Value.ToString(), this.TheeColumn.DdrSourceB.Value.ToString(), sourceC, sourceD, dsk1Source, dsk2Source, dsk3Source, dsk4Source, id);
			}
			else if (this.TheeColumn.Type == ColumnType.VirtualInput)
			{
				this.DynSimInp = new SimulatedInputME(this.SwitcherInputNumber.Value, string.Empty, string.Empty, string.Empty, string.Empty, dsk1Source, dsk2Source, dsk3Source, dsk4Source, id);
			}
			else if (this.TheeColumn.Type == ColumnType.ProgrammableVirtualInput)
			{
				this.DynSimInp = new SimulatedInputME(this.SwitcherInputNumber.Value, string.Empty, string.Empty, string.Empty, string.Empty, dsk1Source, dsk2Source, dsk3Source, dsk4Source, id);
			}
			else if (this.TheeColumn.Type == ColumnType.Previews && this.TheeColumn.Id.FastEquals("WEB_FOLLOW", EqualityComparer<string>.Default))
			{
				// WEB_FOLLOW follows the first VirtualInput column unless the session holds a
				// WEB_FOLLOW attribute. All of its other sources and keys are set to the black id.
				string followSource = Switcher.TheColumnList.GetColumnByType(ColumnType.VirtualInput).FirstOrDefault<Column>().SwitcherModuleId;
				if (!string.IsNullOrEmpty(SessionHandler.GetSessionHandler().GetAttribute("WEB_FOLLOW")))
				{
					followSource = SessionHandler.GetSessionHandler().GetAttribute("WEB_FOLLOW");
				}
				this.DynSimInp = new SimulatedInputME(this.SwitcherInputNumber.Value, followSource, id, id, id, id, id, id, id, id);
			}
			else if (this.TheeColumn.Type == ColumnType.Previews)
			{
				this.DynSimInp = new SimulatedInputME(this.SwitcherInputNumber.Value, sourceA, sourceB, sourceC, sourceD, dsk1Source, dsk2Source, dsk3Source, dsk4Source, id);
			}
			this.DynSimInp.AttributeChanged += new EventHandler<AttributeChangedEventArgs>(this._dynSimInp_AttributeChanged);
		}

		private void PrepareIncomingAUTOing()
		{
			this.iBkgdIndex = (this.bIsMain ? 0 : (Switcher.iTotalMainTBars + this.VirtualIndex.Value * Switcher.iTotalMETBarsPerSwitcherPane - Switcher.iTotalMETBarsPerSwitcherPane));
			this.iFtbIndex = (this.bIsMain ? (this.iBkgdIndex + Switcher.iMain_num_dsks + 1) : (this.iBkgdIndex + Switcher.iME_num_dsks + 1));
		}

		/// <summary>
		/// Preview, ME preview and ME follow inputs place BKGD at index 0. The FTB index then comes
		/// after the DSK count.
		/// </summary>
		private void PreparePreviewIncomingAUTOing()
		{
			this.iBkgdIndex = 0;
			this.iFtbIndex = (this.bIsMain ? (this.iBkgdIndex + Switcher.iMain_num_dsks + 1) : (this.iBkgdIndex + Switcher.iME_num_dsks + 1));
		}

		private void PrepareMEPreviewIncomingAUTOing()
		{
			this.iBkgdIndex = 0;
			this.iFtbIndex = (this.bIsMain ? (this.iBkgdIndex + Switcher.iMain_num_dsks + 1) : (this.iBkgdIndex + Switcher.iME_num_dsks + 1));
		}

		private void PrepareMEFOLLOWIncomingAUTOing()
		{
			this.iBkgdIndex = 0;
			this.iFtbIndex = (this.bIsMain ? (this.iBkgdIndex + Switcher.iMain_num_dsks + 1) : (this.iBkgdIndex + Switcher.iME_num_dsks + 1));
		}

		/// <summary>
		/// Serializes a freshly built input with default sources, without changing any instance.
		/// Main gives SimulatedInputMain XML, and any other type gives SimulatedInputME XML
		/// numbered by the column's SwitcherInputNumber.
		/// </summary>
		public static XElement CreateSimInpInOutXml(Column col, SimulatedInputData.SimulatedInputType sit, SimulatedInputData.SaveSourceAsInputName SaveAsInputName = SimulatedInputData.SaveSourceAsInputName.No)
		{
			string id = Switcher.TheColumnList.GetColumnByName("black").SwitcherModuleId;
			string sourceA;
			string sourceB;
			string sourceC;
			string sourceD;
			string dsk1Source;
			string dsk2Source;
			string dsk3Source;
			string dsk4Source;
			ProcessSourceChanges.GetDefaultSources(SaveAsInputName, out sourceA, out sourceB, out sourceC, out sourceD, out dsk1Source, out dsk2Source, out dsk3Source, out dsk4Source);
			if (sit == SimulatedInputData.SimulatedInputType.Main)
			{
				SimulatedInputMain simulatedInputMain = new SimulatedInputMain(sourceA, sourceB, dsk1Source, dsk2Source, dsk3Source, dsk4Source, id);
				return XmlSerializerCache.Serialize<SimulatedInputMain>(simulatedInputMain, simulatedInputMain.GetType(), null);
			}
			SimulatedInputME simulatedInputME = new SimulatedInputME(col.SwitcherInputNumber.Value, sourceA, sourceB, sourceC, sourceD, dsk1Source, dsk2Source, dsk3Source, dsk4Source, id);
			return XmlSerializerCache.Serialize<SimulatedInputME>(simulatedInputME, simulatedInputME.GetType(), null);
		}

		/// <summary>
		/// Handles DDR, PREVIEW, ME_PREVIEW and ME_FOLLOW columns. Any other id calls DebuggerBreak
		/// and returns without building an input.
		/// </summary>
		private void SetupOtherSimInps(Column col)
		{
			if (col.Type == ColumnType.DDR)
			{
				this.SetupExpandoObj();
				return;
			}
			if (col.Id.FastEquals("PREVIEW", EqualityComparer<string>.Default))
			{
				if (this.XMLDirection == ProcessSourceChanges.xml_direction.Outgoing)
				{
					this.SetupExpandoObj();
				}
				else
				{
					// Incoming previews also switch the pane to Dsk mode, which IsBKGDAUTOing and
					// IsBKGDTBARing need before they can report true.
					this.SetupExpandoObj();
					this.PreparePreviewIncomingAUTOing();
					this.SwitcherPaneMode = SwitcherConfigurationMode.Dsk;
				}
				this.eSourceA = eAllSwitcherSources.Prev_InputA;
				this.eSourceB = eAllSwitcherSources.Prev_InputB;
				this.eSourceC = eAllSwitcherSources.Prev_InputC;
				this.eSourceD = eAllSwitcherSources.Prev_InputD;
				this.eDSK1Source = eAllSwitcherSources.Prev_Dsk1;
				this.eDSK2Source = eAllSwitcherSources.Prev_Dsk2;
				this.eDSK3Source = eAllSwitcherSources.Prev_Dsk3;
				this.eDSK4Source = eAllSwitcherSources.Prev_Dsk4;
				return;
			}
			if (col.Id.FastEquals("ME_PREVIEW", EqualityComparer<string>.Default))
			{
				if (this.XMLDirection == ProcessSourceChanges.xml_direction.Outgoing)
				{
					this.SetupExpandoObj();
				}
				else
				{
					this.SetupExpandoObj();
					this.PrepareMEPreviewIncomingAUTOing();
					this.SwitcherPaneMode = SwitcherConfigurationMode.Dsk;
				}
				this.eSourceA = eAllSwitcherSources.MEPrev_InputA;
				this.eSourceB = eAllSwitcherSources.MEPrev_InputB;
				this.eSourceC = eAllSwitcherSources.MEPrev_InputC;
				this.eSourceD = eAllSwitcherSources.MEPrev_InputD;
				this.eDSK1Source = eAllSwitcherSources.MEPrev_Dsk1;
				this.eDSK2Source = eAllSwitcherSources.MEPrev_Dsk2;
				this.eDSK3Source = eAllSwitcherSources.MEPrev_Dsk3;
				this.eDSK4Source = eAllSwitcherSources.MEPrev_Dsk4;
				return;
			}
			else
			{
				if (!col.Id.FastEquals("ME_FOLLOW", EqualityComparer<string>.Default))
				{
					Switcher.DebuggerBreak();
					return;
				}
				if (this.XMLDirection == ProcessSourceChanges.xml_direction.Outgoing)
				{
					this.SetupExpandoObj();
					return;
				}
				this.SetupExpandoObj();
				this.PrepareMEFOLLOWIncomingAUTOing();
				return;
			}
		}

		private void SetupMainSimInp()
		{
			this.SetupExpandoObj();
			if (this.XMLDirection == ProcessSourceChanges.xml_direction.Incoming)
			{
				this.PrepareIncomingAUTOing();
			}
		}

		/// <summary>
		/// Forwards the input object's AttributeChanged event to DynSimInpAttrChanged.
		/// </summary>
		private void _dynSimInp_AttributeChanged(object sender, AttributeChangedEventArgs e)
		{
			this.DynSimInpAttrChanged(sender, e);
		}

		/// <summary>
		/// Ignores events from objects other than the current DynSimInp. xmlChged is a reused
		/// buffer, cleared here and then filled with the attribute name that is looked up in
		/// DataChangeToESIDC and tested against SuffixSilent.
		/// </summary>
		private void DynSimInpAttrChanged(object sender, AttributeChangedEventArgs e)
		{
			if (sender == this.DynSimInp)
			{
				this.xmlChged.Length = 0;
				// An event whose attribute name is exactly "AttributeChanged" is dropped before
				// anything is recorded or rebuilt.
				if (!e.attrChgd.NotEquals("AttributeChanged", EqualityComparer<string>.Default))
				{
					return;
				}
				this.xmlChged.Append(e.attrChgd);
				eSimInpDataChanged changedKey;
				if (this.DataChangeToESIDC.TryGetValue(this.xmlChged.ToString(), out changedKey))
				{
					// The old value is recorded before the new one is stored. The new value keeps
					// its type when it is a string, double, int or short, and any other non-null
					// value is stored as an object. A null value goes to DebuggerBreak and nothing
					// is stored for it.
					this.RecordPreviousValue(changedKey, e.OldValue);
					string stringValue = e.NewValue as string;
					if (stringValue != null)
					{
						this.DataChanged.AddOrUpdate<eSimInpDataChanged, string>(changedKey, stringValue);
					}
					else
					{
						object newValue = e.NewValue;
						if (newValue is double)
						{
							double doubleValue = (double)newValue;
							this.DataChanged.AddOrUpdate<eSimInpDataChanged, double>(changedKey, doubleValue);
						}
						else
						{
							newValue = e.NewValue;
							if (newValue is int)
							{
								int intValue = (int)newValue;
								this.DataChanged.AddOrUpdate<eSimInpDataChanged, int>(changedKey, intValue);
							}
							else
							{
								newValue = e.NewValue;
								if (newValue is short)
								{
									short shortValue = (short)newValue;
									this.DataChanged.AddOrUpdate<eSimInpDataChanged, short>(changedKey, shortValue);
								}
								else if (e.NewValue != null)
								{
									this.DataChanged.AddOrUpdate<eSimInpDataChanged, object>(changedKey, e.NewValue);
								}
								else
								{
									Switcher.DebuggerBreak();
								}
							}
						}
					}
				}
				// Runs for every named attribute, including names with no mapping in
				// DataChangeToESIDC.
				this.BuildXElement(e);
			}
		}

		/// <summary>
		/// Outgoing only. The full XML is serialized again on every attribute change, and an empty
		/// change XML is first seeded with the default template.
		/// </summary>
		private void BuildXElement(AttributeChangedEventArgs e)
		{
			if (this.XMLDirection == ProcessSourceChanges.xml_direction.Outgoing)
			{
				this._simInpFullXml = XmlSerializerCache.Serialize<ISimulatedInput>(this.DynSimInp, this.DynSimInp.GetType(), null);
				if (this._simInpChangedXml == null || (!this._simInpChangedXml.HasAttributes && !this._simInpChangedXml.HasElements))
				{
					this._simInpChangedXml = this.SetDefaultSimInpChangedXml(this.DynSimInp);
				}
				// Names ending in SuffixSilent leave the change XML as seeded. Otherwise the
				// partial builder's attribute XML replaces it, but only when the builder reports a
				// change.
				if (!this.xmlChged.ToString().EndsWith(SimulatedInputData.SuffixSilent))
				{
					IXmlPartialBuilder xmlPartialBuilder = this.DynSimInp as IXmlPartialBuilder;
					if (xmlPartialBuilder != null)
					{
						bool attributesChanged;
						XElement attributeXml = xmlPartialBuilder.BuildAttributeXml(out attributesChanged);
						if (attributesChanged || xmlPartialBuilder.XmlAttributeChanged)
						{
							this._simInpChangedXml = attributeXml;
						}
					}
				}
			}
		}

		/// <summary>
		/// The source enums below are set by SetupOtherSimInps to the Prev_ or MEPrev_ members for
		/// preview columns.
		/// </summary>
		public eAllSwitcherSources eSourceA { get; internal set; }

		public eAllSwitcherSources eSourceB { get; internal set; }

		public eAllSwitcherSources eSourceC { get; internal set; }

		public eAllSwitcherSources eSourceD { get; internal set; }

		public eAllSwitcherSources eDSK1Source { get; internal set; }

		public eAllSwitcherSources eDSK2Source { get; internal set; }

		public eAllSwitcherSources eDSK3Source { get; internal set; }

		public eAllSwitcherSources eDSK4Source { get; internal set; }

		/// <summary>
		/// True only in Dsk mode while the BKGD T-bar speed is non-zero, which is how an auto
		/// transition is told apart from a manual drag.
		/// </summary>
		public bool IsBKGDAUTOing
		{
			get
			{
				string speedText;
				return this.SwitcherPaneMode == SwitcherConfigurationMode.Dsk && this.GetTBarSpeed(SimulatedInputData.eElements.bkgd, out speedText) != 0.0;
			}
		}

		/// <summary>
		/// A manual BKGD move is in progress when the pane is in Dsk mode, SwitModel is set, speed
		/// is zero, position is non-zero and the direction is not HELD_IN_MIDDLE.
		/// </summary>
		public bool IsBKGDTBARing
		{
			get
			{
				if (this.SwitcherPaneMode != SwitcherConfigurationMode.Dsk)
				{
					return false;
				}
				if (this.SwitModel == null)
				{
					return false;
				}
				string speedText;
				string positionText;
				return this.GetTBarSpeed(SimulatedInputData.eElements.bkgd, out speedText) == 0.0 && this.GetTBarPosition(SimulatedInputData.eElements.bkgd, out positionText) != 0.0 && this.TBarDirections[this.SwitModel.TheSwitcherPaneData.eDSK_BGKD].Value != TBarDirection.HELD_IN_MIDDLE;
			}
		}

		public bool WasBKGDAUTOing { get; set; }
	}
}

#region File Description
//======================================================================================
//
//  SwitcherOutXmlMsg.cs  -  Out message generation
//
//======================================================================================
#endregion File Description


namespace Components.UI.Switcher

{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    using Components.UI.Controls;
    using Components.UI.Shortcuts;
    using Components.UI.Switcher.Interfaces.Constants;

    public class SwitcherOutXmlMsg
    {
        private static readonly SwitcherOutXmlMsg _instance = new SwitcherOutXmlMsg();
        /// <summary>
        /// When true, BuildAndGetChanges asks for Minimal XML; IgnMinXml clears it, and StartMinXml
        /// sets it again once IgnMinXmlCnt has dropped back to zero.
        /// </summary>
        private static bool RunMinimalXml = true;
        /// <summary>
        /// Set from Switcher.TheColumnList in Construct, so the column list has to exist before
        /// Construct runs.
        /// </summary>
        private ColumnList m_ColumnList;
        private XElement _xeInputs;
        private XElement _xePreviewWindows;
        private XElement _xePreviewMonitor;
        private XElement _xeWVFrmVectorScope;
        /// <summary>
        /// Simulated DDR inputs captured in full during Construct; BuildAndGetSwitcherUpdate2 puts
        /// them back into the inputs list because DoAsyncResult skips DDR columns.
        /// </summary>
        private List<XElement> _xeSimulatedInputs;
        /// <summary>
        /// The first iNumOfPhysInputs physical_input elements of _xeInputs, which are the plain
        /// physical inputs without the frame-buffer playbacks that follow them.
        /// </summary>
        private List<XElement> _xePhysicalInputs;

        /// <summary>
        /// Playback elements keyed by the column index of each FrameBuffer column; filled in
        /// BuildSwitcher and edited in place by SetFrameBufferColumnSpeed.
        /// </summary>
        private Dictionary<int, XElement> ListOfFrmBfrPlaybacks = new Dictionary<int, XElement>();
        /// <summary>
        /// Factories that return a fresh element on each call, so every input owns its own matte
        /// and crop subtree; creatematte calls the color, spill and garbage factories, which only
        /// need to be assigned before the first call, not before creatematte itself.
        /// </summary>
        private Func<XElement> creatematte;
        private Func<XElement> createcrop;
        private Func<XElement> createcolor;
        private Func<XElement> createspill;
        private Func<XElement> creategarbage;

        public static SwitcherOutXmlMsg Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// True while at least one change batch is open, so callers can see that outgoing XML is
        /// being held back.
        /// </summary>
        public static bool IsHoldingXml
        {
            get
            {
                return bHoldSendXML;
            }
        }

        /// <summary>
        /// Held by LoopAsyncResult while it collects GetChanges results from every simulated input.
        /// </summary>
        private static object objBuildGetChanges = new object();
        /// <summary>
        /// Nesting depth of open change batches; XML is held while it is above zero, and a negative
        /// value marks a startup state that BeginChanges drains by sending at once.
        /// </summary>
        private static int changesRefCount = 0;

        /// <summary>
        /// Number of IgnMinXml calls not yet closed by StartMinXml; minimal mode comes back only
        /// when it reaches zero.
        /// </summary>
        private static int IgnMinXmlCnt = 0;
        /// <summary>
        /// Marked volatile so that threads reading IsHoldingXml see the latest value of the hold
        /// flag.
        /// </summary>
        private static volatile bool bHoldSendXML = false;
        private SwitcherOutXmlMsg()
        {
        }

        /// <summary>
        /// Opens a batch with minimal XML switched off; each call must be paired with StartMinXml,
        /// which closes the batch and restores minimal mode when the outermost pairing ends.
        /// </summary>
        public static void IgnMinXml()
        {
            // the IgnMinXmlCnt==0 part is to facilitate IgnMinXml in ColumnList constructor in Switcher Constructor, as Switcher is down first time
            // in this case, we still want to listen to changes and send them out
            if (ControlsHelper.CheckForAnyErrors && Switcher.bFinishedLoading && IgnMinXmlCnt == 0 && changesRefCount != 0)
            {
                // Minimal mode stays on, but a batch is still opened so that the matching
                // StartMinXml closes this batch and not an outer one. IgnMinXmlCnt is not raised;
                // StartMinXml clamps it back to zero.
                BeginChanges();
                return;
            }

            // Example: two nested calls raise IgnMinXmlCnt to 2; the first StartMinXml leaves it
            // at 1 with minimal mode still off, and the second brings it to 0 and turns minimal
            // mode back on.
            Interlocked.Add(ref IgnMinXmlCnt, 1);
            RunMinimalXml = false;
            BeginChanges();
        }

        public static void StartMinXml()
        {
            Interlocked.Decrement(ref IgnMinXmlCnt);
            // The batch is closed before minimal mode is restored, so any send that FinishChanges
            // triggers here happens while RunMinimalXml is still false.
            FinishChanges();
            // The clamp also absorbs the drop below zero left by the early-return path of
            // IgnMinXml, which opens a batch without raising the counter.
            if (IgnMinXmlCnt <= 0)
            {
                IgnMinXmlCnt = 0;
                RunMinimalXml = true;
            }
        }

        /// <summary>
        /// Opens one level of batching and keeps bHoldSendXML true while any level is open; each
        /// call needs a matching FinishChanges or FinishChangesSilently before the hold is
        /// released.
        /// </summary>
        public static void BeginChanges()
        {
            // when number of changes was negative, it is at the very
            // beginning of the switcher (first events) in this case we want
            // to send an XML, no matter how
            bool bBreak = false;
            // Example: with changesRefCount at -2 the loop adds twice to reach 0; the pending XML
            // is sent with the hold lifted, and the increment below then leaves the count at 1.
            while (changesRefCount < 0)
            {
                Interlocked.Add(ref changesRefCount, 1);
                bBreak = true;
            }

            if (bBreak)
            {
                bHoldSendXML = false;
                Switcher.SendXML();
            }

            // Example: Begin, Begin gives 2; a Finish gives 1 with no send; the second Finish
            // gives 0 and sends once.
            Interlocked.Add(ref changesRefCount, 1);
            bHoldSendXML = true;
            if (Switcher.DebugSendingXML)
            {
                var stackTrace = new StackTrace();
                // Trace.WriteLineIf takes the message before the category, so the names of the
                // caller and the caller's caller are logged under a category such as "Begin|2",
                // and only while bLoadedAllSwitcherPreset is true.
                Trace.WriteLineIf(Switcher.bLoadedAllSwitcherPreset, stackTrace.GetFrames().ElementAt(1).GetMethod().Name.ToString(), "Begin|" + changesRefCount.ToString());
                Trace.WriteLineIf(Switcher.bLoadedAllSwitcherPreset, stackTrace.GetFrames().ElementAt(2).GetMethod().Name.ToString(), "Begin|" + changesRefCount.ToString());
            }
        }

        public static void FinishChanges()
        {
            // A FinishChanges call with no open batch is ignored, so this method cannot push the
            // counter below zero.
            if (changesRefCount == 0)
            {
                return;
            }

            Interlocked.Decrement(ref changesRefCount);

            if (changesRefCount < 0)
            {
                Switcher.DebuggerBreak();
            }

            // when counter reaches ZERO, can close that XML channel
            if (changesRefCount == 0)
            {
                // The hold is cleared before SendXML is called, so IsHoldingXml already reads
                // false during the send.
                bHoldSendXML = false;
                Switcher.SendXML();
            }

            if (Switcher.DebugSendingXML)
            {
                var stackTrace = new StackTrace();
                Trace.WriteLineIf(Switcher.bLoadedAllSwitcherPreset, stackTrace.GetFrames().ElementAt(1).GetMethod().Name.ToString(), "Finish|" + changesRefCount.ToString());
                Trace.WriteLineIf(Switcher.bLoadedAllSwitcherPreset, stackTrace.GetFrames().ElementAt(2).GetMethod().Name.ToString(), "Finish|" + changesRefCount.ToString());
            }
        }

        /// <summary>
        /// Forces the counter to zero from either side, without changing bHoldSendXML and without
        /// sending, so any batches still open are dropped rather than flushed.
        /// </summary>
        public static void CloseAllChangesBlocks()
        {
            // when number of changes was negative, it is at the very
            // beginning of the switcher (first events) in this case we want
            // to send an XML, no matter how
            while (changesRefCount < 0)
            {
                Interlocked.Add(ref changesRefCount, 1);
            }

            while (changesRefCount > 0)
            {
                Interlocked.Decrement(ref changesRefCount);
            }
        }

        /// <summary>
        /// Finishing update with out sending of xml - but trace state messages
        /// </summary>
        public static void FinishChangesSilently()
        {
            // Decrements without the zero check that FinishChanges does; at zero only the hold
            // flag is released and no SendXML call is made.
            Interlocked.Decrement(ref changesRefCount);
            if (changesRefCount == 0)
            {
                bHoldSendXML = false;
            }

            if (Switcher.DebugSendingXML)
            {
                new StackTrace();
            }
        }

        /// <summary>
        /// Builds the input templates from the column list and subscribes to the begin and finish
        /// shortcuts; it is meant to run once, because playbacks go into ListOfFrmBfrPlaybacks
        /// through Dictionary.Add and a repeated key throws.
        /// </summary>
        public void Construct()
        {
            m_ColumnList = Switcher.TheColumnList;

            var ListOfSimulatedColumns = m_ColumnList.Where((Column col) => col.IsSimulated).ToList();
            // Counts the Graphics, Network, RawDdr and PhysicalDdr columns, which sets how many
            // physical_input templates BuildSwitcher allocates.
            int iNumOfPhysInputs =
                m_ColumnList.Count(
                    (Column col) =>
                    col.Type == ColumnType.Graphics || col.Type == ColumnType.Network || col.Type == ColumnType.RawDdr ||
                    col.Type == ColumnType.PhysicalDdr);

            _xeSimulatedInputs = new List<XElement>();
            _xePhysicalInputs = new List<XElement>();
            _xeInputs = new XElement("inputs");

            creatematte = () => new XElement(
                "matte",
                new XAttribute("enabled", false),
                new XAttribute("tolerance_c", 0.226190476190476),
                new XAttribute("tolerance_y", 0.00000000000),
                new XAttribute("smoothness", 0.212857142857143),
                createcolor(),
                createspill(),
                creategarbage());

            createcrop = () => new XElement(
                "crop",
                new XAttribute("top", 0.0),
                new XAttribute("left", 0.0),
                new XAttribute("right", 0.0),
                new XAttribute("bottom", 0.0),
                new XAttribute("crop_smooth_horizontal", 0.0),
                new XAttribute("crop_smooth_vertical", 0.0));

            createcolor = () => new XElement(
                "color",
                new XAttribute("red", 84),
                new XAttribute("green", 130),
                new XAttribute("blue", 54));

            createspill = () => new XElement(
                "spill_suppression",
                new XAttribute("tolerance", 0.268571428571429),
                new XAttribute("smoothness", 0.201904761904761));

            creategarbage = () => new XElement(
                "garbage",
                new XAttribute("top", 0.0),
                new XAttribute("left", 0.0),
                new XAttribute("right", 0.0),
                new XAttribute("bottom", 0.0));
            foreach (Column theCol in ListOfSimulatedColumns)
            {
                if (theCol.Type == ColumnType.DDR)
                {
                    SimulatedInputData theSID = theCol.SimInpData;
                    if (theSID == null)
                    {
                        continue;
                    }

                    // Two separate GetChanges calls, so _xeInputs and _xeSimulatedInputs each get
                    // their own element instead of sharing one node.
                    _xeInputs.Add(theSID.GetChanges(SimulatedInputData.XmlType.Full, string.Empty));
                    _xeSimulatedInputs.Add(theSID.GetChanges(SimulatedInputData.XmlType.Full, string.Empty));
                }
            }

            // BuildSwitcher appends the physical inputs and then the playbacks after the simulated
            // inputs already in _xeInputs.
            BuildSwitcher(iNumOfPhysInputs);

            // Playback elements are also named physical_input but come after the plain ones, so
            // Take(iNumOfPhysInputs) keeps only the plain physical inputs.
            var InputColumnOnlyInput =
                _xeInputs.Elements("physical_input").Take(iNumOfPhysInputs).Select((x, i) => new { x, i });


            foreach (var element in InputColumnOnlyInput)
            {
                _xePhysicalInputs.Add(element.x);
            }

            // From here on the SWITCHER_BEGIN_CHANGES and SWITCHER_FINISH_CHANGES shortcuts open
            // and close batches through BeginChanges and FinishChanges.
            Shortcuts.GetShortcuts().AttachToShortcut(Components.UI.Shortcuts.Delegate.SWITCHER_BEGIN_CHANGES, OnSwitcherBeginChanges);
            Shortcuts.GetShortcuts().AttachToShortcut(Components.UI.Shortcuts.Delegate.SWITCHER_FINISH_CHANGES, OnSwitcherFinishChanges);
        }



        /// <summary>
        /// Creates the preview monitor, scope and preview-window elements, and appends one
        /// physical_input per physical column and one playback per FrameBuffer column to _xeInputs.
        /// </summary>
        private void BuildSwitcher(int iNumOfPhysInputs)
        {
            _xePreviewMonitor = new XElement("preview_monitor", new XAttribute("bus", "preview"));

            //  HOT SPOTS, PROCAMP, TRACKING... MATTE.....
            XElement colorElm = new XElement("color", new XAttribute("red", 200), new XAttribute("green", 137), new XAttribute("blue", 119));

            XElement cropElm = new XElement("crop", new XAttribute("top", 0.0), new XAttribute("left", 0.0), new XAttribute("right", 0.0), new XAttribute("bottom", 0.0), new XAttribute("smooth_horizontal", 0.0), new XAttribute("smooth_vertical", 0.0));
            XElement constraintsElm = new XElement("constraints", new XAttribute("track_rotation", true),
                                                   new XAttribute("track_size", true),
                                                   new XAttribute("track_aspect", true),
                                                   new XAttribute("aspect_ratio", "1.77777777777778"));
            // One tracking element is shared by every input built below; LINQ to XML clones an
            // element that already has a parent when it is added again, so the first input gets
            // this instance and the later ones get copies.
            XElement TrackerElm = new XElement(
                "tracking",
                new XAttribute("enabled", false),
                new XAttribute("tolerance_c", 0.226190476190476),
                new XAttribute("smoothness", 0.212857142857143),
                new XAttribute("preview", "none"),
                colorElm,
                cropElm,
                constraintsElm);
            // Filled by the loop below before any input is created, so every copy carries all
            // eight spots.
            XElement HotSpots = new XElement("hot_spots");

            Func<int, XElement> createPhysicalInput = i => new XElement(
                "physical_input",
                new XAttribute("physical_input_number", i),
                new XAttribute("frozen", "false"),
                new XAttribute("act_as_alpha_for_input", string.Empty),
                new XAttribute("decimation_factor", Switcher.DEFAULT_DECIMATION_FACTOR),
                creatematte(),
                createcrop(),
                TrackerElm,
                HotSpots);

            // Stores the new playback in ListOfFrmBfrPlaybacks under its column index, so
            // SetFrameBufferColumnSpeed can find it later, before returning it.
            Func<int, XElement> createPlayback = i =>
            {
                ListOfFrmBfrPlaybacks.Add(
                    i,
                    new XElement(
                        "physical_input",
                        new XAttribute("physical_input_number", i),
                        new XElement("playback", new XAttribute("speed", 0)),
                        creatematte(),
                        createcrop(),
                        TrackerElm,
                        HotSpots));

                return ListOfFrmBfrPlaybacks.Last().Value;
            };


            // Sixteen values read as eight x,y pairs: spot i takes entries i*2 and i*2+1.
            double[] HotSpotPos = new double[]
            {
                0.38268346,
                0.9238795,
                0.9238795,
                0.38268343,
                0.9238795,
                -0.38268352,
                0.38268328,
                -0.92387962,
                -0.38268343,
                -0.9238795,
                -0.92387968,
                -0.38268313,
                -0.92387944,
                0.3826836,
                -0.38268343,
                0.92387956
            };

            for (int i = 0; i < 8; i++)
            {
                HotSpots.Add(new XElement(
                    "spot",
                    new XAttribute("num", i),
                    new XAttribute("enabled", false),
                    new XAttribute("x", HotSpotPos[i * 2]),
                    new XAttribute("y", HotSpotPos[i * 2 + 1]),
                    new XAttribute("size", 0.03)));
            }

            // XContainer.Add enumerates the sequence at once, so the factories run here; for the
            // playbacks below, ListOfFrmBfrPlaybacks is therefore filled by the end of the next
            // statement.
            _xeInputs.Add(Enumerable.Range(0, iNumOfPhysInputs).Select(i => createPhysicalInput(i))); // Allocate space for PhysicalInputs

            _xeInputs.Add(m_ColumnList
                .Where(col => col.Type == ColumnType.FrameBuffer)
                .Select(Col => Col.ColumnIndex)
                .Select(i => createPlayback(i)));

            _xeWVFrmVectorScope = new XElement(
                "waveform_vectorscope",
                new XAttribute("source", "0"),
                new XElement(
                    "waveform",
                    new XAttribute("brightness", "0.5"),
                    new XAttribute("color", "true"),
                    new XAttribute("r", "220"),
                    new XAttribute("g", "220"),
                    new XAttribute("b", "220")),
                new XElement(
                    "vectorscope",
                    new XAttribute("brightness", "0.5"),
                    new XAttribute("color", "true"),
                    new XAttribute("r", "220"),
                    new XAttribute("g", "220"),
                    new XAttribute("b", "220")));

            _xePreviewWindows = new XElement("preview_windows", new XElement("hwnd", new XAttribute("handle", "00000000")));
        }

        /// <summary>
        /// Picks the XML type in priority order: minimal mode gives Minimal; otherwise it is Delta
        /// once loading has finished and Full before that. The call blocks on the async build and
        /// returns null when there are no changes.
        /// </summary>
        public string BuildAndGetChanges()
        {
            var cFullXML = GetXmlAsync(RunMinimalXml
                                           ? SimulatedInputData.XmlType.Minimal
                                           : Switcher.bFinishedLoading
                                               ? SimulatedInputData.XmlType.Delta
                                               : SimulatedInputData.XmlType.Full);

            return cFullXML.Result?.ToString();
        }

        /// <summary>
        /// Combines the per-input results: the first entry flagged as main becomes the root, and
        /// each non-main result is appended under the root's inputs child, which is created when it
        /// is missing.
        /// </summary>
        internal async Task<XElement> GetXmlAsync(SimulatedInputData.XmlType xmlType)
        {
            XElement xmlMsg = null;
            XElement xmlSID = null;
            if (Switcher.ListOfAllOutSimulatedInputData != null && Switcher.ListOfAllOutSimulatedInputData.Count > 0)
            {
                var Result = await LoopAsyncResult(xmlType); // wait for it
                var MainInputXML = Result.FirstOrDefault(find => find.Item1);
                // With no main entry, nothing is returned, even when other inputs produced
                // changes.
                if (MainInputXML.Item1)
                {
                    xmlMsg = MainInputXML.Item2; // Upper part of XML Inputs Result
                    foreach (var i in Result)
                    {
                        if (!i.Item1)
                        {
                            xmlSID = i.Item2;
                            if (xmlMsg != null && xmlSID != null)
                            {
                                if (xmlMsg.Element("inputs") == null)
                                {
                                    xmlMsg.Add(new XElement("inputs"));
                                }

                                xmlMsg.Element("inputs").Add(xmlSID); // Lower part of XML Inputs Result
                            }
                        }
                    }
                }
            }

            if (xmlMsg != null)
            {
                // Example: a root with no attributes and no children counts as no changes and
                // yields null.
                if (xmlMsg.HasAttributes || xmlMsg.HasElements)
                {
                    return xmlMsg;
                }
            }

            return null; // no changes, so no xml
        }

        /// <summary>
        /// Completes synchronously. Inputs with neither the main flag nor a column are skipped, and
        /// so are DDR columns, whose elements come from _xeSimulatedInputs instead.
        /// </summary>
        public static Task<(bool, XElement)> DoAsyncResult(SimulatedInputData.XmlType xmlType, SimulatedInputData simInpData)
        {
            XElement XmlSID = null;
            if (simInpData.bIsMain || simInpData.TheeColumn != null)
            {
                if (simInpData.TheeColumn == null || simInpData.TheeColumn.Type != ColumnType.DDR)
                {
                    if (simInpData.bIsMain)
                    {
                        XmlSID = simInpData.GetChanges(xmlType, "switcher_update");
                    }
                    else
                    {
                        XmlSID = simInpData.GetChanges(xmlType, "switcher_update");
                    }
                }
            }

            // The result carries the main flag so that GetXmlAsync can tell the root apart; XmlSID
            // stays null for skipped inputs.
            return Task.FromResult((simInpData.bIsMain, XmlSID));
        }

        public static async Task<IEnumerable<(bool, XElement)>> LoopAsyncResult(SimulatedInputData.XmlType xmlType)
        {
            List<Task<(bool, XElement)>> Results;
            // Because DoAsyncResult finishes synchronously, every GetChanges call runs inside this
            // lock, in list order.
            lock (objBuildGetChanges)
            {
                Results = new List<Task<(bool, XElement)>>();
                foreach (SimulatedInputData InpData in Switcher.ListOfAllOutSimulatedInputData)
                {
                   Results.Add(DoAsyncResult(xmlType, InpData));
                }
            }

            // Task.WhenAll returns results in the order the tasks were listed, so the order of
            // ListOfAllOutSimulatedInputData is kept.
            return await Task.WhenAll(Results); // AsyncResult Lock - for accurate order of GetChanges
        }

        /// <summary>
        /// Builds a Full update, places the stored templates in front of the inputs it already
        /// holds, then appends the preview monitor, the scope and the preview windows.
        /// </summary>
        internal string BuildAndGetSwitcherUpdate2()
        {
            XElement xml = GetXmlAsync(SimulatedInputData.XmlType.Full).Result; // xml is output
            if (xml == null)
            {
                return string.Empty;
            }

            // Adding with AddFirst in reverse keeps each list's order; after the three loops the
            // result holds the physical inputs first, then the playbacks, then the DDR simulated
            // inputs, then whatever GetXmlAsync supplied. Elements still parented elsewhere are
            // cloned when added.
            foreach (var x in Enumerable.Reverse(_xeSimulatedInputs))
            {
                xml.Element("inputs").AddFirst(x);
            }

            foreach (var x in Enumerable.Reverse(ListOfFrmBfrPlaybacks.Values))
            {
                xml.Element("inputs").AddFirst(x);
            }

            foreach (var x in Enumerable.Reverse(_xePhysicalInputs))
            {
                xml.Element("inputs").AddFirst(x);
            }

            // ClearXML detaches _xePreviewMonitor from this message again, so the next update can
            // attach the same element instead of a copy.
            xml.Add(_xePreviewMonitor);
            xml.Add(_xeWVFrmVectorScope);
            xml.Add(_xePreviewWindows);
            return xml.ToString();
        }

        /// <summary>
        /// Removes some parts from the xml, which needs to be added to an unified xml. (this is done to shorten the xml)
        /// </summary>
        internal void ClearXML()
        {
            // Also removes the playbacks, which share the physical_input name;
            // ListOfFrmBfrPlaybacks and _xePhysicalInputs still reference the detached elements.
            if (_xePreviewMonitor.Parent != null)
            {
                _xePreviewMonitor.Remove();
            }

            _xeInputs.Elements("physical_input").Remove();
            _xeInputs.Elements("simulated_input").Remove();
        }

        #region Shortcuts
        /// <summary>
        /// Shortcut handlers that bridge to the static batch counter, so a shortcut-driven Begin
        /// must be matched by a shortcut-driven or direct Finish.
        /// </summary>
        private void OnSwitcherBeginChanges(object sender, ShortcutEventArgs e)
        {
            BeginChanges();
        }

        private void OnSwitcherFinishChanges(object sender, ShortcutEventArgs e)
        {
            FinishChanges();
        }
        #endregion

        /// <summary>
        /// After loading, strips matte, crop, tracking, hot_spots and procamp from every playback,
        /// so later messages carry only playback settings; missing children are skipped, so
        /// repeated calls change nothing.
        /// </summary>
        private void CleanUpFrmBfrXml()
        {
            if (Switcher.bFinishedLoading && ListOfFrmBfrPlaybacks != null && ListOfFrmBfrPlaybacks.Count() != 0)
            {
                ListOfFrmBfrPlaybacks.ForEach(FrmBfrXml => {
                        if (FrmBfrXml.Value.Element("matte") != null)
                        {
                            FrmBfrXml.Value.Element("matte").Remove();
                        }

                        if (FrmBfrXml.Value.Element("crop") != null)
                        {
                            FrmBfrXml.Value.Element("crop").Remove();
                        }

                        if (FrmBfrXml.Value.Element("tracking") != null)
                        {
                            FrmBfrXml.Value.Element("tracking").Remove();
                        }

                        if (FrmBfrXml.Value.Element("hot_spots") != null)
                        {
                            FrmBfrXml.Value.Element("hot_spots").Remove();
                        }

                        if (FrmBfrXml.Value.Element("procamp") != null)
                        {
                            FrmBfrXml.Value.Element("procamp").Remove();
                        }
                    });
            }
        }

        /// <summary>
        /// The index must belong to a FrameBuffer column recorded in ListOfFrmBfrPlaybacks; other
        /// indices do nothing. Speed and position are written inside one batch, so the send happens
        /// when the outermost batch closes.
        /// </summary>
        public void SetFrameBufferColumnSpeed(int iCol, double dSpeed, double dPosition)
        {
            CleanUpFrmBfrXml();
            if (ListOfFrmBfrPlaybacks.ContainsKey(iCol))
            {
                BeginChanges();
                ListOfFrmBfrPlaybacks[iCol].Element("playback").SetAttributeValue("speed", dSpeed);
                ListOfFrmBfrPlaybacks[iCol].Element("playback").SetAttributeValue("position", dPosition);
                FinishChanges();
            }
        }
    }

}

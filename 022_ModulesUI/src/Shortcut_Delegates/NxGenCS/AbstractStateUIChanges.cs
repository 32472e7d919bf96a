/*
 * Abstract base that keeps the control surface in step with switcher state. A static map of all
 * switcher source indexes is seeded and then merged by
 * Process_Incoming_Source_Changes_InputChanged. ProcessIncomingSourceChanges filters on surface
 * mode and then, under ProcessOutgoingMsgs.objLock, asks the derived class to refresh stripes
 * before flushing the outgoing message. The camera helpers build AF and AI LED messages from
 * camera or "ptzs_" shortcut state. GetCurrentRate maps the active switcher's DSK transition speed
 * onto a Rate. Derived classes supply the surface-specific updates through the abstract members.
 */
using Components.UI.Switcher;
using Components.UI.Switcher.Models;
using Components.UI.Shortcuts;
using Components.UI.PTZ.Models;
using Components.UI.VideoControls;

using Framework.UI;
using FrameWork.Win32Utilities;

using Components.UI.Controls;
using Ext = Components.UI.Controls.ControlsHelper;
using Switcher = Components.UI.Switcher.Switcher;


using System;
using System.Text;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

using static Modules.UI.Shortcut_Delegates.NxGenCS.ProcessOutgoingMsgs;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public abstract class AbstractStateUIChanges : IStateUIChanges
    {
        public const int dummyColIndex = -13579;
        #region Get and Sets
        public IFlexCS TheFlex { get; set; }
        public Shortcuts TheShortCut => _shortCuts;
        public bool IsInitStateUIChanges { get; set; }
        public static HashSet<string> DDRHasModel { get; set; }
        /// <summary>
        /// The field initializer runs before the constructor body, so every instance reads shortcut
        /// state through the object returned by Shortcuts.GetShortcuts().
        /// </summary>
        private Shortcuts _shortCuts = Shortcuts.GetShortcuts();
        /// <summary>
        /// Static, so the map is shared by every instance. It stays null until the first
        /// InputChanged event arrives.
        /// </summary>
        private static ConcurrentDictionary<eAllSwitcherSources, int> _allMaMesStates;

        public static ConcurrentDictionary<eAllSwitcherSources, int> AllSwitcherSources
        {
            get { return _allMaMesStates; }
            set { _allMaMesStates = value; }
        }
        #endregion Get Sets

        #region Constructor
        public AbstractStateUIChanges(IFlexCS flexCS)
        {
            TheFlex = flexCS;
        }
        #endregion Constructor

        #region Public Methods 
        /// <summary>
        /// The first call builds the map from e.AllStates and keeps only each entry's Value.First.
        /// Later calls merge just the entries in e.SourcesCurrentlyChanged, so sources that are not
        /// reported keep their last known index.
        /// </summary>
        public static void Process_Incoming_Source_Changes_InputChanged(object sender, InputChangedArgs e)
        {
            if (AllSwitcherSources == null)
            {
                AllSwitcherSources = new
                 ConcurrentDictionary<eAllSwitcherSources, int>(e.AllStates.ToDictionary(k => k.Key, v => v.Value.First));
            }
            else
            {
                e.SourcesCurrentlyChanged.ForEach(kv => AllSwitcherSources.AddOrUpdate(kv.Key, kv.Value));
            }
        }

        /// <summary>
        /// Returns null in three cases: no active switcher model, a delegate string that selects no
        /// DSK, or a speed equal to none of the three defaults. The delegate state is read as
        /// "&lt;prefix&gt;_delegate"; for example, prefix "me1" gives "me1_delegate", and a value
        /// of "dsk2" selects DSKs[2]. A null delegate, an empty delegate, or one containing
        /// "background" selects DSKs[0].
        /// </summary>
        public NxGenCS.Rate? GetCurrentRate()
        {
            NxGenCS.Rate? TheRate = null;
            if (TheFlex.GetActiveSwitcherModel(null).Count != 0)
            {
                var activeSwitcher = TheFlex.GetActiveSwitcherModel(null).First();
                // These are the dependency-property default values taken from metadata, not the
                // speeds currently shown by any control.
                double fast = (double)SpeedComboControl.FastSpeedProperty.DefaultMetadata.DefaultValue;
                double medium = (double)SpeedComboControl.MediumSpeedProperty.DefaultMetadata.DefaultValue;
                double slow = (double)SpeedComboControl.SlowSpeedProperty.DefaultMetadata.DefaultValue;
                DskModel dskModel = null;
                var transDelegate = _shortCuts.GetState(activeSwitcher.Item2.ShortcutPrefix + "_delegate") as string;
                if (transDelegate != null)
                {
                    if (string.IsNullOrEmpty(transDelegate) || transDelegate.Contains("background"))
                        dskModel = activeSwitcher.Item2.TheSwitcherPaneData.DSKs[0];
                    else if (transDelegate.EndsWith("1"))
                        dskModel = activeSwitcher.Item2.TheSwitcherPaneData.DSKs[1];
                    else if (transDelegate.EndsWith("2"))
                        dskModel = activeSwitcher.Item2.TheSwitcherPaneData.DSKs[2];
                    else if (transDelegate.EndsWith("3"))
                        dskModel = activeSwitcher.Item2.TheSwitcherPaneData.DSKs[3];
                    else if (transDelegate.EndsWith("4"))
                        dskModel = activeSwitcher.Item2.TheSwitcherPaneData.DSKs[4];
                }
                else
                {
                    dskModel = activeSwitcher.Item2.TheSwitcherPaneData.DSKs[0];
                }
                // TheRate is captured by the lambda, so the method returns whatever the lambda has
                // set once InvokeIfNecessary returns. The comparisons are exact double equality.
                // If two defaults are equal, the later test wins, so Slow overrides Medium and
                // Medium overrides Fast.
                if (dskModel != null)
                NetUtilities.InvokeIfNecessary(() =>
                {
                    if (dskModel.Transition.Speed == fast)
                        TheRate = NxGenCS.Rate.Fast;
                    if (dskModel.Transition.Speed == medium)
                        TheRate = NxGenCS.Rate.Medium;
                    if (dskModel.Transition.Speed == slow)
                        TheRate = NxGenCS.Rate.Slow;
                });
            }
            return TheRate;
        }

        /// <summary>
        /// Nothing happens while the switcher is in its black state or when any of the required
        /// event collections is null. Besides the single modes, only the exact combination
        /// Bank|Shift passes; any other modifier combination is ignored.
        /// </summary>
        public void ProcessIncomingSourceChanges(object sender, InputChangedArgs e)
        {
            if (Switcher.IsBlackState)
                return;
            // its fake event nothing to see here
            if (AllSwitcherSources == null || e == null || e.ActiveColumnSources == null || e.SourcesOnOutputChanged == null)
                return;

            // process only if single modifier or no modifier
            if (TheFlex.SurfaceMode == NxGenCS.SurfaceModes.Default ||
                TheFlex.SurfaceMode == NxGenCS.SurfaceModes.Mem ||
                TheFlex.SurfaceMode == NxGenCS.SurfaceModes.Bank ||
                (TheFlex.SurfaceMode == (NxGenCS.SurfaceModes.Bank | NxGenCS.SurfaceModes.Shift)))

            {
                // The event's changed set is copied, so the entries added below do not alter
                // e.SourcesCurrentlyChanged.
                var dict = new Dictionary<eAllSwitcherSources, int>(e.SourcesCurrentlyChanged);
                // as soon as we switch user we will get of none of the below events hence manually check and send the values fo the same
                if (!Switcher.bLoadedAllSwitcherPresetSpecial)
                {
                    const eAllSwitcherSources me1 = eAllSwitcherSources.ME1PrgIndex;
                    // Each of the four keys is taken from the cached map only when it is missing
                    // from the changed set, so values from the event take precedence.
                    if (!dict.ContainsKey(me1) && AllSwitcherSources.TryGetValue(me1, out var s2))
                    {
                        dict.Add(me1, s2);
                    }

                    const eAllSwitcherSources me1Prv = eAllSwitcherSources.ME1PrvIndex;
                    if (!dict.ContainsKey(me1Prv) && AllSwitcherSources.TryGetValue(me1Prv, out var s3))
                    {
                        dict.Add(me1Prv, s3);
                    }

                    const eAllSwitcherSources dsk1 = eAllSwitcherSources.DSK1;
                    if (!dict.ContainsKey(dsk1) && AllSwitcherSources.TryGetValue(dsk1, out var s6))
                    {
                        dict.Add(dsk1, s6);
                    }

                    const eAllSwitcherSources dsk2 = eAllSwitcherSources.DSK2;
                    if (!dict.ContainsKey(dsk2) && AllSwitcherSources.TryGetValue(dsk2, out var s7))
                    {
                        dict.Add(dsk2, s7);
                    }
                }
                // process incoming messages          
                lock (ProcessOutgoingMsgs.objLock)
                {
                    // clear clean feed leds first
                    var dummyCol = true;
                    UpdateCSByStripe(dummyCol);
                    ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex, false);
                }
            }
        }
        /// <summary>
        /// A zero first flag means there is no FTB node and nothing is done. Otherwise, for
        /// example, a flag of 2 reads "2_ftb_take", and only a bool state is forwarded to
        /// UpdateFTB.
        /// </summary>
        public void CheckStripeFTB(Stripe stripe)
        {
            if (Ext.DeconstructFlags(stripe)[0] != 0)
            {
                var dknodeName = new StringBuilder(Ext.DeconstructFlags(stripe)[0].ToString()).Append("_ftb_take");
                var f = TheShortCut.GetState(dknodeName.ToString());
                if (f is bool st)
                {
                    UpdateFTB(dknodeName.ToString(), st);
                }
            }
        }
        #endregion Public Methods 

        #region Abstract Methods 
        public abstract void GetFollowPreviewSelectedInput(out string selected_source_is, out Column colSelected);
        public abstract void Init();
        public abstract void PostInit();
        public abstract void UpdateCSByStripe(bool BlankOutDskPrgPrvRows = true);
        public abstract void TurnOffSelectSrcMain();
        public abstract void OnFollowPreviewCHanged(bool IsFollowPreview);
        public abstract void SetSelectCamBtnBlink(bool YesBlink);
        public abstract bool GetDDRLoop(out int PresetIndex);
        public abstract void InitStateUIChanges();
        public abstract void UpdateTransitionDelegates(string ReturnedDelegates = "");
        public abstract void SetCameraFocusAndIris(Column col);
        public abstract void ResetHasSentFlexConnected();
        public abstract void OnTalkBackChanged(object o, FeedbackEventArgs fea);
        public abstract void ResetItemsDuringConnection();
        public abstract void UpdateFTB(string shortcutName, bool FTBing);
        #endregion Abstract Methods 

        #region Internal Methods 

        /// <summary>
        /// First requires an MePrv1Column entry and throws InvalidOperationException when there is
        /// none. The previewed column must resolve and its Id must appear in the button mapping for
        /// the current BankMode. If "select_input" holds a non-empty name, the column is updated
        /// only when that name resolves to a different column. An empty or non-string
        /// "select_input" always updates.
        /// </summary>
        internal void SetCameraFocusAndIris(List<ValueTuple<eAllSwitcherSources, eSwitcherSources, int>> dummyPreviewRow)
        {
            var index = dummyPreviewRow.First(prv => prv.Item1 == eAllSwitcherSources.MePrv1Column).Item3;
            var theCol = ColumnList.GetColumnList().GetColumnByColumnIndex(index);
            if (theCol != null && TheFlex.ShrtCutGenerator.SwitcherButtonMappings.TryGetValue(TheFlex.BankMode, out var buttonNames) && buttonNames.IndexOf(theCol.Id) != -1)
            {
                if (_shortCuts.GetState(@"select_input") is string fapState)
                {
                    if (!string.IsNullOrEmpty(fapState))
                    {
                        var fapColumn = ColumnList.GetColumnList().GetColumnByName(fapState);
                        // disable focus and setcameraexposure when in select source is on and previwed value is also changed simultaneously
                        if (fapColumn != null && fapColumn != theCol)
                        {
                            SetCameraFocusAndIris(theCol);
                        }
                    }
                    else
                    {

                        SetCameraFocusAndIris(theCol);
                    }
                }
                else
                {
                    SetCameraFocusAndIris(theCol);
                }
            }
        }

        /// <summary>
        /// With no camera, the AF LED mirrors "ptzs_set_auto_focus". This happens only when
        /// "ptzs_delegate" holds any string, including an empty one, and only when the state is a
        /// bool. With a camera, the LED is lit only for a source column whose camera has AutoFocus
        /// on. Each send builds the message and flushes it under objLock.
        /// </summary>
        internal virtual void SetFlexSurfaceCameraFocus(Camera camera = null)
        {
            if (camera == null)
            {
                if (_shortCuts.GetState("ptzs_delegate") is string)
                {
                    var state = _shortCuts.GetState("ptzs_set_auto_focus");
                    if (state is bool vall)
                    {
                        lock (ProcessOutgoingMsgs.objLock)
                        {
                            ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheFlex,
                                ProcessOutgoingMsgs.MsgType.led,
                                (int)ProcessOutgoingMsgs.SurfaceLComponentIDMap.AF,
                                vall ? 1 : 0);
                            ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex, false);
                        }
                    }

                }
                return;
            }
            // update LEDS not on PTZs
            bool exo = camera.Column.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.source ? camera.AutoFocus : false;
            lock (ProcessOutgoingMsgs.objLock)
            {
                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheFlex,
                    ProcessOutgoingMsgs.MsgType.led,
                    (int)ProcessOutgoingMsgs.SurfaceLComponentIDMap.AF,
                    exo ? 1 : 0);
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex, false);
            }
        }

        /// <summary>
        /// Mirrors SetFlexSurfaceCameraFocus for the AI LED. It uses "ptzs_set_auto_iris" or the
        /// camera's AutoIris in place of the focus state.
        /// </summary>
        internal virtual void SetFlexSurfaceCameraIris(Camera camera = null)
        {
            if (camera == null)
            {
                if (_shortCuts.GetState("ptzs_delegate") is string)
                {
                    var state = _shortCuts.GetState("ptzs_set_auto_iris");
                    if (state is bool vall)
                    {
                        lock (ProcessOutgoingMsgs.objLock)
                        {
                            ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheFlex,
                                ProcessOutgoingMsgs.MsgType.led,
                                (int)ProcessOutgoingMsgs.SurfaceLComponentIDMap.AI,
                                vall ? 1 : 0);
                            ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex, false);
                        }
                    }

                }
                return;
            }
            bool exo = camera.Column.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.source ? camera.AutoIris : false;
            lock (ProcessOutgoingMsgs.objLock)
            {
                ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheFlex,
                    ProcessOutgoingMsgs.MsgType.led,
                    (int)ProcessOutgoingMsgs.SurfaceLComponentIDMap.AI,
                    exo ? 1 : 0);
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheFlex, false);
            }
        }

        /// <summary>
        /// Returns null for a null column, for a column type other than source, ssrc or the raw
        /// value 256, and when the camera list has no more entries than the column's
        /// SwitcherInputNumber. It also returns null when Config.GetCameraIndex gives no index.
        /// </summary>
        internal static Camera GetCameraByColumn(Column col)
        {
            Camera camera = null;
            if (col != null && (col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.source ||
                (int)col.Type == 256 ||
                col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.ssrc) &&
                (Components.UI.PTZ.Models.Config.Singleton.Cameras.Count > col.SwitcherInputNumber))
            {
                var index = Components.UI.PTZ.Models.Config.GetCameraIndex(col);
                camera = index.HasValue ? Components.UI.PTZ.Models.Config.Singleton.Cameras[index.Value] : null;
            }
            else
                camera = null;
            return camera;
        }
        #endregion Internal Methods 

    }
}

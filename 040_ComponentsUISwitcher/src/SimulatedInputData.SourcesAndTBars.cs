/*
 * Gives named and index-based access to the T-bar, effect and source state of one
 * SimulatedInputData. Most reads and writes go to Get/Set helpers keyed by an eElements value
 * (bkgd, dsk1 to dsk4, ftb). Index 1 always means DSK1, while indexes 2 to 4 reach DSK2 to DSK4
 * only when iDSKCount is large enough. iFtbIndex selects the ftb bar, so the same number can mean
 * a DSK or ftb depending on the key count. Many setters come in pairs that differ only by a flag
 * passed to the helper: false for the plain property and true for the Silent one. Source ids
 * resolve to Column objects through Switcher.TheColumnList, and out-of-range indexes fall back to
 * empty, zero or null, some after Switcher.DebuggerBreak.
 */
using Components.UI.Switcher.SimulatedInputNS;

using System;
using System.Globalization;
using System.Linq;

using Framework.UI;
using Components.UI.Controls;
using System.Linq.Expressions;
using System.Drawing.Drawing2D;
using System.Windows.Media.TextFormatting;

namespace Components.UI.Switcher
{
    /// <summary>
    /// A extended/wrapped <see cref="Switcher.SimulatedInput"/> to allow direct access to variables and to keep some metadata.
    /// </summary>
    public partial class SimulatedInputData
    {
        /// <summary>
        /// Reports whether an element's T-bar speed is nonzero, mapping 0 to bkgd, 1 to dsk1 and 5
        /// to ftb. Indexes 2 to 4 mean ftb when they equal iDSKCount + 1 and otherwise the matching
        /// DSK. Any index outside 0 to 5 leaves bRes false, and the speed string returned through
        /// the out parameter is discarded.
        /// </summary>
        public bool GetIfDskAutoingByIndex(int iIndex)
        {
            bool bRes = false;
            string CurrSpeed;
            switch (iIndex)
            {
                case 0:
                    bRes = !(GetTBarSpeed(eElements.bkgd, out CurrSpeed) == 0);
                    break;
                case 1:
                    bRes = !(GetTBarSpeed(eElements.dsk1, out CurrSpeed) == 0);
                    break;
                case 2:
                    // With iDSKCount 1, index 2 equals iDSKCount + 1 and checks ftb. With
                    // iDSKCount 2 it checks dsk2, and index 3 would then be the ftb slot.
                    bRes = !(GetTBarSpeed((iIndex == (iDSKCount + 1)) ? eElements.ftb : eElements.dsk2, out CurrSpeed) == 0);
                    break;
                case 3:
                    bRes = !(GetTBarSpeed((iIndex == (iDSKCount + 1)) ? eElements.ftb : eElements.dsk3, out CurrSpeed) == 0);
                    break;
                case 4:
                    bRes = !(GetTBarSpeed((iIndex == (iDSKCount + 1)) ? eElements.ftb : eElements.dsk4, out CurrSpeed) == 0);
                    break;
                case 5:
                    bRes = !(GetTBarSpeed(eElements.ftb, out CurrSpeed) == 0);
                    break;
            }
            return bRes;
        }

        #region Simple Metadata

        public bool PreLoad
        {
            get { return GetPreLoad(); }
            internal set { SetPreLoad(value); }
        }
        /// <summary>
        /// Setting passes false as the second argument to SetBCKDEffect. BCKDEffectSilent reads the
        /// same value but passes true.
        /// </summary>
        public string BCKDEffect
        {
            get { return GetBCKDEffect(); }
            internal set { SetBCKDEffect(value, false); }
        }
        public string BCKDEffectSilent
        {
            get { return GetBCKDEffect(); }
            internal set { SetBCKDEffect(value, true); }
        }
        /// <summary>
        /// The default effect has its own getter and setter with no flag, separate from the current
        /// BCKDEffect.
        /// </summary>
        public string BCKDDefaultEffect
        {
            get { return GetBCKDDefaultEffect(); }
            internal set { SetBCKDDefaultEffect(value); }
        }

        /// <summary>
        /// Each DSKn effect property addresses its keyer through its eElements value and does not
        /// consult iDSKCount. Unlike the ByIndex methods, these properties reach dsk2 to dsk4
        /// whatever the key count.
        /// </summary>
        public string DSK1Effect
        {
            get { return GetEffectForDSK(eElements.dsk1); }
            internal set { SetEffectForDSK(eElements.dsk1, value); }
        }
        public string DSK2Effect
        {
            get { return GetEffectForDSK(eElements.dsk2); }
            internal set { SetEffectForDSK(eElements.dsk2, value); }
        }
        public string DSK3Effect
        {
            get { return GetEffectForDSK(eElements.dsk3); }
            internal set { SetEffectForDSK(eElements.dsk3, value); }
        }
        public string DSK4Effect
        {
            get { return GetEffectForDSK(eElements.dsk4); }
            internal set { SetEffectForDSK(eElements.dsk4, value); }
        }
        /// <summary>
        /// Routes a write to DSK1Effect through DSK4Effect. Index 1 is always written, and 2 to 4
        /// only when iDSKCount exceeds index minus one. With iDSKCount 2, an index of 3 is dropped
        /// with no signal, and indexes above 4 are ignored the same way. Zero or negative indexes
        /// hit Switcher.DebuggerBreak.
        /// </summary>
        internal void SetDSKEffectByIndex(int iIndex, string source)
        {
            if (iIndex > 0)
            {
                if (iIndex == 1)
                {
                    this.DSK1Effect = source;
                    return;
                }
                if ((iDSKCount > 1) && (iIndex == 2))
                {
                    this.DSK2Effect = source;
                    return;
                }
                if ((iDSKCount > 2) && (iIndex == 3))
                {
                    this.DSK3Effect = source;
                    return;
                }
                if ((iDSKCount > 3) && (iIndex == 4))
                {
                    this.DSK4Effect = source;
                    return;
                }
            }
            else
            {
                Switcher.DebuggerBreak();
            }
        }
        /// <summary>
        /// Read counterpart of SetDSKEffectByIndex, returning string.Empty whenever no effect is
        /// reached. It also breaks for indexes above 4, but an index from 2 to 4 beyond iDSKCount
        /// returns empty quietly.
        /// </summary>
        public string GetDSKEffectByIndex(int iIndex)
        {
            if (iIndex > 0)
            {
                if (iIndex == 1)
                {
                    return this.DSK1Effect;
                }
                if ((iDSKCount > 1) && (iIndex == 2))
                {
                    return this.DSK2Effect;
                }
                if ((iDSKCount > 2) && (iIndex == 3))
                {
                    return this.DSK3Effect;
                }
                if ((iDSKCount > 3) && (iIndex == 4))
                {
                    return this.DSK4Effect;
                }
                if (iIndex > 4)
                {
                    Switcher.DebuggerBreak();
                }
            }
            else
            {
                Switcher.DebuggerBreak();
            }
            return string.Empty;
        }
        #endregion

        /// <summary>
        /// Deprecated, we will use AddID() instead, as we can have multiple IDs.
        /// </summary>
        public string SwitcherXmlId
        {
            // Returns the id only when DynSimInp is an IMASimulatedInput; any other wrapped type
            // yields string.Empty.
            get
            {
                if (!(DynSimInp is IMASimulatedInput mai)) return String.Empty;
                return mai.id;
            }
            set
            {
                // Null or empty values are ignored, so this setter never clears an id.
                if (!String.IsNullOrEmpty(value))
                {
                    if (this.DynSimInp is IMASimulatedInput mai)
                    {
                        // Set this ID now.
                        mai.id = value;
                        return;
                    }
                    else
                    {
                        // When this input cannot hold an id, the value is forwarded to the first
                        // entry of ListOfAllOutSimulatedInputData, but only if that entry has
                        // bIsMain set. Otherwise the value is dropped. First() throws
                        // InvalidOperationException when that list is empty.
                        SimulatedInputData siMainOut = Switcher.ListOfAllOutSimulatedInputData.First();
                        if (siMainOut.bIsMain)
                        {
                            siMainOut.SwitcherXmlId = value;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Appends an id to the wrapped input's id array, or forwards it to the main output the
        /// same way the SwitcherXmlId setter does. Unlike that setter, the guid is not checked for
        /// null or empty before it is passed on.
        /// </summary>
        public void AddID(string guid)
        {
            if (this.DynSimInp is IMASimulatedInput mai)
            {
                // The append sits between BeginChanges(false) and FinishChanges(false); keep that
                // pair balanced around any step added here.
                BeginChanges(false);
                mai.AddToIdArry(guid);
                FinishChanges(false);
            }
            else
            {
                SimulatedInputData siMainOut = Switcher.ListOfAllOutSimulatedInputData.First();
                if (siMainOut.bIsMain)
                {
                    siMainOut.AddID(guid);
                }
            }
        }

        #region Source A-D

        /// <summary>
        /// For (bkgd or KEY) the input source to be used.
        /// </summary>
        public string SourceASource
        {
            // Setting passes false to SetSourceASource, and SourceASourceSilent passes true.
            // SourceCSource and SourceDSource take no such flag.
            get { return GetSourceASource(); }
            internal set { SetSourceASource(value, false); }
        }
        /// <summary>
        /// For (bkgd or KEY) the input source to be used silently.
        /// </summary>
        internal string SourceASourceSilent
        {
            set { SetSourceASource(value, true); }
        }
        public string SourceASwitcherID
        {
            get
            {
                // Maps the stored internal module id to the Id of its column in
                // Switcher.TheColumnList. A blank source, or an id with no matching column, gives
                // string.Empty. The source is fetched twice, once for the check and once for the
                // lookup.
                if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(GetSourceASource()))
                {
                    var column = (Switcher.TheColumnList.GetColumnByInternalSwitcherModuleId(GetSourceASource()));
                    if (column == null) return string.Empty;
                    return column.Id;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Looks the column up directly, without the blank check SourceASwitcherID performs. A
        /// blank source goes straight to GetColumnByInternalSwitcherModuleId, and a null result is
        /// passed back to the caller.
        /// </summary>
        public Column SourceAColumn()
        {
            return Switcher.TheColumnList.GetColumnByInternalSwitcherModuleId(this.SourceASource);
        }
        /// <summary>
        /// For (bkgd or KEY) the input source to be used.
        /// </summary>
        public string SourceBSource
        {
            // Source B follows the same pattern as source A, with a Silent setter that passes true
            // instead of false.
            get { return GetSourceBSource(); }
            internal set { SetSourceBSource(value, false); }
        }
        /// <summary>
        /// For (bkgd or KEY) the input source to be used silently.
        /// </summary>
        internal string SourceBSourceSilent
        {
            set { SetSourceBSource(value, true); }
        }
        public string SourceBSwitcherID
        {
            get
            {
                // Same resolution as SourceASwitcherID, applied to source B.
                if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(GetSourceBSource()))
                {
                    var column = (Switcher.TheColumnList.GetColumnByInternalSwitcherModuleId(GetSourceBSource()));
                    if (column == null) return string.Empty;
                    return column.Id;
                }
                return string.Empty;
            }
        }
        public Column SourceBColumn()
        {
            return Switcher.TheColumnList.GetColumnByInternalSwitcherModuleId(this.SourceBSource);
        }
        /// <summary>
        /// For (bkgd or KEY) the input source to be used.
        /// </summary>
        public string SourceCSource
        {
            // Source C's setter has no silent flag and no Silent counterpart.
            get { return GetSourceCSource(); }
            internal set { SetSourceCSource(value); }
        }
        public string SourceCSwitcherID
        {
            get
            {
                // Same resolution as SourceASwitcherID, applied to source C.
                if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(GetSourceCSource()))
                {
                    var column = (Switcher.TheColumnList.GetColumnByInternalSwitcherModuleId(GetSourceCSource()));
                    if (column == null) return string.Empty;
                    return column.Id;
                }
                return string.Empty;
            }
        }
        public Column SourceCColumn()
        {
            return Switcher.TheColumnList.GetColumnByInternalSwitcherModuleId(this.SourceCSource);
        }
        /// <summary>
        /// For (bkgd or KEY) the input source to be used.
        /// </summary>
        public string SourceDSource
        {
            // Source D, like C, writes through a single unflagged setter.
            get { return GetSourceDSource(); }
            internal set { SetSourceDSource(value); }
        }
        public string SourceDSwitcherID
        {
            get
            {
                // Same resolution as SourceASwitcherID, applied to source D.
                if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(GetSourceDSource()))
                {
                    var column = (Switcher.TheColumnList.GetColumnByInternalSwitcherModuleId(GetSourceDSource()));
                    if (column == null) return string.Empty;
                    return column.Id;
                }
                return string.Empty;
            }
        }
        public Column SourceDColumn()
        {
            return Switcher.TheColumnList.GetColumnByInternalSwitcherModuleId(this.SourceDSource);
        }
        #endregion

        /// <summary>
        /// Each DSKnSource property addresses its keyer directly without checking iDSKCount. The
        /// matching DSKnSourceColumn resolves the stored id through the column list and may return
        /// null.
        /// </summary>
        public string DSK1Source
        {
            get { return GetSourceForDSK(eElements.dsk1); }
            internal set { SetSourceForDSK(eElements.dsk1, value); }
        }
        public Column DSK1SourceColumn()
        {
            return Switcher.TheColumnList.GetColumnByInternalSwitcherModuleId(this.DSK1Source);
        }
        public string DSK2Source
        {
            get { return GetSourceForDSK(eElements.dsk2); }
            internal set { SetSourceForDSK(eElements.dsk2, value); }
        }
        public Column DSK2SourceColumn()
        {
            return Switcher.TheColumnList.GetColumnByInternalSwitcherModuleId(this.DSK2Source);
        }
        public string DSK3Source
        {
            get { return GetSourceForDSK(eElements.dsk3); }
            internal set { SetSourceForDSK(eElements.dsk3, value); }
        }
        public Column DSK3SourceColumn()
        {
            return Switcher.TheColumnList.GetColumnByInternalSwitcherModuleId(this.DSK3Source);
        }
        public string DSK4Source
        {
            get { return GetSourceForDSK(eElements.dsk4); }
            internal set { SetSourceForDSK(eElements.dsk4, value); }
        }
        public Column DSK4SourceColumn()
        {
            return Switcher.TheColumnList.GetColumnByInternalSwitcherModuleId(this.DSK4Source);
        }

        /// <summary>
        /// Returns the column of DSK 1 to 4 with the usual iDSKCount gating. Index 0, indexes above
        /// 4 and keyers beyond iDSKCount all give null without a debugger break.
        /// </summary>
        public Column GetDskColumnByIndex(int DskIndex)
        {
            if (DskIndex == 1)
            {
                return DSK1SourceColumn();
            }
            else if (iDSKCount > 1 && DskIndex == 2)
            {
                return DSK2SourceColumn();
            }
            else if (iDSKCount > 2 && DskIndex == 3)
            {
                return DSK3SourceColumn();
            }
            else if (iDSKCount > 3 && DskIndex == 4)
            {
                return DSK4SourceColumn();
            }
            return null;
        }

        /// <summary>
        /// Writes a source id to DSK1Source through DSK4Source by index. Indexes above 4, or beyond
        /// iDSKCount, are dropped quietly.
        /// </summary>
        internal void SetDSKSourceByIndex(int iIndex, string source)
        {
            // A null, empty or whitespace source is discarded before the index is examined. It
            // never reaches a DSK and never triggers DebuggerBreak, even for index zero.
            if(ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(source))
            {
                if (iIndex > 0)
                {
                    if (iIndex == 1)
                    {
                        this.DSK1Source = source;
                        return;
                    }
                    if ((this.iDSKCount > 1) && (iIndex == 2))
                    {
                        this.DSK2Source = source;
                        return;
                    }
                    if ((this.iDSKCount > 2) && (iIndex == 3))
                    {
                        this.DSK3Source = source;
                        return;
                    }
                    if ((this.iDSKCount > 3) && (iIndex == 4))
                    {
                        this.DSK4Source = source;
                        return;
                    }
                }
                else
                {
                    Switcher.DebuggerBreak();
                }
            }
        }
        /// <summary>
        /// Reads by index with the same gating. A zero or negative index breaks into the debugger,
        /// and every unmatched case, including indexes above 4, returns string.Empty.
        /// </summary>
        public string GetDSKSourceByIndex(int iIndex)
        {
            if (iIndex <= 0)
            {
                Switcher.DebuggerBreak();
            }
            else
            {
                if (iIndex == 1)
                {
                    return this.DSK1Source;
                }
                if ((this.iDSKCount > 1) && (iIndex == 2))
                {
                    return this.DSK2Source;
                }
                if ((this.iDSKCount > 2) && (iIndex == 3))
                {
                    return this.DSK3Source;
                }
                if ((this.iDSKCount > 3) && (iIndex == 4))
                {
                    return this.DSK4Source;
                }
            }
            return string.Empty;
        }
        
        #region TBarPosition / TBarPosition related properties

        /// <summary>
        /// Numeric, nullable view of the bkgd T-bar position. Setting passes the number with an
        /// empty string and false for sendToLiveSet. BKGDTBarPositionStr does the reverse, passing
        /// a null number with the string, so SetTBarPosition receives one form at a time.
        /// </summary>
        public double? BKGDTBarPositionDbl
        {
            get
            {
                string tbarPosition;
                return GetTBarPosition(eElements.bkgd, out tbarPosition);
            }
            internal set
            {
                SetTBarPosition(
                    eElements.bkgd,
                    tbarposition: value, 
                    string.Empty, 
                    sendToLiveSet: false);
            }
        }
        /// <summary>
        /// Returns the string GetTBarPosition hands back through its out parameter and discards the
        /// numeric result.
        /// </summary>
        public string BKGDTBarPositionStr
        {
            get
            {
                string tbarPositionString;
                GetTBarPosition(eElements.bkgd, out tbarPositionString);
                return tbarPositionString;
            }
            internal set
            {
                SetTBarPosition(
                    eElements.bkgd,
                    tbarposition: null,
                    value, 
                    sendToLiveSet: false);
            }
        }
        public double BKGD_Z_TBarPositionDbl
        {
            get
            {
                return Convert.ToDouble(BKGDTBarPositionStr.Split(',')[0], CultureInfo.InvariantCulture);
            }
        }
        /// <summary>
        /// Second field, or 0 when the string has fewer than two fields: "0.5,0.25" gives 0.25 and
        /// "0.5" gives 0. The string is fetched and split again on each access.
        /// </summary>
        public double BKGD_X_TBarPositionDbl
        {
            get
            {
                if (BKGDTBarPositionStr.Split(',').Count() > 1)
                {
                    return Convert.ToDouble(BKGDTBarPositionStr.Split(',')[1], CultureInfo.InvariantCulture);
                }
                    
                return 0;
            }
        }
        /// <summary>
        /// Third field, or 0 when fewer than three exist. For "0.5,0.25,0.75" this is 0.75, and for
        /// "0.5,0.25" it is 0.
        /// </summary>
        public double BKGD_Y_TBarPositionDbl
        {
            get
            {
                if (BKGDTBarPositionStr.Split(',').Count() > 2)
                {
                    return Convert.ToDouble(BKGDTBarPositionStr.Split(',')[2], CultureInfo.InvariantCulture);
                }
                return 0;
            }
        }
        /// <summary>
        /// The Silent variants pass true for sendToLiveSet where the plain setters pass false; the
        /// rest of the call is identical.
        /// </summary>
        internal double? BKGDTBarPositionDblSilent
        {
            set
            {
                SetTBarPosition(
                    eElements.bkgd,
                    tbarposition: value,
                    string.Empty,
                    sendToLiveSet: true);
            }
        }
        internal string BKGDTBarPositionStrSilent
        {
            set
            {
                SetTBarPosition(
                    eElements.bkgd,
                    tbarposition: null,
                    value, 
                    sendToLiveSet: true);
            }
        }

        /// <summary>
        /// DSK and ftb positions are plain doubles, not nullable, and each getter discards the out
        /// string. Writes pass sendToLiveSet false here and true in the matching Silent property.
        /// </summary>
        public double DSK1TBarPosition
        {
            get
            {
                string tbarPosition;
                return GetTBarPosition(eElements.dsk1, out tbarPosition);
            }
            internal set
            {
                SetTBarPosition(
                    eElements.dsk1,
                    tbarposition: value,
                    string.Empty,
                    sendToLiveSet: false);
            }
        }
        internal double DSK1TBarPositionSilent
        {
            set
            {
                SetTBarPosition(
                    eElements.dsk1,
                    tbarposition: value, 
                    string.Empty,
                    sendToLiveSet: true);
            }
        }
        public double DSK2TBarPosition
        {
            get
            {
                string tbarPosition;
                return GetTBarPosition(eElements.dsk2, out tbarPosition);
            }
            internal set
            {
                SetTBarPosition(
                    eElements.dsk2,
                    tbarposition: value,
                    string.Empty,
                    sendToLiveSet: false);
            }
        }
        internal double DSK2TBarPositionSilent
        {
            set
            {
                SetTBarPosition(
                    eElements.dsk2,
                    tbarposition: value,
                    string.Empty,
                    sendToLiveSet: true);
            }
        }
        public double DSK3TBarPosition
        {
            get
            {
                string tbarPosition;
                return GetTBarPosition(eElements.dsk3, out tbarPosition);
            }
            internal set
            {
                SetTBarPosition(
                    eElements.dsk3,
                    tbarposition: value,
                    string.Empty,
                    sendToLiveSet: false);
            }
        }
        internal double DSK3TBarPositionSilent
        {
            set
            {
                SetTBarPosition(
                    eElements.dsk3,
                    tbarposition: value,
                    string.Empty,
                    sendToLiveSet: true);
            }
        }
        public double DSK4TBarPosition
        {
            get
            {
                string tbarPosition;
                return GetTBarPosition(eElements.dsk4, out tbarPosition);
            }
            internal set
            {
                SetTBarPosition(
                    eElements.dsk4,
                    tbarposition: value,
                    string.Empty,
                    sendToLiveSet: false);
            }
        }
        internal double DSK4TBarPositionSilent
        {
            set
            {
                SetTBarPosition(
                    eElements.dsk4,
                    tbarposition: value,
                    string.Empty,
                    sendToLiveSet: true);
            }
        }
        /// <summary>
        /// The ftb position property; the ByIndex methods below reach it only through iFtbIndex.
        /// </summary>
        public double FTBTBarPosition
        {
            get
            {
                string tbarPosition;
                return GetTBarPosition(eElements.ftb, out tbarPosition);
            }
            internal set
            {
                SetTBarPosition(
                    eElements.ftb,
                    tbarposition: value,
                    string.Empty,
                    sendToLiveSet: false);
            }
        }
        internal double FTBTBarPositionSilent
        {
            set
            {
                SetTBarPosition(
                    eElements.ftb,
                    tbarposition: value,
                    string.Empty,
                    sendToLiveSet: true);
            }
        }

        /// <summary>
        /// Index 0 returns the bkgd position through .Value, which throws InvalidOperationException
        /// when that position is null. The ftb test runs after the DSK tests: with iDSKCount 1 and
        /// iFtbIndex 2, index 2 fails the dsk2 test and returns the ftb position.
        /// </summary>
        public double GetDSKTBarPositionByIndex(int iIndex)
        {

            if (iIndex < 0)
            {
                Switcher.DebuggerBreak();
            }
            else
            {
                if (iIndex == 0)
                {
                    return BKGDTBarPositionDbl.Value;
                }
                if (iIndex == 1)
                {
                    return this.DSK1TBarPosition;
                }
                if ((iDSKCount > 1) && (iIndex == 2))
                {
                    return this.DSK2TBarPosition;
                }
                if ((iDSKCount > 2) && (iIndex == 3))
                {
                    return this.DSK3TBarPosition;
                }
                if ((iDSKCount > 3) && (iIndex == 4))
                {
                    return this.DSK4TBarPosition;
                }
                if (iFtbIndex == iIndex)
                {
                    return FTBTBarPosition;
                }
                // Only indexes above 5 break here. An unmatched index from 1 to 5 falls through to
                // 0 silently, as does a negative index after its break.
                if (iIndex > 5)
                {
                    Switcher.DebuggerBreak();
                }
            }
            return 0;
        }
        /// <summary>
        /// Unlike the getter, index 0 is rejected with DebuggerBreak, so the bkgd position cannot
        /// be set here. IsSilent selects the Silent property, which passes true for sendToLiveSet.
        /// DSK and ftb routing matches the getter, including ftb winning for an index beyond
        /// iDSKCount that equals iFtbIndex.
        /// </summary>
        internal void SetDSKTBarPositionByIndex(int iIndex, double value, bool IsSilent = false)
        {
            if (iIndex <= 0)
            {
                Switcher.DebuggerBreak();
            }
            else
            {
                if (iIndex == 1)
                {
                    if (IsSilent)
                    {
                        this.DSK1TBarPositionSilent = value;
                    }
                    else
                    {
                        this.DSK1TBarPosition = value;
                    }
                }
                else if ((iDSKCount > 1) && (iIndex == 2))
                {
                    if (IsSilent)
                    {
                        this.DSK2TBarPositionSilent = value;
                    }
                    else
                    {
                        this.DSK2TBarPosition = value;
                    }
                }
                else if ((iDSKCount > 2) && (iIndex == 3))
                {
                    if (IsSilent)
                    {
                        this.DSK3TBarPositionSilent = value;
                    }
                    else
                    {
                        this.DSK3TBarPosition = value;
                    }
                }
                else if ((iDSKCount > 3) && (iIndex == 4))
                {
                    if (IsSilent)
                    {
                        this.DSK4TBarPositionSilent = value;
                    }
                    else
                    {
                        this.DSK4TBarPosition = value;
                    }
                }
                else if (iFtbIndex == iIndex)
                {
                    if (IsSilent)
                    {
                        this.FTBTBarPositionSilent = value;
                    }
                    else
                    {
                        this.FTBTBarPosition = value;
                    }

                }
                else if (iIndex > 5)
                {
                    Switcher.DebuggerBreak();
                }
            }
        }

        /// <summary>
        /// Writes a DSK barrier by index through the DSKnTBarBarrier setters. A zero or negative
        /// index breaks without returning, and the switch then matches no case. There is no bkgd or
        /// ftb case, and indexes 2 to 4 beyond iDSKCount are ignored.
        /// </summary>
        internal void SetDSKTBarBarrierByIndex(int iIndex, double value)
        {
            if (iIndex <= 0)
            {
                Switcher.DebuggerBreak();
            }
            switch (iIndex)
            {
                case 1:
                    DSK1TBarBarrier = value; break;
                case 2:
                    if (iDSKCount > 1)
                    {
                        DSK2TBarBarrier = value;
                    }
                    break;
                case 3:
                    if (iDSKCount > 2)
                    {
                        DSK3TBarBarrier = value;
                    }
                    break;
                case 4:
                    if (iDSKCount > 3)
                    {
                        DSK4TBarBarrier = value;
                    }
                    break;
            }

        }
        /// <summary>
        /// Returns the DSK barrier for indexes 1 to 4 within iDSKCount, and null for every other
        /// index, including one that has just hit DebuggerBreak.
        /// </summary>
        public double? GetDSKTBarBarrierByIndex(int iIndex)
        {

            if (iIndex <= 0)
            {
                Switcher.DebuggerBreak();
            }
            else
            {
                switch (iIndex)
                {
                    case 1:
                        return DSK1TBarBarrier;
                    case 2:
                        if (this.iDSKCount > 1)
                        {
                            return DSK2TBarBarrier;
                        }
                        break;
                    case 3:
                        if (this.iDSKCount > 2)
                        {
                            return DSK3TBarBarrier;
                        }
                        break;
                    case 4:
                        if (this.iDSKCount > 3)
                        {
                            return DSK4TBarBarrier;
                        }
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Caps the requested value by the speed before storing it as the DSK smoothness. A null,
        /// NaN or infinite speed is ignored, and the value passes through unchanged. Otherwise the
        /// smaller of the value and the absolute speed wins: value 0.8 with speed -0.5 stores 0.5,
        /// and value 0.3 with speed 2 stores 0.3. The result is true in every case, even when the
        /// index matches no keyer.
        /// </summary>
        public bool SetDskTBarSmooth(int index, double value, double? speed = default)
        {
            double endOfDuration = value;
            var speedCheck = speed != null && !(double.IsInfinity(speed.Value) || double.IsNaN(speed.Value));
            if (speedCheck) //  If speed is available and operational, 
            {
                endOfDuration = Math.Min(Math.Abs(speed.Value), endOfDuration); //  Use the lower of position value or
                                                                                //  speed value to determine end of duration.
            }
            this.SetDSKTBarSmoothByIndex(index, endOfDuration);
            return true;
        }
        /// <summary>
        /// Same index routing as SetDSKTBarBarrierByIndex, but it writes the DSKnTBarSmooth
        /// properties. A non-positive index breaks and then matches no case.
        /// </summary>
        internal void SetDSKTBarSmoothByIndex(int iIndex, double value)
        {
            if (iIndex <= 0)
            {
                Switcher.DebuggerBreak();
            }
            switch (iIndex)
            {
                case 1:
                    DSK1TBarSmooth = value; break;
                case 2:
                    if (iDSKCount > 1)
                    {
                        DSK2TBarSmooth = value;
                    }
                    break;
                case 3:
                    if (iDSKCount > 2)
                    {
                        DSK3TBarSmooth = value;
                    }
                    break;
                case 4:
                    if (iDSKCount > 3)
                    {
                        DSK4TBarSmooth = value;
                    }
                    break;
            }

        }
        /// <summary>
        /// Returns the DSK smoothness for indexes 1 to 4 within iDSKCount, otherwise null.
        /// </summary>
        public double? GetDSKTBarSmoothByIndex(int iIndex)
        {
            if (iIndex <= 0)
            {
                Switcher.DebuggerBreak();
            }
            else
            {
                switch (iIndex)
                {
                    case 1:
                        return DSK1TBarSmooth;
                    case 2:
                        if (this.iDSKCount > 1)
                        {
                            return DSK2TBarSmooth;
                        }
                        break;
                    case 3:
                        if (this.iDSKCount > 2)
                        {
                            return DSK3TBarSmooth;
                        }
                        break;
                    case 4:
                        if (this.iDSKCount > 3)
                        {
                            return DSK4TBarSmooth;
                        }
                        break;
                }

            }
            return null;
        }

        #endregion

        #region TBarSpeed / TBarSpeed related properties
        /// <summary>
        /// Writes "0.0" straight onto DynSimInp.tbar.speed instead of going through SetTBarSpeed.
        /// It does so only once Switcher.bLoadedAllSwitcherPreset is set; before that the call does
        /// nothing.
        /// </summary>
        public void BKGDTBarSpeedRst()
        {
            if (Switcher.bLoadedAllSwitcherPreset)
            {
                this.DynSimInp.tbar.speed = "0.0";
            }
        }
        /// <summary>
        /// Nullable numeric bkgd speed, using the same number-or-string split as the position
        /// properties. The plain setter passes sendToLiveSet false and the Silent variant passes
        /// true.
        /// </summary>
        public double? BKGDTBarSpeedDbl
        {
            get
            {
                string tbarSpeed;
                return GetTBarSpeed(eElements.bkgd, out tbarSpeed);
            }
            internal set
            {
                SetTBarSpeed(
                    eElements.bkgd,
                    value,
                    string.Empty, 
                    sendToLiveSet: false);
            }
        }
        internal double? BKGDTBarSpeedDblSilent
        {
            set
            {
                SetTBarSpeed(
                    eElements.bkgd,
                    speed: value,
                    string.Empty, 
                    sendToLiveSet: true);
            }
        }
        /// <summary>
        /// String form taken from GetTBarSpeed's out parameter. Setting it passes a null speed, so
        /// only the string reaches SetTBarSpeed.
        /// </summary>
        public string BKGDTBarSpeedStr
        {
            get
            {
                string tbarSpeedString;
                GetTBarSpeed(eElements.bkgd, out tbarSpeedString);
                return tbarSpeedString;
            }
            internal set
            {
                SetTBarSpeed(
                    eElements.bkgd,
                    speed: null,
                    value,
                    sendToLiveSet: false);
            }
        }
        internal string BKGDTBarSpeedStrSilent
        {
            set
            {
                SetTBarSpeed(
                    eElements.bkgd,
                    speed: null,
                    value,
                    sendToLiveSet: true);
            }
        }
        /// <summary>
        /// DSK and ftb speeds are non-nullable doubles. A plain write passes sendToLiveSet false,
        /// and the Silent variant passes true.
        /// </summary>
        public double DSK1TBarSpeed
        {
            get
            {
                string tbarSpeed;
                return GetTBarSpeed(eElements.dsk1, out tbarSpeed);
            }
            internal set
            {
                SetTBarSpeed(
                    eElements.dsk1,
                    speed: value,
                    string.Empty,
                    sendToLiveSet: false);
            }
        }
        internal double DSK1TBarSpeedSilent
        {
            set
            {
                SetTBarSpeed(
                    eElements.dsk1,
                    speed: value,
                    string.Empty,
                    sendToLiveSet: true);
            }
        }
        public double DSK2TBarSpeed
        {
            get
            {
                string tbarSpeed;
                return GetTBarSpeed(eElements.dsk2, out tbarSpeed);
            }
            internal set
            {
                SetTBarSpeed(
                    eElements.dsk2,
                    speed: value,
                    string.Empty,
                    sendToLiveSet: false);
            }
        }
        internal double DSK2TBarSpeedSilent
        {
            set
            {
                SetTBarSpeed(
                    eElements.dsk2,
                    speed: value,
                    string.Empty,
                    sendToLiveSet: true);
            }
        }
        public double DSK3TBarSpeed
        {
            get
            {
                string tbarSpeed;
                return GetTBarSpeed(eElements.dsk3, out tbarSpeed);
            }
            internal set
            {
                SetTBarSpeed(
                    eElements.dsk3,
                    speed: value,
                    string.Empty,
                    sendToLiveSet: false);
            }
        }
        internal double DSK3TBarSpeedSilent
        {
            set
            {
                SetTBarSpeed(
                    eElements.dsk3,
                    speed: value,
                    string.Empty,
                    sendToLiveSet: true);
            }
        }
        public double DSK4TBarSpeed
        {
            get
            {
                string tbarSpeed;
                return GetTBarSpeed(eElements.dsk4, out tbarSpeed);
            }
            internal set
            {
                SetTBarSpeed(
                    eElements.dsk4,
                    speed: value,
                    string.Empty,
                    sendToLiveSet: false);
            }
        }
        internal double DSK4TBarSpeedSilent
        {
            set
            {
                SetTBarSpeed(
                    eElements.dsk4,
                    speed: value,
                    string.Empty,
                    sendToLiveSet: true);
            }
        }
        /// <summary>
        /// The ftb speed property; index-based access reaches it only when the index equals
        /// iFtbIndex.
        /// </summary>
        public double FTBTBarSpeed
        {
            get
            {
                string tbarSpeed;
                return GetTBarSpeed(eElements.ftb, out tbarSpeed);
            }
            internal set
            {
                SetTBarSpeed(
                    eElements.ftb,
                    speed: value,
                    string.Empty,
                    sendToLiveSet: false);
            }
        }
        internal double FTBTBarSpeedSilent
        {
            set
            {
                SetTBarSpeed(
                    eElements.ftb,
                    speed: value,
                    string.Empty,
                    sendToLiveSet: true);
            }
        }
        /// <summary>
        /// Reads DSK or ftb speed by index; index 0 breaks, so the bkgd speed is not reachable
        /// here. When every check fails, an index greater than iDSKCount breaks before 0 is
        /// returned. With iDSKCount 2 and iFtbIndex 3, index 4 matches nothing, exceeds 2 and
        /// breaks.
        /// </summary>
        public double GetDSKSpeedByIndex(int iIndex)
        {
            if (iIndex <= 0)
            {
                Switcher.DebuggerBreak();
            }
            else
            {
                if (iIndex == 1)
                {
                    return DSK1TBarSpeed;
                }
                if ((iDSKCount > 1) && (iIndex == 2))
                {
                    return DSK2TBarSpeed;
                }
                if ((iDSKCount > 2) && (iIndex == 3))
                {
                    return DSK3TBarSpeed;
                }
                if ((iDSKCount > 3) && (iIndex == 4))
                {
                    return DSK4TBarSpeed;
                }
                if (iFtbIndex == iIndex)
                {
                    return FTBTBarSpeed;
                }
                if (iIndex > iDSKCount)
                {
                    Switcher.DebuggerBreak();
                }
            }
            return 0;
        }
        /// <summary>
        /// Writes speed by index with the same routing as SetDSKTBarPositionByIndex. An unmatched
        /// positive index is dropped without any DebuggerBreak, and IsSilent again selects the
        /// Silent property.
        /// </summary>
        internal void SetDSKTBarSpeedByIndex(int iIndex, double value, bool IsSilent = false)
        {
            if (iIndex <= 0)
            {
                Switcher.DebuggerBreak();
            }
            else
            {
                if (iIndex == 1)
                {
                    if (IsSilent)
                    {
                        DSK1TBarSpeedSilent = value;
                    }
                    else
                    {
                        DSK1TBarSpeed = value;
                    }
                }
                else if ((iDSKCount > 1) && (iIndex == 2))
                {
                    if (IsSilent)
                    {
                        DSK2TBarSpeedSilent = value;
                    }
                    else
                    {
                        DSK2TBarSpeed = value;
                    }
                }
                else if ((iDSKCount > 2) && (iIndex == 3))
                {
                    if (IsSilent)
                    {
                        DSK3TBarSpeedSilent = value;
                    }
                    else
                    {
                        DSK3TBarSpeed = value;
                    }
                }
                else if ((iDSKCount > 3) && (iIndex == 4))
                {
                    if (IsSilent)
                    {
                        DSK4TBarSpeedSilent = value;
                    }
                    else
                    {
                        DSK4TBarSpeed = value;
                    }
                }
                else if (iFtbIndex == iIndex)
                {
                    if (IsSilent)
                    {
                        FTBTBarSpeedSilent = value;
                    }
                    else
                    {
                        FTBTBarSpeed = value;
                    }
                }
            }
        }

        /// <summary>
        /// Every reset is silent, passing sendToLiveSet true. Keyer indexes 2 to 4 are reset only
        /// when that many keyers exist, and the fade-to-black bar is reset at iFtbIndex.
        /// </summary>
        internal void SetDskTBarSpeedRstByIndex(int Index)
        {
            // A zero or negative index matches no branch, so nothing is reset and no debugger
            // break happens.
            if (Index == 1)
            {
                SetTBarSpeed(eElements.dsk1, speed: 0, string.Empty, true);
            }
            else if ((iDSKCount > 1) && (Index == 2))
            {
                SetTBarSpeed(eElements.dsk2, speed: 0, string.Empty, true);
            }
            else if ((iDSKCount > 2) && (Index == 3))
            {
                SetTBarSpeed(eElements.dsk3, speed: 0, string.Empty, true);
            }
            else if ((iDSKCount > 3) && (Index == 4))
            {
                SetTBarSpeed(eElements.dsk4, speed: 0, string.Empty, true);
            }
            else if (iFtbIndex == Index)
            {
                SetTBarSpeed(eElements.ftb, speed: 0, string.Empty, true);
            }
        }

        /// <summary>
        /// For DSK indexes 1 to 4 only, sets the animation speed to 1000 and then the smoothness to
        /// -1 through the ByIndex helpers. The ftb index and other values are ignored, and
        /// iDSKCount is not checked here.
        /// </summary>
        internal void ResetDskAutomationSmoothnessAndSpeedByIndex(int Index)
        {
            if (Index > 0 && Index < 5)
            {
                SetDSKAnimPosSpeedByIndex(Index, 1000);
                SetDSKAnimPosSmoothnessByIndex(Index, -1);
            }            
        }

        /// <summary>
        /// Applies the same 1000 speed and -1 smoothness reset to sources A to D, addressed as
        /// indexes 1 to 4. Anything outside that range is ignored.
        /// </summary>
        internal void ResetSourceABCDAutomationSmoothnessAndSpeedByIndex(int Index)
        {
            if (Index > 0 && Index < 5)
            {
                SetSourceABCDAnimPosSpeedByIndex(Index, 1000);
                SetSourceABCDAnimPosSmoothnessByIndex(Index, -1);
            }
        }
        #endregion

        #region TBarReverse related properties
        /// <summary>
        /// Reverse flag of the bkgd T-bar, read and written through eElements.bkgd with no silent
        /// flag.
        /// </summary>
        public bool BKGDTBarReverse
        {
            get { return GetTBarReverse(eElements.bkgd); }
            internal set { SetTBarReverse(eElements.bkgd, value); }
        }
        #endregion

        #region TBarBarrier related properties


        /// <summary>
        /// Text form of the bkgd barrier: the getter keeps only the out string of GetTBarBarrier,
        /// and the setter hands the string unchanged to SetTBarBarrier.
        /// </summary>
        public string BKGDTBarBarrierStr
        {
            get
            {
                string tbarBarrierString;
                GetTBarBarrier(eElements.bkgd, out tbarBarrierString);
                return tbarBarrierString;
            }
            internal set
            {
                SetTBarBarrier(eElements.bkgd, value);
            }
        }

        /// <summary>
        /// Reads go through GetTBarBarrier with the element, but writes go through
        /// SetDskTBarBarrier with the keyer number 1 to 4, so the read and write paths are
        /// separate.
        /// </summary>
        public double DSK1TBarBarrier
        {
            get
            {
                string tbarBarrier;
                return GetTBarBarrier(eElements.dsk1, out tbarBarrier);
            }
            internal set
            {
                SetDskTBarBarrier(1, value);
            }
        }
        public double DSK2TBarBarrier
        {
            get
            {
                string tbarBarrier;
                return GetTBarBarrier(eElements.dsk2, out tbarBarrier);
            }
            internal set
            {
                SetDskTBarBarrier(2, value);
            }
        }
        public double DSK3TBarBarrier
        {
            get
            {
                string tbarBarrier;
                return GetTBarBarrier(eElements.dsk3, out tbarBarrier);
            }
            internal set
            {
                SetDskTBarBarrier(3, value);
            }
        }
        public double DSK4TBarBarrier
        {
            get
            {
                string tbarBarrier;
                return GetTBarBarrier(eElements.dsk4, out tbarBarrier);
            }
            internal set
            {
                SetDskTBarBarrier(4, value);
            }
        }
        #endregion

        #region TBarSmooth related properties
        /// <summary>
        /// Smoothness is read with GetTBarSmooth by element and written by calling SetDskTBarSmooth
        /// with the keyer number.
        /// </summary>
        public double DSK1TBarSmooth
        {
            get
            {
                string tbarSmooth;
                return GetTBarSmooth(eElements.dsk1, out tbarSmooth);
            }
            internal set
            {
                SetDskTBarSmooth(1, value);
            }
        }
        public double DSK2TBarSmooth
        {
            get
            {
                string tbarSmooth;
                return GetTBarSmooth(eElements.dsk2, out tbarSmooth);
            }
            internal set
            {
                SetDskTBarSmooth(2, value);
            }
        }
        public double DSK3TBarSmooth
        {
            get
            {
                string tbarSmooth;
                return GetTBarSmooth(eElements.dsk3, out tbarSmooth);
            }
            internal set
            {
                SetDskTBarSmooth(3, value);
            }
        }
        public double DSK4TBarSmooth
        {
            get
            {
                string tbarSmooth;
                return GetTBarSmooth(eElements.dsk4, out tbarSmooth);
            }
            internal set
            {
                SetDskTBarSmooth(4, value);
            }
        }
        /// <summary>
        /// A short value read per element through GetTBarUpdateWithTransition and written by keyer
        /// number through SetDskTBarUpdateWithTransition.
        /// </summary>
        public short DSK1TBarUpdateWithTransition
        {
            get
            {
                return GetTBarUpdateWithTransition(eElements.dsk1);
            }
            internal set
            {
                SetDskTBarUpdateWithTransition(1, value);
            }
        }
        public short DSK2TBarUpdateWithTransition
        {
            get
            {
                return GetTBarUpdateWithTransition(eElements.dsk2);
            }
            internal set
            {
                SetDskTBarUpdateWithTransition(2, value);
            }
        }
        public short DSK3TBarUpdateWithTransition
        {
            get
            {
                return GetTBarUpdateWithTransition(eElements.dsk3);
            }
            internal set
            {
                SetDskTBarUpdateWithTransition(3, value);
            }
        }
        public short DSK4TBarUpdateWithTransition
        {
            get
            {
                return GetTBarUpdateWithTransition(eElements.dsk4);
            }
            internal set
            {
                SetDskTBarUpdateWithTransition(4, value);
            }
        }
        /// <summary>
        /// Text form of the bkgd smoothness: the getter keeps only the out string, and the setter
        /// passes the string straight to SetTBarSmooth.
        /// </summary>
        public string BKGDTBarSmoothStr
        {
            get
            {
                string tbarSmooth;
                GetTBarSmooth(eElements.bkgd, out tbarSmooth);
                return tbarSmooth;
            }
            internal set
            {
                SetTBarSmooth(eElements.bkgd, value);
            }
        }
        #endregion
    }
}

using Components.UI.Controls.Utilities;
using System.Collections.Generic;

namespace Components.UI.Switcher
{
    /// <summary>
    /// Names each field of the simulated input data that can be reported as changed. This file uses
    /// it only as the dictionary key in the change event args.
    /// </summary>
    public enum eSimInpDataChanged
    {
        sourceA_source, sourceB_source, sourceC_source, sourceD_source,
        fgkeyer1_source, fgkeyer2_source, fgkeyer3_source, fgkeyer4_source,
        fgkeyer1_effect, fgkeyer2_effect, fgkeyer3_effect, fgkeyer4_effect, bkgd_effect,
        FTBAutoDirn, FTBBarrier, FTBRate, FTBSmooth,
        BKGDTBarAutoDirn, BKGDTBarBarrier, BKGDTBarPosition, BKGDTBarRate, BKGDTBarSmoothStr, BKGDTBarSpeed, BKGDTBarSwapAtEnd, bkgDefaultEffect, 
        FGKEY1TBarAutoDirn, FGKEY1TBarBarrier, FGKEY1TBarPosition, FGKEY1TBarRate, FGKEY1TBarSmooth, FGKEY1TBarSpeed, FGKEY1TBarSwapAtEnd, fgkeyer1DefaultEffect,
        FGKEY2TBarAutoDirn, FGKEY2TBarBarrier, FGKEY2TBarPosition, FGKEY2TBarRate, FGKEY2TBarSmooth, FGKEY2TBarSpeed, FGKEY2TBarSwapAtEnd, fgkeyer2DefaultEffect,
        FGKEY3TBarAutoDirn, FGKEY3TBarBarrier, FGKEY3TBarPosition, FGKEY3TBarRate, FGKEY3TBarSmooth, FGKEY3TBarSpeed, FGKEY3TBarSwapAtEnd, fgkeyer3DefaultEffect,
        FGKEY4TBarAutoDirn, FGKEY4TBarBarrier, FGKEY4TBarPosition, FGKEY4TBarRate, FGKEY4TBarSmooth, FGKEY4TBarSpeed, FGKEY4TBarSwapAtEnd, fgkeyer4DefaultEffect,
        FGKEY1Positioning, FGKEY2Positioning, FGKEY3Positioning, FGKEY4Positioning,
        SourceASource, SourceBSource, SourceCSource, SourceDSource, Dsk1Source, Dsk2Source, Dsk3Source, Dsk4Source,
        BkgdTBarPos, Dsk1TBarPos, Dsk2TBarPos, Dsk3TBarPos, Dsk4TBarPos, FtbTBarPos,
        BkgdTBarSpd, Dsk1TBarSpd, Dsk2TBarSpd, Dsk3TBarSpd, Dsk4TBarSpd, FtbTBarSpd,
        Dsk1UpdateWithTransition, Dsk2UpdateWithTransition, Dsk3UpdateWithTransition, Dsk4UpdateWithTransition,
        // A DDR's field offset (027 reads which player is active from it).
        FieldOffsetRound
    }

    /// <summary>
    /// The constructor copies both dictionaries, so later changes by the caller do not affect the
    /// event.
    /// </summary>
    public class SimulatedInputDataChangedEventArgs : System.EventArgs
    {
        public readonly Dictionary<eSimInpDataChanged, IValueWrapper> DataChanged;
        public readonly Dictionary<eSimInpDataChanged, IValueWrapper> PreviousData;

        public SimulatedInputDataChangedEventArgs(Dictionary<eSimInpDataChanged, IValueWrapper> dataChanged, Dictionary<eSimInpDataChanged, IValueWrapper> previousData)
        {
            this.DataChanged = new Dictionary<eSimInpDataChanged, IValueWrapper>(dataChanged);
                this.PreviousData = new Dictionary<eSimInpDataChanged, IValueWrapper>(previousData);
        }
    }
}

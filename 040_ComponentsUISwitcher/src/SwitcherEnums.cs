// Written from its callers: the switcher's keyer, source, pane and stripe enums (Components.UI.Switcher).
using System;

namespace Components.UI.Switcher
{
    /// <summary>
    /// The keyers of every layer, in blocks of six: background, four DSKs, fade to black. Main
    /// starts at 0, V1 at 6 ... V8 at 48 and Previz at 54 (Switcher.VirtualInputSetup reads the
    /// blocks by position); None comes last.
    /// </summary>
    public enum eDSK
    {
        Bkgd, Dsk1, Dsk2, Dsk3, Dsk4, FTB,
        V1_Bkgd, V1_Dsk1, V1_Dsk2, V1_Dsk3, V1_Dsk4, V1_FTB,
        V2_Bkgd, V2_Dsk1, V2_Dsk2, V2_Dsk3, V2_Dsk4, V2_FTB,
        V3_Bkgd, V3_Dsk1, V3_Dsk2, V3_Dsk3, V3_Dsk4, V3_FTB,
        V4_Bkgd, V4_Dsk1, V4_Dsk2, V4_Dsk3, V4_Dsk4, V4_FTB,
        V5_Bkgd, V5_Dsk1, V5_Dsk2, V5_Dsk3, V5_Dsk4, V5_FTB,
        V6_Bkgd, V6_Dsk1, V6_Dsk2, V6_Dsk3, V6_Dsk4, V6_FTB,
        V7_Bkgd, V7_Dsk1, V7_Dsk2, V7_Dsk3, V7_Dsk4, V7_FTB,
        V8_Bkgd, V8_Dsk1, V8_Dsk2, V8_Dsk3, V8_Dsk4, V8_FTB,
        Previz_Bkgd, Previz_Dsk1, Previz_Dsk2, Previz_Dsk3, Previz_Dsk4, Previz_FTB,
        None,
    }

    /// <summary>
    /// Every row whose source the tally follows. The first seven (None, program, preview and the
    /// main keyers) are not layer rows; then come the layers in groups of eight (inputs A-D, keyers
    /// 1-4), which ProcessSourceChanges maps by position onto eSwitcherSources; then the preview
    /// rows and the network outputs.
    /// </summary>
    public enum eAllSwitcherSources
    {
        None, Main, Preview, Dsk1, Dsk2, Dsk3, Dsk4,
        V1_InputA, V1_InputB, V1_InputC, V1_InputD, V1_Dsk1, V1_Dsk2, V1_Dsk3, V1_Dsk4,
        V2_InputA, V2_InputB, V2_InputC, V2_InputD, V2_Dsk1, V2_Dsk2, V2_Dsk3, V2_Dsk4,
        V3_InputA, V3_InputB, V3_InputC, V3_InputD, V3_Dsk1, V3_Dsk2, V3_Dsk3, V3_Dsk4,
        V4_InputA, V4_InputB, V4_InputC, V4_InputD, V4_Dsk1, V4_Dsk2, V4_Dsk3, V4_Dsk4,
        V5_InputA, V5_InputB, V5_InputC, V5_InputD, V5_Dsk1, V5_Dsk2, V5_Dsk3, V5_Dsk4,
        V6_InputA, V6_InputB, V6_InputC, V6_InputD, V6_Dsk1, V6_Dsk2, V6_Dsk3, V6_Dsk4,
        V7_InputA, V7_InputB, V7_InputC, V7_InputD, V7_Dsk1, V7_Dsk2, V7_Dsk3, V7_Dsk4,
        V8_InputA, V8_InputB, V8_InputC, V8_InputD, V8_Dsk1, V8_Dsk2, V8_Dsk3, V8_Dsk4,
        PREVIZ_InputA, PREVIZ_InputB, PREVIZ_InputC, PREVIZ_InputD, PREVIZ_Dsk1, PREVIZ_Dsk2, PREVIZ_Dsk3, PREVIZ_Dsk4,
        Prev_InputA, Prev_InputB, Prev_InputC, Prev_InputD, Prev_Dsk1, Prev_Dsk2, Prev_Dsk3, Prev_Dsk4,
        MEPrev_InputA, MEPrev_InputB, MEPrev_InputC, MEPrev_InputD, MEPrev_Dsk1, MEPrev_Dsk2, MEPrev_Dsk3, MEPrev_Dsk4,
        NetInpOutOnPrg1, NetInpOutOnPrg2, NetInpOutOnPrg3, NetInpOutOnPrg4, NetInpOutOnPrg5, NetInpOutOnPrg6,
        NetInpOutOnPrg7, NetInpOutOnPrg8, NetInpOutOnPrg9, NetInpOutOnPrg10, NetInpOutOnPrg11, NetInpOutOnPrg12,
    }

    /// <summary>A layer's own rows: the slot numbers 0-7 follow the layer groups of eAllSwitcherSources.</summary>
    public enum eSwitcherSources
    {
        InputA, InputB, InputC, InputD, DSK1, DSK2, DSK3, DSK4,
        Main, Preview,
    }

    /// <summary>On-air state of a source; a source can be on program and preview at once.</summary>
    [Flags]
    public enum SourceActive
    {
        NotActive = 0,
        ActiveOnMain = 1,
        ActiveOnPreview = 2,
        NotActiveKeyOFF = 4,
        NotActiveKeyON = 8,
        Inactive = NotActive,
    }

    /// <summary>The pane kinds the host creates.</summary>
    public enum eSwitcherPaneType
    {
        SwitcherMain,
        SwitcherVI,
        PreViz,
    }

    /// <summary>The simulated inputs (Switcher.AllSimulatedInputData keys); names are the layers' upper-cased prefixes.</summary>
    public enum eSimInpDataType
    {
        Main, PREVIEW, PREVIZ, ME_PREVIEW, ME_FOLLOW, WEB_FOLLOW,
        V1, V2, V3, V4, V5, V6, V7, V8,
        DDR1, DDR2, DDR3, DDR4,
    }

    /// <summary>State of a keyer in the "Ross" take mode, where a take also takes keyers off or ignores them.</summary>
    public enum RossMode
    {
        NotInRossMode,
        InRossMode,
        InRossMode_NormalOnOutput,
        InRossMode_IsNormalTakingOff,
        InRossMode_WillBeTakenOff,
        InRossMode_WillBeIgnored,
    }

    /// <summary>The switcher buses.</summary>
    public enum Rows
    {
        NONE,
        PREVIEW,
        PROGRAM,
        FX,
        Output,
    }

    /// <summary>
    /// The switcher's source rows A to D, as the button rows' 0-based index (row A is the first
    /// row of buttons).
    /// </summary>
    public enum SwticherModuleIdRow
    {
        A = 0,
        B = 1,
        C = 2,
        D = 3,
    }

    /// <summary>
    /// The stripes (rows) of a control surface; a surface can show several at once, so the values
    /// are bits. The names are the lower-case layer names (Enum.TryParse of a layer prefix); the
    /// keyers of the M/Es (DSK1ME1..8) and the surface's special rows (Sp1..8) follow. Built once
    /// here for 040 and 022's control-surface delegates (which name it from this namespace).
    /// </summary>
    [Flags]
    public enum Stripe : long
    {
        None = 0,
        main = 1L << 0,
        previz = 1L << 1,
        v1 = 1L << 2, v2 = 1L << 3, v3 = 1L << 4, v4 = 1L << 5, v5 = 1L << 6, v6 = 1L << 7, v7 = 1L << 8, v8 = 1L << 9,
        me1 = 1L << 10, me2 = 1L << 11, me3 = 1L << 12, me4 = 1L << 13, me5 = 1L << 14, me6 = 1L << 15, me7 = 1L << 16, me8 = 1L << 17,
        DSK1ME1 = 1L << 18, DSK1ME2 = 1L << 19, DSK1ME3 = 1L << 20, DSK1ME4 = 1L << 21, DSK1ME5 = 1L << 22, DSK1ME6 = 1L << 23, DSK1ME7 = 1L << 24, DSK1ME8 = 1L << 25,
        Sp1 = 1L << 26, Sp2 = 1L << 27, Sp3 = 1L << 28, Sp4 = 1L << 29, Sp5 = 1L << 30, Sp6 = 1L << 31, Sp7 = 1L << 32, Sp8 = 1L << 33,
    }
}

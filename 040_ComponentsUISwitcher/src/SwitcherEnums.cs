// The switcher's keyer, source, pane and stripe enums (Components.UI.Switcher).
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
        V1_InputA, V1_InputB, V1_InputC, V1_InputD, me1Key1, V1_Dsk2, me1Key3, me1Key4,
        V2_InputA, V2_InputB, V2_InputC, V2_InputD, me2Key1, V2_Dsk2, V2_Dsk3, me2Key4,
        V3_InputA, V3_InputB, V3_InputC, V3_InputD, me3Key1, me3Key2, me3Key3, me3Key4,
        V4_InputA, V4_InputB, V4_InputC, V4_InputD, V4_Dsk1, V4_Dsk2, me4Key3, me4Key4,
        V5_InputA, V5_InputB, V5_InputC, V5_InputD, V5_Dsk1, me5Key2, V5_Dsk3, V5_Dsk4,
        V6_InputA, V6_InputB, V6_InputC, V6_InputD, V6_Dsk1, V6_Dsk2, me6Key3, me6Key4,
        V7_InputA, V7_InputB, V7_InputC, V7_InputD, V7_Dsk1, me7Key2, me7Key3, V7_Dsk4,
        V8_InputA, V8_InputB, V8_InputC, V8_InputD, me8Key1, V8_Dsk2, me8Key3, V8_Dsk4,
        PREVIZ_InputA, PREVIZ_InputB, PREVIZ_InputC, PREVIZ_InputD, PREVIZ_Dsk1, PREVIZ_Dsk2, PREVIZ_Dsk3, PREVIZ_Dsk4,
        Prev_InputA, Prev_InputB, Prev_InputC, Prev_InputD, Prev_Dsk1, Prev_Dsk2, Prev_Dsk3, Prev_Dsk4,
        MEPrev_InputA, MEPrev_InputB, MEPrev_InputC, MEPrev_InputD, MEPrev_Dsk1, MEPrev_Dsk2, MEPrev_Dsk3, MEPrev_Dsk4,
        NetInpOutOnPrg1, NetInpOutOnPrg2, NetInpOutOnPrg3, NetInpOutOnPrg4, NetInpOutOnPrg5, NetInpOutOnPrg6,
        NetInpOutOnPrg7, NetInpOutOnPrg8, NetInpOutOnPrg9, NetInpOutOnPrg10, NetInpOutOnPrg11, NetInpOutOnPrg12,
        // The control-surface delegates' and the tally's (022) names of the rows above: main program
        // and preview, the main keyers, the first two network outputs (the auxes) and each M/E's keyers
        // (placed as Stripe's names are, so that ToString gives the row name V1_Dsk1...).
        none = None,
        PROGRAM = Main, PrgOnPrg = Main, ME1PrgIndex = Main, HasChanged = Main,
        PREVIEW = Preview, PrvOnPrv = Preview, ME1PrvIndex = Preview, MePrv1Column = Preview, unclutteredpreviewsource = Preview, AuxOutput_2 = Preview,
        dsk1 = Dsk1, dsk2 = Dsk2, dsk3 = Dsk3, dsk4 = Dsk4, DSK1 = Dsk1, DSK2 = Dsk2,
        AUX1 = NetInpOutOnPrg1, AUX2 = NetInpOutOnPrg2,
        V1_Dsk1 = me1Key1, me1Key2 = V1_Dsk2, V1_Dsk3 = me1Key3, V1_Dsk4 = me1Key4,
        V2_Dsk1 = me2Key1, me2Key2 = V2_Dsk2, me2Key3 = V2_Dsk3, V2_Dsk4 = me2Key4,
        V3_Dsk1 = me3Key1, V3_Dsk2 = me3Key2, V3_Dsk3 = me3Key3, V3_Dsk4 = me3Key4,
        me4Key1 = V4_Dsk1, me4Key2 = V4_Dsk2, V4_Dsk3 = me4Key3, V4_Dsk4 = me4Key4,
        me5Key1 = V5_Dsk1, V5_Dsk2 = me5Key2, me5Key3 = V5_Dsk3, me5Key4 = V5_Dsk4,
        me6Key1 = V6_Dsk1, me6Key2 = V6_Dsk2, V6_Dsk3 = me6Key3, V6_Dsk4 = me6Key4,
        me7Key1 = V7_Dsk1, V7_Dsk2 = me7Key2, V7_Dsk3 = me7Key3, me7Key4 = V7_Dsk4,
        V8_Dsk1 = me8Key1, me8Key2 = V8_Dsk2, V8_Dsk3 = me8Key3, me8Key4 = V8_Dsk4,
        // Rows of 022's tally that no engine state reports (ProcessSourceChanges fills none of
        // them): the M/E keyers on preview, the M/E program and preview rows A-H, the keyer
        // presets, cut and DDR keys and the multiviewer inputs.
        me1Key1Prev = NetInpOutOnPrg12 + 1, me1Key2Prev, me1Key3Prev, me1Key4Prev,
        me2Key1Prev, me2Key2Prev, me2Key3Prev, me2Key4Prev,
        me3Key1Prev, me3Key2Prev, me3Key3Prev, me3Key4Prev,
        me4Key1Prev, me4Key2Prev, me4Key3Prev, me4Key4Prev,
        me5Key1Prev, me5Key2Prev, me5Key3Prev, me5Key4Prev,
        me6Key1Prev, me6Key2Prev, me6Key3Prev, me6Key4Prev,
        me7Key1Prev, me7Key2Prev, me7Key3Prev, me7Key4Prev,
        me8Key1Prev, me8Key2Prev, me8Key3Prev, me8Key4Prev,
        mePrgA, mePrgB, mePrgC, mePrgD, mePrgE, mePrgF, mePrgG, mePrgH,
        mePrvA, mePrvB, mePrvC, mePrvD, mePrvE, mePrvF, mePrvG, mePrvH,
        kfp1psA, kfp2psA, kfp3psA, kfp4psA, kfp1psB, kfp2psB, kfp3psB, kfp4psB,
        key1Cut, key2Cut, key3Cut, key4Cut, key1DDR, key2DDR, key3DDR, key4DDR,
        inputMV1, inputMV2,
    }

    /// <summary>A layer's own rows: the slot numbers 0-7 follow the layer groups of eAllSwitcherSources.</summary>
    public enum eSwitcherSources
    {
        InputA, InputB, InputC, InputD, DSK1, DSK2, DSK3, DSK4,
        Main, Preview,
        // The control-surface delegates' (022) names: the program row (A, C) and the preview row
        // (B, D) of a layer, its keyer lines, and the main program and preview.
        MixEffect1_Source = InputA, main = InputA, MixEffect1_PreviewSource = InputB, cam = InputB,
        MixEffect2_Source = InputC, select_cam = InputC, MixEffect2_PreviewSource = InputD, talkback = InputD,
        Dsk1_Key1Line = DSK1, Dsk2_Key2Line = DSK2, Dsk3_Key3Line = DSK3, Dsk4_Key4Line = DSK4,
        key1 = DSK1, key2 = DSK2, key3 = DSK3, key4 = DSK4,
        SuperSource_Source = Main, program = Main, SuperSource_PreviewSource = Preview, preview = Preview,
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
        // The tally's and the timecode outputs' (022) names: on air (program), preview, both, and a
        // keyer's on (clip A) and off (clip B) states.
        None = NotActive,
        Output = ActiveOnMain, Main = ActiveOnMain, PGM = ActiveOnMain, ACTIVE = ActiveOnMain,
        Preview = ActiveOnPreview, PVW = ActiveOnPreview,
        PGM_PVW = ActiveOnMain | ActiveOnPreview,
        ClipAKey = NotActiveKeyON, ClipBKey = NotActiveKeyOFF,
    }

    /// <summary>The pane kinds the host creates.</summary>
    public enum eSwitcherPaneType
    {
        SwitcherMain,
        SwitcherVI,
        PreViz,
        // 022's name of the main pane.
        Main = SwitcherMain,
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

    /// <summary>
    /// The switcher buses. 022's output panel names the button rows in order: the program row
    /// first, the preview row second; the program-clean output and the M/E and web-follow
    /// pseudo buses have rows of their own.
    /// </summary>
    public enum Rows
    {
        NONE,
        PREVIEW,
        PROGRAM,
        FX,
        Output,
        ProgramClean,
        Row8,
        Program = PROGRAM,
        Prg = PROGRAM,
        Row1 = PROGRAM,
        First = PROGRAM,
        Preview = PREVIEW,
        Second = PREVIEW,
        Clean = ProgramClean,
        Row9 = ProgramClean,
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
    /// are bits. The numbers are the control-surface delegates' (022): the M/Es (the virtual inputs
    /// v1..v8) are 1 to 128, previz 256 and main 512, so every M/E bit sits below main (the main
    /// keyer). The names are the lower-case layer names, which the shortcut names start with
    /// ("v1_dsk1_take") and which 040 matches against eAllSwitcherSources' row names; the
    /// surfaces' own names for the same rows follow as aliases. Utility, none, Replay and the
    /// keyer-layer stripes A to D and their groups are stripes of their own.
    /// </summary>
    [Flags]
    public enum Stripe : long
    {
        None = 0,
        // A row's several names are placed (which one holds the number, which names it) so that
        // ToString, whose lookup picks one of a value's names by position, gives the layer name
        // (v1, previz, main). The same holds for eAllSwitcherSources' rows.
        Stripe1 = 1L << 0, v2 = 1L << 1, Me3 = 1L << 2, StripeMe4 = 1L << 3, M5 = 1L << 4, V6Stripe = 1L << 5, StripeMe7 = 1L << 6, Sp8 = 1L << 7,
        LED_Wall = 1L << 8,
        MAIN = 1L << 9,
        Utility = 1L << 10,
        none = 1L << 11,
        Replay = 1L << 12,
        A = 1L << 13, B = 1L << 14, C = 1L << 15, D = 1L << 16, FadeToBlack = 1L << 17, ABCD812 = 1L << 18,
        AB = A | B, ABC = A | B | C, ABCD = A | B | C | D,
        st_NONE_IR_STRIPE = None,
        // The single panel's (NxGenCS) names: the main keyer row and each M/E's first keyer row.
        DSK1 = main, MainKeyer = main, NxSp = main, BLACK = previz, Previz = previz,
        DSK1ME1 = v1, DSK1ME2 = v2, DSK1ME3 = v3, DSK1ME4 = v4, DSK1ME5 = v5, DSK1ME6 = v6, DSK1ME7 = v7, DSK1ME8 = v8,
        Sp1 = v1, Sp2 = v2, Sp3 = v3, Sp4 = v4, Sp5 = v5, Sp6 = v6, Sp7 = v7, v8 = Sp8,
        // The dual panel's (FlexDual) names: its rows, multi-pad, utility row and state names.
        Bkgd = main, main = MAIN, Main = main, StripePreview = main, Stripe10 = main,
        Prev = previz, PVW = previz, previz = LED_Wall, StripePreviz = previz, Stripe9 = previz,
        me1 = v1, me2 = v2, me3 = v3, me4 = v4, me5 = v5, me6 = v6, me7 = v7, me8 = v8,
        Me1 = v1, Me2 = v2, v3 = Me3, Me4 = v4, Me5 = v5, Me6 = v6, Me7 = v7, Me8 = v8,
        M1 = v1, M2 = v2, M3 = v3, M4 = v4, v5 = M5, M6 = v6, M7 = v7, M8 = v8,
        StripeMe1 = v1, StripeMe2 = v2, StripeMe3 = v3, v4 = StripeMe4, StripeMe5 = v5, StripeMe6 = v6, v7 = StripeMe7, StripeMe8 = v8,
        V1Stripe = v1, V2Stripe = v2, V3Stripe = v3, V4Stripe = v4, V5Stripe = v5, v6 = V6Stripe, V7Stripe = v7, V8Stripe = v8,
        v1 = Stripe1, Stripe2 = v2, Stripe3 = v3, Stripe4 = v4, Stripe5 = v5, Stripe6 = v6, Stripe7 = v7, Stripe8 = v8,
    }
}

// The switcher's column, layer and t-bar kinds (the part's Interfaces.Constants namespace).
namespace Components.UI.Switcher.Interfaces.Constants
{
    /// <summary>
    /// Kind of a switcher column. ColumnList maps the engine's input types onto it; HardwareInput
    /// is 0 (Column tests the raw value) and Count stands for "any type" in the lookups.
    /// Source and VideoSource are the names the PTZ part asks for (cameras and network sources).
    /// </summary>
    public enum ColumnType
    {
        HardwareInput = 0,
        Network,
        PhysicalDdr,
        RawDdr,
        DDR,
        VirtualInput,
        ProgrammableVirtualInput,
        FrameBuffer,
        Previews,
        Audio,
        Graphics,
        ExternalSource,
        HardwareInputDevice,
        INPUT,
        Color,
        Other,
        Empty,
        Matte,
        Count,
        Source = HardwareInput,
        VideoSource = Network,
        // The names the DDR (027) and the recorder (061) give: SDI inputs are the hardware inputs,
        // the system DDRs and a DDR's own column the DDR kind, M/E columns the virtual inputs (the
        // re-entrant mixes), overlay columns the frame buffers. The grab menus' image stores,
        // graphics stores and M/E frame buffers are kinds that none of the engine's input types
        // (ColumnList's map) gives, so they have no columns.
        SDI = HardwareInput,
        SystemDDR = DDR,
        DDRColumn = DDR,
        ME = VirtualInput,
        MEColumn = VirtualInput,
        Overlay = FrameBuffer,
        ImageStore = Count + 1,
        GfxStore,
        ME_FrameBuffer,
        // The names the ISO monitors (010) give: cameras and inputs are the hardware inputs, Ddr
        // the DDRs, External the external sources, 3G and IP inputs the network inputs, and an IRO
        // node the hardware input whose camera the PTZ set-up configures. User DDRs, MS 10000
        // series inputs and menu sources are kinds that none of the engine's input types gives, so
        // they have no columns.
        Camera = HardwareInput,
        IroNode = HardwareInput,
        Input = HardwareInput,
        Ddr = DDR,
        External = ExternalSource,
        Type_3G = Network,
        IpInput = Network,
        User_DDR = ME_FrameBuffer + 1,
        MS_10000_Series,
        Menus,
        // The names the switcher module (022) gives, by what its code does with the columns:
        // hardware inputs (the input blocks and banks, the cameras with their PTZ presets and
        // speeds, the key lists), network inputs (the NDI PTZ and air-panel cameras, the DVE and
        // background lists), the M/Es (the virtual inputs: the M/E blocks and counts, the columns
        // a switcher pane takes in, the compositions, the PiPs v1..v8), the previz (the
        // programmable virtual input), frame buffers, DDRs (the media players and their colours;
        // a PST is the raw DDR behind one), the previews, black, the audio and external inputs.
        None = HardwareInput,
        Inp = HardwareInput, MAIN_BLOCK = HardwareInput, HW = HardwareInput, source = HardwareInput, LiveInput = HardwareInput, SDI_INPUT = HardwareInput,
        CAMERA = HardwareInput, PTZ = HardwareInput, PresetTC = HardwareInput, Playout = HardwareInput,
        fullChainedLiveMix = HardwareInput, Program = HardwareInput, COL_TYPE_SWITCHERKEYER = HardwareInput,
        ssrc = Network, PtzF1 = Network, AirPanelToCam = Network, HOST_CAMERA = Network, CMS = Network, PresetTZ = Network,
        Preview = Network, NetInput = Network, Netinput = Network, COL_TYPE_SWITCHERDVE = Network, Background = Network, MEClean = Network, IsoInput = Network,
        Me = VirtualInput, NxMe = VirtualInput, MES = VirtualInput, Mes = VirtualInput, MEEffect = VirtualInput, program_input = VirtualInput,
        SWITCHERDIRECT = VirtualInput, COL_TYPE_SWITCHERLAYERS = VirtualInput, MixFrame = VirtualInput, Switcher = VirtualInput,
        MiniPreviewOutput = VirtualInput, Media = VirtualInput, PIP = VirtualInput, MixEffects = VirtualInput, MixEffect = VirtualInput,
        CG = VirtualInput, component = VirtualInput, Aux = VirtualInput, PlaceHolder = VirtualInput, Video = VirtualInput, MixedEffects = VirtualInput,
        preview_input = ProgrammableVirtualInput, SuperSource = ProgrammableVirtualInput, MultichromakeyLayer = ProgrammableVirtualInput,
        Programmable_Input = ProgrammableVirtualInput, Keyer = ProgrammableVirtualInput,
        Bfr = FrameBuffer, BFR = FrameBuffer, BufferMediaPlayer = FrameBuffer, COL_TYPE_SWITCHERLIST = FrameBuffer, FB = FrameBuffer,
        memory = FrameBuffer, Buffer = FrameBuffer, VideoBuffer = FrameBuffer, StillStore = FrameBuffer,
        DSK = DDR, PreviewOutput = DDR, Recorder = DDR, frameBuffer = DDR, StandardInput = DDR, DdrColor = DDR, VTR = DDR, VideoStores = DDR,
        OldVDR = PhysicalDdr, PST = RawDdr, PVW = Previews, Blk = Other, PGM = Other, AudioChannel = Audio,
        Dsk = ExternalSource, ExternalInput = ExternalSource,
        // Kinds of 022 that none of the engine's input types gives, so no column has them.
        Logo_Transition = Menus + 1,
        PixelInput,
        Output,
        OUTPUT = Output,
        Effects,
        GPI,
        Internal,
        Recall,
        StoreAndRecall,
        SwitcherOperation,
    }

    /// <summary>Which switcher input list a column's input number belongs to.</summary>
    public enum SwitcherType
    {
        Physical,
        Simulated,
        Dsk,
        // The names the ISO monitors (010) give a column's switcher: Main the physical inputs,
        // MixEffect the simulated (M/E) ones; Modular and Compact are the product builds its input
        // configuration window tells apart (no column has them).
        Main = Physical,
        MixEffect = Simulated,
        Modular,
        Compact,
        // An outside switcher whose tally the product follows (022's tally columns).
        TalliedProTarga,
    }

    /// <summary>What the effects row (FX/MIX) of a pane configures.</summary>
    public enum SwitcherConfigurationMode
    {
        None,
        Background,
        Dsk,
        Keyer,
        DualKeyer,
        LiveSet,
        // A multiview of the inputs, and every input configured on its own (022's panes allow
        // this mode).
        Multiview,
        PerInput,
        // Modes 022's control surfaces test for: the transition menu, the internal keyer fill,
        // the M/E preview and the X and ME2 fader modes.
        TransMenu,
        InternalDskFill,
        M_E_Preview,
        X,
        ME2,
        // 022's names: the mix (background) effects, the live set's zoom and the multiview.
        Mix = Background,
        ZOOM = LiveSet,
        MV = Multiview,
    }

    /// <summary>Direction of a t-bar as reported by the engine.</summary>
    public enum TBarDirection
    {
        NOT_SET,
        AT_TOP,
        AT_BOTTOM,
        GOING_UP,
        GOING_DOWN,
        HELD_IN_MIDDLE,
    }

    /// <summary>The switcher pane layouts the host can show.</summary>
    public enum SwitcherViewType
    {
        Main,
        Simple,
        ME,
        LiveSet,
        HLC100,
        // No view, and the control surface's first and second expanded views (022's TCS panel);
        // MixEffect is 022's name of ME.
        None,
        EX,
        EX2,
        MixEffect = ME,
    }

    /// <summary>
    /// The t-bars of one layer in order: background, four keyers, fade to black. Dsk1Bkgd is the
    /// start of the block (ProcessSourceChanges adds a keyer's position within its layer to it).
    /// </summary>
    public enum eTBarType
    {
        BKGD = 0,
        DSK1,
        DSK2,
        DSK3,
        DSK4,
        FTB,
        Dsk1Bkgd = BKGD,
    }
}

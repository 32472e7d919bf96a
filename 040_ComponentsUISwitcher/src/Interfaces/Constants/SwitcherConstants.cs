// Written from its callers: the switcher's column, layer and t-bar kinds (the part's Interfaces.Constants namespace).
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
        // the DDRs, External the external sources, 3G and IP inputs the network inputs. User DDRs,
        // IRO camera nodes, MS 10000 series inputs and menu sources are kinds that none of the
        // engine's input types gives, so they have no columns.
        Camera = HardwareInput,
        Input = HardwareInput,
        Ddr = DDR,
        External = ExternalSource,
        Type_3G = Network,
        IpInput = Network,
        User_DDR = ME_FrameBuffer + 1,
        IroNode,
        MS_10000_Series,
        Menus,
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

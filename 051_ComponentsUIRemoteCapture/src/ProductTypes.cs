namespace Components.UI.RemoteCapture
{
    /// <summary>
    /// Which of the remote-capture products the running application is; each host's App sets it
    /// (RemoteCaptureApp starts at Unknown) and the windows pick their tabs, templates and texts by
    /// it.
    /// </summary>
    public enum IsoProductType
    {
        Unknown,
        None,
        IsoCorder,
        VMC1IN,
        VMC1OUT,
        VS4000,
        CONNECT,
        Connect4K,
        MDS1,
        IsBangPro,
        IsLorraVel,
        eIsoTetra,
        IsoProductType_Talkshow2
    }

    /// <summary>
    /// The edition of the LorraVel family that the running application is (049 and 058 set it).
    /// Tetra is the one product that 058 sets as eVizTetra and the windows read as Tetra.
    /// </summary>
    public enum LorraVelProductType
    {
        LORRAVEL_FREE,
        LORRAVEL_PRO,
        LORRAVEL_NC2IO,
        LorraVelProPlus,
        lorravel,
        NC3,
        VIP,
        Tetra,
        eVizTetra = Tetra
    }
}

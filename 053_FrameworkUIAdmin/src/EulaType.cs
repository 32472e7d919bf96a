namespace Framework.UI.Admin
{
    /// <summary>
    /// The licence agreements that a product shows: the brand's own or the generic one, for
    /// software alone or for software with the product's hardware, or the long form that the effect
    /// editors show.
    /// </summary>
    public enum EulaType
    {
        GenericSoftware,
        GenericHardwareAndSoftware,
        SELROTOSoftware,
        SELROTOHardwareAndSoftware,
        LongFormEula,
        // The NC1 IO configurator's: NDI software, ZennoNia software, the Matrox LE4/LE5 card
        // products, and the services agreement.
        Ndi_Sw,
        Zennonia_Sw,
        Wow_Le4,
        Svc,
        // 051's remote-capture applications': the generic agreement, the one for the capture-card
        // products, NDI 4.5's and the Viz one.
        eTypeGeneric,
        eTypeMatrox,
        eTypeNDIVersion4_5,
        eTypeViz,
        // The Virtual Set Editor's (046).
        VirtualSetEditor,
        // The HLC100's, which 002 shows.
        HLC,
        // 058's (the 4K viewer): the software-only agreements (trial and full), the capture-card
        // trial, the client software, and the NDI Tools licence it shows from its Bridge panel.
        eViaTrialSoftware,
        eViaSoftware,
        eDeltacastTrial,
        eVizClientSoftware,
        EULA_NDI_tools,
        // 011's: the NDI software agreement (on software-only machines) and the HX one.
        EulaType_Ndi,
        EulaType_Hx
    }
}

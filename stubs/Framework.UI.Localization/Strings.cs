// Stand-in for Framework.UI.Localization's string table (Strings): the product's translated texts are not here.
namespace Framework.UI.Localization
{
    /// <summary>
    /// Each text is its own key, as no string table is here (as LocalizedString in Framework.UI).
    /// </summary>
    public static class Strings
    {
        public static string ActivationCodeFieldCantBeEmpty => nameof(ActivationCodeFieldCantBeEmpty);
        public static string AddressFieldCantBeEmpty => nameof(AddressFieldCantBeEmpty);
        public static string AppDesktopAudioAllCaps => nameof(AppDesktopAudioAllCaps);
        public static string BIMServerErrorCompanyName => nameof(BIMServerErrorCompanyName);
        public static string BIMServerErrorCompanySize => nameof(BIMServerErrorCompanySize);
        public static string BIMServerErrorCustomerEmail => nameof(BIMServerErrorCustomerEmail);
        public static string BIMServerErrorCustomerFirstName => nameof(BIMServerErrorCustomerFirstName);
        public static string BIMServerErrorUserCity => nameof(BIMServerErrorUserCity);
        public static string BIMServerErrorUserPostalCode => nameof(BIMServerErrorUserPostalCode);
        public static string Cancel => nameof(Cancel);
        public static string CityFieldCantBeEmpty => nameof(CityFieldCantBeEmpty);
        public static string CompanyNamefieldCantBeEmpty => nameof(CompanyNamefieldCantBeEmpty);
        public static string CompanySizeFieldCantBeEmpty => nameof(CompanySizeFieldCantBeEmpty);
        public static string ConfigureNcOneISlashOConnectors => nameof(ConfigureNcOneISlashOConnectors);
        public static string ConfigureNcTwoISlashOConnectors => nameof(ConfigureNcTwoISlashOConnectors);
        public static string ConfigureSelrotoSDIISlashOConnectors => nameof(ConfigureSelrotoSDIISlashOConnectors);
        public static string EmailAddressHasAnInvalidFormat => nameof(EmailAddressHasAnInvalidFormat);
        public static string EmailAndConfirmEmailFieldsDontMatch => nameof(EmailAndConfirmEmailFieldsDontMatch);
        public static string EmailFieldCantBeEmpty => nameof(EmailFieldCantBeEmpty);
        public static string Error => nameof(Error);
        public static string FailedToContactTheRegistrationServer => nameof(FailedToContactTheRegistrationServer);
        public static string Export => nameof(Export);
        public static string ExportMediaUnreadable => nameof(ExportMediaUnreadable);
        public static string FirstNameFieldCantBeEmpty => nameof(FirstNameFieldCantBeEmpty);
        public static string InvalidRegistrationNumberPleaseContactYourReseller => nameof(InvalidRegistrationNumberPleaseContactYourReseller);
        public static string InvalidValueInTheCompanySizeField => nameof(InvalidValueInTheCompanySizeField);
        public static string IxteZoInstallationNotDetected => nameof(IxteZoInstallationNotDetected);
        public static string LastNameFieldCantBeEmpty => nameof(LastNameFieldCantBeEmpty);
        public static string LicenseActivationCantBeCompletedPleaseContactCustomerSupport => nameof(LicenseActivationCantBeCompletedPleaseContactCustomerSupport);
        public static string LicenseActivationError => nameof(LicenseActivationError);
        public static string LicenseRestorationError => nameof(LicenseRestorationError);
        public static string MakeSelectionInTheCountryDropdown => nameof(MakeSelectionInTheCountryDropdown);
        public static string MakeSelectionInTheIndustryDropdown => nameof(MakeSelectionInTheIndustryDropdown);
        public static string MakeSelectionInTheProductionTypeDropdown => nameof(MakeSelectionInTheProductionTypeDropdown);
        public static string MakeSelectionInTheStateRegionDropdown => nameof(MakeSelectionInTheStateRegionDropdown);
        public static string NCOneStudioISlashOIPAdministration => nameof(NCOneStudioISlashOIPAdministration);
        public static string NetworkError => nameof(NetworkError);
        public static string PhoneFieldCantBeEmpty => nameof(PhoneFieldCantBeEmpty);
        public static string PhoneNumberHasAnInvalidFormat => nameof(PhoneNumberHasAnInvalidFormat);
        public static string PleaseContactCustomerSupport => nameof(PleaseContactCustomerSupport);
        public static string PleaseWaitEllipsis => nameof(PleaseWaitEllipsis);
        public static string PostalCodeFieldCantBeEmpty => nameof(PostalCodeFieldCantBeEmpty);
        public static string PreventTetraLaunchingOnIntelArc => nameof(PreventTetraLaunchingOnIntelArc);
        public static string Previous => nameof(Previous);
        public static string Register => nameof(Register);
        public static string RegistrationInThisRegionIsNotSupported => nameof(RegistrationInThisRegionIsNotSupported);
        public static string RegistrationNumberFieldCantBeEmpty => nameof(RegistrationNumberFieldCantBeEmpty);
        public static string Reset => nameof(Reset);
        public static string Selroto2110ISlashOIPAdministration => nameof(Selroto2110ISlashOIPAdministration);
        public static string Snapshot => nameof(Snapshot);
        public static string StateSlashRegionFieldCantBeEmpty => nameof(StateSlashRegionFieldCantBeEmpty);
        public static string TheActivationCodeEnteredIsInvalidPleaseCheckTheEmailYouReceived => nameof(TheActivationCodeEnteredIsInvalidPleaseCheckTheEmailYouReceived);
        public static string ThisInputFieldContainsRestrictedCharacters => nameof(ThisInputFieldContainsRestrictedCharacters);
        public static string ToContinueToActivateTheProductPleaseReviewThePrivacyPolicyAndCheckTheBoxToAcceptItsTerms => nameof(ToContinueToActivateTheProductPleaseReviewThePrivacyPolicyAndCheckTheBoxToAcceptItsTerms);
        public static string WeAreUnableToProcessYourRequestAtThisTimePleaseTryAgainLater => nameof(WeAreUnableToProcessYourRequestAtThisTimePleaseTryAgainLater);
        public static string YourRequestIsBeingProcessed => nameof(YourRequestIsBeingProcessed);
        public static string ZIPPostcodeFieldCantBeEmpty => nameof(ZIPPostcodeFieldCantBeEmpty);
        public static string PrivacyPolicyNotAccepted => nameof(PrivacyPolicyNotAccepted);
        public static string ProductConfigError => nameof(ProductConfigError);
        public static string Preset1 => nameof(Preset1);
        public static string Preset2 => nameof(Preset2);
        public static string Preset3 => nameof(Preset3);
        public static string Preset4 => nameof(Preset4);
        public static string Preset5 => nameof(Preset5);
        public static string Preset6 => nameof(Preset6);
        public static string Preset7 => nameof(Preset7);
        public static string Preset8 => nameof(Preset8);
        public static string NDIToolsBridgeIsAlreadyRunningMsg => nameof(NDIToolsBridgeIsAlreadyRunningMsg);
        public static string NoPlaylistHostsFound => nameof(NoPlaylistHostsFound);
        public static string NoPlaylistsAvailable => nameof(NoPlaylistsAvailable);
        public static string TranscodeError => nameof(TranscodeError);
        public static string Preview => nameof(Preview);
        public static string Program => nameof(Program);
        // Recording-drive warnings; {0} is the drive, {1} the recorders stopped (1-based, "1,3").
        public static string DrivePreFatalMessage => nameof(DrivePreFatalMessage) + " {0}";
        public static string DriveNotReadyMessage => nameof(DriveNotReadyMessage) + " {0} {1}";
        public static string DriveFatalErrorMessage => nameof(DriveFatalErrorMessage) + " {0} {1}";
        public static string DriveSpaceWarning => nameof(DriveSpaceWarning) + " {0}";
        public static string CaptureAppRecordingErrorMessage => nameof(CaptureAppRecordingErrorMessage);
        public static string IpCameraSourceRecordingErrorMessage => nameof(IpCameraSourceRecordingErrorMessage);
        public static string HEVCRecordingErrorMessage => nameof(HEVCRecordingErrorMessage);
        public static string Black => nameof(Black);
        public static string CaptureAppNDIOutputWarningMessage => nameof(CaptureAppNDIOutputWarningMessage);
        public static string Configure_Ell => nameof(Configure_Ell);
        public static string Main => nameof(Main);
        public static string AddMedia => nameof(AddMedia);
        public static string AddIPSource => nameof(AddIPSource);
        public static string AddHTML => nameof(AddHTML);
        // 010's white balance labels.
        public static string Indoor => nameof(Indoor);
        public static string Outdoor => nameof(Outdoor);
        public static string P3200K => nameof(P3200K);
        public static string P5600K => nameof(P5600K);
        public static string BlurBackground => nameof(BlurBackground);
        public static string BottomHalf => nameof(BottomHalf);
        public static string BottomLeft => nameof(BottomLeft);
        public static string BottomRight => nameof(BottomRight);
        public static string Clock => nameof(Clock);
        public static string CustomImage => nameof(CustomImage);
        public static string FlipHorizontal => nameof(FlipHorizontal);
        public static string FlipVertical => nameof(FlipVertical);
        public static string GazeCorrection => nameof(GazeCorrection);
        public static string ImportMediaUndreadable => nameof(ImportMediaUndreadable);
        public static string Inputs => nameof(Inputs);
        public static string LeftHalf => nameof(LeftHalf);
        public static string MissingVizAiCorePlugin => nameof(MissingVizAiCorePlugin);
        public static string MissingVizAiNvVFXPlugin => nameof(MissingVizAiNvVFXPlugin);
        public static string MissingVizAiPoseTrackerPlugin => nameof(MissingVizAiPoseTrackerPlugin);
        public static string NinetyDegrees => nameof(NinetyDegrees);
        public static string None => nameof(None);
        public static string OneHundredandEightyDegrees => nameof(OneHundredandEightyDegrees);
        public static string OutputConfigPanel_Follow1 => nameof(OutputConfigPanel_Follow1);
        public static string OutputConfigPanel_Follow2 => nameof(OutputConfigPanel_Follow2);
        public static string OutputConfigPanel_Follow3 => nameof(OutputConfigPanel_Follow3);
        public static string OutputConfigPanel_Follow4 => nameof(OutputConfigPanel_Follow4);
        public static string OutputConfigPanel_FrameBuffers => nameof(OutputConfigPanel_FrameBuffers);
        public static string OutputConfigPanel_ME_Preview => nameof(OutputConfigPanel_ME_Preview);
        public static string OutputConfigPanel_ME_Program => nameof(OutputConfigPanel_ME_Program);
        public static string OutputConfigPanel_MediaPlayers => nameof(OutputConfigPanel_MediaPlayers);
        public static string OutputConfigPanel_MixEffects => nameof(OutputConfigPanel_MixEffects);
        public static string OutputConfigPanel_ProgramClean => nameof(OutputConfigPanel_ProgramClean);
        public static string Overlap => nameof(Overlap);
        public static string RemoveBackground => nameof(RemoveBackground);
        public static string RightHalf => nameof(RightHalf);
        public static string Section => nameof(Section);
        public static string SwitcherErrorVizAiCorePlugin => nameof(SwitcherErrorVizAiCorePlugin);
        public static string SwitcherErrorVizAiNvVFXPlugin => nameof(SwitcherErrorVizAiNvVFXPlugin);
        public static string SwitcherErrorVizAiPoseTrackerPlugin => nameof(SwitcherErrorVizAiPoseTrackerPlugin);
        public static string TopHalf => nameof(TopHalf);
        public static string TopLeft => nameof(TopLeft);
        public static string TopRight => nameof(TopRight);
        public static string TwoHundredandSeventyDegrees => nameof(TwoHundredandSeventyDegrees);
        public static string Vectorscope => nameof(Vectorscope);
        public static string Waveform => nameof(Waveform);
        // The replay product's (025): its import item, the disk space warning and the PTZ DataLink
        // headers (a pattern of the camera's number).
        public static string ImportFrom3Play => nameof(ImportFrom3Play);
        public static string DiskSpaceRecordingErrorMessage => nameof(DiskSpaceRecordingErrorMessage);
        public static string PTZDataLinkHeaderPattern => nameof(PTZDataLinkHeaderPattern) + " {0}";
        // The remote-capture apps' texts (043, 049, 058, 011).
        public static string RemoveOverlay => nameof(RemoveOverlay);
        public static string AddOverlay => nameof(AddOverlay);
        public static string JoinNDIBridge => nameof(JoinNDIBridge);
        public static string BridgeRequiresNdiTools => nameof(BridgeRequiresNdiTools);
        public static string VisitZennoniaConnect1IOWebPage => nameof(VisitZennoniaConnect1IOWebPage);
        public static string VisitZennoniaConnectWebserverPage => nameof(VisitZennoniaConnectWebserverPage);
        public static string AppDesktopRequiresSecondMonitor => nameof(AppDesktopRequiresSecondMonitor);
        public static string Close => nameof(Close);
    }
}

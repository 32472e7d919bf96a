/*
 * Defines the contract for one connected FlexCS surface, combining message and shortcut processing
 * with the state that colour schemes and display managers reach through it. Implementations expose
 * events for stripe, surface, DDR and shuttle mode changes, along with connection and heartbeat
 * times and initialisation flags. They also provide input callbacks for buttons, analog controls
 * and rotaries, and helpers that select, deselect or pulse switcher buttons by row and stripe row.
 * The static members are shared across every implementation in the process rather than held per
 * surface.
 */
using System;
using System.Collections.Generic;
using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;
using Components.UI.Switcher;
using Components.UI.Record;
using Components.UI.Record.Models;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public interface IFlexCS : IProcessMessages, IShortCutProcessing
    {
	    event EventHandler StripeModeChanged;
	    event EventHandler SurfaceModeChanged;
	    event EventHandler DDrModeChanged;
	    event EventHandler ShuttleChanged;
	    int MECount { get; set; }
	    bool HasPreviz { get; }
	    string Ddr1BtnName { get; }
	    string Ddr2BtnName { get; }
	    string Ddr3BtnName { get; }
	    string Ddr4BtnName { get; }
	    string SoundBtnName { get; }
	    DateTime InitConnectionTime { get; set; }
	    DateTime IncHeartTickTime { get; set; }
	    DateTime OutHeartTickTime { get; set; }
	    bool IsComatose { get; set; }
	    bool IsComatoseNotified { get; set; }
	    bool IsSelectCamSetToMain { get; set; }
	    bool IsFollowPreview { get; set; }
	    bool IsSelectInput { get; set; }
	    Stripe StripeMode { get; set; }
	    string BackgroundValue { get; }
	    string Dsk1Value { get; }
	    string Dsk2Value { get; }
	    string Dsk3Value { get; }
	    string Dsk4Value { get; }
	    bool InitedSurface { get; set; }
	    bool PostInitedSurface { get; set; }
	    bool HasFlexCSSentSurfaceConfig { get; set; }
	    bool HasTCFlexSetConfigPath { get; set; }
	    bool IsConnected { get; set; }

      bool IsMappingSet { get; set; }

	    string FlexCSConnectedTo { get; set; }

	    bool SendProductToFlex { get; set; }

	    /// <summary>
	    /// Source of the per-bank, per-stripe-row button and column tables read by the colour
	    /// schemes, and of UserDefinedColumnMappings read by the display manager.
	    /// </summary>
	    IButtonMappings SwitcherRowMappings { get; }
	    IDisplayManager LcdDispMan { get; }
	    IStateUIChanges TheStateUIChanges { get; set; }

        VUMeters TheVuMeters { get; }

        /// <summary>
        /// Static, so there is one value for all surfaces; setting it through any implementation
        /// changes it for the others.
        /// </summary>
        static bool ThrottleXmlSent { get; set; }

	    /// <summary>
	    /// Created once for the whole process and shared by all implementations; there is no
	    /// setter, so the instance stays fixed while its entries can change.
	    /// </summary>
	    static Dictionary<string, string> FlexCSesConfigPath { get; } = new Dictionary<string, string>();

        string Config { get; }
        bool IsAltPressed { get;  }
        bool IsShiftPressed { get;  }
        bool IsReplayPressed { get; }
        bool IsGrabPressed { get; }
        string IsMediaCut { get; set; }
        void SetupConfig(IFlexCS iflexcs);
        /// <summary>
        /// Input callbacks identify the control by index. ButtonCSChanged also passes the press
        /// state and a duration, AnalogChanged a double value and RotaryChanged an int direction.
        /// </summary>
        void ButtonCSChanged(int index, bool pressed, double duration);
        void AnalogChanged(int index, double value);
        void RotaryChanged(int index, int dir);
        void ConfirmConfigIndexes(IFlexCS iflexcs, System.Xml.Linq.XElement xeSurfaceConfig);
        void ShowFlexSurfaceConnected();
        void ShowFlexSurfaceDisConnected();

        List<ButtonCS> GetButtonList { get; }
        TBarLEDs TbarLeds { get; }
        string FlexConfigFileName { get; set; }
        ButtonHandler TheButtonHandler { get; set; }
        JoyRockerShortcutGenerator TheJoyRockerShortcutGenerator { get; set; }
        JoystickMode TheJoystickMode { get; set; }
        NxGenCS.DDRDelegates TheDDrDelegate { get; }
        bool IsDDR1dDelegatePressed { get; }
        bool IsDDR2dDelegatePressed { get; }
        bool IsDDR3dDelegatePressed { get; }
        bool IsDDR4dDelegatePressed { get; }
        bool IsSounddDelegatePressed { get; }
        Dictionary<NxGenCS.DDRDelegates, Column> DDRColumnByDelegates { get; }
        bool HasPerformedSetupConfig { get; set; }
        bool HasReceivedSurfaceConfig { get; set; }
        bool HasReceivedSurfaceMapping  { get; set; }
        System.Xml.Linq.XElement SurfaceMappingOnHold { get; set; }
        bool IsShuttle { get; set; }
        bool InsideSurfaceConfigMethod { get; set; }

        void Exiting();
        int GetMixesCount();
        ButtonCS GetBtnCS(int index);
        /// <summary>
        /// Returns a nullable bool, so callers must handle null as a third outcome; striperow is
        /// optional.
        /// </summary>
        bool? SetBank(int iBank, int? striperow = null);
        void SetMediaBinDelegates(int iMediaBinDelegate, bool force = false);
        void SetLayoutModeIfModifierPressed(ButtonCS btn);
        string GetSingleSelectedStripe(int? stripeRow = null);
        void SetLayerModePerStripe(int index, int? stripeRow = null);
        /// <summary>
        /// These selection helpers each return bool and default stripeRowType to
        /// StripeRowType.None; DeSelectAllSwitcherButtonsInRow can take either a button or a row
        /// type.
        /// </summary>
        bool SelectAndDeSelectSwitcherButtons(List<ButtonCS> btnsToToggleOn, FlexPro.StripeRow.StripeRowType stripeRowType = FlexPro.StripeRow.StripeRowType.None);
        bool DeSelectAllSwitcherButtonsInRow(ButtonCS btn, FlexPro.StripeRow.StripeRowType stripeRowType = FlexPro.StripeRow.StripeRowType.None);
        bool DeSelectAllSwitcherButtonsInRow(IButtonMappings.FlexCSRowType rowtype, FlexPro.StripeRow.StripeRowType stripeRowType = FlexPro.StripeRow.StripeRowType.None);
        bool PulseSelectedAndDeSelectRest(List<ButtonCS> btnsToPulse, FlexPro.StripeRow.StripeRowType stripeRowType = FlexPro.StripeRow.StripeRowType.None);
        bool UnPulseAllBtnsInRowType(IButtonMappings.FlexCSRowType rowtype, FlexPro.StripeRow.StripeRowType stripeRowType = FlexPro.StripeRow.StripeRowType.None);
        /// <summary>
        /// Returns stripes paired with their switcher view models as named tuples; striperow is
        /// optional.
        /// </summary>
        List<(Stripe stripe, SwitcherViewModel switcherModel)> GetActiveSwitcherModel(int? striperow = null);
        void SetFollowPreview();
        void OnDDrModeChanged();
        void OnShuttleChanged();
        void ResetItemsDuringConnection();
        /// <summary>
        /// ReplaceOutputString defaults to true, so callers must pass false explicitly to change
        /// that behaviour.
        /// </summary>
        List<string> GetListOfEnabledInstantReplaySources(bool ReplaceOutputString = true);
        List<string> GetListOfEnabledRecordSources();
        List<RecordRow> GetListOfRecordableSources();

        /// <summary>
        /// Static, so one record configuration is shared by all surfaces.
        /// </summary>
        static Components.UI.Record.RecordConfiguration TheRecordConfiguration { get; set; }
    }
}

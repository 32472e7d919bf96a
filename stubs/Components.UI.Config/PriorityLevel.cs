// Replacement for Components.UI.Config's notification priorities, written from their callers.
namespace Components.UI.Config
{
    public enum PriorityLevel
    {
        Low,
        Medium,
        High,
        Critical,
        MediumHigh,
        Plugin,
        Warning,
        WARNING = Warning,
        ERROR,
        None,
        Normal,
        Important,
        Verbose,
        Custom,
        EMERGENCY,
        MUST_REPORT_TO_USER,
        Severe,
        Error = ERROR,
        HIGH = High,
        MEDIUM = Medium,
        LOW = Low,
        CRITICAL = Critical,
        VeryHigh,
        // 021's names for it.
        VERYHIGH = VeryHigh,
        VHIGH = VeryHigh,
        Alert,
        StreamInformation,
        Priority,
        RecordingCount,
        CommandFeedback,
        Critical_Message = Critical,
        high = High,
        // A message the operator must acknowledge (shown modally).
        Modal,
        Default = Normal,
        INFORMATIONAL,
        // 022's names for the same levels, and the kinds of its engine and module messages.
        HighestPriority = Critical,
        NORMAL_PRIORITY_LEVEL = Normal,
        LOW_PRIORITY_LEVEL = Low,
        Info = INFORMATIONAL,
        RSC_IFNO = INFORMATIONAL,
        Temporary,
        DisconnectEvent,
        MODULE,
        // The replay product's (025) names for the levels above: its e-prefixed levels, its
        // numbered ones (400 a warning, 500 an error) and the others by what they report.
        eCritical = Critical,
        eHigh = High,
        eMedium = Medium,
        eDefault = Default,
        eRequest = INFORMATIONAL,
        INFO = INFORMATIONAL,
        P400 = Warning,
        P500 = ERROR,
        NVS = ERROR,
        VERY_IMPORTANT_INFORM = Important,
        required = MUST_REPORT_TO_USER,
        // The integrated bridge's notice that another bridge already runs (043; 049 names it
        // Normal6); 049's warning that the outputs' formats conflict (Normal4).
        BridgeControl,
        Normal6 = BridgeControl,
        Normal4 = Warning,
        // 058's names: its ordinary notices and the one that stays open until acknowledged.
        NORMAL = Normal,
        eLevelKeepAlwaysOpen = Modal,
        // 042's numbered levels (0 the most severe): a failed send, a lost surface, a connected one.
        DEFCON_0 = Critical,
        DEFCON_2 = High,
        DEFCON_3 = Medium
    }
}

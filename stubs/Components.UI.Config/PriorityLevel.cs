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
        Error = ERROR
    }
}

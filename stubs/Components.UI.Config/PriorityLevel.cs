// Replacement for Components.UI.Config's notification priorities, written from their callers.
namespace Components.UI.Config
{
    public enum PriorityLevel
    {
        Low,
        Medium,
        High,
        Critical,
        Warning,
        WARNING = Warning,
        ERROR
    }
}

// Replacement for Framework.Publishing's ProcessingState, written from its callers.
namespace Framework.Publishing
{
  /// <summary>
  /// Processing state of a queue item or of one of its accounts; saved by name.
  /// </summary>
  public enum ProcessingState
  {
    Waiting,
    Configured,
    Complete,
    Failed,
    Error,
    Online,
    Pending,
    Sent,
    Queued,
  }
}

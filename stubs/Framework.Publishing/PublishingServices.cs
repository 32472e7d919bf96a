// Replacement for Framework.Publishing's PublishingServices, written from its callers.
using System;

namespace Framework.Publishing
{
  /// <summary>
  /// The publishing services of the program.
  /// </summary>
  public static class PublishingServices
  {
    /// <summary>
    /// Raised by UpdateErrorState, so that the error indicators read the queue's account errors
    /// again.
    /// </summary>
    public static event EventHandler AccountErrorsChanged;

    public static void UpdateErrorState()
    {
      AccountErrorsChanged?.Invoke(null, EventArgs.Empty);
    }
  }
}

// Replacement for Framework.Publishing's QueueManager, written from its callers.
using System;
using System.Collections.Generic;

namespace Framework.Publishing
{
  /// <summary>
  /// The publishing queue.
  /// </summary>
  public static class QueueManager
  {
    private static readonly object SyncContext = new object();
    private static readonly HashSet<Guid> IssuedIDs = new HashSet<Guid>();

    /// <summary>
    /// An id that no earlier call has returned.
    /// </summary>
    public static Guid GenerateUniqueID()
    {
      Guid result;
      lock (SyncContext)
      {
        do
        { result = Guid.NewGuid(); }
        while (!IssuedIDs.Add(result));
      }

      return result;
    }
  }
}

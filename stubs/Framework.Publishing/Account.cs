// Replacement for Framework.Publishing's Account, written from its callers.
using System;

namespace Framework.Publishing
{
  /// <summary>
  /// A publishing account (preset) known to AccountManager.
  /// </summary>
  public class Account
  {
    public Guid ID { get; set; }

    public string PresetName { get; set; }

    public Guid SiteID { get; set; }

    public MediaType MediaType { get; set; }

    /// <summary>
    /// A default account is selected on the queue items that it is added to.
    /// </summary>
    public bool IsDefault { get; set; }
  }
}

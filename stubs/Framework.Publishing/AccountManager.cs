// Replacement for Framework.Publishing's AccountManager, written from its callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Framework.Publishing
{
  /// <summary>
  /// The publishing accounts of the program.
  /// </summary>
  public static class AccountManager
  {
    /// <summary>
    /// Raised by TriggerAccountsPropertyChanged, when something that the account views show has
    /// changed.
    /// </summary>
    public static event EventHandler AccountsPropertyChanged;

    public static ObservableCollection<Account> Accounts { get; } = new ObservableCollection<Account>();

    /// <summary>
    /// The account with this id, or null.
    /// </summary>
    public static Account Find(Guid id)
    {
      return Accounts.FirstOrDefault(account => account != null && account.ID == id);
    }

    /// <summary>
    /// The accounts that publish clips: those of media type Clips or Both.
    /// </summary>
    public static List<Account> GetClipAccounts()
    {
      return Accounts.Where(account => account != null && account.MediaType != MediaType.Stills).ToList();
    }

    /// <summary>
    /// The accounts that publish stills: those of media type Stills or Both.
    /// </summary>
    public static List<Account> GetStillAccounts()
    {
      return Accounts.Where(account => account != null && account.MediaType != MediaType.Clips).ToList();
    }

    public static void TriggerAccountsPropertyChanged()
    {
      AccountsPropertyChanged?.Invoke(null, EventArgs.Empty);
    }
  }
}

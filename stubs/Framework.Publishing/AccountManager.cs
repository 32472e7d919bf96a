// Replacement for Framework.Publishing's AccountManager, written from its callers.
using System;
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

    public static void TriggerAccountsPropertyChanged()
    {
      AccountsPropertyChanged?.Invoke(null, EventArgs.Empty);
    }
  }
}

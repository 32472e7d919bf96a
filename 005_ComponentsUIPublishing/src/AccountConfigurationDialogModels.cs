// The account configuration dialogs of 022's publish menu (new and edited presets), written from their callers.
using Framework.Publishing;
using Framework.UI;

namespace Components.UI.Publishing
{
    /// <summary>
    /// A dialog that configures one publishing account of a site (null for the default export
    /// account); the account panels (PluginPanel, SMTPPanel, FilecopyPanel, FTPPanel) take the
    /// Account as their DataContext. The caller keeps the account only when the dialog's Ok()
    /// accepted it.
    /// </summary>
    public abstract class AccountConfigurationDialogModel : DialogModel
    {
        protected AccountConfigurationDialogModel(Site site, Account account)
        {
            Site = site;
            Account = account;
        }

        public Site Site { get; }

        public Account Account { get; }
    }

    /// <summary>A site's sign-in account (PluginPanel).</summary>
    public class PresetConfigurationDialogModel : AccountConfigurationDialogModel
    {
        public PresetConfigurationDialogModel(Site site, Account account) : base(site, account) { }
    }

    /// <summary>An e-mail account (SMTPPanel).</summary>
    public class SMTPConfigurationDialogModel : AccountConfigurationDialogModel
    {
        public SMTPConfigurationDialogModel(Site site, Account account) : base(site, account) { }
    }

    /// <summary>An export to a folder (FilecopyPanel).</summary>
    public class FilecopyConfigurationDialogModel : AccountConfigurationDialogModel
    {
        public FilecopyConfigurationDialogModel(Site site, Account account) : base(site, account) { }
    }

    /// <summary>An FTP account (FTPPanel).</summary>
    public class FtpConfigurationDialogModel : AccountConfigurationDialogModel
    {
        public FtpConfigurationDialogModel(Site site, Account account) : base(site, account) { }
    }
}

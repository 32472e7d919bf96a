using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Framework.Publishing;
using Framework.UI;

namespace Components.UI.Publishing
{
    /// <summary>
    /// The dialog that configures a publishing account (preset) of a site: the panel of its kind
    /// edits the account (ConfigurationDialogs.xaml shows each kind of dialog), and OK accepts it
    /// once the panel finds the account complete (Account.IsAuthenticated). The host edits a copy
    /// of the account and takes its settings back when the dialog is accepted.
    /// </summary>
    public abstract class ConfigurationDialogModel : DialogModel
    {
        private static bool ms_templatesAdded;

        protected ConfigurationDialogModel(Account account)
        {
            Account = account;
            OkCommand = new AccountCommand(this);
            AddTemplates();
        }

        public Account Account { get; }

        /// <summary>
        /// Accepts the dialog (Ok), enabled while the account is complete.
        /// </summary>
        public ICommand OkCommand { get; }

        /// <summary>
        /// Adds the dialogs' templates to the application's resources, once, so that the dialog
        /// window shows each model through its panel.
        /// </summary>
        private static void AddTemplates()
        {
            if (ms_templatesAdded || Application.Current == null)
            {
                return;
            }
            ms_templatesAdded = true;
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/Components.UI.Publishing;component/src/ConfigurationDialogs.xaml", UriKind.Absolute)
            });
        }

        private sealed class AccountCommand : ICommand
        {
            private readonly ConfigurationDialogModel m_model;

            public AccountCommand(ConfigurationDialogModel model)
            {
                m_model = model;
                if (model.Account != null)
                {
                    PropertyChangedEventManager.AddHandler(model.Account, (s, e) => CanExecuteChanged?.Invoke(this, EventArgs.Empty), nameof(Framework.Publishing.Account.IsAuthenticated));
                }
            }

            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter)
            {
                return m_model.Account != null && m_model.Account.IsAuthenticated;
            }

            public void Execute(object parameter)
            {
                if (CanExecute(parameter))
                {
                    m_model.Ok();
                }
            }
        }
    }

    /// <summary>
    /// An e-mail account: the SMTP server and the addresses (SMTPPanel).
    /// </summary>
    public class SMTPConfigurationDialogModel : ConfigurationDialogModel
    {
        public SMTPConfigurationDialogModel(Site site, Account account) : base(account)
        {
        }
    }

    /// <summary>
    /// An FTP account: the server, the sign-in and the remote folder (FTPPanel).
    /// </summary>
    public class FtpConfigurationDialogModel : ConfigurationDialogModel
    {
        public FtpConfigurationDialogModel(Site site, Account account) : base(account)
        {
        }
    }

    /// <summary>
    /// A file-copy account: the folder and the encoding (FilecopyPanel); also the default export
    /// account, which has no site.
    /// </summary>
    public class FilecopyConfigurationDialogModel : ConfigurationDialogModel
    {
        public FilecopyConfigurationDialogModel(Site site, Account account) : base(account)
        {
        }
    }

    /// <summary>
    /// An account of a web site's plug-in (social media): the preset's name and the site's sign-in
    /// (PluginPanel).
    /// </summary>
    public class PresetConfigurationDialogModel : ConfigurationDialogModel
    {
        public PresetConfigurationDialogModel(Site site, Account account, bool isNewPreset = false) : base(account)
        {
        }
    }
}

/*
 * Holds the password settings for a live panel and keeps them on disk in a single password file.
 * Setting Password hashes the text "admin:realm:password" with MD5, using the machine's domain
 * name as the realm. It then writes "admin:realm:hash" to the file. Turning IsPasswordRequired off
 * deletes that file. PlaceholderText turns the two flags into a prompt for the UI, and errors are
 * passed to the handler given to the constructor.
 */
using Components.UI.WindowedControls;
using Framework.UI;
using System;
using System.Linq;
using System.Text;

namespace PrisaDex.XDControlPanel
{
  public class LivePanelPasswordViewModel : System.ComponentModel.INotifyPropertyChanged
  {
    private bool m_isPasswordRequired;
    private bool m_hasPassword;

    private readonly string m_passwordFilePath;

    private event EventHandler<string> m_displayErrorEvent;

    public string Password
    {
      // The plain text is never stored, so reading the property always gives an empty string.
      get { return string.Empty; }
      set
      {
        bool hashComputed = false;

        // An empty or null value writes nothing, but change notifications are still raised below.
        if (Components.UI.Controls.ControlsHelper.NotNullAndEmpty(value))
        {
          try
          {
            string realm = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().DomainName;
            string hashedValue = CreateMD5(string.Format("admin:{0}:{1}", realm, value));

            // This flag is set before the write, so the catch can tell a hashing failure from a
            // file-write failure.
            hashComputed = Components.UI.Controls.ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(hashedValue);

            // X2 gives uppercase hex, so a byte 0xAB becomes "AB" and is written as "ab".
            System.IO.File.WriteAllText(m_passwordFilePath, string.Format("admin:{0}:{1}", realm, hashedValue.ToLower()));
            m_hasPassword = true;
          }
          catch
          {
            m_displayErrorEvent?.Invoke(this, hashComputed ? "Error writing password file:\n" + m_passwordFilePath : "Error processing password");

            m_hasPassword = false;
          }
        }

        OnPropertyChanged(nameof(Password));
        OnPropertyChanged(nameof(PlaceholderText));
      }
    }

    public string PlaceholderText
    {
      get
      {
        if (!m_hasPassword)
        {
          if (!m_isPasswordRequired)
          {
            return "Password Not Required";
          }
          else
          {
            return "Enter Password...";
          }
        }
        else
        {
          return "*********";
        }
      }
    }

    public bool IsPasswordRequired
    {
      get { return m_isPasswordRequired; }
      set
      {
        if (m_isPasswordRequired != value)
        {
          if (!value)
          {
            try
            {
              System.IO.File.Delete(m_passwordFilePath);
              // The flags change only after the delete succeeds; on failure the setting stays on,
              // though notifications still fire.
              m_isPasswordRequired = value;              
              m_hasPassword = false;
            }
            catch
            {
              m_displayErrorEvent?.Invoke(this, "Error deleting password file:\n" + m_passwordFilePath);
            }
          }
          else
          {
            m_isPasswordRequired = value;
          }

          OnPropertyChanged(nameof(PlaceholderText));
          OnPropertyChanged(nameof(IsPasswordRequired));
        }
      }
    }

    public bool HasPassword
    {
      get { return m_hasPassword; }
      internal set
      {
        if (m_hasPassword != value)
        {
          m_hasPassword = value;
          OnPropertyChanged(nameof(HasPassword));
        }
      }
    }

    public LivePanelPasswordViewModel(string passwordFilePath, EventHandler<string> errorDisplay)
    {
      m_passwordFilePath = passwordFilePath;

      HasPassword = System.IO.File.Exists(m_passwordFilePath);
      // If no file exists, the value stays false and nothing changes, so no delete is attempted
      // before the error handler is assigned.
      IsPasswordRequired = HasPassword;

      m_displayErrorEvent = errorDisplay;
    }

    private static string CreateMD5(string input)
    {
      byte[] hashBytes = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(input));

      // Convert the byte array to hexadecimal string
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < hashBytes.Length; i++)
      {
        sb.Append(hashBytes[i].ToString("X2"));
      }

      return sb.ToString();
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string prop)
    {
      PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
    }
  }
}

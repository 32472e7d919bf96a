// Stand-in for Framework.Publishing's SiteMetadata: the publishing sites' plug-ins are not here.
namespace Framework.Publishing
{
  /// <summary>
  /// What a site's plug-in says about how it signs in.
  /// </summary>
  public class SiteMetadata
  {
    /// <summary>
    /// The site signs in through a web page rather than a user name and password.
    /// </summary>
    public bool UseWebAuthentication { get; set; }

    /// <summary>
    /// The site's plug-in exports to a folder, sends by FTP, or sends by e-mail (SMTP).
    /// </summary>
    public bool ExportSupported { get; set; }

    public bool FTPSupported { get; set; }

    public bool SMTPSupported { get; set; }
  }
}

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
    /// The site copies the media to a folder (a file-copy plug-in).
    /// </summary>
    public bool ExportSupported { get; set; }

    /// <summary>
    /// The site sends the media to an FTP server.
    /// </summary>
    public bool FTPSupported { get; set; }

    /// <summary>
    /// The site sends the media by e-mail.
    /// </summary>
    public bool SMTPSupported { get; set; }
  }
}

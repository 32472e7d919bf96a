// Stand-in for Framework.Publishing's Site: the publishing sites (social, FTP, e-mail and file-copy plug-ins and their servers) are not here.
using System;

namespace Framework.Publishing
{
  /// <summary>
  /// A site that accounts publish to. No site's plug-in is here, so a sign-in is always refused.
  /// </summary>
  public class Site
  {
    public Guid Identifier { get; set; }

    public SiteMetadata Metadata { get; } = new SiteMetadata();

    public SiteFormats Formats { get; } = new SiteFormats();

    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// The plug-in's program, relative to the program's folder.
    /// </summary>
    public string AppLocation { get; set; } = string.Empty;

    /// <summary>
    /// The plug-in exports to a folder (file copy).
    /// </summary>
    public bool IsExportPlugin => Metadata.ExportSupported;

    public bool IsFTPPlugin => Metadata.FTPSupported;

    /// <summary>
    /// The plug-in signs in to a site (neither file copy, FTP nor e-mail).
    /// </summary>
    public bool IsRegularPlugin => !Metadata.ExportSupported && !Metadata.FTPSupported && !Metadata.SMTPSupported;

    /// <summary>
    /// Signs the account in with the site. There is no site to ask: the account is left not
    /// authorized, with an error.
    /// </summary>
    public void TryAuthenticate(Account account)
    {
      if (account == null)
      { return; }

      account.IsAuthorizing = true;
      account.IsAuthorized = false;
      account.HasError = true;
      account.ErrorMessage = "The publishing site is not available";
      account.IsAuthorizing = false;
    }
  }
}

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

    /// <summary>
    /// The name the menus show for the site (and that its accounts keep as their SiteName).
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// The site's plug-in program, relative to the plug-in's folder.
    /// </summary>
    public string AppLocation { get; set; } = string.Empty;

    /// <summary>
    /// A file-copy plug-in (its metadata says it exports to a folder).
    /// </summary>
    public bool IsExportPlugin { get { return Metadata.ExportSupported; } }

    /// <summary>
    /// An FTP plug-in.
    /// </summary>
    public bool IsFTPPlugin { get { return Metadata.FTPSupported; } }

    /// <summary>
    /// A plug-in of a web site (social media), which signs in and keeps a token: neither
    /// file-copy, FTP nor e-mail.
    /// </summary>
    public bool IsRegularPlugin { get { return !Metadata.ExportSupported && !Metadata.FTPSupported && !Metadata.SMTPSupported; } }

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

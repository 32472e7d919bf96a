// Stand-in for Framework.Publishing's Plugin: the publishing sites' plug-in programs are not here.
namespace Framework.Publishing
{
  /// <summary>
  /// Talks to a site's plug-in program (Site.AppLocation), which keeps the sign-in token of each
  /// account. No plug-in program is here (SiteManager finds no site), so there is no token to
  /// delete.
  /// </summary>
  public class Plugin
  {
    /// <summary>
    /// Asks the plug-in at <paramref name="appPath"/> to forget the token kept under
    /// <paramref name="tokenName"/> (an account's id, or its user name), and, for a site that
    /// signs in through a web page, the browser's sign-in too when <paramref name="fromBrowser"/>.
    /// With no plug-in here, nothing is deleted.
    /// </summary>
    public void DeleteToken(string appPath, string tokenName, bool fromBrowser = false)
    {
    }
  }
}

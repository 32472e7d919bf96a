// Stand-in for Framework.Publishing's SiteManager: the publishing sites' plug-ins are not here, so no site is found.
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Framework.Publishing
{
  /// <summary>
  /// The sites that accounts can publish to. The plug-ins that would fill it are not here: it stays
  /// empty unless a host adds a site.
  /// </summary>
  public static class SiteManager
  {
    public static ObservableCollection<Site> Sites { get; } = new ObservableCollection<Site>();

    /// <summary>
    /// The site with this identifier, or null.
    /// </summary>
    public static Site Find(Guid identifier)
    {
      return Sites.FirstOrDefault(site => site != null && site.Identifier == identifier);
    }
  }
}

using System.Collections.ObjectModel;
using System.IO;
using Framework.UI.Admin;
using Framework.UI.Localization;
using FrameWork.Versions.Base.CLR;

namespace PrisaDex.XDControlPanel
{
    /// <summary>
    /// One entry of the help page's lists: what it opens (Option) and, for an add-on's guide, the
    /// document's path. Its text is its name.
    /// </summary>
    public class SupplementalEntry
    {
        public SupplementalEntry(SupplementalCollection.Option option, string name, string docPath = null)
        {
            Option = option;
            Name = name;
            DocPath = docPath;
        }

        public SupplementalCollection.Option Option { get; private set; }

        public string Name { get; private set; }

        public string DocPath { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A list of the help page: the documentation (the product's guide, the graphics guide, the
    /// automation guides and each add-on's guide), the support entries (the NDI web page and the
    /// about box) or the licences (the licence agreement and the other licences).
    /// </summary>
    public class SupplementalCollection : ObservableCollection<SupplementalEntry>
    {
        public enum Option
        {
            Separator,
            Documentation,
            Support,
            Licencing,
            Live,
            Graphics,
            AutomationAdminGuide,
            AutomationUserGuide,
            AddOnDoc,
            NdiWebPage,
            AboutBox,
            LicenceAgreement,
            AdditionalLicenses,
        }

        /// <summary>
        /// Fills the list of one category (Documentation, Support or Licencing) for the product;
        /// the add-on guides are the PDFs in AddOns\Documentation of the product's add-on folder.
        /// </summary>
        public void PopulateEntries(ProductConfig productConfig, bool isZennoNiaProduct, Option category)
        {
            Clear();
            switch (category)
            {
                case Option.Documentation:
                    Add(new SupplementalEntry(Option.Live, productConfig?.VerboseName ?? LocalizedString.GetStringResource("Documentation")));
                    if (productConfig != null && productConfig.SupportLiveText)
                        Add(new SupplementalEntry(Option.Graphics, "LiveText"));
                    Add(new SupplementalEntry(Option.AutomationAdminGuide, LocalizedString.GetStringResource("AutomationAdminGuide")));
                    Add(new SupplementalEntry(Option.AutomationUserGuide, LocalizedString.GetStringResource("AutomationUserGuide")));
                    string addOnDocs = Path.Combine(ProductPaths.GetApplicationPath(ProductCategory.AddOn, isZennoNiaProduct), "AddOns", "Documentation");
                    if (Directory.Exists(addOnDocs))
                    {
                        foreach (string file in Directory.GetFiles(addOnDocs, "*.pdf", SearchOption.AllDirectories))
                            Add(new SupplementalEntry(Option.AddOnDoc, Path.GetFileNameWithoutExtension(file), file));
                    }
                    break;
                case Option.Support:
                    Add(new SupplementalEntry(Option.NdiWebPage, "NDI"));
                    Add(new SupplementalEntry(Option.AboutBox, LocalizedString.GetStringResource("About")));
                    break;
                case Option.Licencing:
                    Add(new SupplementalEntry(Option.LicenceAgreement, LocalizedString.GetStringResource("LicenseAgreement")));
                    Add(new SupplementalEntry(Option.AdditionalLicenses, LocalizedString.GetStringResource("AdditionalLicenses")));
                    break;
            }
        }
    }
}

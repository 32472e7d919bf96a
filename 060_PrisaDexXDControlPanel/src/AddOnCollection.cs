using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Framework.UI.Localization;
using FrameWork.Versions.Base.CLR;

namespace PrisaDex.XDControlPanel
{
    /// <summary>
    /// The add-ons page's list: each add-on installed as AddOns\&lt;name&gt;\&lt;name&gt;.exe in the
    /// product's add-on folder, LiveText when the product has it, and the Viz AI plug-ins when it
    /// supports them (that entry has no program: choosing it installs the plug-ins).
    /// </summary>
    public class AddOnCollection : ObservableCollection<AddOnEntry>
    {
        private const string AnimationStoreCreator = "Animation Store Creator";

        private bool m_UsesAnimationStores = true;

        public AddOnCollection(bool supportsVizAI, bool supportsLiveText)
        {
            string addOns = Path.Combine(ProductPaths.GetApplicationPath(ProductCategory.AddOn, true), "AddOns");
            if (Directory.Exists(addOns))
            {
                foreach (string folder in Directory.GetDirectories(addOns))
                {
                    string name = Path.GetFileName(folder);
                    string exe = Path.Combine(folder, name + ".exe");
                    if (File.Exists(exe))
                        Add(new AddOnEntry(exe, name));
                }
            }
            if (supportsLiveText)
                Add(new AddOnEntry("ZennoNia LiveText", "LiveText"));
            if (supportsVizAI)
                Add(new AddOnEntry(null, LocalizedString.GetStringResource("VizAI")));
        }

        /// <summary>
        /// Whether the product uses animation stores; without them the Animation Store Creator
        /// is not offered.
        /// </summary>
        public bool UsesAnimationStores
        {
            get { return m_UsesAnimationStores; }
            set
            {
                m_UsesAnimationStores = value;
                if (!value)
                {
                    foreach (AddOnEntry entry in this.Where(e => e.Name.Contains(AnimationStoreCreator)).ToList())
                        Remove(entry);
                }
            }
        }
    }
}

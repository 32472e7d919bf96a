/*
 * Lets the user edit the default session title name, description and title image, loading them
 * from the session's "datalink_defaults" XML and writing them back on close. The constructor reads
 * each key through GetChildKeyValue and falls back to localized strings or a default image found
 * on disk. Every change to TitleImage, from the constructor or from the file browser callback,
 * goes through OnTitleImageChanged, which derives the displayed file name and the preview bitmap.
 * Close_Click also stores the window position in user settings.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Xml.Linq;

using Components.UI.Config;
using Framework.UI.Localization;
using Components.UI.FileBrowsers;

namespace PrisaDex.XDControlPanel
{
    /// <summary>
    /// Configuration Panel
    /// </summary>
    public partial class ConfigDataLinkPanel : Window
    {
        public string TitleName
        {
            get { return (string)GetValue(TitleNameProperty); }
            set { SetValue(TitleNameProperty, value); }
        }

        public string TitleDescription
        {
            get { return (string)GetValue(TitleDescriptionProperty); }
            set { SetValue(TitleDescriptionProperty, value); }
        }

        public string TitleImage
        {
            get { return (string)GetValue(TitleImageProperty); }
            set { SetValue(TitleImageProperty, value); }
        }

        public ImageSource TitleImageSource
        {
            // if no image available, use default checkerboard background
            get { return (ImageSource)GetValue(TitleImageSourceProperty); }
            set { SetValue(TitleImageSourceProperty, value); }
        }

        public string TitleImageShortName
        {
            get { return (string)GetValue(TitleImageShortNameProperty); }
            set { SetValue(TitleImageShortNameProperty, value); }
        }

        /// <summary>
        /// The constructor overwrites the metadata defaults "Name", "Description" and "Image". Only
        /// TitleImage has a change callback.
        /// </summary>
        public static readonly DependencyProperty TitleNameProperty =
            DependencyProperty.Register("TitleName", typeof(string), typeof(ConfigDataLinkPanel), new PropertyMetadata("Name"));

        public static readonly DependencyProperty TitleDescriptionProperty =
            DependencyProperty.Register("TitleDescription", typeof(string), typeof(ConfigDataLinkPanel), new PropertyMetadata("Description"));

        public static readonly DependencyProperty TitleImageProperty =
            DependencyProperty.Register("TitleImage", typeof(string), typeof(ConfigDataLinkPanel), new PropertyMetadata("Image", new PropertyChangedCallback(OnTitleImageChanged)));

        public static readonly DependencyProperty TitleImageSourceProperty =
            DependencyProperty.Register("TitleImageSource", typeof(ImageSource), typeof(ConfigDataLinkPanel), new PropertyMetadata(null));

        // only used for visual representation of current image
        public static readonly DependencyProperty TitleImageShortNameProperty =
            DependencyProperty.Register("TitleImageShortName", typeof(string), typeof(ConfigDataLinkPanel), new PropertyMetadata(string.Empty));

        public ConfigDataLinkPanel()
        {
            InitializeComponent();

            // set default BG image if we have one
            string defaultFolderPath = string.Empty;
            // The first common-data directory that holds Default\Default Title Image.png wins; if
            // none has it, the path stays empty.
            foreach (string folder in DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.COMMON_DATA))
            {
                string defaultTestPath = Path.Combine(folder, "Default\\Default Title Image.png");
                if (File.Exists(defaultTestPath))
                {
                    defaultFolderPath = defaultTestPath;
                    break;
                }
            }
            // A missing element is replaced by an empty one, so every lookup below returns null
            // and every field takes its fallback.
            XElement data = SessionHandler.GetSessionHandler().GetXmlElement("datalink_defaults");
            if (data == null)
            {
                data = new XElement("datalink_defaults");
            }
           
            TitleName = GetChildKeyValue(data, "Session Title Name") ?? LocalizedString.GetStringResource("DefaultSessionTitleName");
            TitleDescription = GetChildKeyValue(data, "Session Title Description") ?? LocalizedString.GetStringResource("DefaultSessionTitleDescription");
            // Any value other than the literal metadata default "Image" counts as a change and
            // runs OnTitleImageChanged. With no stored value and no default file, this sets "" and
            // the short name becomes the localized "None".
            TitleImage = GetChildKeyValue(data, "Session Title Image") ?? defaultFolderPath;
        }

        /// <summary>
        /// Returns the value attribute of the first &lt;default&gt; child whose key attribute
        /// equals keyName. It returns null when root is null or childless, keyName is empty, no
        /// child matches, or the value is missing or empty. Example: &lt;default key="Session Title
        /// Name" value=""/&gt; yields null, so the caller uses the localized default.
        /// </summary>
        private string GetChildKeyValue(XElement root, string keyName)
        {
            string valuestr = null;
            if (root != null && root.HasElements)
            {
                if (!string.IsNullOrEmpty(keyName))
                {
                    var el = root.Elements("default").Where<XElement>((e) => { return e.Attribute("key")?.Value == keyName; }).FirstOrDefault();
                    if (el != null)
                    {
                        var attribute = el.Attribute("value");
                        if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
                        {
                            valuestr = attribute.Value;
                        }
                    }
                }
            }
            return valuestr;
        }

        private void WindowMove_DragHandler(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is down, so presses with any other
            // button do nothing here.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // The position is stored under the ConfigDataLinkDialog_Settings group before the XML
            // is built.
            UserHandler.GetUserHandler().SetAttribute("WindowLeft", Left.ToString(), "ConfigDataLinkDialog_Settings", false);
            UserHandler.GetUserHandler().SetAttribute("WindowTop", Top.ToString(), "ConfigDataLinkDialog_Settings", false);

            // Writes the same three keys the constructor reads, so the values saved here are what
            // the next instance loads.
            XElement data = new XElement("datalink_defaults",
                new XElement("default",
                    new XAttribute("key", "Session Title Name"),
                    new XAttribute("value", TitleName)),
                new XElement("default",
                    new XAttribute("key", "Session Title Description"),
                    new XAttribute("value", TitleDescription)),
                new XElement("default",
                    new XAttribute("key", "Session Title Image"),
                    new XAttribute("value", TitleImage))
                );


            SessionHandler session = SessionHandler.GetSessionHandler();
            // If there is no session or it is not initialized, the edits are dropped without
            // notice.
            if (session != null)
            {
                if (session.IsInitialized())
                {
                    session.SetXmlElement(data, true);
                }
            }

            // Setting the clip to an empty rectangle releases any cursor confinement before the
            // window closes.
            System.Windows.Forms.Cursor.Clip = System.Drawing.Rectangle.Empty;

            this.Close();
        }

        /// <summary>
        /// Opens the media browser on the stills for the title image; bg takes the choice.
        /// </summary>
        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            // Both shortcut arguments point the browser at stills. The selection reaches bg
            // through FileBrowserFinished.
            var fileBrowser = new Components.UI.FileBrowsers.FileBrowserHelper.XDFileBrowserController();
            fileBrowser.FileBrowserFinished += bg;
            fileBrowser.OpenFileBrowser(this, SelectionMode.Single, DirectoryProperties.ShortcutType.Still, DirectoryProperties.ShortcutType.Still);
        }

        /// <summary>
        /// Each non-null asset overwrites TitleImage in turn, so with several assets the last one
        /// wins, and an empty list leaves the image unchanged. The wait cursor covers these
        /// assignments and the image loads they trigger.
        /// </summary>
        private void bg(object s, Components.UI.FileBrowsers.FileBrowserHelper.XDFileBrowserController.FileBrowserChangedEventArgs ee)
        {

            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            if (ee.ListOfAssets.Count() > 0)
            {
                foreach (Components.UI.FileBrowsers.FileBrowserHelper.Asset AList in ee.ListOfAssets)
                {
                    if (AList != null)
                    {
                        this.TitleImage = AList.Filename;
                    }

                }
            }
            Mouse.OverrideCursor = null;

        }

        /// <summary>
        /// Example: "C:\Stills\logo.png" gives the short name "logo.png" and, if the file exists, a
        /// bitmap preview. A missing file keeps the name but clears the preview.
        /// </summary>
        private static void OnTitleImageChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as ConfigDataLinkPanel;
            if (control == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(control.TitleImage))
            {
                control.TitleImageShortName = LocalizedString.GetStringResource("None");
            }
            else
            {
                control.TitleImageShortName = Path.GetFileName(control.TitleImage);
            }

            if (string.IsNullOrEmpty(control.TitleImage) || !File.Exists(control.TitleImage))
            {
                control.TitleImageSource = null;
                return;
            }

            try
            {
                // new Uri needs an absolute path. A relative path or an unreadable image throws,
                // and the catch clears the preview. Freezing makes the bitmap immutable and usable
                // from any thread.
                BitmapImage bmp = new BitmapImage(new Uri(control.TitleImage));
                bmp.Freeze();
                control.TitleImageSource = bmp;
            }
            catch
            {
                control.TitleImageSource = null;
            }
        }
    }

}

/*
 * Builds a launcher button for one AppModel and binds the button to its own text, image,
 * running-status and capture-button properties, which notify through INotifyPropertyChanged. The
 * constructor collects the AppLaunchAction types that match the model, sets the button's look and
 * enabled state, and subscribes to the model's running, active and XML-update events. Those events
 * later refresh the same properties on the dispatcher. A click runs the collected launch actions
 * if the app isn't running, asks the model to launch or restore, and sends an "_open" shortcut
 * macro for the window's workspace. The close and capture-menu handlers stop the app or forward
 * the request to AppDesktopWindow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Components.UI.VideoControls.AppDesktop.AppLaunchActions;
using Components.UI.Shortcuts;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// Interaction logic for AppIcon.xaml
    /// </summary>
    public partial class AppIcon : Button, INotifyPropertyChanged
    {
        public readonly AppModel ParentModel;
        /// <summary>
        /// Filled once in the constructor and run in list order on a click when the app isn't
        /// running.
        /// </summary>
        private readonly List<AppLaunchAction> launchActions = new List<AppLaunchAction>();

        static AppIcon()
        {
            // The static constructor runs AppLaunchAction.Init once, before the first AppIcon is
            // built.
            AppLaunchAction.Init();
        }

        public AppIcon(AppModel parent, int count, double width)
        {
            InitializeComponent();
            // Web-hosted apps need WebView2; without it the model's button is flagged disabled,
            // the icon is dimmed and each click opens a popup above it, while the click handler
            // added later is still attached.
            if (!ProcessOrchestrator.WebView2Installed && parent.WebHosted)
            {
                parent.ButtonIsEnabled = false;
                Opacity = 0.5;
                this.Click += (c, d) =>
                {
                    Popup p = new Popup()
                    {
                        Placement = System.Windows.Controls.Primitives.PlacementMode.Top,
                        PlacementTarget = this,
                        VerticalOffset = -5,
                        HorizontalOffset = 5,
                        StaysOpen = true
                    };
                    p.Child = new WebviewPopupUserControl(p);
                    p.IsOpen = true;
                };
            }

            // Scans the AppLaunchAction assembly for concrete subclasses that carry the target
            // attribute; any exception is swallowed, keeping whatever actions were added before
            // it.
            try
            {
                // Load all types that are derived from AppLaunchAction
                typeof(AppLaunchAction).Assembly.GetTypes()
                .Where(x => typeof(AppLaunchAction).IsAssignableFrom(x) && !x.IsAbstract
                    && x.GetCustomAttributes<AppLaunchActionTargetAttribute>(false).Any()
                    ).ToList().ForEach((x) =>
                    {
                        // Only types whose attribute Target equals this model's FC4Name are
                        // created, and Activator.CreateInstance needs a public parameterless
                        // constructor.
                        if (!x.GetCustomAttribute<AppLaunchActionTargetAttribute>(false).Target.Equals(parent.FC4Name))
                            return;

                        AppLaunchAction actionclass = (AppLaunchAction)Activator.CreateInstance(x);
                        launchActions.Add(actionclass);
                    });
            }
            catch
            {

            }

            ParentModel = parent;

            Click += new RoutedEventHandler(ZalviriaIcon_Click);
            ParentModel.IsRunningChanged += new EventHandler<bool>(Parent_IsRunningChanged);
            ParentModel.XmlPropertiesUpdated += new EventHandler(ParentModel_XmlPropertiesUpdated);
            ParentModel.IsActiveChanged += ParentModel_IsActiveChanged;

            // An empty ExePath marks the app as not installed, except for the "app_zoom" prefix;
            // ShortcutPrefix is dereferenced here, so it must not be null.
            if (string.IsNullOrEmpty(parent.ExePath) && !ParentModel.ShortcutPrefix.Equals("app_zoom"))
            {
                Opacity = 0.75;
                ToolTip = parent.DisplayName + " is not installed on this machine.";
            }

            // Image precedence: the file at IconPath, then GeneratedIcon, then the built-in pack
            // images for "app_zoom" and for names ending in "regbrowser" or "facetime", with each
            // later source overriding the earlier ones.
            if (ParentModel.IconPath != null && File.Exists(ParentModel.IconPath))
                ButtonImageSrc = new ImageSourceConverter().ConvertFromString(ParentModel.IconPath) as ImageSource;

            if (ParentModel.GeneratedIcon != null)
                ButtonImageSrc = ParentModel.GeneratedIcon;

            try
            {
                if (ParentModel.ShortcutPrefix.Equals("app_zoom"))
                    ButtonImageSrc = new BitmapImage(new Uri("pack://application:,,,/Components.UI.VideoControls;Component/AppDesktop/Help/HelpImages/Zoom_Badge.png"));
                else if (ParentModel.FC4Name.EndsWith("regbrowser"))
                    ButtonImageSrc = new BitmapImage(new Uri("pack://application:,,,/Components.UI.VideoControls;Component/AppDesktop/Help/HelpImages/WebLinkIcon.png"));
                else if (ParentModel.FC4Name.EndsWith("facetime"))
                    ButtonImageSrc = new BitmapImage(new Uri("pack://application:,,,/Components.UI.VideoControls;Component/AppDesktop/Help/HelpImages/Help_Logo_FaceTime.png"));
            }
            catch (Exception)
            {
                //Dont need this icon so if we cant load it then whatever
            }
            // Seeds the running indicator from the current state, because the event reports only
            // later changes.
            Parent_IsRunningChanged(this, ParentModel.IsRunning);

            // Binding the button to itself makes the XAML bindings resolve to ButtonText,
            // ButtonImageSrc and the other properties below.
            DataContext = this;

            // GroupName is used only once priority data is loaded and the name is non-empty;
            // ParentModel_XmlPropertiesUpdated repeats this rule.
            if (ParentModel.PriorityLoaded && !string.IsNullOrEmpty(ParentModel.GroupName))
                ButtonText = ParentModel.GroupName;
            else
                ButtonText = ParentModel.DisplayName;

            // A disabled app is both disabled and collapsed; nothing here re-enables or re-shows
            // it if IsDisabled later turns false.
            if (ParentModel.IsDisabled) IsEnabled = !ParentModel.IsDisabled;
            if (ParentModel.IsDisabled) this.Visibility = Visibility.Collapsed;

            ShowCaptureMenuButton = ParentModel.IsRegionCaptureApp;

            // Splits the width equally, e.g. 600 with count 4 gives MaxWidth 150; a count of 0
            // gives positive infinity through double division.
            this.MaxWidth = width / count;
        }

        private void ParentModel_IsActiveChanged(object sender, bool e)
        {
            var value = sender as AppModel;

            // If the template has no element named IsActiveRect, the event is ignored.
            var activeRect = (Rectangle)Template.FindName("IsActiveRect", this);
            if (activeRect != null)
            {

                // The change is queued to the dispatcher at Input priority; the rectangle shows
                // only when the event value is true and the sender's IsActiveApp is set, and
                // Hidden keeps its layout space.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (e && value.IsActiveApp)
                        activeRect.Visibility = Visibility.Visible;
                    else
                        activeRect.Visibility = Visibility.Hidden;
                }), System.Windows.Threading.DispatcherPriority.Input);
            }
        }

        /// <summary>
        /// Reapplies the constructor's text, enabled, generated-icon and visibility rules after an
        /// XML update; the pack-image overrides aren't reapplied, so a GeneratedIcon replaces them
        /// here.
        /// </summary>
        private void ParentModel_XmlPropertiesUpdated(object sender, EventArgs e)
        {
            if (ParentModel.PriorityLoaded && !string.IsNullOrEmpty(ParentModel.GroupName))
                ButtonText = ParentModel.GroupName;
            else
                ButtonText = ParentModel.DisplayName;

            if (ParentModel.IsDisabled) IsEnabled = !ParentModel.IsDisabled;
            if (ParentModel.GeneratedIcon != null) ButtonImageSrc = ParentModel.GeneratedIcon;
            if (ParentModel.IsDisabled) this.Visibility = Visibility.Collapsed;
        }

        private void ZalviriaIcon_Click(object sender, RoutedEventArgs e)
        {
            // Launch actions run only when the app isn't already running; the launch try count is
            // then reset before the model launches or toggles the window.
            if (!ParentModel.IsRunning)
                launchActions.ForEach((x) => x.DoAction());

            ParentModel.ResetLaunchTryCount();
            ParentModel.LaunchNormalizeOrMinimize(Window.GetWindow(this), false);

            // Apps without a shortcut prefix send no macro, and neither does a negative workspace.
            if (string.IsNullOrEmpty(ParentModel.ShortcutPrefix))
                return;

            int workspace = ProcessOrchestrator.Workspace(Window.GetWindow(this));
            if (workspace >= 0)
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(ParentModel.ShortcutPrefix + "_open", workspace);
        }

        private void Parent_IsRunningChanged(object sender, bool e)
        {
            // The status indicator is visible while the app runs and collapsed otherwise.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ButtonStatusVisibility = e ? Visibility.Visible : Visibility.Collapsed;
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        private string m_buttonText;
        public string ButtonText
        {
            get { return m_buttonText; }
            set
            {
                // A null or empty current text always takes the new value and notifies again, so
                // only repeats of non-empty text are skipped.
                if (!string.IsNullOrEmpty(m_buttonText) && m_buttonText.Equals(value))
                    return;

                m_buttonText = value;
                NotifyPropertyChanged("ButtonText");
            }
        }

        private ImageSource m_buttonImageSrc;
        public ImageSource ButtonImageSrc
        {
            get { return m_buttonImageSrc; }
            set
            {
                // Compares references, so a new ImageSource for the same file still notifies.
                if (m_buttonImageSrc == value)
                    return;

                m_buttonImageSrc = value;
                NotifyPropertyChanged("ButtonImageSrc");
            }
        }

        private Visibility m_buttonStatusVisibility;
        public Visibility ButtonStatusVisibility
        {
            get { return m_buttonStatusVisibility; }
            set
            {
                if (m_buttonStatusVisibility == value)
                    return;

                m_buttonStatusVisibility = value;
                NotifyPropertyChanged("ButtonStatusVisibility");
            }
        }

        private bool m_showCaptureMenuButton = false;
        public bool ShowCaptureMenuButton
        {
            get { return m_showCaptureMenuButton; }
            set
            {
                if (m_showCaptureMenuButton == value)
                    return;

                m_showCaptureMenuButton = value;
                NotifyPropertyChanged("ShowCaptureMenuButton");
            }
        }

        #endregion

        private void AppIconCloseHandler(object sender, RoutedEventArgs e)
        {
            if (ParentModel == null) return;

            ParentModel.StopApp();
            // Marking the event handled stops it bubbling on to outer handlers.
            e.Handled = true;

            // The "_close" macro goes out with null event args and no workspace lookup, unlike the
            // open path.
            if (!string.IsNullOrEmpty(ParentModel.ShortcutPrefix))
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(ParentModel.ShortcutPrefix + "_close", (ShortcutEventArgs)null);
        }

        private void AppIconCaptureMenuHandler(object sender, RoutedEventArgs e)
        {
            // Ignored and left unhandled while ButtonIsEnabled is false, as set for web-hosted
            // apps without WebView2.
            if (ParentModel == null || ParentModel.ButtonIsEnabled == false)
                return;

            e.Handled = true;

            // Only an AppDesktopWindow host can show the capture menu; any other host drops the
            // request.
            var mdw = Window.GetWindow(this) as AppDesktopWindow;
            if (mdw == null)
                return;

            mdw.CaptureMenuRequest(this);
        }
    }
}

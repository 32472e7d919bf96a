/*
 * Code-behind for a per-app widget with a live toggle, relearn and assign-callers buttons, a
 * colour-group menu and a help popup. The constructor takes an AppModel and does three things: it
 * picks a help control by reflection, snapshots the colour menu items and copies flags and names
 * from the model. User actions mostly become public events for the host to handle. SetColorGroup
 * keeps the menu checks, the two group brushes and ColorGroupChanged in step. The help toggle
 * button and HelpPopup drive each other, and closing or unloading resets the help animations.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Components.UI.Styles;
using Components.UI.VideoControls.AppDesktop.Help;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.UnifiedDisplayManager;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// Code-behind class file for the AppDesktopWidgetControl.xaml.
    /// </summary>
    public partial class AppDesktopWidgetControl
    {
        /// <summary>
        /// Raised from OnLiveButtonCheckedChanged with the button's checked state; an indeterminate
        /// (null) state is reported as false.
        /// </summary>
        public event   EventHandler<bool> IsLiveChanged;
        public event   EventHandler       RelearnRequested;
        public event   EventHandler       AssignCallersRequested;
        public event   EventHandler       LiveButtonClicked;
        /// <summary>
        /// ColorGroupClicked fires only from a menu click, while ColorGroupChanged fires on every
        /// SetColorGroup call.
        /// </summary>
        public event   EventHandler<ColorGroup>       ColorGroupClicked;
        public event   EventHandler<ColorGroup>       ColorGroupChanged;
        public string  categoryName;
        /// <summary>
        /// Set from the model's DisplayName in the constructor and copied into the help controls on
        /// each Loaded.
        /// </summary>
        public string  appName;
        public bool    helpIsOpen;

        /// <summary>
        /// Fixed snapshot of ColorGroupRoot's items taken in the constructor; items added to the
        /// menu later are never checked or unchecked by SetColorGroup.
        /// </summary>
        private readonly ReadOnlyCollection<MenuItem> colorGroupMenuItems;
        private readonly AppModel                     parentModel;

        #region Dependency Property Setup

        /// <summary>
        /// The default brush is looked up in application resources during static initialisation, so
        /// Application.Current and this key must exist by then; FindResource throws when the key is
        /// missing.
        /// </summary>
        public static readonly DependencyProperty GroupColorProperty =
            DependencyProperty.Register("GroupColor",
                typeof(Brush), typeof(AppDesktopWidgetControl),
                new PropertyMetadata(Application.Current.FindResource("UILevel5Brush")));

        public static readonly DependencyProperty GroupColorROProperty =
            DependencyProperty.Register("GroupColorRO",
                typeof(Brush), typeof(AppDesktopWidgetControl),
                new PropertyMetadata(Application.Current.FindResource("UILevel5HIBrush")));

        public static readonly DependencyProperty AppSimpleNameProperty =
            DependencyProperty.Register("AppSimpleName",
                typeof(string), typeof(AppDesktopWidgetControl),
                new PropertyMetadata(null));

        public static readonly DependencyProperty CallersMessageProperty =
            DependencyProperty.Register("CallersMessage",
                typeof(string), typeof(AppDesktopWidgetControl),
                new PropertyMetadata(null));

        /// <summary>
        /// These flags default to true until the constructor overwrites them from the model.
        /// </summary>
        public static readonly DependencyProperty HasCallersProperty =
            DependencyProperty.Register("HasCallers",
                typeof (bool), typeof (AppDesktopWidgetControl),
                new PropertyMetadata(true));
        
        public static readonly DependencyProperty IsWebBrowserProperty =
            DependencyProperty.Register("IsWebBrowser",
                typeof (bool), typeof (AppDesktopWidgetControl),
                new PropertyMetadata(true));
        
        public static readonly DependencyProperty IsSkypeTxProperty = 
            DependencyProperty.Register("IsSkypeTx",
                typeof (bool), typeof (AppDesktopWidgetControl),
                new PropertyMetadata(true));
        
        public static readonly DependencyProperty IsFaceTimeProperty = 
            DependencyProperty.Register("IsFaceTime",
                typeof (bool), typeof (AppDesktopWidgetControl),
                new PropertyMetadata(true));
        
        public static readonly DependencyProperty HelpContentProperty = 
            DependencyProperty.Register("HelpContent",
                typeof (HelpControl), typeof (AppDesktopWidgetControl),
                new PropertyMetadata(null));

        public bool HasCallers
        {
            get { return (bool) GetValue(HasCallersProperty); }
            set { SetValue(HasCallersProperty, value); }
        }

        /// <summary>
        /// The private setters mean only this class, in practice the constructor, assigns these
        /// model-derived flags.
        /// </summary>
        public bool IsWebBrowser
        {
            get { return (bool) GetValue(IsWebBrowserProperty); }
            private set { SetValue(IsWebBrowserProperty, value); }
        }

        public bool IsSkypeTx
        {
            get { return (bool) GetValue(IsSkypeTxProperty); }
            private set { SetValue(IsSkypeTxProperty, value); }
        }

        public bool IsFaceTime
        {
            get { return (bool) GetValue(IsFaceTimeProperty); }
            private set { SetValue(IsFaceTimeProperty, value); }
        }

        public Brush GroupColor
        {
            get { return (Brush)GetValue(GroupColorProperty); }
            set { SetValue(GroupColorProperty, value); }
        }

        public Brush GroupColorRO
        {
            get { return (Brush)GetValue(GroupColorROProperty); }
            set { SetValue(GroupColorROProperty, value); }
        }

        public string AppSimpleName
        {
            get { return (string)GetValue(AppSimpleNameProperty); }
            set { SetValue(AppSimpleNameProperty, value); }
        }

        public string CallersMessage
        {
            get { return (string)GetValue(CallersMessageProperty); }
            set { SetValue(CallersMessageProperty, value); }
        }

        /// <summary>
        /// Setting IsChecked in code raises the toggle button's Checked/Unchecked events, so
        /// handlers attached to them run just as they would for a click.
        /// </summary>
        public void ToggleMouseCapture(bool isChecked)
        {
            LiveButton.IsChecked = isChecked;
        }

        public void SetColorGroup(ColorGroup cGrp)
        {
            NetUtilities.InvokeIfNecessary(() =>
            {
                foreach (MenuItem menuItem in colorGroupMenuItems)
                {
                    ColorGroup color;
                    // Each item's Tag is parsed as a ColorGroup name; a tag that fails to parse
                    // leaves that item untouched. For cGrp RED, the item tagged "RED" becomes
                    // checked and one tagged "GOLD" unchecked.
                    if (Enum.TryParse(menuItem.Tag.ToString(), out color))
                        menuItem.IsChecked = color == cGrp;
                }
                // Raised before the brushes change, so a handler reading GroupColor still sees the
                // previous group's brush.
                ColorGroupChanged?.Invoke(this,cGrp);
                // A ColorGroup value with no case here leaves both brushes as they were.
                // TryFindResource yields null for a missing key, which would clear the brush.
                switch (cGrp)
                {
                    case ColorGroup.NONE:
                        GroupColor = TryFindResource("UILevel5Brush") as Brush;
                        GroupColorRO = TryFindResource("UILevel5HIBrush") as Brush;
                        break;
                    case ColorGroup.RED:
                        GroupColor = TryFindResource("UIGroupRedBrush") as Brush;
                        GroupColorRO = TryFindResource("UIGroupRedHIBrush") as Brush;
                        break;
                    case ColorGroup.GOLD:
                        GroupColor = TryFindResource("UIGroupGoldBrush") as Brush;
                        GroupColorRO = TryFindResource("UIGroupGoldHIBrush") as Brush;
                        break;
                    case ColorGroup.BLUE:
                        GroupColor = TryFindResource("UIGroupBlueBrush") as Brush;
                        GroupColorRO = TryFindResource("UIGroupBlueHIBrush") as Brush;
                        break;
                    case ColorGroup.GREEN:
                        GroupColor = TryFindResource("UIGroupGreenBrush") as Brush;
                        GroupColorRO = TryFindResource("UIGroupGreenHIBrush") as Brush;
                        break;
                }
            });
        }

        public HelpControl HelpContent
        {
            get { return (HelpControl) GetValue(HelpContentProperty); }

            set { SetValue(HelpContentProperty, value); }
        }

        #endregion

        public AppDesktopWidgetControl(AppModel refModel)
        {          
            // Named elements such as ColorGroupRoot and HelpWindow only exist after
            // InitializeComponent, so it must run before the steps below.
            InitializeComponent();

            DataContext = this;
            parentModel = refModel;
            
            // Scans this assembly for concrete HelpControl types whose HelpTargetAttribute target
            // equals the model's FC4Name.
            List<Type> helpControls =
                base.GetType()
                    .Assembly.GetTypes()
                    .Where(x => typeof(HelpControl).IsAssignableFrom(x) && x.IsAbstract == false)
                    .Where(x => x.GetCustomAttribute<HelpTargetAttribute>(false).Target.Equals(refModel.FC4Name)).ToList();
            // If several types match, the first in GetTypes order is instantiated; with no match
            // HelpContent stays null.
            if(helpControls.Any())
               HelpContent = (HelpControl)Activator.CreateInstance(helpControls[0]);
            // Browser help can close the help popup itself through its plugin-clicked event.
            if (HelpContent is AppDesktopBrowserHelp browserHelp)
            {
                browserHelp.PluginClickedEvent += BrowserHelp_PluginClickedEvent;
            }
           
            // The copy must precede SetColorGroup, which iterates colorGroupMenuItems.
            var menuItems = new MenuItem[ColorGroupRoot.Items.Count];
            ColorGroupRoot.Items.CopyTo(menuItems, 0);
            colorGroupMenuItems = new ReadOnlyCollection<MenuItem>(menuItems);

            // No outside code can have subscribed yet, so the ColorGroupChanged raised here
            // reaches no handler; it only sets the initial checks and brushes.
            SetColorGroup(ColorGroup.NONE);
            IsSkypeTx = refModel.IsSkypeTx;
            IsWebBrowser = refModel.IsWebBrowser;
            // The suffix test is case-sensitive. A FaceTime app gets no HelpWindow.
            IsFaceTime = refModel.FC4Name.EndsWith("facetime");
            if (IsFaceTime)
                HelpWindow.Visibility = Visibility.Collapsed;
            AppSimpleName = refModel.FC4Name;
            appName = refModel.DisplayName;
            this.Loaded += AppDesktopWidgetControl_Loaded;
            this.Unloaded += AppDesktopWidgetControl_Unloaded;
            HelpPopup.Opened += HelpPopup_Opened;
            HelpPopup.Closed += HelpPopup_Closed;
            HelpToggleButton.Checked += HelpToggleButton_Checked;
            HelpToggleButton.Unchecked += HelpToggleButton_Unchecked;
            
            // The browser message replaces the default assign-callers text for web-browser apps.
            CallersMessage = LocalizedString.GetStringResource("AppDesktopAssignCallers");
            if (IsWebBrowser)
            {
                CallersMessage = LocalizedString.GetStringResource("AppDesktopAssignBrowser");
            }
        }

        private void BrowserHelp_PluginClickedEvent(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Acts only when this widget is hosted directly in a Popup that has a child.
        /// </summary>
        private void HelpPopup_Opened(object sender, EventArgs e)
        {
            var handle = parentModel.GetHwnd();
            if (this.Parent is Popup popup)
            {
                if (popup.Child == null)
                    return;

                // With no window handle from the model, the help popup cannot be placed, so it is
                // closed again at once and the toggle is unchecked to match.
                if (handle == IntPtr.Zero)
                {
                    HelpPopup.IsOpen = false;
                    HelpToggleButton.IsChecked = false;
                    return;
                }
                // Centres the help on the display that holds the app's window.
                var display = DisplayManager.GetDisplayFromHwnd(handle);
                display.CenterPopupOnDisplay(HelpPopup);
            }
        }

        private void AppDesktopWidgetControl_Unloaded(object sender, RoutedEventArgs e)
        {
            HelpWindow.ResetAnimation();
            HelpContent?.ResetAnimation();
        }

        /// <summary>
        /// Runs on every Loaded, so the names are reapplied each time the control re-enters the
        /// visual tree, and the burger menu is re-checked.
        /// </summary>
        private void AppDesktopWidgetControl_Loaded(object sender, RoutedEventArgs e)
        {
            BurgerMenu.IsChecked = true;
            HelpWindow.ApplicationName = appName;
            HelpWindow.ApplicationTag = AppSimpleName;
            // HelpWindow always gets the names, while the optional HelpContent gets them only when
            // a match was found.
            if (HelpContent == null) return;
            HelpContent.ApplicationName = appName;
            HelpContent.ApplicationTag = AppSimpleName;
        }

        /// <summary>
        /// Unchecking here keeps the toggle in step however the popup was closed.
        /// </summary>
        private void HelpPopup_Closed(object sender, EventArgs e)
        {
            HelpWindow.ResetAnimation();
            HelpContent?.ResetAnimation();
            HelpToggleButton.IsChecked = false;
        }
        
        /// <summary>
        /// Shared by callers and BrowserHelp_PluginClickedEvent. Unchecking the toggle raises
        /// HelpToggleButton_Unchecked, which sets IsOpen false again without harm.
        /// </summary>
        public void Close()
        {
            if (HelpPopup == null)
                return;
            HelpPopup.IsOpen = false;
            HelpToggleButton.IsChecked = false;
        }

        /// <summary>
        /// Setter only; there is no way to read the live state back through this property.
        /// </summary>
        public bool IsLive
        {
            set
            {
                if (LiveButton == null) return;
                LiveButton.IsChecked = value;
            }
        }

        /// <summary>
        /// The routed event args are forwarded as the plain EventArgs of LiveButtonClicked.
        /// </summary>
        private void OnLiveButtonClicked(object sender, RoutedEventArgs e)
        {
            LiveButtonClicked?.Invoke(this,e);
        }

        private void OnRelearnButtonClicked(object sender, RoutedEventArgs e)
        {
            RelearnRequested?.Invoke(this, new EventArgs());
        }

        private void OnAssignCallersButtonClicked(object sender, RoutedEventArgs e)
        {
            AssignCallersRequested?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Reports the new checked state whether the change came from a click, ToggleMouseCapture
        /// or IsLive.
        /// </summary>
        private void OnLiveButtonCheckedChanged(object sender, RoutedEventArgs e)
        {
            ToggleButton button = (ToggleButton)sender;
            if (button == null)
                return;
            IsLiveChanged?.Invoke(this,button.IsChecked ?? false);
        }

        /// <summary>
        /// The clicked item's Tag is parsed as a ColorGroup. Subscribers get ColorGroupClicked
        /// first, then ColorGroupChanged from SetColorGroup, so one click raises both.
        /// </summary>
        private void Group_Click(object sender, RoutedEventArgs e)
        {
            ColorGroup group;
            if (Enum.TryParse((sender as MenuItem).Tag.ToString(), out @group))
            {
                ColorGroupClicked?.Invoke(this,group);
                SetColorGroup(group);
            }
        }

        /// <summary>
        /// The toggle drives the popup here, and HelpPopup_Closed drives the toggle back.
        /// </summary>
        private void HelpToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            HelpPopup.IsOpen = true;
        }

        private void HelpToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            HelpPopup.IsOpen = false;
        }

        /// <summary>
        /// Resets animations only on loaded help controls; closing the popup also triggers
        /// HelpPopup_Closed, which resets them again.
        /// </summary>
        private void HelpClose(object sender, RoutedEventArgs e)
        {
            HelpPopup.IsOpen = false;
            HelpToggleButton.IsChecked = false;
            if(HelpWindow.IsLoaded)
              HelpWindow.ResetAnimation();
            if (HelpContent != null && HelpContent.IsLoaded)
                HelpContent?.ResetAnimation();
        }
    }
}

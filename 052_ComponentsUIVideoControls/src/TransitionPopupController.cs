using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using Components.UI.Controls;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Interfaces;
using FrameWork.Versions.CLR;
using Components.UI.Config;
using System.IO;
using System.Linq;
using Components.UI.FileBrowsers.FileBrowserHelper;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// An object that holds the popup and menu item for the transitions and 
    /// controls to browse for animation transitions.
    /// </summary>
    public partial class TransitionPopupController: FrameworkElement, ISelectsTransition
    {
        #region Fields
        public static readonly DependencyProperty TransitionNameProperty = DependencyProperty.Register("TransitionName", typeof(string), typeof(TransitionPopupController), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty TransitionPathProperty = DependencyProperty.Register("TransitionPath", typeof(string), typeof(TransitionPopupController), new UIPropertyMetadata(string.Empty, OnPathChanged));
        public const string BrowseOption = "Browse ...";
        /// <summary>
        /// Newest path on top. Duplicates are removed only when the menu is built, so the stack
        /// keeps every push.
        /// </summary>
        Stack<string> RecentPaths = new Stack<string>(5);
        #endregion  //  Fields

        #region Events
        /// <summary>
        /// Subscriptions are discarded, so this controller never raises direction changes.
        /// </summary>
        public event EventHandler<TransitionDirectionChangedEventArgs> TransitionDirectionChanged
        {
            add
            {
                // Do nothing
            }
            remove
            {
                // Do nothing
            }
        }
        #endregion Events

        #region Properties
        public string TransitionName
        {
            get { return (string)GetValue(TransitionNameProperty); }
            set { SetValue(TransitionNameProperty, value); }
        }

        public string TransitionPath
        {
            get { return (string)GetValue(TransitionPathProperty); }
            set { SetValue(TransitionPathProperty, value); }
        }

        public Popup MenuPopup
        {
            get;
            set;
        }

        public Menu TransMenu
        {
            get;
            set;
        }

        public eTransitionTypes TransitionType { get; set; }
        public DependencyProperty GetTransitionNameProperty()
        {
            return TransitionNameProperty;
        }

        public DependencyProperty GetTransitionPathProperty()
        {
            return TransitionPathProperty;
        }
        #endregion Properties

        #region Constructors
        /// <summary>
        /// Both arguments must be non-null. The popup's Opened event rebuilds the menu, and the
        /// menu is filled into transMenu.
        /// </summary>
        public TransitionPopupController(Popup menuPopup, Menu transMenu)
        {
            MenuPopup = menuPopup;
            TransMenu = transMenu;

            MenuPopup.Opened += PopupOpened;
        }
        #endregion Constructors

        #region Methods        
        public void PingPongReverse()
        {

        }
        public void ToggleReverse()
        {

        }

        public void TogglePingPong()
        {

        }

        /// <summary>
        /// Shows up to five distinct recent paths, newest first, then a separator if there are any,
        /// then the Browse entry.
        /// </summary>
        private void PopulateDropdownMenu()
        {
            TransMenu.Items.Clear();
            foreach (string path in RecentPaths.Distinct().Take(5))
            {
                AddMenuOption(path, Path.GetFileNameWithoutExtension(path));
            }

            if (RecentPaths.Count > 0)
            {
                AddSeparator();
            }

            AddMenuOption(BrowseOption, BrowseOption);
        }

        private void PopupOpened(object sender, EventArgs e)
        {
            PopulateDropdownMenu();
        }

        private void MenuItemClicked(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;

            // The header is compared as text. A recent file whose name without extension matches
            // BrowseOption would be treated as Browse.
            if ((item.Header as string).Equals(BrowseOption))
            {
                OpenFileBrowser();
            }
            else
            {
                
                RecentPaths.Push(item.Tag as string);
                this.TransitionPath = item.Tag as string;
            }

            // Closes the popup after either choice, including Browse, so the file browser result
            // arrives with the menu already closed.
            this.MenuPopup.IsOpen = false;
        }

        private void OpenFileBrowser()
        {
            TransitionFileBrowser.Open(this, false, FileBrowserChanges);
        }

        private void AddMenuOption(string path, string header)
        {
            Style menuItemStyle = ControlsHelper.FindEntryOfTypeInZennoNiaStyles<Style>("DropDownMenuItem");

            MenuItem newItem = new MenuItem()
            {
                Style = menuItemStyle,
                Header = header,
                Tag = path
            };

            newItem.Click += MenuItemClicked;

            TransMenu.Items.Add(newItem);
        }

        /// <summary>
        /// An empty or null path leaves TransitionName unchanged.
        /// </summary>
        protected static void OnPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            TransitionPopupController transitionEditor = o as TransitionPopupController;
            if (transitionEditor != null)
            {
                if (!string.IsNullOrEmpty(transitionEditor.TransitionPath))
                    transitionEditor.TransitionName = System.IO.Path.GetFileNameWithoutExtension(transitionEditor.TransitionPath);
            }
        }

        private void AddSeparator()
        {
            Separator separator = new Separator()
            {
                Width = 120,
                Height = 2
            };

            TransMenu.Items.Add(separator);
        }      

        #endregion  //  Methods

        /// <summary>
        /// Processes the result of a file browser operation, updates the transition path, 
        /// and manages recent paths. Displays a notification if an error occurs or if an unsupported effect type is selected.
        /// </summary>
        /// <param name="sender">The source of the event, typically the file browser controller.</param>
        /// <param name="e">Event arguments containing the list of selected assets or any errors encountered.</param>
        private void FileBrowserChanges(object sender, XDFileBrowserController.FileBrowserChangedEventArgs e)
        {
            // An error is reported, but processing still continues with whatever assets came back.
            if (!string.IsNullOrEmpty(e.Error))
            {
                NotificationSystem.Instance.AddMessage("Unhandled Filebrowser Exception: " + e.Error, PriorityLevel.Important);
            }

            // Any count other than one is ignored, so nothing changes on an empty result.
            if (e.ListOfAssets.Count() == 1) // Always single selection.
            {
                // The path is set only after the animated-effects check, so a refused .effect file
                // does not become the current transition and is kept out of the recent list.
                string selectedPath = e.ListOfAssets.FirstOrDefault().Filename;
                if (!string.IsNullOrEmpty(selectedPath))
                {
                    // Check if animation_effects are enabled.
                    if (Access.Setting("/animated_effects/enabled").ToLower() == "true")
                    {
                        // Animated effects are enabled, proceed.
                        this.TransitionPath = selectedPath;
                        RecentPaths.Push(this.TransitionPath);
                    }
                    else
                    {
                        // Show a notification if an animated effect file is selected and animated effects are disabled.
                        string fileExtension = Path.GetExtension(selectedPath).ToLower();

                        // The setting is compared case-insensitively with "true"; any other value
                        // counts as disabled. The extension is lower-cased, so ".EFFECT" is
                        // refused as well.
                        if (fileExtension == ".effect")
                        {
                            NotificationSystem.Instance.AddMessage("Unsupported effect", PriorityLevel.Verbose);
                        }
                        else
                        {
                            // For non-effect files, proceed as normal.
                            this.TransitionPath = selectedPath;
                            RecentPaths.Push(this.TransitionPath);
                        }
                    }
                }
            }
        }
    }
}

/*
 * Edits a single transition. The user picks a transition file from a dropdown of recent paths or
 * from a file browser, which sets TransitionPath, and its change callback derives TransitionName
 * from the file name. The direction checkboxes are wired on the first Loaded event unless the type
 * is DSK or VI_OVERLAY. They keep Normal and Reverse from both being checked and raise
 * TransitionDirectionChanged with the current states. The RecentPaths stack is written by menu
 * clicks and the browser callback, and it is read each time the dropdown popup opens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.FileBrowsers.FileBrowserHelper;
using Components.UI.VideoControls.Interfaces;
using Components.UI.WindowedControls;
using FrameWork.Versions.CLR;


namespace Components.UI.VideoControls
{
    /// <summary>
    /// Represents a panel to edit transition settings with various functionalities.
    /// </summary>
    public partial class EditTransitionPanel : UserControl, ISelectsTransition
    {
        #region Fields

        /// <summary>
        /// Filled on the first Loaded event with the direction checkboxes of Direction_Grid; stays empty
        /// when that grid is collapsed for DSK or VI_OVERLAY.
        /// </summary>
        List<CheckBox> ListOfDirectionCheckBoxes = new List<CheckBox>(3);
        /// <summary>
        /// Guards TheEditPanel_Loaded because WPF can raise Loaded more than once for the same
        /// element. Without the guard, the handlers would be attached again and the checkboxes
        /// added twice, so one click would raise TransitionDirectionChanged extra times.
        /// </summary>
        private bool m_Loaded = false;
        public static readonly DependencyProperty TransitionNameProperty = DependencyProperty.Register("TransitionName", typeof(string), typeof(EditTransitionPanel), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// Registering OnPathChanged here means every set, from code or a binding, also updates
        /// TransitionName.
        /// </summary>
        public static readonly DependencyProperty TransitionPathProperty = DependencyProperty.Register("TransitionPath", typeof(string), typeof(EditTransitionPanel), new UIPropertyMetadata(string.Empty, OnPathChanged)); 
        /// <summary>
        /// Used as both the header and the tag of the last menu item; MenuItemClicked compares the
        /// header to this text to tell Browse apart from a recent path.
        /// </summary>
        public const string BrowseOption = "Browse ...";
        /// <summary>
        /// Newest path on top. The capacity of 5 is only the initial size, so pushes are not capped
        /// and repeats are kept; PopulateDropdownMenu removes duplicates and shows at most five.
        /// </summary>
        Stack<string> RecentPaths = new Stack<string>(5);
        #endregion  //  Fields

        #region Events

        public event EventHandler<TransitionDirectionChangedEventArgs> TransitionDirectionChanged;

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

        public EditTransitionPanel()
        {
            InitializeComponent();

            // Runs after InitializeComponent so that the popups declared in XAML already exist to
            // be found.
            ControlsHelper.FindAllCntrlsOfTypeTAndDoAction<Popup>(this, (popup) => PopupHelper.SetAttach(popup, true));
        }

        #endregion Constructors

        #region Methods

        private void TheEditPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer, no handlers are wired and m_Loaded stays false.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            if (m_Loaded)
                return;

            m_Loaded = true;

            // TransitionType is read here, not in the constructor, because a value that the host
            // or its XAML sets is applied only after construction.
            if (TransitionType == eTransitionTypes.DSK || TransitionType == eTransitionTypes.VI_OVERLAY)
            {
                Direction_Grid.Visibility = Visibility.Collapsed;
            }
            else
            {
                // A user click on a box raises Checked or Unchecked before Click, and Click may
                // uncheck the other box. One click can therefore raise several
                // TransitionDirectionChanged events, and the last one carries the final state.
                ControlsHelper.FindAllCntrlsOfTypeTAndDoAction<CheckBox>(Direction_Grid, (checkbox) =>
                {
                    checkbox.Click += CheckboxClick;
                    checkbox.Checked += CheckboxChecked;
                    checkbox.Unchecked += CheckboxUnchecked;
                    ListOfDirectionCheckBoxes.Add(checkbox);
                });
            }
        }

        public void ToggleReverse()
        {
            // Normal takes Reverse's old value before Reverse is flipped, so the two swap: Reverse
            // true and Normal false become Normal true and Reverse false. If IsChecked is null,
            // .Value throws.
            Direction_NORMAL.IsChecked = Direction_REVERSE.IsChecked.Value;
            Direction_REVERSE.IsChecked = !Direction_REVERSE.IsChecked.Value;
        }

        public void TogglePingPong()
        {
            // Once the handlers are wired, a changed value raises Checked or Unchecked and so
            // reaches ProcessCheckbox.
            Direction_PINGPONG.IsChecked = !Direction_PINGPONG.IsChecked.Value;
        }

        private void CheckboxClick(object sender, RoutedEventArgs e)
        {
            CheckBox c = sender as CheckBox;
            if (c != null)
            {
                // Boxes are matched by their Content text, which must be a string. Any other box,
                // such as PingPong, only reaches ProcessCheckbox.
                if (((string)c.Content).Equals("Normal"))
                {
                    // Only the opposite box is cleared. Clicking a checked Normal leaves both
                    // unchecked, and the direction is then reported as NORMAL.
                    Direction_REVERSE.IsChecked = false;
                }
                else if(((string)c.Content).Equals("Reverse"))
                {
                    Direction_NORMAL.IsChecked = false;
                }
            }

            ProcessCheckbox();
        }

        private void CheckboxChecked(object sender, RoutedEventArgs e)
        {
            ProcessCheckbox();
        }

        private void CheckboxUnchecked(object sender, RoutedEventArgs e)
        {
            ProcessCheckbox();
        }

        private void ProcessCheckbox()
        {
            TransitionDirectionChangedEventArgs args = 
                new TransitionDirectionChangedEventArgs();
            args.bReverseState = Direction_REVERSE.IsChecked.Value;
            args.bPingPongState = Direction_PINGPONG.IsChecked.Value;
            
            // The direction depends only on Reverse, and PingPong never changes it: with both
            // Normal and Reverse unchecked, the direction is still NORMAL.
            args.TransitionDirection = eTransitionDirection.NORMAL;
            if (Direction_REVERSE.IsChecked.Value)
            {
                args.TransitionDirection = eTransitionDirection.REVERSE;
            }

            OnTransitionDirectionChanged(args);
        }
        private void DoActionOnList<T>(List<T> thelist, System.Action<T> action)
        {
            thelist.ForEach(t => { action(t); });
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            // Walks up from the clicked button to the nearest Popup, whether it is a parent or a
            // templated parent, and closes it.
            ControlsHelper.FindSpecificParentOrTemplatedParentAndDoAction<Popup>(sender as Button,
                (pop) => 
                {
                    pop.IsOpen = false;
                });
        }
        /// <summary>
        /// The chosen effect becomes the transition and goes to the top of the recent paths.
        /// </summary>
        private void OpenFileBrowser()
        {
            TransitionFileBrowser.Open(this, false, (sender, e) =>
            {
                if (!string.IsNullOrEmpty(e.Error))
                {
                    // The error is reported, but processing goes on and the asset list is still
                    // checked.
                    NotificationSystem.Instance.AddMessage("Unhandled Filebrowser Exception: " + e.Error, PriorityLevel.Important);
                }
                // Zero or several assets, or an empty filename, leave the path and the recent list
                // unchanged.
                if (e.ListOfAssets.Count() == 1 && !string.IsNullOrEmpty(e.ListOfAssets[0].Filename))
                {
                    RecentPaths.Push(e.ListOfAssets[0].Filename);
                    TransitionPath = e.ListOfAssets[0].Filename;
                }
            });
        }

        private void PopupOpened(object sender, EventArgs e)
        {
            // The menu is rebuilt on every open so that it reflects paths pushed since the last
            // open.
            PopulateDropdownMenu();
        }

        private void MenuItemClicked(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;

            if ((item.Header as string).Equals(BrowseOption))
            {
                OpenFileBrowser();
            }
            else
            {
                // Picking a recent path pushes it again, so it moves to the top of the shown list.
                // For example, a stack of B, A (top first) becomes A, B, A and is shown as A, B.
                RecentPaths.Push(item.Tag as string);
                this.TransitionPath = item.Tag as string;
            }

            // Closes the popup for either choice; the file browser callback sets the path later.
            this.DropdownPopup.IsOpen = false;
        }

        protected static void OnPathChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            EditTransitionPanel transitionEditor = o as EditTransitionPanel;
            if (transitionEditor != null)
            {
                // A null or empty path leaves TransitionName as it was. For example, a path ending
                // in Wipe.effect gives the name Wipe.
                if (!string.IsNullOrEmpty(transitionEditor.TransitionPath))
                    transitionEditor.TransitionName = System.IO.Path.GetFileNameWithoutExtension(transitionEditor.TransitionPath);
            }
        }

        private void PopulateDropdownMenu()
        {
            DropdownMenu.Items.Clear();
            // Distinct keeps the first occurrence in stack order, which is the newest, and Take(5)
            // then limits the menu to five entries.
            foreach (string path in RecentPaths.Distinct().Take(5))
            {
                AddMenuOption(path, System.IO.Path.GetFileNameWithoutExtension(path));
            }

            // The separator appears only when at least one recent path exists; otherwise the menu
            // holds only Browse.
            if (RecentPaths.Count > 0)
            {
                AddSeparator();
            }

            AddMenuOption(BrowseOption, BrowseOption);
        }

        private void AddMenuOption(string path, string header)
        {
            // The style is looked up by its key for every item that is added.
            Style menuItemStyle = ControlsHelper.FindEntryOfTypeInZennoNiaStyles<Style>("DropDownMenuItem");

            MenuItem newItem = new MenuItem()
            {
                Style = menuItemStyle,
                Header = header,
                Tag = path
            };

            newItem.Click += MenuItemClicked;

            DropdownMenu.Items.Add(newItem);
        }

        private void AddSeparator()
        {
            Separator separator = new Separator()
            {
                Width = 120,
                Height = 2
            };

            DropdownMenu.Items.Add(separator);
        }

        private void OnTransitionDirectionChanged(TransitionDirectionChangedEventArgs e)
        {
            // With no subscribers, the change is dropped.
            if (TransitionDirectionChanged != null)
            {
                TransitionDirectionChanged(this, e);
            }
        }
        #endregion  //  Methods
    }

    #region EventArgs

    public class TransitionDirectionChangedEventArgs : EventArgs
    {
        public eTransitionDirection TransitionDirection;
        /// <summary>
        /// Nullable, although ProcessCheckbox always fills it with a value.
        /// </summary>
        public bool? bReverseState;
        public bool? bPingPongState;
    }

    #endregion EventArgs
}

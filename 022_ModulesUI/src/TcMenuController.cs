using System.Collections.Generic;
using System.Windows;

using FrameWork.Versions;

using Components.UI.Config;
using Components.UI.Switcher;
using Components.UI.Shortcuts;

namespace Modules.UI
{
    /// <summary>
    /// EventArgs for when an item managed by the 
    /// TcMenuController changes its state.
    /// </summary>
    public class TcMenuOptionChangedArgs : System.EventArgs
    {
        public TcMenuOptionChangedArgs(TcMenuItem item)
        {
            Item = item;
        }

        public TcMenuItem Item { get; set; }
    }

    /// <summary>
    /// Manages Menu state.
    /// </summary>
    public class TcMenuController : DependencyObject
    {
        public event System.EventHandler<TcMenuOptionChangedArgs> TcMenuOptionChanged;

        /// <summary>The same event under the name the top bars' markup gives it.</summary>
        public event System.EventHandler<TcMenuOptionChangedArgs> OptionChanged
        {
            add { TcMenuOptionChanged += value; }
            remove { TcMenuOptionChanged -= value; }
        }


        /// <summary>
        /// Registers an item once; a second call with the same item does nothing. Loads the saved
        /// check state, hooks Checked/Unchecked, then raises TcMenuOptionChanged so listeners see
        /// the initial state.
        /// </summary>
        public void AddItem(TcMenuItem item)
        {
            if (!_menuItems.Contains(item))
            {
                // set initial state from config
                string settingVal = _userHandler.GetAttribute(item.Option.ToString());
                bool val = false;
                if (!string.IsNullOrEmpty(settingVal))
                {
                    // If 'LockMouseToPrimaryMonitor' feature is disabled not loading state
                    if (item.Option == MenuOption.LockMouseToPrimaryMonitor &&
                        !EnableLockMouseToPrimary)
                    {
                        // With the feature off, this returns before the handlers are attached, the
                        // item is added to the list and the event is raised. The item then stays
                        // out of the controller, and its saved value is not applied. With no saved
                        // value the early return is skipped and the item is added as usual.
                        return;
                    }

                    // A stored value that does not parse as a bool leaves IsChecked as it was in
                    // markup, the same as having no stored value.
                    if(bool.TryParse(settingVal, out val))
                    {
                        item.IsChecked = val;
                    }
                }

                // always listen to the item, we will decide when to 
                // propagate changes
                item.Checked -= OnOptionChanged;
                // Removing before adding keeps one subscription per item if its handlers were
                // attached elsewhere before it was added.
                item.Unchecked -= OnOptionChanged;
                item.Checked += OnOptionChanged;
                item.Unchecked += OnOptionChanged;

                _menuItems.Add(item);

                // call the changed event once on add
                if (TcMenuOptionChanged != null)
                {
                    // Raised even when the state came from defaults, so subscribers can treat the
                    // add as a change and apply the current state.
                    TcMenuOptionChanged(this, new TcMenuOptionChangedArgs(item));
                }
            }
        }


        public void AddItems(IEnumerable<TcMenuItem> items)
        {
            foreach(var item in items)
            {
                AddItem(item);
            }
        }


        /// <summary>
        /// Gets if a given option is checked.
        /// </summary>
        /// <param name="option"></param>
        /// <returns></returns>
        public bool GetOption(MenuOption option)
        {
            // Returns the first matching item. Options never added read as unchecked.
            foreach(var item in _menuItems)
            {
                if(item.Option == option)
                {
                    return item.IsChecked;
                }
            }

            return false;
        }


        /// <summary>
        /// Sets every item sharing the option. Each change fires Checked/Unchecked, which saves it
        /// and raises the event through OnOptionChanged.
        /// </summary>
        public void SetOption(MenuOption option, bool isChecked)
        {
            foreach(var item in _menuItems)
            {
                if(item.Option == option)
                {
                    item.IsChecked = isChecked;
                }
            }
        }


        /// <summary>
        /// Gets if a given option is available or not.
        /// </summary>
        /// <param name="option"></param>
        /// <returns></returns>
        public bool GetIsOptionAvailable(MenuOption option)
        {
            // Options never added read as unavailable. Hidden and Collapsed both count as
            // unavailable.
            foreach (var item in _menuItems)
            {
                if (item.Option == option)
                {
                    return (item.Visibility == Visibility.Visible);
                }
            }

            return false;
        }


        /// <summary>
        /// Sets whether or not a given option is available.
        /// </summary>
        /// <param name="option"></param>
        /// <param name="isAvailable"></param>
        public void SetIsOptionAvailable(MenuOption option,
            bool isAvailable)
        {
            foreach (var item in _menuItems)
            {
                if (item.Option == option)
                {
                    item.Visibility = (isAvailable) 
                        ? Visibility.Visible 
                        : Visibility.Collapsed;
                }
            }
        }


        /// <summary>
        /// Saves each toggle to user config, keyed by the option name with "True"/"False", then
        /// forwards the change.
        /// </summary>
        void OnOptionChanged(object sender, RoutedEventArgs e)
        {
            TcMenuItem asItem = sender as TcMenuItem;
            if(asItem != null)
            {
                // If 'LockMouseToPrimaryMonitor' feature is disabled not saving in config
                if (asItem.Option == MenuOption.LockMouseToPrimaryMonitor &&
                    !EnableLockMouseToPrimary)
                {
                    // With the feature off, toggles of this option are neither saved nor
                    // forwarded.
                    return;
                }

                // save in config
                _userHandler.SetAttribute(asItem.Option.ToString(),
                    asItem.IsChecked.ToString(),
                    false);

                if (TcMenuOptionChanged != null)
                {
                    // send TcMenuOptionChanged, since we always listen but 
                    // we only propagate some state changes
                    TcMenuOptionChanged(this, new TcMenuOptionChangedArgs(asItem));
                }
            }
        }

        /// <summary>
        /// Read once per controller when it is built. Only the exact lowercase string "true" turns
        /// the feature on.
        /// </summary>
        public bool EnableLockMouseToPrimary { get; private set; } = FrameWork.Versions.CLR.Access.Setting("/features/lock_mouse_primary_monitor").Equals("true");

        #region Private Members
        List<TcMenuItem> _menuItems = new List<TcMenuItem>();
        UserHandler _userHandler = UserHandler.GetUserHandler();
        #endregion // Private Members
    }


    /// <summary>
    /// Encapsulates a MenuItem and propagates changes in its state
    /// to a Controller.
    /// </summary>
    public class TcMenuItem : System.Windows.Controls.MenuItem
    {
        #region Members

        TcMenuController _menuController;

        #endregion // Members

        #region Public Properties

        /// <summary>
        /// The MenuOption this item represents.
        /// </summary>
        public MenuOption Option { get; set; }
       

        /// <summary>
        /// The controller managing the state of this item.
        /// </summary>
        public TcMenuController MenuController
        {
            get
            {
                return _menuController;
            }
            set
            {
                // add self to controller
                _menuController = value;
                // Setting the controller registers the item right away, so in markup Option should
                // be set before MenuController. Otherwise the saved state is looked up under the
                // default option. Null throws here.
                _menuController.AddItem(this);
            }
        }

        #endregion // Public Properties
    }



}

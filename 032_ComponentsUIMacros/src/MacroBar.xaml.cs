/*
 * A bar that lists the starred macros from ConfigurationManager.Favorites in DataCollection. When
 * there are no favorites, it shows a single read-only placeholder entry instead. It follows the
 * playing and recording state to update IsPlaying and CanStopAll, and its Stop All button sends a
 * stopall command message. The constructor subscribes to favorites changes and leaves the first
 * fill to the Initialized handler. Later changes rebuild the list sorted by name on the control's
 * dispatcher thread.
 */
using FrameWork.Communication3.CLR;
using Framework.UI.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Panel = System.Windows.Controls.Panel;

namespace Components.UI.Macros
{
    /// <summary>
    /// Interaction logic for MacroBar.xaml
    /// </summary>
    public partial class MacroBar : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Built on the first favorites change and reused for every change after it.
        /// </summary>
        Action CollectionModifierAction = null;

        public readonly static DependencyProperty IsPlayingProperty = DependencyProperty.Register(
            name: "IsPlaying", propertyType: typeof(bool), ownerType: typeof(MacroBar), typeMetadata: new PropertyMetadata(defaultValue: false)
            );

        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            set 
            { 
                // The value is set through InvokeIfNecessary because OnIsPlayingChanged sets it
                // from a ConfigurationManager event.
                Framework.UI.NetUtilities.InvokeIfNecessary(() =>
                {
                    SetValue(IsPlayingProperty, value);
                });  
            }
        }

        bool _IsRecording = false;
        /// <summary>
        /// Its value is derived, so the setter ignores assignments. The change notifications are
        /// raised by OnIsPlayingChanged and OnIsRecordingChanged.
        /// </summary>
        public bool CanStopAll { get { return _IsRecording || IsPlaying; } set { } }

        MacroController _EmptyData;
        ObservableCollection<MacroController> _DataCollection;
        public ObservableCollection<MacroController> DataCollection
        {
            get { return _DataCollection; }
            // Notifies only when a different collection instance is assigned.
            private set { ObservableCollection<MacroController> old = DataCollection; _DataCollection = value; if (old != DataCollection) NotifyPropertyChanged("DataCollection"); }
        }        

        #region -=NotifyPropertyChange=-
        //============================================================
        private event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The interface event is implemented explicitly and forwards to the private event, which
        /// NotifyPropertyChanged raises.
        /// </summary>
        event System.ComponentModel.PropertyChangedEventHandler System.ComponentModel.INotifyPropertyChanged.PropertyChanged
        {
            add { PropertyChanged += value; }
            remove { PropertyChanged -= value; }
        }
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion

        //============================================================
        public MacroBar()
        {
            // Outside the designer, the collection and the favorites subscription are set up
            // before InitializeComponent so XAML bindings find DataCollection already set.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
            {
                DataCollection = new ObservableCollection<MacroController>();
                ConfigurationManager.Favorites.CollectionChanged += OnFavoritesCollectionChanged;

                if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                    Initialized += OnInitialized;
            }

            InitializeComponent();
        }

        //============================================================
        private void OnInitialized(object sender, EventArgs e)
        {
            // The handler removes itself, so its setup and the first fill run only once.
            this.Initialized -= OnInitialized;
            ConfigurationManager.IsPlayingChanged += OnIsPlayingChanged;
            ConfigurationManager.IsRecordingChanged += OnIsRecordingChanged;

            string no_favorites_text = LocalizedString.GetStringResource("NoStarredMacros");

            // Unless the "/features/enable_macros" setting is exactly "true", the placeholder uses
            // the commands text, and the Stop All border and its grid row are collapsed to zero
            // height.
            if(FrameWork.Versions.CLR.Access.Setting("/features/enable_macros").Equals("true") == false)
            {
                // if macros are disabled, hide the extra stop all button
                no_favorites_text = LocalizedString.GetStringResource("NoStarredCommands");
                StopAllBorder.Visibility = Visibility.Collapsed;
                LayoutRoot.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Pixel);
            }

            if (_EmptyData == null)
                _EmptyData = new MacroController() { Name = "(" + no_favorites_text + ")", IsReadOnly = true, };

            if (ConfigurationManager.Favorites.Count == 0)
            {
                DataCollection.Add(_EmptyData);
            }
            else
            {
                // The first fill keeps the order of Favorites; only later rebuilds sort by name.
                foreach (var item in ConfigurationManager.Favorites)
                    DataCollection.Add(item);
            }

            StopAll_Button.Click += OnStopAllButtonClicked;
        }

        //============================================================
        private void OnIsRecordingChanged(object sender, EventArgs e)
        {
            _IsRecording = ConfigurationManager.IsRecording;
            NotifyPropertyChanged("CanStopAll");
        }

        //============================================================
        private void OnIsPlayingChanged(object sender, EventArgs e)
        {
            IsPlaying = ConfigurationManager.IsPlaying;
            NotifyPropertyChanged("CanStopAll");
        }

        //============================================================
        void OnStopAllButtonClicked(object sender, RoutedEventArgs e)
        {
            XElement xml_el = new XElement("configuration", new XAttribute("cmd", "stopall"));
            // The message is the element <configuration cmd="stopall"/>, sent to
            // "Macros|input:listener" with 500u as the second argument; the using block disposes
            // the message object afterwards.
            using (FrameWork.Communication3.CLR.Xml comms = new FrameWork.Communication3.CLR.Xml(xml_el.ToString()))
            {
                comms.Send("Macros|input:listener", 500u);
            }
        }

        //============================================================
        private void OnFavoritesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (CollectionModifierAction == null)
            {
                CollectionModifierAction = () =>
                {
                    if (_EmptyData == null)
                        _EmptyData = new MacroController() { Name = "(No Starred Macros)", IsReadOnly = true, };
                    
                    // Every change rebuilds the whole list rather than applying the individual
                    // change in the event arguments.
                    DataCollection.Clear();

                    if (ConfigurationManager.Favorites.Count > 0)
                    {
                        var items = ConfigurationManager.Favorites.OrderBy((item) => item.Name);

                        if (DataCollection.Contains(_EmptyData))
                            DataCollection.Remove(_EmptyData);

                        DataCollection.AddRange(items);
                    }
                    else
                    {
                        if (!DataCollection.Contains(_EmptyData))
                            DataCollection.Add(_EmptyData);
                    }
                };
            }

            // The action runs right away on the control's own thread; from any other thread it is
            // queued with BeginInvoke and runs later.
            if (this.Dispatcher.CheckAccess())
            {
                CollectionModifierAction.Invoke();
            }
            else
            {
                this.Dispatcher.BeginInvoke(CollectionModifierAction);
            }
        }
    }
}

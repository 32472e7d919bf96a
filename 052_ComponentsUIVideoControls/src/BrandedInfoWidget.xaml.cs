/*
 * A user control that shows a text with brand placeholders filled in. It also plays an attention
 * animation, tracked per saved name, until its message popup has been opened. The static
 * constructor reads the product family and brand from settings, falling back to built-in names,
 * and DisplayText substitutes them into Text. On load, ShowsAnimation checks the session attribute
 * stored under SaveName, and a one-shot timer then starts the Rotator storyboard after
 * SecsBeforeAnimating seconds. Opening the popup writes that attribute as "true", which stops
 * later animations.
 */
using System;
using System.ComponentModel;
using System.Windows;

using System.Windows.Threading;
using System.Windows.Media.Animation;

using FrameWork.Versions.CLR;
using Components.UI.Config;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Interaction logic for BrandedInfoWidget.xaml
    /// </summary>
    public partial class BrandedInfoWidget : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {

        #region Construction and Initialization   
                
        public BrandedInfoWidget()
        {
            this.InitializeComponent();

            this.Loaded += OnLoaded;
        }


        #endregion Construction and Initialization

        #region Model Properties

        /// <summary>
        /// Shared by every instance; the static constructor replaces these fallbacks only with
        /// non-empty setting values.
        /// </summary>
        static private string _ProductFamily = "IxteZo";
        static private string _Brand = "ZennoNia";

        private string _Text;
        public string Text
        {
            get
            {
                return _Text;
            }
            set
            {

                // String.Equals is null-safe and ordinal, so setting the same text again raises
                // nothing; a change notifies both Text and DisplayText because DisplayText is
                // computed from it.
                if (!System.String.Equals(_Text, value))
                {
                    _Text = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Text"));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DisplayText"));
                }
            }
        }

        /// <summary>
        /// Substitutes the placeholders, e.g. "Open %PRODUCT%" becomes "Open IxteZo" with the
        /// fallback. Null Text gives null.
        /// </summary>
        public string DisplayText
        {
            get
            {
                return _Text?.Replace("%PRODUCT%", _ProductFamily).Replace("%BRAND%", _Brand);
            }
        }
        #endregion Model Properties

        static BrandedInfoWidget()
        {
            var product_family = FrameWork.Versions.CLR.Access.Setting("/product/family_name");
            var brand = FrameWork.Versions.CLR.Access.Setting("/product/brand");

            // Runs once before the type is first used, so all widgets show the same names; a null
            // or empty setting keeps the fallback.
            if (!string.IsNullOrEmpty(product_family)) _ProductFamily = product_family;
            if (!string.IsNullOrEmpty(brand)) _Brand = brand;
        }

        private void TheMessagePopup_Opened(object sender, EventArgs e)
        {
            // Records under SaveName in the infowidgets group that the popup has been seen;
            // without a SaveName nothing is stored, and such a widget never animates anyway.
            if (!string.IsNullOrEmpty(this.SaveName))
            {
                SessionHandler.GetSessionHandler().SetAttribute(this.SaveName, "true", "infowidgets", false);
            }
            // Detaches itself, so only the first opening per widget instance writes the attribute.
            TheMessagePopup.Opened -= TheMessagePopup_Opened;
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Checked first so that no timer is created when the attribute already says the popup
            // was seen; each Loaded event that passes this check starts its own timer.
            if (ShowsAnimation)
            {
                System.Windows.Threading.DispatcherTimer dt = new System.Windows.Threading.DispatcherTimer();
                // The default of 0 seconds gives a zero interval, so the tick comes as soon as the
                // dispatcher gets to it; a negative value makes the Interval setter throw.
                dt.Interval = TimeSpan.FromSeconds(this.SecsBeforeAnimating);
                dt.Start();

                // Subscribing after Start still catches the first tick, because Tick is raised
                // later on this same dispatcher thread.
                dt.Tick += (sndr, args) =>
                {
                    // Stopping at once makes each timer fire only once.
                    dt.Stop();

                    // Checked again because the popup may have been opened during the delay, which
                    // would now make ShowsAnimation false.
                    if (ShowsAnimation)
                    {
                        // FindResource throws if no resource keyed Rotator is reachable from this
                        // control.
                        Storyboard boardAnimation =
                        (Storyboard)this.FindResource("Rotator");

                        this.BeginStoryboard(boardAnimation);
                    }
                };

            }
        }

        #region Dependency Property 'SaveName'

        public static readonly DependencyProperty SaveNameProperty = DependencyProperty.Register
        (
            "SaveName",
            typeof(string),
            typeof(BrandedInfoWidget),
            new UIPropertyMetadata(null)
        );

        public string SaveName
        {
            get { return (string)GetValue(SaveNameProperty); }
            set { SetValue(SaveNameProperty, value); }
        }
        #endregion

        #region Dependency Property 'ShowWarning'

        public static readonly DependencyProperty ShowWarningProperty =
           DependencyProperty.Register("ShowWarning", typeof(bool), typeof(BrandedInfoWidget), new
                                      PropertyMetadata(false));

        public bool ShowWarning
        {
            get { return (bool)GetValue(ShowWarningProperty); }
            set { SetValue(ShowWarningProperty, value); }
        }
        #endregion

        #region Depedency Property 'SecsBeforeAnimating'

        public static readonly DependencyProperty SecsBeforeAnimatingProperty =
            DependencyProperty.Register("SecsBeforeAnimating", typeof(double), typeof(BrandedInfoWidget), new
                                       UIPropertyMetadata((double)0));

        public double SecsBeforeAnimating
        {
            get { return (double)GetValue(SecsBeforeAnimatingProperty); }
            set { SetValue(SecsBeforeAnimatingProperty, value); }
        }

        #endregion

        private bool ShowsAnimation
        {
            get
            {
                // Example: a null SaveName gives false; a set SaveName with no stored attribute
                // gives true; a stored "TRUE" gives false, since the comparison ignores case.
                if (string.IsNullOrEmpty(this.SaveName))  return false;

                var attrib_ = SessionHandler.GetSessionHandler().GetAttribute(this.SaveName, "infowidgets");
                if (!string.IsNullOrEmpty(attrib_) && attrib_.Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                return true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}

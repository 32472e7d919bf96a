/*
 * A WPF splash window that shows product-specific branding and plays a chain of storyboards. When
 * the window loads, the product code given to the constructor decides which letters, text and
 * colour accents are visible. It then looks up four storyboard resources and starts the intro,
 * whose completion starts the light loop. Ending, from the clickoff button or a public
 * EndAnimation call, plays the loop-out storyboard, then the wipe-off storyboard, and closes the
 * window when that finishes. The storyboard fields are set only in the Loaded handler, so
 * EndAnimation needs the window to have loaded first.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace PrisaDex.XDControlPanel {
    public partial class AnimatedSplashScreen : System.Windows.Window {
        /// <summary>
        /// Product code compared in StartEverything with exact, case-sensitive string equality; any
        /// value that matches no branch, including null, gets the default TC layout.
        /// </summary>
        private string _thisProduct;
        /// <summary>
        /// These four storyboards are filled from the window's resources in StartEverything and
        /// stay null until the Loaded event has fired.
        /// </summary>
        private System.Windows.Media.Animation.Storyboard _AnimateOn;
        private System.Windows.Media.Animation.Storyboard _LightLoopOut;
        private System.Windows.Media.Animation.Storyboard _AnimateOff;
        private System.Windows.Media.Animation.Storyboard _LightLoop;

        /// <summary>
        /// Constructor
        /// </summary>
        public AnimatedSplashScreen(string theProduct) {
            this.InitializeComponent();
            _thisProduct = theProduct;
            // Layout and animation are deferred to Loaded, so nothing is looked up or started
            // until the window has loaded.
            this.Loaded += new System.Windows.RoutedEventHandler(this.StartEverything);
            // The clickoff button lets the user jump straight to the ending sequence at any point
            // after loading.
            this.clickoff.Click += new System.Windows.RoutedEventHandler(this.forceclickoff);
        }

        /// <summary>
        /// Picks one of four layouts: "vmc1" shows the VMC letters, "3p1", "3p2" and "3p2pro" show
        /// the 3P letters, "3p2_sw" shows the 3P text with the logo, and anything else shows TC.
        /// Only "3p2_sw" uses the orange accent set; every other layout uses blue. Each branch sets
        /// every element explicitly, so the result does not depend on the visibility values in the
        /// XAML.
        /// </summary>
        private void StartEverything(Object sender, System.Windows.RoutedEventArgs e) {
            if (_thisProduct == "vmc1") {
                this.VMC_Letters.Visibility = Visibility.Visible;
                this.textBlockVMC.Visibility = Visibility.Visible;
                this.TC_Letters.Visibility = Visibility.Collapsed;
                this.textBlockTC.Visibility = Visibility.Collapsed;
                this._3P_Letters.Visibility = Visibility.Collapsed;
                this.textBlock3P.Visibility = Visibility.Collapsed;
                this._3PlayByWelteVexLogo.Visibility = Visibility.Collapsed;
                this.BlueFlare.Visibility = Visibility.Visible;
                this.BlueFlare_2.Visibility = Visibility.Visible;
                this.DivideLineBlue.Visibility = Visibility.Visible;
                this.DivideLineBlue_2.Visibility = Visibility.Visible;
                this.RightDivideLineBlue.Visibility = Visibility.Visible;
                this.RightDivideLineBlue_2.Visibility = Visibility.Visible;
                this.HilightRect_Blue.Visibility = Visibility.Visible;
                this.HilightStreakBlue.Visibility = Visibility.Visible;
                this.HilightStreakBlue2.Visibility = Visibility.Visible;
                this.OrangeFlare.Visibility = Visibility.Collapsed;
                this.OrangeFlare_2.Visibility = Visibility.Collapsed;
                this.DivideLineOrange.Visibility = Visibility.Collapsed;
                this.DivideLineOrange_2.Visibility = Visibility.Collapsed;
                this.RightDivideLineOrange.Visibility = Visibility.Collapsed;
                this.RightDivideLineOrange_2.Visibility = Visibility.Collapsed;
                this.HilightRect_Orange.Visibility = Visibility.Collapsed;
                this.HilightStreakOrange.Visibility = Visibility.Collapsed;
                this.HilightStreakOrange2.Visibility = Visibility.Collapsed;
            }
            else if (_thisProduct == "3p1" || _thisProduct == "3p2" || _thisProduct == "3p2pro") {
                // Same accents as the VMC branch; only the letter and text pair changes, here to
                // the 3P pair.
                this.VMC_Letters.Visibility = Visibility.Collapsed;
                this.textBlockVMC.Visibility = Visibility.Collapsed;
                this.TC_Letters.Visibility = Visibility.Collapsed;
                this.textBlockTC.Visibility = Visibility.Collapsed;
                this._3P_Letters.Visibility = Visibility.Visible;
                this.textBlock3P.Visibility = Visibility.Visible;
                this._3PlayByWelteVexLogo.Visibility = Visibility.Collapsed;
                this.BlueFlare.Visibility = Visibility.Visible;
                this.BlueFlare_2.Visibility = Visibility.Visible;
                this.DivideLineBlue.Visibility = Visibility.Visible;
                this.DivideLineBlue_2.Visibility = Visibility.Visible;
                this.RightDivideLineBlue.Visibility = Visibility.Visible;
                this.RightDivideLineBlue_2.Visibility = Visibility.Visible;
                this.HilightRect_Blue.Visibility = Visibility.Visible;
                this.HilightStreakBlue.Visibility = Visibility.Visible;
                this.HilightStreakBlue2.Visibility = Visibility.Visible;
                this.OrangeFlare.Visibility = Visibility.Collapsed;
                this.OrangeFlare_2.Visibility = Visibility.Collapsed;
                this.DivideLineOrange.Visibility = Visibility.Collapsed;
                this.DivideLineOrange_2.Visibility = Visibility.Collapsed;
                this.RightDivideLineOrange.Visibility = Visibility.Collapsed;
                this.RightDivideLineOrange_2.Visibility = Visibility.Collapsed;
                this.HilightRect_Orange.Visibility = Visibility.Collapsed;
                this.HilightStreakOrange.Visibility = Visibility.Collapsed;
                this.HilightStreakOrange2.Visibility = Visibility.Collapsed;
            }
            else if (_thisProduct == "3p2_sw") {
                // The only branch that swaps colours: the blue accents are collapsed and the
                // orange ones shown. The 3P text block stays visible while the 3P letters are
                // replaced by the logo.
                this.VMC_Letters.Visibility = Visibility.Collapsed;
                this.textBlockVMC.Visibility = Visibility.Collapsed;
                this.TC_Letters.Visibility = Visibility.Collapsed;
                this.textBlockTC.Visibility = Visibility.Collapsed;
                this._3P_Letters.Visibility = Visibility.Collapsed;
                this.textBlock3P.Visibility = Visibility.Visible;
                this._3PlayByWelteVexLogo.Visibility = Visibility.Visible;
                this.BlueFlare.Visibility = Visibility.Collapsed;
                this.BlueFlare_2.Visibility = Visibility.Collapsed;
                this.DivideLineBlue.Visibility = Visibility.Collapsed;
                this.DivideLineBlue_2.Visibility = Visibility.Collapsed;
                this.RightDivideLineBlue.Visibility = Visibility.Collapsed;
                this.RightDivideLineBlue_2.Visibility = Visibility.Collapsed;
                this.HilightRect_Blue.Visibility = Visibility.Collapsed;
                this.HilightStreakBlue.Visibility = Visibility.Collapsed;
                this.HilightStreakBlue2.Visibility = Visibility.Collapsed;
                this.OrangeFlare.Visibility = Visibility.Visible;
                this.OrangeFlare_2.Visibility = Visibility.Visible;
                this.DivideLineOrange.Visibility = Visibility.Visible;
                this.DivideLineOrange_2.Visibility = Visibility.Visible;
                this.RightDivideLineOrange.Visibility = Visibility.Visible;
                this.RightDivideLineOrange_2.Visibility = Visibility.Visible;
                this.HilightRect_Orange.Visibility = Visibility.Visible;
                this.HilightStreakOrange.Visibility = Visibility.Visible;
                this.HilightStreakOrange2.Visibility = Visibility.Visible;
            }
            else {
                // Default layout, reached for any unmatched code, for example "xd" or null.
                this.VMC_Letters.Visibility = Visibility.Collapsed;
                this.textBlockVMC.Visibility = Visibility.Collapsed;
                this.TC_Letters.Visibility = Visibility.Visible;
                this.textBlockTC.Visibility = Visibility.Visible;
                this._3P_Letters.Visibility = Visibility.Collapsed;
                this.textBlock3P.Visibility = Visibility.Collapsed;
                this._3PlayByWelteVexLogo.Visibility = Visibility.Collapsed;
                this.BlueFlare.Visibility = Visibility.Visible;
                this.BlueFlare_2.Visibility = Visibility.Visible;
                this.DivideLineBlue.Visibility = Visibility.Visible;
                this.DivideLineBlue_2.Visibility = Visibility.Visible;
                this.RightDivideLineBlue.Visibility = Visibility.Visible;
                this.RightDivideLineBlue_2.Visibility = Visibility.Visible;
                this.HilightRect_Blue.Visibility = Visibility.Visible;
                this.HilightStreakBlue.Visibility = Visibility.Visible;
                this.HilightStreakBlue2.Visibility = Visibility.Visible;
                this.OrangeFlare.Visibility = Visibility.Collapsed;
                this.OrangeFlare_2.Visibility = Visibility.Collapsed;
                this.DivideLineOrange.Visibility = Visibility.Collapsed;
                this.DivideLineOrange_2.Visibility = Visibility.Collapsed;
                this.RightDivideLineOrange.Visibility = Visibility.Collapsed;
                this.RightDivideLineOrange_2.Visibility = Visibility.Collapsed;
                this.HilightRect_Orange.Visibility = Visibility.Collapsed;
                this.HilightStreakOrange.Visibility = Visibility.Collapsed;
                this.HilightStreakOrange2.Visibility = Visibility.Collapsed;
            }


            //make sure that we have all the storyboards set up
            _AnimateOn = (Storyboard)FindResource("AnimateOn");
            // FindResource searches this window's resources and then upward through the
            // application's, and throws if a key is missing. The cast also throws if a resource is
            // not a Storyboard, so all four keys must exist as storyboards.
            _LightLoopOut = (Storyboard)FindResource("LightLoopOut");
            _AnimateOff = (Storyboard)FindResource("AnimateOff");
            _LightLoop = (Storyboard)FindResource("LightLoop");

            // Subscribed before Begin so the intro's completion hands off to the light loop. The
            // loop keeps running until EndAnimation starts the exit chain.
            _AnimateOn.Completed += new EventHandler(this.BeginLightLoop);
            _AnimateOn.Begin();
        }

        /// <summary>
        /// Click handler for clickoff; it has the same effect as the public EndAnimation.
        /// </summary>
        public void forceclickoff(object sender, RoutedEventArgs e) {
            //We're just going to call the end method here lol.
            EndAnimation();
        }

        /// <summary>
        /// Overload with the RoutedEventHandler signature, so the ending can be wired directly to a
        /// routed event.
        /// </summary>
        public void EndAnimation(object sender, RoutedEventArgs e) {
            EndAnimation();
        }

        public void EndAnimation() {
            // A new delegate with the same target and method compares equal, so this removes the
            // subscription added in StartEverything. If the intro is still running, its completion
            // no longer starts the light loop once the exit has begun.
            _AnimateOn.Completed -= new EventHandler(BeginLightLoop);
            // Each call adds another subscription. Calling EndAnimation twice, for example by
            // clicking twice, makes WipeEverythingOff run once per subscription when LightLoopOut
            // completes.
            _LightLoopOut.Completed += new EventHandler(this.WipeEverythingOff);
            _LightLoopOut.Begin();
        }

        /// <summary>
        /// Second exit stage, run when LightLoopOut completes. It chains the window close to the
        /// end of AnimateOff.
        /// </summary>
        private void WipeEverythingOff(object sender, EventArgs e) {
            _AnimateOff.Completed += new EventHandler(this.CloseTheWindow);
            _AnimateOff.Begin();
        }

        /// <summary>
        /// Starts the light loop storyboard; its signature matches EventHandler so it can be
        /// attached to AnimateOn.Completed.
        /// </summary>
        public void BeginLightLoop(object sender, EventArgs e) {
            _LightLoop.Begin();
        }

        /// <summary>
        /// Final step of the exit chain; the window closes only after AnimateOff has completed.
        /// </summary>
        private void CloseTheWindow(object sender, EventArgs e) {
            this.Close();
        }
    }
}

/*
 * Plays a branded splash animation and closes the window when it is ended. Once loaded, it shows
 * the name, tagline, logo and highlight elements matching the product string. It then plays an
 * intro storyboard, and the light-loop storyboard starts when the intro completes. Ending the
 * animation, through the clickoff button or EndAnimation, plays a light-out storyboard, then a
 * wipe-off storyboard, then closes. The storyboards are fetched only on Loaded, so EndAnimation
 * needs the window to have loaded first.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using FrameWork.Versions.Base.CLR;
using Application = System.Windows.Application;

namespace PrisaDex.XDControlPanel;

public partial class AnimatedSplashScreen : Window
{
    private string            _thisProduct;
    private ProductType       _productType;
    private Storyboard        _AnimateOn;
    private Storyboard        _LightLoopOut;
    private Storyboard        _AnimateOff;
    private Storyboard        _LightLoop;

    public AnimatedSplashScreen(string theProduct, ProductType productType)
    {
        InitializeComponent();
        
        _thisProduct = theProduct;
        _productType = productType;

        Loaded       += StartEverything;

        clickoff.Click += forceclickoff;

    }

    private void StartEverything(object sender, RoutedEventArgs e)
        {

        // Only the exact strings "vmc1" and "verdi" are matched, case-sensitively; any other
        // value, including null, falls back to the IxteZo branding.
        if (_thisProduct == "vmc1")
            {
            // vmc1 is the only branch that shows LogosGrid; it leaves LogosGridOrange in its
            // markup state.
            VMCName.Visibility = Visibility.Visible;
            TaglineVMC1.Visibility = Visibility.Visible;
            TaglineVectarPlus.Visibility = Visibility.Collapsed;
            IxteZoName.Visibility = Visibility.Collapsed;
            TaglineIxteZo.Visibility = Visibility.Collapsed;
            VerdiViewBox.Visibility = Visibility.Collapsed;
            VectarViewBox.Visibility = Visibility.Collapsed;
            VectarPlusViewBox.Visibility = Visibility.Collapsed;
            LogosGrid.Visibility = Visibility.Visible;

            HighlightGrid.Visibility = Visibility.Visible;
            HighlightGridViz.Visibility = Visibility.Collapsed;


            }
        else if (_thisProduct == "verdi")
            {
            // verdi shares the VMC1 tagline but uses the Verdi view box, LogosGridOrange and
            // HighlightGridViz in place of HighlightGrid.
            VMCName.Visibility = Visibility.Collapsed;
            TaglineVMC1.Visibility = Visibility.Visible;
            TaglineVectarPlus.Visibility = Visibility.Collapsed;
            IxteZoName.Visibility = Visibility.Collapsed;
            TaglineIxteZo.Visibility = Visibility.Collapsed;
            VerdiViewBox.Visibility = Visibility.Visible;
            VectarViewBox.Visibility = Visibility.Collapsed;
            VectarPlusViewBox.Visibility = Visibility.Collapsed;
            LogosGridOrange.Visibility = Visibility.Visible;

            HighlightGrid.Visibility = Visibility.Collapsed;
            HighlightGridViz.Visibility = Visibility.Visible;

            }
        else 
            {
            // The fallback shows the IxteZo name and tagline with LogosGridOrange and
            // HighlightGrid.
            VMCName.Visibility = Visibility.Collapsed;
            TaglineVMC1.Visibility = Visibility.Collapsed;
            TaglineVectarPlus.Visibility = Visibility.Collapsed;
            IxteZoName.Visibility = Visibility.Visible;
            TaglineIxteZo.Visibility = Visibility.Visible;
            VerdiViewBox.Visibility = Visibility.Collapsed;
            VectarViewBox.Visibility = Visibility.Collapsed;
            VectarPlusViewBox.Visibility = Visibility.Collapsed;
            LogosGridOrange.Visibility = Visibility.Visible;

            HighlightGrid.Visibility = Visibility.Visible;
            HighlightGridViz.Visibility = Visibility.Collapsed;
            
            
            }

            

        // Get storyboard from resource

        _AnimateOn     = (Storyboard)FindResource("AnimateOn");
        // FindResource throws when a key is not found, so all four storyboards must be defined
        // where this window can resolve them.
        _LightLoopOut  = (Storyboard)FindResource("LightLoopOut");
        _AnimateOff    = (Storyboard)FindResource("AnimateOff");
        _LightLoop     = (Storyboard)FindResource("LightLoop");

        // Main animation event
        _AnimateOn.Completed += BeginLightLoop;

        // Run the animation
        _AnimateOn.Begin();
    }

    public void forceclickoff(object sender, RoutedEventArgs e)
        {
        EndAnimation();
        }


    /// <summary>
    /// This overload fits a routed event handler signature, so markup events can trigger the same
    /// shutdown sequence.
    /// </summary>
    public void EndAnimation(object sender, RoutedEventArgs e)
    {
        EndAnimation();
    }

    public void EndAnimation()
    {
        // Unsubscribe lightloop events
        _AnimateOn.Completed -= BeginLightLoop;

        // Wipe LightLoop animation off
        _LightLoopOut.Completed += WipeEverythingOff;

        // Detaching BeginLightLoop first stops a still-running intro from starting the loop. Each
        // later stage starts from the previous one's Completed: light-out, then wipe-off, then
        // close.
        _LightLoopOut.Begin();
    }

    /// <summary>
    /// CloseTheWindow is subscribed before Begin so the close fires when the wipe-off storyboard
    /// completes.
    /// </summary>
    private void WipeEverythingOff(object sender, EventArgs e)
    {
        // Handle event when all animations are done
        _AnimateOff.Completed += CloseTheWindow;

        // Hide everything
        _AnimateOff.Begin();
    }

    public void BeginLightLoop(object sender, EventArgs e)
    {
        // Starts only if the intro completes before EndAnimation detaches this handler.
        _LightLoop.Begin();
    }

    private void CloseTheWindow(object sender, EventArgs e)
    {
        // This is the last link of the chain, reached only after the wipe-off storyboard
        // completes.
        Close();
    }
}

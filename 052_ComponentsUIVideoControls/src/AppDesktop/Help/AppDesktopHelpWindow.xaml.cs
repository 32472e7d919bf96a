/*
 * Shows a help overlay that steps through five slide storyboards, with back and forward buttons
 * and a visual variant chosen by product type. The constructor copies the product flags into
 * dependency properties and wires the events. Loaded shows one element of each standard/_Orange
 * pair and fills SbList from resources, so slide navigation works only after it has run. A click
 * or a visibility change starts a slide storyboard and Buttons_DOWN and sets SbIsPlaying. Each
 * slide's Completed event calls StopSlide, which plays Buttons_UP, sets the button opacities and
 * clears SbIsPlaying so the next click is accepted.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Components.UI.VideoControls.AppDesktop.Help;

/// <summary>
///     Interaction logic for AppDesktopHelpWindow.xaml
/// </summary>
public partial class AppDesktopHelpWindow : UserControl
{
    public static readonly DependencyProperty ApplicationNameProperty =
        DependencyProperty.Register("ApplicationName", typeof(string), typeof(AppDesktopHelpWindow),
            new PropertyMetadata(null));

    public static readonly DependencyProperty ApplicationTagProperty =
        DependencyProperty.Register("ApplicationTag", typeof(string), typeof(AppDesktopHelpWindow),
            new PropertyMetadata(null));

    /// <summary>
    /// Set from ProcessOrchestrator.IsOrangeProduct in the constructor; Loaded reads
    /// ProcessOrchestrator directly to pick the variant.
    /// </summary>
    public static readonly DependencyProperty IsOrangeProductProperty =
        DependencyProperty.Register("IsOrangeProduct", typeof(bool), typeof(AppDesktopHelpWindow),
            new PropertyMetadata(false));

    /// <summary>
    /// Set to true only when the product type is TC1PRO; Loaded uses it to choose which switcher
    /// image pair to toggle.
    /// </summary>
    public static readonly DependencyProperty IsTC1PROProperty =
        DependencyProperty.Register("IsTC1PRO", typeof(bool), typeof(AppDesktopHelpWindow), new PropertyMetadata(false));

    /// <summary>
    /// Keyed resource Buttons_DOWN, started by BeginSlide; both storyboards stay null until Loaded.
    /// </summary>
    private Storyboard SbDown;
    /// <summary>
    /// Keyed resource Buttons_UP, started by StopSlide when a slide ends or the animation resets.
    /// </summary>
    private Storyboard SbUp;

    public AppDesktopHelpWindow()
    {
        // Assigned before InitializeComponent so the flags already hold their values when the
        // markup elements are created.
        IsOrangeProduct = ProcessOrchestrator.IsOrangeProduct;
        if (FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.TC1PRO)
        {
            IsTC1PRO = true;
        }


        InitializeComponent();

        MouseDown += AppDesktopHelpWindow_MouseDown;
        Loaded += AppDesktopHelpWindow_Loaded;
        Unloaded += AppDesktopHelpWindow_Unloaded;
        IsVisibleChanged += OnIsVisibleChanged;
        GoForwardButton.Click += GoForwardButton_Click;
        GoBackButton.Click += GoBackButton_Click;
    }

    public string ApplicationName
    {
        get =>
            (string)GetValue(ApplicationNameProperty);
        set =>
            SetValue(ApplicationNameProperty, value);
    }

    public string ApplicationTag
    {
        get =>
            (string)GetValue(ApplicationTagProperty);
        set =>
            SetValue(ApplicationTagProperty, value);
    }

    public bool IsOrangeProduct
    {
        get =>
            (bool)GetValue(IsOrangeProductProperty);
        set =>
            SetValue(IsOrangeProductProperty, value);
    }

    public bool IsTC1PRO
    {
        get =>
            (bool)GetValue(IsTC1PROProperty);
        set =>
            SetValue(IsTC1PROProperty, value);
    }

    public Storyboard SbReset { get; set; }
    /// <summary>
    /// Position in SbList; the handlers clamp it to 0..Count-1 before indexing.
    /// </summary>
    public int SbIndex { get; set; }

    /// <summary>
    /// True from BeginSlide until StopSlide; both navigation handlers ignore clicks while it is
    /// set.
    /// </summary>
    public bool SbIsPlaying { get; set; }
    /// <summary>
    /// Replaced with a new list in Loaded, so it stays empty until the control has loaded.
    /// </summary>
    public List<Storyboard> SbList { get; set; } = new List<Storyboard>();

    public void StartAnimation()
    {
        // Indexes SbList[0] directly, so it needs Loaded to have filled the list first.
        BeginStoryboard(SbList[0]);
        BeginSlide();
    }

    public void BeginSlide()
    {
        BeginStoryboard(SbDown);
        SbIsPlaying = true;
    }

    public void StopSlide()
    {
        // Hides the button that cannot move further; with five slides, index 0 hides Back and
        // index 4 hides Forward. Opacity 0 only hides the button, so a click on a hidden Back at
        // index 0 still replays slide 0.
        if (SbIndex == 0)
        {
            GoBackButton.Opacity = 0;
            GoForwardButton.Opacity = 1;
        }
        else if (SbIndex == SbList.Count - 1)
        {
            GoForwardButton.Opacity = 0;
            GoBackButton.Opacity = 1;
        }
        else
        {
            GoForwardButton.Opacity = 1;
            GoBackButton.Opacity = 1;
        }

        BeginStoryboard(SbUp);
        SbIsPlaying = false;
    }

    public void ResetAnimation()
    {
        // StopSlide runs before SbIndex is set to 0, so the button opacities are chosen from the
        // index the control had before the reset.
        SbReset.Begin();
        StopSlide();
        SbIndex = 0;
    }

    private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // The property pattern rejects both a null list and an empty one.
        if (IsVisible && SbList is { Count: > 0 })
        {
            SbIndex = Math.Max(0, Math.Min(SbIndex, SbList.Count - 1));
            // HoldEnd keeps the slide on its last frame after the storyboard completes.
            SbList[SbIndex].FillBehavior = FillBehavior.HoldEnd;
            BeginStoryboard(SbList[SbIndex]);
            BeginSlide();
        }
    }

    private void GoBackButton_Click(object sender, RoutedEventArgs e)
    {
        e.Handled = true;
        // Ignores clicks while a slide is animating, and when no slides are loaded.
        if (SbIsPlaying || SbList.Count < 1)
        {
            return;
        }

        SbIndex = Math.Max(0, Math.Min(SbIndex, SbList.Count - 1));
        // Clamp, decrement, then clamp again: from index 0 this gives -1 and then 0, so the first
        // slide replays instead of indexing out of range.
        SbIndex--;
        SbIndex = Math.Max(0, Math.Min(SbIndex, SbList.Count - 1));
        var sb = SbList[SbIndex];
        BeginStoryboard(sb);
        BeginSlide();
    }

    private void GoForwardButton_Click(object sender, RoutedEventArgs e)
    {
        e.Handled = true;
        if (SbIsPlaying || SbList.Count < 1)
        {
            return;
        }

        // Unlike Back, Forward stops here on the last slide and starts no storyboard.
        if (SbIndex == SbList.Count - 1)
        {
            return;
        }

        SbIndex = Math.Max(0, Math.Min(SbIndex, SbList.Count - 1));
        SbIndex++;
        SbIndex = Math.Max(0, Math.Min(SbIndex, SbList.Count - 1));
        var sb = SbList[SbIndex];
        BeginStoryboard(sb);
        BeginSlide();
    }

    private void AppDesktopHelpWindow_Unloaded(object sender, RoutedEventArgs e)
    {
        // Resets the slides and the index, so the next load starts at the first slide.
        ResetAnimation();
    }

    private void AppDesktopHelpWindow_Loaded(object sender, RoutedEventArgs e)
    {
        if (ProcessOrchestrator.IsOrangeProduct)
        {
            // Each element has a standard and an _Orange version; this branch shows the _Orange
            // one, and the else branch shows the standard one.
            ZennoNiaLogoViewbox.Visibility = Visibility.Collapsed;
            SelrotoLogoViewbox.Visibility = Visibility.Visible;
            OverallBGBlue.Visibility = Visibility.Collapsed;
            OverallBGGrey.Visibility = Visibility.Visible;
            Help_AppDesktopBG_Orange.Visibility = Visibility.Visible;
            Help_AppDesktopBG.Visibility = Visibility.Collapsed;
            AssignCallersImageOrange.Visibility = Visibility.Visible;
            AssignCallersImage.Visibility = Visibility.Collapsed;
            Help_ConfigPanel_Orange.Visibility = Visibility.Visible;
            Help_ConfigPanel.Visibility = Visibility.Collapsed;
            Help_LocalMenu_Orange.Visibility = Visibility.Visible;
            Help_LocalMenu.Visibility = Visibility.Collapsed;
            Help_ConfigMenu1_Orange.Visibility = Visibility.Visible;
            Help_ConfigMenu1.Visibility = Visibility.Collapsed;
            Help_ConfigMenu2_Orange.Visibility = Visibility.Visible;
            Help_ConfigMenu2.Visibility = Visibility.Collapsed;
            Help_AudioMixer_Orange.Visibility = Visibility.Visible;
            Help_AudioMixer.Visibility = Visibility.Collapsed;
            // Only one switcher image pair is toggled here; the other pair keeps whatever
            // visibility the markup gives it.
            if (!IsTC1PRO)
            {
                switcherMainImage_Orange.Visibility = Visibility.Visible;
                switcherMainImage.Visibility = Visibility.Collapsed;
            }
            else
            {
                switcherMainImage_CallersOn5_Orange.Visibility = Visibility.Visible;
                switcherMainImage_CallersOn5.Visibility = Visibility.Collapsed;
            }

            Help_TC_ColorGroup_Orange.Visibility = Visibility.Visible;
            Help_TC_ColorGroup.Visibility = Visibility.Collapsed;
            Help_Talkback_Orange.Visibility = Visibility.Visible;
            Help_Talkback.Visibility = Visibility.Collapsed;
        }
        else
        {
            ZennoNiaLogoViewbox.Visibility = Visibility.Visible;
            SelrotoLogoViewbox.Visibility = Visibility.Collapsed;
            OverallBGBlue.Visibility = Visibility.Visible;
            OverallBGGrey.Visibility = Visibility.Collapsed;
            Help_AppDesktopBG_Orange.Visibility = Visibility.Collapsed;
            Help_AppDesktopBG.Visibility = Visibility.Visible;
            AssignCallersImageOrange.Visibility = Visibility.Collapsed;
            AssignCallersImage.Visibility = Visibility.Visible;
            Help_ConfigPanel_Orange.Visibility = Visibility.Collapsed;
            Help_ConfigPanel.Visibility = Visibility.Visible;
            Help_LocalMenu_Orange.Visibility = Visibility.Collapsed;
            Help_LocalMenu.Visibility = Visibility.Visible;
            Help_ConfigMenu1_Orange.Visibility = Visibility.Collapsed;
            Help_ConfigMenu1.Visibility = Visibility.Visible;
            Help_ConfigMenu2_Orange.Visibility = Visibility.Collapsed;
            Help_ConfigMenu2.Visibility = Visibility.Visible;
            Help_AudioMixer_Orange.Visibility = Visibility.Collapsed;
            Help_AudioMixer.Visibility = Visibility.Visible;
            if (!IsTC1PRO)
            {
                switcherMainImage_Orange.Visibility = Visibility.Collapsed;
                switcherMainImage.Visibility = Visibility.Visible;
            }
            else
            {
                switcherMainImage_CallersOn5_Orange.Visibility = Visibility.Collapsed;
                switcherMainImage_CallersOn5.Visibility = Visibility.Visible;
            }

            Help_TC_ColorGroup_Orange.Visibility = Visibility.Collapsed;
            Help_TC_ColorGroup.Visibility = Visibility.Visible;
            Help_Talkback_Orange.Visibility = Visibility.Collapsed;
            Help_Talkback.Visibility = Visibility.Visible;
        }

        SetAppItemVisibility(ApplicationName);

        // TryFindResource returns null for a missing key, and the as cast also gives null for a
        // resource that is not a Storyboard.
        SbList = new List<Storyboard>();
        SbIndex = 0;
        SbReset = TryFindResource("ResetAll") as Storyboard;
        // HoldEnd keeps the reset state in place after the ResetAll storyboard finishes.
        SbReset.FillBehavior = FillBehavior.HoldEnd;
        SbDown = TryFindResource("Buttons_DOWN") as Storyboard;
        SbUp = TryFindResource("Buttons_UP") as Storyboard;
        SbList.Add(TryFindResource("Slide1_ON") as Storyboard);
        SbList.Add(TryFindResource("Slide2_ON") as Storyboard);
        SbList.Add(TryFindResource("Slide3_ON") as Storyboard);
        SbList.Add(TryFindResource("Slide4_ON") as Storyboard);
        SbList.Add(TryFindResource("Slide5_ON") as Storyboard);
        // Each slide gets HoldEnd and a Completed handler, so the end of any slide calls
        // StopSlide.
        for (var i = 0; i < SbList.Count; i++)
        {
            var sb = SbList[i];
            sb.FillBehavior = FillBehavior.HoldEnd;
            sb.Completed += Sb_Completed;
        }
    }

    private void SetAppItemVisibility(string applicationName)
    {
    }

    private void Sb_Completed(object sender, EventArgs e)
    {
        // Runs when a slide storyboard finishes; it plays Buttons_UP and clears SbIsPlaying so the
        // navigation buttons respond again.
        StopSlide();
    }

    private void AppDesktopHelpWindow_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Marks mouse presses on the overlay as handled, so they stop bubbling to parent elements.
        e.Handled = true;
    }
}

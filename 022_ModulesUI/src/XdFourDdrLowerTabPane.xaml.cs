/*
 * Builds a lower tab pane with four DDR controls and makes itself its own DataContext. Outside the
 * designer, it either registers the DDRs with liveStory or removes the Live Story tabs, depending
 * on m_automationEnabled. It then initializes the base pane and waits for Loaded. On the first
 * Loaded event it shifts the audio tab strip right by the total width of the left tabs, so the
 * audio tabs line up after them. LateInit passes through to liveStory.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Components.UI.LiveStory;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Views;

namespace Modules.UI
{
    public partial class XdFourDdrLowerTabPane : LowerTabPane, IAutomationLateInit, IShortcutProvider, IViewStateRequester, IVirtualInputsContainer
    {
        #region member declarations

        /// <summary>
        /// Makes the Loaded handler's layout work run once, since WPF can raise Loaded again when
        /// the control re-enters the visual tree.
        /// </summary>
        private bool _IsLoaded = false;

        #endregion

        public XdFourDdrLowerTabPane()
        {
            InitializeComponent();

            //Seems a bit useless but this is needed for RoutedCommands
            //ref:http://msdn.microsoft.com/en-us/library/ms753198.aspx#how_to_bind_to_a_local_class_property
            DataContext = this;

            //Bail now if we are in the designer.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            if (m_automationEnabled)
            {
                // DDRs are handed to liveStory only when automation is enabled. Otherwise its tabs
                // are removed below.
                liveStory.AddDDR(DDR1);
                liveStory.AddDDR(DDR2);
                liveStory.AddDDR(DDR3);
                liveStory.AddDDR(DDR4);
            }
            else
            {
                // Remove Live Story tab if not enabled.
                RightTabControl.Items.Remove(LiveStoryTab);
                // The field is nulled once the tab is removed, so later code does not keep a
                // reference to a detached tab.
                LiveStoryTab = null;
                RightTabControl.Items.Remove(LiveStorySpacerTab);
                LiveStorySpacerTab = null;
            }
            // This inits this class.
            InitLowerTabPane();

            // Subscribed after the designer check, so the margin adjustment never runs in design
            // mode.
            Loaded += OnLowerTabPaneLoaded;
        }

        #region Implementation of IAutomationLateInit

        public void LateInit()
        {
            // Forwards to liveStory whether or not automation was enabled in the constructor.
            liveStory.LateInit();
        }

        #endregion

        public void OnLowerTabPaneLoaded(object sender, RoutedEventArgs e)
        {
            if (!_IsLoaded)
            {
                // Sums the Width of each left tab item. For example, two 120-wide tabs give 240,
                // which becomes the left margin below. The cast requires every item to be a
                // FrameworkElement.
                Double tabWidth = 0;
                foreach (FrameworkElement child in LeftTabControl.Items)
                {
                    //Calculate the total ddr tab width: 
                    tabWidth += child.Width;
                }

                //Update the audio TabControl margin for the positionement of the audio tabs:
                //Get the child TablPanel for movement:
                FrameworkElement LeftAlignTabPanel;

                //Need to apply the template to find the control:
                this.TabControl_Audio.ApplyTemplate();

                // ApplyTemplate above must run first, because template parts can be found only
                // after the template has been applied.
                LeftAlignTabPanel = this.TabControl_Audio.Template.FindName("LeftAlignTabControlTemplateTabPanel", this.TabControl_Audio) as FrameworkElement;
                if (LeftAlignTabPanel != null)
                {
                    // Only the left margin changes. Top, right and bottom keep their current
                    // values.
                    LeftAlignTabPanel.Margin = new Thickness(tabWidth, LeftAlignTabPanel.Margin.Top, LeftAlignTabPanel.Margin.Right, LeftAlignTabPanel.Margin.Bottom);
                }
                // Set even when the panel was not found, so a missing template part is not looked
                // for again on later Loaded events.
                _IsLoaded = true;
            }
        }

        #region UI controls.

        /// <summary>
        /// Each override returns an element named in the XAML, so the base class works with this
        /// pane's controls through these properties.
        /// </summary>
        public override OnyxLowerTabItem AudioMixerTabControl
        {
            get { return AudiomixerTab; }
        }

        public override OnyxLowerTabItem BuffersTabControl
        {
            get { return BuffersTab; }
        }

        public override FrameBufferBin BuffersControl
        {
            get { return TheFrameBufferControl; }
        }

        public override TabControl TabControlLeft
        {
            get { return LeftTabControl; }
        }

        public override TabControl TabControlRight
        {
            get { return RightTabControl; }
        }

        public override TabControl TabControlAudio
        {
            get { return TabControl_Audio; }
        }
        #endregion
    }
}

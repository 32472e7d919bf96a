/*
 * Builds the lower tab pane and adapts its tabs to the switcher setup. The constructor hides the
 * GFX1 and GFX2 tabs when the switcher column list has no "gfx1" or "gfx2" column. It either
 * registers DDR1 and DDR2 with the live story control or removes the live story tabs, depending on
 * m_automationEnabled. On the first Loaded event, it pushes the audio tab strip right by the total
 * width of the left tabs. The overridden properties hand the XAML-named tab controls to the base
 * pane.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Components.UI.DDR;
using Components.UI.LiveStory;

namespace Modules.UI
{
    /// <summary>
    /// Interaction logic for XdTwoDdrLowerTabPane.xaml
    /// </summary>
    public partial class XdTwoDdrLowerTabPane : LowerTabPane,
        IAutomationLateInit,
        Components.UI.Services.Interfaces.Entities.IShortcutProvider,
        Components.UI.Services.Interfaces.Entities.IViewStateRequester,
        Components.UI.Switcher.Interfaces.Views.IVirtualInputsContainer
    {
        #region Public Methods

        public XdTwoDdrLowerTabPane()
        {
            this.InitializeComponent();

            this.DataContext = this;

            // The designer returns here, before the switcher column list or live story are
            // touched.
            if(DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            //tab visibility
            if (Components.UI.Switcher.Switcher.TheColumnList.GetColumnById("gfx1") == null)
            {
                this.GFX1_Tab.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (Components.UI.Switcher.Switcher.TheColumnList.GetColumnById("gfx2") == null)
            {
                this.GFX2_Tab.Visibility = System.Windows.Visibility.Collapsed;
            }

            // When this is false, LiveStoryTab and LiveStorySpacerTab are taken out of
            // RightTabControl and set to null, so code that runs later sees them as null.
            if (m_automationEnabled)
            {
                liveStory.AddDDR(DDR1);
                liveStory.AddDDR(DDR2);
            }
            else
            {
                RightTabControl.Items.Remove(LiveStoryTab);
                LiveStoryTab = null;
                RightTabControl.Items.Remove(LiveStorySpacerTab);
                LiveStorySpacerTab = null;
            }

            InitLowerTabPane();
            this.Loaded += OnLowerTabPaneLoaded;
        }

        public void LateInit()
        {
            liveStory.LateInit();
        }

        public void OnLowerTabPaneLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the pane re-enters the visual tree, so the flag limits
            // the margin shift to the first time.
            if (!_IsLoaded)
            {             
                double sum = 0;

                // Every item must be a FrameworkElement or the loop cast throws. For example, left
                // tabs 80 and 120 wide give a left margin of 200.
                foreach (FrameworkElement c in LeftTabControl.Items)
                {
                    sum += c.Width;
                }

                // Applying the template first makes sure the named panel exists for FindName. If
                // the panel is not found, its margin stays as it was.
                TabControl_Audio.ApplyTemplate();

                FrameworkElement itemsPanel = TabControl_Audio.Template.FindName("LeftAlignTabControlTemplateTabPanel", TabControl_Audio) as FrameworkElement;

                if (itemsPanel != null)
                {
                    itemsPanel.Margin = new Thickness(sum, itemsPanel.Margin.Top, itemsPanel.Margin.Right, itemsPanel.Margin.Bottom);
                }

                _IsLoaded = true;
            }            
        }
        #endregion // Public Methods

        #region Public Properties
        /// <summary>
        /// These overrides expose the controls named in XAML to the LowerTabPane base.
        /// </summary>
        public override Components.UI.Styles.OnyxLowerTabItem AudioMixerTabControl
        {
            get
            {
                return AudiomixerTab;
            }
        }

        public override Components.UI.Styles.OnyxLowerTabItem BuffersTabControl
        {
            get
            {
                return BuffersTab;
            }
        }

        public override Components.UI.Switcher.FrameBufferBin BuffersControl
        {
            get
            {
                return TheFrameBufferControl;
            }
        }

        public override TabControl TabControlLeft
        {
            get
            {
                return LeftTabControl;
            }
        }

        public override TabControl TabControlRight
        {
            get
            {
                return RightTabControl;
            }
        }

        public override TabControl TabControlAudio
        {
            get
            {
                return TabControl_Audio;
            }
        }
        #endregion

        #region Private Members

        private bool _IsLoaded = false;

        #endregion // Private Members
    }
}

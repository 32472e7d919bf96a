/*
 * Builds a lower tab pane, makes itself its own DataContext and, outside the designer, initializes
 * the base pane. The TabChangedTCS handler shows one tab control and collapses every other child
 * of topLevelGrid. In Cloud mode, the buffers and audio mixer tabs are collapsed, and two DDR
 * entries are then registered on DDRsTab. The overridden properties hand the base class the
 * elements named in the XAML.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Components.UI.LiveStory;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Views;
using FrameWork.Versions.CLR;

namespace Modules.UI
{
    /// <summary>
    /// Interaction logic for TCSLowerTabPane.xaml
    /// </summary>
    public partial class TCSLowerTabPane : LowerTabPane, IAutomationLateInit, IShortcutProvider, IViewStateRequester, IVirtualInputsContainer
    {
        public TCSLowerTabPane()
        {
            InitializeComponent();

            //Seems a bit useless but this is needed for RoutedCommands
            //ref:http://msdn.microsoft.com/en-us/library/ms753198.aspx#how_to_bind_to_a_local_class_property
            DataContext = this;

            // This is subscribed before the designer check, so the handler is attached in design
            // mode as well.
            TabChangedTCS += TCSLowerTabPane_TabChangedTCS;

            //Bail now if we are in the designer.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            InitLowerTabPane();

            //Hide the video buffers tab on Cloud mode.
            if (Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Cloud)
            {
                // Both the buffers tab and the audio mixer tab are collapsed here, not only the
                // video buffers tab.
                BuffersTabControl.Visibility = Visibility.Collapsed;
                AudioMixerTabControl.Visibility = Visibility.Collapsed;
            }
            //There are now 2 DDRs.
            ManuallyRegisterDDR(DDRsTab, "DDR1");
            ManuallyRegisterDDR(DDRsTab, "DDR2");
        }

        /// <summary>
        /// The foreach casts each child of topLevelGrid to TabControl, so any other child type
        /// throws InvalidCastException.
        /// </summary>
        private void TCSLowerTabPane_TabChangedTCS(object sender, TabControl e)
        {
            foreach (TabControl tabControl in topLevelGrid.Children)
            {
                tabControl.Visibility = Visibility.Collapsed;
            }

            // Set after the loop, so the chosen control ends up visible even when it was collapsed
            // with the other children.
            e.Visibility = Visibility.Visible;
        }

        #region IAutomationLateInit

        /// <summary>
        /// Empty because this pane has nothing to finish after automation starts up.
        /// </summary>
        public void LateInit()
        {
        }

        #endregion

        #region UI controls.

        /// <summary>
        /// Each override returns an element named in the XAML, so the base class reaches these
        /// controls only through these properties.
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

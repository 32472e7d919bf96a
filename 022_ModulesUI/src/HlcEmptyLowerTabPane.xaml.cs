/*
 * Code-behind for a lower tab pane that hands its XAML-defined left, right and audio tab controls
 * to the base LowerTabPane. Its audio mixer tab, buffers tab and frame buffer bin overrides return
 * null, so the pane offers none of them. The constructor builds the XAML tree and binds the pane
 * to itself before it runs the base initialization.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Views;
using Components.UI.WindowedControls; 

namespace Modules.UI
{


    public partial class HlcEmptyLowerTabPane : LowerTabPane, IShortcutProvider, IViewStateRequester, IVirtualInputsContainer
    {

        //  Does not have a visible audiomixer.
        public override OnyxLowerTabItem AudioMixerTabControl
        {
            get { return null; }
        }
        
        //  No buffers tab
        public override OnyxLowerTabItem BuffersTabControl
        {
            get { return null; }
        }
        
        //  And no framebuffers
        public override FrameBufferBin BuffersControl
        {
            get { return null; }
        }
        
        public override TabControl TabControlLeft { get { return LeftTabControl;  } }
        public override TabControl TabControlRight { get { return RightTabControl; } }
        public override TabControl TabControlAudio { get { return TabControl_Audio; } }

        public HlcEmptyLowerTabPane()
        {
            InitializeComponent();
            DataContext = this;
            // In design mode the constructor returns right after the XAML is built, so
            // InitLowerTabPane runs only at run time.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            InitLowerTabPane();
        }
    }
}

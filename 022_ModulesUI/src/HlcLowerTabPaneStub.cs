/*
 * A lower tab pane built in code alone, with no XAML, whose six tab-control and buffer overrides
 * all return null, so anything reading them gets null. The constructor calls InitLowerTabPane
 * directly, with no design-mode check.
 */
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Views;
using System.Windows.Controls;


namespace Modules.UI
{


    public class HlcLowerTabPaneStub : LowerTabPane, IShortcutProvider, IViewStateRequester, IVirtualInputsContainer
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

        /// <summary>
        /// Unlike HlcEmptyLowerTabPane, this pane has no XAML controls to return, so the left,
        /// right and audio tab controls are null too.
        /// </summary>
        public override TabControl TabControlLeft { get { return null; } }
        public override TabControl TabControlRight { get { return null; } }
        public override TabControl TabControlAudio { get { return null; } }

        public HlcLowerTabPaneStub()
        {
            InitLowerTabPane();
        }
    }
}

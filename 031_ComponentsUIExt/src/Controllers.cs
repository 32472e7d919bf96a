/*
 * Holds the launcher, switcher and media controllers as one bundle. The launcher is always created
 * here. The switcher and media controllers can be passed in, and a fresh one is built for each
 * that is null. Building a new SwitcherController sends a switcher update at once.
 */
namespace Components.UI.Ext
{
    public class Controllers
    {
        private LauncherController _launcherController;
        private SwitcherController _switcherController;
        private MediaController _mediaController;

        public LauncherController Launcher => this._launcherController;
        public SwitcherController Switcher
        {
            get => _switcherController;
            set
            {
                // The field is reassigned only when the reference differs. Setting null is
                // accepted, and the getter then returns null.
                if( _switcherController != value)
                    this._switcherController = value;
            }
        }
        public MediaController MediaController => this._mediaController;

        public Controllers()
        {
            this._launcherController = new LauncherController();
            this._switcherController = new SwitcherController();
            this._mediaController = new MediaController();
        }

        public Controllers(SwitcherController switcherController, MediaController mediaController)
        {
            this._launcherController = new LauncherController();
            // A null argument falls back to a new instance, so neither field starts out null.
            this._switcherController = switcherController != null ? switcherController : new SwitcherController();
            this._mediaController = mediaController != null ? mediaController : new MediaController();
        }
    }
}

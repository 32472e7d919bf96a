/*
 * Drives a camera's on-screen display from the surface. OsdMenu shows the selected camera's OSD
 * while the menu is entered and hides it on exit. OsdSubMenu maps scroll, cycle and option presses
 * to cursor moves and selections on that camera. Both types follow the ptzs_delegate_flags state
 * and take the camera index as the base-2 logarithm of the flags, so 4 selects camera 2. Every
 * camera call first checks the index against the configured camera list.
 */
using System;
using System.Linq;

using Components.UI.PTZ.Models;
using static Modules.UI.SurfaceMenu;
using Components.UI.Shortcuts;
using Components.UI.Config;


namespace Modules.UI
{
    public class OsdMenu : Menu
    {
        //Track "usage" of the OSD Menu, when out/layer is loaded it becomes active
        protected bool _IsActive = false;

        public OsdMenu(Mode mode, params object[] subMenus)
            : base(mode, subMenus)
        {
            // While active, a delegation change retreats out of the submenu before
            // SelectedCameraIndex is updated.
            Shortcuts.GetShortcuts().AttachToStateChange("ptzs_delegate_flags", new EventHandler<FeedbackEventArgs>((sender, args) =>
            {
                //cue reset - hide OSD
                if(_IsActive)
                    RetreatToPreviousSubMenu();

                var ptzDelegateFlags = Convert.ToInt32(args.Value);
                // The truncated logarithm is the highest set bit: flags 5 (bits 0 and 2) give
                // about 2.32, so camera 2.
                SelectedCameraIndex = (int)Math.Log(ptzDelegateFlags, 2);
            }));

            // Saving for exit also steps back out, but only while the menu is active.
            SessionHandler.GetSessionHandler().SaveForExit += (sender, args) =>
            {
                //output closes - hide OSD
                if(_IsActive)
                    RetreatToPreviousSubMenu();
            };
        }

        public int SelectedCameraIndex 
        { get; set; }

        public override void EnterMenu()
        {
            // Marks the menu active so the state and exit handlers know to retreat.
            _IsActive = true;

            var config = Components.UI.PTZ.Models.Config.Singleton;
            // An out-of-range camera index skips the OSD call but still enters the menu.
            if (this.SelectedCameraIndex >= 0 && this.SelectedCameraIndex < config.Cameras.Count)
            {
                config.Cameras[this.SelectedCameraIndex].SetOSDVisibility(true);
            }
            base.EnterMenu();           
        }

        /// <summary>
        /// Mirrors EnterMenu: clears the active flag and hides the OSD on the camera index current
        /// at exit, then runs the base exit.
        /// </summary>
        public override void ExitMenu()
        {
            _IsActive = false;

            var config = Components.UI.PTZ.Models.Config.Singleton;
            if (this.SelectedCameraIndex >= 0 && this.SelectedCameraIndex < config.Cameras.Count)
            {
                config.Cameras[this.SelectedCameraIndex].SetOSDVisibility(false);
            }
            base.ExitMenu();
        }

        public const int NumCameraInputs = 8;
    }

    /// <summary>
    /// Keeps its own SelectedCameraIndex from the same delegate state, computed the same way as
    /// OsdMenu.
    /// </summary>
    public class OsdSubMenu : SubMenu
    {
        public OsdSubMenu(int selectedIndexFlags, ButtonType buttonType, params object[] options)
            : base(selectedIndexFlags, buttonType, options)
        {
            Shortcuts.GetShortcuts().AttachToStateChange("ptzs_delegate_flags", new EventHandler<FeedbackEventArgs>((sender, args) =>
            {
                var ptzDelegateFlags = Convert.ToInt32(args.Value);
                SelectedCameraIndex = (int)Math.Log(ptzDelegateFlags, 2);
            }));
        }

        public int SelectedCameraIndex 
        { get; set; }

        public override string LcdOutputOverride
        {
            get
            {
                // The LCD always shows OSD after a fixed run of spaces, whatever the options are.
                string strOutput = String.Format("                   {0}", "OSD") ;
                return strOutput;
            }
        }

        /// <summary>
        /// Positive scroll moves the cursor down and negative scroll moves it up. Zero moves
        /// nothing but still returns true for an in-range camera.
        /// </summary>
        public override bool HandleScroll(int scrollValue)
        {
            var config = Components.UI.PTZ.Models.Config.Singleton;
            if (this.SelectedCameraIndex < 0 || this.SelectedCameraIndex >= config.Cameras.Count)
            {
                return false;
            }

            if (scrollValue > 0)
            {
                config.Cameras[this.SelectedCameraIndex].MoveOSDCursor(Camera.OSDCursorMoveEnum.Down);
            }
            else if (scrollValue < 0)
            {
                config.Cameras[this.SelectedCameraIndex].MoveOSDCursor(Camera.OSDCursorMoveEnum.Up);
            }
            return true;
        }

        /// <summary>
        /// Knob twists are left unhandled on this page.
        /// </summary>
        public override bool HandleVolumeKnobTwist(double scrollValue)
        {
            return false;
        }


        /// <summary>
        /// Any cycle value, whatever its sign, confirms at the cursor.
        /// </summary>
        public override bool HandleCycle(int cycleValue)
        {
            var config = Components.UI.PTZ.Models.Config.Singleton;
            if (this.SelectedCameraIndex < 0 || this.SelectedCameraIndex >= config.Cameras.Count)
            {
                return false;
            }

            config.Cameras[this.SelectedCameraIndex].OSDCursorSelect();
                      
            return true;
        }

        /// <summary>
        /// Dispatches on the pressed option's Id: up, down, left and right move the cursor, home
        /// hides and then shows the OSD, and select confirms. Any other id does nothing, and the
        /// method returns false in every case.
        /// </summary>
        public override bool HandleOptionPressed(int optionIndex)
        {
            var config = Components.UI.PTZ.Models.Config.Singleton;
            if (this.SelectedCameraIndex < 0 || this.SelectedCameraIndex >= config.Cameras.Count)
            {
                return false;
            }

            if (optionIndex >= 0 & optionIndex < Options.Count)
            {
                Option option = Options[optionIndex];
                if (string.Equals("up", option.Id))
                {
                    config.Cameras[this.SelectedCameraIndex].MoveOSDCursor(Camera.OSDCursorMoveEnum.Up);
                }
                else if (string.Equals("down", option.Id))
                {
                    config.Cameras[this.SelectedCameraIndex].MoveOSDCursor(Camera.OSDCursorMoveEnum.Down);
                }
                else if (string.Equals("left", option.Id))
                {
                    config.Cameras[this.SelectedCameraIndex].MoveOSDCursor(Camera.OSDCursorMoveEnum.Left);
                }
                else if (string.Equals("right", option.Id))
                {
                    config.Cameras[this.SelectedCameraIndex].MoveOSDCursor(Camera.OSDCursorMoveEnum.Right);
                }
                else if (string.Equals("home", option.Id))
                {
                    config.Cameras[this.SelectedCameraIndex].SetOSDVisibility(false);
                    config.Cameras[this.SelectedCameraIndex].SetOSDVisibility(true);
                }
                else if (string.Equals("select", option.Id))
                {
                    config.Cameras[this.SelectedCameraIndex].OSDCursorSelect();
                }
            }
            return false;
        }
    }
}

using System;
using Framework.UI.Video;
using Components.UI.PTZ.Constants;
using static FrameWork.Data.PTZ.config.Types;

namespace Components.UI.PTZ.Models
{
    /// <summary>
    /// The camera's lens and colour control, as the replay's PTZ panel (025) drives it: the speeds
    /// of a move, focus and iris (auto or a value), exposure, white balance and flip. The state is
    /// the camera's part of the engine's "PTZ.config" (the bound fields); the one-off commands go
    /// to the engine as "PTZ.command" messages.
    /// </summary>
    public partial class Camera
    {
        private bool _useSpeed;
        private double _panSpeed;
        private double _tiltSpeed;
        private double _zoomSpeed;
        private double _focusSpeed;
        private bool _autoFocus;
        private bool _autoIris;
        private double _focus = 0.75;
        private double _iris = 0.75;
        private double _shutter;
        private double _isoGain;
        private double _rGain = 0.5;
        private double _bGain = 0.5;
        private white_balance_enum _whiteBalance = white_balance_enum.auto;

        [VmBinding] public bool UseSpeed { get { return _useSpeed; } set { Set(ref _useSpeed, value, "UseSpeed"); } }
        [VmBinding] public double PanSpeed { get { return _panSpeed; } set { Set(ref _panSpeed, value, "PanSpeed"); } }
        [VmBinding] public double TiltSpeed { get { return _tiltSpeed; } set { Set(ref _tiltSpeed, value, "TiltSpeed"); } }
        [VmBinding] public double ZoomSpeed { get { return _zoomSpeed; } set { Set(ref _zoomSpeed, value, "ZoomSpeed"); } }
        [VmBinding] public double FocusSpeed { get { return _focusSpeed; } set { Set(ref _focusSpeed, value, "FocusSpeed"); } }
        [VmBinding] public double Focus { get { return _focus; } set { Set(ref _focus, Clamp(value), "Focus"); } }
        [VmBinding] public double Iris { get { return _iris; } set { Set(ref _iris, Clamp(value), "Iris"); } }
        [VmBinding] public double Shutter { get { return _shutter; } set { Set(ref _shutter, Clamp(value), "Shutter"); } }
        [VmBinding] public double IsoGain { get { return _isoGain; } set { Set(ref _isoGain, Clamp(value), "IsoGain"); } }
        [VmBinding] public double RGain { get { return _rGain; } set { Set(ref _rGain, value, "RGain"); } }
        [VmBinding] public double BGain { get { return _bGain; } set { Set(ref _bGain, value, "BGain"); } }

        [VmBinding]
        public bool AutoFocus
        {
            get { return _autoFocus; }
            set { if (Set(ref _autoFocus, value, "AutoFocus")) SetShortcutState(Commands.SetAutoFocus, value); }
        }

        [VmBinding]
        public bool AutoIris
        {
            get { return _autoIris; }
            set { if (Set(ref _autoIris, value, "AutoIris")) SetShortcutState(Commands.SetAutoIris, value); }
        }

        [VmBinding("Wb")]
        public white_balance_enum WhiteBalance
        {
            get { return _whiteBalance; }
            set { Set(ref _whiteBalance, value, "WhiteBalance"); }
        }

        /// <summary>
        /// Auto focus on or off; off takes the current focus value. check_time changes nothing.
        /// </summary>
        public void SetAutoFocus(bool value, bool check_time = true)
        {
            AutoFocus = value;
            SendCommand(command_enum.command_set_focus_mode, value ? -1 : Focus);
        }

        /// <summary>
        /// Auto iris (exposure) on or off; off takes the current iris value.
        /// </summary>
        public void SetAutoIris(bool value, bool check_time = true)
        {
            AutoIris = value;
            SendCommand(command_enum.command_set_iris_mode, value ? -1 : Iris);
        }

        /// <summary>
        /// The white balance mode (the numbers of white_balance_enum).
        /// </summary>
        public void SetWB(int value)
        {
            WhiteBalance = (white_balance_enum)value;
            SendCommand(command_enum.command_set_white_balance, value);
        }

        /// <summary>
        /// A one-push white balance.
        /// </summary>
        public void AWBExecute()
        {
            SendCommand(command_enum.command_set_white_balance, 3);
        }

        /// <summary>
        /// The red and blue gains (0..1) of a manual white balance; nothing in another mode.
        /// </summary>
        public void SetRBGain(double rgain, double bgain)
        {
            if (WhiteBalance != white_balance_enum.white_balance_manual)
                return;
            RGain = rgain;
            BGain = bgain;
            SendCommand(command_enum.command_set_rbgain, ((int)(rgain * 100)) + (((int)(bgain * 100)) << 2));
        }

        /// <summary>
        /// Mirrors the picture.
        /// </summary>
        public void SetFlip(bool value)
        {
            Flip = value;
        }

        /// <summary>
        /// Moves the camera at the given speeds (-1..1), or sets the focus and iris values (0..1);
        /// what is not given stays as it is. The speeds and values go to the engine's state.
        /// </summary>
        public void MoveSpeed(double? pan = null, double? tilt = null, double? zoom = null, double? focus = null, double? focus_value = null, double? iris_value = null, bool log = true)
        {
            if (pan == null && tilt == null && zoom == null && focus == null && focus_value == null && iris_value == null)
                return;
            var model = Model;
            if (model == null)
                return;

            using (var block = new RootViewModel.ChangeBlock(model))
                do
                {
                    if (pan != null || tilt != null || zoom != null || focus != null)
                    {
                        UseSpeed = true;
                        if (pan != null)
                            PanSpeed = Math.Max(-1.0, Math.Min(1.0, pan.Value));
                        if (tilt != null)
                            TiltSpeed = -Math.Max(-1.0, Math.Min(1.0, tilt.Value));
                        if (zoom != null)
                            ZoomSpeed = Math.Max(-1.0, Math.Min(1.0, zoom.Value));
                        if (focus != null)
                            FocusSpeed = Math.Max(-1.0, Math.Min(1.0, focus.Value));
                    }
                    else
                    {
                        UseSpeed = false;
                    }
                    if (focus_value != null)
                        Focus = focus_value.Value;
                    if (iris_value != null)
                        Iris = iris_value.Value;
                } while (!model.ChangedAndSync(block));

            if (log && (pan != null || tilt != null || zoom != null || focus != null))
            {
                var args = new Shortcuts.ShortcutEventArgs { ShortcutName = ShortcutPrefix + Commands.SetPanTiltZoomFocusSpeed };
                if (pan != null) args.SetValue("pan", pan);
                if (tilt != null) args.SetValue("tilt", tilt);
                if (zoom != null) args.SetValue("zoom", zoom);
                if (focus != null) args.SetValue("focus", focus);
                if (!string.IsNullOrEmpty(ShortcutPrefix))
                    Shortcuts.Shortcuts.GetShortcuts()?.SendShortcutToMacro(args.ShortcutName, args);
            }
        }

        /// <summary>
        /// Sets the shutter and the gain (0..1); what is not given stays as it is.
        /// </summary>
        public void MoveExposureValues(double? shutter = null, double? isoGain = null)
        {
            var model = Model;
            if (model == null || (shutter == null && isoGain == null))
                return;
            using (var block = new RootViewModel.ChangeBlock(model))
                do
                {
                    if (shutter != null)
                        Shutter = shutter.Value;
                    if (isoGain != null)
                        IsoGain = isoGain.Value;
                } while (!model.ChangedAndSync(block));
        }

        /// <summary>The ways the cursor of the camera's own on-screen menu moves.</summary>
        public enum OSDCursorMoveEnum
        {
            Up,
            Down,
            Left,
            Right,
        }

        /// <summary>Shows or hides the camera's own on-screen menu (022's surface OSD menu).</summary>
        public void SetOSDVisibility(bool visible)
        {
            SendCommand(command_enum.command_osd_visibility, visible ? 1 : 0);
        }

        /// <summary>Moves the cursor of the camera's on-screen menu one step.</summary>
        public void MoveOSDCursor(OSDCursorMoveEnum direction)
        {
            SendCommand(command_enum.command_osd_move, (int)direction);
        }

        /// <summary>Selects the on-screen menu entry under the cursor.</summary>
        public void OSDCursorSelect()
        {
            SendCommand(command_enum.command_osd_select);
        }

        private void SendCommand(command_enum command, double? value = null)
        {
            var msg = command_message.CreateBuilder();
            msg.SetCameraIndex(Index);
            msg.SetCommand(command);
            if (value != null)
                msg.SetValue(value.Value);
            FrameWork.Communication4.CLR.Messenger.Send(msg, "PTZ.command");
        }

        private void SetShortcutState(string command, object value)
        {
            if (!string.IsNullOrEmpty(ShortcutPrefix))
                Shortcuts.Shortcuts.GetShortcuts()?.SetState(ShortcutPrefix + command, value);
        }

        private static double Clamp(double value)
        {
            return Math.Min(1.0, Math.Max(0.0, value));
        }

        private bool Set<T>(ref T field, T value, string propertyName)
        {
            if (Equals(field, value))
                return false;
            field = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }
    }
}

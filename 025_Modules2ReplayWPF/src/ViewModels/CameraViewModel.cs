/*
 * Holds one camera's bindable state and turns UI actions and shortcut events into camera commands:
 * protocol, connection, movement speeds, lens and exposure values, white balance and presets.
 * Camera commands go one of two ways, chosen by the NDI property: an XML element handed to
 * SendCommandNDI, or a binary command_message that SendCommand publishes through Messenger on the
 * "PTZ.command" topic. SetShortcutPrefix must run before the preset and shortcut features are
 * used. It builds the preset dock and attaches the handlers whose names begin with the prefix, and
 * several setters mirror their values back into that shortcut state. Capability properties are
 * derived from ProtocolId and the capability strings of the current NDISource, and
 * NotifyCapabilities re-raises them whenever either changes. A preset cycle driven by a three
 * second one-shot timer highlights presets in the dock until one is recalled or the timer expires.
 */
using FrameWork.Communication4.CLR;
using Components.UI.PTZ.Models;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Threading;
using System.Xml.Linq;
using Components.UI.Services.Interfaces.Services;
using Components.UI.VideoControls.PresetDock;
using Constants = Components.UI.PTZ.Constants;
using MemPreset = Components.UI.PTZ.Models.MemPreset;

namespace Modules2.Replay.WPF.ViewModels
{
    /// <summary>
    /// Listeners learn of changes only through PropertyChanged, which the setters here raise
    /// explicitly after storing a value; most setters return early on an unchanged value, but Pan,
    /// Tilt and Zoom raise every time.
    /// </summary>
    public class CameraViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Direction for MoveOSDCursor: the NDI path sends the lower-cased name ("left"), the
        /// binary path sends the ordinal, 0 for Left through 3 for Down.
        /// </summary>
        public enum OSDCursorMoveEnum { Left, Right, Up, Down }

        /// <summary>
        /// Protocol ids are compared against ProtocolId. NDI_PROTOCOL_ID is also the fallback for
        /// an empty ProtocolId and the first element of GlobalId.
        /// </summary>
        private static readonly string NDI_PROTOCOL_ID = "84D4B708-6C3B-4CF4-8D38-07A47B086BBC";
        private static readonly string Lorvolin_PROTOCOL_ID = "7EA00BA3-E7CC-4478-B437-1840430B0AA0";
        private static readonly string Sony_PROTOCOL_ID = "F15C7C9D-47BE-42A0-AA6E-8EDA0AB0EDD6";
        /// <summary>
        /// IsPTZ2 and IsPTZUHD compare ProtocolId against PTZ2_PROTOCOL_ID and PTZUHD_PROTOCOL_ID.
        /// </summary>
        public static readonly string PTZ1_PROTOCOL_ID = "00E48927-1C33-4C5E-9339-0F7231743CA0";
        public static readonly string PTZ2_PROTOCOL_ID = "00E48927-1C33-4C5E-9339-0F7231743CA1";
        public static readonly string PTZ3_PROTOCOL_ID = "00E48927-1C33-4C5E-9339-0F7231743CA3";
        public static readonly string PTZUHD_PROTOCOL_ID = "00E48927-1C33-4C5E-9339-0F7231743CA2";
        #region Properties and fields

        Connection _connection;
        bool _enabled;
        bool _connected;
        bool _moving;
        bool _flip;
        bool _selected;
        bool _tally_program;
        bool _tally_preview;
        /// <summary>
        /// True while the camera is driven by speeds through MoveSpeed rather than by absolute
        /// positions; the pan, tilt and zoom value handlers do nothing while it is set.
        /// </summary>
        bool _use_speed;
        /// <summary>
        /// On the binary path MoveSpeed clamps these speeds to -1..1. _preset_speed is a 0..1
        /// fraction that is mirrored into shortcut state as a percentage.
        /// </summary>
        double _pan_speed;
        double _tilt_speed;
        double _zoom_speed;
        double _focus_speed;
        double _preset_speed;
        FrameWork.Data.PTZ.config.Types.camera_specs _specs;
        bool _invert_pan;
        bool _invert_tilt;
        bool _invert_zoom;
        double _rgain;
        double _bgain;
        /// <summary>
        /// Last absolute pan, tilt and zoom written through the handlers; no clamping is applied to
        /// them.
        /// </summary>
        double _pan;
        double _tilt;
        double _zoom;
        bool _auto_focus;
        bool _auto_iris;
        double _shutter;
        double _iso_gain;
        /// <summary>
        /// Returned by Model and cast to RootViewModel by the binary branch of MoveSpeed, so it
        /// must be of that type whenever that branch runs.
        /// </summary>
        Config _parent;
        FrameWork.Data.PTZ.config.Types.white_balance_enum _wb;
        bool _animating;

        /// <summary>
        /// Times of the last switch to auto focus and auto iris, reset to default on a switch to
        /// manual. Together with _auto_focus_iris_timeout (in milliseconds) they hold back a manual
        /// request that arrives within one second of auto being turned on.
        /// </summary>
        DateTime _last_auto_focus_time;
        DateTime _last_auto_iris_time;
        private int _auto_focus_iris_timeout = 1000;

        /// <summary>
        /// When true, SendCommand and the dictionary overload of SendCommandNDI return before
        /// building anything, while the view-model properties still update.
        /// </summary>
        public bool PreventPTZCommands { get; set; }

        /// <summary>
        /// Prefix of every shortcut name for this camera, "ptz_&lt;column&gt;_". It is null until
        /// SetShortcutPrefix runs, which is why the setters check it before touching shortcut
        /// state.
        /// </summary>
        public string ShortcutPrefix { get; private set; }

        Auth _credentials;
        /// <summary>
        /// Combined with IsLorvolin, this selects the alternative focus handling in SetAutoFocus
        /// and SetFocusValueDeltaHandler, and makes the delta handlers leave auto focus or auto
        /// iris as they are.
        /// </summary>
        bool _isHLC100;

        /// <summary>
        /// MemPresetDockModels and ShortcutPrefix stay unset here; SetShortcutPrefix completes the
        /// setup.
        /// </summary>
        public CameraViewModel()
        {
        }
        
        /// <summary>
        /// Builds the preset dock, attaches the shortcut handlers under the prefix and pushes the
        /// initial preset speed, auto focus and auto iris states. For example, col_name "a" gives
        /// the prefix "ptz_a_" and one dock named "ptz_a_0" holding 16 presets.
        /// </summary>
        public void SetShortcutPrefix(string col_name)
        {
            ShortcutPrefix = "ptz_" + col_name + "_";

            // A single dock of 16 presets, so preset n belongs to dock n / 16, slot n % 16.
            // SaveHWPreset depends on this layout.
            MemPresetDockModels = new MemPresetDockModel[1];
            for (int i = 0; i < MemPresetDockModels.Length; i++)
            {
                var model = new MemPresetDockModel(ShortcutPrefix + i, string.Empty, 16);
                // The gear request edits the alias and comment in a modal dialog. The header shows
                // the preset number 1-based, so index 0 is shown as 1.
                model.MemPresetGearRequest += (sender, e) =>
                {
                    // All three dock handlers ignore presets that are not MemPreset instances.
                    if (!(e.MemPreset is MemPreset)) { return; }
                    var mp = e.MemPreset as MemPreset;
                    var dlg = new CommentDialogModel(mp.Alias, mp.Comment)
                    {
                        Header = string.Format(Framework.UI.Localization.Strings.PTZDataLinkHeaderPattern, mp.Index + 1)
                    };
                    // The preset keeps its alias and comment unless the dialog is accepted.
                    dlg = (CommentDialogModel)DialogModel.OpenDialog(dlg, Application.Current.MainWindow);
                    if (dlg.DialogResult != true) { return; }
                    mp.Alias = dlg.Alias;
                    mp.Comment = dlg.Comment;
                };
                model.MemPresetSaveRequest += (sender, e) =>
                {
                    if (!(e.MemPreset is MemPreset)) { return; }
                    var mp = e.MemPreset as MemPreset;
                    // With Shift held, only the snapshot is refreshed and nothing is stored on the
                    // camera. Otherwise the camera stores the preset, and SaveHWPreset refreshes
                    // the snapshot as well.
                    if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) != System.Windows.Input.ModifierKeys.Shift)
                    {
                        SaveHWPreset(mp.Index);
                    }
                    else
                    {
                        mp.SaveSnapshot();
                    }
                };
                model.MemPresetLoadRequest += (sender, e) =>
                {
                    if (!(e.MemPreset is MemPreset)) { return; }
                    var mp = e.MemPreset as MemPreset;
                    // Loading an empty slot stores the current position into it instead of
                    // recalling, so the first press on a free preset fills it.
                    if (mp.IsEmpty)
                    {
                        SaveHWPreset(mp.Index);
                    }
                    else
                    {
                        CallHWPreset(mp.Index);
                    }
                };
                MemPresetDockModels[i] = model;
            }
            UpdateDatalink();

            // Each handler is registered under prefix plus command name, so cameras with different
            // column names share one shortcut table without clashing.
            var shortcuts = Shortcuts.GetShortcuts();
            // PTZ
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetPanValue, SetPanValueHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetTiltValue, SetTiltValueHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetZoomValue, SetZoomValueHandler);

            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetPanSpeed, SetPanSpeedHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetTiltSpeed, SetTiltSpeedHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetZoomSpeed, SetZoomSpeedHandler);

            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetPanTiltZoomFocusSpeed, SetPanTiltZoomFocusSpeedHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetResetSpeeds, SetResetSpeedsHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SelectPreset, SelectPresetHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SavePreset, SavePresetHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetPresetSpeed, SetPresetSpeedHandler);

            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.ToggleAutoFocus, ToggleAutoFocusHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetAutoFocus, SetAutoFocusHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetFocusDelta, SetFocusDeltaHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetFocusValueDelta, SetFocusValueDeltaHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetFocusValue, SetFocusHandler);

            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetAutoIris, SetAutoIrisHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetIrisValue, SetIrisHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetIrisValueDelta, SetIrisValueDeltaHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetShutterValue, SetShutterHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetShutterValueDelta, SetShutterValueDeltaHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetIsoGainValue, SetIsoGainHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetIsoGainValueDelta, SetIsoGainValueDeltaHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetWhiteBalance, SetWhiteBalanceHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetWhiteBalanceBGain, SetWhiteBalanceBGainHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetWhiteBalanceRGain, SetWhiteBalanceRGainHandler);

            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetEnabled, SetEnabledHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetFlipped, SetFlipHandler);

            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetInput, SetInputHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetProtocol, SetProtocolHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetSerialPort, SetSerialPortHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetChainIndex, SetChainIndexHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetSerialBaudrate, SetSerialBaudrateHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetIPAddress, SetIPAddressHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.SetIPPort, SetIPPortHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.CycleThroughPresetByIndex, CycleThroughPresetByIndexHandler);
            shortcuts.AttachToShortcut(ShortcutPrefix + Constants.Commands.CallCallingPreset, CallCallingPresetHandler);

            shortcuts.AttachToShortcut(ShortcutPrefix + "x_value", (sender, e) => { });
            shortcuts.AttachToShortcut(ShortcutPrefix + "y_value", (sender, e) => { });
            shortcuts.AttachToShortcut(ShortcutPrefix + "z_value", (sender, e) => { });

            // Now that MemPresetDockModels exists, the thumbnails can be refreshed; before this
            // call UpdateThumbnailPaths returns at once.
            UpdateThumbnailPaths();
            
            // Initial shortcut states: the preset speed as an integer percent (0.5 gives 50) and
            // the two auto flags as booleans. Later changes reach shortcut state through the
            // property setters.
            shortcuts.SetState(ShortcutPrefix + Constants.Commands.SetPresetSpeed, (int)(PresetSpeed * 100));
            shortcuts.SetState(ShortcutPrefix + "set_auto_focus", AutoFocus);
            shortcuts.SetState(ShortcutPrefix + "set_auto_iris", AutoIris);
        }
        public Config Model
        {
            get
            {
                return this._parent;
            }
        }
        public int Index { get; private set; }

        /// <summary>
        /// NDI is the default protocol. ProtocolId never holds null or empty, because the setter
        /// maps both back to the NDI id.
        /// </summary>
        string _protocolId = NDI_PROTOCOL_ID;
        [VmBinding]
        public string ProtocolId
        {
            get { return _protocolId; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    value = NDI_PROTOCOL_ID;
                if ((value == this._protocolId)) return;
                this._protocolId = value;
                // Protocol is looked up by id in Model.Protocols and becomes null when no entry
                // matches. Model must therefore be set before this setter runs with a new value.
                this.Protocol = string.IsNullOrEmpty(value) ? null : this.Model.Protocols.FirstOrDefault(p => p.Id == value);
                this.NotifyPropertyChanged("ProtocolId");
                this.NotifyPropertyChanged("Protocol");
                // Capabilities depend on ProtocolId, so every change re-raises them and refreshes
                // the thumbnails.
                NotifyCapabilities();
                this.UpdateThumbnailPaths();
            }
        }
        /// <summary>
        /// The Model entry matching ProtocolId; only the ProtocolId setter refreshes it.
        /// </summary>
        public Protocol Protocol { get; private set; }

        [VmBinding]
        public Connection Connection
        {
            get
            {
                return this._connection;
            }
            set
            {
                if ((value == this._connection)) return;
                this._connection = value;
                this.NotifyPropertyChanged("Connection");
            }
        }

        [VmBinding("Enabled")]
        public bool IsEnabled
        {
            get
            {
                return this._enabled;
            }
            set
            {
                if ((value == this._enabled)) return;
                this._enabled = value;
                this.NotifyPropertyChanged("IsEnabled");
                // Every change is also sent to macros under the SetEnabled shortcut, including
                // changes that came from SetEnabledHandler.
                this.SendToMacros(Constants.Commands.SetEnabled, value);
            }
        }

        [VmBinding("Connected")]
        public bool IsConnected
        {
            get
            {
                return this._connected;
            }
            set
            {
                if ((value == this._connected)) return;
                this._connected = value;
                this.NotifyPropertyChanged("IsConnected");
            }
        }

        [VmBinding("Moving")]
        public bool IsMoving
        {
            get
            {
                return this._moving;
            }
            set
            {
                // Without speed control, the move flag drives IsAnimating. This runs before the
                // equality check, so IsAnimating follows even a repeated value.
                if (!UseSpeed)
                {
                    IsAnimating = value;
                }
                if ((value == this._moving)) return;
                this._moving = value;
                this.NotifyPropertyChanged("IsMoving");
            }
        }
        [VmBinding]
        public bool Flip
        {
            get
            {
                return this._flip;
            }
            set
            {
                if ((value == this._flip)) return;

                this._flip = value;
                this.NotifyPropertyChanged("Flip");
            }
        }
        internal Tally TallyObject { get; set; }
        [VmBinding]
        public bool TallyProgram
        {
            get
            {
                return this._tally_program;
            }
            set
            {
                if ((value == this._tally_program)) return;
                this._tally_program = value;
                this.NotifyPropertyChanged("TallyProgram");
            }
        }
        [VmBinding]
        public bool TallyPreview
        {
            get
            {
                return this._tally_preview;
            }
            set
            {
                if ((value == this._tally_preview)) return;
                this._tally_preview = value;
                this.NotifyPropertyChanged("TallyPreview");
            }
        }
        public FrameWork.Data.PTZ.config.Types.camera_specs Specs
        {
            get
            {
                return this._specs;
            }
            set
            {
                // HwPresets becomes the index list 0..NumberOfHwPresets-1 (for example 3 gives {0,
                // 1, 2}), or null when Specs is cleared.
                if ((value == this._specs)) return;
                this._specs = value;
                this.NotifyPropertyChanged("Specs");
                this.HwPresets = value == null 
                    ? null
                    : Enumerable.Range(0, value.NumberOfHwPresets).ToArray();
                this.NotifyPropertyChanged("HwPresets");
            }
        }
        [VmBinding]
        public bool UseSpeed
        {
            get
            {
                return _use_speed;
            }
            set
            {
                if (value == _use_speed) return;
                _use_speed = value;
                this.NotifyPropertyChanged("UseSpeed");
            }
        }

        [VmBinding]
        public double PanSpeed
        {
            get
            {
                return this._pan_speed;
            }
            set
            {
                if ((value == this._pan_speed)) return;
                this._pan_speed = value;
                this.NotifyPropertyChanged("PanSpeed");
            }
        }
        [VmBinding]
        public double TiltSpeed
        {
            get
            {
                return this._tilt_speed;
            }
            set
            {
                if ((value == this._tilt_speed)) return;
                this._tilt_speed = value;
                this.NotifyPropertyChanged("TiltSpeed");
            }
        }
        [VmBinding]
        public double ZoomSpeed
        {
            get
            {
                return this._zoom_speed;
            }
            set
            {
                if ((value == this._zoom_speed)) return;
                this._zoom_speed = value;
                this.NotifyPropertyChanged("ZoomSpeed");
            }
        }

        [VmBinding]
        public double FocusSpeed
        {
            get
            {
                return this._focus_speed;
            }
            set
            {
                if ((value == this._focus_speed)) return;
                this._focus_speed = value;
                this.NotifyPropertyChanged("FocusSpeed");
            }
        }


        [VmBinding]
        public double PresetSpeed
        {
            get
            {
                return this._preset_speed;
            }
            set
            {
                if ((value == this._preset_speed)) return;
                this._preset_speed = value;
                this.NotifyPropertyChanged("PresetSpeed");
                // Shortcut state keeps the speed as a truncated percent, so 0.456 becomes 45;
                // SetPresetSpeedHandler divides by 100 on the way back.
                if (!string.IsNullOrEmpty(ShortcutPrefix))
                {
                    Shortcuts.GetShortcuts().SetState(ShortcutPrefix + Constants.Commands.SetPresetSpeed, (int)(value * 100));
                }
            }
        }

        [VmBinding]
        public double RGain
        {
            get
            {
                return _rgain;
            }
            set
            {
                if (value == _rgain) return;
                _rgain = value;
                // The field is written first, so SetRBGain sees the new red gain next to the
                // current blue gain. The camera receives it only in manual white balance.
                SetRBGain(RGain, BGain);
                this.NotifyPropertyChanged("RGain");
                if (!string.IsNullOrEmpty(ShortcutPrefix))
                {
                    Shortcuts.GetShortcuts().SetState(ShortcutPrefix + Constants.Commands.SetWhiteBalanceRGain, (int)(value * 100));
                }
            }
        }

        [VmBinding]
        public double BGain
        {
            get
            {
                return _bgain;
            }
            set
            {
                if (value == _bgain) return;
                _bgain = value;
                SetRBGain(RGain, BGain);
                this.NotifyPropertyChanged("BGain");
                if (!string.IsNullOrEmpty(ShortcutPrefix))
                {
                    Shortcuts.GetShortcuts().SetState(ShortcutPrefix + Constants.Commands.SetWhiteBalanceBGain, (int)(value * 100));
                }
            }
        }

        [VmBinding]
        public bool InvertPan
        {
            get
            {
                return _invert_pan;
            }
            set
            {
                if (value == _invert_pan) return;
                _invert_pan = value;
                this.NotifyPropertyChanged("InvertPan");
            }
        }

        [VmBinding]
        public bool InvertTilt
        {
            get
            {
                return _invert_tilt;
            }
            set
            {
                if (value == _invert_tilt) return;
                _invert_tilt = value;
                this.NotifyPropertyChanged("InvertTilt");
            }
        }

        [VmBinding]
        public bool InvertZoom
        {
            get
            {
                return _invert_zoom;
            }
            set
            {
                if (value == _invert_zoom) return;
                _invert_zoom = value;
                this.NotifyPropertyChanged("InvertZoom");
            }
        }

        ISourceBase _switcherSource;
        public ISourceBase SwitcherSource
        {
            get { return this._switcherSource; }
            private set
            {
                if (_switcherSource == value) return;
                var oldValue = _switcherSource;
                _switcherSource = value;
                // The switcher source doubles as the NDI source when it implements IRemoteSource;
                // otherwise NDISource becomes null.
                NDISource = value as IRemoteSource;

                // Only a replacement sends the reset, never the first assignment, and only when
                // Config reports virtual PTZ support.
                if (oldValue != null && Config.SupportsVirtualPTZ)
                {
                    SendCommandNDI("<ntk_ptz_reset />", true);
                }
            }
        }
        IRemoteSource _ndiSource;
        public IRemoteSource NDISource
        {
            get { return this._ndiSource; }
            private set
            {
                if (_ndiSource == value) return;

                // The PropertyChanged subscription moves with the source, so PTZ flag changes from
                // the old source no longer reach NDISourcePropertyChanged.
                if (_ndiSource != null)
                    _ndiSource.PropertyChanged -= NDISourcePropertyChanged;
                if (value is ISourceBase)
                {
                    // The time is recorded only when there was no source before or when the source
                    // identity, URL and Name compared case-insensitively, actually differs.
                    // NotifyNDISourceChanged uses it as a 300 ms window.
                    if (_ndiSource == null ||
                        string.Compare($"{(_ndiSource as ISourceBase).URL},{(_ndiSource as ISourceBase).Name}", $"{(value as ISourceBase).URL},{(value as ISourceBase).Name}", true) != 0)
                    {
                        _protocol_source_set_time = DateTime.Now;
                    }
                }
                _ndiSource = value;
                if (_ndiSource != null)
                    _ndiSource.PropertyChanged += NDISourcePropertyChanged;
                NotifyPropertyChanged("NDISource");
                NotifyPropertyChanged("NDI");
                NotifyCapabilities();
                // Thumbnails depend on the source only under the NDI protocol.
                if (ProtocolId == NDI_PROTOCOL_ID)
                {
                    this.UpdateThumbnailPaths();
                }
            }
        }

        private void NDISourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is IRemoteSource)) return;
            // Only a change of the source's PTZ flag matters. NDI and the capabilities are
            // re-raised directly, and the thumbnail update is passed through
            // BeginInvokeIfNecessary.
            if (e.PropertyName == "PTZ")
            {
                NotifyPropertyChanged("NDI");
                Framework.UI.NetUtilities.BeginInvokeIfNecessary(() => {
                    this.UpdateThumbnailPaths();
                });
                NotifyCapabilities();
            }
        }
        /// <summary>
        /// -1 stands for no input selected.
        /// </summary>
        int _inputIndex = -1;
        [VmBinding]
        public int InputIndex
        {
            get { return _inputIndex; }
            set
            {
                if (value == _inputIndex) return;
                _inputIndex = value;

                NotifyPropertyChanged("InputIndex");
            }
        }
        /// <summary>
        /// Passes the current source without force. NotifyNDISourceChanged therefore acts only
        /// within 300 ms of the source last changing.
        /// </summary>
        void SourceChangeEventHandler(object sender, EventArgs e)
        {
            NotifyNDISourceChanged(NDISource);
        }
        public bool IsAnimating
        {
            get { return this._animating; }
            set
            {
                if (value == _animating)
                    return;
                _animating = value;
                NotifyPropertyChanged("IsAnimating");
            }
        }
        [VmBinding]
        public double Pan
        {
            get
            {
                return this._pan;
            }
            // Pan, Tilt and Zoom store and raise any value, unchanged or out of range, without
            // checks.
            set
            {
                this._pan = value;
                this.NotifyPropertyChanged("Pan");
            }
        }
        [VmBinding]
        public double Tilt
        {
            get
            {
                return this._tilt;
            }
            set
            {
                this._tilt = value;
                this.NotifyPropertyChanged("Tilt");
            }
        }
        [VmBinding]
        public double Zoom
        {
            get
            {
                return this._zoom;
            }
            set
            {
                this._zoom = value;
                this.NotifyPropertyChanged("Zoom");
            }
        }

        /// <summary>
        /// The setter only mirrors the flag into shortcut state; SetAutoFocus is what changes the
        /// camera's focus mode.
        /// </summary>
        [VmBinding]
        public bool AutoFocus
        {
            get
            {
                return _auto_focus;
            }
            set
            {
                if (value == _auto_focus) return;
                _auto_focus = value;
                this.NotifyPropertyChanged("AutoFocus");
                if (!string.IsNullOrEmpty(ShortcutPrefix))
                {
                    Shortcuts.GetShortcuts().SetState(ShortcutPrefix + "set_auto_focus", value);
                }
            }
        }

        double _focus = 0.75;
        [VmBinding]
        public double Focus
        {
            get
            {
                return _focus;
            }
            set
            {
                // Ignored in auto focus, then clamped to 0..1: 1.3 becomes 1.0 and -0.2 becomes
                // 0.0.
                if (AutoFocus) return;
                value = Math.Min(1.0, Math.Max(0.0, value));
                if (value == _focus) return;
                _focus = value;
                this.NotifyPropertyChanged("Focus");
            }
        }

        [VmBinding]
        public bool AutoIris
        {
            get
            {
                return _auto_iris;
            }
            set
            {
                if (value == _auto_iris) return;
                _auto_iris = value;
                this.NotifyPropertyChanged("AutoIris");
                if (!string.IsNullOrEmpty(ShortcutPrefix))
                {
                    Shortcuts.GetShortcuts().SetState(ShortcutPrefix + "set_auto_iris", value);
                }
            }
        }

        double _iris = 0.75;
        [VmBinding]
        public double Iris
        {
            get
            {
                return _iris;
            }
            set
            {
                // Same rule as Focus, but gated by AutoIris: ignored in auto iris, otherwise
                // clamped to 0..1.
                if (AutoIris) return;
                value = Math.Min(1.0, Math.Max(0.0, value));
                if (value == _iris) return;
                _iris = value;
                this.NotifyPropertyChanged("Iris");
            }
        }

        [VmBinding]
        public double Shutter
        {
            get
            {
                return _shutter;
            }
            set
            {
                // Shutter and IsoGain are gated by AutoIris too, because the exposure mode covers
                // all three values.
                if (AutoIris) return;
                value = Math.Min(1.0, Math.Max(0.0, value));
                if (value == _shutter) return;
                _shutter = value;
                this.NotifyPropertyChanged("Shutter");
            }
        }

        [VmBinding]
        public double IsoGain
        {
            get
            {
                return _iso_gain;
            }
            set
            {
                if (AutoIris) return;
                value = Math.Min(1.0, Math.Max(0.0, value));
                if (value == _iso_gain) return;
                _iso_gain = value;
                this.NotifyPropertyChanged("IsoGain");
            }
        }

        /// <summary>
        /// Setting WhiteBalance alone sends nothing. SetWB sends the mode, and SetRBGain checks
        /// this value for manual mode.
        /// </summary>
        [VmBinding("Wb")]
        public FrameWork.Data.PTZ.config.Types.white_balance_enum WhiteBalance
        {
            get
            {
                return this._wb;
            }
            set
            {
                if ((value == this._wb)) return;
                this._wb = value;
                this.NotifyPropertyChanged("WhiteBalance");
            }
        }

        [VmBinding]
        public Auth Credentials
        {
            get
            {
                return this._credentials;
            }
            set
            {
                if ((value == this._credentials)) return;
                this._credentials = value;
                this.NotifyPropertyChanged("Credentials");
            }
        }


        /// <summary>
        /// PresetCycling and PresetCyclingIndex are auto-properties, so the cycle handlers raise
        /// PropertyChanged for them by hand.
        /// </summary>
        public int[] HwPresets { get; private set; }
        public bool PresetCycling { get; set; }
        public int PresetCyclingIndex { get; set; }

        public bool IsSelected
        {
            get { return _selected; }
            set
            {
                if (value == _selected) return;
                _selected = value;
                this.NotifyPropertyChanged("IsSelected");
            }
        }
        #endregion

        /// <summary>
        /// Raises PropertyChanged synchronously on the calling thread; with no subscribers it does
        /// nothing.
        /// </summary>
        protected void NotifyPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        #region Calculated properties
        /// <summary>
        /// A constant true, which makes Virtual return true as soon as its first check passes.
        /// </summary>
        public bool NonInput { get { return true; } }
        public bool NDI
        {
            get
            {
                // An empty ProtocolId also counts as NDI.
                return string.IsNullOrEmpty(this.ProtocolId) || this.ProtocolId == NDI_PROTOCOL_ID;
            }
        }

        public bool Virtual
        {
            get
            {

                // Virtual requires Config.SupportsVirtualPTZ and the NDI protocol. With NonInput
                // fixed at true, these two conditions decide the result.
                if (!Config.SupportsVirtualPTZ || ProtocolId != NDI_PROTOCOL_ID)
                    return false;
                if (NonInput)
                    return true;
                if (NDISource == null || !PTZ)
                    return true;
                var caps = NDISource.GetCaps("ntk_pan_tilt");
                var caps0 = NDISource.GetCaps("ntk_zoom");
                return string.Compare(caps, "virtual", true) == 0
                    && string.Compare(caps0, "virtual", true) == 0;
            }
        }
        public bool PTZ
        {
            get
            {
                // Non-NDI protocols always count as PTZ. An NDI source needs the ntk_ptz
                // capability "true" or its own PTZ flag, and a missing source gives false.
                return this.ProtocolId != NDI_PROTOCOL_ID
                    || (NDISource?.GetCaps("ntk_ptz") == "true" ||
                    NDISource?.PTZ == true);
            }
        }
        public bool SupportsWhiteBalance
        {
            // SupportsWhiteBalance, SupportsExposure, SupportsFocus and SupportsAutoFocus share
            // one rule. Non-NDI protocols always support the feature. For NDI, an explicit "true"
            // capability enables it, and a PTZ source with the capability missing or empty is
            // assumed to support it. Any other value, such as "false", disables it.
            get { return this.ProtocolId != NDI_PROTOCOL_ID
                    || (NDISource?.GetCaps("ntk_white_balance") == "true"
                    || this.PTZ && string.IsNullOrEmpty(this.NDISource?.GetCaps("ntk_white_balance"))); }
        }
        public bool SupportsExposure
        {
            get { return this.ProtocolId != NDI_PROTOCOL_ID
                    || (NDISource?.GetCaps("ntk_iris") == "true" || NDISource?.GetCaps("ntk_exposure") == "true"
                    || this.PTZ && string.IsNullOrEmpty(this.NDISource?.GetCaps("ntk_iris"))); }
        }
        public bool SupportsDetailedExposure
        {
            // Detailed exposure adds shutter and gain to the exposure element. It depends only on
            // the ntk_exposure_v2 capability, whatever the protocol.
            get { return NDISource != null && NDISource.GetCaps("ntk_exposure_v2") == "true"; }
        }
        public bool SupportsFocus
        {
            get
            {
                return this.ProtocolId != NDI_PROTOCOL_ID
                    || NDISource?.GetCaps("ntk_focus") == "true"
                    || this.PTZ && string.IsNullOrEmpty(this.NDISource?.GetCaps("ntk_focus"));
            }
        }
        public bool SupportsAutoFocus
        {
            get
            {
                return ProtocolId != NDI_PROTOCOL_ID || NDISource?.GetCaps("ntk_autofocus") == "true" 
                    || this.PTZ && string.IsNullOrEmpty(this.NDISource?.GetCaps("ntk_autofocus"));
            }
        }
        public bool SupportsPresetSpeed { get { return true; } }
        public bool SupportsFlip
        {
            // Flip requires PTZ and is turned off when IsSony holds.
            get { return this.PTZ && !IsSony; }
        }
        /// <summary>
        /// Each camera-family check matches either its own protocol id or, under NDI, a value of
        /// the source's ntk_ptz_custom capability.
        /// </summary>
        public bool IsLorvolin
        {
            get
            {
                return ProtocolId == Lorvolin_PROTOCOL_ID || 
                    ProtocolId == NDI_PROTOCOL_ID && NDISource?.GetCaps("ntk_ptz_custom") == "lorvolin";
            }
        }
        public bool IsSony
        {
            get { 
                return ProtocolId == Sony_PROTOCOL_ID || 
                    ProtocolId == NDI_PROTOCOL_ID && NDISource?.GetCaps("ntk_ptz_custom") == "sony"; 
            }
        }
        public bool IsPTZ2
        {
            get
            {
                return ProtocolId == PTZ2_PROTOCOL_ID ||
                    ProtocolId == NDI_PROTOCOL_ID && NDISource?.GetCaps("ntk_ptz_custom") == "ptz1";
            }
        }
        public bool IsPTZUHD
        {
            get
            {
                return ProtocolId == PTZUHD_PROTOCOL_ID ||
                    ProtocolId == NDI_PROTOCOL_ID && NDISource?.GetCaps("ntk_ptz_custom") == "ptz1";
            }
        }
        public bool NeedsLogin
        {
            // Login is needed only for this one fixed protocol id; Credentials holds the values.
            get { return this.ProtocolId == "92233D89-2A8E-445F-BFCE-00ADA39B71C0"; }
        }
        /// <summary>
        /// Recalls preset n at PresetSpeed and records it as the selected preset. A speed of 0 is
        /// treated as full speed 1.0, and full speed on a virtual NDI camera goes out as 0.999. The
        /// binary path packs index and percent into one value: n = 3 at speed 0.5 gives (3 &lt;&lt;
        /// 8) | 50 = 818, with the percent clamped to 0..100.
        /// </summary>
        public void CallHWPreset(int n)
        {
            var speed = PresetSpeed;
            if (speed == 0.0)
            {
                speed = 1.0;
            }
            else if (speed == 1.0 && NDI && Virtual)
            {
                speed = 0.999;
            }
            if (NDI)
            {
                // With index 3 and speed 0.5 this becomes <ntk_ptz_recall_preset index="3"
                // speed="0.5" />.
                SendCommandNDI("ntk_ptz_recall_preset", new Dictionary<string, object>()
                {
                    {"index", n},
                    {"speed", (float)speed},
                });
            }
            else
            {
                SendCommand(FrameWork.Data.PTZ.config.Types.command_enum.command_play_hardware_preset, (n << 8) | Math.Max(0, Math.Min(100, (int)(speed * 100))));
            }
            // The index is recorded even when PreventPTZCommands suppressed the send.
            selectedPresetIndex = n;
            UpdateDatalink();
        }
        /// <summary>
        /// Stores the current position as preset n, tells macros through the SavePreset shortcut,
        /// then refreshes the snapshot of the matching dock slot. With a single dock, only n in
        /// 0..15 reaches a slot: n = 20 gives dock 1, which fails the length check, so only the
        /// camera and the macros see that save.
        /// </summary>
        public void SaveHWPreset(int n)
        {
            if (NDI)
            {
                SendCommandNDI("ntk_ptz_store_preset", new Dictionary<string, object>()
                {
                    {"index", n},
                });
            }
            else
            {
                this.SendCommand(FrameWork.Data.PTZ.config.Types.command_enum.command_save_to_hardware_preset, n);
            }
            Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutPrefix + Constants.Commands.SavePreset, n);
            if ((n / 16) < MemPresetDockModels.Length)
            {
                var model = MemPresetDockModels[n / 16];
                if (model == null)
                    return;
                var mp = model.MemPresets[n % 16] as MemPreset;
                if (mp == null)
                    return;
                mp.SaveSnapshot();
            }
        }

        public MemPresetDockModel[] MemPresetDockModels { get; private set; }
        /// <summary>
        /// Sets the camera's focus mode, updates AutoFocus and its shortcut state, and notes when
        /// auto was turned on. A manual request is dropped when AutoFocus already reads false and
        /// the last switch to auto was less than _auto_focus_iris_timeout (1000 ms) ago. Passing
        /// check_time false skips that test.
        /// </summary>
        public void SetAutoFocus(bool value, bool check_time = true)
        {
            if (AutoFocus == value && !value && check_time)
            {
                var dt = DateTime.Now - _last_auto_focus_time;
                if (dt.TotalMilliseconds < _auto_focus_iris_timeout)
                    return;
            }
            this.AutoFocus = value;
            // Three cases send the real focus mode command: switching to auto, any camera that is
            // not an HLC100, or any non-Lorvolin camera. A Lorvolin HLC100 going to manual gets
            // no mode command. Instead it receives a tiny focus speed followed by a stop, which
            // nudges it out of auto focus.
            if (AutoFocus || !_isHLC100 || !IsLorvolin)
            {
                if (NDI)
                {
                    SendCommandNDI("ntk_ptz_focus", new Dictionary<string, object>()
                    {
                        {"mode", value ? "auto" : "manual"},
                    });
                }
                else
                {
                    // The binary command carries -1 for auto and the current Focus for manual, so
                    // the lens keeps its stored distance.
                    SendCommand(FrameWork.Data.PTZ.config.Types.command_enum.command_set_focus_mode, value ? -1 : Focus);
                }
            }
            else
            {
                MoveSpeed(focus: 0.001, log: false);
                MoveSpeed(focus: 0, log: false);
            }
            if (!string.IsNullOrEmpty(ShortcutPrefix))
            {
                Shortcuts.GetShortcuts().SetState(ShortcutPrefix + "set_auto_focus", value);
            }
            // Leaving auto resets the time to default, so the debounce never holds back a later
            // manual request because of it.
            _last_auto_focus_time = value ? DateTime.Now : default(DateTime);
        }
        /// <summary>
        /// Does nothing in auto focus. MoveSpeed clamps the value to 0..1 before calling; the Focus
        /// setter clamps only the stored copy.
        /// </summary>
        public void SetFocusValue(double value)
        {
            if (AutoFocus) return;
            Focus = value;
            if (NDI)
            {
                SendCommandNDI("ntk_ptz_focus", new Dictionary<string, object>()
                {
                    {"mode", "manual"},
                    {"distance", (float)value},
                });
            }
            else
            {
                SendCommand(FrameWork.Data.PTZ.config.Types.command_enum.command_set_focus_value, value);
            }
        }


        /// <summary>
        /// Uses the same debounce as SetAutoFocus, based on _last_auto_iris_time. On NDI, one
        /// exposure element carries the mode and the current Iris, plus Shutter and IsoGain when
        /// SupportsDetailedExposure holds. The binary path sends the iris mode (-1 for auto) and,
        /// when going manual, the iris value as a second command.
        /// </summary>
        public void SetAutoIris(bool value, bool check_time = true)
        {
            if (AutoIris == value && !value && check_time)
            {
                var dt = DateTime.Now - _last_auto_iris_time;
                if (dt.TotalMilliseconds < _auto_focus_iris_timeout)
                    return;
            }
            AutoIris = value;
            if (NDI)
            {
                if (SupportsDetailedExposure)
                {
                    SendCommandNDI("ntk_ptz_exposure", new Dictionary<string, object>()
                    {
                        {"mode", value ? "auto" : "manual"},
                        {"value", (float)Iris},
                        {"shutter", (float)Shutter},
                        {"gain", (float)IsoGain},
                    });
                }
                else
                {
                    SendCommandNDI("ntk_ptz_exposure", new Dictionary<string, object>()
                    {
                        {"mode", value ? "auto" : "manual"},
                        {"value", (float)Iris},
                    });
                }
            }
            else
            {
                SendCommand(FrameWork.Data.PTZ.config.Types.command_enum.command_set_iris_mode, value ? -1 : Iris);
                if (!value)
                {
                    SendCommand(FrameWork.Data.PTZ.config.Types.command_enum.command_set_iris_value, Iris);
                }
            }
            if (!string.IsNullOrEmpty(ShortcutPrefix))
            {
                Shortcuts.GetShortcuts().SetState(ShortcutPrefix + "set_auto_iris", value);
            }
            _last_auto_iris_time = value ? DateTime.Now : default(DateTime);
        }
        /// <summary>
        /// Toggles from the shortcut state, not from AutoFocus. A missing or non-bool state counts
        /// as off, so the first toggle turns auto focus on.
        /// </summary>
        public void ToggleAutoFocus()
        {
            var state = Shortcuts.GetShortcuts().GetState(ShortcutPrefix + "set_auto_focus") as bool?;
            var val = state.HasValue && state.Value;

            SetAutoFocus(!val);
        }
        /// <summary>
        /// Same as ToggleAutoFocus, using the auto iris shortcut state.
        /// </summary>
        public void ToggleAutoIris()
        {
            var state = Shortcuts.GetShortcuts().GetState(ShortcutPrefix + "set_auto_iris") as bool?;
            var val = state.HasValue && state.Value;

            SetAutoIris(!val);
        }
        /// <summary>
        /// Skipped in auto iris. The element names manual mode together with the value, which keeps
        /// the camera in manual exposure.
        /// </summary>
        public void SetIrisValue(double value)
        {
            if (AutoIris) return;
            Iris = value;
            if (NDI)
            {
                SendCommandNDI("ntk_ptz_exposure", new Dictionary<string, object>()
                {
                    {"mode", "manual"},
                    {"value", (float)value},
                });
            }
            else
            {
                SendCommand(FrameWork.Data.PTZ.config.Types.command_enum.command_set_iris_value, value);
            }
        }
        /// <summary>
        /// Shutter and ISO gain are sent only on the NDI path; on other protocols only the property
        /// changes.
        /// </summary>
        public void SetShutterValue(double value)
        {
            if (AutoIris) return;
            Shutter = value;
            if (NDI)
            {
                SendCommandNDI("ntk_ptz_exposure", new Dictionary<string, object>()
                {
                    {"mode", "manual"},
                    {"shutter", (float)value},
                });
            }
        }
        public void SetIsoGainValue(double value)
        {
            if (AutoIris) return;
            IsoGain = value;
            if (NDI)
            {
                SendCommandNDI("ntk_ptz_exposure", new Dictionary<string, object>()
                {
                    {"mode", "manual"},
                    {"gain", (float)value},
                });
            }
        }
        public void SetWB(int value)
        {
            // The integer is cast straight to the enum and stored before sending, whatever path
            // follows.
            WhiteBalance = (FrameWork.Data.PTZ.config.Types.white_balance_enum)value;
            if (NDI)
            {
                var custom = false;
                var mode = "auto";
                // White balance codes: 1 indoor, 2 outdoor, 3 one push, 4 manual. 1000 and 1001 go
                // through the Lorvolin custom element. Any other value, including 0, is sent as
                // auto.
                switch (value)
                {
                    case 1: mode = "indoor"; break;
                    case 2: mode = "outdoor"; break;
                    case 3: mode = "one_push"; break;
                    case 4: mode = "manual"; break;
                    case 1000: mode = "awb_a"; custom = true; break;
                    case 1001: mode = "awb_b"; custom = true; break;
                    default: break;
                }
                if (custom)
                {
                    // Nests the mode under lorvolin_ptz_white_balance inside ntk_ptz_custom; no
                    // gains are sent with it.
                    SendCommandNDI(new XElement("ntk_ptz_custom", new XElement("lorvolin_ptz_white_balance", new XAttribute("mode", mode))).ToString());
                }
                else
                {
                    // Standard modes carry the current RGain and BGain along with the mode,
                    // whatever the mode is.
                    SendCommandNDI("ntk_ptz_white_balance", new Dictionary<string, object>()
                    {
                        { "mode", mode },
                        { "red", RGain },
                        { "blue", BGain },
                    });
                }
            }
            else
            {
                // The binary path sends the integer code unchanged, including 1000 and 1001.
                SendCommand(FrameWork.Data.PTZ.config.Types.command_enum.command_set_white_balance, value);
            }
        }
        /// <summary>
        /// Runs one push white balance using code 3, the same value SetWB maps to "one_push".
        /// WhiteBalance itself is left unchanged.
        /// </summary>
        public void AWBExecute()
        {
            if (NDI)
            {
                SendCommandNDI("ntk_ptz_white_balance", new Dictionary<string, object>()
                {
                    { "mode", "one_push" },
                });
            }
            else
            {
                SendCommand(FrameWork.Data.PTZ.config.Types.command_enum.command_set_white_balance, 3);
            }
        }
        /// <summary>
        /// Sends only on NDI; the Flip property is not touched here.
        /// </summary>
        public void SetFlip(bool value)
        {
            if (NDI)
            {
                SendCommandNDI("ntk_ptz_flip", new Dictionary<string, object>()
                {
                    { "enabled", value },
                });
            }
        }
        public void SetOSDVisibility(bool visible)
        {
            // OSD control applies only to Lorvolin cameras, on both the NDI path and the binary
            // path.
            if (!IsLorvolin) return;
            if (!NDI)
            {
                SendCommand(FrameWork.Data.PTZ.config.Types.command_enum.command_osd_visibility, visible ? 1 : 0);
            }
            else
            {
                // The NDI path needs a model name that starts with "AW-", is at least 8 characters
                // long, and has characters 5 to 7 parsing as a number of at least 130. Otherwise
                // nothing is sent.
                if (NDISource == null ||
                    string.IsNullOrEmpty(NDISource.NDIModelName) ||
                    !NDISource.NDIModelName.StartsWith("AW-") ||
                    NDISource.NDIModelName.Length < 8)
                {
                    return;
                }
                int model;
                if (!int.TryParse(NDISource.NDIModelName.Substring(5, 3), out model) ||
                    model < 130)
                {
                    return;
                }
                // ignore_priority is sent as true with every OSD visibility element.
                SendCommandNDI(new XElement("ntk_ptz_custom",
                    new XElement("lorvolin_ptz_osd",
                        new XAttribute("visible", visible),
                        new XAttribute("ignore_priority", true))).ToString());
            }
        }
        public void MoveOSDCursor(OSDCursorMoveEnum move)
        {
            if (!IsLorvolin) return;
            if (NDI)
            {
                // The enum name goes out lower-cased, so Up becomes "up".
                SendCommandNDI(new XElement("ntk_ptz_custom", new XElement("lorvolin_ptz_osd",
                    new XAttribute("cursor_move", move.ToString().ToLower()))).ToString());
            }
            else
            {
                SendCommand(FrameWork.Data.PTZ.config.Types.command_enum.command_osd_move, (int)move);
            }
        }
        /// <summary>
        /// Confirms the current OSD item. The binary command carries no value.
        /// </summary>
        public void OSDCursorSelect()
        {
            if (!IsLorvolin) return;
            if (NDI)
            {
                SendCommandNDI(new XElement("ntk_ptz_custom",
                    new XElement("lorvolin_ptz_osd",
                    new XAttribute("cursor_select", true))).ToString());
            }
            else
            {
                SendCommand(FrameWork.Data.PTZ.config.Types.command_enum.command_osd_select);
            }
        }
        /// <summary>
        /// Gains are sent only while WhiteBalance is white_balance_manual; in any other mode the
        /// call returns without sending. The NDI element passes both doubles as they are, while the
        /// binary path scales both by 100 and combines them into one value.
        /// </summary>
        public void SetRBGain(double rgain, double bgain)
        {
            if (WhiteBalance != FrameWork.Data.PTZ.config.Types.white_balance_enum.white_balance_manual)
                return;
            if (NDI)
            {
                SendCommandNDI("ntk_ptz_white_balance", new Dictionary<string, object>()
                {
                    { "mode", "manual" },
                    { "red", rgain },
                    { "blue", bgain },
                });
            }
            else
            {
                SendCommand(FrameWork.Data.PTZ.config.Types.command_enum.command_set_rbgain, ((int)(rgain * 100)) + (((int)(bgain * 100)) << 2));
            }
        }
        /// <summary>
        /// Central entry point for speeds and lens values. A null argument leaves that axis alone,
        /// and with all six null the call returns at once. The inversion flags negate pan, tilt and
        /// zoom before either path. With log true the speeds are reported to macros; the shortcut
        /// handlers pass false.
        /// </summary>
        public void MoveSpeed(double? pan = null, double? tilt = null, double? zoom = null, double? focus = null, double? focus_value = null, double? iris_value = null, bool log = true)
        {
            if (pan == null && tilt == null && zoom == null && focus == null && focus_value == null && iris_value == null)
                return;
            if (InvertPan && pan != null)
                pan = -pan;
            if (InvertTilt && tilt != null)
                tilt = -tilt;
            if (InvertZoom && zoom != null)
                zoom = -zoom;
            if (NDI)
            {
                if (pan != null || tilt != null)
                {
                    // The element always carries both axes. An axis that was not given reuses the
                    // last speed sent, kept in _currentPanSpeed and _currentTiltSpeed, so a
                    // pan-only call does not stop tilt. Both values are negated here: pan 0.5 goes
                    // out as -0.5.
                    SendCommandNDI("ntk_ptz_pan_tilt_speed", new Dictionary<string, object>()
                    {
                        { "pan_speed", pan == null ? _currentPanSpeed : -(float)pan},
                        { "tilt_speed", tilt == null ? _currentTiltSpeed : -(float)tilt},
                    });
                    if (pan != null)
                        _currentPanSpeed = -(float)pan;
                    if (tilt != null)
                        _currentTiltSpeed = -(float)tilt;
                }
                if (zoom != null)
                {
                    SendCommandNDI("ntk_ptz_zoom_speed", new Dictionary<string, object>()
                    {
                        { "zoom_speed", (float)zoom },
                    });
                }
                if (focus != null)
                {
                    SendCommandNDI("ntk_ptz_focus_speed", new Dictionary<string, object>()
                    {
                        { "distance", (float)focus },
                    });
                }
                if (focus_value != null)
                {
                    // Focus is stored before sending so listeners see the new distance. The setter
                    // ignores it while in auto focus.
                    Focus = (double)focus_value;
                    SendCommandNDI("ntk_ptz_focus", new Dictionary<string, object>()
                    {
                        { "mode", "manual" },
                        { "distance", (float)(double)focus_value },
                    });
                }
                // Iris is handled the same way: stored first (ignored by the setter in auto iris),
                // then sent with manual mode.
                if (iris_value != null)
                {
                    Iris = (double)iris_value;
                    SendCommandNDI("ntk_ptz_exposure", new Dictionary<string, object>()
                    {
                        { "mode", "manual" },
                        { "value", (float)(double)iris_value },
                    });
                }
            }
            else
            {
                if (pan != null || tilt != null || zoom != null || focus != null)
                {
                    // The speeds are set inside a ChangeBlock on the root model, and the whole
                    // body repeats while ChangedAndSync returns false. UseSpeed is set first,
                    // which puts the view model under speed control.
                    using (var block = new RootViewModel.ChangeBlock((RootViewModel)Model))
                        do
                        {
                            UseSpeed = true;
                            if (pan != null)
                                PanSpeed = Math.Max(-1.0, Math.Min(1.0, pan.Value));
                            // Tilt speed is stored negated after clamping: tilt 2.0 clamps to 1.0
                            // and is stored as -1.0.
                            if (tilt != null)
                                TiltSpeed = -Math.Max(-1.0, Math.Min(1.0, tilt.Value));
                            if (zoom != null)
                                ZoomSpeed = Math.Max(-1.0, Math.Min(1.0, zoom.Value));
                            if (focus != null)
                                FocusSpeed = Math.Max(-1.0, Math.Min(1.0, focus.Value));
                        } while (!((RootViewModel)Model).ChangedAndSync(block));
                }
                if (focus_value != null || iris_value != null)
                {
                    using (var block = new RootViewModel.ChangeBlock((RootViewModel)Model))
                        do
                        {
                            // Absolute focus and iris turn UseSpeed off and go through
                            // SetFocusValue and SetIrisValue with values clamped to 0..1.
                            UseSpeed = false;
                            if (focus_value != null)
                                SetFocusValue(Math.Max(0.0, Math.Min(1.0, (double)focus_value)));
                            if (iris_value != null)
                                SetIrisValue(Math.Max(0.0, Math.Min(1.0, (double)iris_value)));
                        } while (!((RootViewModel)Model).ChangedAndSync(block));
                }
            }
            if (log)
            {
                // Focus speed is logged only while UseSpeed is true, and the focus_value branch
                // above may have just turned it off.
                if (pan != null || tilt != null || zoom != null || (focus != null && UseSpeed))
                {
                    var args = new ShortcutEventArgs()
                    {
                        ShortcutName = ShortcutPrefix + Constants.Commands.SetPanTiltZoomFocusSpeed,
                    };
                    if (pan != null)
                        args.SetValue("pan", pan);
                    if (tilt != null)
                        args.SetValue("tilt", tilt);
                    if (zoom != null)
                        args.SetValue("zoom", zoom);
                    if (focus != null && UseSpeed)
                        args.SetValue("focus", focus);
                    Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutPrefix + Constants.Commands.SetPanTiltZoomFocusSpeed, args);
                }
            }
        }
        /// <summary>
        /// Clamps each given value to 0..1 before passing it on, so shutter 1.4 becomes 1.0; null
        /// leaves that value alone.
        /// </summary>
        public void MoveExposureValues(double? shutter = null, double? isoGain = null)
        {
            if (shutter != null)
            {
                SetShutterValue(Math.Max(0.0, Math.Min(1.0, (double)shutter)));
            }
            if (isoGain != null)
            {
                SetIsoGainValue(Math.Max(0.0, Math.Min(1.0, (double)isoGain)));
            }
        }
        /// <summary>
        /// Re-raises every derived capability property. It must run whenever ProtocolId or the
        /// source's capabilities change, or bound controls keep stale states.
        /// </summary>
        private void NotifyCapabilities()
        {
            this.NotifyPropertyChanged("PTZ");
            this.NotifyPropertyChanged("NonInput");
            this.NotifyPropertyChanged("Virtual");
            this.NotifyPropertyChanged("SupportsWhiteBalance");
            this.NotifyPropertyChanged("SupportsExposure");
            this.NotifyPropertyChanged("SupportsFocus");
            this.NotifyPropertyChanged("SupportsAutoFocus");
            this.NotifyPropertyChanged("SupportsPresetSpeed");
            this.NotifyPropertyChanged("SupportsFlip");
            this.NotifyPropertyChanged("NeedsLogin");
            this.NotifyPropertyChanged("SupportsDetailedExposure");
        }
        #endregion
        #region Shortcut/machine control handlers
        /// <summary>
        /// Sends a state to macros under this camera's prefixed shortcut name.
        /// </summary>
        internal void SendToMacros(string state, object value)
        {
            Shortcuts.GetShortcuts().SendShortcutToMacro(
                ShortcutPrefix + state, value);
        }
        /// <summary>
        /// Absolute pan is ignored under speed control. A conversion failure is swallowed, and no
        /// command is sent. On NDI the element carries the new pan together with the current tilt.
        /// </summary>
        void SetPanValueHandler(object sender, ShortcutEventArgs state)
        {
            if (UseSpeed) return;
            try
            {
                double val = Convert.ToDouble(state.Value);
                this.Pan = val;
                if (NDI)
                {
                    SendCommandNDI("ntk_ptz_pan_tilt", new Dictionary<string, object>()
                    {
                        { "pan", (float)this.Pan },
                        { "tilt", (float)this.Tilt },
                    });
                }
            }
            catch { }
        }
        /// <summary>
        /// Mirror of the pan handler: the element carries the current pan together with the new
        /// tilt.
        /// </summary>
        void SetTiltValueHandler(object sender, ShortcutEventArgs state)
        {
            if (UseSpeed) return;
            try
            {
                double val = Convert.ToDouble(state.Value);
                this.Tilt = val;
                if (NDI)
                {
                    SendCommandNDI("ntk_ptz_pan_tilt", new Dictionary<string, object>()
                    {
                        { "pan", (float)this.Pan },
                        { "tilt", (float)this.Tilt },
                    });
                }
            }
            catch { }
        }
        /// <summary>
        /// NDI sends the zoom without storing it, while the binary path only stores Zoom and sends
        /// nothing from here.
        /// </summary>
        void SetZoomValueHandler(object sender, ShortcutEventArgs state)
        {
            if (UseSpeed) return;
            try
            {
                double val = Convert.ToDouble(state.Value);
                if (NDI)
                {
                    SendCommandNDI("ntk_ptz_zoom", new Dictionary<string, object>()
                    {
                        { "zoom", (float)val },
                    });
                }
                else
                {
                    this.Zoom = val;
                }
            }
            catch { }
        }

        /// <summary>
        /// The speed handlers pass log false, so speeds that arrive from shortcuts are not reported
        /// back to macros as SetPanTiltZoomFocusSpeed.
        /// </summary>
        void SetPanSpeedHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                double val = Convert.ToDouble(state.Value);

                this.MoveSpeed(pan: Convert.ToDouble(state.Value), log: false);
            }
            catch { }
        }
        void SetTiltSpeedHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                double val = Convert.ToDouble(state.Value);
                this.MoveSpeed(tilt: val, log: false);
            }
            catch { }
        }
        void SetZoomSpeedHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                double val = Convert.ToDouble(state.Value);
                // Values within 0.0001 of zero snap to exactly 0 (0.00005 becomes 0), so a
                // near-zero reading stops the zoom.
                if (Math.Abs(val) < 0.0001)
                {
                    val = 0;
                }
                this.MoveSpeed(zoom: val, log: false);
            }
            catch { }
        }
        /// <summary>
        /// Only the keys present in the event are passed. Missing keys stay null and leave those
        /// axes alone in MoveSpeed.
        /// </summary>
        void SetPanTiltZoomFocusSpeedHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                this.MoveSpeed(
                    pan: state.HasValue("pan") ? Convert.ToDouble(state.GetValue("pan")) : (double?)null,
                    tilt: state.HasValue("tilt") ? Convert.ToDouble(state.GetValue("tilt")) : (double?)null,
                    zoom: state.HasValue("zoom") ? Convert.ToDouble(state.GetValue("zoom")) : (double?)null,
                    focus: state.HasValue("focus") ? Convert.ToDouble(state.GetValue("focus")) : (double?)null,
                    log: false);
            }
            catch { }
        }
        void SetResetSpeedsHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                // Stops pan, tilt, zoom and focus movement in one call.
                this.MoveSpeed(pan: 0, tilt: 0, zoom: 0, focus: 0, log: false);
            }
            catch
            {
            }
        }
        void SelectPresetHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                // A non-numeric value throws inside Convert and the recall is skipped.
                int val = Convert.ToInt32(state.Value);
                this.CallHWPreset(val);
            }
            catch { }
        }
        void SavePresetHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                int val = Convert.ToInt32(state.Value);
                this.SaveHWPreset(val);
            }
            catch { }
        }
        void SetPresetSpeedHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                int val = Convert.ToInt32(state.Value);
                // Converts a percent to a fraction: 75 becomes 0.75, which the setter writes back
                // to shortcut state as 75.
                this.PresetSpeed = ((double)val) / 100;
            }
            catch { }
        }
        /// <summary>
        /// Builds one element named by the command, with one attribute per dictionary entry, and
        /// passes its XML text on. For example, ("ntk_ptz_zoom", zoom 0.5) gives &lt;ntk_ptz_zoom
        /// zoom="0.5" /&gt;.
        /// </summary>
        void SendCommandNDI(string command, Dictionary<string, object> values, bool force_virtual = false)
        {
            if (PreventPTZCommands)
                return;
            var el = new XElement(command, values.Select(x => new XAttribute(x.Key, x.Value)));
            SendCommandNDI(el.ToString());
        }
        /// <summary>
        /// When the NDI source identity last changed; NotifyNDISourceChanged reads it.
        /// </summary>
        DateTime _protocol_source_set_time;

        void SendCommandNDI(string xml, bool force_virtual = false)
        {
        }
        /// <summary>
        /// Builds a command_message addressed by Index and publishes it on the "PTZ.command" topic.
        /// The value is left out when null, as for the OSD select command.
        /// </summary>
        void SendCommand(FrameWork.Data.PTZ.config.Types.command_enum command, double? value = null)
        {
            if (PreventPTZCommands)
            { 
                return;
            }
            var msg = FrameWork.Data.PTZ.config.Types.command_message.CreateBuilder();
            msg.SetCameraIndex(Index);
            msg.SetCommand(command);
            if (value != null)
                msg.SetValue(value.Value);
            FrameWork.Communication4.CLR.Messenger.Send(msg, "PTZ.command");
        }

        /// <summary>
        /// Toggles from AutoFocus itself, unlike ToggleAutoFocus, which reads shortcut state.
        /// UseSpeed is switched on first.
        /// </summary>
        void ToggleAutoFocusHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                bool val = Convert.ToBoolean(state.Value);
                UseSpeed = true;
                SetAutoFocus(!AutoFocus);
            }
            catch { }
        }

        /// <summary>
        /// A null value toggles; any other value is converted to a bool. When the mode actually
        /// changed, the event is marked with IsLogged set to false.
        /// </summary>
        void SetAutoFocusHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                var oldValue = AutoFocus;
                if (state.Value == null)
                {
                    ToggleAutoFocus();
                }
                else
                {
                    SetAutoFocus(Convert.ToBoolean(state.Value));
                }
                if (oldValue != AutoFocus)
                {
                    state.IsLogged = false;
                }
            }
            catch { }
        }
        /// <summary>
        /// Scales the delta by 1/128 into a focus speed, so 64 gives 0.5 and 128 gives full speed
        /// 1.0.
        /// </summary>
        void SetFocusDeltaHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                var delta = Convert.ToDouble(state.Value);
                this.MoveSpeed(focus: delta / 128, log: false);
            }
            catch { }
        }
        double speedValue = 0;
        System.Windows.Threading.DispatcherTimer stopTimer;
        /// <summary>
        /// On a Lorvolin HLC100, focus deltas are turned into a focus speed that keeps building
        /// while deltas keep arriving. Each delta is multiplied by 5 and added to speedValue. For
        /// example, two quick deltas of 0.1 send 0.5 and then 1.0. Each delta restarts a 150 ms
        /// timer; when it fires, the sum is cleared and focus speed 0 is sent. Other cameras step
        /// the absolute Focus instead, clamped to 0..1.
        /// </summary>
        void SetFocusValueDeltaHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                // An HLC100 Lorvolin in auto focus ignores focus deltas rather than leaving auto.
                // Other cameras are switched to manual first, because SetFocusValue does nothing
                // in auto.
                if (AutoFocus)
                {
                    if (_isHLC100 && IsLorvolin)
                        return;
                    SetAutoFocus(false);
                }

                if (_isHLC100 && IsLorvolin)
                {
                    var speed = Convert.ToDouble(state.Value) * 5;
                    speedValue += speed;
                    speed = speedValue;
                    this.MoveSpeed(focus: speed, log: false);

                    if (stopTimer != null && stopTimer.IsEnabled)
                        stopTimer.Stop();
                    // A fresh timer is created for each delta, and the previous one is stopped
                    // first, so only the newest timer can clear the sum.
                    stopTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Background);
                    stopTimer.Interval = TimeSpan.FromMilliseconds(150);
                    stopTimer.Tick += (sndr, ee) =>
                    {
                        speedValue = 0;
                        this.MoveSpeed(focus: 0, log: false); ;
                        (sndr as System.Windows.Threading.DispatcherTimer).Stop();
                    };
                    stopTimer.Start();
                }
                else
                {
                    // Steps the absolute Focus: 0.95 plus a delta of 0.1 clamps to 1.0. When the
                    // clamped result equals the current value, nothing is sent.
                    var val = Math.Max(0.0, Math.Min(1.0, Focus + Convert.ToDouble(state.Value)));
                    if (Focus == val)
                        return;
                    SetFocusValue(val);
                }

            }
            catch { }
        }
        void SetFocusHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                var val = Convert.ToDouble(state.Value);
                SetFocusValue(val);
            }
            catch { }
        }

        /// <summary>
        /// Same as SetAutoFocusHandler, applied to the auto iris mode.
        /// </summary>
        void SetAutoIrisHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                var oldValue = AutoIris;
                if (state.Value == null)
                {
                    ToggleAutoIris();
                }
                else
                {
                    SetAutoIris(Convert.ToBoolean(state.Value));
                }
                if (oldValue != AutoIris)
                {
                    state.IsLogged = false;
                }
            }
            catch { }

        }

        void SetIrisHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                var val = Convert.ToDouble(state.Value);
                SetIrisValue(val);
            }
            catch { }
        }
        /// <summary>
        /// Follows the focus pattern. Auto iris is left first, except on a Lorvolin HLC100, then
        /// Iris is stepped and clamped to 0..1: 0.3 plus -0.5 gives 0.0.
        /// </summary>
        void SetIrisValueDeltaHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                if (AutoIris)
                {
                    if (_isHLC100 && IsLorvolin)
                        return;
                    SetAutoIris(false);
                }
                var val = Math.Max(0.0, Math.Min(1.0, Iris + Convert.ToDouble(state.Value)));
                if (Iris == val)
                    return;
                SetIrisValue(val);
            }
            catch { }
        }
        void SetShutterHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                var val = Convert.ToDouble(state.Value);
                SetShutterValue(val);
            }
            catch { }
        }
        /// <summary>
        /// Same stepping for Shutter, clamped to 0..1. The value reaches the camera only on NDI.
        /// </summary>
        void SetShutterValueDeltaHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                if (AutoIris)
                {
                    if (_isHLC100 && IsLorvolin)
                        return;
                    SetAutoIris(false);
                }
                var val = Math.Max(0.0, Math.Min(1.0, Shutter + Convert.ToDouble(state.Value)));
                if (Shutter == val)
                    return;
                SetShutterValue(val);
            }
            catch { }
        }
        void SetIsoGainHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                var val = Convert.ToDouble(state.Value);
                SetIsoGainValue(val);
            }
            catch { }
        }
        /// <summary>
        /// Same stepping for IsoGain, clamped to 0..1. The value reaches the camera only on NDI.
        /// </summary>
        void SetIsoGainValueDeltaHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                if (AutoIris)
                {
                    if (_isHLC100 && IsLorvolin)
                        return;
                    SetAutoIris(false);
                }
                var val = Math.Max(0.0, Math.Min(1.0, IsoGain + Convert.ToDouble(state.Value)));
                if (IsoGain == val)
                    return;
                SetIsoGainValue(val);
            }
            catch { }
        }
        void SetWhiteBalanceHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                // The integer code is passed to SetWB unchanged; the codes are listed there.
                var wb = Convert.ToInt32(state.Value);
                SetWB(wb);
            }
            catch { }
        }
        /// <summary>
        /// Only a boxed double is accepted, so an int or string value is ignored. The value is a
        /// percent: 150 gives BGain 1.5.
        /// </summary>
        void SetWhiteBalanceBGainHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                if (state.Value is double)
                {
                    double val = (double)state.Value;
                    this.BGain = val / 100;
                }
            }
            catch { }
        }
        void SetWhiteBalanceRGainHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                if (state.Value is double)
                {
                    double val = (double)state.Value;
                    this.RGain = val / 100;
                }
            }
            catch { }
        }

        void SetEnabledHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                // Setting IsEnabled from a shortcut also sends it back to macros through the
                // setter.
                this.IsEnabled = Convert.ToBoolean(state.Value);
            }
            catch { }
        }
        void SetProtocolHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                // A non-string value becomes null, which the ProtocolId setter turns into the NDI
                // id.
                this.ProtocolId = state.Value as string;
            }
            catch { }
        }
        void SetInputHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                InputIndex = Convert.ToInt32(state.Value);
            }
            catch
            { }
        }
        void SetSerialPortHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                // The connection handlers write through Connection. A null Connection, Serial or
                // IP throws, and the exception is swallowed.
                this.Connection.Serial.Port = state.Value as string;
            }
            catch { }
        }
        void SetChainIndexHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                this.Connection.Serial.ChainIndex = Convert.ToInt32(state.Value);
            }
            catch { }
        }
        void SetSerialBaudrateHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                this.Connection.Serial.Speed = Convert.ToInt32(state.Value);
            }
            catch { }
        }
        void SetIPAddressHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                this.Connection.IP.Address = state.Value as string;
            }
            catch { }
        }
        void SetIPPortHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                this.Connection.IP.Port = Convert.ToInt32(state.Value);
            }
            catch { }
        }
        void SetFlipHandler(object sender, ShortcutEventArgs state)
        {
            try
            {
                this.Flip = Convert.ToBoolean(state.Value);
            }
            catch { }
        }

        /// <summary>
        /// The first press starts cycling: a 3000 ms one-shot timer, PresetCycling set, and index 0
        /// highlighted. Later presses restart the 3 s window and step the index by the event value,
        /// wrapping at the ends (15 + 1 gives 0, 0 - 1 gives 15). When the timer fires, cycling
        /// ends and the highlights clear without recalling anything; CallCallingPresetHandler does
        /// the recall instead.
        /// </summary>
        private void CycleThroughPresetByIndexHandler(object sender, ShortcutEventArgs state)
        {
            // The dock is picked before locking: the one holding a highlighted preset, else the
            // first one.
            var model = MemPresetDockModels.FirstOrDefault(x => x.MemPresets.Any(y => y.IsHighlighted))
                ?? MemPresetDockModels.First();
            try
            {
                // The lock covers creating, restarting and disposing _presetCycleTimer. The timer
                // callback, which System.Threading.Timer runs on a thread-pool thread, also takes
                // it.
                lock (_presetCycleTimerLock)
                {
                    if (_presetCycleTimer == null)
                    {
                        _presetCycleTimer = new System.Threading.Timer(new TimerCallback((o) =>
                        {

                            lock (_presetCycleTimerLock)
                            {
                                if (_presetCycleTimer != null)
                                {
                                    _presetCycleTimer.Dispose();
                                    _presetCycleTimer = null;
                                }
                            }
                            PresetCycling = false;
                            NotifyPropertyChanged("PresetCycling");
                           
                            foreach (var mp in model.MemPresets)
                                mp.IsHighlighted = false;
                        }), null, 3000, -1);
                        PresetCycling = true;
                        NotifyPropertyChanged("PresetCycling");
                        PresetCyclingIndex = 0;
                    }
                    else
                    {
                        // Change(3000, -1) restarts the single 3 s period; -1 means it does not
                        // repeat.
                        _presetCycleTimer.Change(3000, -1);
                        PresetCyclingIndex += Convert.ToInt32(state.Value);
                        if (PresetCyclingIndex >= 16)
                        {
                            PresetCyclingIndex = 0;
                        }
                        if (PresetCyclingIndex < 0)
                        {
                            PresetCyclingIndex = 15;
                        }
                    }
                }

                NotifyPropertyChanged("PresetCyclingIndex");

                // Runs outside the lock and highlights only the preset whose Index equals
                // PresetCyclingIndex, or none once cycling has ended.
                foreach (var mp in model.MemPresets)
                    mp.IsHighlighted = PresetCycling && mp.Index == PresetCyclingIndex;

                var cfg = ServiceResolver.ResolveService<Components.UI.Services.Interfaces.Services.ITCHDLiveService>();
            }
            catch { }
        }

        /// <summary>
        /// Acts only while a cycle is active. The timer is disposed under the lock, then the
        /// highlighted index is recalled and the highlights in all docks are cleared.
        /// </summary>
        private void CallCallingPresetHandler(object sender, ShortcutEventArgs state)
        {
            lock (_presetCycleTimerLock)
            {
                if (_presetCycleTimer == null) { return; }
                _presetCycleTimer.Dispose();
                _presetCycleTimer = null;
            }
            CallHWPreset(PresetCyclingIndex);
            PresetCycling = false;
            NotifyPropertyChanged("PresetCycling");
            foreach (var model in MemPresetDockModels)
            {
                foreach (var mp in model.MemPresets)
                    mp.IsHighlighted = false;
            }
        }
        /// <summary>
        /// Null when no cycle is running; CycleThroughPresetByIndexHandler creates it.
        /// </summary>
        private System.Threading.Timer _presetCycleTimer;
        private object _presetCycleTimerLock = new object();

        #endregion
        #region Datalink

        /// <summary>
        /// Index of the last recalled preset, set by CallHWPreset.
        /// </summary>
        int selectedPresetIndex;
        /// <summary>
        /// Last NDI pan and tilt speeds sent, already negated. MoveSpeed resends them for an axis
        /// that was not given.
        /// </summary>
        float _currentPanSpeed;
        float _currentTiltSpeed;

        internal void UpdateDatalink(MemPreset from_preset = null)
        {
        }

        /// <summary>
        /// Identifies the camera with three strings: the NDI id, then an empty string for a PTZ
        /// source or Index as text otherwise, then the source name or a fixed fallback text. It is
        /// null unless the protocol is NDI and a source exists.
        /// </summary>
        public string[] GlobalId
        {
            get
            {
                if (NDI && NDISource != null)
                {
                    return new[]
                    {
                        NDI_PROTOCOL_ID,
                        PTZ ? string.Empty : Index.ToString(),
                        NDISource is ISourceBase ? (NDISource as ISourceBase).Name : "unknow ndi source"
                    };
                }
                return null;
            }
        }
        #endregion
        #region Preset thumbs 

        /// <summary>
        /// Refreshes the thumbnail of every preset in every dock, casting each entry to MemPreset.
        /// It does nothing until SetShortcutPrefix has created the docks.
        /// </summary>
        internal void UpdateThumbnailPaths()
        {   
            if (MemPresetDockModels == null)
                return;
            foreach (var memPresetDock in MemPresetDockModels)
            {
                foreach (var memPreset in memPresetDock.MemPresets)
                {
                    (memPreset as MemPreset).UpdateThumbnail();
                }
            }
            UpdateDatalink();
        }

        #endregion


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Switches to the NDI protocol for a new source. Because &amp;&amp; binds tighter than ||,
        /// it returns when source is null, or when it is not forced, source equals NDISource and
        /// more than 300 ms have passed since the source last changed. Inside that window, or with
        /// force, it proceeds.
        /// </summary>
        public void NotifyNDISourceChanged(IRemoteSource source, bool force = false)
        {
            if (source == null ||
                (!force && source == NDISource) && (DateTime.Now - _protocol_source_set_time).TotalMilliseconds > 300)
            {
                return;
            }
            // The ProtocolId setter refreshes only on a real change, so the thumbnails are
            // refreshed here in either case.
            ProtocolId = NDI_PROTOCOL_ID;

            if (ProtocolId == NDI_PROTOCOL_ID)
            {
                this.UpdateThumbnailPaths();
            }
        }

        /// <summary>
        /// Describes the first dock's presets as &lt;presets&gt; holding one &lt;preset index
        /// thumbnail/&gt; each. thumbnail is the local path when the file exists and empty
        /// otherwise. Without a dock, it returns 16 presets with indexes 0..15 and empty
        /// thumbnails.
        /// </summary>
        internal XElement GetXmlPage()
        {
            return new XElement("presets", MemPresetDockModels != null &&
                MemPresetDockModels.Length >= 1 &&
                MemPresetDockModels[0] != null ?
                MemPresetDockModels[0].MemPresets.Select((preset, index) =>
                    new XElement("preset",
                        new XAttribute("index", index),
                        new XAttribute("thumbnail", preset != null ? GetExistingThumbnailPath(preset.DefaultThumbUri) : string.Empty))) :
                from index in Enumerable.Range(0,16)
                select new XElement("preset",
                    new XAttribute("index", index),
                    new XAttribute("thumbnail", string.Empty)));
        }
        internal static string GetExistingThumbnailPath(String thumbnail_path)
        {
            if (String.IsNullOrEmpty(thumbnail_path)) { return String.Empty; }
            if (thumbnail_path.StartsWith("file://"))
            {
                thumbnail_path = thumbnail_path.Substring(7);
            }
            try
            {
                if (System.IO.File.Exists(thumbnail_path) == false)
                {
                    return String.Empty;
                }
            }
            catch
            {
            }
            return thumbnail_path;
        }
    }
}

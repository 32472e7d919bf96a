/*
 * Turns mouse drags, touch drags, zoom steps and controller_state XML messages into pan, tilt and
 * zoom values for the active output, and sends them as playback commands through an
 * XmlCommunicationServer. One lazily created instance holds the shared state: the current
 * PtzValue, timecodes and controller button state for each output. Static members reach that
 * instance through Instance. Every change ends in PanTiltZoom, which stores the value and sends
 * the command. It also queues an automatic keyframe at most once per 100 ms, which a dispatcher
 * timer applies to the current preview, and passes changed values to the macro shortcut system. A
 * drag needs _ControlMode set before Update is called, and it ends on a left button release seen
 * by the mouse hook or on EndPtz.
 */
using Components.UI.Shortcuts;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using Components.UI.VideoControls;
using static Framework.UI.NetUtilities;
using Application = System.Windows.Application;

namespace Modules2.Replay.WPF
{
    public sealed class PtzController : IXmlMessageReceiver
    {
        #region Fields

        /// <summary>
        /// Per-Update pan/tilt step for mouse drags before zoom scaling; at zoom 0 GetZoomScalar
        /// gives 2, so a mouse drag moves about 0.012 per call before smoothing.
        /// </summary>
        private const double MOUSE_GAIN = 0.006;
        /// <summary>
        /// Used instead of MOUSE_GAIN when _ControlMode is TOUCH, giving 0.09 per call at zoom 0.
        /// </summary>
        private const double TOUCH_GAIN = 0.045;
        /// <summary>
        /// Weight of the new step when Update blends it with the previous step; the remaining 0.25
        /// comes from _prevDx and _prevDy.
        /// </summary>
        private const double MOUSE_SMOOTHING = 0.75;
        /// <summary>
        /// Scales each controller axis reading into a per-message delta, e.g. a pan reading of 1.0
        /// adds 0.075 to the current pan.
        /// </summary>
        private const double CONTROLLER_GAIN = 0.075;

        /// <summary>
        /// Screen point the drag is anchored to; Update measures movement against it and moves the
        /// cursor back to it after each step.
        /// </summary>
        private Vector2 m_InitVector;
        private bool m_AutoKey;
        /// <summary>
        /// Value of the active output when the drag began; its zoom is held fixed for the whole
        /// drag.
        /// </summary>
        private PtzValue m_InitPtzValue;
        private PtzControlMode m_ControlMode;

        private readonly MainModel m_MainModel;
        /// <summary>
        /// Mode seen by the previous Update; a change from NONE to any other mode marks the start
        /// of a new drag.
        /// </summary>
        private PtzControlMode m_PreviousControlMode;
        private readonly XmlCommunicationServer m_PtzServer;
        private readonly XmlCommunicationServer m_CntlrServer;
        private readonly MouseController m_MouseCntrl;
        /// <summary>
        /// These three maps are keyed by output index and seeded only with 0 and 1, so reading any
        /// other index throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<int, double> m_Tc;
        private readonly Dictionary<int, string> m_Rtcs;
        private readonly Dictionary<int, PtzValue> m_CurrentValue;
        private readonly DispatcherTimer m_DispatcherTimer;
        /// <summary>
        /// Values waiting to become keyframes; PanTiltZoom enqueues them and the dispatcher timer
        /// dequeues one per tick.
        /// </summary>
        private readonly ConcurrentQueue<PtzValue> m_AutoKfQueue;
        private const int TOUCH_WATCHDOG_MILLISECONDS = 250;

        /// <summary>
        /// Set once Init has run, so Instance can read the Lazy value directly from then on.
        /// </summary>
        private static volatile bool Initialized = false;
        private static readonly Lazy<PtzController> lazy = new Lazy<PtzController>(() => new PtzController());

        private double m_XDelta;
        private double m_YDelta;
        private double m_ZDelta;
        private bool m_IsInPtz;
        /// <summary>
        /// Time the last automatic keyframe was queued, used to space them at least 100 ms apart.
        /// </summary>
        private DateTime m_PtzSampleTime;
        private bool m_ControllerInit;
        /// <summary>
        /// True while the controller axes are idle, so only the first all-zero message after
        /// movement sends an update.
        /// </summary>
        private bool m_ControllerStopped;
        /// <summary>
        /// Last button and axis values from controller_state messages, used to detect presses on
        /// the rising edge.
        /// </summary>
        private Hashtable m_ControllerState;
        /// <summary>
        /// Static, so every instance shares it; assigning TOUCH to _ControlMode starts it, and its
        /// Elapsed handler sets the mode back to NONE.
        /// </summary>
        public static TouchWatchdog _Watchdog = new TouchWatchdog(TOUCH_WATCHDOG_MILLISECONDS);


        #endregion

        #region C++ Call Methods

        /// <summary>
        /// Matches the layout that GetCursorPos fills, and converts implicitly to a WPF Point in
        /// screen pixels.
        /// </summary>
        private struct POINT
        {
            public int X;
            public int Y;

            public static implicit operator Point(POINT point)
            {
                return new Point(point.X, point.Y);
            }
        }

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = true)]
        private static extern bool ReleaseCapture();

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = true)]
        private static extern IntPtr SetCapture(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = true)]
        private static extern bool GetCursorPos(out POINT lpPoint);

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = true)]
        private static extern bool SetCursorPos(int x, int y);

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        internal static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
        #endregion

        #region Properties

        /// <summary>
        /// X-Axis position/delta that is clamped between -1 and 1.
        /// </summary>
        private double XDelta
        {
            get
            {
                return m_XDelta;
            }
            set
            {
                if (value < -1)
                    m_XDelta = -1;
                else if (value > 1)
                    m_XDelta = 1;
                else
                    m_XDelta = value;
            }
        }

        /// <summary>
        /// Y-Axis position/delta that is clamped between -1 and 1.
        /// </summary>
        private double YDelta
        {
            get
            {
                return m_YDelta;
            }
            set
            {
                if (value < -1)
                    m_YDelta = -1;
                else if (value > 1)
                    m_YDelta = 1;
                else
                    m_YDelta = value;
            }
        }

        /// <summary>
        /// Z-Axis position/delta that is clamped between -1 and 1.
        /// </summary>
        private double ZDelta
        {
            get
            {
                return m_ZDelta;
            }
            set
            {

                if (value < -1.0)
                    m_ZDelta = -1;
                else if (value > 1.0)
                    m_ZDelta = 1;
                else
                    m_ZDelta = value;
            }
        }

        /// <summary>
        /// Active output index from the main model, also used as the key into the per-output maps.
        /// </summary>
        public static int CurrentOutputIndex
        {
            get { return Instance.m_MainModel.ActiveOutput; }
        }

        /// <summary>
        /// Resolved through the singleton on each access, so it follows the active output; callers
        /// check it for null before use.
        /// </summary>
        private OutputVideoPreview m_CurrentPreview
        {
            get {
                return Instance.m_MainModel.OutputModels[CurrentOutputIndex].CurrentOutput;
            }
        }
        #endregion

        /// <summary>
        /// Only an assignment of TOUCH calls _Watchdog.Start; other modes are stored without
        /// touching the watchdog.
        /// </summary>
        public static PtzControlMode _ControlMode
        {
            get { return Instance.m_ControlMode; }
            set {
                Instance.m_ControlMode = value;
                if (value == PtzControlMode.TOUCH)
                {
                    _Watchdog.Start();
                }
            }
        }

        private static PtzController Instance
        {
            // Before Init has run, this goes through Init so the instance is created there;
            // afterwards it returns the cached instance.
            get { return Initialized ? lazy.Value : Init() ?? lazy.Value; }
        }

        static bool _loaded = false;

        #region Methods

        /// <summary>
        /// Display scale factor. It is 1 until the constructor divides the device capability it
        /// reads by 96, e.g. 144 gives 1.5. IsNotOverPreview multiplies WPF positions and sizes by
        /// it.
        /// </summary>
        static float dpiScalar = 1;
        /// <summary>
        /// Builds the state for outputs 0 and 1, opens both XML servers, asks for a controller
        /// refresh, and wires up the keyframe timer, the mouse-release hook and the touch watchdog.
        /// It needs Application.Current, its Dispatcher and its MainWindow to exist, because the
        /// timer and the DPI read use them.
        /// </summary>
        private PtzController()
        {
            m_MouseCntrl = new MouseController();
            m_Tc = new Dictionary<int, double> { { 0, 0.0 }, { 1, 0.0 } };
            m_Rtcs = new Dictionary<int, string> { { 0, "0" }, { 1, "0" } };
            m_CurrentValue = new Dictionary<int, PtzValue>
                            {
                                { 0, new PtzValue(0.0, 0.0, 0.0, "0", 0.0) },
                                { 1, new PtzValue(0.0, 0.0, 0.0, "0", 0.0) }
                            };
            m_AutoKfQueue = new ConcurrentQueue<PtzValue>();
            m_PtzSampleTime = DateTime.UtcNow;
            m_ControllerStopped = true;
            m_ControllerState = new Hashtable();

            m_PtzServer = new XmlCommunicationServer(this, typeof(PtzController).FullName, true);

           
            m_CntlrServer = new XmlCommunicationServer(this, "UI|ptz_cntrl:response", false);
            // Requests the controller's current state as soon as the response server exists.
            m_CntlrServer.Send("ptz_cntrl:command", false, "<refresh/>");

            // m_MainModel stays null when Application.Current is not an App or has no Model.
            var app = Application.Current as App;
            if (app != null && app.Model != null)
            {
                m_MainModel = app.Model;
            }

            m_DispatcherTimer = new DispatcherTimer(DispatcherPriority.Background, Application.Current.Dispatcher)
            {
                Interval = TimeSpan.FromMilliseconds(100)
            };

            // Each tick applies at most one queued value as a keyframe on the current preview. The
            // timer stops on the first tick that finds the queue empty, and PanTiltZoom starts it
            // again.
            m_DispatcherTimer.Tick += (a,b) =>
            {
                if (m_AutoKfQueue.IsEmpty)
                    m_DispatcherTimer.Stop();

                PtzValue ptzValue;
                if (m_AutoKfQueue.TryDequeue(out ptzValue) && m_CurrentPreview != null)
                {
                    m_CurrentPreview.SetKeyframe(ptzValue);
                }
            };

            // The mouse hook's left button release ends the drag.
            m_MouseCntrl.LeftButtonUp += mouseCntrl_LeftButtonUp;

            _Watchdog.Elapsed += (a, b) =>
            {
                _ControlMode = PtzControlMode.NONE;
            };

            // With auto keying on, PanTiltZoom queues keyframes unless its caller asks it to skip
            // them.
            m_AutoKey = true;

            // SetRTC returns early until this is set, so timecode updates that arrive before
            // construction are dropped instead of creating the instance.
            _loaded = true;
            dpiScalar = GetDeviceCaps(System.Drawing.Graphics.FromHwnd(new WindowInteropHelper(Application.Current.MainWindow).Handle).GetHdc(), 88) / 96f;
        }

        /// <summary>
        /// Initializes the controller.
        /// </summary>
        public static PtzController Init()
        {
            // Creates the instance inside InvokeIfNecessary and marks it initialized; later calls
            // return the same instance.
            return Framework.UI.NetUtilities.InvokeIfNecessary(() =>
            {
                var ctlr = lazy.Value;
                Initialized = true;
                return ctlr;
            });
        }

        public static bool IsInPtz
        {
            get { return Instance.m_IsInPtz; }
        }

        /// <summary>
        /// Advances a drag by one step. The first call after the mode leaves NONE captures the
        /// anchor point and the starting value, then returns. Each later call turns the direction
        /// of movement from the anchor into a step, adds it to the current pan and tilt, and moves
        /// the cursor back to the anchor. For touch, init and newPtn replace the cursor position.
        /// </summary>
        public static void Update(bool touch = false, Point init = default, Point newPtn = default)
        {
            // Before a drag starts, calls with the cursor outside the preview are ignored; once a
            // drag is running, leaving the preview does not stop it.
            if (!IsInPtz && IsNotOverPreview())
                return;

            // Hooks the mouse on every call so that a left button release can end the drag.
            Instance.m_MouseCntrl.Hook();


            if (!IsInPtz)
            {
                if (Mouse.OverrideCursor != Cursors.None)
                    Mouse.OverrideCursor = Cursors.SizeAll;
            }

            if (IsInPtz)
            {
                if (Mouse.OverrideCursor != Cursors.None)
                    Mouse.OverrideCursor = Cursors.None;
            }

            Point curPosition = GetCursorPosition();
            var newPosition = new Vector2((float)(curPosition.X), (float)(curPosition.Y));

            if (touch)
            {
                newPosition = new Vector2((float)newPtn.X, (float)newPtn.Y);
                Instance.m_InitVector = new Vector2((float)init.X, (float)init.Y);
            }

            // With no mode set, only the mode is recorded, so the next non-NONE mode starts a
            // fresh drag.
            if (_ControlMode == PtzControlMode.NONE)
            {
                Instance.m_PreviousControlMode = _ControlMode;
                return;
            }

            if (Instance.m_PreviousControlMode == PtzControlMode.NONE && _ControlMode != PtzControlMode.NONE)
            {
                // Clears the smoothing history so the first step of a new drag is not blended with
                // the last drag.
                _prevDx = 0;
                _prevDy = 0;
                Instance.m_IsInPtz = true;
                Instance.m_InitPtzValue = new PtzValue(GetCurrentValue(CurrentOutputIndex));
                curPosition = GetCursorPosition();
                Instance.m_InitVector = new Vector2((float)(curPosition.X), (float)(curPosition.Y));
                if (touch)
                {
                    Instance.m_InitVector = new Vector2((float)init.X, (float)init.Y);
                }

                Mouse.OverrideCursor = Cursors.None;
                Instance.m_PreviousControlMode = _ControlMode;
                return;
            }

            // Only the sign of these offsets is used below, and as absolute values that sign is 0
            // or 1, so any movement gives the same step size whatever its distance.
            float xOffset = Math.Abs(Instance.m_InitVector.X - newPosition.X);
            float yOffset = Math.Abs(Instance.m_InitVector.Y - newPosition.Y);

            var ctv = GetCurrentValue(CurrentOutputIndex);

            double gain = MOUSE_GAIN;

            if (_ControlMode == PtzControlMode.TOUCH)
            {
                gain = TOUCH_GAIN;
            }
            // Example: a mouse drag at zoom 0.5 gives (2 - 0.25) * 1 * 0.006 = 0.0105; no movement
            // on an axis gives 0.
            double dx = GetZoomScalar(ctv.Zoom) * Math.Sign(xOffset) * gain;
            double dy = GetZoomScalar(ctv.Zoom) * Math.Sign(yOffset) * gain;

            // Blends with the previous raw step: 0.0105 after a previous step of 0 becomes
            // 0.007875.
            double dxSmoothed = dx * MOUSE_SMOOTHING + _prevDx * (1 - MOUSE_SMOOTHING);
            double dySmoothed = dy * MOUSE_SMOOTHING + _prevDy * (1 - MOUSE_SMOOTHING);

            // Moving right or down makes the pan or tilt change negative, and moving left or up
            // makes it positive; when the position equals the anchor on an axis, the step keeps
            // its current sign.
            if (newPosition.X > Instance.m_InitVector.X)
            {
                dxSmoothed = SetSign(dxSmoothed, -1);
            }
            else if (newPosition.X < Instance.m_InitVector.X)
            {
                dxSmoothed = SetSign(dxSmoothed, 1);
            }

            if (newPosition.Y > Instance.m_InitVector.Y)
            {
                dySmoothed = SetSign(dySmoothed, -1);
            }
            else if (newPosition.Y < Instance.m_InitVector.Y)
            {
                dySmoothed = SetSign(dySmoothed, 1);
            }

            // Steps are relative, so they are added to the stored pan and tilt and then clamped to
            // -1..1.
            dxSmoothed += ctv.Pan;
            dySmoothed += ctv.Tilt;

            if (dxSmoothed > 1.0)
            {
                dxSmoothed = 1.0;
            }
            else if (dxSmoothed < -1.0)
            {
                dxSmoothed = -1.0;
            }

            if (dySmoothed > 1.0)
            {
                dySmoothed = 1.0;
            }
            else if (dySmoothed < -1.0)
            {
                dySmoothed = -1.0;
            }

            // Keeps the unsmoothed steps as history for the next blend.
            _prevDx = dx;
            _prevDy = dy;

            // Zoom stays at the value captured when the drag began; auto keyframes are allowed and
            // the change goes to the macro.
            PanTiltZoom(dxSmoothed, dySmoothed, Instance.m_InitPtzValue.Zoom, false, true);

            Instance.m_PreviousControlMode = _ControlMode;

            // Returns the cursor to the anchor so the next call measures a fresh movement from the
            // same point.
            SetCursorPos((int)(Instance.m_InitVector.X), (int)(Instance.m_InitVector.Y));

        }

        /// <summary>
        /// Gives larger steps when zoomed out: 2 at zoom 0 and 1.5 at zoom 1.
        /// </summary>
        private static double GetZoomScalar(double zoom)
        {
            return (-0.5 * zoom + 1.0) + 1.0;
        }

        /// <summary>
        /// Returns true only when the cursor, read in screen pixels, lies outside the preview area
        /// minus the HUD height. With no preview, or on any exception, it returns false, so callers
        /// act as if the cursor were over the preview. When no drag is active, leaving both the
        /// preview and the HUD also resets the cursor.
        /// </summary>
        public static bool IsNotOverPreview()
        {
            try
            {
                if (Instance.m_CurrentPreview == null)
                    return false;


                var heightOffset = Instance.m_CurrentPreview.HudGrid.ActualHeight * dpiScalar;

                var topLeft = Instance.m_CurrentPreview.TransformToAncestor(Application.Current.MainWindow).Transform(new Point(0, 0));
                topLeft = Application.Current.MainWindow.PointToScreen(topLeft);

                POINT p;
                GetCursorPos(out p);

                var cursorLocation = new Point(p.X, p.Y);

                // Position and size are multiplied by dpiScalar; the height drops the HUD height,
                // so a cursor over the HUD counts as outside the preview but does not reset the
                // cursor.
                var previewRect = new Rect(
                    topLeft.X * dpiScalar,
                    topLeft.Y * dpiScalar,
                    Instance.m_CurrentPreview.ActualWidth * dpiScalar,
                    (Instance.m_CurrentPreview.ActualHeight * dpiScalar - heightOffset));

                var result = !previewRect.Contains(cursorLocation);

                var tlHud = Instance.m_CurrentPreview.HudGrid.TransformToAncestor(Application.Current.MainWindow).Transform(new Point(0, 0));

                var hudRect = new Rect(
                    tlHud.X * dpiScalar,
                    tlHud.Y * dpiScalar,
                    Instance.m_CurrentPreview.HudGrid.ActualWidth * dpiScalar,
                    Instance.m_CurrentPreview.HudGrid.ActualHeight * dpiScalar);

                //ResetCursor if outside hud and preview.
                if (result && !hudRect.Contains(cursorLocation))
                {
                    ResetCursor();
                }

                return result;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Does nothing outside a drag. Otherwise it unhooks the mouse, restores the arrow cursor,
        /// sets the mode to NONE so the next Update starts over, and focuses the main window.
        /// </summary>
        public static void EndPtz()
        {
            if (!Instance.m_IsInPtz)
                return;

            Instance.m_MouseCntrl.Unhook();
            Mouse.OverrideCursor = Cursors.Arrow;
            _ControlMode = PtzControlMode.NONE;
            Application.Current.MainWindow.Focus();
            Instance.m_IsInPtz = false;
        }

        /// <summary>
        /// Leaves the cursor alone during a drag; otherwise unhooks the mouse and restores the
        /// arrow.
        /// </summary>
        public static void ResetCursor()
        {
            if (Instance.m_IsInPtz)
                return;

            Instance.m_MouseCntrl.Unhook();
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private static void mouseCntrl_LeftButtonUp(MSLLHOOKSTRUCT mouseStruct)
        {
            EndPtz();
        }

        public static void UpdatePtzOffsets(double pandx, double tiltdx, double zoomdx)
        {
            UpdatePtz(pandx, tiltdx, zoomdx, false);
        }
        /// <summary>
        /// Adds the deltas to the stored value of the active output, clamps pan and tilt to -1..1
        /// and zoom to 0..1, then applies the result; e.g. pan 0.95 plus 0.075 becomes 1.0. When
        /// overrideAutoSet is true, no automatic keyframe is queued.
        /// </summary>
        public static void UpdatePtz(double pandx, double tiltdx, double zoomdx, bool overrideAutoSet = false)
        {
            var ptz = GetCurrentValue(CurrentOutputIndex);

            // Update PTZ Value
            ptz.Pan += pandx;
            ptz.Tilt += tiltdx;
            ptz.Zoom += zoomdx;

            // Clamp values
            if (ptz.Pan > 1.0)
                ptz.Pan = 1.0;
            else if (ptz.Pan < -1.0)
                ptz.Pan = -1.0;

            if (ptz.Tilt > 1.0)
                ptz.Tilt = 1.0;
            else if (ptz.Tilt < -1.0)
                ptz.Tilt = -1.0;

            if (ptz.Zoom > 1.0)
                ptz.Zoom = 1.0;
            else if (ptz.Zoom < 0.0)
                ptz.Zoom = 0.0;


            PanTiltZoom(ptz.Pan, ptz.Tilt, ptz.Zoom, overrideAutoSet);
        }

        /// <summary>
        /// Writes the given values into the stored value for output. It sends no command, queues no
        /// keyframe and tells the macro nothing. It is skipped when there is no preview or while
        /// the active output's HUD is playing, even if output is another index.
        /// </summary>
        public static void SetPtzNoAction(double p, double t, double z, int output)
        {
            var preview = Instance.m_MainModel?.Output(Instance.m_MainModel.ActiveOutput).CurrentOutput;
            if (preview == null)
                return;
            if(preview.Models != null && preview.Models.Hud != null && 
                preview.Models.Hud.PlaybackState == HeadsUpDisplayModel.PBStateEnum.ePlay)
                return;

            var ptz = GetCurrentValue(output);
            ptz.Pan = p;
            ptz.Tilt = t;
            ptz.Zoom = z;
        }

        /// <summary>
        /// Raw steps from the previous Update, used for smoothing and reset when a drag starts.
        /// </summary>
        private static double _prevDx = 0;
        private static double _prevDy = 0;

        /// <summary>
        /// Gives value the sign of sign, e.g. (0.3, -1) gives -0.3; zero stays zero, because it is
        /// multiplied by the sign.
        /// </summary>
        private static double SetSign(double value, int sign)
        {
            if (Math.Sign(value) != Math.Sign(sign))
                return value * Math.Sign(sign);

            return value;
        }

        /// <summary>
        /// Changes zoom by scalar in the direction of sign, clamped to 0..1, but only when the
        /// cursor is over the preview. Zooming out also scales pan and tilt by the new zoom: pan
        /// 0.8 at zoom 0.5 with sign -1 gives zoom 0.45 and pan 0.36.
        /// </summary>
        public static void Zoom(int sign, double scalar = 0.05)
        {
            if (IsNotOverPreview()) return;

            var ctv = GetCurrentValue(CurrentOutputIndex);
            double prevZoom = ctv.Zoom;
            double newZoom = prevZoom + scalar * sign;

            if (newZoom > 1.0)
            {
                newZoom = 1.0;
            }
            else if (newZoom < 0.0)
            {
                newZoom = 0.0;
            }

            if (newZoom < prevZoom)
            {
                PanTiltZoom(ctv.Pan * newZoom, ctv.Tilt * newZoom, newZoom);
            }
            else
            {
                PanTiltZoom(ctv.Pan, ctv.Tilt, newZoom);
            }
        }

        /// <summary>
        /// Returns the stored object itself, so callers that change it change the shared state;
        /// only indexes 0 and 1 exist.
        /// </summary>
        public static PtzValue GetCurrentValue(int previewIndex)
        {
            return Instance.m_CurrentValue[previewIndex];
        }

        /// <summary>
        /// Sends zero pan, tilt and zoom for the active output straight to playback; the stored
        /// value, the keyframe queue and the macro are left as they are.
        /// </summary>
        public static void CenterPtz()
        {
            var ctv = GetCurrentValue(CurrentOutputIndex);
            
            Instance.m_PtzServer?.Send("playback:command", false, $"" +
                $"<welledex_ptz_pan_tilt_zoom output_idx=\"{CurrentOutputIndex}\" pan=\"{0}\" tilt=\"{0}\" zoom=\"{0}\"/>");
        }

        /// <summary>
        /// Ignored until the constructor has run; otherwise records the real-time timecode and
        /// copies it into that output's current value.
        /// </summary>
        public static void SetRTC(string rtc, int outputIndex)
        {
            if (!_loaded) return;
            Instance.m_Rtcs[outputIndex] = rtc;
            GetCurrentValue(outputIndex).RealTimecode = Instance.m_Rtcs[outputIndex];
        }

        public static string GetRTC(int outputIndex)
        {
            return Instance.m_Rtcs[outputIndex];
        }

        public static string GetRTC()
        {
            return Instance.m_Rtcs[CurrentOutputIndex];
        }

        /// <summary>
        /// Unlike SetRTC, this creates the instance if it does not exist yet.
        /// </summary>
        public static void SetTC(double tc, int outputIndex)
        {
            Instance.m_Tc[outputIndex] = tc;
            GetCurrentValue(outputIndex).UITimecode = Instance.m_Tc[outputIndex];
        }

        public static double GetTC(int outputIndex)
        {
            return Instance.m_Tc[outputIndex];
        }

        public static double GetTC()
        {
            return Instance.m_Tc[CurrentOutputIndex];
        }

        /// <summary>
        /// Last values sent to the macro, shared by all outputs; PanTiltZoom compares against it so
        /// that only changes are sent.
        /// </summary>
        static PtzValue m_lastPtzValues = new PtzValue();

        /// <summary>
        /// Stores absolute values into the active output's value and sends them as a playback
        /// command. It queues an automatic keyframe when allowed and tells the macro about changes.
        /// It does nothing while the active output is in live mode.
        /// </summary>
        public static void PanTiltZoom(double p, double t, double z, bool overrideAKf = false, bool sendtoMacro = true)
        {
            if (Instance.m_MainModel?.Output(Instance.m_MainModel.ActiveOutput).ActiveMode == OutputModel.Mode.eLive)
                return;

            var ctv = GetCurrentValue(CurrentOutputIndex);
            ctv.Pan = p;
            ctv.Tilt = t;
            ctv.Zoom = z;
            // Zoom 0 forces pan and tilt to 0.
            if(z == 0)
            {
                ctv.Pan = 0;
                ctv.Tilt = 0;
            }
            // Invariant culture keeps '.' as the decimal separator whatever the system locale is.
            Instance.m_PtzServer?.Send("playback:command", false, $"" +
                $"<welledex_ptz_pan_tilt_zoom output_idx=\"{CurrentOutputIndex}\" " + 
                $"pan=\"{ctv.Pan.ToString(CultureInfo.InvariantCulture)}\" " + 
                $"tilt=\"{ctv.Tilt.ToString(CultureInfo.InvariantCulture)}\" " + 
                $"zoom=\"{ctv.Zoom.ToString(CultureInfo.InvariantCulture)}\"/>");

            if (!overrideAKf)
            {
                if (Instance.m_AutoKey)
                {
                    // Limits automatic keyframes to one per 100 ms and starts the timer if it has
                    // stopped.
                    if ((DateTime.UtcNow - Instance.m_PtzSampleTime).TotalMilliseconds >= 100.0)
                    {
                        Instance.m_AutoKfQueue.Enqueue(new PtzValue(ctv));
                        Instance.m_PtzSampleTime = DateTime.UtcNow;
                        if (!Instance.m_DispatcherTimer.IsEnabled)
                            Instance.m_DispatcherTimer.Start();
                    }
                }
            }

            if (sendtoMacro && m_lastPtzValues != null)
            {
                // Only send changed values.
                if (m_lastPtzValues.Zoom != ctv.Zoom || m_lastPtzValues.Tilt != ctv.Tilt || m_lastPtzValues.Pan != ctv.Pan)
                {
                    // Values go to the macro as rounded percentages, e.g. pan 0.456 becomes about
                    // 46.
                    ShortcutEventArgs args = new ShortcutEventArgs();
                    args.ShortcutName = "keyframe_ptz";
                    args.SetValue("pan", Math.Round(ctv.Pan, 2)*100);
                    args.SetValue("tilt", Math.Round(ctv.Tilt, 2)*100);
                    args.SetValue("zoom", Math.Round(ctv.Zoom, 2)*100);
                    Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);

                    m_lastPtzValues.Pan = ctv.Pan;
                    m_lastPtzValues.Tilt = ctv.Tilt;
                    m_lastPtzValues.Zoom = ctv.Zoom;
                }
            }
        }

        public static void PTZComplete()
        {
            Instance.m_PtzServer?.Send("playback:command", false, $"" +
                $"<welledex_ptz_complete output_idx=\"{CurrentOutputIndex}\"/>");
        }

        #endregion

        #region XmlMessageReceiver Implementation

        /// <summary>
        /// A message with device_name only reports a connection. A controller_state message either
        /// jogs from the shuttle, or applies axis deltas and fires shortcuts for newly pressed
        /// buttons. A missing attribute makes the explicit XAttribute casts throw
        /// ArgumentNullException.
        /// </summary>
        public void ReceiveXml(XElement xml)
        {
            if (xml.HasAttribute("device_name"))
            {
                string deviceName = xml.Attribute("device_name").Value;
                Components.UI.Config.NotificationSystem.Instance.AddMessage(deviceName + " connected.");
            }
            else if (xml.Name.LocalName.Equals("controller_state"))
            {
                var y = (int)xml.Attribute("btn_y");
                var x = (int)xml.Attribute("btn_x");
                var b = (int)xml.Attribute("btn_b");
                var a = (int)xml.Attribute("btn_a");
                var rs = (int)xml.Attribute("btn_rs");
                var ls = (int)xml.Attribute("btn_ls");
                var shuttle = (double)xml.Attribute("shuttle");
                var pan = (double)xml.Attribute("pan");
                var tilt = (double)xml.Attribute("tilt");
                var zoom = (double)xml.Attribute("zoom");

                // Seeds every key with a boxed int 0, so the unboxing casts in the button checks
                // succeed on the first message.
                if (!m_ControllerInit)
                {
                    m_ControllerInit = true;
                    m_ControllerState["y"] = 0;
                    m_ControllerState["x"] = 0;
                    m_ControllerState["b"] = 0;
                    m_ControllerState["a"] = 0;
                    m_ControllerState["rs"] = 0;
                    m_ControllerState["ls"] = 0;
                    m_ControllerState["shuttle"] = 0;
                    m_ControllerState["pan"] = 0;
                    m_ControllerState["tilt"] = 0;
                    m_ControllerState["zoom"] = 0;
                }

                // A shuttle reading large enough to give a nonzero jog triggers jog and returns
                // before buttons and axes are handled: 0.5 gives 24, while 0.01 truncates to 0 and
                // falls through.
                if (shuttle != 0)
                {
                    var sa = new ShortcutEventArgs();
                    sa.Value = (int)(shuttle * 48);
                    if ((int)sa.Value != 0)
                    {
                        Shortcuts.GetShortcuts().TriggerShortcut("jog", sa);
                        return;
                    }
                }

                // Axis readings become per-message deltas that UpdatePtz adds to the stored value;
                // the properties clamp them to -1..1.
                XDelta = pan * CONTROLLER_GAIN;
                YDelta = tilt * CONTROLLER_GAIN;
                ZDelta = zoom * CONTROLLER_GAIN;

                // Buttons fire on the rising edge only, compared with the state saved from the
                // previous message.
                if (y == 1 && (int)m_ControllerState["y"] != 1)
                {
                    Shortcuts.GetShortcuts().TriggerShortcut("keyframe_save");
                }

                if (x == 1 && (int)m_ControllerState["x"] != 1)
                {
                    Shortcuts.GetShortcuts().TriggerShortcut("keyframe_toggle");
                }

                if (b == 1 && (int)m_ControllerState["b"] != 1)
                {
                    Shortcuts.GetShortcuts().TriggerShortcut("stop");
                }

                if (a == 1 && (int)m_ControllerState["a"] != 1)
                {
                    Shortcuts.GetShortcuts().TriggerShortcut("play");
                }

                if (rs == 1 && (int)m_ControllerState["rs"] != 1)
                {
                    Shortcuts.GetShortcuts().TriggerShortcut("keyframe_next");
                }

                if (ls == 1 && (int)m_ControllerState["ls"] != 1)
                {
                    Shortcuts.GetShortcuts().TriggerShortcut("keyframe_previous");
                }

                // The button state is saved for every message that reaches here.
                m_ControllerState["y"] = y;
                m_ControllerState["x"] = x;
                m_ControllerState["b"] = b;
                m_ControllerState["a"] = a;
                m_ControllerState["rs"] = rs;
                m_ControllerState["ls"] = ls;

                // When all axes are zero, the first such message sends one final update and later
                // ones send nothing. In this path the axis state is not saved.
                if (XDelta == 0 && YDelta == 0 && ZDelta == 0)
                {
                    if (!m_ControllerStopped)
                    {
                        if (Instance.m_AutoKey)
                        {
                            UpdatePtz(XDelta, YDelta, ZDelta, false);
                        }
                        else
                        {
                            UpdatePtz(XDelta, YDelta, ZDelta, true);
                        }
                        m_ControllerStopped = true;
                    }
                    return;
                }

                // Auto keying decides whether UpdatePtz may queue keyframes.
                if (Instance.m_AutoKey)
                {
                    UpdatePtz(XDelta, YDelta, ZDelta, false);
                }
                else
                {
                    UpdatePtz(XDelta, YDelta, ZDelta, true);
                }
                // Marks the axes as moving, so the next all-zero message sends one final update.
                m_ControllerStopped = false;
                m_ControllerState["shuttle"] = shuttle;
                m_ControllerState["pan"] = pan;
                m_ControllerState["tilt"] = tilt;
                m_ControllerState["zoom"] = zoom;
            }
        }

        #endregion

        #region Helper Methods

        private static Point GetCursorPosition()
        {
            POINT lpPoint;
            GetCursorPos(out lpPoint);
            Point point = lpPoint;
            return point;
        }

        #endregion
    }
}

/*
 * Tracks WPF preview controls and mirrors each one into an entry of the switcher's
 * DisplaySettings.Windows list, so video can be drawn into rectangles of one host window
 * identified by its HWND. AddPreview registers a control once its model exists. UpdatePreviews
 * measures each control's place in the host window, marks entries whose bounds, visibility or
 * overlay changed, and writes rect, overlay flags and video and audio sources into
 * DisplaySettings. Edits to DisplaySettings run inside a ChangeBlock and are repeated until
 * Owner.ChangedAndSync returns true. When anything changed, a repaint of the host window is
 * requested with a 100 ms delay. On exit the windows list is emptied and the HWND cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

using Components.UI.Config;

using Framework.UI.Graphics;
using Framework.UI.Video;
using Framework.UI.Video.Switcher.DisplaySettings;

namespace Modules2.Replay.WPF
{
    public class PreviewWindowHandler : IEnumerable
    {
        /// <summary>
        /// Previews at least 800 by 600 WPF units, measured before DPI scaling, get
        /// InterleavedPreviewMode.
        /// </summary>
        public static readonly int INTERLEAVED_PREVIEW_MIN_WIDTH = 800;

        public static readonly int INTERLEAVED_PREVIEW_MIN_HEIGHT = 600;

        /// <summary>
        /// rect holds the last measured bounds in host window coordinates, and enabled means that
        /// rect was usable. updated means a change still has to be sent. main marks the single main
        /// preview per switcher id. num is the index of the matching DisplaySettings.Windows entry.
        /// </summary>
        public class PreviewWindowData
        {
            public PreviewWindow preview;
            public Rect rect;
            public bool enabled;
            public bool updated;
            public bool main;
            public int num;
        };

        private Window m_WpfWindow = null;
        /// <summary>
        /// Handle of WpfWindow; while it is IntPtr.Zero, UpdatePreviewData measures nothing.
        /// </summary>
        private IntPtr m_WpfWindowHwnd = IntPtr.Zero;

        private List<PreviewWindowData> m_PreviewWindows = new List<PreviewWindowData>();

        private MainController m_Controller;

        /// <summary>
        /// Created with the first change that is sent, then reused for every later repaint request.
        /// </summary>
        private DeferredAction m_DeferredRefresh;

        private DisplaySettings m_SwitcherDisplaySettings;

        /// <summary>
        /// Subscribes to exit and to controller initialization. It also empties any existing
        /// Windows list, so that list starts in step with the empty preview list.
        /// </summary>
        public PreviewWindowHandler(MainController controller)
        {
            SessionHandler.GetSessionHandler().SaveForExit += OnSaveForExit;

            m_Controller = controller;
            m_Controller.InitializedEvent += OnControllerInitialized;

            if (m_Controller.Model != null)
            {
                m_SwitcherDisplaySettings = m_Controller.Model.SwitcherDisplaySettings;
                if(m_SwitcherDisplaySettings != null)
                {
                    ClearWindows();
                }
            }
        }

        ~PreviewWindowHandler()
        {
            if(m_DeferredRefresh != null)
            {
                m_DeferredRefresh.Dispose();
                m_DeferredRefresh = null;
            }

            m_Controller.InitializedEvent -= OnControllerInitialized;
        }

        public Window WpfWindow
        {
            get
            {
                return m_WpfWindow;
            }

            set
            {
                if (m_WpfWindow == value)
                    return;

                m_WpfWindow = value;
                // WindowInteropHelper.Handle is IntPtr.Zero until the window's native handle
                // exists, so assigning a window that is not yet created leaves measuring off.
                m_WpfWindowHwnd = new WindowInteropHelper(m_WpfWindow).Handle;

                if (m_SwitcherDisplaySettings != null)
                    m_SwitcherDisplaySettings.HwndToUse = m_WpfWindowHwnd.ToInt64();

                UpdatePreviews(
                    true,  // forceUpdate
                    true); // refreshAll
            }
        }

        public DisplaySettings SwitcherDisplaySettings
        {
            get
            {
                return m_SwitcherDisplaySettings;
            }
        }

        private void OnSaveForExit(object sender, EventArgs e)
        {
            // Empties the windows list and sets HwndToUse to 0 before dropping the settings. After
            // that, ClearWindows and SendPreviewXML return without doing anything.
            if (m_SwitcherDisplaySettings != null)
            {
                ClearWindows();
                m_SwitcherDisplaySettings.HwndToUse = 0;
                m_SwitcherDisplaySettings = null;
            }
        }

        public void ClearWindows()
        {
            if (m_SwitcherDisplaySettings == null)
                return;

            using (RootViewModel.ChangeBlock change = new RootViewModel.ChangeBlock(m_SwitcherDisplaySettings))
            {
                do
                {
                    // Entries are removed from the end, one at a time, and the whole removal is
                    // repeated until ChangedAndSync returns true.
                    while (m_SwitcherDisplaySettings.Windows.Count > 0)
                        m_SwitcherDisplaySettings.RemoveFromList(m_SwitcherDisplaySettings.Windows.Count - 1, "Windows");
                }
                while (!m_SwitcherDisplaySettings.Owner.ChangedAndSync(change));
            }
        }

        /// <summary>
        /// Handler is assigned even when AttachPreview skips the control.
        /// </summary>
        public void AddPreview(PreviewWindow preview, bool mainPreview)
        {
            AttachPreview(preview, mainPreview);
            preview.Handler = this;
        }

        public void UpdatePreviews(
            bool forceUpdate,
            bool refreshAll)
        {
            // Without forceUpdate, the call does nothing unless some preview has NeedsUpdate or
            // OverlayChanged set. UpdatePreviewData clears both flags, so repeated calls with
            // nothing new return early.
            if (forceUpdate == false)
            {
                // Update the preview model data and see if anything has changed.
                // This blocks the display update and prevents jitter.
                if (m_PreviewWindows.Exists(p => p.preview.NeedsUpdate == true || p.preview.OverlayChanged == true) == false)
                    return;
            }

            UpdatePreviewData(refreshAll);
            SendPreviewXML(refreshAll);
        }

        // Iterable
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Enumeration yields the PreviewWindowData entries, not the PreviewWindow controls.
            return m_PreviewWindows.GetEnumerator();
        }

        private void AttachPreview(
            PreviewWindow preview,
            bool mainPreview)
        {
            // Only controls flagged NeedsLoading and not already listed are attached.
            if (!preview.NeedsLoading)
                return;

            if (m_PreviewWindows.Exists(p => p.preview == preview))
                return;

            // NeedsLoading is cleared before the Model check. A control whose Model is still null
            // returns here, and later calls skip it unless NeedsLoading is set again.
            preview.NeedsLoading = false;

            // The order of operations is important here, the model is usually
            // bound to the preview winodw on the first pass, but sometimes it
            // comes later. startup orders are hardware -> timelines_page -> switcher.
            if (preview.Model == null)
                return;

            // Ensure at most one main.
            if (mainPreview && m_PreviewWindows.Exists(p => preview.Model.SwitcherId == p.preview.Model.SwitcherId && p.main == true))
                mainPreview = false;

            // num is the new entry's list index and so the index of the Windows entry it drives.
            // updated starts true, so the first send includes the entry.
            PreviewWindowData data = new PreviewWindowData();
            data.main = mainPreview;
            data.rect = new Rect();
            data.enabled = false;
            data.updated = true;
            data.preview = preview;
            data.num = m_PreviewWindows.Count;

            m_PreviewWindows.Add(data);

            if (m_SwitcherDisplaySettings != null)
            {
                using (RootViewModel.ChangeBlock change = new RootViewModel.ChangeBlock(m_SwitcherDisplaySettings))
                {
                    do
                    {
                        // Default entries are appended until Windows has one per preview, then the
                        // newest entry gets the index of the preview's display in
                        // AttachedDisplays.
                        while (m_SwitcherDisplaySettings.Windows.Count < m_PreviewWindows.Count)
                            m_SwitcherDisplaySettings.AddDefaultItemToList("Windows", null);

                        int displayNum = DisplayManager.AttachedDisplays.IndexOf(preview.ParentDisplay);
                        m_SwitcherDisplaySettings.Windows[m_PreviewWindows.Count - 1].WindowProcampNumber = displayNum;
                    }
                    while (!m_SwitcherDisplaySettings.Owner.ChangedAndSync(change));
                }
            }

            // A forced update measures and sends right away instead of waiting for NeedsUpdate.
            UpdatePreviews(
                true,  // forceUpdate
                false); // refreshAll
        }

        private bool GetPreviewRect(
            PreviewWindow preview,
            ref Rect      rect)
        {
            FrameworkElement view = preview.PreviewArea;

            // A control that is unloaded, hidden or has no size has no usable rect.
            if (preview.IsLoaded == false ||
                preview.IsVisible == false ||
                preview.ActualHeight <= 0.01 ||
                preview.ActualWidth <= 0.01)
            {
                return false;
            }

            try
            {
                Rect inner = new Rect();
                inner.X = 0;
                inner.Y = 0;
                inner.Width = view.ActualWidth;
                inner.Height = view.ActualHeight;
                // Bounds of PreviewArea in host window coordinates. An exception from the
                // transform, for example when the area is not in the window's visual tree, is
                // swallowed and gives false.
                Rect outer = view.TransformToVisual(m_WpfWindow).TransformBounds(inner);

                // The origin is rounded up to whole units and the size is shrunk by that shift and
                // rounded down, then an odd width gets one more unit. Example: X 10.3 and width
                // 200.5 give X 11 and width floor(199.8) = 199, widened to 200.
                rect.X = Math.Ceiling(outer.X);
                rect.Y = Math.Ceiling(outer.Y);
                double width = Math.Floor(outer.Width - (rect.X - outer.X));
                if (width < 0)
                    width = 0;
                rect.Width =  width % 2 == 0 ? width : width + 1;
                double height = Math.Floor(outer.Height - (rect.Y - outer.Y));
                if (height < 0)
                    height = 0;
                rect.Height = height;
                // A width or height of zero after rounding counts as no rect.
                return rect.Width > 0 && rect.Height > 0;
            }
            catch
            {
            }

            return false;
        }

        private void UpdatePreviewData(
            bool refreshAll)
        {
            if (m_WpfWindowHwnd == IntPtr.Zero)
                return;

            foreach (PreviewWindowData preview in m_PreviewWindows)
            {
                PreviewWindow pv = preview.preview;

                Rect rect = new Rect();
                // An entry is marked updated when its rect moves or resizes, when it becomes
                // enabled, or when its overlay changed. It is also marked when it loses its rect
                // while enabled.
                if (GetPreviewRect(pv, ref rect))
                {
                    if (preview.rect != rect)
                    {
                        preview.rect = rect;
                        preview.updated = true;
                    }

                    if (preview.enabled == false)
                    {
                        preview.enabled = true;
                        preview.updated = true;
                    }

                    if (preview.enabled)
                    {
                        if (pv.OverlayChanged == true)
                            preview.updated = true;
                    }
                }
                else if (preview.enabled == true)
                {
                    preview.enabled = false;
                    preview.updated = true;
                }

                // Both flags are cleared for every control, measured or not, which lets a later
                // non-forced UpdatePreviews return early.
                pv.NeedsUpdate = false;
                pv.OverlayChanged = false;
            }
        }

        private bool SendPreviewXML(
            bool refreshAll)
        {
            // Nothing is sent without previews, display settings or a switcher config. The return
            // value reports whether a repaint was requested.
            if (m_PreviewWindows.Count == 0)
                return false;

            if (m_SwitcherDisplaySettings == null)
                return false;

            var config = m_Controller.GetSwitcherConfig();
            if (config == null)
                return false;

            bool bChanged = false;

            using (RootViewModel.ChangeBlock change = new RootViewModel.ChangeBlock(m_SwitcherDisplaySettings))
            {
                // The whole pass is repeated until ChangedAndSync accepts the change block;
                // bChanged keeps its value across passes.
                while (true)
                {
                    for (int i = 0; i < m_PreviewWindows.Count; i++)
                    {
                        PreviewWindowData data = m_PreviewWindows[i];
                        PreviewWindow pv = data.preview;
                        // data.num selects the Windows entry that AttachPreview added for this
                        // preview.
                        VideoSource vs = m_SwitcherDisplaySettings.Windows[data.num];

                        // Only an InputVideoPreview acting as a playback preview counts as not
                        // normal, and such a preview gets every overlay and tally flag turned off.
                        bool isNormalPreview = !(pv is InputVideoPreview) ||
                                               !((InputVideoPreview)pv).ActAsPlaybackPreview;

                        if (pv != null && vs != null)
                        {
                            PreviewWindowModel pvm = pv.Model;
                            // An entry without a model or without a usable rect is sent disabled.
                            if (pvm != null && data.enabled)
                            {
                                vs.Enabled = true;

                                // Rect values are in WPF units, scaled by PrimaryDpi / 100 and
                                // truncated. For example, PrimaryDpi 150 turns a Left of 11 into
                                // (int)16.5 = 16.
                                double scale = Display.PrimaryDpi / 100.0;

                                vs.Rect.Top    = (int)(data.rect.Top * scale);
                                vs.Rect.Left   = (int)(data.rect.Left * scale);
                                vs.Rect.Right  = (int)(data.rect.Right * scale);
                                vs.Rect.Bottom = (int)(data.rect.Bottom * scale);

                                if (isNormalPreview)
                                {
                                    // Case displays get no safe-area, cross or checkerboard
                                    // overlays. LiveOn Both sets both the Program and the Preview
                                    // flag.
                                    vs.WindowSettings.TitleSafe = (pv.IsCaseDisplay == false) ? pvm.IsTitleSafeAreaVisible : false;
                                    vs.WindowSettings.SafeArea43 = (pv.IsCaseDisplay == false) ? pvm.Is43SafeAreaVisible : false;
                                    vs.WindowSettings.CentreCross = (pv.IsCaseDisplay == false) ? pvm.IsCenterCrossVisible : false;
                                    vs.WindowSettings.Checkerboard = (pv.IsCaseDisplay == false) ? pvm.IsCheckerBoardVisible : false;
                                    vs.WindowSettings.Program = (pvm.LiveOn == (int)PreviewWindowLiveIndicators.Program || pvm.LiveOn == (int)PreviewWindowLiveIndicators.Both) ? true : false;
                                    vs.WindowSettings.Preview = (pvm.LiveOn == (int)PreviewWindowLiveIndicators.Preview || pvm.LiveOn == (int)PreviewWindowLiveIndicators.Both) ? true : false;
                                }
                                else
                                {
                                    vs.WindowSettings.TitleSafe = false;
                                    vs.WindowSettings.SafeArea43 = false;
                                    vs.WindowSettings.CentreCross = false;
                                    vs.WindowSettings.Checkerboard = false;
                                    vs.WindowSettings.Program = false;
                                    vs.WindowSettings.Preview = false;
                                }

                                vs.WindowSettings.FlipLeftRight = (pvm.HorizontalOrientation == PreviewWindowHorizontalOrientation.Flipped);
                                // Interleaved mode is decided on the unscaled rect against the 800
                                // by 600 minimum.
                                vs.WindowSettings.InterleavedPreviewMode = data.rect.Width >= INTERLEAVED_PREVIEW_MIN_WIDTH && data.rect.Height >= INTERLEAVED_PREVIEW_MIN_HEIGHT;
                                vs.WindowSettings.ShowAlpha = false;
                                vs.WindowSettings.ShowIllegal = false;
                                vs.WindowSettings.Tracking = false;
                                vs.WindowSettings.HotSpots = false;

                                // Output previews map the switcher preview name "preview" or
                                // "output" to a video type; any other name leaves VideoType as it
                                // was.
                                if (pv is OutputVideoPreview)
                                {
                                    string previewName = config.GetSwitcherPreviewName(pvm.SwitcherId);
                                    if(previewName == "preview")
                                    {
                                        vs.VideoType = FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.video_source_enum.preview;
                                    }
                                    else if(previewName == "output")
                                    {
                                        vs.VideoType = FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.video_source_enum.program_out;
                                    }

                                    // Meter audio comes from this switcher id's output row when
                                    // meters show on a non-case display. A negative row number
                                    // leaves AudioRowNum unchanged.
                                    if (pvm.AreVuMetersVisible && pv.IsCaseDisplay == false)
                                    {
                                        vs.AudioType = FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.switcher_output;
                                        int outputNum = config.GetSwitcherOutputNum(pvm.SwitcherId);
                                        if (outputNum >= 0)
                                            vs.AudioRowNum = outputNum;
                                    }
                                    else
                                    {
                                        vs.AudioType = FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.audio_input;
                                    }
                                }
                                else
                                {

                                    // The name is looked up by preview type. Other types keep a
                                    // null name and get only the rect, enabled and window flags
                                    // set above.
                                    string previewName = null;

                                    if (pv is InputVideoPreview)
                                    {
                                        if (!((InputVideoPreview)pv).ActAsPlaybackPreview)
                                        {
                                            previewName = config.GetSwitcherPreviewName(pvm.SwitcherId);
                                        }
                                        else
                                        {
                                            previewName = config.GetPlaybackPreviewName(pvm.SwitcherId, ((InputVideoPreview)pv).PlaybackPreviewNum);
                                        }
                                    }
                                    else if (pv is PlaybackVideoPreview)
                                    {
                                        previewName = config.GetPlaybackPreviewName(pvm.SwitcherId, ((PlaybackVideoPreview)pv).PlaybackNum);
                                    }
                                    else if (pv is DSKInputVideoPreview)
                                    {
                                        previewName = config.GetDSKsPreviewName(pvm.SwitcherId);
                                    }

                                    int num;
                                    // A non-negative numeric name selects that browser row for
                                    // video, and, when meters are visible, the aux output with the
                                    // same row for audio.
                                    if (!string.IsNullOrEmpty(previewName) && int.TryParse(previewName, out num) && num >= 0)
                                    {
                                        vs.VideoType = FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.video_source_enum.browser;
                                        vs.VideoRowNum = num;
                                        if (pvm.AreVuMetersVisible)
                                        {
                                            vs.AudioType = FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.aux_output;
                                            vs.AudioRowNum = num;
                                        }
                                        else
                                        {
                                            vs.AudioType = FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.audio_input;
                                        }
                                    }
                                    else if (!string.IsNullOrEmpty(previewName))
                                    {
                                        // Otherwise "preview" and "output" select those video
                                        // types and "black" disables the source; other names
                                        // change no video setting.
                                        if (previewName == "preview")
                                        {
                                            vs.VideoType = FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.video_source_enum.preview;
                                        }
                                        else if (previewName == "output")
                                        {
                                            vs.VideoType = FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.video_source_enum.program_out;
                                        }
                                        else if (previewName == "black")
                                        {
                                            vs.Enabled = false;
                                        }

                                        if (pvm.AreVuMetersVisible)
                                        {
                                            vs.AudioType = FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.switcher_output;

                                            // Meter audio uses output "A" for the preview name and
                                            // "B" for any other, including "output" and "black".
                                            // Without meters, AudioType is left unchanged on this
                                            // path.
                                            string outputName = (previewName == "preview") ? "A" : "B";
                                            int outputNum = config.GetSwitcherOutputNum(outputName);
                                            if (outputNum >= 0)
                                                vs.AudioRowNum = outputNum;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                vs.Enabled = false;
                            }

                            // Any entry with a pending change, or a refreshAll call, makes the
                            // send report a change, and updated is then cleared.
                            if (data.updated || refreshAll)
                                bChanged = true;

                            data.updated = false;
                        }
                    }

                    if (m_SwitcherDisplaySettings.Owner.ChangedAndSync(change))
                        break;
                }
            }

            if (!bChanged)
                return false;

            // The host window is invalidated and repainted through one DeferredAction, which each
            // change requests with a 100 ms delay.
            if (m_DeferredRefresh == null)
            {
                // heavy handed refresh
                m_DeferredRefresh = DeferredAction.Create(() =>
                {
                    NativeMethods.InvalidateRect(m_WpfWindowHwnd, IntPtr.Zero, true);
                    NativeMethods.UpdateWindow(m_WpfWindowHwnd);
                });
            }
            m_DeferredRefresh.Defer(TimeSpan.FromMilliseconds(100));
            return true;
        }

        private void OnControllerInitialized(object sender, EventArgs e)
        {
            // On controller initialization every preview is resent as changed, but rects are not
            // re-measured.
            SendPreviewXML(true);
        }
    } // class PreviewWindowHandler
} // namespace Modules2.Replay.WPF

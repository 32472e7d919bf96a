//////////////////////////////////////////////////////////////////////////////////////////////////
//
// OutputVideoPreview.xaml.cs - Support for our output video window
//
//////////////////////////////////////////////////////////////////////////////////////////////////

using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Framework.UI;
using Framework.UI.Localization;
using Components.UI;
using Components.UI.Controls;
using Modules2.Replay.WPF.Controls;
using Components.UI.Shortcuts;

namespace Modules2.Replay.WPF
{
    public partial class OutputVideoPreview : PreviewWindow
    {
        /// <summary>
        /// Dependency property that UpdateView sets to true when outputs are synchronized or when
        /// this preview's OutputNumber is the main model's ActiveOutput. Together with the HUD
        /// being visible, it decides whether ControlMode is shown. It defaults to true until the
        /// first control update runs.
        /// </summary>
        public static readonly DependencyProperty HasControlProperty =
            DependencyProperty.Register("HasControl", typeof(bool), typeof(OutputVideoPreview), new PropertyMetadata(true));

        public bool HasControl
        {
            get { return (bool)GetValue(HasControlProperty); }
            set { SetValue(HasControlProperty, value); }
        }

        /// <summary>
        /// Registered with an empty-string default, so the label reads as "" rather than null
        /// before anything assigns it.
        /// </summary>
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(OutputVideoPreview), new FrameworkPropertyMetadata(string.Empty));

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// Static registry of previews, grouped by output number and shared by every instance. Only
        /// keys 0 and 1 are seeded. HudGrid_Loaded indexes it with OutputNumber, so a preview whose
        /// OutputNumber is neither 0 nor 1 throws KeyNotFoundException when its HUD loads.
        /// UpdateKfViewBacking walks the list for the previously active output to redraw every
        /// preview showing it.
        /// </summary>
        private static Dictionary<int, List<OutputVideoPreview>> _outputVideoPreviews = new Dictionary<int, List<OutputVideoPreview>>()
        {
            { 0, new List<OutputVideoPreview>() },
            { 1, new List<OutputVideoPreview>() },
        };
        /// <summary>
        /// Re-entrancy guard for CompositionTarget_Rendering. It stays true while a renderer
        /// rebuild is running, so a frame event arriving during UpdateView does not start a second
        /// rebuild.
        /// </summary>
        private bool m_inRednererUpdate = false;
        /// <summary>
        /// Width and height the current KeyframeRenderer was built for. HudGrid_LayoutUpdated
        /// compares the live HUD size against these to decide whether a rebuild is needed.
        /// </summary>
        private double m_prevHudX = 0;
        private double m_prevHudY = 0;
        /// <summary>
        /// Set only after HudGrid_Loaded has built the first renderer, so layout passes before load
        /// never request a rebuild.
        /// </summary>
        private bool m_hudLoaded = false;
        /// <summary>
        /// Dirty flag polled once per rendered frame. It is set by a HUD size change or by
        /// RequestKeyframeRendererUpdate, and it is cleared only after a rebuild completes or when
        /// there is no current item.
        /// </summary>
        private bool m_requestKfRenderUpdate = false;

        /// <summary>
        /// Camera angle the keyframes were last drawn for. When the angle or the item changes, it
        /// is handed to KeyframeCollection.RetoreCache together with m_previousItem.
        /// </summary>
        private int m_previousAngle = 0;

        /// <summary>
        /// Wheel-jog bookkeeping. The current value accumulates raw wheel deltas. The anchor is
        /// re-based after two idle seconds, and m_LastJogEvent starts at DateTime(0), so the very
        /// first wheel event always counts as idle.
        /// </summary>
        private long m_JogAnchorValue = 0;
        private long m_CurrentJogValue = 0;
        private DateTime m_LastJogEvent = new DateTime(0);

        private KeyframeRenderer m_keyframeRenderer;

        /// <summary>
        /// Equal to 0.5. Each wheel event jogs half a frame in the direction of its delta, whatever
        /// the delta's size.
        /// </summary>
        private static readonly double ms_FastTickDelta = 500.0 / 1000;

        /// <summary>
        /// Static map from each preview to the KeyframeModels drawn on its HUD, keyed by keyframe.
        /// HudGrid_Loaded creates the entry for a preview. Every _rects[this] lookup therefore
        /// requires that the HUD has loaded, otherwise it throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<OutputVideoPreview, Dictionary<PtzKeyframe, KeyframeModel>> _rects = new Dictionary<OutputVideoPreview, Dictionary<PtzKeyframe, KeyframeModel>>();
        /// <summary>
        /// Shared by all instances: the angle, output and item that were last drawn. When the
        /// active output switches, UpdateKfViewBacking uses them to restore the cache and redraw
        /// the previews on the old output. A _lastOutput of -1 means no output has been recorded
        /// yet.
        /// </summary>
        private static int _lastAngle = 0;
        private static int _lastOutput = -1;
        private static IKeyframeCollection _lastCollection = null;
        /// <summary>
        /// Last seen in/out points and playlist speed of the current item. A difference from the
        /// live values forces a full keyframe rebuild, because marker positions depend on them.
        /// </summary>
        private double m_previousIn = 0.0;
        private double m_previousOut = 0.0;
        private double m_previousSpeed = 0.0;
        /// <summary>
        /// Mode seen on the previous pass. A change to live or delayed clears the keyframes, and a
        /// change to clips or playlist redraws them.
        /// </summary>
        private OutputModel.Mode m_previousMode = default(OutputModel.Mode);
        /// <summary>
        /// Lists and item last subscribed to. RefreshSubscriptions reads these before they are
        /// overwritten, so it unsubscribes from the old items.
        /// </summary>
        private ClipsModel m_previousClipsModel = null;
        private IKeyframeCollection m_previousItem = null;
        private PlaylistModel m_previousPlaylistModel = null;

        /// <summary>
        /// Resolved once in the constructor from named XAML elements and resources, then returned
        /// by the base-class overrides below.
        /// </summary>
        private FrameworkElement m_PreviewArea;
        private FrameworkElement m_HudArea;
        private ToggleButton m_ConfigurationButton;
        private Storyboard m_MouseEnterStoryboard;
        private Storyboard m_MouseLeaveStoryboard;

        /// <summary>
        /// Falls back to the window itself when no element named PreviewGrid exists, so this
        /// property is never null after construction.
        /// </summary>
        public override FrameworkElement PreviewArea
        {
            get { return m_PreviewArea; }
        }

        public override FrameworkElement HudArea
        {
            get { return m_HudArea; }
        }

        public override ToggleButton ConfigurationButton
        {
            get { return m_ConfigurationButton; }
        }

        public override Storyboard MouseEnterStoryboard { get { return m_MouseEnterStoryboard; } }
        public override Storyboard MouseLeaveStoryboard { get { return m_MouseLeaveStoryboard; } }

        /// <summary>
        /// Appends the names of the HUD text elements that UpdateView shows and hides, and returns
        /// true. The list is added to, not replaced, so the caller's existing names are kept.
        /// </summary>
        public override bool GetCollapsibleControls(List<string> names)
        {
            string[] controls = new string[] { "ControlMode", "DisplayNameControl", "DisplayNameControlText", "DelayedTimecode", "CurrentTimecode", "TransportMode", "OutputMemo", "OutputMode", "TbarSpeed" };
            names.AddRange(controls);
            return true;
        }


        /// <summary>
        /// Holder for the main, output and HUD models of one preview. Each setter moves the event
        /// subscription from the old model to the new one and calls back into the parent. That
        /// keeps one handler per model and sends every change through the parent's private
        /// handlers.
        /// </summary>
        public class OutputVideoPreviewModels
        {
            /// <summary>
            /// Read from App.Settings at construction. If no App or Settings is available, a fixed
            /// fallback rate is used. It is used for the remaining and overrun readout in
            /// UpdateView.
            /// </summary>
            private readonly double m_ProjectFrameRate;

            private OutputVideoPreview m_Parent;
            private MainModel m_MainModel;
            private OutputModel m_OutputModel;
            private HeadsUpDisplayModel m_HudModel;

            public OutputVideoPreviewModels(OutputVideoPreview parent)
            {

                m_Parent = parent;
                // The "as" cast yields null when the running Application is not an App, which
                // routes construction to the fallback rate.
                var app = System.Windows.Application.Current as App;
                if (app != null && app.Settings != null)
                    m_ProjectFrameRate = app.Settings.FrameRate;
                else
                    m_ProjectFrameRate = 29.97002997002997;
            }

            /// <summary>
            /// Finalizer that detaches the three forwarding handlers from any models still held.
            /// </summary>
            ~OutputVideoPreviewModels()
            {
                if (m_MainModel != null)
                {
                    m_MainModel.PropertyChanged -= OnMainModelPropertyChanged;
                }

                if (m_OutputModel != null)
                {
                    m_OutputModel.PropertyChanged -= OnOutputModelPropertyChanged;
                }

                if (m_HudModel != null)
                {
                    m_HudModel.UpdatedEvent -= OnHudModelPropertyChanged;
                }
            }

            public double ProjectFrameRate { get { return m_ProjectFrameRate; } }

            /// <summary>
            /// Assigning the same instance returns early, so the handler is never attached twice. A
            /// non-null model gets a full UpdateView. Setting null only detaches and leaves the
            /// view as it was.
            /// </summary>
            public MainModel Main
            {
                get
                {
                    return m_MainModel;
                }
                set
                {
                    if (m_MainModel == value)
                        return;

                    if (m_MainModel != null)
                    {
                        m_MainModel.PropertyChanged -= OnMainModelPropertyChanged;
                    }

                    m_MainModel = value;

                    if (m_MainModel != null)
                    {
                        m_MainModel.PropertyChanged += OnMainModelPropertyChanged;

                        m_Parent.UpdateView(true);
                    }
                }
            }

            /// <summary>
            /// Besides swapping the subscription, a non-null model is told that this preview is its
            /// CurrentOutput. The tally is recomputed even when the value is null; UpdateTally
            /// ignores a null model.
            /// </summary>
            public OutputModel Output
            {
                get
                {
                    return m_OutputModel;
                }
                set
                {
                    if (m_OutputModel == value)
                        return;

                    if (m_OutputModel != null)
                    {
                        m_OutputModel.PropertyChanged -= OnOutputModelPropertyChanged;
                    }

                    m_OutputModel = value;

                    if (m_OutputModel != null)
                    {
                        m_OutputModel.CurrentOutput = m_Parent;
                        m_OutputModel.PropertyChanged += OnOutputModelPropertyChanged;
                        m_Parent.UpdateView(true);
                    }

                    m_Parent.UpdateTally(value);

                }
            }

            /// <summary>
            /// The HUD model raises a plain UpdatedEvent instead of PropertyChanged. The parent
            /// therefore treats every HUD update as a change to timecode, speed and transport at
            /// once.
            /// </summary>
            public HeadsUpDisplayModel Hud
            {
                get
                {
                    return m_HudModel;
                }
                set
                {
                    if (m_HudModel != value)
                    {
                        if (m_HudModel != null)
                        {
                            m_HudModel.UpdatedEvent -= OnHudModelPropertyChanged;
                        }

                        m_HudModel = value;

                        if (m_HudModel != null)
                        {
                            m_HudModel.UpdatedEvent += OnHudModelPropertyChanged;

                            m_Parent.UpdateView(true);
                        }
                    }
                }
            }

            /// <summary>
            /// Forwarders into the parent's private handlers, which the nested class may call
            /// because it is declared inside OutputVideoPreview.
            /// </summary>
            private void OnMainModelPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                m_Parent.OnMainModelPropertyChanged(sender, e);
            }

            private void OnOutputModelPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                m_Parent.OnOutputModelPropertyChanged(sender, e);
            }

            private void OnHudModelPropertyChanged(object sender, EventArgs e)
            {
                m_Parent.OnHudModelPropertyChanged(sender, e);
            }

        }

        /// <summary>
        /// Custom preview window.
        /// </summary>
        public OutputVideoPreview()
        {
            // This has to run first: FindName, the named fields such as HudGrid and ControlMode,
            // and the handlers below all rely on the loaded XAML tree.
            InitializeComponent();

            var settings = SerializedSettings.Instance;

            if (settings != null)
            {
                // Lets a change to the TallyOutputs setting re-evaluate this preview's tally
                // through OnAppOptionsChanged.
                settings.PropertyChanged += OnAppOptionsChanged;
            }

            m_PreviewArea = FindName("PreviewGrid") as FrameworkElement;
            if (m_PreviewArea == null)
                m_PreviewArea = this;
            // HUD capture changes are mirrored into MouseCaptureHandler. The drag logic in the
            // mouse handlers consults that handler rather than WPF's capture state directly.
            m_HudArea = FindName("HudGrid") as FrameworkElement;
            m_HudArea.LostMouseCapture += OnLostMouseCapture;
            m_HudArea.GotMouseCapture += OnGotMouseCapture;
            m_ConfigurationButton = FindName("ConfigGearToggleButton") as ToggleButton;
            m_MouseEnterStoryboard = TryFindResource("MouseEnter_GearToggle") as Storyboard;
            m_MouseLeaveStoryboard = TryFindResource("MouseExit_GearToggle") as Storyboard;
            // Created after the element lookups, because the model setters call UpdateView and
            // UpdateTally, which touch those elements.
            m_Models = new OutputVideoPreviewModels(this);

            // All dirty flags start clear. m_DispatcherCalled starts false, so the first property
            // change schedules an update.
            m_TimeCodeUpdate = false;
            m_ControlUpdate = false;
            m_SpeedUpdate = false;
            m_TransportUpdate = false;
            m_DispatcherCalled = false;

            ControlMode.Text = String.Empty;

            HudGrid.MouseWheel += HudGrid_MouseWheel;

            // Wiring whose order matters: HudGrid_Loaded builds the first renderer,
            // HudGrid_LayoutUpdated flags resizes, and the per-frame Rendering hook performs the
            // flagged rebuild.
            SetSubControlEvents();
            HudGrid.Loaded += HudGrid_Loaded;
            HudGrid.LayoutUpdated += HudGrid_LayoutUpdated;
            CompositionTarget.Rendering += CompositionTarget_Rendering;
        }

        /// <summary>
        /// Runs once per rendered frame and does real work only when a rebuild is requested and
        /// none is running. It builds a new KeyframeRenderer at the HUD's current pixel size, swaps
        /// it into kfRenderContainer, and recreates every drawn KeyframeModel for the current item
        /// against the new renderer. It finishes with a full UpdateView. The lock on
        /// kfRenderContainer is the same one HudGrid_Loaded takes.
        /// </summary>
        void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (m_requestKfRenderUpdate && !m_inRednererUpdate)
            {
                this.m_inRednererUpdate = true;
                lock (this.kfRenderContainer)
                {
                    // A zero-sized HUD leaves m_requestKfRenderUpdate set, so the rebuild is
                    // retried on the next frame once layout has given the grid a size.
                    if (this.HudGrid.ActualWidth <= 0 || this.HudGrid.ActualHeight <= 0)
                    {
                        this.m_inRednererUpdate = false;
                        return;
                    }
                    this.m_prevHudX = HudGrid.ActualWidth;
                    this.m_prevHudY = HudGrid.ActualHeight;
                    // The int casts truncate fractional sizes, for example 640.7 by 360.2 becomes
                    // 640 by 360.
                    this.m_keyframeRenderer = new KeyframeRenderer((int)HudGrid.ActualWidth, (int)HudGrid.ActualHeight);
                    this.kfRenderContainer.Content = this.m_keyframeRenderer;
                    IKeyframeCollection current = GetCurrentItem(this.OutputNumber);
                    // With no current item, the request is dropped but _rects keeps its existing
                    // models, which still point at the replaced renderer.
                    if (current == null)
                    {
                        // don't clear the keyframes if the current item is null.
                        this.m_inRednererUpdate = false;
                        this.m_requestKfRenderUpdate = false;
                        return;
                    }

                    // Models are rebuilt because they hold the renderer they were created with.
                    // AddRect inserts back into _rects[this], so the entries are copied first and
                    // enumeration never runs over the dictionary being refilled. AddRect returns
                    // early without a HUD or with ProjectEnd at or below 0, and any keyframe
                    // skipped that way stays off screen until InvalidateKeyframes adds it again.
                    List<KeyValuePair<PtzKeyframe, KeyframeModel>> reinstantiate = _rects[this].ToList(); // create a copy of the dictionary, avoid modifying it while enumerating
                    _rects[this].Clear(); // remove our dictionary items, reinstantiate the keyframe models
                    reinstantiate.ForEach(x =>
                    {
                        var key = x.Key;
                        // On a clip, a keyframe whose Angle is -1 is rebuilt with target angle -1.
                        // Any other clip keyframe uses its own Angle.Value, which throws
                        // InvalidOperationException if the Angle is null.
                        if (current is Clip && (key.Angle == -1))
                        {
                            AddRect(this, ref key, new KeyTarget(current as Clip, -1), current);
                        }
                        else if (current is Clip)
                        {
                            AddRect(this, ref key, new KeyTarget(current as Clip, key.Angle.Value), current);
                        }
                        else if (current is PlayListItem)
                        {
                            AddRect(this, ref key, new KeyTarget(current as PlayListItem), current);
                        }
                    });

                }
                // Runs outside the lock so that the progress bars and labels are redrawn against
                // the newly sized HUD.
                UpdateView(true);
                this.m_inRednererUpdate = false;
                this.m_requestKfRenderUpdate = false;
            }
        }

        /// <summary>
        /// LayoutUpdated fires on every layout pass anywhere in the tree. Only a real change in HUD
        /// size since the last build, after load, raises the rebuild flag.
        /// </summary>
        private void HudGrid_LayoutUpdated(object sender, EventArgs e)
        {
            if (this.m_hudLoaded == true)
            {
                if (this.m_prevHudX != HudGrid.ActualWidth || this.m_prevHudY != HudGrid.ActualHeight)
                {
                    this.m_requestKfRenderUpdate = true;
                }
            }
        }

        /// <summary>
        /// Called on other previews by UpdateKfViewBacking, after their rectangles were
        /// invalidated, so their renderer and models are rebuilt on the next frame.
        /// </summary>
        public void RequestKeyframeRendererUpdate()
        {
            this.m_requestKfRenderUpdate = true;
        }

        /// <summary>
        /// Detaches itself before registering, because a second Loaded would make _rects.Add throw
        /// on the duplicate key. It builds the first renderer under the shared lock, marks the HUD
        /// as loaded, and then enters this preview into the static registries under OutputNumber.
        /// </summary>
        private void HudGrid_Loaded(object sender, RoutedEventArgs e)
        {
            HudGrid.Loaded -= HudGrid_Loaded;
            lock (this.kfRenderContainer)
            {
                this.m_prevHudX = HudGrid.ActualWidth;
                this.m_prevHudY = HudGrid.ActualHeight;
                this.m_keyframeRenderer = new KeyframeRenderer((int)HudGrid.ActualWidth, (int)HudGrid.ActualHeight);
                this.kfRenderContainer.Content = this.m_keyframeRenderer;
                this.m_hudLoaded = true;

            }
            _outputVideoPreviews[OutputNumber].Add(this);
            _rects.Add(this, new Dictionary<PtzKeyframe, KeyframeModel>());
        }

        /// <summary>
        /// Sends the keyframe refresh through NetUtilities.InvokeIfNecessary. InvalidateKeyframes
        /// does nothing when it is not on the dispatcher thread.
        /// </summary>
        void UpdateKfView(bool force = false)
        {
            NetUtilities.InvokeIfNecessary(() =>
            {
                UpdateKfViewBacking(force);
            });
        }

        /// <summary>
        /// Keeps the drawn keyframes in step with the output. It pushes the HUD timecode to
        /// PtzController, redraws the previous output when the active output switches, and returns
        /// early unless this preview is the active output. After that it re-subscribes to list
        /// changes, handles item, angle, trim and mode changes, and finally selects the keyframe at
        /// the current timecode. Because it is async void, anything after the await in the mode
        /// branch runs later, and its exceptions do not reach the caller.
        /// </summary>
        async void UpdateKfViewBacking(bool force = false)
        {
            if (Models.Hud == null)
                return;

            // This happens even when this preview is not the active output, so PtzController
            // always has each output's HUD timecode.
            PtzController.SetTC(Models.Hud.CurrentItemTimecode, this.OutputNumber);

            IKeyframeCollection currentItem = GetCurrentItem();

            // ActiveOutput is compared as int?, so a null Main counts as a change. In that case
            // _lastOutput is not updated.
            if (Models.Main?.ActiveOutput != _lastOutput)
            {
                // If our main mode active output property has changed, we'll be out of line with our "current item" which is always the active one. re-draw.
                if (_lastOutput != -1 && _lastCollection != null)
                {
                    // Playlist items are restored with -2 in place of an angle, the same value
                    // GetAngle returns without a HUD. Clips use the last drawn angle.
                    if (_lastCollection is PlayListItem)
                        KeyframeCollection.RetoreCache(_lastCollection, -2);
                    if (_lastCollection is Clip)
                        KeyframeCollection.RetoreCache(_lastCollection, _lastAngle);

                    // Each preview registered on the old output is rebuilt through this instance,
                    // with the old collection passed as the override. The rectangles changed
                    // belong to otherPreview, while the mode and angle checks inside
                    // InvalidateKeyframes read this preview's models.
                    foreach (OutputVideoPreview otherPreview in _outputVideoPreviews[_lastOutput])
                    {
                        InvalidateKeyframes(KeyframeCollection.GetOrInstantiateKeyframes(_lastCollection), _lastCollection, collectionOverride: _lastCollection, overridePreview: otherPreview);
                        otherPreview.RequestKeyframeRendererUpdate();
                    }
                }

                if (Models.Main != null)
                {
                    _lastOutput = Models.Main.ActiveOutput;
                }
            }

            // Forced refreshes from the main model, such as an output switch, rebuild the current
            // item's markers before the active-output check below.
            if (force && currentItem != null)
            {
                InvalidateKeyframes(KeyframeCollection.GetOrInstantiateKeyframes(currentItem), currentItem);
            }

            // don't do anything to the visuals if we're not selected
            if (Models.Main?.ActiveOutput != OutputNumber)
                return;

            // RefreshSubscriptions runs before m_previousClipsModel is replaced, so it still
            // unsubscribes the old list's items. The ClipslistUpdated handler then moves to the
            // new list.
            if (Models.Output?.Clips != m_previousClipsModel)
            {
                RefreshSubscriptions();
                if (m_previousClipsModel != null)
                    m_previousClipsModel.ClipslistUpdated -= Lists_Updated;
                if (Models.Output != null)
                    Models.Output.Clips.ClipslistUpdated += Lists_Updated;
                m_previousClipsModel = Models.Output?.Clips;
            }

            // Same pattern for the playlist model: re-subscribe the items first, then move
            // PlaylistUpdated from the old list to the new one.
            if (Models.Output?.Playlist != m_previousPlaylistModel)
            {
                RefreshSubscriptions();
                if (m_previousPlaylistModel != null)
                    m_previousPlaylistModel.PlaylistUpdated -= Lists_Updated;
                if (Models.Output != null)
                    Models.Output.Playlist.PlaylistUpdated += Lists_Updated;
                m_previousPlaylistModel = Models.Output?.Playlist;
            }

            bool itemChanged = false;
            // A different on-air item cancels any PTZ in progress, restores the cache of the item
            // being left at its old angle, and draws the new item's markers. itemChanged stops the
            // angle branch below from restoring a second time in the same pass.
            if (currentItem != null && m_previousItem != currentItem)
            {
                itemChanged = true;
                RefreshSubscriptions();
                PtzController.PTZComplete(); // if the item changes, cancel ptz because the control will remain when our item changes

                // re-instantiate our models as our last parent was not us. i.e. multiple output preview instance changes
                KeyframeCollection.RetoreCache(m_previousItem, m_previousAngle);

                InvalidateKeyframes(KeyframeCollection.GetOrInstantiateKeyframes(currentItem), currentItem);
                m_previousItem = currentItem;
            };

            int angle = GetAngle(); // could just use Hud.PlaybackCameraAngle

            // Only reachable for the same item, after m_previousItem has caught up. A new camera
            // angle means a different keyframe subset on clips, so the cache is restored and the
            // markers are redrawn.
            if (currentItem != null && m_previousItem == currentItem && m_previousAngle != angle)
            {
                PtzController.PTZComplete(); // if the item changed, cancel ptz because the control will remain when our angle changes

                if (!itemChanged)
                {
                    // don't re-set if it changed already
                    KeyframeCollection.RetoreCache(m_previousItem, m_previousAngle);
                }

                InvalidateKeyframes(KeyframeCollection.GetOrInstantiateKeyframes(currentItem), currentItem);
                m_previousAngle = angle;

            }

            // Recorded for every preview instance, so the next output switch knows which
            // collection and angle to restore.
            _lastCollection = currentItem;
            _lastAngle = angle;

            if (currentItem is Clip)
            {
                Clip clip = currentItem as Clip;
                // A trimmed clip moves every marker, so forceUpdate clears all models and re-adds
                // them at the new positions. For example, changing InTC from 10 to 12 triggers
                // exactly one rebuild.
                if (m_previousIn != clip.InTC || m_previousOut != clip.OutTC)
                {
                    m_previousIn = clip.InTC;
                    m_previousOut = clip.OutTC;
                    InvalidateKeyframes(KeyframeCollection.GetOrInstantiateKeyframes(currentItem), currentItem, true);
                }
            }

            if (currentItem is PlayListItem)
            {
                PlayListItem item = currentItem as PlayListItem;
                // For playlist items, a speed change also counts, besides the in and out points.
                if ( m_previousIn != item.InTimecode || m_previousOut != item.OutTimecode || m_previousSpeed != item.Speed )
                {
                    m_previousSpeed = item.Speed;
                    m_previousIn = item.InTimecode;
                    m_previousOut = item.OutTimecode;
                    InvalidateKeyframes(KeyframeCollection.GetOrInstantiateKeyframes(currentItem), currentItem, true);
                }
            }

            // The mode is compared with ?. but then read directly, so this branch expects
            // Models.Output to be set whenever the mode differs.
            if (m_previousMode != Models.Output?.ActiveMode)
            {
                if (Models.Output.ActiveMode != OutputModel.Mode.eClips && Models.Output.ActiveMode != OutputModel.Mode.ePlaylist)
                {
                    // Live and delayed modes show no keyframes. Dispatcher.Invoke removes and
                    // clears every model of this preview synchronously on the UI thread.
                    Dispatcher.Invoke(new Action(delegate
                    {
                        _rects[this].ForEach(x =>
                        {
                            x.Value.Remove();
                        });
                        _rects[this].Clear();
                    }));
                }
                else
                {
                    // mode changed to clip or playlist, add keyframes
                    Task<object> task = await PollForCurrentItem();

                    InvalidateKeyframes(KeyframeCollection.GetOrInstantiateKeyframes(task.Result as IKeyframeCollection), task.Result);
                }

                // Recorded only after the await, so a second mode change that arrives while
                // waiting still sees the old mode.
                m_previousMode = Models.Output.ActiveMode;
            }

            // Runs last, so the selection reflects the markers as they were rebuilt above.
            SelectKf();

            HeadsUpDisplayModel.PBStateEnum State = Models.Hud.PlaybackState;
        }

        /// <summary>
        /// Polls GetCurrentItem on the thread pool every 25 ms and races it against CustomDelay,
        /// returning whichever task finishes first. For example, an item that appears after 60 ms
        /// is seen on the 75 ms check. One that takes longer than a second loses to the delay,
        /// whose result is null. The caller awaits the returned task, so Result does not block.
        /// </summary>
        private async Task<Task<object>> PollForCurrentItem()
        {
            Task<object> doTask = Task.Run(async () =>
            {
                while (GetCurrentItem() == null)
                {
                    await Task.Delay(25);
                }

                return (object)GetCurrentItem();
            });

            var returnTask = await Task.WhenAny(doTask, CustomDelay());

            return returnTask;
        }

        private async Task<object> CustomDelay()
        {
            await Task.Delay(TimeSpan.FromSeconds(1));
            return null;
        }

        /// <summary>
        /// Raised when a clip or playlist list changes. Items may have been added or removed, so
        /// every item's keyframe subscription is rebuilt.
        /// </summary>
        private void Lists_Updated(object sender, EventArgs e)
        {
            RefreshSubscriptions();
        }

        /// <summary>
        /// Drops this preview's keyframe subscription on every item of the previously known lists,
        /// then subscribes Keyframes_CollectionChanged on every item of the current output's lists.
        /// When old and new are the same list, as with Lists_Updated, this re-subscribes each item
        /// exactly once.
        /// </summary>
        private void RefreshSubscriptions()
        {
            m_previousClipsModel?.ForEach(x =>
            {
                KeyframeCollection.UnsubscribeCollectionChanged(x, this);
            });
            Models.Output?.Clips.ForEach(x =>
            {
                KeyframeCollection.SubscribeCollectionChanged(Keyframes_CollectionChanged, x, this);
            });
            m_previousPlaylistModel?.ForEach(x =>
            {
                KeyframeCollection.UnsubscribeCollectionChanged(x, this);
            });
            Models.Output?.Playlist.ForEach(x =>
            {
                KeyframeCollection.SubscribeCollectionChanged(Keyframes_CollectionChanged, x, this);
            });
        }

        /// <summary>
        /// The sender is the collection whose keyframes changed. InvalidateKeyframes ignores it
        /// unless it is the item now on air.
        /// </summary>
        private void Keyframes_CollectionChanged(ReadOnlyCollection<PtzKeyframe> keyframes, object sender)
        {
            this.InvalidateKeyframes(keyframes, sender);
        }

        /// <summary>
        /// Syncs _rects for one preview with a keyframe list. A null list clears everything. An
        /// empty list, or forceUpdate, removes every model. Otherwise only missing keyframes get
        /// models and vanished ones are removed, so existing models keep their selection. It
        /// silently does nothing off the dispatcher thread, when nothing is on air, when the sender
        /// is not the current item, or when the mode does not match the item type.
        /// </summary>
        private void InvalidateKeyframes(ReadOnlyCollection<PtzKeyframe> keyframes, object sender, bool forceUpdate = false, IKeyframeCollection collectionOverride = null, OutputVideoPreview overridePreview = null)
        {
            if(!Dispatcher.CheckAccess())
            {
                return;
            }
            IKeyframeCollection currentItem = GetCurrentItem();
            OutputVideoPreview Preview = this;
            if(overridePreview != null)
            {
                Preview = overridePreview;
            }
            if (collectionOverride != null)
            {
                // collectionOverride stands in for the on-air item, so a preview can redraw an
                // item that is no longer current.
                currentItem = collectionOverride; // for configure resolve
            }
            if (currentItem == null)
                return;

            // The item's icon state is refreshed before any early return below.
            currentItem?.InvalidateKfIconState();

            if (keyframes == null)
            {
                // need to clear keyframes if the current item has none
                _rects[Preview].ForEach(x =>
                {
                    x.Value.Remove();
                });
                _rects[Preview].Clear();

                // Only the active output drives the main window's keyframe toggle. A non-active
                // preview never changes it.
                if (this.OutputNumber == Models.Main?.ActiveOutput)
                    ((MainWindow)System.Windows.Application.Current.MainWindow).SetKeyframeToggle(false);

                return;
            }

            var working = keyframes.ToList();

            // The sender is an object and currentItem an interface, so this is a reference
            // comparison: only the exact instance on air passes.
            if (sender != currentItem)
                return; // sender must be our active playit or clip, or we don't care

            if (currentItem is Clip)
                if (Models.Output?.ActiveMode != OutputModel.Mode.eClips) return; // messed up or transitioned to playlist

            if (currentItem is PlayListItem)
                if (Models.Output?.ActiveMode != OutputModel.Mode.ePlaylist) return; // messed up or transitioned to playlist

            int angle = GetAngle();

            // GetAngle returns -2 when there is no HUD. Clip markers are not drawn in that case.
            if (currentItem is Clip && angle == -2)
                return; // we don't want live keyframes here

            // working comes from ToList and is never null, so in practice this tests forceUpdate
            // or an empty list. A non-forced empty list ends here after a Refresh. A forced one
            // continues and re-adds everything.
            if (forceUpdate || working == null || !working.Any())
            {
                // force for angle changes, clears all, and rselects correct if collection isn't empty
                // null working collection items, so clear and add new from the working collection
                _rects[Preview].ForEach(x =>
                {
                    x.Value.Remove();
                });
                _rects[Preview].Clear();

                if (this.OutputNumber == Models.Main?.ActiveOutput)
                    ((MainWindow)System.Windows.Application.Current.MainWindow).SetKeyframeToggle(false); // nulled out keyframes

                // skip adding unnecesary models if forceUpdate
                if (!forceUpdate)
                {
                    Refresh();
                    return;
                }
            }

            if (currentItem is Clip)
            {
                Clip clip = currentItem as Clip;
                // Non-native clips show all their keyframes. Native clips show only those matching
                // the current angle, and none when the angle is -1. For example, a native clip at
                // angle 2 with keyframe angles {1, 2, 2} keeps the two at angle 2.
                working = working.Where(x => // show keyframes for angle or shared ones if not native
                {
                    if (!clip.IsNative)
                        return true; // any of the active clips keyframes
                    else if (angle != -1)
                        return x.Angle == angle;
                    else
                        return false;
                }).ToList();
                // Only keyframes not already drawn get a model. That avoids a duplicate-key throw
                // in AddRect and keeps existing models and their selection intact.
                working.Where(x => !_rects[Preview].ContainsKey(x)).ForEach(x=>
                {
                    AddRect(Preview, ref x, new KeyTarget(clip, angle), currentItem);
                });
            }
            else if (currentItem is PlayListItem)
            {
                var plItem = currentItem as PlayListItem;

                // Playlist items are not filtered by angle. Every keyframe of the item is drawn
                // against a playlist target.
                working.Where(x => !_rects[Preview].ContainsKey(x)).ForEach(x =>
                {
                    AddRect(Preview, ref x, new KeyTarget(plItem), currentItem);
                });
            }

            // remove keyframes that have been removed from the working set
            var kfsToRemove = _rects[Preview].Where(x => !working.Contains(x.Key)).ToList();
            kfsToRemove.ForEach(x => x.Value.Remove());
            kfsToRemove.ForEach(x => _rects[Preview].Remove(x.Key));
            // The toggle reports whether any model still in the working set is selected.
            if (this.OutputNumber == Models.Main?.ActiveOutput)
                ((MainWindow)System.Windows.Application.Current.MainWindow).SetKeyframeToggle(_rects[Preview].Where(x => working.Contains(x.Key)).Any(x => x.Value.Selected));

            // Asks the playback engine to re-read the project, so the edited keyframes take
            // effect.
            Refresh();
        }

        /// <summary>
        /// Jogs playback by half a frame per wheel event in the wheel's direction, and cancels any
        /// PTZ move. For example, at 30 fps a delta of +120 gives sign 1 × 0.5 × (1/30) ≈ 0.0167 s
        /// forward. In live mode the wheel is ignored.
        /// </summary>
        private void HudGrid_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (Models.Main == null) return;

            var controller = Models.Main.Controller;
            var playa = controller.GetActivePlaya();

            m_CurrentJogValue += e.Delta;

            // After more than two seconds without wheel input, the anchor jumps to the accumulated
            // value.
            if (((DateTime.Now - m_LastJogEvent) > TimeSpan.FromSeconds(2)))
            {
                m_JogAnchorValue = m_CurrentJogValue;
            }
            m_LastJogEvent = DateTime.Now;

            if (Math.Abs(m_JogAnchorValue - m_CurrentJogValue) < 0)
                return;

            m_JogAnchorValue = m_CurrentJogValue;

            // The rate comes from App.Settings on every event, not from the models' cached
            // ProjectFrameRate.
            var frameRate = (System.Windows.Application.Current as App).Settings.FrameRate;
            var tickCount = Math.Sign(e.Delta) * ms_FastTickDelta;
            double stepSize = (1 / frameRate) * tickCount;
            if (Models.Output.ActiveMode != OutputModel.Mode.eLive)
            {
                playa.Jog(stepSize, false);
                PtzController.PTZComplete();
            }
        }

        /// <summary>
        /// The HUD's playback camera angle, or -2 when no HUD model is attached. Clip code treats
        /// -2 as "draw no keyframes".
        /// </summary>
        private int GetAngle()
        {
            if (Models.Hud != null)
                return Models.Hud.PlaybackCameraAngle;
            return -2;
        }

        /// <summary>
        /// With synchronized outputs, each preview refreshes its own output's player. Otherwise the
        /// active player is refreshed. Models.Main has to be set.
        /// </summary>
        public void Refresh()
        {
            var playa = (m_Models.Main.SynchronizedOutputs) ? m_Models.Main.Controller.Playa(OutputNumber) : m_Models.Main.Controller.GetActivePlaya(); // refresh per preview
            if (playa != null) playa.RefreshProject();
        }

        /// <summary>
        /// True when any drawn model on this preview is selected.
        /// </summary>
        public bool IsKeyframeSelected()
        {
            return _rects[this].Where(x => { return x.Value.Selected; }).Any();
        }

        /// <summary>
        /// Creates a keyframe from the current PTZ value at the HUD's item timecode, for the active
        /// output only. Clip keyframes are stamped with the current angle before
        /// AdjustForInOutError, which reads Angle.Value for clips, so this order is required. The
        /// new keyframe reaches the screen through the collection's change notification, not
        /// through _rects here.
        /// </summary>
        public void SetKeyframe()
        {
            if (Models.Main?.ActiveOutput != OutputNumber)
                return;

            IKeyframeCollection currentItem = GetCurrentItem();

            if (currentItem == null)
                return;

            PtzKeyframe kf = new PtzKeyframe(PtzController.GetCurrentValue(this.OutputNumber), m_Models.Hud.CurrentItemTimecode, currentItem);

            if (currentItem is Clip)
                kf.Angle = GetAngle();

            AdjustForInOutError(currentItem, kf);

            currentItem.AddOrUpdateKeyframe(kf, true);
        }

        // we adjust for precision errors in the hud timecodes
        void AdjustForInOutError(IKeyframeCollection collection, PtzKeyframe keyframe)
        {
            KeyTarget target;

            if (collection is Clip)
                target = new KeyTarget(collection as Clip, keyframe.Angle.Value);
            else
                target = new KeyTarget(collection as PlayListItem);

            var tcPrecision = 3; // TC displayed is 2, we track to 3
            double tcPrecisionBounds = Math.Truncate(Math.Pow(10, tcPrecision) * target.InTime) / Math.Pow(10, tcPrecision);

            if (keyframe.Timecode - tcPrecisionBounds < 0)
            {
                keyframe.Timecode = tcPrecisionBounds;
            }
        }

        /// <summary>
        /// Same flow as the parameterless overload, but it uses a supplied PTZ value and that
        /// value's UITimecode, and passes false to AddOrUpdateKeyframe.
        /// </summary>
        public void SetKeyframe(PtzValue value)
        {
            if (Models.Main?.ActiveOutput != OutputNumber)
                return;

            IKeyframeCollection currentItem = GetCurrentItem();

            if (currentItem == null)
                return;

            PtzKeyframe kf = new PtzKeyframe(value, value.UITimecode, currentItem);

            if (currentItem is Clip)
                kf.Angle = GetAngle();

            AdjustForInOutError(currentItem, kf);

            currentItem.AddOrUpdateKeyframe(kf, false);
        }

        /// <summary>
        /// Removes the first selected keyframe from the on-air item's collection, and only on the
        /// active output. Its model stays in _rects until InvalidateKeyframes runs with the updated
        /// list.
        /// </summary>
        public void RemoveKeyframe()
        {
            if (Models.Main?.ActiveOutput != OutputNumber)
                return;

            var results = _rects[this].Where(x => x.Value.Selected);
            if (results.Any())
            {
                var kf = results.First();
                IKeyframeCollection currentItem = GetCurrentItem();

                if (currentItem == null)
                    return;

                currentItem.RemoveKeyframe(kf.Key);
            }
        }

        /// <summary>
        /// Unselects every model first, so at most one model is left selected through this path. A
        /// null argument clears the selection but leaves the main window toggle unchanged.
        /// </summary>
        private void SetSelected(KeyframeModel rect)
        {
            _rects[this].ForEach(x =>
            {
                x.Value.Unselect();
            });

            if (rect != null)
            {
                rect.Select();
                if(this.OutputNumber == Models.Main?.ActiveOutput)
                    ((MainWindow)System.Windows.Application.Current.MainWindow).SetKeyframeToggle(true);
            }
        }

        /// <summary>
        /// Selects the first model whose timecode exactly equals the HUD's current item timecode,
        /// compared as doubles. The main window toggle is set on a match and cleared otherwise, for
        /// the active output only.
        /// </summary>
        private void SelectKf()
        {
            if (!_rects[this].Any())
                return;

            if (Models.Hud == null)
                return;
            _rects[this].ForEach(x =>
            {
                x.Value.Unselect();
            });

            double ct = Models.Hud.CurrentItemTimecode;

            var kfs = _rects[this].Where(x => x.Key.Timecode == ct).ToArray();
            if (kfs.Any())
            {
                kfs[0].Value.Select();
                if (this.OutputNumber == Models.Main?.ActiveOutput)
                    ((MainWindow)System.Windows.Application.Current.MainWindow).SetKeyframeToggle(true);
            }
            else
            {
                if (this.OutputNumber == Models.Main?.ActiveOutput)
                    ((MainWindow)System.Windows.Application.Current.MainWindow).SetKeyframeToggle(false);
            }

        }

        /// <summary>
        /// Gets the current item, PlayListItem | Clip
        /// </summary>
        /// <returns></returns>
        private IKeyframeCollection GetCurrentItem()
        {
            return GetCurrentItem(OutputNumber);
        }

        private IKeyframeCollection GetCurrentItem(int outputNumber)
        {
            // Reads Models.Main without a null check, so every caller needs the main model
            // attached.
            OutputModel master = Models.Main.Output(outputNumber);

            var clips = master.Clips.Where(x => x.IsOnOutput(outputNumber));
            var playListItems = master.Playlist.Where(x => x.IsOnOutput(outputNumber));

            if (clips.Any())
                return clips.First();

            if (playListItems.Any())
                return playListItems.First();

            return null;
        }

        /// <summary>
        /// A playlist item starts where the previous item ends. For example, index 2 gives
        /// Playlist[1].EndTime. The first item, and an item not in the list (IndexOf returns -1),
        /// start at 0.
        /// </summary>
        double GetPlayListItemStartTime(PlayListItem playlistItem)
        {
            double startTime = 0;
            int idx = Models.Output.Playlist.IndexOf(playlistItem);

            if (idx > 0)
            {
                startTime = Models.Output.Playlist[idx - 1].EndTime;
            }

            return startTime;
        }

        /// <summary>
        /// Finds the unselected model with the smallest real timecode greater than the PTZ
        /// controller's current one, then selects it, seeks the active player to it and cancels
        /// PTZ. The real timecode comes as a string and ulong.Parse throws on anything that is not
        /// a plain unsigned number. With no later keyframe, nothing happens.
        /// </summary>
        public void SelectNextKeyframe()
        {
            string realTimecode = PtzController.GetRTC(OutputNumber);
            ulong rtc = ulong.Parse(realTimecode);
            var target = _rects[this].ToList().OrderBy(x => x.Key.RealTimecodeLong).ToList().Where(x => x.Key.RealTimecodeLong > rtc && x.Value.Selected == false);

            if (target.Any())
            {
                var collection = target.ToList()[0].Value.ParentItem;

                // kfmodel is set via SetSelected via RTC on PTZ
                SetSelected(target.ToList()[0].Value);

                Models.Main.Controller.GetActivePlaya().SeekToTimecode(collection, target.ToList()[0].Key.Timecode);
                PtzController.PTZComplete();
            }

            return;
        }

        /// <summary>
        /// Mirror of SelectNextKeyframe: a descending sort picks the unselected model closest
        /// before the current real timecode.
        /// </summary>
        public void SelectPreviousKeyframe()
        {
            string realTimecode = PtzController.GetRTC(OutputNumber);
            ulong rtc = ulong.Parse(realTimecode);
            var target = _rects[this].ToList().OrderByDescending(x => x.Key.RealTimecodeLong).ToList().Where(x => x.Key.RealTimecodeLong < rtc && x.Value.Selected == false);

            if (target.Any())
            {
                var collection = target.ToList()[0].Value.ParentItem;

                // kfmodel is set via SetSelected via RTC on PTZ
                SetSelected(target.ToList()[0].Value);

                Models.Main.Controller.GetActivePlaya().SeekToTimecode(collection, target.ToList()[0].Key.Timecode);
                PtzController.PTZComplete();
            }

            return;
        }

        /// <summary>
        /// Builds and registers one marker model. It needs a HUD with a positive ProjectEnd. Clip
        /// markers are scaled to the target's Duration, and playlist markers to the whole
        /// ProjectEnd. The renderer handed over is this instance's even when preview is another
        /// one. Dictionary.Add throws on an existing key, so callers clear or filter with
        /// ContainsKey first. A keyframe sitting exactly at the HUD timecode is selected at once.
        /// </summary>
        private void AddRect(OutputVideoPreview preview, ref PtzKeyframe keyframe, KeyTarget objInf, IKeyframeCollection obj)
        {

            if (Models.Hud == null || Models.Hud.ProjectEnd <= 0)
                return;

            KeyframeModel model = null;

            if (obj is Clip)
            {
                model = new KeyframeModel(preview, obj, ref keyframe, this.m_keyframeRenderer, objInf.Duration, objInf);
            }
            else if (obj is PlayListItem)
            {
                model = new KeyframeModel(preview, obj, ref keyframe, this.m_keyframeRenderer, Models.Hud.ProjectEnd, objInf);
            }

            if (model == null)
                return;

            _rects[preview].Add(keyframe, model);

            double ct = Models.Hud.CurrentItemTimecode;

            if (keyframe.Timecode == ct)
                SetSelected(model);
        }

        /// <summary>
        /// Left click on the HUD scrubs or jumps, on the active output only. The click is ignored
        /// right after the config closes or while rendering to file. In live and delayed mode only
        /// the press position is stored. If playback is running, it is stopped and the target is
        /// kept in m_PendingSeek for mouse-up instead of seeking now.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (Models.Main?.ActiveOutput != OutputNumber)
                return;

            // surpress clicks right after the config pops up
            if (m_ConfigJustClosed)
                return;

            // Counts as a HUD click only when the source's visual ancestry reaches HudArea and the
            // HUD is visible. The gear button is checked separately so its clicks are excluded
            // below.
            bool isHudChild = HudArea != null && (UiUtils.GetVisualParent<FrameworkElement>(e.OriginalSource as DependencyObject, this, (o) => (o == this.HudArea)) != null) && Model.IsHudVisible;
            bool isConfigChild = ConfigurationButton != null && UiUtils.GetVisualParent<ToggleButton>(e.OriginalSource as DependencyObject, this) == ConfigurationButton;
            var playa = Models.Main.Controller.GetActivePlaya();

            if (playa != null && playa.IsRenderingToFile) return;

            if (Models.Output != null)
            {
                if (isHudChild && HudArea.IsVisible == true && isConfigChild == false && ConfigurationPopup != null && ConfigurationPopup.IsOpen == false)
                {
                    m_mouseDownLocation = e.GetPosition(this.HudArea);
                    if (Models.Output.ActiveMode == OutputModel.Mode.eDelayed || Models.Output.ActiveMode == OutputModel.Mode.eLive)
                        return;

                    // Horizontal click position as a fraction of HUD width, for example x 160 in a
                    // width of 640 gives 0.25.
                    double ratio = (m_mouseDownLocation.Value.X) / (m_HudArea.ActualWidth);

                    // The default pair means no marker is hovered, as set by OnMouseMove and
                    // OnMouseLeave.
                    if (m_MouseOverKeyframe.Equals(new KeyValuePair<PtzKeyframe, KeyframeModel>()))
                    {
                        IKeyframeCollection currentItem = GetCurrentItem();

                        if (currentItem == null)
                            return;

                        if (currentItem is Clip && Models.Output.ActiveMode == OutputModel.Mode.eClips)
                        {
                            Clip tempClip = currentItem as Clip;
                            // Clip target time is in-point plus ratio × ProjectEnd. For example,
                            // InTC 10, ProjectEnd 20 and ratio 0.25 give 15.
                            var pos = tempClip.InTC + (this.m_Models.Hud.ProjectEnd) * ratio;
                            if (playa.IsPlaying())
                            {
                                playa.Stop();
                                m_PendingSeek = pos;
                                return;
                            }
                            playa.SeekToTimecode(tempClip, pos);
                            PtzController.PTZComplete();
                        }
                        // special case to jog our playlists
                        else if (currentItem is PlayListItem && Models.Output.ActiveMode == OutputModel.Mode.ePlaylist)
                        {
                            // Playlists jog by a relative amount. For example, ProjectEnd 60 and
                            // ratio 0.5 give 30, and with ProjectTime at 12 the jog is +18.
                            var pos = (this.m_Models.Hud.ProjectEnd) * ratio;
                            if (playa.IsPlaying())
                            {
                                playa.Stop();
                                m_PendingSeek = pos;
                                return;
                            }
                            playa.Jog(pos - this.m_Models.Hud.ProjectTime, false);
                            PtzController.PTZComplete();
                        }

                    }
                    else
                    {
                        // A hovered marker wins over the position. It is selected and playback
                        // goes to its exact timecode.
                        var collection = m_MouseOverKeyframe.Value.ParentItem;
                        m_MouseOverKeyframe.Value.Select();
                        if (playa.IsPlaying())
                        {
                            playa.Stop();
                            m_PendingSeek = m_MouseOverKeyframe.Key.Timecode;
                            return;
                        }
                        playa.SeekToTimecode(collection, m_MouseOverKeyframe.Key.Timecode);
                        PtzController.PTZComplete();
                    }

                }
            }
        }

        /// <summary>
        /// Carries out a seek deferred by the button-down handler. Clips seek in clips mode, and
        /// playlist items jog by target minus ProjectTime in playlist mode. 0 marks "no pending
        /// seek", so a deferred target of exactly 0 is never run. The cursor turns to resize over
        /// the HUD, and any HUD drag ends.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            var playa = Models.Main.Controller.GetActivePlaya();
            if (playa != null && playa.IsRenderingToFile) return;

            if(m_PendingSeek > 0)
            {
                IKeyframeCollection currentItem = GetCurrentItem();
                if (currentItem != null)
                {
                    Clip obj = currentItem as Clip;
                    if (obj != null && Models.Output.ActiveMode == OutputModel.Mode.eClips)
                    {
                        playa.SeekToTimecode(obj, m_PendingSeek);
                        PtzController.PTZComplete();
                    }
                }
                if (currentItem is PlayListItem && Models.Output.ActiveMode == OutputModel.Mode.ePlaylist)
                {
                    playa.Jog(m_PendingSeek - this.m_Models.Hud.ProjectTime, false);
                    PtzController.PTZComplete();
                }
                m_PendingSeek = 0;
            }

            bool isHudChild = HudArea != null && (UiUtils.GetVisualParent<FrameworkElement>(e.OriginalSource as DependencyObject, this, (o) => (o == this.HudArea)) != null) && Model.IsHudVisible;
            bool isConfigChild = ConfigurationButton != null && UiUtils.GetVisualParent<ToggleButton>(e.OriginalSource as DependencyObject, this) == ConfigurationButton;

            if (Models.Output != null)
            {
                if (isHudChild && HudArea.IsVisible == true && isConfigChild == false && ConfigurationPopup != null)
                {
                    System.Windows.Input.Mouse.OverrideCursor = Cursors.SizeWE;
                }
            }
            if (MouseCaptureHandler.GetCapturedElement() == m_HudArea)
            {
                StopDragging();
            }

            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Null while no press is tracked. It is set on button down and by StartDragging, and
        /// cleared by StopDragging. OnMouseMove uses it both to detect the 3-pixel drag threshold
        /// and as the condition for scrubbing.
        /// </summary>
        private Nullable<Point> m_mouseDownLocation;
        /// <summary>
        /// Previous HUD-relative mouse position, updated on every HUD move so that playlist and
        /// delayed jogs use per-move deltas.
        /// </summary>
        private Point m_lastMouseLocation;

        private KeyValuePair<PtzKeyframe, KeyframeModel> m_MouseOverKeyframe;

        /// <summary>
        /// Target time stored when a click arrives while playing. It is run in OnMouseLeftButtonUp
        /// and dropped when a drag starts.
        /// </summary>
        private double m_PendingSeek = 0;

        /// <summary>
        /// Handles hovering and dragging over the HUD of the active output. Hovering finds a marker
        /// near the pointer and pseudo-selects it, and otherwise shows a resize cursor. After a
        /// press, moving more than 3 pixels starts a drag that captures the mouse. From then on,
        /// clip mode seeks to the absolute pointer time, playlist mode jogs by the pointer delta,
        /// and delayed mode jogs one frame per pixel.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (PtzController.IsInPtz)
                return;

            if(!PtzController.IsNotOverPreview() || !Model.IsHudVisible)
                return;


            if (Models.Main?.ActiveOutput != OutputNumber)
                return;
            if (m_ConfigJustClosed || ConfigurationPopup == null)
            {
                return;
            }

            bool isHudChild = HudArea != null && (UiUtils.GetVisualParent<FrameworkElement>(e.OriginalSource as DependencyObject, this, (o) => (o == this.HudArea)) != null);
            bool isConfigChild = ConfigurationButton != null && UiUtils.GetVisualParent<ToggleButton>(e.OriginalSource as DependencyObject, this) == ConfigurationButton;
            if (Models.Output != null)
            {
                if (isHudChild && HudArea.IsVisible == true && isConfigChild == false)
                {
                    double timecode_margin;
                    var mouseLocation = e.GetPosition(this.HudArea);
                    // Clamped to 0–1, so a pointer past either edge maps to the start or end.
                    double mouseRatio = ((mouseLocation.X) / (m_HudArea.ActualWidth));
                    if (mouseRatio < 0)
                        mouseRatio = 0;
                    if (mouseRatio > 1)
                        mouseRatio = 1;

                    double seek_pos = 0;
                    double deltaTC = 0;

                    var current = GetCurrentItem();

                    if (Models.Output.ActiveMode != OutputModel.Mode.eDelayed && Models.Output.ActiveMode != OutputModel.Mode.eLive)
                    {
                        if (current == null)
                            return;

                        if (current is Clip && Models.Output.ActiveMode == OutputModel.Mode.eClips)
                        {
                            seek_pos = (current as Clip).InTC + ((this.m_Models.Hud.ProjectEnd) * mouseRatio);
                        }
                        else if (current is PlayListItem && Models.Output.ActiveMode == OutputModel.Mode.ePlaylist)
                        {
                            // Pointer movement converted to project time. For example, 10 px on a
                            // 600 px HUD with ProjectEnd 60 gives 1 s.
                            deltaTC = ((mouseLocation.X - m_lastMouseLocation.X) * (this.m_Models.Hud.ProjectEnd) / m_HudArea.ActualWidth);
                            seek_pos = (this.m_Models.Hud.ProjectEnd) * mouseRatio;
                            // Maps the project position into the item's own timecode. For example,
                            // a position of 30 with an item starting at 20 and an InTimecode of 5
                            // gives 15. A pointer before the item's start gives 0.
                            var timeStart = GetPlayListItemStartTime(current as PlayListItem);
                            if ((seek_pos - timeStart) > 0)
                            {
                                seek_pos = (current as PlayListItem).InTimecode + seek_pos - timeStart;
                            }
                            else
                            {
                                seek_pos = 0;
                            }
                        }
                        // Works out to two pixels' worth of project time. For example, ProjectEnd
                        // 60 s on a 600 px HUD gives 0.2 · 1 = 0.2 s on each side of the pointer.
                        timecode_margin = (m_Models.Hud.ProjectEnd / 300) * (600 / m_HudArea.ActualWidth);
                        var results = _rects[this].Where(x => x.Key.Timecode > seek_pos - timecode_margin && x.Key.Timecode < seek_pos + timecode_margin && x.Value.ParentItem == current).OrderBy(x => x.Key.Timecode).ToList();

                        // Hovering counts only at 28 px or more below the HUD top and with the
                        // button released. The earliest marker in the window is the one chosen.
                        if (mouseLocation.Y >= 28 && results.Any() && MouseButtonState.Released == e.LeftButton)
                        {
                            m_MouseOverKeyframe = results[0];
                            results[0].Value.PseudoSelect();
                            Mouse.OverrideCursor = Cursors.Arrow;
                        }
                        else if (Mouse.OverrideCursor != Cursors.SizeWE)
                        {
                            // Clears a stale hover only if that marker is still drawn, then
                            // switches to the resize cursor.
                            if (!m_MouseOverKeyframe.Equals(new KeyValuePair<PtzKeyframe, KeyframeModel>()))
                            {
                                if (_rects[this].ContainsKey(m_MouseOverKeyframe.Key))
                                {
                                    m_MouseOverKeyframe.Value.PseudoUnselect();
                                    m_MouseOverKeyframe = new KeyValuePair<PtzKeyframe, KeyframeModel>();
                                }
                            }
                            Mouse.OverrideCursor = Cursors.SizeWE;
                        }
                    }
                    else
                        Mouse.OverrideCursor = Cursors.SizeWE;

                    bool dragStarted = false;

                    if (MouseCaptureHandler.GetCapturedElement() == null)
                    {
                        if (MouseButtonState.Pressed == e.LeftButton)
                        {

                            // A drag starts once the pointer has moved more than 3 px on either
                            // axis from the press point. StartDragging then re-bases the press
                            // point and captures the HUD.
                            if (m_mouseDownLocation.HasValue && ((3.0 < Math.Abs(m_mouseDownLocation.Value.X - e.GetPosition(this.HudArea).X)) || (3.0 < Math.Abs(m_mouseDownLocation.Value.Y - e.GetPosition(this.HudArea).Y))))
                            {
                                StartDragging(e.GetPosition(this.HudArea));

                                //Stop any pending seeks, the user took over
                                m_PendingSeek = 0;

                                if (Models.Output.ActiveMode == OutputModel.Mode.eDelayed)
                                {
                                    var playa = Models.Main.Controller.GetActivePlaya();
                                    if (playa.IsPlaying())
                                    {
                                        playa.Stop();
                                    }
                                }

                                // Dragging the live output while recording switches it to delayed
                                // mode, so it can be scrubbed.
                                if (Models.Output.ActiveMode == OutputModel.Mode.eLive && Models.Main.Recording)
                                {
                                    Models.Output.ActiveMode = OutputModel.Mode.eDelayed;
                                }

                                dragStarted = true;
                            }
                        }
                    }

                    // Skipped on the move that started the drag. Later moves with the button held
                    // and the HUD captured scrub playback.
                    if (!dragStarted && MouseCaptureHandler.GetCapturedElement() == m_HudArea)
                    {
                        //not clicked on a keyframe, after drag start.
                        if (MouseButtonState.Pressed == e.LeftButton && m_mouseDownLocation.HasValue)
                        {
                            Clip obj = (current as Clip);
                            var playa = Models.Main.Controller.GetActivePlaya();

                            if (obj != null && Models.Output.ActiveMode == OutputModel.Mode.eClips)
                            {
                                if (playa.IsPlaying())
                                {
                                    playa.Stop();
                                }
                                playa.SeekToTimecode(obj, seek_pos);
                                PtzController.PTZComplete();
                            }

                            if (current is PlayListItem && Models.Output.ActiveMode == OutputModel.Mode.ePlaylist)
                            {
                                Models.Main.Controller.GetActivePlaya().Jog(deltaTC, false);
                                PtzController.PTZComplete();
                            }
                            else if(Models.Output.DelayedModeClip != null && Models.Output.ActiveMode == OutputModel.Mode.eDelayed)
                            {
                                
                                // Delayed mode jogs one frame per pixel moved. For example, 6 px
                                // at 30 fps gives 0.2 s.
                                double delta = mouseLocation.X - m_lastMouseLocation.X;
                                double increment = ((App)(System.Windows.Application.Current)).Settings.FrameRate;
                                double tickCount = delta;
                                double stepSize = (1 / increment) * tickCount;
                                Models.Main.Controller.GetActivePlaya().Jog(stepSize, false);
                            }
                        }
                    }

                    // Updated on every move over the HUD, not only while dragging, so the first
                    // drag delta starts from the last hover position.
                    m_lastMouseLocation = mouseLocation;

                }
                else
                {
                    Mouse.OverrideCursor = null;
                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Leaving the preview clears the cursor override, every pseudo-selection and the hover
        /// record, and ends any HUD drag. This is skipped during PTZ or while the HUD is hidden.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            if (PtzController.IsInPtz || !PtzController.IsNotOverPreview() || !Model.IsHudVisible)
                return;

            if (Models.Output != null)
            {
                Mouse.OverrideCursor = null;
                foreach (var kp in _rects[this])
                {
                    kp.Value.PseudoUnselect();
                }
            }

            if (!m_MouseOverKeyframe.Equals(new KeyValuePair<PtzKeyframe, KeyframeModel>()))
            {
                if (_rects[this].ContainsKey(m_MouseOverKeyframe.Key))
                {
                    m_MouseOverKeyframe.Value.PseudoUnselect();
                    m_MouseOverKeyframe = new KeyValuePair<PtzKeyframe, KeyframeModel>();
                }
            }

            if (MouseCaptureHandler.GetCapturedElement() == m_HudArea)
            {
                StopDragging();
            }

            base.OnMouseLeave(e);
        }

        private void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            MouseCaptureHandler.SetCapturedElement(null);
        }

        private void OnGotMouseCapture(object sender, MouseEventArgs e)
        {
            MouseCaptureHandler.SetCapturedElement(m_HudArea);
        }

        /// <summary>
        /// The press point is overwritten with the drag start position, then the HUD captures the
        /// mouse, which fires OnGotMouseCapture.
        /// </summary>
        private void StartDragging(Point location)
        {
            m_mouseDownLocation = location;
            m_HudArea.CaptureMouse();
        }

        /// <summary>
        /// Clearing the press point stops further scrubbing. Releasing capture fires
        /// OnLostMouseCapture, which clears MouseCaptureHandler.
        /// </summary>
        private void StopDragging()
        {
            m_mouseDownLocation = null;
            m_HudArea.ReleaseMouseCapture();
        }

        /// <summary>
        /// Dirty flags for the parts of the view. The property-change handlers set them and
        /// UpdateView clears each one after redrawing its part.
        /// </summary>
        private bool m_TimeCodeUpdate;

        private bool m_ControlUpdate;

        private bool m_SpeedUpdate;

        private bool m_TransportUpdate;

        /// <summary>
        /// Set when an update has been started by a property change, and cleared at the start of
        /// UpdateView. While it is true, handlers only set flags, so a burst of changes leads to
        /// one update.
        /// </summary>
        private bool m_DispatcherCalled;

        private OutputVideoPreviewModels m_Models;

        public OutputVideoPreviewModels Models
        {
            get
            {
                return m_Models;
            }
        }

        /// <summary>
        /// Set before the HUD loads, because HudGrid_Loaded files the preview under this number,
        /// which must be 0 or 1.
        /// </summary>
        public int OutputNumber
        {
            set;
            get;
        }

        /// <summary>
        /// Redraws the HUD in three independent parts, each run when updateAll is true or its flag
        /// is set. The timecode part shows recorded time when live, the HUD time when delayed, and
        /// otherwise remaining or overrun time and progress. The control part handles HasControl,
        /// the label and the link border. The transport part handles per-mode indicators and
        /// labels, speed and transport text.
        /// </summary>
        protected override void UpdateView(bool updateAll)
        {
            m_DispatcherCalled = false;

            if (Model == null)
                return;


            if (updateAll || m_TimeCodeUpdate)
            {
                if ((m_Models.Output != null) && (m_Models.Output.ActiveMode == OutputModel.Mode.eLive))
                {
                    DelayedTimecode.Visibility = Visibility.Hidden;
                    TbarSpeed.Visibility = Visibility.Hidden;

                    int frameCount = 0;
                    double duration = 0;
                    double secondsRecorded = 0;
                    m_Models.Main.GetRecordingStatus(out frameCount, out duration, out secondsRecorded);
                    // Recorded seconds use the HUD's item frame rate when a HUD is attached,
                    // otherwise the project rate.
                    double format = m_Models.Hud != null ? m_Models.Hud.CurrentItemFrameRate : m_Models.ProjectFrameRate;
                    CurrentTimecode.Text = TimeCodeUtilities.ConvertSecondsToString(secondsRecorded, format);

                    if(Model.IsHudVisible)
                        CurrentTimecode.Visibility = Visibility.Visible;
                }
                else if (m_Models.Main != null && m_Models.Output != null && m_Models.Hud != null && m_Models.Output.ActiveMode == OutputModel.Mode.eDelayed)
                {
                    var format = m_Models.Hud.CurrentItemFrameRate;
                    CurrentTimecode.Text = TimeCodeUtilities.ConvertSecondsToString(m_Models.Hud.CurrentItemTimecode, format);
                    DelayedTimecode.Visibility = Visibility.Hidden;
                    if (Model.IsHudVisible)
                    {
                        CurrentTimecode.Visibility = Visibility.Visible;
                        TbarSpeed.Visibility = Visibility.Visible;
                    }
                }
                else if (m_Models.Hud != null)
                {
                    if (m_Models.Output != null)
                    {
                        if (Model.IsHudVisible)
                            TbarSpeed.Visibility = Visibility.Visible;

                        double current = m_Models.Hud.ProjectTime;
                        double end = m_Models.Hud.ProjectEnd;
                        if (end >= 0)
                        {
                            // For example, end 60 and current 45 give a remove-symbol prefix and
                            // 15 s. Past the end, the add-symbol prefix shows the overrun, current
                            // minus end.
                            if (current <= end)
                            {
                                double remain = end - current;
                                DelayedTimecode.Text = LocalizedString.GetStringResource("SymRemove") + TimeCodeUtilities.ConvertSecondsToString(remain, m_Models.ProjectFrameRate).Trim();
                            }
                            else
                            {
                                double remain = current - end;
                                DelayedTimecode.Text = LocalizedString.GetStringResource("SymbAdd") + TimeCodeUtilities.ConvertSecondsToString(remain, m_Models.ProjectFrameRate).Trim();
                            }


                            var currentItem = GetCurrentItem(this.OutputNumber);
                            if (currentItem == null)
                            {
                                // With nothing on air, both bars show project progress, and 0 when
                                // end is 0.
                                this.Clip_Progress.Value = this.Playlist_Progress.Value = (end != 0 ? current / end : 0);
                            }
                            else if (currentItem is Clip)
                            {
                                KeyTarget objInf = new KeyTarget(currentItem as Clip, this.GetAngle());
                                if (objInf.Duration > 0)
                                {
                                    // For example, InTime 10, Duration 20 and a HUD timecode of 15
                                    // give 0.25. A NaN ratio becomes 0.
                                    var clipRatio = ((Models.Hud.CurrentItemTimecode - objInf.InTime) / objInf.Duration);
                                    if (double.IsNaN(clipRatio) || objInf.Duration == 0)
                                        clipRatio = 0;
                                    if (updateAll)
                                        this.Clip_Progress.Value = 0;
                                    this.Clip_Progress.Value = clipRatio;
                                }
                            }
                            else if (currentItem is PlayListItem && end > 0)
                            {
                                var playlistRatio = (end != 0 ? current / end : 0);
                                if (double.IsNaN(playlistRatio) || end == 0)
                                    playlistRatio = 0;
                                if (updateAll)
                                    this.Playlist_Progress.Value = 0;
                                this.Playlist_Progress.Value = playlistRatio;
                            }

                            if (Model.IsHudVisible)
                                DelayedTimecode.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            DelayedTimecode.Visibility = Visibility.Hidden;
                        }

                    }
                    var format = m_Models.Hud.CurrentItemFrameRate;
                    CurrentTimecode.Text = TimeCodeUtilities.ConvertSecondsToString(m_Models.Hud.CurrentItemTimecode, format);
                    if (Model.IsHudVisible)
                        CurrentTimecode.Visibility = Visibility.Visible;
                }

                m_TimeCodeUpdate = false;
            }

            if (updateAll || m_ControlUpdate)
            {
                if (m_Models.Main != null)
                {
                    // Every synchronized output has control. Otherwise only the active output has
                    // it.
                    HasControl = (m_Models.Main.SynchronizedOutputs || (OutputNumber == m_Models.Main.ActiveOutput));

                    var label_visible = (Model.IsHudVisible && HasControl);

                    ControlMode.Visibility = (label_visible == true) ? Visibility.Visible : Visibility.Hidden;

                    // The link border appears only on the active output, only when synchronized,
                    // and only with the HUD visible.
                    if (m_Models.Main.SynchronizedOutputs && Model.IsHudVisible && (OutputNumber == m_Models.Main.ActiveOutput))
                    {
                        this.Linked_Border.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.Linked_Border.Visibility = Visibility.Hidden;
                    }

                    m_ControlUpdate = false;
                }
            }

            if (updateAll || m_SpeedUpdate || m_TransportUpdate)
            {
                if (m_Models.Output != null)
                {
                    if (m_Models.Output.ActiveMode == OutputModel.Mode.eLive)
                    {
                        this.OutputMode.Visibility = Visibility.Hidden;
                        this.OutputMode.Text = string.Empty;
                        this.OutputMemo.Visibility = Visibility.Hidden;
                        this.OutputMemo.Text = string.Empty;
                        // The angle label is shown only when UpdateAngleNameTextBinding found a
                        // non-negative angle to bind.
                        this.AngleName.Visibility = UpdateAngleNameTextBinding() ? Visibility.Visible : Visibility.Hidden;
                    }
                    else if (m_Models.Output.ActiveMode == OutputModel.Mode.eDelayed)
                    {
                        this.OutputMode.Visibility = Visibility.Hidden;
                        this.OutputMode.Text = string.Empty;
                        this.OutputMemo.Visibility = Visibility.Hidden;
                        this.OutputMemo.Text = string.Empty;
                        this.AngleName.Visibility = UpdateAngleNameTextBinding() ? Visibility.Visible : Visibility.Hidden;
                        this.Live_Indicator.Visibility = Visibility.Visible; // shuffle delayed indicators
                        this.PlayList_Indicator.Visibility = Visibility.Hidden;
                        this.ClipList_Indicator.Visibility = Visibility.Hidden;
                        this.Playlist_Progress.Visibility = Visibility.Hidden;
                        this.Clip_Progress.Visibility = Visibility.Hidden;
                    }
                    else if (m_Models.Output.ActiveMode == OutputModel.Mode.eClips)
                    {
                        this.AngleName.Visibility = Visibility.Hidden;
                        this.OutputMemo.Text = m_Models.Hud != null ? m_Models.Hud.CurrentItemLabel : "";
                        this.Live_Indicator.Visibility = Visibility.Hidden; // shuffle delayed indicators
                        this.PlayList_Indicator.Visibility = Visibility.Hidden;
                        this.Playlist_Progress.Visibility = Visibility.Hidden;
                        this.ClipList_Indicator.Visibility = Visibility.Visible;
                        this.Clip_Progress.Visibility = Visibility.Visible;
                        if (Model.IsHudVisible)
                        {
                            this.OutputMode.Visibility = Visibility.Visible;
                            this.OutputMemo.Visibility = Visibility.Visible;
                            this.AngleName.Visibility = UpdateAngleNameTextBinding() ? Visibility.Visible : Visibility.Hidden;
                        }
                    }
                    else if (m_Models.Output.ActiveMode == OutputModel.Mode.ePlaylist)
                    {
                        this.AngleName.Visibility = Visibility.Hidden;
                        this.OutputMemo.Text = m_Models.Hud != null ? m_Models.Hud.CurrentItemLabel : "";
                        this.Live_Indicator.Visibility = Visibility.Hidden; // shuffle delayed indicators
                        this.PlayList_Indicator.Visibility = Visibility.Visible;
                        this.Playlist_Progress.Visibility = Visibility.Visible;
                        this.ClipList_Indicator.Visibility = Visibility.Hidden;
                        this.Clip_Progress.Visibility = Visibility.Hidden;
                        if (Model.IsHudVisible)
                        {
                            this.OutputMode.Visibility = Visibility.Visible;
                            this.OutputMemo.Visibility = Visibility.Visible;
                            this.AngleName.Visibility = UpdateAngleNameTextBinding() ? Visibility.Visible : Visibility.Hidden;
                        }
                    }
                }

                // Runs after the mode block, so live mode's text and indicators are set here as
                // well.
                if ((m_Models.Output != null) && (m_Models.Output.ActiveMode == OutputModel.Mode.eLive))
                {
                    TransportMode.Text = LocalizedString.GetStringResource("LiveAllCaps");
                    this.Live_Indicator.Visibility = Visibility.Visible; // shuffle delayed indicators
                    this.PlayList_Indicator.Visibility = Visibility.Hidden;
                    this.ClipList_Indicator.Visibility = Visibility.Hidden;
                    this.Playlist_Progress.Visibility = Visibility.Hidden;
                    this.Clip_Progress.Visibility = Visibility.Hidden;
                }
                else  if (m_Models.Output != null && m_Models.Hud != null)
                {
                    // Speed as a whole percentage, for example 0.5 gives "50%". Convert.ToInt32
                    // rounds halves to even, so 12.5 becomes 12.
                    var rcls = Convert.ToInt32(m_Models.Hud.PlaybackSpeed * 100);
                    TbarSpeed.Text = string.Format("{0:D}%",rcls);
                    if (m_Models.Output.ActiveMode == OutputModel.Mode.eDelayed)
                    {
                        // Update our transport state to delayed #15630
                        TransportMode.Text = LocalizedString.GetStringResource("DelayedAllCaps");
                    }
                    else if (m_Models.Hud.PlaybackState == HeadsUpDisplayModel.PBStateEnum.ePlay && rcls != 0)
                    {
                        TransportMode.Text = "";
                    }
                    else if (m_Models.Hud.PlaybackState == HeadsUpDisplayModel.PBStateEnum.eShuttle)
                    {
                        TransportMode.Text = string.Format("SHUTTLE: {0:D}%", rcls);
                    }
                    else
                    {
                        TransportMode.Text = "";
                    }

                }

                m_TransportUpdate = false;

                m_SpeedUpdate = false;
            }

            base.UpdateView(updateAll);
        }

        /// <summary>
        /// Picks the HUD's playback angle in clip or playlist mode, and the output's live camera
        /// otherwise. It binds AngleName one-way to that input's Name on the app window. A negative
        /// angle, or no App, returns false without binding, and leaves any earlier binding in
        /// place.
        /// </summary>
        private bool UpdateAngleNameTextBinding()
        {
            int angleNo = -1;
            App app1 = System.Windows.Application.Current as App;
            if (app1 != null)
            {
                if (m_Models.Output != null)
                {
                    if ((m_Models.Output.ActiveMode == OutputModel.Mode.eClips || m_Models.Output.ActiveMode == OutputModel.Mode.ePlaylist) && m_Models.Hud != null)
                    {
                        angleNo = m_Models.Hud.PlaybackCameraAngle;
                    }
                    else
                    {
                        angleNo = m_Models.Output.LiveCamera;
                    }
                }

                if (angleNo >= 0)
                {
                    // Data bind the input preview angle to the our TextBlock
                    var binding = new System.Windows.Data.Binding("InputPreviewModels[" + angleNo.ToString() + "].Name");
                    binding.Source = app1.Window;
                    binding.Mode = System.Windows.Data.BindingMode.OneWay;
                    binding.Converter = null;
                    System.Windows.Data.BindingOperations.SetBinding(this.AngleName, System.Windows.Controls.TextBlock.TextProperty, binding);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Marks an update as pending, refreshes keyframes, then redraws the flagged parts. The
        /// redraw runs at once on the UI thread, or is queued at Render priority from other
        /// threads.
        /// </summary>
        private void UpdateViewFromPropertyChange(bool force = false)
        {
            m_DispatcherCalled = true;
            UpdateKfView(force);
            if (this.Dispatcher.Thread == System.Threading.Thread.CurrentThread)
                this.UpdateView(false);
            else
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(delegate
                {
                    this.UpdateView(false);
                }));
        }

        /// <summary>
        /// Reacts to active-output or synchronization changes with a control update, and to
        /// recording-time changes in live or delayed mode with a timecode update. It then forces a
        /// keyframe refresh, which also covers redrawing the outputs after a switch.
        /// </summary>
        private void OnMainModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
                return;

            if (m_Models.Main != null)
            {
                bool updateRequired = false;

                // we are listening for changes from the main model that our VideoOutput wants to react to.
                if ((e.PropertyName == "ActiveOutput") || (e.PropertyName == "SynchronizedOutputs"))
                {
                    m_ControlUpdate = true;
                    updateRequired = true;
                }
                else if (m_Models.Output != null)
                {

                    if (e.PropertyName == "TotalSecondsRecorded")
                    {
                        if ((m_Models.Output.ActiveMode == OutputModel.Mode.eLive) || (m_Models.Output.ActiveMode == OutputModel.Mode.eDelayed))
                        {
                            m_TimeCodeUpdate = true;
                            updateRequired = true;
                        }
                    }
                }

                if (updateRequired && !m_DispatcherCalled)
                {
                    UpdateViewFromPropertyChange(true);
                }
            }
        }

        /// <summary>
        /// A mode or live-camera change redraws timecode and transport with a forced keyframe
        /// refresh. A tally change recomputes the tally from the sending model.
        /// </summary>
        private void OnOutputModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null || m_Models.Output == null)
                return;

            if (m_Models.Output != null)
            {
                if ((e.PropertyName == "ActiveMode") || (e.PropertyName == "LiveCamera"))
                {
                    m_TimeCodeUpdate = true; // Need to set this to allow us to update the preview window's transport
                    m_TransportUpdate = true;
                    if (!m_DispatcherCalled)
                        UpdateViewFromPropertyChange(true);
                }
                else if (e.PropertyName == "TallyFlags")
                {
                    UpdateTally(sender as OutputModel);
                }
            }
        }

        /// <summary>
        /// Only TallyOutputs matters here. The tally is re-evaluated against this preview's current
        /// output model.
        /// </summary>
        private void OnAppOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TallyOutputs")
            {
                UpdateTally(m_Models.Output);
            }
        }

        /// <summary>
        /// Maps tally state to LiveOn: tally disabled gives -1, on preview and program gives 2,
        /// preview only gives 0, program only gives 1, and neither gives -1. With no settings or a
        /// null model, LiveOn is left unchanged.
        /// </summary>
        public void UpdateTally(OutputModel outputModel)
        {

            var settings = SerializedSettings.Instance;

            if (settings != null && null != outputModel)
            {
                if ( settings.TallyOutputs == true)
                {
                    if (outputModel.OnPreview)
                    {
                        Model.LiveOn = (outputModel.OnProgram == true) ? 2 : 0;
                    }
                    else if (outputModel.OnProgram)
                    {
                        Model.LiveOn = 1;
                    }
                    else
                    {
                        Model.LiveOn = -1;
                    }
                }
                else
                    Model.LiveOn = -1;
            }
        }

        /// <summary>
        /// In case-display mode the preview area spans every row and the HUD is hidden. When
        /// IsCaseDisplay is false nothing is changed, and nothing is restored.
        /// </summary>
        public void UpdateCaseDisplayView()
        {
            if (this.IsCaseDisplay)
            {
                int count = this.OutputPreviewGrid.RowDefinitions.Count;
                Grid.SetRowSpan(this.m_PreviewArea, count);
                this.m_HudArea.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Every HUD update marks timecode, speed and transport dirty. It refreshes keyframes
        /// without forcing a rebuild, so markers are only rebuilt when UpdateKfViewBacking detects
        /// a real change.
        /// </summary>
        private void OnHudModelPropertyChanged(object sender, EventArgs e)
        {
            if (m_Models.Hud == null)
                return;

            m_TimeCodeUpdate = m_SpeedUpdate = m_TransportUpdate = true;
            if (!m_DispatcherCalled)
                UpdateViewFromPropertyChange(false);
        }

    }
}

/*
 * Hosts the mixer's input and output strip panels, keeps the horizontal scroll of the scrollable
 * inputs in step with a scrollbar, and saves that position to the session handler on exit. Once
 * loaded with an AudioMixer4 data context, it gathers the InputPane and OutputPane controls from
 * the generated item containers, deferring the work through the dispatcher and Loaded events. A 33
 * ms timer redraws the VU meters of those gathered panes. Widths recorded while gathering feed a
 * filter that hides a band of inputs when the grid is narrower than the mixer, and size changes
 * show or hide dB scales and the solo row by height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Framework.UI;
using static FrameWork.Data.AudioMixer.ui_configuration;

using System.Windows.Data;
using Components.UI.Config;
using Components.UI.Switcher;
using System.ComponentModel;
using Components.UI.Controls;
using Components.UI.VideoControls.PresetDock;

namespace Components.UI.AudioMixer
{
    public partial class AudioMixerPane : UserControl
    {
        /// <summary>
        /// Scroll position in scrollbar units, two units per input strip; every change goes through
        /// OnScrollPositionChanged.
        /// </summary>
        public static readonly DependencyProperty ScrollPositionProperty =
            DependencyProperty.Register("ScrollPosition", typeof(double), typeof(AudioMixerPane),
                new PropertyMetadata(0d, OnScrollPositionChanged));

        public double ScrollPosition
        {
            get { return (double)GetValue(ScrollPositionProperty); }
            set { SetValue(ScrollPositionProperty, value); }
        }

        /// <summary>
        /// Filled asynchronously by the Process methods, from both the scrollable and the static
        /// input panels; OnTick renders from these lists.
        /// </summary>
        private List<InputPane> _InputPanes = new List<InputPane>();
        private List<OutputPane> _OutputPanes = new List<OutputPane>();

        /// <summary>
        /// Despite the name, holds the width of the last processed channel container rather than an
        /// average; it is 0 until a Process callback has run.
        /// </summary>
        double AveragePaneWidth;
        /// <summary>
        /// Count of channel-type inputs seen in the latest refresh, across both input panels.
        /// </summary>
        int InternalInputCount;
        /// <summary>
        /// Estimated width of all strips, used by FilterInputsForWidth.
        /// </summary>
        int ActualMixerWidth;

        public AudioMixerPane()
        {
            this.DataContextChanged += OnDataContextChanged;
            InitializeComponent();
            // Subscribes so the scroll position is stored when the session is saved for exit;
            // OnLoaded reads it back.
            SessionHandler.GetSessionHandler().SaveForExit += OnTCHDExit;
        }

        private void OnTCHDExit(object sender, EventArgs e)
        {
            SessionHandler.GetSessionHandler().SetAttribute("MixerScrollPosition", ScrollPosition.ToString(), true);
        }

        private static void OnScrollPositionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AudioMixerPane pane = sender as AudioMixerPane;
            if (pane == null || e.NewValue is not double || e.OldValue is not double)
                return;

            // A jump larger than 1.9 is snapped to an even value, so it lands on a whole strip:
            // from 3 to 7.3 gives round(3.65) * 2 = 8. Smaller steps pass through unchanged.
            if (Math.Abs((double)e.OldValue - (double)e.NewValue) > 1.9)
                pane.UpdateScrollPosition(Math.Round((double)e.NewValue / 2) * 2);
            else
                pane.UpdateScrollPosition((double)e.NewValue);
        }

        private void UpdateScrollPosition(double position)
        {
            // ViewportWidth is NaN before layout, so no scrolling is attempted until a measure has
            // happened.
            if (AudioMixerInputsScrollViewer == null || double.IsNaN(AudioMixerInputsScrollViewer.ViewportWidth))
                return;

            // The viewport holds 16 strips, and position / 2 is a strip count. With a 1600 px
            // viewport and position 8, the offset is 100 * 4 = 400 px.
            double pwidth = AudioMixerInputsScrollViewer.ViewportWidth / 16;
            AudioMixerInputsScrollViewer.ScrollToHorizontalOffset(pwidth * (position / 2));
        }

        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            AudioMixer4 mixer = DataContext as AudioMixer4;
            if (mixer == null)
                return;

            if (mixer.AudioMixerConfig != null && mixer.AudioMixerConfig.ActivePreset != null)
            {
                int inputCount = mixer.AudioMixerConfig.ActivePreset.ScrollableInputs.Count;
                // The scrollbar appears only with more than 16 scrollable inputs; Hidden keeps its
                // layout space.
                AudioMixerScrollbar.Visibility = (inputCount > 16) ? Visibility.Visible : Visibility.Hidden;

                // Two units per input, with a viewport of 16 inputs (32 units). For example, 20
                // inputs give a maximum of 8.
                AudioMixerScrollbar.Maximum = (inputCount - 16) * 2;
                AudioMixerScrollbar.ViewportSize = 32;
            }
            MemPresetDock.Model = mixer.MemPresetDockModel;
        }

        void Window_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Makes this control the reference frame for touch manipulation.
            e.ManipulationContainer = this;
            e.Handled = true;
        }

        void Window_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Marks the delta handled so it stops here; no movement is applied.
            e.Handled = true;

        }

        void Window_InertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            e.Handled = true;
        }

        public void AudiomixerPaneMouseMove(object sender, MouseEventArgs e)
        {
            // Lets the dock animate only while the mouse is over its slideout; otherwise any
            // running dock animation is cleared.
            if (PresetDock_Slideout.IsMouseOver)
                MemPresetDock.OnPresetBinMouseMove(sender, e);
            else
                MemPresetDock.ClearDockAnim();
        }

        void OnLoaded(object sender, RoutedEventArgs args)
        {
            // The one-time setup runs on the first Loaded that has an AudioMixer4 context. If the
            // context is missing, the flag stays false, so a later Loaded tries again.
            if (!_IsLoaded)
            {
                if (!(DataContext is AudioMixer4))
                    return;

                _IsLoaded = true;

                _RenderTimer = new DispatcherTimer();
                // 33 ms is roughly 30 VU redraws per second.
                _RenderTimer.Interval = TimeSpan.FromMilliseconds(33);
                _RenderTimer.Tick += OnTick;
                _RenderTimer.Start();

                // Assigning Filter makes the view re-run FilterInputsForWidth over every item.
                CollectionViewSource.GetDefaultView(InputsPanel.Items).Filter = FilterInputsForWidth;

                string savedPanelPos = SessionHandler.GetSessionHandler().GetAttribute("MixerScrollPosition");
                if (!String.IsNullOrEmpty(savedPanelPos))
                {
                    double position = 0;
                    // A stored value that does not parse is ignored and the default of 0 stays.
                    if (double.TryParse(savedPanelPos, out position))
                    {
                        ScrollPosition = position;
                        // Scrolls directly as well, because setting an unchanged value raises no
                        // change callback.
                        UpdateScrollPosition(position);
                    }
                }

                RefreshPaneLists();
            }

            // Runs on every Loaded, not only the first, and subscribes to PropertyChanged for each
            // InputStream whose container has been generated.
            for (int i = 0; i < InputsPanel.Items.Count; i++)
            {
                if (InputsPanel.ItemContainerGenerator.ContainerFromIndex(i) is ContentPresenter)
                {
                    int index = i;

                    if (InputsPanel.Items.Count > index)
                    {
                        InputStream inputStream = InputsPanel.Items[index] as InputStream;
                        if (inputStream != null)
                            inputStream.PropertyChanged += InputStream_PropertyChanged;
                    }
                }
            }

            for (int i = 0; i < StaticInputsPanel.Items.Count; i++)
            {
                if (StaticInputsPanel.ItemContainerGenerator.ContainerFromIndex(i) is ContentPresenter)
                {
                    int index = i;

                    if (StaticInputsPanel.Items.Count > index)
                    {
                        InputStream inputStream = StaticInputsPanel.Items[index] as InputStream;
                        if (inputStream != null)
                            inputStream.PropertyChanged += InputStream_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the pane lists and InternalInputCount. Each generated container is processed
        /// now if it is loaded, otherwise once its Loaded event fires. Containers that are not yet
        /// generated are skipped.
        /// </summary>
        private void RefreshPaneLists()
        {
            if (_IsLoaded)
            {
                // Cleared synchronously, while refilling happens later on the dispatcher, so the
                // lists stay empty until the queued callbacks run.
                _InputPanes.Clear();
                _OutputPanes.Clear();

                InternalInputCount = 0;

                for (int i = 0; i < InputsPanel.Items.Count; i++)
                {
                    ContentPresenter coPresenter =
                        InputsPanel.ItemContainerGenerator.ContainerFromIndex(i) as ContentPresenter;
                    if (coPresenter != null)
                    {
                        // A for loop shares one variable across iterations, so the lambda needs
                        // its own copy to see this iteration's value.
                        int index = i;

                        if (coPresenter.IsLoaded)
                        {
                            ProcessInputContentPresenter(index);
                        }
                        else
                        {
                            // Declared before assignment so the lambda can refer to itself and
                            // unsubscribe after its first run.
                            RoutedEventHandler coPresenter_Loaded = null;
                            coPresenter_Loaded = (sender, e) =>
                            {
                                ContentPresenter senderPresenter = sender as ContentPresenter;
                                if (senderPresenter == null)
                                    return;

                                ProcessInputContentPresenter(index);
                                senderPresenter.Loaded -= coPresenter_Loaded;
                                _PendingLoadedHandlers.Remove(senderPresenter);
                            };
                            // Replaces any handler still pending from an earlier refresh, so one
                            // Loaded processes the container only once.
                            AttachPendingLoaded(coPresenter, coPresenter_Loaded);
                        }
                    }
                }

                // The Process callbacks are queued, so this uses the width recorded by callbacks
                // that ran earlier; on the first refresh it is 0. The cast truncates before
                // multiplying: 80.6 with 20 inputs and 4 outputs gives 80 * 23 = 1840.
                ActualMixerWidth = (int)AveragePaneWidth * (InputsPanel.Items.Count + OutputsPanel.Items.Count - 1);

                for (int i = 0; i < StaticInputsPanel.Items.Count; i++)
                {
                    ContentPresenter coPresenter =
                        StaticInputsPanel.ItemContainerGenerator.ContainerFromIndex(i) as ContentPresenter;
                    if (coPresenter != null)
                    {
                        int index = i;

                        if (coPresenter.IsLoaded)
                        {
                            ProcessStaticInputContentPresenter(index);
                        }
                        else
                        {
                            RoutedEventHandler coPresenter_Loaded = null;
                            coPresenter_Loaded = (sender, e) =>
                            {
                                ContentPresenter senderPresenter = sender as ContentPresenter;
                                if (senderPresenter == null)
                                    return;

                                ProcessStaticInputContentPresenter(index);
                                senderPresenter.Loaded -= coPresenter_Loaded;
                                _PendingLoadedHandlers.Remove(senderPresenter);
                            };
                            AttachPendingLoaded(coPresenter, coPresenter_Loaded);
                        }
                    }
                }
                for (int i = 0; i < OutputsPanel.Items.Count; i++)
                {
                    ContentPresenter coPresenter =
                        OutputsPanel.ItemContainerGenerator.ContainerFromIndex(i) as ContentPresenter;
                    if (coPresenter != null)
                    {
                        int index = i;

                        if (coPresenter.IsLoaded)
                        {
                            ProcessOutputContentPresenter(index);
                        }
                        else
                        {
                            RoutedEventHandler coPresenter_Loaded = null;
                            coPresenter_Loaded = (sender, e) =>
                            {
                                ContentPresenter senderPresenter = sender as ContentPresenter;
                                if (senderPresenter == null)
                                    return;

                                ProcessOutputContentPresenter(index);
                                senderPresenter.Loaded -= coPresenter_Loaded;
                                _PendingLoadedHandlers.Remove(senderPresenter);
                            };
                            AttachPendingLoaded(coPresenter, coPresenter_Loaded);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Queued on the dispatcher so the container's visual tree exists. It looks the container
        /// up again by index when the callback runs.
        /// </summary>
        protected void ProcessInputContentPresenter(int index)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ContentPresenter coPresenter =
                        InputsPanel.ItemContainerGenerator.ContainerFromIndex(index) as ContentPresenter;
                IEnumerable<InputPane> children = coPresenter.FindVisualChildren<InputPane>();
                if (children.Count() > 0)
                {
                    _InputPanes.Add(children.First());
                }

                if (InputsPanel.Items.Count > index)
                {
                    InputStream inputStream = InputsPanel.Items[index] as InputStream;
                    // Only channel-type inputs are counted and named and set the recorded width;
                    // other input types contribute only their pane.
                    if (inputStream != null && inputStream.InputType == FrameWork.Data.AudioMixer.ui_configuration.Types.input_type.channel)
                    {
                        InternalInputCount++;
                        AveragePaneWidth = coPresenter.ActualWidth;
                        SetAudioSliderName(inputStream);
                    }
                }
            }));
        }
        /// <summary>
        /// Same as ProcessInputContentPresenter for the static panel, sharing _InputPanes,
        /// InternalInputCount and AveragePaneWidth with it.
        /// </summary>
        protected void ProcessStaticInputContentPresenter(int index)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ContentPresenter coPresenter =
                        StaticInputsPanel.ItemContainerGenerator.ContainerFromIndex(index) as ContentPresenter;
                IEnumerable<InputPane> children = coPresenter.FindVisualChildren<InputPane>();
                if (children.Count() > 0)
                {
                    _InputPanes.Add(children.First());
                }

                if (StaticInputsPanel.Items.Count > index)
                {
                    InputStream inputStream = StaticInputsPanel.Items[index] as InputStream;
                    if (inputStream != null && inputStream.InputType == FrameWork.Data.AudioMixer.ui_configuration.Types.input_type.channel)
                    {
                        InternalInputCount++;
                        AveragePaneWidth = coPresenter.ActualWidth;
                        SetAudioSliderName(inputStream);
                    }
                }
            }));
        }

        /// <summary>
        /// When the stream follows the video source and uses the video name, shows the matching
        /// column's long name greyed out. Without a column for the stream's Id, nothing changes.
        /// </summary>
        private void SetAudioSliderName(InputStream inputStream)
        {
            if (inputStream.ConfigExternalInputSourceController != null &&
                inputStream.ConfigExternalInputSourceController.SelectedSourceDisplayName == "Follow Video Source" && inputStream.UseVideoName)
            {
                Column col = ColumnList.GetColumnList().GetColumnById(inputStream.Id);
                if (col != null)
                {
                    inputStream.DisplayName = col.CustomLongName;
                    inputStream.DisplayNameGreyed = true;
                }
            }
        }

        private void InputStream_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InputStream inputStream = sender as InputStream;
            // Only UseVideoName matters here. The handler then removes itself, so later changes go
            // unseen until OnLoaded subscribes again.
            if (inputStream != null && e.PropertyName.Equals("UseVideoName"))
            {
                NetUtilities.BeginInvokeIfNecessary(() =>
                {
                    SetAudioSliderName(inputStream);
                });
                inputStream.PropertyChanged -= InputStream_PropertyChanged;
            }
        }

        /// <summary>
        /// Two nested dispatcher passes: the container is fetched in the first, and its OutputPane
        /// is searched for in the second. Outputs never affect InternalInputCount or the recorded
        /// width.
        /// </summary>
        protected void ProcessOutputContentPresenter(int index)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ContentPresenter coPresenter =
                        OutputsPanel.ItemContainerGenerator.ContainerFromIndex(index) as ContentPresenter;
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    IEnumerable<OutputPane> children = coPresenter.FindVisualChildren<OutputPane>();
                    if (children.Count() > 0)
                    {
                        _OutputPanes.Add(children.First());
                    }
                }));
            }));
        }

        protected void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Re-assigning the filter makes the view filter its items again against the new width.
            if (e.WidthChanged)
                CollectionViewSource.GetDefaultView(InputsPanel.Items).Filter = FilterInputsForWidth;

            RefreshPaneLists();

            if (_InputPanes.Count > 0 && _InputPanes[0].ActualHeight > 0)
            {
                // A fader under 150 px hides the dB grid; otherwise the grid and all markings are
                // shown.
                if (_InputPanes[0].FaderActualHeight < 150)
                {
                    dB_grid.Visibility = Visibility.Hidden;
                }
                else
                {
                    dB_grid.Visibility = Visibility.Visible;
                    dB_All_Markings.Visibility = Visibility.Visible;
                }
                if (_InputPanes[0].ActualHeight < 200)
                {
                    // Panes under 200 px tall collapse the solo row to zero; taller ones get 36
                    // px.
                    SoloRow.Height = new GridLength(0);
                }
                else
                {
                    SoloRow.Height = new GridLength(36);
                }
            }
            if (ActualHeight < 260)
            {
                dB_grid_Fader.Visibility = Visibility.Hidden;
            }
            else
            {
                dB_grid_Fader.Visibility = Visibility.Visible;
            }
            // This check runs last, so its result is what stays for both elements. At a height of
            // 250 the step above hides dB_grid_Fader and this one shows it again.
            if (ActualHeight < 235)
            {
                dB_grid_Fader.Visibility = Visibility.Hidden;
                dB_All_Markings.Visibility = Visibility.Hidden;
            }
            else
            {
                dB_grid_Fader.Visibility = Visibility.Visible;
                dB_All_Markings.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// When the grid is narrower than the estimated mixer width, hides a run of inputs sized to
        /// the overflow; otherwise it keeps everything.
        /// </summary>
        bool FilterInputsForWidth(object obj)
        {
            double paneWidth = AudioPaneTotalGrid.ActualWidth;

            if (paneWidth < ActualMixerWidth)
            {
                InputStream inputStream = obj as InputStream;
                // While overflowing, any item that is not an InputStream is hidden.
                if (inputStream == null)
                    return false;

                int pixelOverflow = ActualMixerWidth - (int)AudioPaneTotalGrid.ActualWidth;

                // Example: mixer width 1840 and grid 1600 give an overflow of 240. At 80 px per
                // strip that is 3 strips, so with 20 channels paneStart = 20 - 1 - 3 = 16.
                int paneStart = InternalInputCount - 1 - (int)(pixelOverflow / AveragePaneWidth);
                int staticPanes = _InputPanes.Count - InternalInputCount;
                // Continuing the example, 22 panes with 20 channels leave 2 static panes, so
                // indexes 16 to 19 are hidden.
                if (inputStream.Index >= paneStart && inputStream.Index < _InputPanes.Count - staticPanes)
                    return false;
            }
            return true;
        }

        void OnTick(object sender, EventArgs e)
        {
            // Stopped while rendering and restarted afterwards, so a slow render delays the next
            // tick instead of letting ticks queue up.
            _RenderTimer.Stop();

            foreach (InputPane pane in _InputPanes)
            {
                pane.RenderVus();
            }

            foreach (OutputPane pane in _OutputPanes)
            {
                pane.RenderVus();
            }

            _RenderTimer.Start();
        }

        void OnAudioConfigRequestClose(object sender, EventArgs e)
        {
            TheConfigPopup.IsOpen = false;
        }

        void OnOutputAudioConfigRequestClose(object sender, EventArgs e)
        {
            TheOutputConfigPopup.IsOpen = false;
        }

        void OnPopupClosing(object sender, EventArgs args)
        {
            // Returns focus to the main window when a popup closes; the null checks cover no
            // application or no main window.
            Application.Current?.MainWindow?.Activate();
        }

        /// <summary>
        /// Keeps at most one pending Loaded handler per presenter, detaching the earlier one before
        /// attaching the new one.
        /// </summary>
        private void AttachPendingLoaded(ContentPresenter presenter, RoutedEventHandler handler)
        {
            RoutedEventHandler previous;
            if (_PendingLoadedHandlers.TryGetValue(presenter, out previous))
                presenter.Loaded -= previous;
            _PendingLoadedHandlers[presenter] = handler;
            presenter.Loaded += handler;
        }

        /// <summary>
        /// Entries are removed by the handlers themselves when they run.
        /// </summary>
        private Dictionary<ContentPresenter, RoutedEventHandler> _PendingLoadedHandlers = new Dictionary<ContentPresenter, RoutedEventHandler>();
        private bool _IsLoaded;
        private DispatcherTimer _RenderTimer;
    }
}

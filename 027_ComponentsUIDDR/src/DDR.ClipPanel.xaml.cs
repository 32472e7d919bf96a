/*
 * Connects a DDR control to its model and supplies the helper types its clip list uses.
 * AttachModel subscribes to the model's off-main request, then on the UI thread copies the
 * control's settings into the model, hooks the model's events, links the matching switcher
 * column's simulated input and applies per-DDR delays saved in the session. SurfaceDisplay holds
 * bit flags for the surface displays. ClipPanel exposes per-clip drag, bumper and thumbnail state,
 * MyListView marks when a selection is made in code, and ThumbnailConverter picks an image for a
 * clip when it has none of its own.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Components.UI.Config;
using Components.UI.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Components.UI.DDR.Models;
using Components.UI.VideoControls.PresetDock;
using FrameWork.Win32Utilities;
using Framework.UI;
using System.Windows.Automation;
using System.Linq;
using Components.UI.Macros;
using Ionic.Zip;
using Components.UI.FileBrowsers;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces;
using Components.UI.VideoControls;
using Components.UI.DDR.Interfaces;

namespace Components.UI.DDR
{
    #region DDR Class
    public partial class DDR : UserControl, IHasDeck, I_TabWithPresets, INotifyPropertyChanged, IDDRSwitchedOnOffMain
    {
        #region Model attachment
        /// <summary>
        /// value is this DDR's index; it becomes Model.DDRIndex and picks which SystemDDR switcher
        /// column feeds simulated input to this control.
        /// </summary>
        private void AttachModel(int value, Components.UI.DDR.Models.DDRModel ddrModel)
        {
            // This handler is added before, and outside, the UI-thread block below. It acts only
            // while a preset is playing and either that preset has a nonzero AutoPlaySwitcherIndex
            // or the model is on output. The second argument is true only for a nonzero index:
            // index 0 while on output calls DDRSwitchedOffMain(false, false).
            ddrModel.DDRSwitchedOffMainRequested += (c, d) =>
                NetUtilities.InvokeIfNecessary(() =>
                {
                    if (ddrModel.PlayingPreset != null)
                    {
                        if (ddrModel.PlayingPreset.AutoPlaySwitcherIndex != 0 || ddrModel.IsCurrentlyOnOutput)
                        {
                            DDRSwitchedOffMain(false, ddrModel.PlayingPreset.AutoPlaySwitcherIndex != 0);
                        }
                    }
                }
            );

            NetUtilities.InvokeIfNecessary(() =>
            {
                // Model is assigned first because every following step reads or subscribes through
                // it.
                Model = ddrModel;
                Model.UpdateContentTypes(this.ContentTypes);
                Model.Name = Name;
                Model.SkipTransitionEnabled = SkipTransitionEnabled;
                Model.DDRIndex = value;
                // The shortcut prefix is overwritten only when the control has a non-empty one;
                // otherwise the model keeps whatever prefix it already had.
                if (!string.IsNullOrEmpty(ShortcutsPrefix))
                {
                    Model.ShortcutPrefix = ShortcutsPrefix;
                }
                Model.ThumbnailChanged += ClipThumbnailChanged;
                Model.PlayinPresetChanged += DDRModel_PlayingPresetChanged;
                Model.PlayingClipChanging += DDRModel_PlayingClipChanging;
                Model.ClipsAddStarted += DDRModel_ClipsAddStarted;
                Model.ClipsAdded += DDRModel_ClipsAdded;

                // Called once by hand with null args so the control reflects a preset that was
                // already playing before PlayinPresetChanged was hooked.
                DDRModel_PlayingPresetChanged(Model, null);
                // Columns are sorted by ColumnIndex so DDRIndex maps by position: DDRIndex 1 takes
                // the column with the second-lowest ColumnIndex, whatever the raw indexes are.
                var sim = Switcher.ColumnList.GetColumnList(Components.UI.Switcher.Interfaces.Constants.ColumnType.SystemDDR).OrderBy(x => x.ColumnIndex).ToList();

                // When DDRIndex is past the end of the column list, no simulated-input handler is
                // attached.
                if (sim != null && Model.DDRIndex < sim.Count)
                {
                    var column = sim[Model.DDRIndex];
                    if (column != null)
                    {
                        column.SimInpData.Twin.SimulatedInputDataChanged += DDRIncSimInpDataChanged;
                    }
                }

                ddrModel.MainDDR = this;
                Model.DefaultStillDuration = DefaultStillDuration;
                double videoDelay;
                // Delays come from session attributes keyed by the lower-cased name; a control
                // named DDR1 reads ddr1_video_delay. A missing or unparseable attribute leaves the
                // model's existing delay as it is.
                if (double.TryParse(SessionHandler.GetSessionHandler().GetAttribute(Name.ToLower() + "_video_delay"), out videoDelay))
                {
                    Model.VideoDelay = videoDelay;
                }
                double audioDelay;
                if (double.TryParse(SessionHandler.GetSessionHandler().GetAttribute(Name.ToLower() + "_audio_delay"), out audioDelay))
                {
                    Model.AudioDelay = audioDelay;
                }

                // Model was set above, so the first field is always the model's name; the last two
                // fields are empty.
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("{0}:{1}:{2}:{3}",
                    Model != null ? Model.Name : "DDR(ModelNotReady)", "Model.Set", String.Empty, String.Empty),
                    "DDR.Surface.Lcd");

                SetGeminiFlags();
                // Only the DDR whose name matches the selected FlexDual DDR resets the FlexDual
                // media info, adds the FlexDual bit to its surface flags and starts the display
                // timer.
                if (FlexDualConnected)
                {
                    if (ControlsHelper.FastEquals(Model.Name, _flexDualSelectedDDR, true))
                    {
                        ResetFlexDualMediaInfo();
                        SurfacePlayaFlag |= SurfaceDisplay.FlexDualMediaDisplay;
                        StartGeminiFlexDisplayTimer();
                    }
                }
            });
        }
        #endregion Model attachment

        /// <summary>
        /// Values combine bitwise, as in the |= above. Terminal is -1, so every bit is set and a
        /// mask test against any other flag matches it.
        /// </summary>
        [Flags]
        private enum SurfaceDisplay
        {
            Terminal = -1, // before the control has set its surface displays
            None = 0,
            GeminiMediaDisplay1 = 1,
            GeminiMediaDisplay2 = 2,
            FlexDualMediaDisplay = 4,
        }
    }
    #endregion DDR Class

    #region class ClipPanel
    /// <summary>
    /// Grid hosting one clip; its data context is expected to be a ClipModel, which Clip exposes.
    /// </summary>
    public class ClipPanel : Grid
    {
        #region Dependency Properties
        #region Dependency DDR
        static readonly DependencyProperty DDRProperty =
          DependencyProperty.Register(
            "DDR",
              typeof(DDR), typeof(ClipPanel));
        #endregion Dependency DDR
        #region Dependency Property IsDragging
        static readonly DependencyProperty IsDraggingProperty =
           DependencyProperty.Register(
             "IsDragging",
               typeof(bool), typeof(ClipPanel));
        #endregion Dependency Property IsDragging
        #region Dependency Property LeftBumper
        static readonly DependencyProperty LeftBumperProperty =
          DependencyProperty.Register(
            "LeftBumper",
              typeof(bool), typeof(ClipPanel));
        #endregion Dependency Property LeftBumper
        #region Dependency Property RightBumper
        static readonly DependencyProperty RightBumperProperty =
          DependencyProperty.Register(
            "RightBumper",
              typeof(bool), typeof(ClipPanel));
        #endregion Dependency Property RightBumper
        #region Dependency Property Thumbnail
        /// <summary>
        /// Raised both when HasThumbnail actually changes and whenever the Thumbnail dependency
        /// property changes.
        /// </summary>
        public event EventHandler ThumbnailChanged;

        /// <summary>
        /// Plain field rather than a dependency property; only the HasThumbnail setter writes it.
        /// </summary>
        private bool _hasThumbnail;
        static readonly DependencyProperty ThumbnailProperty =
          DependencyProperty.Register(
            "Thumbnail",
              typeof(ImageSource), typeof(ClipPanel), new PropertyMetadata(DP_ThumbnailChanged));
        #endregion Dependency Property Thumbnail
        #endregion Dependency Properties

        #region Public Dependency Properties Accessors
        public DDR DDR
        {
            get { return (DDR)GetValue(DDRProperty); }
            set { SetValue(DDRProperty, value); }
        }
        public bool IsDragging
        {
            get { return (bool)GetValue(IsDraggingProperty); }
            set { SetValue(IsDraggingProperty, value); }
        }
        public bool LeftBumber
        {
            get { return (bool)GetValue(LeftBumperProperty); }
            set { SetValue(LeftBumperProperty, value); }
        }
        public bool RightBumper
        {
            get { return (bool)GetValue(RightBumperProperty); }
            set { SetValue(RightBumperProperty, value); }
        }
        public bool HasThumbnail
        {
            get { return _hasThumbnail; }
            set
            {
                // Setting the same value again raises no event.
                if (_hasThumbnail == value)
                    return;

                _hasThumbnail = value;

                if (ThumbnailChanged != null)
                    ThumbnailChanged(this, null);
            }
        }
        public ImageSource Thumbnail
        {
            get { return (ImageSource)GetValue(ThumbnailProperty); }
            set { SetValue(ThumbnailProperty, value); }
        }
        #endregion Public Dependency Properties Accessors

        private void OnThumbnailChanged()
        {
            if (ThumbnailChanged != null)
                ThumbnailChanged(this, new EventArgs());
        }

        /// <summary>
        /// Static property-changed callback that forwards to the instance so the instance event
        /// fires.
        /// </summary>
        static void DP_ThumbnailChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ClipPanel)
                (d as ClipPanel).OnThumbnailChanged();
        }

        /// <summary>
        /// After initialization the speaker icon is moved out of its Grid parent into the
        /// transition preset's Icon. WPF lets an element have only one logical parent, so it must
        /// be removed before being reassigned. If either named element is not found, nothing moves.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            var speakerIcon = FindName("SpeakerIcon_Grid") as FrameworkElement;
            var transitionPreset = FindName("TransitionPreset") as Onyx_TransitionPreset;

            if (speakerIcon == null || transitionPreset == null)
                return;

            if (speakerIcon.Parent is Grid)
                (speakerIcon.Parent as Grid).Children.Remove(speakerIcon);

            transitionPreset.Icon= speakerIcon;
        }
        /// <summary>
        /// Null whenever the data context is not a ClipModel.
        /// </summary>
        public Components.UI.DDR.Models.ClipModel Clip { get { return DataContext as Components.UI.DDR.Models.ClipModel; } }

    }  // class ClipPanel
    #endregion class ClipPanel

    #region class MyListView
    public class MyListView : ListView, IMyListView
    {
        // use to prevent selection events when simulating input
        public bool IsWithinSelection { get; private set; }
        /// <summary>
        /// The flag is set around the call and cleared in finally, so it goes back to false even if
        /// selection throws; handlers can read it to tell selection made in code from user
        /// selection.
        /// </summary>
        public void SelectItems(System.Collections.IEnumerable items)
        {
            IsWithinSelection = true;
            try
            {
                SetSelectedItems(items);
            }
            finally
            {
                IsWithinSelection = false;
            }
        }
        /// <summary>
        /// Hides rather than overrides the base method, so a call made through a ListView reference
        /// skips the flag.
        /// </summary>
        public new void SelectAll()
        {
            IsWithinSelection = true;
            try
            {
                base.SelectAll();
            }
            finally
            {
                IsWithinSelection = false;
            }
        }
        public new void UnselectAll()
        {
            IsWithinSelection = true;
            try
            {
                base.UnselectAll();
            }
            finally
            {
                IsWithinSelection = false;
            }
        }
    }
    #endregion
    #region class ThumbnailConverter

    public class ThumbnailConverter : System.Windows.Data.IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// values[0] must be the ClipModel and values[1] the clip's own image. Order of preference:
        /// a non-null image, then a built-in image for the clip's type, then one chosen from the
        /// owning DDR's content types, and finally the video image.
        /// </summary>
        public object Convert(object[] values, System.Type targetType,
                                object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 1 || !(values[0] is ClipModel))
                return null;
            var clip = values[0] as ClipModel;
            var imageSource = values[1] as ImageSource;
            if (imageSource != null)
                return imageSource;
            // An exception inside this block, such as a clip with no preset or DDR, makes the
            // converter return null rather than fail the binding.
            try
            {
                switch (clip.Type)
                {
                    case DirectoryProperties.ShortcutType.Audio:
                        {
                            return ThumbnailGenerator.AudioThumbnail;
                        }
                    case DirectoryProperties.ShortcutType.Still:
                    case DirectoryProperties.ShortcutType.Still2:
                        {
                            return ThumbnailGenerator.StillThumbnail;
                        }
                    case DirectoryProperties.ShortcutType.Video:
                        {
                            return ThumbnailGenerator.VideoThumbnail;
                        }
                    case DirectoryProperties.ShortcutType.Fade:
                        {
                            return Onyx_Preset.FadeThumbnailSource;
                        }
                }
                // Reached only for clip types not matched above; a clip of such a type on a DDR
                // whose ContentTypes is exactly Audio gets the audio thumbnail.
                if (clip.Preset.DDR.ContentTypes == DirectoryProperties.ShortcutType.Audio)
                    return ThumbnailGenerator.AudioThumbnail;
                if (clip.Preset.DDR.ContentTypes == DirectoryProperties.ShortcutType.Still ||
                    clip.Preset.DDR.ContentTypes == DirectoryProperties.ShortcutType.Still2)
                    return ThumbnailGenerator.StillThumbnail;
                return ThumbnailGenerator.VideoThumbnail;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// The binding is one-way; converting back is not supported.
        /// </summary>
        public object[] ConvertBack(object value, System.Type[] targetTypes,
                                        object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }

        #endregion
    }

    #endregion class ThumbnailConverter
}

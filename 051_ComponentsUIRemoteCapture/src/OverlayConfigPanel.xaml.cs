/*
 * A WPF user control that configures one overlay input in a popup. When its data context becomes
 * an OverlayConfigViewModel, it binds the live matte control, the crop control and the Player
 * dependency property to the settings stored for that switcher input. Browsing for media runs a
 * MediaBrowser limited to one clip, still or audio file. The chosen file is appended to the
 * input's external source list, made current, and the oldest media entry is trimmed. Other
 * handlers close the enclosing popup, refresh the source list when the sources menu opens, and
 * restore crop defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Components.UI.Controls;
using Framework.UI.Video;
using Framework.UI.Video.Playback;
using Components.UI.Ext;
using Components.UI.Ext.Controls;
using Components.UI.VideoControls;

namespace Components.UI.RemoteCapture
{
  // -------------------------------------------------------------------------
  /// <summary>
  ///  Interaction logic for OverlayConfigPanel. Popup windoe view for Overlay W/P/DSK
  ///  configuration.
  /// </summary>
  // -------------------------------------------------------------------------
  public partial class OverlayConfigPanel : UserControl
  {
    // static constructor, register property metadata
    static OverlayConfigPanel()
    {
      // The default value is null, so Player reads as null until the data context handler sets it.
      PropertyMetadata propertyMetadata = new UIPropertyMetadata(null);
      PlayerProperty = DependencyProperty.Register("Player", typeof(Player), typeof(OverlayConfigPanel), propertyMetadata);
    }

    // ------------------------------ protected Members -----------------------------
    protected RemoteCaptureApp m_App;
    /// <summary>
    /// Non-null only while a browse is in progress; it blocks a second browse until Show returns,
    /// and it is reset to null afterwards.
    /// </summary>
    protected MediaBrowser m_MediaBrowser;

    //------------------------------------------------------------------------
    /// <summary>
    /// Class constructor
    /// </summary>
    //------------------------------------------------------------------------
    public OverlayConfigPanel()
    {
      // In the designer the application object and the event wiring are skipped, so m_App stays
      // null.
      if (DesignerProperties.GetIsInDesignMode(this))
      {
        return;
      }

      // This is null when the running application is not a RemoteCaptureApp, and the later
      // handlers dereference it.
      m_App = Application.Current as RemoteCaptureApp;

      InitializeComponent();
      // Each time the data context changes, the handler rebinds the matte, crop and player for the
      // new input.
      DataContextChanged += OverlayConfigPanel_DataContextChanged;
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Returns the application object
    /// </summary>
    //------------------------------------------------------------------------
    public RemoteCaptureApp theApp { get { return m_App; } }

    //------------------------------------------------------------------------
    /// <summary>
    /// Accessor for the wrapping popup
    /// </summary>
    //------------------------------------------------------------------------
    public Popup OverlayConfigPopup { get { return OverlayConfig_Popup; } }

    //------------------------------------------------------------------------
    // Player accessors
    //------------------------------------------------------------------------
    // Describes the player associated with the property
    static public readonly DependencyProperty PlayerProperty;

    public Framework.UI.Video.Playback.Player Player
    {
      get { return (Framework.UI.Video.Playback.Player)GetValue(PlayerProperty); }
      set { SetValue(PlayerProperty, value); }
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Responds to the click of the Close button.
    /// </summary>
    /// 
    /// <param name="sender"> Object sending the event.</param>
    /// 
    /// <param name="e"> Event arguments.</param>
    //------------------------------------------------------------------------
    private void OnClosePopupClicked(object sender, RoutedEventArgs e)
    {
      DependencyObject obj = sender as DependencyObject;
      if (obj != null)
      {
        // The helper walks up from the clicked element to the popup that contains it.
        UiUtils.CloseParentPopup(obj);
      }
    }

    private void OnSourcesDropDownOpened(object sender, EventArgs e)
    {
      ExtSourcesMenu menu = sender as ExtSourcesMenu;
      if (menu == null) return;

      ExternalInputSourceController controller = menu.DataContext as ExternalInputSourceController;
      if (controller == null) return;

      // Refreshing just before the list opens makes it show the current sources.
      controller.RefreshSourceList(RefreshReqComingFrom.PALETTE);
    }

    private void OnBrowseMediaClicked(object sender, ComboActionEventArgs e)
    {
      // Only the Browse action is handled here; other combo actions are ignored.
      if (e.Action != ComboAction.Browse) return;

      ExtSourcesMenu source = sender as ExtSourcesMenu;
      if (source == null) return;

      ExternalInputSourceController switcherIn = source.DataContext as ExternalInputSourceController;
      if (switcherIn == null) return;

      // A second Browse click while Show has the browser open returns without opening another
      // browser.
      if (m_MediaBrowser != null)
      {
        return;
      }

      m_MediaBrowser = new MediaBrowser(m_App.Window);
      // Selection is limited to one file, so only SelectedClips[0] is used below.
      m_MediaBrowser.AllowMultiple = false;
      m_MediaBrowser.Clips = true;
      m_MediaBrowser.Stills = true;
      m_MediaBrowser.Audio = true;
      if (m_MediaBrowser.Show())
      {
        // make sure a file is selected
        if (m_MediaBrowser.SelectedClips.Count > 0)
        {
          // The item is cast with as, so file is null if the browser returned something other than
          // a string.
          string file = m_MediaBrowser.SelectedClips[0] as string;
          // With no source list m_MediaBrowser is cleared and nothing is added.
          if (switcherIn.ExtInputVM.ExtInSourceList == null)
          {
            m_MediaBrowser = null;
            return;
          }
          Player player = m_App.PlaybackSettings.Players[switcherIn.SwitcherIn];
          switcherIn.ExtInputVM.ExtInSourceList.Add(new MediaFileModel(file));
          // The new entry is made current only if it is still the last item; after that the list
          // is trimmed.
          if (switcherIn.ExtInputVM.ExtInSourceList.Last() is MediaFileModel)
          {
            switcherIn.CurrentExternalSource = switcherIn.ExtInputVM.ExtInSourceList.Last();
            RemoveMediaFileIfNecessary(switcherIn.ExtInputVM.ExtInSourceList);
          }
        }
      }
      // The field is cleared on every path that reaches this line, so the next Browse can open a
      // new browser.
      m_MediaBrowser = null;
    }

    // -------------------------------------------------------------------------------------------------
    // Removes the oldest media file once more than four media files are listed
    // -------------------------------------------------------------------------------------------------
    protected void RemoveMediaFileIfNecessary(ThreadSafeObservableCollection<ExternalSourceModel> extSources)
    {
      // This is a snapshot of the media entries in list order, without null or follow entries;
      // index 0 is treated as the oldest.
      List<ExternalSourceModel> mediaFiles = extSources.Where(x => x != null && x.InputSourceType == InputSourceType.Media && !x.IsFollow).ToList();
      for (int i = 0; i < extSources.Count; i++)
      {
        // Only entries whose exact type is MediaFileModel are candidates for removal.
        if (extSources[i].GetType() != typeof(MediaFileModel)) continue;
        // For example, with five media entries the count is 5, so the loop continues; with four
        // entries it stops and removes nothing.
        if (mediaFiles.Count <= 4) break;
        MediaFileModel source = extSources[i] as MediaFileModel;
        // Matching is by Name, so the first MediaFileModel with the oldest entry's name is
        // removed. At most one entry is removed per call.
        if (mediaFiles[0] as MediaFileModel != null && (mediaFiles[0] as MediaFileModel).Name == source.Name)
        {
          extSources.RemoveAt(i);
          return;
        }
      }
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Handles the Loaded event
    /// </summary>
    //------------------------------------------------------------------------
    private void OnLoaded(object sender, RoutedEventArgs e)
    {

    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Restores the crop defaults
    /// </summary>
    /// 
    /// <param name="sender"> Object sending the event.</param>
    /// 
    /// <param name="e"> Event arguments.</param>
    //------------------------------------------------------------------------
    private void RestoreCropDefaults(object sender, RoutedEventArgs e)
    {
      // Nothing happens if the data context handler has not yet bound a crop.
      if (TheCropControl.Crop != null)
      {
        TheCropControl.Crop.RestoreDefaults(false);
      }
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Handles the DataContextChanged event
    /// </summary>
    //------------------------------------------------------------------------
    private void OverlayConfigPanel_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      OverlayConfigViewModel overlayConfig = DataContext as OverlayConfigViewModel;

      // A data context of any other type leaves the previous bindings in place.
      if (overlayConfig != null)
      {
        // The same key indexes both the physical inputs and the players, so the matte, crop and
        // player all belong to one switcher input.
        int key = overlayConfig.OverlayVideoSourceController.SwitcherIn;

        TheLivematteControl.LiveMatte = m_App.SwitcherInputSettings.PhysicalInputs[key].Matte;
        TheCropControl.Crop = m_App.SwitcherInputSettings.PhysicalInputs[key].Crop;
        this.Player = m_App.PlaybackSettings.Players[key];
      }
    }
  }
}

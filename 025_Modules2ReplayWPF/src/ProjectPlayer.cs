using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Components.UI.Controls;
using Framework.UI;

namespace Modules2.Replay.WPF
{
  /**
   * A ProjectPlayer collects together a list of ItemPlayer objects.
   * ProjectPlayer is the most basic type of ProjectPlayer which has only
   * ClipPlayer and PlayListItemPlayer instances in its list.
   */
  public class ProjectPlayer : List<ItemPlayer>
  {
    /// <summary>
    /// Kept separately from the item player counter, so project IDs and item IDs may coincide.
    /// </summary>
    private static int ms_id = 1;

    public delegate void Delegate_ItemsAdded(List<ItemPlayer> items);
    public delegate void Delegate_ItemRemoved(int idx, int count);
    public delegate void Delegate_ItemMoved(int item_id, int from_idx, int to_idx);

    private int m_id;
    protected ItemPlayer m_current_item;

    // since a Clip will "close" on its current camera, we must keep track
    // here rather than checking the CurrentItem.
    private int m_current_item_camera;

    public Delegate_ItemsAdded m_items_added_cb;

    public Delegate_ItemRemoved m_item_removed_cb;

    public Delegate_ItemMoved m_item_moved_cb;

    private string m_current_item_hud_label = "";

    /**
     * Constructor.
     */
    public ProjectPlayer()
    {
      // StartItemTimecode starts at Double.MinValue, which appears to mean no start time has been
      // set.
      m_id = ms_id++;
      StartItemID = 0;
      StartItemTimecode = Double.MinValue;
    } // ProjectPlayer() ...

    /// <summary>
    /// Detaches every item player and takes the current item off the given output. The current item
    /// is not cleared here.
    /// </summary>
    public virtual void Detach(int output)
    {
      m_items_added_cb = null;
      m_item_removed_cb = null;
      m_item_moved_cb = null;

      for (int i = 0; i < Count; i++)
      {
        this[i].Detach();
      }

      if (m_current_item != null)
      {
        m_current_item.OffOutput(output);
      }
    }


    /**
     * Get the ID of this graph node.
     * @return ID for this node in the graph.
     */
    public int ID
    {
      get
      {
        return m_id;
      } // ID ...
    } // ID ...

    public int CurrentCamera
    {
      get
      {
        return m_current_item_camera;
      } // CurrentCamera ...
    } // CurrentCamera ...

    public int StartItemID { get; set; }

    public double StartItemTimecode { get; set; }

    /**
     * Sum of the durations of all items in the list.
     * @return total duration
     */
    public virtual double GetDuration()
    {
      double duration = 0.0;
      foreach (ItemPlayer p in this)
      {
        duration += p.GetDuration();
      }
      return duration;
    } // GetDuration() ...

    /// <summary>
    /// Get the music track associated with the list of items that this 
    /// item player targets.
    /// </summary>
    /// <returns>null when there is no music track.</returns>
    public virtual MusicTrackModel GetMusicTrack()
    {
      return null;
    } // GetMusicTrack() ...

    /// <summary>
    /// The camera is recorded before the item check. If the same item is already current, it is
    /// only refreshed when the camera changed; otherwise the old item leaves the output before the
    /// new one is looked up by ID.
    /// </summary>
    public void SetCurrentItem(int item_id, int camera, int output, bool b_media_missing)
    {
      bool camera_changed = false;
      if (camera != m_current_item_camera)
      {
        camera_changed = true;
        m_current_item_camera = camera;
      }
      if (m_current_item != null)
      {
        if (item_id == m_current_item.ID)
        {
          if (camera_changed)
          {
            m_current_item.OnOutput(output, b_media_missing);
            m_current_item_hud_label = m_current_item.ToHUDString();
          }
          return;
        }

        m_current_item.OffOutput(output);
      }

      // If no item has this ID, the current item becomes null and the label is cleared.
      m_current_item = Find(delegate (ItemPlayer i) { return i.ID == item_id; });
      if (m_current_item != null)
      {
        m_current_item.OnOutput(output, b_media_missing);
        m_current_item_hud_label = m_current_item.ToHUDString();
      }
      else
      {
        m_current_item_hud_label = "";
      }
    } // SetCurrentItem() ...

    public ItemPlayer GetCurrentItem()
    {
      return m_current_item;
    } // GetCurrentItem() ...

    public string GetCurrentItemHUDLabel()
    {
      return m_current_item_hud_label;
    } // GetCurrentItemHUDLabel() ...

    public virtual bool GetCurrentItemOffset(out double offset)
    {
      offset = 0.0;
      return (m_current_item != null);
    } // GetCurrentItemOffset() ...

    /// <summary>
    /// Marks apply only to the item currently on air; any other ID is refused with false.
    /// </summary>
    public virtual bool MarkIn(int item_id, double time_code)
    {
      if (m_current_item == null)
      {
        return false;
      }
      if (item_id != m_current_item.ID)
      {
        return false;
      }
      m_current_item.UpdateIn(time_code);
      return true;
    } // MarkIn() ...

    public virtual bool MarkOut(int item_id, double time_code)
    {
      if (m_current_item == null)
      {
        return false;
      }
      if (item_id != m_current_item.ID)
      {
        return false;
      }
      m_current_item.UpdateOut(time_code);
      return true;
    } // MarkOut() ...
  }

  /// <summary>
  /// This ProjectPlayer is specific to Playlists.  We basically listen for changes
  /// to the playlist model and keep our list of "ItemPlayers" in sync with the playlist 
  /// contents.
  /// </summary>
  public class ProjectPlayerPlaylist : ProjectPlayer
  {
    private PlaylistModel m_pl;

    public ProjectPlayerPlaylist(PlaylistModel pl) : base()
    {
      m_pl = pl;
      m_pl.CollectionChanged += new NotifyCollectionChangedEventHandler(pl_CollectionChanged);

    }

    public override void Detach(int output)
    {
      m_pl.CollectionChanged -= new NotifyCollectionChangedEventHandler(pl_CollectionChanged);
      base.Detach(output);
    }

    /// <summary>
    /// Request the duration of the playlist being targeted by this graph node.
    /// </summary>
    /// <returns>Frames duration</returns>
    public override double GetDuration()
    {
      return m_pl.GetDuration();
    } // GetDuration() ...

    public override MusicTrackModel GetMusicTrack()
    {
      return m_pl.MusicTrack;
    } // GetMusicTrack() ...

    /// <summary>
    /// Finds the current item's index by ID. The offset is the end time of the playlist entry
    /// before it, or 0 for the first item. This relies on this list matching the playlist's order
    /// index for index.
    /// </summary>
    public override bool GetCurrentItemOffset(out double offset)
    {
      offset = 0.0;
      int item_index = -1;
      if (m_current_item != null)
      {
        for (int i = 0; -1 == item_index && i < Count; i++)
        {
          if (m_current_item.ID == this[i].ID)
          {
            item_index = i;
          }
        }
      }
      if (item_index > 0)
      {
        offset = m_pl[item_index-1].EndTime;
      }
      return (-1 != item_index);
    } // GetCurrentItemOffset() ...

    public override bool MarkIn(int item_id, double time_code)
    {
      bool result = base.MarkIn(item_id, time_code);
      if (result)
      {
        // mark sync and music, etc.
        m_pl.UpdateEndsAt(0);
      }
      return result;
    } // MarkIn() ...

    public override bool MarkOut(int item_id, double time_code)
    {
      bool result = base.MarkOut(item_id, time_code);
      if (result)
      {
        // mark sync and music, etc.
        m_pl.UpdateEndsAt(0);
      }
      return result;
    } // MarkOut() ...

    /// <summary>
    /// On a change to the playlist model, we make updates to our list of ItemPlayers
    /// accordingly.  We basically update our list to be the same length as the playlist
    /// and update each ItemPlayer to wrap the corresponding Playlist model item.
    /// </summary>
    /// <param name="sender">Unused</param>
    /// <param name="e">Should give us the number of changes we have to update.</param>
    public void pl_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // A replace runs the removal and then the addition.
      if (NotifyCollectionChangedAction.Remove == e.Action || NotifyCollectionChangedAction.Replace == e.Action)
      {
        for (int i = 0; i < e.OldItems.Count; i++)
        {
          // Players are detached before removal so their model subscriptions do not outlive them.
          this[e.OldStartingIndex + i].Detach();
        }
        RemoveRange(e.OldStartingIndex, e.OldItems.Count);

        if (m_item_removed_cb != null)
        {
          m_item_removed_cb(e.OldStartingIndex, e.OldItems.Count);
        }
      }
      if (NotifyCollectionChangedAction.Add == e.Action || NotifyCollectionChangedAction.Replace == e.Action)
      {
        // we're really just interested in add items, and removals
        List<ItemPlayer> l = new List<ItemPlayer>();
        for (int i = 0; i < e.NewItems.Count; i++)
        {
          l.Add(new PlayListItemPlayer((PlayListItem)e.NewItems[i]));
        }
        InsertRange(e.NewStartingIndex, l);

        if (m_items_added_cb != null)
        {
          m_items_added_cb(l);
        }
      }
      else if (NotifyCollectionChangedAction.Move == e.Action)
      {
        // This event doesn't tell us what the item is, so we need to know
        ItemPlayer item = this[e.OldStartingIndex];
        RemoveAt(e.OldStartingIndex);
        Insert(e.NewStartingIndex, item);

        if (m_item_moved_cb != null)
        {
          m_item_moved_cb(item.ID, e.OldStartingIndex, e.NewStartingIndex);
        }
      }
      else if (NotifyCollectionChangedAction.Reset == e.Action)
      {
        int old_count = Count;
        for (int i = 0; i < old_count; i++)
        {
          this[i].Detach();
        }
        Clear();
        if (m_item_removed_cb != null && old_count > 0)
        {
          m_item_removed_cb(0, old_count);
        }

        List<ItemPlayer> l = new List<ItemPlayer>();
        for (int i = 0; i < m_pl.Count; i++)
        {
          l.Add(new PlayListItemPlayer(m_pl[i]));
        }
        AddRange(l);
        if (m_items_added_cb != null && l.Count > 0)
        {
          m_items_added_cb(l);
        }
      }
    } // pl_CollectionChanged() ...
  }
}

using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace Modules2.Replay.WPF
{
   /// <summary>
   /// A selected clip and selected angles.
   /// </summary>
   [System.Serializable]
   public class SelectedClip
   {
      /// <summary>
      /// The selected clip.
      /// </summary>
      public Clip Clip = null;

      /// <summary>
      /// The selected angles.
      /// </summary>
      public List<int> Angles = null;
   }


   /// <summary>
   /// Helpers that read selections from ReplayDataGrid. A row counts as selected when any of its
   /// cells is selected, so duplicates are removed.
   /// </summary>
   public static class DataGridUtils
   {
      /// <summary>
      /// Get the selected items in a given DataGrid.
      /// </summary>
      /// <param name="dg"></param>
      /// <returns></returns>
      public static List<T> GetSelectedItems<T>(ReplayDataGrid dg) where T : class
      {
         if (dg == null)
            return new List<T>();

         // Distinct is needed because several selected cells in one row share the same item.
         return dg.SelectedCells.Where(cell => cell.IsValid && cell.Item is T)
                                .Select(cell => cell.Item as T)
                                .Distinct()
                                .ToList();
      }

      /// <summary>
      /// Get the selected clips and the angle indices in a given DataGrid.
      /// </summary>
      /// <param name="dg"></param>
      /// <param name="angleColumnOffset"></param>
      /// <returns></returns>
      public static List<SelectedClip> GetSelectedClips(this ReplayDataGrid dg, int angleColumnOffset)
      {
         var result = new List<SelectedClip>();

         // Clip selection applies only to clip grids; a playlist grid gives an empty list.
         if (dg.IsPlaylist)
            return result;

         foreach (var cell in dg.SelectedCells)
         {
            SelectedClip selected_clip = null;
            int column_idx = cell.Column.DisplayIndex;
            // Angle columns start at angleColumnOffset, so with an offset of 2 the column at
            // display index 4 is angle 2. Columns before the offset give a negative index and add
            // no angle.
            int angle_idx = column_idx - angleColumnOffset;

            Clip clip_item = cell.Item as Clip;
            // Cells in unfinished clips or hidden columns are ignored, so a clip appears in the
            // result only through a qualifying cell.
            if (clip_item != null && clip_item.Completed && cell.Column.Visibility == Visibility.Visible)
            {
               int clip_idx = result.FindIndex(o => o.Clip == clip_item);
               if (clip_idx < 0)
               {
                  selected_clip = new SelectedClip() { Clip = clip_item, Angles = new List<int>() };
                  result.Add(selected_clip);
               }
               else
                  selected_clip = result[clip_idx];

               // Add angles.
               if (column_idx == 0)
               {
                  // If clip idx column is selected, select all angles.
                  for (int i = 0, count = dg.Columns.Count - angleColumnOffset; i < count; ++i)
                  {
                     // Multi-select is enabled - no need to check idx range.
                     if (dg.Columns[i + angleColumnOffset].Visibility == Visibility.Visible &&
                         selected_clip.Angles.IndexOf(i) < 0)
                     {
                        // Avoid duplicates.
                        selected_clip.Angles.Add(i);
                     }
                  }
               }
               else if (angle_idx >= 0 && selected_clip.Angles.IndexOf(angle_idx) < 0)
               {
                  // Avoid duplicates.
                  selected_clip.Angles.Add(angle_idx);
               }
            }
         }

         return result;
      }

      public static List<PlayListItem> GetSelectedPlaylistItems(ReplayDataGrid dg)
      {
         var result = new List<PlayListItem>();

         // Playlist selection applies only to playlist grids; a clip grid gives an empty list.
         if (!dg.IsPlaylist)
            return result;

         foreach (var cell in dg.SelectedCells)
         {
            PlayListItem item = cell.Item as PlayListItem;
            if (item != null && result.FindIndex(o => o == item) < 0)
               // Avoid duplicates.
               result.Add(item);
         }

         return result;
      }


      /// <summary>
      /// Returns the cell for an item and column index, or null when the row or cell has no
      /// container. When rows are virtualized, a row may exist only after scrolling it into view.
      /// </summary>
      public static DataGridCell GetCell(this DataGrid dg, object item, int column, bool scroll_to_item = true)
      {
         DataGridRow row = dg.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;

         // May be virtualized, bring into view and try again.
         if (row == null)
         {
            if (scroll_to_item)
               dg.ScrollIntoView(item);

            // With scroll_to_item false, this second lookup repeats the first, so an off-screen
            // row gives null.
            row = dg.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
            if (row == null)
               return null;
         }

         DataGridCellsPresenter presenter = UiUtils.GetVisualChild<DataGridCellsPresenter>(row);
         if (presenter == null)
            return null;

         return presenter.ItemContainerGenerator.ContainerFromIndex(column) as DataGridCell;
      }
   }
}

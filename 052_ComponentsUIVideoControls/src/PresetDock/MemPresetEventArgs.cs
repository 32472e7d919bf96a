/*
 * Event argument types for the preset dock: one carries a MemPreset instance, the other a preset
 * index with the kind of change. An extension method turns the change kind into a short word for
 * display.
 */
using System;


namespace Components.UI.VideoControls.PresetDock
{
   public class MemPresetEventArgs : EventArgs
   {
      private MemPreset _MemPreset;
     
      public MemPresetEventArgs(MemPreset memPreset)
      {
         this.MemPreset = memPreset;
      }
      public MemPreset MemPreset
      {
         get { return _MemPreset; }
         set { _MemPreset = value; }
      }
   }

   public class MemPresetChangedEventArgs : EventArgs
   {
      public int MemPresetIndex { get; set; }
      public MemPresetChangeType MemPresetChangeType { get; set; }

      public MemPresetChangedEventArgs(int index, MemPresetChangeType changeType)
      {
         this.MemPresetChangeType = changeType;
         this.MemPresetIndex = index;
      }
   }

   public static class MemPresetChangeTypeExtensions
   {
      /// <summary>
      /// Maps Added to "new", Removed to "deleted" and Updated to "updated"; any other value gives
      /// an empty string.
      /// </summary>
      public static string ToFriendlyString(this MemPresetChangeType me)
      {
         if (me == MemPresetChangeType.Added)
         {
            return "new";
         }
         else if (me == MemPresetChangeType.Removed)
         {
            return "deleted";
         }
         else if (me == MemPresetChangeType.Updated)
         {
            return "updated";
         }
         return "";
      }
   }
}

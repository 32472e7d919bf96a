/*
 * Extends ObservableCollection with a selected item whose changes are announced through the
 * collection's own PropertyChanged event; the selection need not be a member of the list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System;

#nullable enable

namespace PrisaDex.NC1IPConfiguration
{
   public class MyCustomCollection<VideoSettings> : ObservableCollection<VideoSettings>
   {
      private VideoSettings? _CurrentVideoSettings;  // Nullable reference  

      public MyCustomCollection(IEnumerable<VideoSettings> collection) 
         : base(collection)
      {
      }

      public VideoSettings? CurrentVideoSettings
      {
         get
         {
            return _CurrentVideoSettings;
         }
         set
         {
            // Object.Equals handles null on either side, so clearing an already null selection
            // raises nothing.
            if (Object.Equals(value, _CurrentVideoSettings))
            {
               return;
            }
            _CurrentVideoSettings = value;
            OnPropertyChanged(new PropertyChangedEventArgs("CurrentVideoSettings"));
         }
      }

   }
}

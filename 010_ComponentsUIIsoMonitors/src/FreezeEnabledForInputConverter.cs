/*
 * Reads, from bound values, an input index and a collection of frozen flags, and returns the flag
 * for that input, or false in the designer or when either value is missing. The collection is
 * padded with false up to the index, so it grows as higher inputs are bound.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;

using Framework.UI.Video;

using Components.UI.CG;
using Components.UI.Switcher;
using System.Globalization;

namespace Components.UI.IsoMonitors
{
    public class FreezeEnabledForInputConverter : DependencyObject, IMultiValueConverter
    {

		public object Convert(object[] values, Type TargetType, object param, CultureInfo Culture)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return false;
            }
            int index = -1;
			ObservableCollection<bool> FreezeStates = null;
            // Parse values
            for(int i = 0; i < values.Count(); i++)
            {
                if(values[i] is int)
                {
                    index = (int)(values[i]);
                }
                if(values[i] is ObservableCollection<bool>)
                {
					FreezeStates = (ObservableCollection<bool>)(values[i]);
                }
            }
            // Operate on valid data
            if((index >= 0)&&(FreezeStates != null))
            {
                while(index >= FreezeStates.Count)
                {
                    FreezeStates.Add(false);
                }
                return FreezeStates[index];
            }
            return false;
        }

		public object[] ConvertBack(object value, Type[] TargetTypes, object param, System.Globalization.CultureInfo Culture)
		{
			return(null);
		}

    }


}

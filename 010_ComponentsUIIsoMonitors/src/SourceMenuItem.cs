/*
 * A source menu item that, once loaded, hides itself or binds its header according to its
 * InternalName. Fixed bus names and names starting with output, crosspoint or # keep their header.
 * Any other name is looked up as a column: a found column supplies the header through a binding,
 * and a missing one hides the item. Crosspoint entries are also hidden when their number is above
 * the product's crosspoint output count.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Components.UI.Switcher;
using FrameWork.Versions.CLR;  

namespace Components.UI.IsoMonitors
{
    public class SourceMenuItem : MenuItem
    {
        public string InternalName
        {
            get
            {
                return (string)GetValue(InternalNameProperty);
            }
            set
            {
                SetValue(InternalNameProperty, value);
            }
        }

        // Using a DependencyProperty as the backing store for InternalName.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty InternalNameProperty =
            DependencyProperty.Register("InternalName", typeof(string), typeof(SourceMenuItem), new UIPropertyMetadata(null));

        public SourceMenuItem()
        {
            Loaded += new RoutedEventHandler(SourceMenuItemLoaded);
        }

        /// <summary>
        /// This runs on Loaded because InternalName has not yet been set while the constructor
        /// runs.
        /// </summary>
        private void SourceMenuItemLoaded(object sender, RoutedEventArgs e)
        {
            // Every occurrence of "scope_" is removed, so "scope_program" is treated as "program".
            var source = InternalName.Replace("scope_", "");
            if (!source.Equals("program") && !source.Equals("program_clean") && !source.Equals("preview") && !source.Equals("me_preview") && !source.Equals("me_follow") && !source.StartsWith("output") && !source.StartsWith("crosspoint") && !source.StartsWith("#"))
            {
                var column = ColumnList.GetColumnList().GetColumnByName(source);
                if (null == column)
                {
                    Visibility = Visibility.Collapsed;
                }
                else
                {
                    // The header is bound to the column's CustomLongName rather than copied from
                    // it once.
                    var bind = new Binding("CustomLongName");
                    bind.Source = column;
                    bind.Mode = BindingMode.OneWay;
                    BindingOperations.SetBinding(this, MenuItem.HeaderProperty, bind);
                }
            }
            if (source.StartsWith("crosspoint"))
            {
                string prop = Access.Setting("/product/num_crosspoint_outputs");
                int cnt = 0;
                // A missing or non-numeric setting leaves cnt at 0, which hides every crosspoint
                // numbered above 0.
                int.TryParse(prop, out cnt);
                int val = Int32.MaxValue;

                // Digits are gathered from anywhere in the name, so "crosspoint3" gives 3, which
                // is hidden when the setting is 2. With no digits, TryParse fails and sets val to
                // 0, so the item stays visible.
                int.TryParse(new string(source.ToCharArray().Where(c => Char.IsDigit(c)).ToArray()), out val);
                
                if (val > cnt)
                    Visibility = Visibility.Collapsed;
            }
        }   
    }
}

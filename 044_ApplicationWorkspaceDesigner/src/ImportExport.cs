/*
 * Converts between the designer's tabs and a XAML ResourceDictionary file holding one
 * ControlTemplate per tab. Export writes unedited tabs back as the markup captured at import. It
 * rebuilds edited tabs either as a star-sized cell grid of ContentPresenters placed by row and
 * column, or as a one-cell grid wrapping a Canvas of ContentPresenters at pixel positions. Import
 * is a line reader, not a XAML parser. It depends on Export's layout: one element per line, no
 * leading whitespace, and a fixed attribute order.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.IO;
using System.Windows;

using Application.WorkspaceDesigner.Controls;
using Application.WorkspaceDesigner.Properties;

namespace Application.WorkspaceDesigner
{
    public static class ImportExport
    {
        /// <summary>
        /// Builds the whole file as one string before a single write, so an exception while
        /// building leaves the target file untouched.
        /// </summary>
        public static void ExportTemplate(string path, TabControl tabs)
        {
            //open software tag
            var markup = "<ResourceDictionary xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"\n" +
                                         "xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"\n" +
                                         "xmlns:d=\"http://schemas.microsoft.com/expression/blend/2008\"\n" +
                                         "xmlns:mc=\"http://schemas.openxmlformats.org/markup-compatibility/2006\"\n" +
                                         "mc:Ignorable=\"d\">\n";

            //iterate over tabs to save all
            foreach (CustomTabItem<SnapGrid> customTab in tabs.Items)
            {
                // Unedited tabs are emitted verbatim from OrigionalMarkup, the lines
                // ImportTemplate collected from the ControlTemplate line on, so their layout
                // round-trips unchanged.
                if (!customTab.GetContent().Edited)
                {
                    markup += customTab.GetContent().OrigionalMarkup;
                }else if (customTab.GetContent().SnapToGrid)
                {
                    // last used row and column of the grid
                    var rowHeight = 0;
                    var colWidth = 0;

                    
                    // iterate over child objects
                    var childrenMarkup = "";

                    // iterate over all movable controls sorted by ZIndex
                    foreach (MovableControl control in customTab.GetContent().Children.Cast<UIElement>()
                        .Where(x => x is MovableControl).OrderBy(x => ((MovableControl)x).ZIndex).ToList())
                    {
                        // The attribute order here (Column, Row, ColumnSpan, RowSpan, Tag) is what
                        // ImportTemplate relies on when it reads values by position after
                        // splitting on quotes.
                        childrenMarkup += "<ContentPresenter Grid.Column=\"" + $"{control.GetColumn()}" +
                                               "\" Grid.Row=\"" + $"{control.GetRow()}" +
                                               "\" Grid.ColumnSpan=\"" + $"{control.GetColumnSpan()}" +
                                               "\" Grid.RowSpan=\"" + $"{control.GetRowSpan()}" +
                                               "\" Tag=\"" + control.GetSelectedTagName() + "\" />\n";

                        // record max for use later in filling extra rows and columns
                        if (control.GetColumn() + control.GetColumnSpan() > colWidth)
                            colWidth = control.GetColumn()+ control.GetColumnSpan() - 1;

                        // Keeps the last row index any control covers; e.g. Row 3 with RowSpan 2
                        // gives 3+2=5 > 0, so rowHeight becomes 4. Columns are tracked the same
                        // way just above.
                        if (control.GetRow() + control.GetRowSpan() > rowHeight)
                            rowHeight = control.GetRow() + control.GetRowSpan() - 1;
                    }
                    // tab name
                    markup = markup + "\n" +
                             "<ControlTemplate x:Key=\"" + customTab.GetName() + "\">\n" +
                                  "<Grid x:Name=\"TopGrid\">\n";

                    // extended values
                    markup += $"<d:wst value=\"{customTab.GetContent().WorkspaceType}\" />\n";
                    // These d: elements are ignored when the dictionary is loaded as XAML, because
                    // the d prefix is declared mc:Ignorable, but ImportTemplate parses them back
                    // to restore the tab's settings.
                    markup += $"<d:ratio value=\"{customTab.GetContent().AspectRatio}\" />\n";
                    markup += $"<d:scale value=\"{customTab.GetContent().AutoScaleOutput}\" />\n";
                    markup += $"<d:resolution width=\"{customTab.GetContent().Width}\" height=\"{customTab.GetContent().Height}\"/>\n";
                    
                    // Grid column definitions
                    markup += "<Grid.ColumnDefinitions>\n";
                    // There is one column per granularity step; e.g. width 1920 at granularity 40
                    // gives 48 columns. With AutoScaleOutput, columns past the last used one
                    // (index > colWidth) are Auto-sized, so empty trailing columns take no space,
                    // and the rest share the space as star columns. Rows below follow the same
                    // rule against rowHeight.
                    for (var i = 0; i < customTab.GetContent().Width / Settings.Default.GridGranularity; i += 1)
                    {
                        if (i > colWidth && customTab.GetContent().AutoScaleOutput)
                            markup += "<ColumnDefinition Width=\"Auto\"/>\n";
                        else
                            markup += "<ColumnDefinition Width=\"*\"/>\n";

                    }
                    markup += "</Grid.ColumnDefinitions>\n";

                    // Grid Row definitions
                    markup += "<Grid.RowDefinitions>\n";
                    for (var i = 0; i < customTab.GetContent().Height / Settings.Default.GridGranularity; i += 1)
                    {
                        if (i > rowHeight && customTab.GetContent().AutoScaleOutput)
                            markup += "<RowDefinition Height=\"Auto\"/>\n";
                        else
                            markup += "<RowDefinition Height=\"*\"/>\n";

                    }
                    markup += "</Grid.RowDefinitions>\n";
                    // childrenMarkup was collected in the first pass so that the definitions,
                    // which need colWidth and rowHeight, could be written before it.
                    markup += childrenMarkup;
                    markup += "</Grid>\n";
                    markup += "</ControlTemplate>\n";
                }
                else
                { // no grid
                    // This path stores controls by pixel position and size instead of cells; the
                    // Canvas sits in a single star cell so it stretches with the template.
                    markup = markup + "\n" +
                             "<ControlTemplate x:Key=\"" + customTab.GetName() + "\">\n" +
                             "<Grid x:Name=\"TopGrid\">\n";

                    // extended values
                    markup += $"<d:wst value=\"{customTab.GetContent().WorkspaceType}\" />\n";
                    markup += $"<d:ratio value=\"{customTab.GetContent().AspectRatio}\" />\n";
                    markup += $"<d:scale value=\"{customTab.GetContent().AutoScaleOutput}\" />\n";
                    markup += $"<d:resolution width=\"{customTab.GetContent().Width}\" height=\"{customTab.GetContent().Height}\"/>\n";
                    
                    // make 1X1 grid to allow scaling for aspect ratios
                    markup += "<Grid.ColumnDefinitions>\n";
                    markup += "<ColumnDefinition Width=\"*\"/>\n";
                    markup += "</Grid.ColumnDefinitions>\n";
                    markup += "<Grid.RowDefinitions>\n";
                    markup += "<RowDefinition Height=\"*\"/>\n";
                    markup += "</Grid.RowDefinitions>\n";
                    // The word Canvas on this line is what makes ImportTemplate switch to reading
                    // double positions for this template's controls.
                    markup += "<Canvas x:Name=\"TopCanvas\" Grid.Row=\"0\" Grid.Column=\"0\" >\n";

                    // iterate over all movable controls sorted by ZIndex
                    foreach (MovableControl control in customTab.GetContent().Children.Cast<UIElement>()
                        .Where(x => x is MovableControl).OrderBy(x => ((MovableControl)x).ZIndex).ToList())
                    {
                        // Top is written before Left; ImportTemplate swaps them back when calling
                        // AddChild.
                        markup += "<ContentPresenter Canvas.Top=\"" + $"{control.GetLoc().Y}" +
                                  "\" Canvas.Left=\"" + $"{control.GetLoc().X}" +
                                  "\" Width=\"" + $"{control.Width}" +
                                  "\" Height=\"" + $"{control.Height}" +
                                  "\" Tag=\"" + control.GetSelectedTagName() + "\" />\n";

                    }

                    markup += "</Canvas>\n";
                    markup += "</Grid>\n";
                    markup += "</ControlTemplate>\n";
                }
            }

            // close software tag
            markup += "</ResourceDictionary>";

            // write out file
            File.WriteAllText(path, markup);
        }

        /// <summary>
        /// Appends one CustomTabItem per ControlTemplate line to tabCntrl, keeping any existing
        /// tabs, and applies each following settings line and control line to the most recently
        /// created tab.
        /// </summary>
        public static void ImportTemplate(string path, TabControl tabCntrl)
        {
            bool isPercentGrid = false;
            CustomTabItem<SnapGrid> currentTab = null;
            
            //iterate over the file
            foreach (var line in File.ReadLines(path))
            {
                // e.g. <ControlTemplate x:Key="Main"> split on quotes puts the name at index 1.
                if (line.StartsWith("<ControlTemplate", StringComparison.Ordinal))
                {
                    // clear on new tab footprint
                    isPercentGrid = false;
                    
                    // create new tab
                    currentTab = new CustomTabItem<SnapGrid>(new SnapGrid());

                    // set name
                    currentTab.SetName(line.Split('"')[1]);

                    // add to tabs list
                    tabCntrl.Items.Add(currentTab);

                }else if (line.StartsWith("<d:resolution", StringComparison.Ordinal))
                {
                    // Splitting <d:resolution width="1920" height="1080"/> on '=' leaves the
                    // quoted width in part 1 and the quoted height in part 2; the second split on
                    // quotes extracts each number.
                    var strs = line.Split('=');

                    var resolution = strs[1].Split('"')[1];
                    var height = strs[2].Split('"')[1];
                        
                    currentTab.GetContent().RegenerateGrid(int.Parse(resolution), int.Parse(height));
                }else if (line.StartsWith("<d:scale", StringComparison.Ordinal))
                {
                    var str = line.Split('=')[1].Split('"')[1];
                    currentTab.GetContent().AutoScaleOutput = bool.Parse(str);
                }else if (line.StartsWith("<d:ratio", StringComparison.Ordinal))
                {
                    var str = line.Split('=')[1].Split('"')[1];
                    // Parses the enum name that Export's string interpolation wrote; an unknown
                    // name makes Enum.Parse throw, which ends the import.
                    currentTab.GetContent().AspectRatio = (AspectRatio)Enum.Parse(typeof(AspectRatio), str);
                }else if (line.StartsWith("<d:wst", StringComparison.Ordinal))
                {
                    var str = line.Split('=')[1].Split('"')[1];
                    currentTab.GetContent().WorkspaceType = (WorkspaceType)Enum.Parse(typeof(WorkspaceType), str);
                }
                
                // set isPercentGrid if the line contains a canvas
                if (line.Contains("Canvas"))
                {
                    // Any mention of Canvas, the <Canvas x:Name line included, marks the rest of
                    // this template as pixel-based; the flag resets at the next ControlTemplate.
                    isPercentGrid = true;
                }

                // save markup to record origional format and to keep jump lines
                if (currentTab != null && !line.Contains("</ResourceDictionary>"))
                {
                    // Every line from the ControlTemplate onward, control lines included, is kept
                    // so that Export can write an unedited tab back exactly. Lines before the
                    // first template are skipped because currentTab is still null.
                    currentTab.GetContent().OrigionalMarkup += line + "\n";
                }

                // test for control entries
                if (line.StartsWith("<ContentPresenter", StringComparison.Ordinal))
                {
                    // For the grid layout, the quote split gives the column at 1, row at 3, column
                    // span at 5, row span at 7 and tag at 9.
                    var side = line.Split('"');

                    // Canvas lines hold Top at index 1 and Left at index 3, so the double overload
                    // receives Left first, then Top, width and height.
                    if (!isPercentGrid)
                    {
                        currentTab?.GetContent().AddChild(int.Parse(side[1]), int.Parse(side[3]),
                            int.Parse(side[5]), int.Parse(side[7]), side[9]);
                    }else 
                        currentTab?.GetContent().AddChild(double.Parse(side[3]), double.Parse(side[1]),
                            double.Parse(side[5]), double.Parse(side[7]), side[9]);

                }
            }
        }
    }   
}

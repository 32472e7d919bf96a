/*
 * Builds the shutdown menu as a list: a disabled heading row showing the localized "Shutdown"
 * text, then one clickable row per remaining name, each wired to the base ListBoxItemMouseDown.
 * Rows follow the order of Option, so a row's index equals its enum value.
 */
#nullable disable
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Framework.UI.Admin;
using Framework.UI.Localization;

namespace XD300_Launcher
{
  [Obfuscation(Feature = "renaming", ApplyToMembers = true)]
  public class ShutdownBox : AdminScreenListBox
  {
    /// <summary>
    /// Order must match Option; entry 0 is never shown, since row 0 uses the localized heading
    /// instead.
    /// </summary>
    public readonly string[] SHUTDOWN_NAMES = new string[4]
    {
      "Separator",
      "Restart",
      "Shutdown",
      "Exit to Windows"
    };

    public override void Populate()
    {
      this.Items.Clear();
      // The bound 4 equals both the array length and Option.Count; changing one without the others
      // breaks the index match or goes out of range.
      for (int index = 0; index < 4; ++index)
      {
        string shutdownName = this.SHUTDOWN_NAMES[index];
        if (index == 0)
        {
          ListBoxItem listBoxItem = new ListBoxItem();
          listBoxItem.Style = this.FindResource((object) "ListBoxItem_Seperator_Template2") as Style;
          listBoxItem.IsEnabled = false;
          listBoxItem.FontSize = 18.0;
          listBoxItem.Foreground = (Brush) new BrushConverter().ConvertFrom((object) "#FFC8C8C8");
          listBoxItem.Content = (object) LocalizedString.GetStringResource("Shutdown");
          listBoxItem.Visibility = Visibility.Visible;
          this.Items.Add((object) listBoxItem);
        }
        else
        {
          ListBoxItem listBoxItem = new ListBoxItem();
          listBoxItem.Style = this.FindResource((object) "ListBoxItem_Template") as Style;
          listBoxItem.Content = (object) shutdownName;
          this.Items.Add((object) listBoxItem);
          listBoxItem.FontSize = 18.0;
          listBoxItem.Foreground = (Brush) new BrushConverter().ConvertFrom((object) "#FFC8C8C8");
          listBoxItem.PreviewMouseDown += new MouseButtonEventHandler(this.ListBoxItemMouseDown);
        }
      }
      base.Populate();
    }

    /// <summary>
    /// Count is the number of rows, 4, and is not a row itself.
    /// </summary>
    public enum Option
    {
      Separator,
      Restart,
      Shutdown,
      ExitToWindows,
      Count,
    }
  }
}

/*
 * Builds the system utilities menu: a disabled heading row with localized text, then one row for
 * each of UTILITY_NAMES entries 1 to 6, each wired to the base ListBoxItemMouseDown. HideItems
 * then sets each row's visibility by its Option value. Collapsed rows stay in Items, so a row's
 * index still equals its Option value. ShowSessionCleanup must be set before Populate, as it is
 * read only while rows are built.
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
  public class UtilitiesBox : AdminScreenListBox
  {
    /// <summary>
    /// Order must match Option; entry 0 is never displayed because the loop starts at 1 and the
    /// heading uses a localized resource.
    /// </summary>
    public readonly string[] UTILITY_NAMES = new string[7]
    {
      "--Separator--",
      LocalizedString.GetStringResource("EnterFeatureKey"),
      "Update %PRODUCT%®",
      "Defragment All Drives",
      "Backup or Restore System",
      "Set Session Cleanup",
      "Set LivePanel Password"
    };

    public bool ShowSessionCleanup { get; set; }

    public override void Populate(char sessionsDrive, char mediaDrive)
    {
      this.Items.Clear();
      ListBoxItem listBoxItem = new ListBoxItem();
      listBoxItem.Style = this.FindResource((object) "ListBoxItem_Seperator_Template2") as Style;
      listBoxItem.IsEnabled = false;
      listBoxItem.FontSize = 18.0;
      listBoxItem.Foreground = (Brush) new BrushConverter().ConvertFrom((object) "#FFC8C8C8");
      listBoxItem.Content = (object) LocalizedString.GetStringResource("SystemUtilities");
      listBoxItem.Visibility = Visibility.Visible;
      this.Items.Add((object) listBoxItem);
      for (int index = 1; index < 7; ++index)
      {
        string s = this.UTILITY_NAMES[index];
        if (s == "Change Sessions Drive" && sessionsDrive != char.MinValue)
          s = $"{s} ({sessionsDrive}:)";
        if (s == "Change Media Drive" && mediaDrive != char.MinValue)
          s = $"{s} ({mediaDrive}:)";
        ListBoxItem listBoxItem1;
        ((FrameworkElement) (listBoxItem1 = new ListBoxItem())).Style = this.FindResource((object) "ListBoxItem_Template") as Style;
        listBoxItem1.Content = (object) s;
        listBoxItem1.FontSize = 18.0;
        listBoxItem1.Foreground = (Brush) new BrushConverter().ConvertFrom((object) "#FFC8C8C8");
        listBoxItem1.PreviewMouseDown += new MouseButtonEventHandler(this.ListBoxItemMouseDown);
        // The cast relies on the array index equalling the Option value, so index 3 maps to
        // Defrag.
        this.HideItems(listBoxItem1, (Option) index);
        this.Items.Add((object) listBoxItem1);
      }
      base.Populate();
    }

    private void HideItems(ListBoxItem item, Option option)
    {
      switch (option)
      {
        case Option.EnterFeatureKey:
        case Option.Update:
        case Option.Restore:
          // Feature key, update and restore rows show only when a product config exists and is not
          // software-only; with no config they collapse.
          item.Visibility = AdminScreenListBox.m_ProductConfig != null && !AdminScreenListBox.m_ProductConfig.IsSoftwareOnly ? Visibility.Visible : Visibility.Collapsed;
          break;
        // Defrag and LivePanel password rows have no case, so they keep their default visibility.
        case Option.SetSessionCleanup:
          item.Visibility = !this.ShowSessionCleanup ? Visibility.Collapsed : Visibility.Visible;
          break;
      }
    }

    public enum Option
    {
      Separator,
      EnterFeatureKey,
      Update,
      Defrag,
      Restore,
      SetSessionCleanup,
      SetLivePanelPassword,
      /// <summary>
      /// Count is 7, the array length, including the separator entry.
      /// </summary>
      Count,
    }
  }
}

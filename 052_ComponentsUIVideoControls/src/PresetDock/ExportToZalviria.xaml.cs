using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Components.UI.Controls;
using Framework.UI.Admin;
using Framework.UI.Localization;
using XD300_Launcher;


namespace Components.UI.VideoControls.PresetDock
{
  /// <summary>
  /// Interaction logic for ExportToZalviria.xaml
  /// </summary>
  public partial class ExportToZalviria : Window
  {
    public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
      "Model",
      typeof(MemPresetDockModel),
      typeof(ExportToZalviria),
      new PropertyMetadata(null, OnModelChanged));

    public static readonly DependencyProperty IndexNameProperty = DependencyProperty.Register(
      "IndexName",
      typeof(int),
      typeof(ExportToZalviria),
      new PropertyMetadata(1, null));

    public ExportToZalviria()
    {
      // In the designer the component is not initialised, so named elements such as the text box
      // stay null.
      if (DesignerProperties.GetIsInDesignMode(this))
      {
        return;
      }

      InitializeComponent();
    }

    #region "Dependency Property Callback Functions"

    #region "Dependency IxteZo Reference"

    public MemPresetDockModel Model
    {
      get => (MemPresetDockModel)GetValue(ModelProperty);
      set => SetValue(ModelProperty, value);
    }
    #endregion "Dependency IxteZo Reference"

    #region "Dependency Index Name Reference"

    public int IndexName
    {
      get => (int)GetValue(IndexNameProperty);
      set => SetValue(IndexNameProperty, value);
    }

    #endregion "Dependency Index Name Reference"

    #endregion "Dependency Property Callback Functions"

    public MemPreset MemPreset { get; set; }

    /// <summary>
    /// Gets or sets a value that indicates whether to select all text when we focus the text editor
    /// </summary>
    public bool SelectAllOnFocus
    {
      get => TextBoxProperties.GetSelectAllTextOnFocus(IndexNumberTextBox);

      set => TextBoxProperties.SetSelectAllTextOnFocus(IndexNumberTextBox, value);
    }

    public void SetNextAvailableIndexSlot()
    {
      var dockModel = DataContext as MemPresetDockModel;

      // The shared preset folder is set, and its config document created, only once and only when
      // a dock model is the data context.
      if (string.IsNullOrEmpty(MemPresetDockModel.GlobalMemPresetFolder) && dockModel is not null)
      {
        var memPresetFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) +
                              "\\Selroto\\Emems\\";

        MemPresetDockModel.GlobalMemPresetFolder = memPresetFolder;

        MemPresetDockModel.CreateIxtezoConfigXmlDocument(memPresetFolder);
      }

      // check for the next available slot
      var indexItemDisplayPath = Path.Combine(MemPresetDockModel.GlobalMemPresetFolder, IndexName + ".emem");

      // Starting from the current index, this advances to the first number without a file, e.g.
      // index 5 with 5.emem and 6.emem present becomes 7.
      indexItemDisplayPath = this.CreateAutoIncrementedFile(indexItemDisplayPath);

      // IndexName changes only when the returned name is numeric; otherwise it keeps its value.
      if (int.TryParse(Path.GetFileNameWithoutExtension(indexItemDisplayPath), out var indexNumber))
      {
        IndexName = indexNumber;
      }
    }

    #region "Static Callback Functions"

    /// <summary>
    /// Callback when the Model is changed, displays the model
    /// </summary>
    /// <param name="sender">the instance of the dialog</param>
    /// <param name="e">event args</param>
    private static void OnModelChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      (sender as ExportToZalviria).DataContext = (sender as ExportToZalviria).Model;
    }

    /// <summary>
    /// Event handler for when we lose focus to text box
    /// </summary>
    /// <param name="sender">Reference to the text box</param>
    /// <param name="e">Event args</param>
    private void DisplayNameEditModeLostFocus(object sender, RoutedEventArgs e)
    {
      // Update binding when focus is lost
      if (sender is not TextBox textBox)
      {
        return;
      }

      var binding = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);

      if (binding is null)
      {
        return;
      }

      // An empty box is not committed; the text is restored from IndexName because an empty string
      // cannot become an int.
      if (!string.IsNullOrEmpty(textBox.Text))
      {
        binding.UpdateSource();
        Keyboard.ClearFocus();
      }
      else
      {
        binding.UpdateTarget();
      }
    }

    /// <summary>
    /// Event handler for when a key is pressed while editing the text box
    /// </summary>
    /// <param name="sender">Reference to the text box</param>
    /// <param name="e">Event args</param>
    private void DisplayNameEditModeKeyPress(object sender, KeyEventArgs e)
    {
      if (sender is not TextBox textBox)
      {
        return;
      }

      var binding = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);

      if (binding is null)
      {
        return;
      }

      // do NOT let spaces into the index number
      if (e.Key == Key.Space)
      {
        // Spaces do not arrive through text input, so they are blocked here instead of in the
        // digit filter.
        e.Handled = true;
      }

      // General check to close edit mode and update the binding
      if (e.Key == Key.Enter)
      {
        if (!string.IsNullOrEmpty(textBox.Text))
        {
          binding.UpdateSource();
        }
        else
        {
          binding.UpdateTarget();
        }

        // Focus is cleared after Enter whether or not the edit was committed.
        Keyboard.ClearFocus();
      }
      else if (e.Key == Key.Escape)
      {
        // Escape discards the edit by reloading IndexName, leaving focus where it is.
        binding.UpdateTarget();
      }
    }

    #endregion "Static Callback Functions"

    #region "Dependent Event Methods"

    /// <summary>
    /// Event handler for when a key is text changed
    /// </summary>
    private void TextChangedEventHandler(object sender, TextCompositionEventArgs e)
    {
      // Only digits are accepted, so the index stays a non-negative whole number.
      if (e.Text.Any(c => !char.IsDigit(c)))
      {
        e.Handled = true;
      }
    }

    /// <summary>
    /// Event handler for when a user tries to paste into the text box control
    /// </summary>
    private void PastingHandler(object sender, DataObjectPastingEventArgs e)
    {
      if (e.DataObject.GetDataPresent(DataFormats.Text))
      {
        // Surrounding whitespace is ignored when checking, but the paste itself is left unchanged.
        var data = Convert.ToString(e.DataObject.GetData(DataFormats.Text)).Trim();

        // check if the data is valid
        if (data.Any(c => !char.IsDigit(c)))
        {
          e.CancelCommand();
        }
      }
      else
       {
        // Pastes with no text format are refused.
        e.CancelCommand();
      }
    }

    /// <summary>
    /// Event handler for when the user clicks the export button
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void ExportButtonClicked(object sender, RoutedEventArgs e)
    {
      // The file name is built from IndexName, which holds the last committed value, not any
      // uncommitted text in the box.
      var filePath = Path.Combine(MemPresetDockModel.GlobalMemPresetFolder, IndexName + ".emem");

      this.ProcessExportToZalviria(filePath);
    }




    /// <summary>
    /// Event handler for when the user clicks the cancel button
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void CancelButtonClicked(object sender, RoutedEventArgs e)
    {
      Visibility = Visibility.Hidden;
    }



    /// <summary>
    /// Processes the export to mo sart.
    /// </summary>
    /// <param name="ememPath">The eMEM path.</param>
    private void ProcessExportToZalviria(string ememPath)
    {
      var filename = Path.GetFileName(ememPath);

      // Nothing happens, and the window stays open, when no preset is set.
      if (string.IsNullOrEmpty(filename) || MemPreset is null)
      {
        return;
      }

      var dockModel = DataContext as MemPresetDockModel;

      if (File.Exists(ememPath))
      {
        Common_Dialog dialog = null;
        Popup myPopup = null;

        dialog = new Common_Dialog();
        dialog.Focusable = true;
        dialog.Dialog_Title.Content = "Warning";
        dialog.Dialog_Warning.Text = "";
        dialog.Dialog_Warning.Visibility = Visibility.Collapsed;
        dialog.Dialog_Message.Text = string.Format(LocalizedString.GetStringResource("WarnDialog_OverWriteMessage"), filename) +
                                     "\n" +
                                     LocalizedString.GetStringResource("DoYouWishToProcced") +
                                     "\n";

        dialog.Button_1.Content = LocalizedString.GetStringResource("Cancel");
        dialog.Button_2.Content = LocalizedString.GetStringResource("Overwrite");

        dialog.Warning_Border.Visibility = Visibility.Visible;
        dialog.Height = double.NaN;
        dialog.Width = double.NaN;

        myPopup = new Popup();
        myPopup.AllowsTransparency = true;

        // The dialog is hidden and disabled while the overwrite warning is open so it cannot be
        // used twice.
        this.Visibility = Visibility.Hidden;
        this.IsEnabled = false;

        ////cancel
        dialog.Button_1.Click += (sender2, e2) =>
        {
          this.IsEnabled = true;
          myPopup.IsOpen = false;
          e2.Handled = true;
          // On cancel, the index moves to the next free slot before the dialog reappears, so a
          // second Export does not warn again.
          this.SetNextAvailableIndexSlot();
          this.Visibility = Visibility.Visible;
        };

        ////overwrite
        dialog.Button_2.Click += (sender2, e2) =>
        {
          this.IsEnabled = true;
          myPopup.IsOpen = false;
          e2.Handled = true;
          if (dockModel is not null && this.MemPreset is not null)
          {
            // Export is skipped, yet the window still hides, if the data context is not a dock
            // model.
            dockModel.ProcessExportToZalviriaRequested(ememPath, this.MemPreset);
          }

          this.Visibility = Visibility.Hidden;
        };

        myPopup.Placement = PlacementMode.Center;
        myPopup.PlacementTarget = this;
        myPopup.Child = dialog;
        myPopup.IsOpen = true;


        //Focus on button_1 by default
        Keyboard.Focus(dialog.Button_1);
      }
      else
      {
        if (dockModel is not null && this.MemPreset is not null)
        {
          dockModel.ProcessExportToZalviriaRequested(ememPath, this.MemPreset);
        }

        this.Visibility = Visibility.Hidden;
      }
    }


    /// <summary>
    /// Gets the next available numbered file name.
    /// </summary>
    /// <param name="baseFilename">The base filename.</param>
    private string CreateAutoIncrementedFile(string baseFilename)
    {
      var filename = baseFilename;
      var initialFolder = Path.GetDirectoryName(baseFilename);

      if (!Directory.Exists(initialFolder))
      {
        Directory.CreateDirectory(initialFolder);
      }

      var fileExists = false;
      var i = 0;

      try
      {
        string[] fileNames = null;
        var baseFile = Path.GetFileNameWithoutExtension(baseFilename);
        var extension = Path.GetExtension(baseFilename);

        // A non-numeric base name is returned unchanged with no search.
        if (!int.TryParse(baseFile, out int baseNumber))
        {
          return filename;
        };

        do
        {
          if (i == 0)
          {
            // The file name is used as a search pattern, so this finds an existing file by exact
            // name.
            fileNames = Directory.GetFiles(initialFolder, Path.GetFileName(baseFilename));
          }
          else
          {
            // The loop has no upper bound; it ends at the first number with no file.
            var newFilename = (baseNumber + i).ToString() + extension;

            fileNames = Directory.GetFiles(initialFolder, newFilename);
          }

          fileExists = fileNames.Length > 0;

          if (!fileExists)
          {
            if (i == 0)
            {
              filename = baseFilename;
            }
            else
            {
              var numString = (baseNumber + i).ToString();

              filename = Path.Combine(initialFolder, numString + extension);
            }
          }

          i++;
        } while (fileExists);
      }
      catch
      {
        // Any error during the search falls back to the starting name, which may already exist.
        filename = baseFilename;
      }

      return filename;
    }


    private void OpenMEMFolderClicked(object sender, RoutedEventArgs e)
    {
      if (string.IsNullOrEmpty(MemPresetDockModel.GlobalMemPresetFolder))
      {
        MemPresetDockModel.GlobalMemPresetFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\Selroto\\Emems\\";
      }

      try
      {
        if (!string.IsNullOrEmpty(MemPresetDockModel.GlobalMemPresetFolder))
        {
          if (!Directory.Exists(MemPresetDockModel.GlobalMemPresetFolder))
          {
            Directory.CreateDirectory(MemPresetDockModel.GlobalMemPresetFolder);
          }

          // Opens a new explorer window in the folder where the presets are stored
          SystemUtilities.OpenExplorerWindow(MemPresetDockModel.GlobalMemPresetFolder);
        }
      }
      catch
      {
        // On failure the folder is cleared so the next click rebuilds it from the default path.
        MemPresetDockModel.GlobalMemPresetFolder = string.Empty;
      }
    }
#endregion
  }
}

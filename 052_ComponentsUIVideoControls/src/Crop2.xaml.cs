/*
 * A WPF control edits a Cropping object held in the Crop dependency property. Each edge handler
 * (left, right, top, bottom, feathering) does the same two things: it turns on the crop's
 * IsUiEnabled flag when the edit changed a value, then sends the slider value divided by 100 to a
 * shortcut macro. The macro name is the crop's ShortcutsPrefix plus an edge suffix. The feathering
 * row is shown only when the edge-feathering setting reads "true".
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.ComponentModel;

using Framework.UI.Video;
using Components.UI.Controls;
using Components.UI.Config;
using Components.UI.Shortcuts;
using F = FrameWork.Versions.CLR.Access;




namespace Components.UI.VideoControls
   {
   public partial class Crop2 : UserControl
      {

      /// <summary>
      /// The default value is null, so Crop stays null until it is set or bound.
      /// </summary>
      public static readonly DependencyProperty CropProperty = DependencyProperty.Register
            (
            "Crop",
            typeof( Cropping ),
            typeof( Crop2 ),
            new UIPropertyMetadata( null )
            );


      public Cropping Crop
         {
         get { return (Cropping)GetValue(CropProperty); }
         set { SetValue(CropProperty, value); }
         }



      public Crop2()
         {
         this.InitializeComponent();

         // Skipping the settings lookup keeps the XAML designer from reading runtime
         // configuration.
         if( DesignerProperties.GetIsInDesignMode( this ) )  // in xaml editor, don't do the below code
            return;

         // The comparison is exact and case-sensitive, so any other value, such as "True" or an
         // empty string, collapses Feather_stack.
         if (F.Setting("/features/edge_feathering").Equals("true") == false)
            this.Feather_stack.Visibility = System.Windows.Visibility.Collapsed;
         }



      private void OnLoaded( object sender, EventArgs e )
         {
         if( DesignerProperties.GetIsInDesignMode( this ) )  // in xaml editor, don't do the below code
            return;
         }


      private void OnCropDeltaChanged( object sender, EventArgs e )
         {
         // Unlike the finished-editing handlers, any delta turns the UI flag on, whether or not a
         // value changed.
         if( this.Crop.IsUiEnabled == false )
            this.Crop.IsUiEnabled = true;
         }


      private void RestoreDefaults( object sender, RoutedEventArgs e )
         {
         this.Crop.RestoreDefaults(false);
         }


      private void OnCropLeftFinishedEditing( object sender, TextSliderFinishedEditingEventArgs e )
         {
         // An edit that leaves the value unchanged leaves IsUiEnabled as it was.
         if( e.ValueChanged == true && this.Crop != null && this.Crop.IsUiEnabled == false )
            this.Crop.IsUiEnabled = true;

         TextSlider ts = sender as TextSlider;
         // The value is scaled to a fraction: a slider at 25 sends 0.25 under the prefix plus
         // "_left". It is sent even when the value did not change.
         Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro( this.Crop.ShortcutsPrefix + "_left", ts.Value / 100.0 );
         }


      private void OnCropRightFinishedEditing( object sender, TextSliderFinishedEditingEventArgs e )
         {
         if( e.ValueChanged == true && this.Crop != null && this.Crop.IsUiEnabled == false )
            this.Crop.IsUiEnabled = true;

         TextSlider ts = sender as TextSlider;
         // Same scaling as the left edge, under the "_right" suffix.
         Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro( this.Crop.ShortcutsPrefix + "_right", ts.Value / 100.0 );
         }


      private void OnCropTopFinishedEditing( object sender, TextSliderFinishedEditingEventArgs e )
         {
         if( e.ValueChanged == true && this.Crop != null && this.Crop.IsUiEnabled == false )
            this.Crop.IsUiEnabled = true;

         TextSlider ts = sender as TextSlider;
         // Same scaling as the left edge, under the "_top" suffix.
         Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro( this.Crop.ShortcutsPrefix + "_top", ts.Value / 100.0 );
         }


      private void OnCropBottomFinishedEditing( object sender, TextSliderFinishedEditingEventArgs e )
         {
         if( e.ValueChanged == true && this.Crop != null && this.Crop.IsUiEnabled == false )
            this.Crop.IsUiEnabled = true;

         TextSlider ts = sender as TextSlider;
         // Same scaling as the left edge, under the "_bottom" suffix.
         Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro( this.Crop.ShortcutsPrefix + "_bottom", ts.Value / 100.0 );
         }


      private void OnCropFeatherFinishedEditing( object sender, TextSliderFinishedEditingEventArgs e )
      {
          if (e.ValueChanged == true && this.Crop != null && this.Crop.IsUiEnabled == false)
              this.Crop.IsUiEnabled = true;

          TextSlider ts = sender as TextSlider;
          // Feathering uses the same divide-by-100 scale, under the "_feathering" suffix.
          Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(this.Crop.ShortcutsPrefix + "_feathering", ts.Value / 100.0);
      }


      }
   }

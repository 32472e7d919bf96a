/*
 * Shows one favourite macro as a WPF user control. Once loaded, it takes its MacroController from
 * DataContext, records the macro's position in ConfigurationManager.Favorites and wires up the
 * context menu and label events. A left click, Stop and Stop All each build a "configuration" XML
 * element with a cmd attribute and send it as an Xml request to "Macros|input:listener", passing
 * 500. Rename puts the label into edit mode, and every text change writes the name back to the
 * controller.
 */
using Components.UI.Config;
using Components.UI.Macros;
using FrameWork.Communication3.CLR;
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;

namespace Components.UI.Macros
{ 
    public partial class MacroBarItem : UserControl
    {
        /// <summary>
        /// Set only in OnLoaded, and only when DataContext is a MacroController. Play and stop
        /// check it for null, while the rename, remove, text-change and menu-opening handlers
        /// expect it to be set.
        /// </summary>
        private MacroController Data;

        private static Brush NewBrush1 = new SolidColorBrush(Color.FromArgb(0xff, 48, 48, 48));
        private static Brush NewBrush2 = new SolidColorBrush(Color.FromArgb(0xff, 64, 64, 64));

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            private set { SetValue(IndexProperty, value); }
        }
        /// <summary>
        /// Defaults to -1, which is also what IndexOf returns when the controller is not in
        /// Favorites. Every change runs OnIndexPropertyChanged.
        /// </summary>
        private static readonly DependencyProperty IndexProperty = DependencyProperty.Register(
            "Index", typeof(int), typeof(MacroBarItem), new UIPropertyMetadata(-1, OnIndexPropertyChanged)
        );

        public Brush CurrentBrush
        {
            get { return (Brush)GetValue(CurrentBrushProperty); }
            set { SetValue(CurrentBrushProperty, value); }
        }
        private static readonly DependencyProperty CurrentBrushProperty = DependencyProperty.Register(
            "CurrentBrush", typeof(Brush), typeof(MacroBarItem), new UIPropertyMetadata(null)
        );

        public MacroBarItem()
        {
            // Hooks Loaded only outside the designer, so the design surface never reads the
            // configuration or wires handlers.
            if(!DesignerProperties.GetIsInDesignMode(this))
            {
                Loaded += OnLoaded;
            }

            InitializeComponent();
        }

        private void UpdateIndex()
        {
        }
        private void StopAll()
        {
            XElement element = new XElement("configuration", new XAttribute("cmd", "stopall"));
            // Carries no value attribute, unlike play and stop, which name one macro by its
            // Identifier.
            using (Xml request = new Xml(element.ToString(SaveOptions.None))) { request.Send("Macros|input:listener", 500); }
        }

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Loaded can fire each time the control re-enters the visual tree. Unsubscribing keeps
            // the wiring below to one run, so a click sends one request rather than one per load.
            Loaded -= OnLoaded;

            if (DataContext != null && DataContext is MacroController)
            {
                Data = (MacroController)DataContext;
                Index = ConfigurationManager.Favorites.IndexOf(Data);
            }

            RenameMenuItem.Click += OnRenameContextMenuItemClicked;
            StopMenuItem.Click += OnStopContextMenuItemClicked;
            StopAllMenuItem.Click += OnStopAllContextmenuItemClicked;
            RemoveMenuItem.Click += OnRemoveContextMenuItemClicked;

            MacroName_Label.TextChanged += OnMacroNameTextChanged;
            ContextMenuOpening += OnContextMenuOpening;
            MouseLeftButtonDown += OnMouseLeftButtonDown;
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks on a disabled macro send nothing.
            if (Data != null && !Data.IsDisabled)
            {
                XElement element = new XElement("configuration", new XAttribute("cmd", "play"), new XAttribute("value", Data.Identifier.ToString()));
                using (Xml request = new Xml(element.ToString(SaveOptions.None))) { request.Send("Macros|input:listener", 500); }
            }
        }
        private void OnRemoveContextMenuItemClicked(object sender, RoutedEventArgs e)
        {
            // Clears the flag before the controller leaves the Favorites list.
            Data.IsFavorite = false;
            ConfigurationManager.Favorites.Remove(Data);
        }
        private void OnStopAllContextmenuItemClicked(object sender, RoutedEventArgs e)
        {
            StopAll();
        }
        private void OnStopContextMenuItemClicked(object sender, RoutedEventArgs e)
        {
            if(Data != null)
            {
                XElement element = new XElement("configuration", new XAttribute("cmd", "stop"), new XAttribute("value", Data.Identifier.ToString()));
                using (Xml request = new Xml(element.ToString(SaveOptions.None))) { request.Send("Macros|input:listener", 500); }
            }
        }
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Both items are reset on every opening and then adjusted. For example, a read-only
            // macro that is playing shows Stop enabled and Rename disabled.
            StopMenuItem.IsEnabled = false;
            RenameMenuItem.IsEnabled = true;

            if (Data.IsReadOnly) { RenameMenuItem.IsEnabled = false; }
            if(Data.IsPlaying) { StopMenuItem.IsEnabled = true; }
        }
        private void OnRenameContextMenuItemClicked(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps exactly one LostKeyboardFocus handler, however many
            // times Rename is chosen.
            MacroName_Label.LostKeyboardFocus -= OnMacroLabelLostFocus;
            MacroName_Label.BeginLabelEdit();
            MacroName_Label.LostKeyboardFocus += OnMacroLabelLostFocus;
        }
        private void OnMacroLabelLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            MacroName_Label.EndLabelEdit();
        }
        private void OnMacroNameTextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            string updatedName = MacroName_Label.Text;
            // Runs on every text change, not only when editing ends, so the controller always
            // holds the label's current text.
            Data.Name = updatedName;
        }

        private static void OnIndexPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This is a static callback, and sender is the instance whose Index changed.
            MacroBarItem parent = (MacroBarItem)sender;

            if(parent != null)
            {
                parent.UpdateIndex();
            }
        }
    }
}

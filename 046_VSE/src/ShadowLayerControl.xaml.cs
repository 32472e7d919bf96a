/*
 * Displays one shadow layer as a row whose check box is two-way bound to the layer's Enabled flag,
 * indented according to its depth. SetLayer must be called before Enabled or LayerIndex is used,
 * because both forward straight to MyLayer and fail while it is null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Windows.Data;
using System.Windows.Media.Animation;
using Components.UI.Styles;
using Framework.UI;
using System.ComponentModel.Design;
using Components.UI.FileBrowsers;
using Microsoft.Win32;
using VSE.Models;

namespace VSE
{
    public partial class ShadowLayerControl : UserControl
    {
        int m_indent = 0;
        /// <summary>
        /// Written by the Indent setter; it holds only a left margin.
        /// </summary>
        public System.Windows.Thickness TabMargin
        {
            set { this.SetValue(TabMarginProperty, value); }
            get { return (System.Windows.Thickness)GetValue(TabMarginProperty); }
        }
        public int Indent
        {
            set
            {
                m_indent = value;
                // The left margin is 20 units per indent level, so Indent 3 gives
                // Thickness(60,0,0,0).
                TabMargin = new System.Windows.Thickness(Framework.UI.FixedConvert.ToDouble(m_indent) * 20, 0, 0, 0);
            }
            get { return m_indent; }
        }
        public Components.LiveSet.Preview.CLR.ShadowLayer MyLayer;
        public bool Enabled
        {
            set { MyLayer.Enabled = value; }
            get { return MyLayer.Enabled; }
        }
        public int LayerIndex
        {
            set { MyLayer.Index = value; }
            get { return MyLayer.Index; }
        }

        public static readonly DependencyProperty TabMarginProperty = DependencyProperty.RegisterAttached("TabMargin", typeof(System.Windows.Thickness), typeof(ShadowLayerControl), new UIPropertyMetadata(new System.Windows.Thickness(0, 0, 0, 0)));


        public ShadowLayerControl()
        {
            InitializeComponent();
        }

        void ToggleRoot()
        {
        }

        public void SetLayer(object layer, RoutedEventHandler parentevent)
        {
            // The type must match exactly, so a subclass or any other object is ignored, while a
            // null layer throws from GetType.
            if (layer.GetType() == typeof(Components.LiveSet.Preview.CLR.ShadowLayer))
            {
                Components.LiveSet.Preview.CLR.ShadowLayer l = layer as Components.LiveSet.Preview.CLR.ShadowLayer;
                MyLayer = l;

                // Visibility is read only once, here, so later changes to UserVisible do not
                // update the control.
                Visibility = MyLayer.UserVisible ? Visibility.Visible : Visibility.Collapsed;

                Binding LayerEnableBinding = new Binding("Enabled");
                LayerEnableBinding.Source = l;
                LayerEnableBinding.Mode = BindingMode.TwoWay;
                LayerEnableBinding.NotifyOnTargetUpdated = true;
                LayerEnableBinding.NotifyOnSourceUpdated = true;
                ShadowEnabledButton.SetBinding(CheckBox.IsCheckedProperty, LayerEnableBinding);
                // The parent's handler runs on both check and uncheck. Calling SetLayer again adds
                // these handlers a second time.
                ShadowEnabledButton.Checked += new RoutedEventHandler(parentevent);
                ShadowEnabledButton.Unchecked += new RoutedEventHandler(parentevent);
            }
        }
    }
}

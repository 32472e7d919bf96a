/*
 * Shows a configuration string as text and raises Click when a mouse button is pressed and then
 * released over it. Pressing arms a flag and leaving the element disarms it. A release fires Click
 * only while the flag is armed, so moving the pointer off the text before releasing cancels the
 * click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PrisaDex.NC1ConnectorConfigurator
{
    public class ConnectorGroup : TextBlock
    {
        public event EventHandler Click;

        public readonly int Index;
        public readonly string Config;

        private bool canClick = false;

        public ConnectorGroup(string config, int index)
        {
            Text = config;
            Index = index;
            Config = config;

            Foreground = (Brush)FindResource("UIForegroundTextBrush");

            MouseUp += NetworkDevice_MouseUp;
            MouseDown += NetworkDevice_MouseDown;
            MouseLeave += NetworkDevice_MouseLeave;
        }

        private void NetworkDevice_MouseDown(object sender, MouseButtonEventArgs e)
        {
            canClick = true;
        }

        private void NetworkDevice_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (canClick)
            {
                // Click receives the mouse-up event arguments as its EventArgs.
                Click?.Invoke(this, e);
            }
        }

        private void NetworkDevice_MouseLeave(object sender, MouseEventArgs e)
        {
            canClick = false;
        }


        /// <summary>
        /// Returns the configuration string, so controls that display this object show that text.
        /// </summary>
        public override string ToString()
        {
            return Config;
        }
    }
}

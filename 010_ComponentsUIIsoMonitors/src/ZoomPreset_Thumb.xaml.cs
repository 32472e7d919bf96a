/*
 * A thumbnail control whose image gets a scale transform followed by a translate transform. It
 * also keeps internal sizes, scale factors, and starting and ending offsets and scales for other
 * code to set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Components.UI.IsoMonitors
{	
	public partial class ZoomPreset_Thumb : UserControl
	{
        internal Double dRealYScaleFactor, dRealXScaleFactor;
        internal Double dHeight, dWidth, dAspectRatio;

        internal Double dEndingOffsetY, dEndingOffsetX;
        internal Double dEndingScaleY, dEndingScaleX;

        internal Double dStartingOffsetY, dStartingOffsetX;
        internal Double dStartingScaleY, dStartingScaleX;

		public ZoomPreset_Thumb()
		{
			// Required to initialize variables
			InitializeComponent();

            // Scale comes first in the group, so translation is applied after scaling and its
            // offsets are not multiplied by the scale.
            TransformGroup tg = new TransformGroup();
            ScaleTransform st = new ScaleTransform();
            tg.Children.Add(st);
            TranslateTransform tt = new TranslateTransform();
            tg.Children.Add(tt);
            imageLiveSet.RenderTransform = tg;            
		}

        internal void ClearOutFields()
        {
            // Resets all thirteen fields to 0 and leaves the transforms on the image as they are.
            this.dRealYScaleFactor = dRealXScaleFactor = dHeight = dWidth = dAspectRatio = dEndingOffsetY = dEndingOffsetX = dEndingScaleY = dEndingScaleX = dStartingOffsetY = dStartingOffsetX = dStartingScaleY = dStartingScaleX = 0.0; 
        }
	}
}

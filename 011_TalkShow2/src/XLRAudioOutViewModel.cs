/*
 * Holds the XLR audio output settings, a gain and a source choice, as WPF dependency properties,
 * plus a VU meter value. Changes to Gain and Source raise DataChanged with EventArgs.Empty, so
 * listeners learn only that something changed and must reread the properties. VULevels has no
 * callback and raises nothing.
 */
using System;
using Framework.UI.Video;
using System.Windows;
using FrameWork.Data.Switcher;
using Components.UI.RemoteCapture.Workspaces;
using Components.UI.RemoteCapture;
using Components.UI.Ext;
using Framework.UI.Admin;
using Framework.UI.Video.AudioMixer;


namespace TalkShow2
{
    public class XLRAudioOutViewModel : DependencyObject
    {
        /// <summary>
        /// Source stores these as an int, so the default 0 is Src_FollowPhones, and Count (3) is
        /// the number of choices.
        /// </summary>
        public enum SourceEnum
        {
            Src_FollowPhones,
            Src_Calls_1and2,
            Src_Calls_3and4,
            Count
        }

        /// <summary>
        /// Event that is raised when any of the properties in this data set changes.
        /// </summary>
        public EventHandler DataChanged;



            #region  DependencyProperties

        public static readonly DependencyProperty VULevelsProperty = DependencyProperty.Register("VULevels", typeof(VuLevel), typeof(XLRAudioOutViewModel),
            new UIPropertyMetadata(null));

        public VuLevel VULevels
        {
            get { return (VuLevel)GetValue(VULevelsProperty); }
            set { SetValue(VULevelsProperty, value); }
        }

        /// <summary>
        /// Defaults to 1.0; no range is enforced on the value here.
        /// </summary>
        public static readonly DependencyProperty GainProperty = DependencyProperty.Register("Gain", typeof(double), typeof(XLRAudioOutViewModel),
            new UIPropertyMetadata(1.0, OnDataChanged));

        public double Gain
        {
            get { return (double)GetValue(GainProperty); }
            set { SetValue(GainProperty, value); }
        }

        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(int), typeof(XLRAudioOutViewModel),
            new UIPropertyMetadata(0, OnDataChanged));

        public int Source
        {
            get { return (int)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        #endregion

        /// <summary>
        /// Reached for Gain and Source only; the handler is called synchronously on the thread that
        /// set the property.
        /// </summary>
        private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XLRAudioOutViewModel theViewModel = d as XLRAudioOutViewModel;
            if (theViewModel != null)
            {
                if (theViewModel.DataChanged != null)
                {
                    theViewModel.DataChanged(theViewModel, EventArgs.Empty);
                }
            }
        }

    }
}

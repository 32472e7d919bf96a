/*
 * Holds talkback settings: headset and return gains, the talkback channel, per-caller and
 * all-caller talkback switches, plus VU meters and an external input controller. Changes to the
 * gains, the channel and the all-callers switch pass their DependencyPropertyChangedEventArgs to
 * DataChanged, so a listener can tell which property changed and its old and new values. The VU
 * levels and the controller have no change callback, so updating them raises no DataChanged. The
 * collections are plain properties whose contents are not watched here.
 */
using System;
using System.Collections.ObjectModel;
using Framework.UI.Video;
using System.Windows;
using Components.UI.Ext;
using Framework.UI.Video.AudioMixer;


namespace TalkShow2
{
    public class AudioTalkbackViewModel : DependencyObject
    {
        /// <summary>
        /// Event that is raised when any of the properties in this data set changes.
        /// </summary>
        public DependencyPropertyChangedEventHandler DataChanged;



            #region DefaultSelectedOperator DependencyProperties

        public static readonly DependencyProperty HeadsetVULevelProperty = DependencyProperty.Register("HeadsetVULevel", typeof(VuLevel), typeof(AudioTalkbackViewModel),
            new UIPropertyMetadata(null));

        public VuLevel HeadsetVULevel
        {
            get { return (VuLevel)GetValue(HeadsetVULevelProperty); }
            set { SetValue(HeadsetVULevelProperty, value); }
        }

        public static readonly DependencyProperty HeadsetGainProperty = DependencyProperty.Register("HeadsetGain", typeof(double), typeof(AudioTalkbackViewModel),
            new UIPropertyMetadata(1.0, OnDataChanged));

        public double HeadsetGain
        {
            get { return (double)GetValue(HeadsetGainProperty); }
            set { SetValue(HeadsetGainProperty, value); }
        }

        /// <summary>
        /// Registered under the name TalkbackAudioSourceController, matching the CLR property, so
        /// bindings use that name even though the field is spelled Talkbalk;
        /// TalkbalkReturnGainProperty is named the same way.
        /// </summary>
        public static readonly DependencyProperty TalkbalkAudioSourceControllerProperty = DependencyProperty.Register("TalkbackAudioSourceController", typeof(ExternalInputSourceController), typeof(AudioTalkbackViewModel),
            new UIPropertyMetadata(null));

        public ExternalInputSourceController TalkbackAudioSourceController
        {
            get { return (ExternalInputSourceController)GetValue(TalkbalkAudioSourceControllerProperty); }
            set { SetValue(TalkbalkAudioSourceControllerProperty, value); }
        }

        public static readonly DependencyProperty TalkbackChannelProperty = DependencyProperty.Register("TalkbackChannel", typeof(int), typeof(AudioTalkbackViewModel),
            new UIPropertyMetadata(0, OnDataChanged));

        public int TalkbackChannel
        {
            get { return (int)GetValue(TalkbackChannelProperty); }
            set { SetValue(TalkbackChannelProperty, value); }
        }
        /// <summary>
        /// Plain auto-property that stays null until its owner assigns it, since the class declares
        /// no constructor; replacing it or editing its items raises no DataChanged.
        /// </summary>
        public ObservableCollection<int> TalkbackChannels
        {
            get;
            set;
        }

        public static readonly DependencyProperty TalkbackReturnVULevelProperty = DependencyProperty.Register("TalkbackReturnVULevel", typeof(VuLevel), typeof(AudioTalkbackViewModel),
         new UIPropertyMetadata(null));

        public VuLevel TalkbackReturnVULevel
        {
            get { return (VuLevel)GetValue(TalkbackReturnVULevelProperty); }
            set { SetValue(TalkbackReturnVULevelProperty, value); }
        }

        public static readonly DependencyProperty TalkbalkReturnGainProperty = DependencyProperty.Register("TalkbackReturnGain", typeof(double), typeof(AudioTalkbackViewModel),
            new UIPropertyMetadata(1.0, OnDataChanged));

        public double TalkbackReturnGain
        {
            get { return (double)GetValue(TalkbalkReturnGainProperty); }
            set { SetValue(TalkbalkReturnGainProperty, value); }
        }



        /// <summary>
        /// Forwards e unchanged, so a handler can check e.Property and act only on, say, a
        /// HeadsetGain change from 1.0 to 0.5.
        /// </summary>
        private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AudioTalkbackViewModel theViewModel = d as AudioTalkbackViewModel;
            if (theViewModel != null)
            {
                if (theViewModel.DataChanged != null)
                {
                    theViewModel.DataChanged(theViewModel, e);
                }
            }
        }

        /// <summary>
        /// Kept apart from TalkbackAllCallers: nothing here keeps the two in step, and edits to
        /// these items raise no DataChanged.
        /// </summary>
        public ObservableCollection<Boolean> TalkbackToCaller
        {
            get;
            set;
        }

        public static readonly DependencyProperty TalkbackAllCallersProperty = DependencyProperty.Register("TalkbackAllCallers", typeof(bool), typeof(AudioTalkbackViewModel),
            new UIPropertyMetadata(false, OnDataChanged));

        public bool TalkbackAllCallers
        {
            get { return (bool)GetValue(TalkbackAllCallersProperty); }
            set { SetValue(TalkbackAllCallersProperty, value); }
        }

        #endregion
    }
}

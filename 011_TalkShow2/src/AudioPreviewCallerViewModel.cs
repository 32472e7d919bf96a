/*
 * Holds the headphone preview choice for caller feeds, a gain and a source index, as WPF
 * dependency properties whose changes raise DataChanged. The source index follows PhonesSourceEnum
 * order, alternating caller and return feeds. GetMixerInputForPhonesSource maps the index to a
 * mixer input number using the caller count fixed at construction.
 */
using System;
using System.Windows;

namespace TalkShow2
{
    public class AudioPreviewCallerViewModel : DependencyObject
    {
        /// <summary>
        /// Order matters: the first eight entries alternate between a caller feed (even) and its
        /// return feed (odd), which GetMixerInputForPhonesSource relies on. Count is the number of
        /// entries before it.
        /// </summary>
        public enum PhonesSourceEnum
        {
            PhSrc_Call1,
            PhSrc_Ret1,
            PhSrc_Call2,
            PhSrc_Ret2,
            PhSrc_Call3,
            PhSrc_Ret3,
            PhSrc_Call4,
            PhSrc_Ret4,
            PhSrc_Calls_1and2,
            PhSrc_Calls_3and4,
            Count
        }

        /// <summary>
        /// Event that is raised when any of the properties in this data set changes.
        /// </summary>
        public EventHandler DataChanged;

        #region PhonesSource DependencyProperties

        public static readonly DependencyProperty PhonesGainProperty = DependencyProperty.Register("PhonesGain", typeof(double), typeof(AudioPreviewCallerViewModel),
            new UIPropertyMetadata(0.0, OnDataChanged));

        public double PhonesGain
        {
            get { return (double)GetValue(PhonesGainProperty); }
            set { SetValue(PhonesGainProperty, value); }
        }

        public static readonly DependencyProperty PhonesSourceProperty = DependencyProperty.Register("PhonesSource", typeof(int), typeof(AudioPreviewCallerViewModel),
            new UIPropertyMetadata(0, OnDataChanged));

        public int PhonesSource
        {
            get { return (int)GetValue(PhonesSourceProperty); }
            set { SetValue(PhonesSourceProperty, value); }
        }

        /// <summary>
        /// With four callers, PhSrc_Ret2 (3) is odd, so the result is 4 + 3/2 = 5; PhSrc_Call3 (4)
        /// is even, so the result is 4/2 = 2. Entries after the first eight go through the same
        /// arithmetic.
        /// </summary>
        public int GetMixerInputForPhonesSource()
        {
            if ((PhonesSource % 2) == 0)
            {
                // Even Numbers are for Caller Feeds
                return (PhonesSource / 2);
            }

            //Odd Numbers are for Return Feeds so they are offset by the number of callers
            return (NumCallers + (PhonesSource / 2));
        }
        #endregion

        private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AudioPreviewCallerViewModel theViewModel = d as AudioPreviewCallerViewModel;
            if(theViewModel != null)
            {
                if (theViewModel.DataChanged != null)
                {
                    theViewModel.DataChanged(theViewModel, EventArgs.Empty);
                }
            }
        }

        public int NumCallers { get; private set; }

        public AudioPreviewCallerViewModel(int numCallers)
        {
            NumCallers = numCallers;
        }
    }

}

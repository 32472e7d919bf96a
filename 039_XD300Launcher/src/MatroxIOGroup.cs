/*
 * Groups one channel layout's input and output channel counts, its index and the radio button that
 * stands for it; the constructor sets all four, and each can be set later.
 */
using System;
using System.Windows.Controls;

namespace XD300_Launcher
{
    public class MatroxIOGroup
    {
        public MatroxIOGroup(int numInChannels, int numOutChannels, int index, RadioButton radioButton)
        {
            NumInChannels = numInChannels;
            NumOutChannels = numOutChannels;
            Index = index;
            StandardRadioButton = radioButton;
        }
        public int Index { get; set; }
        public int NumInChannels { get; set; }
        public int NumOutChannels { get; set; }
        public RadioButton StandardRadioButton { get; set; }
    }

}

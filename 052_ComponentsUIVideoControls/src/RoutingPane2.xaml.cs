using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Components.UI.VideoControls
{
    public class MaskChangedEventArgs : EventArgs
    {
        public int Index { get; set; }
        public int InputChannel { get; set; }
        public int OutputChannel { get; set; }
        public int Vol { get; set; }
    }

    /// <summary>
    /// Interaction logic for RoutingPane2.xaml
    /// </summary>
    public partial class RoutingPane2 : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Default of 8 channels; reads are capped at MAX_CHANNELS.
        /// </summary>
        public static readonly DependencyProperty NumChannelsProperty = DependencyProperty.Register("NumChannels", typeof(int), typeof(RoutingPane2), new PropertyMetadata(8));
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(BitArray), typeof(RoutingPane2), new PropertyMetadata(null, new PropertyChangedCallback(OnDataChanged)));

        private bool _HasLoaded = false;

        const int MAX_CHANNELS = 16;
        /// <summary>
        /// Kept false while InitializeComponent runs so building the control raises no mask events.
        /// </summary>
        public bool AllowMasksChangedEvent = false;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Delegate and event for notification to platform when switcher mask has changed.
        /// </summary>
        public delegate void MaskChanged(object sender, MaskChangedEventArgs e);
        public event MaskChanged MaskHaveChanged;

        public RoutingPane2()
        {
            AllowMasksChangedEvent = false;
            InitializeComponent();
            AllowMasksChangedEvent = true;
        }

        private void TheRoutingPane_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_HasLoaded)
            {
                Init();
                _HasLoaded = true;
            }
        }

        /// <summary>
        /// The set accessor writes NumChannels without a cap; only reads are limited to 16.
        /// </summary>
        public int NumChannelsForRoutingPane
        {
            get
            {
                if ((int)GetValue(NumChannelsProperty) <= MAX_CHANNELS)
                    return NumChannels;
                return MAX_CHANNELS;
            }
            set
            {
                SetValue(NumChannelsProperty, value);
            }
        }

        public int NumChannels
        {
            get
            {
                return (int)GetValue(NumChannelsProperty);
            }
            set
            {
                SetValue(NumChannelsProperty, value);
            }
        }

        private int _routingPaneHeight;

        public int RoutingPaneHeight
        {
            get 
            { 
                return _routingPaneHeight; 
            }
            set 
            { 
                if (_routingPaneHeight == value)
                    return;
                _routingPaneHeight = value;
                NotifyPropertyChanged("RoutingPaneHeight");
            }
        }

        private double _checkBoxesRowHeight;
        public double CheckBoxesRowHeight
        {
            get 
            { 
                return _checkBoxesRowHeight; 
            }
            set 
            { 
                if (_checkBoxesRowHeight == value)
                    return;
                _checkBoxesRowHeight = value;
                NotifyPropertyChanged("CheckBoxesRowHeight");
            }
        }

        /// <summary>
        /// Sizes fixed for 4, 8 and 16 channels; any other count gets the 16-channel size.
        /// </summary>
        public int RoutingPaneWidth
        {
            get
            {
                if (NumChannels == 4)
                    return 64;
                else if (NumChannels == 8)
                    return 128;
                else
                    return 271;
            }
        }

        public double RoutingLayoutGridRowHeight
        {
            get
            {
                if (NumChannels == 4)
                    return 65 + 7;
                else if (NumChannels == 8)
                    return 130 + 15;
                else
                    return 257 + 34;
            }
        }

        public double RoutingLayoutGridColumnWidth
        {
            get
            {
                if (NumChannels == 4)
                    return 57 + 6;
                else if (NumChannels == 8)
                    return 114 + 13;
                else
                    return 240 + 32;
            }
        }

        public bool FireEventMaskHaveChanged { get; set; }

        /// <summary>
        /// Each row of the matrix is represented by an ObservableCollection of 
        /// of bools. Whenever one of these bools is changed, the associated
        /// Data bit needs to be updated as well.
        /// 
        /// Since the Data bit array is the array we really want to use, just set the 
        /// corresponding bit it in the property BitArray.
        /// 
        /// N.B. We must compute the array index differently depending on whether 
        /// we're displaying 4x4 or 16x16
        /// </summary>
        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            var obsColl = sender as ObservableCollection<bool>;  // Can be 4 or 8 bool's
            int iOut = Bits.IndexOf(obsColl);  // The output index
            int iIn = e.NewStartingIndex;  // The input index
            // The stride is the channel count, unlike RoutingPane's fixed 8. With 4 channels,
            // output 1 and input 2 give index 6.
            int DataIndex = (iOut * NumChannelsForRoutingPane) + iIn;  // The index into the DataBitArray

            // Based on what's in the collection, set the bitarray.
            if (obsColl[iIn])
            {
                // Writes into the BitArray itself, not a new one, so OnDataChanged does not fire
                // and no feedback loop occurs. Skipped while Data is unset or shorter than channels
                // squared.
                if (Data != null && DataIndex < Data.Count)
                    Data[DataIndex] = true;
            }
            else
            {
                if (Data != null && DataIndex < Data.Count)
                    Data[DataIndex] = false;
            }

            // This branch only gets called when individual checkboxes get clicked and don't want to update unnecessarily
            // when the mask property gets updated.
            if( AllowMasksChangedEvent )
            {
                // A checkbox change is a Replace, so NewItems holds the single new value.
                int vol = ((bool)e.NewItems[0]) == true ? 1 : 0;

                if (MaskHaveChanged != null)
                    MaskHaveChanged(this, new MaskChangedEventArgs() { Index = DataIndex, InputChannel=iIn, OutputChannel=iOut, Vol = vol });
            }

        }

        /// <summary>
        /// When Data, which is the entire array of routing masks, changes, we need to
        /// update the individual elements to reflect the change. Individual elements are
        /// 1st-level elements of the Bits data structure.
        /// </summary>
        public void UpdateCollection(BitArray bitArray)
        {
            int CB_iOut, CB_iIn;  // CheckBox indexes into Bits
            int numChan = NumChannelsForRoutingPane;
            // Bits past channels squared have no cell and are ignored.
            for (int i = 0; i < Math.Min(bitArray.Count, numChan * numChan); i++)
            {
                CB_iOut = i / numChan;
                CB_iIn = i % numChan;
                if (_Bits[CB_iOut][CB_iIn] != bitArray[i])
                {
                    _Bits[CB_iOut][CB_iIn] = bitArray[i];
                }
            }
        }

        public BitArray Data
        {
            get
            {
                return (BitArray)GetValue(DataProperty);
            }
            set
            {
                SetValue(DataProperty, value);
            }
        }

        private List<ObservableCollection<bool>> _Bits;
        public List<ObservableCollection<bool>> Bits
        {
            get { return _Bits; }
            set { _Bits = value; }
        }

        /// <summary>
        /// Initialize all the individual masks of the routing pane and the routing pane height, which
        /// is used to scale the routing pane to fit the requested number of channels. Each mask
        /// gets the OnCollectionChanged event assigned to it.
        /// </summary>
        protected void Init()
        {
            _Bits = new List<ObservableCollection<bool>>();
            for (int i = 0; i < NumChannelsForRoutingPane; i++)
            {
                ObservableCollection<bool> oc = new ObservableCollection<bool>();
                for (int j = 0; j < NumChannelsForRoutingPane; j++)
                {
                    oc.Add(false);
                }
                _Bits.Add(oc);
                _Bits.Last().CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnCollectionChanged);
            }
            NotifyPropertyChanged("Bits");
            if (Data != null)
                OnDataChanged(this, new DependencyPropertyChangedEventArgs());
            // The heights match the 4, 8 and 16 cases of the width properties.
            RoutingPaneHeight = NumChannels == 4 ? 70 : NumChannels == 8 ? 145 : 288;
            // Uses NumChannels, not the capped count. 145 / 8 gives 18, since both are int before
            // the result goes to the double.
            CheckBoxesRowHeight = RoutingPaneHeight / NumChannels;
        }

        /// <summary>
        /// When Data, which is the big array of mask bits, changes, we need to update the 
        /// individual bits to reflect the new matrix.
        /// </summary>
        private static void OnDataChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var routPane = sender as RoutingPane2;
            if (routPane != null)
            {
                if (routPane._Bits != null)
                {
                    int iCol = 0, iRow = 0;
                    int nNumChannels = routPane.NumChannelsForRoutingPane;
                    // Same layout as UpdateCollection: row = i / channels, column = i % channels.
                    // Bits past channels squared have no cell and are ignored.
                    int count = Math.Min(routPane.Data.Count, nNumChannels * nNumChannels);
                    bool allowEvent = routPane.AllowMasksChangedEvent;
                    routPane.AllowMasksChangedEvent = false;
                    for (int i = 0; i < count; i++)
                    {
                        iCol = i / nNumChannels;  // Which collection in Bits
                        iRow = i % nNumChannels;  // The bool in the ObservableCollection
                        if (routPane._Bits[iCol][iRow] != routPane.Data[i])
                        {
                            routPane._Bits[iCol][iRow] = routPane.Data[i];
                        }
                    }
                    routPane.AllowMasksChangedEvent = allowEvent;
                }
            }
        }

        protected void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}

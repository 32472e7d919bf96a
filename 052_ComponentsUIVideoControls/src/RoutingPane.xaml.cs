using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Interaction logic for RoutingPane.xaml
    /// </summary>
    public partial class RoutingPane : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// A 64-bit mask laid out as 8 rows of 8 bits: bit row*8 + column.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(ulong), typeof(RoutingPane), new PropertyMetadata((System.UInt64)0, new PropertyChangedCallback(OnDataChanged)));

        public static readonly DependencyProperty NumChannelsProperty = DependencyProperty.Register("NumChannels", typeof(int), typeof(RoutingPane), new PropertyMetadata(4));

        public System.UInt64 Data
        {
            get
            {
                return (System.UInt64)GetValue(DataProperty);
            }
            set
            {
                SetValue(DataProperty, value);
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

        /// <summary>
        /// Capped at 8 because the ulong mask only holds 8 rows of 8 bits.
        /// </summary>
        public int NumChannelsForRoutingPane
        {
            get
            {
                if (NumChannels <= 8)
                    return NumChannels;
                return 8;
            }
            set
            {
                // Writes to NumChannels itself, so the cap applies only when reading.
                SetValue(NumChannelsProperty, value);
            }
        }

        private List<ObservableCollection<bool>> _Bits;
        public List<ObservableCollection<bool>> Bits
        {
            get { return _Bits; }
            set { _Bits = value; }
        }

        protected bool _HasLoaded = false;

        public event PropertyChangedEventHandler PropertyChanged;

        public RoutingPane()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loaded can fire more than once, such as after the control is taken out of the tree and
        /// added back; the grid is built only once.
        /// </summary>
        private void TheRoutingPane_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_HasLoaded)
            {
                Init();
                _HasLoaded = true;
            }
        }

        /// <summary>
        /// Bits is rebuilt with every cell taken from the current Data mask, so a mask set
        /// earlier shows at once.
        /// </summary>
        protected void Init()
        {
            _Bits = new List<ObservableCollection<bool>>();
            for (int i = 0; i < NumChannelsForRoutingPane; i++)
            {
                ObservableCollection<bool> oc = new ObservableCollection<bool>();
                for (int j = 0; j < NumChannelsForRoutingPane; j++)
                {
                    oc.Add(((Data >> (i * 8 + j)) & (UInt64)1) == (UInt64)1);
                }
                _Bits.Add(oc);
                _Bits.Last().CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnCollectionChanged);
            }
            NotifyPropertyChanged("Bits");
        }

        /// <summary>
        /// Each row of the matrix is represented by an ObservableCollection of 
        /// of bools. Whenever one of these bools is changed, the associated
        /// Data bit needs to be updated as well.
        /// </summary>
        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            var obsColl = sender as ObservableCollection<bool>;
            int iMask = Bits.IndexOf(obsColl);
            int iBit = e.NewStartingIndex;
            // The stride is always 8, whatever the channel count. Row 2, column 3 gives bit 19.
            UInt64 bitnum = ((UInt64)1 << (iMask * 8 + iBit));
            if (obsColl[iBit])
            {
                // Setting Data fires OnDataChanged, which writes cells only where they differ, so
                // this does not loop.
                Data |= bitnum;
            }
            else
            {
                Data &= ~bitnum;
            }
        }

        /// <summary>
        /// When Data, which is the mask that represents all the individual
        /// bits in the matrix, changes, we need to update the individual bits
        /// to reflect the new matrix.
        /// </summary>
        private static void OnDataChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var routPane = sender as RoutingPane;
            if (routPane != null)
            {
                if (routPane._Bits != null)
                {
                    int iCol = 0, iRow = 0;
                    // Only cells inside the channel count are touched; higher bits in Data are
                    // ignored.
                    for (int i = 0; i < 64; i++)
                    {
                        iCol = i / 8;  // Which collection in Bits
                        iRow = i % 8;  // The bool in the ObservableCollection
                        if ((iCol < routPane.NumChannelsForRoutingPane) && (iRow < routPane.NumChannelsForRoutingPane) &&
                            (routPane._Bits[iCol][iRow] != (((routPane.Data >> i) & (UInt64)1) == (UInt64)1)))
                        {
                            routPane._Bits[iCol][iRow] = ((routPane.Data >> i) & (UInt64)1) == 1;
                        }
                    }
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

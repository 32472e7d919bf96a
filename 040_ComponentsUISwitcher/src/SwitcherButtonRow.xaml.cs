/*
 * A WPF row control that shows a grid of SwitcherButton controls and forwards its row state to an
 * IViewModelSwitcherRow. That state covers the input names, row index, selected input and color
 * input source, so the view model must be assigned before any of them are read or written. The
 * helper methods read the buttons directly from the children of SwitcherBtnGrid. They list the
 * buttons, find the checked one, or hide virtual-input buttons when re-entrancy is off. A
 * frame-buffer count shared by all rows is fixed once, based on the product type.
 */
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces.Constants;
using FrameWork.Versions.Base.CLR;
using FrameWork.Versions.CLR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Diagnostics;

namespace Components.UI.Switcher
{
    /// <summary>
    /// Interaction logic for SwitcherButtonRow.xaml
    /// </summary>
    public partial class SwitcherButtonRow : UserControl, IUISwitcherRow, IViewModelSwitcherRow, IViewSwitcherRow
    {
        public static readonly int TotalNumOfFrmBfrs;
        static SwitcherButtonRow()
        {
            // Evaluated once per process: 3 when Access.ProductType() reports OVERDRIVE, otherwise
            // 1.
            TotalNumOfFrmBfrs = (Access.ProductType() == ProductType.OVERDRIVE)? 3 : 1;
        }
        /// <summary>
        /// Guards the Loaded handler, because WPF raises Loaded again each time the control is
        /// re-attached to a visual tree.
        /// </summary>
        private bool m_Loaded = false;
        private List<SwitcherButton> switButtonList = new List<SwitcherButton>();
        public SwitcherButtonRow()
        {
            InitializeComponent();
            Access.ProductType();
        }
        /// <summary>
        /// These properties read and write through ViewModelSwitcherRow, so they throw
        /// NullReferenceException while it is unset.
        /// </summary>
        public string RowNamedInput { get => ViewModelSwitcherRow.RowNamedInput; set => ViewModelSwitcherRow.RowNamedInput = value; }
        public string RowInput { get => ViewModelSwitcherRow.RowInput; set => ViewModelSwitcherRow.RowInput = value; }
        /// <summary>
        /// T-Bar 1, T-Bar2, T-BAR3, etc...
        /// </summary>
        public int RowIndex { get => ViewModelSwitcherRow.RowIndex; set => ViewModelSwitcherRow.RowIndex = value; }
        public string SelectedNameInput { get => ViewModelSwitcherRow.SelectedNameInput; set => ViewModelSwitcherRow.SelectedNameInput = value; }
        public int? SelectedInput { get => ViewModelSwitcherRow.SelectedInput; set => ViewModelSwitcherRow.SelectedInput = value; }
        /// <summary>
        /// Registered without metadata, so GroupColor is null until set.
        /// </summary>
        public static readonly DependencyProperty GroupColorProperty = DependencyProperty.Register("GroupColor", typeof(Brush), typeof(SwitcherButtonRow));
        public Brush GroupColor
        {
            get
            {
                return (Brush)GetValue(GroupColorProperty);
            }
            set
            {
                SetValue(GroupColorProperty, value);
            }
        }
        /// <summary>
        /// CurrentFrmBfrIndex, CurrentFrmBfrName and IsInFXViewMode only hold state for other code,
        /// and nothing in this class reads them.
        /// </summary>
        public int CurrentFrmBfrIndex { get; set; }
        public string CurrentFrmBfrName { get; set; }
        /// <summary>
        /// Must be assigned before any forwarding property or Detach is used.
        /// </summary>
        public IViewModelSwitcherRow ViewModelSwitcherRow { get; set; }
        public IColorInputSource ColorInputSource 
        { 
            get => ViewModelSwitcherRow.ColorInputSource; 
            set => ViewModelSwitcherRow.ColorInputSource = value; 
        }
        public void Detach()
        {
            // Clears only the view model's ColorInputSource, and the view model itself stays
            // attached.
            ViewModelSwitcherRow.ColorInputSource = null;
        }
        /// <summary>
        /// Only the first Loaded event sets m_Loaded, and later ones return at once.
        /// </summary>
        private void The8000RowItself_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_Loaded)
            {
                // already initialized
                return;
            }
            m_Loaded = true;
        }
        
        /// <summary>
        /// DebuggerStepThrough makes the debugger step over these helpers.
        /// </summary>
        [DebuggerStepThrough]
        public List<SwitcherButton> GetSwitcherButtons() 
        {
            if (SwitcherBtnGrid.Children == null || SwitcherBtnGrid.Children.OfType<SwitcherButton>()==null || SwitcherBtnGrid.Children.OfType<SwitcherButton>().Count() == 0)
            {//there are no buttons...
                return new List<SwitcherButton>();
            }
            // Returns a new list in the grid's child order, holding only the SwitcherButton
            // children. An empty grid gives an empty list, never null, and changing the returned
            // list does not touch the grid.
            return SwitcherBtnGrid.Children.OfType<SwitcherButton>().ToList();
        }
        [DebuggerStepThrough]
        public SwitcherButton GetSelectedSwitcherButton() 
        {
            // The first checked button in child order wins, and null means none is checked.
            // IsChecked.Value throws if a button is in the indeterminate (null) state.
            SwitcherButton Sel_SB = null;
            foreach (SwitcherButton sb in GetSwitcherButtons())
            {
                if (sb.IsChecked.Value == true)
                {
                    Sel_SB = sb;
                    break;
                }
            }
            return Sel_SB;
        }
        /// <summary>
        /// Hides the virtual input buttons when re-entrancy is disabled.
        /// </summary>
        [DebuggerStepThrough]
        public void CheckReEntrency()
        {
            // This only ever collapses buttons. If ReEntrancy_Enabled turns true later, this
            // method does not make them visible again.
            if (!Components.UI.Switcher.Entities.Versioning.ReEntrancy_Enabled)
            {
                //Make the "Virtual Input" Buttons invisible
                GetSwitcherButtons().ForEach(sb => { if (sb.Type == ColumnType.VirtualInput) { sb.Visibility = Visibility.Collapsed; } });
            }
        }
        public bool IsInFXViewMode { get; set; }
    }
}

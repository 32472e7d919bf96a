/*
 * Serves as one bindable column header for a Dante channel group, and its expanded state drives
 * the owning MatrixView. Expanding a label writes its GroupIndex to the parent's
 * SelectedDanteGroup, which rebuilds the headers and the mapping grid. Collapsing the label of the
 * selected group resets the selection to -1. Changes to IsExpanded and HasExpander are announced
 * through PropertyChanged; Text is not.
 */
using Components.UI.Controls;
using Framework.UI;
using System.ComponentModel;
using System.Reflection.Emit;
using System.Security.Principal;
using System.Windows.Input;

namespace NdiToDante
{
    public class DanteLabel : INotifyPropertyChanged
    {
        private string _Text = "";
        private bool _HasExpander = true;
        private bool _IsExpanded = false;
        private MatrixView _Parent;
        public event PropertyChangedEventHandler PropertyChanged;
        public string Text
        {
            get
            { return _Text; }
            set
            {
                _Text = value;
            }
        }

        public bool IsExpanded
        {
            get { return _IsExpanded; }
            set
            {
                // Only a real change notifies and touches the parent, so re-assigning the current
                // value does nothing.
                if (_IsExpanded != value)
                {
                    _IsExpanded = value;
                    NotifyPropertyChanged("IsExpanded");
                    if (IsExpanded)
                    {
                        _Parent.SelectedDanteGroup = this.GroupIndex;
                    }
                    else if (_Parent.SelectedDanteGroup == this.GroupIndex)
                    {
                        // The selection is cleared only when this label's group is the selected
                        // one, so collapsing some other label leaves the current selection alone.
                        _Parent.SelectedDanteGroup = -1;
                    }
                }
            }
        }

        public int GroupIndex { get; set; }
        public bool HasExpander
        {
            get { return _HasExpander; }
            set
            {
                if (_HasExpander != value)
                {
                    _HasExpander = value;
                    NotifyPropertyChanged("HasExpander");
                }
            }
        }
        public DanteLabel(string text, int groupIndex, bool hasExpander, bool isExpanded, MatrixView parent)
        {
            Text = text;
            GroupIndex = groupIndex;
            // _Parent must be set before IsExpanded, because the IsExpanded setter writes to the
            // parent. When DanteLabels builds the expanded label, the parent already holds that
            // group, so the parent's setter sees no change and does not rebuild again.
            _Parent = parent;
            HasExpander = hasExpander;
            IsExpanded = isExpanded;
        }

        /// <summary>
        /// A new command object is created on each read; it ignores the command parameter and can
        /// always execute.
        /// </summary>
        public ICommand ToggleExpanderCommand { get { return new DelegateCommand(() => { ToggleExpander(); }); } }

        public void ToggleExpander()
        {
            IsExpanded = !IsExpanded;
        }

        protected void NotifyPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(prop));
        }

    }
}

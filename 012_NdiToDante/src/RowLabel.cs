/*
 * Backs one expandable row heading in a matrix view. Expanding it makes its row the parent's
 * selected row, and collapsing it clears that selection only if this row still holds it. Changes
 * to the expander and expanded state raise change notifications, and the toggle command flips the
 * expanded state.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace NdiToDante
{
    public class RowLabel : INotifyPropertyChanged
    {
        private string _Text = "";
        private bool _IsExpanded;
        private bool _HasExpander = true;
        private MatrixView _Parent;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Text
        {
            get { return _Text; }
            set { _Text = value; }
        }

        public bool IsExpanded
        {
            get { return _IsExpanded; }
            set
            {
                // Unchanged values are ignored, so no notification or selection change is
                // repeated.
                if (_IsExpanded != value)
                {
                    _IsExpanded = value;
                    NotifyPropertyChanged("IsExpanded");

                    if (IsExpanded)
                    {
                        _Parent.SelectedRowIndex = RowIndex;
                    }
                    else if (_Parent.SelectedRowIndex == this.RowIndex)
                    {
                        _Parent.SelectedRowIndex = -1;
                    }
                }
            }
        }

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

        // Which matrix row does this label correspond to
        public int RowIndex { get; set; }

        public RowLabel(string text, int index, bool hasChildren, bool isExpanded, MatrixView parent)
        {
            Text = text;
            RowIndex = index;
            // _Parent is assigned before IsExpanded because expanding in the setter writes the
            // parent's SelectedRowIndex.
            _Parent = parent;
            HasExpander = hasChildren;
            IsExpanded = isExpanded;
        }
        
        public ICommand ToggleExpanderCommand
        {
            get
            {
                // Each read returns a new command bound to ToggleExpander.
                return new DelegateCommand(this.ToggleExpander);
            }
        }

        public void ToggleExpander()
        {
            IsExpanded = !IsExpanded;
        }

        protected void NotifyPropertyChanged(String prop)
        {
            // Nothing is raised while no handler is attached.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }
}

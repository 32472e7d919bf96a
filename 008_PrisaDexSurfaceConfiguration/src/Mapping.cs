/*
 * Represents one entry in a reorderable list and raises change notifications for its properties.
 * Source records its first non-"blank" value as DefSource, and IsBlank records its first value as
 * OriginalBlankState. ResetDefSource lets a new default be recorded. NewIndex is the entry's
 * position in the shared Owner list, and setting it moves the entry and notifies every entry.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Components.UI.SurfaceCommManager;

namespace PrisaDex.SurfaceConfiguration
{
    public class Mapping : INotifyPropertyChanged
    {
        private string _source;
        /// <summary>
        /// Null means no default has been recorded yet, and the getter then returns an empty
        /// string.
        /// </summary>
        private SetOnce<string> _defSource;
        private bool _isBlank = false;
        private bool _showIsBlank = false;
        private SetOnce<bool?> _originalBlankState;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Source
        {
            get
            {
                return _source;
            }
            set
            {
                _source = value;
                // A value of "blank" is stored in Source but never recorded as the default.
                if (value != "blank")
                    DefSource = value;
            }
        }

        public string DefSource
        {
            get
            {
                return _defSource?.Value ?? string.Empty;
            }
            set
            {
                // Only the first assignment after construction or a reset is kept. Setting Source
                // to "A" and then "B" leaves DefSource as "A".
                if (_defSource == null)
                {
                    _defSource = new SetOnce<string>();
                    _defSource.Value = value;
                }
            }
        }

        public int OldIndex { get; set; }
        public int UserIndex { get; set; }
        public int DisplayIndex { get; set; }

        public bool IsBlank
        {
            get
            {
                return _isBlank;
            }
            set
            {
                _isBlank = value;
                // OriginalBlankState keeps only the first value, so setting IsBlank to true and
                // then false leaves it true.
                OriginalBlankState = value;
            }
        }

        public bool ShowIsBlank
        {
            get
            {
                return _showIsBlank;
            }
            set
            {
                _showIsBlank = value;
            }
        }

        public bool? OriginalBlankState
        {
            get
            {
                return _originalBlankState?.Value ?? null;
            }
            set
            {
                if (_originalBlankState == null)
                {
                    _originalBlankState = new SetOnce<bool?>();
                    _originalBlankState.Value = value;
                }
            }
        }

        public IList<Mapping> Owner { get; set; }

        public int NewIndex
        {
            get
            {
                // Owner must be set first, and this returns -1 if the entry is not in it.
                return Owner.IndexOf(this);
            }
            set
            {
                // Clamps the value to the list range. With 3 entries, 7 becomes 2 and -1 becomes
                // 0.
                if (value >= (from m in Owner select m).Count())
                    value = (from m in Owner select m).Count() - 1;
                if (value < 0)
                    value = 0;

                Owner.Remove(this);
                Owner.Insert(value, this);
                // Moving one entry can shift the position of every other entry, so each one
                // re-raises its notifications.
                foreach (var item in Owner)
                {
                    item.UpdateNewIndex();
                }
            }
        }

        public void UpdateNewIndex()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NewIndex"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DisplayIndex"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Source"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsBlank"));
        }

        public void ResetDefSource()
        {
            _defSource = null;
        }
    }
}

/*
 * Holds the routing grid for one direction. Each Row owns a two-dimensional array of Mapping
 * cells, indexed first by row channel and then by Dante channel. For display, a condensed grid of
 * AggregatedMapping objects is built in which only SelectedRow and SelectedDanteGroup are
 * expanded; changing either one rebuilds that grid. UpdateRows keeps the rows in step with a list
 * of source names and restores saved bitmasks for new rows. Deserialize reads those bitmasks from
 * XML when the view is constructed, and Serialize writes them back. Subclasses supply the file
 * path and react to mapping changes in HandleMappingsChange.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xaml;
using System.Xml.Linq;

namespace NdiToDante
{
    /// <summary>
    /// Handles the matrix mappings.
    /// 
    /// This also gets flipped so that AggregateMappings 
    /// implements binding on demand, when possible. So if
    /// mappings[0,0] = 1 (true) and mappings[0,0] = null (mixed),
    /// mappings[0,1] = null (since a "1" is assigned someplace
    /// in the row).
    /// </summary>
    public abstract class MatrixView : INotifyPropertyChanged
    {
        private Row _SelectedRow;
        /// <summary>
        /// Index of the expanded eight-channel Dante group, or -1 when no group is expanded.
        /// </summary>
        private int _SelectedDanteGroup;
        /// <summary>
        /// One inner list per visible line and one AggregatedMapping per visible column. The list
        /// always ends with an empty inner list, so with no rows it holds a single empty list.
        /// </summary>
        private List<List<IMapping>> _Mappings;

        public abstract string SerializationPath { get; }

        public abstract void HandleMappingsChange(Row row, AggregatedMapping aggregatedMapping);

        public event PropertyChangedEventHandler PropertyChanged;

        public string MatrixLabel { get; set; }
        public string MatrixInfo { get; set; }
        public string LabelHeader { get; set; }

        private List<Row> _Rows = new List<Row>();
        public List<Row> Rows
        {
            get { return _Rows; }
        }

        /// <summary>
        /// Saved bitmasks keyed by source name. Serialize drops the entries for rows that are
        /// present and writes the remaining entries back unchanged.
        /// </summary>
        private Dictionary<string, List<ulong>> _DeserializedMappings = new Dictionary<string, List<ulong>>();

        /// <summary>
        /// Don't permit an empty matrix.
        /// </summary>
        public Row SelectedRow
        {
            get { return _SelectedRow; }
            set
            {

                // Assigning the current row again does nothing. A new selection refreshes the
                // bindings that depend on it and rebuilds the grid, because the selected row
                // expands into eight lines.
                if (_SelectedRow != value)
                {
                    _SelectedRow = value;
                    NotifyPropertyChanged("SelectedRow");
                    NotifyPropertyChanged("SelectedRowIndex");
                    NotifyPropertyChanged("MachineLabels");
                    UpdateAggregatedMappings();
                }
            }
        }

        /// <summary>
        /// Don't permit an empty matrix.
        /// </summary>
        public int SelectedRowIndex
        {
            // Returns -1 when no row is selected.
            get { return _Rows.IndexOf(_SelectedRow); }
            set
            {
                // Any out-of-range value, including -1, collapses all rows instead of throwing.
                if (value >= 0 && value < _Rows.Count())
                {
                    SelectedRow = _Rows[value];
                }
                else
                {
                    SelectedRow = null;
                }
            }
        }

        public int SelectedDanteGroup
        {
            get { return _SelectedDanteGroup; }
            set
            {
                // DanteLabels is re-raised so the header list, which depends on the expanded
                // group, is rebuilt.
                if (_SelectedDanteGroup != value)
                {
                    _SelectedDanteGroup = value;
                    NotifyPropertyChanged("DanteLabels");
                    NotifyPropertyChanged("SelectedDanteGroup");
                    UpdateAggregatedMappings();
                }
            }
        }


        public List<List<IMapping>> Mappings
        {
            get { return _Mappings; }
        }

        public List<DanteLabel> DanteLabels
        {
            get
            {
                var list = new List<DanteLabel>();
                // Produces one header per group, and the selected group adds seven more headers
                // for its other channels, all labelled 1-based. For example, with group 1 selected
                // the headers read 1, 9, 10, ..., 16, 17, 25, and so on.
                for (int i = 0; i < Row.NumDanteGroups; i++)
                {
                    list.Add(new DanteLabel((i * 8 + 1).ToString(), i, hasExpander: true, (_SelectedDanteGroup == i) ? true : false, this));
                    if (_SelectedDanteGroup == i)
                    {
                        for (int j = 1; j < 8; j++)
                        {
                            list.Add(new DanteLabel((i * 8 + j + 1).ToString(), i, hasExpander: false, false, this));
                        }
                    }
                }
                return list;
            }
        }
        /// <summary>
        /// Labels have to handle selected row states (2)
        /// and non-selected row states (1).
        /// </summary>
        public List<RowLabel> MachineLabels
        {
            get
            {
                var list = new List<RowLabel>();
                foreach(var row in _Rows)
                {
                   
                    // The selected row yields eight labels: its source name for the first channel,
                    // then Channel 2 through Channel 8. Every other row yields one collapsed
                    // label.
                    if (row == _SelectedRow)
                    {
                        for (int i = 0; i < 8; i++)
                        {

                            if (i == 0)
                            {
                                list.Add(new RowLabel(
                                    $"{row.NdiSource}", 
                                    index: _Rows.IndexOf(row), 
                                    hasChildren: (i == 0), 
                                    isExpanded: (i == 0),
                                    parent: this));
                            }
                            else
                            {
                                list.Add(new RowLabel($"Channel {i + 1}", 
                                    index: _Rows.IndexOf(row), 
                                    hasChildren: (i == 0), 
                                    isExpanded: (i == 0),
                                    parent: this));
                            }
                        
                        }
                    }
                    else
                    {
                        list.Add(new RowLabel(row.NdiSource, index: _Rows.IndexOf(row), hasChildren: true, isExpanded: false, parent: this));
                    }
                }
                return list;
            }
        }
        public MatrixView()
        {
            // Deserialize runs first so that saved mappings are ready before UpdateRows is first
            // called.
            Deserialize();

            SelectedRow = null;
            SelectedDanteGroup = 0;
            // Called directly because neither assignment above changes a value at construction, so
            // neither setter rebuilds the grid.
            UpdateAggregatedMappings();
        }

        /// <summary>
        /// Mappings correspond to Rows [row index, column index]
        /// Because a row can be collapsed to one or many channels,
        /// maintain information per row for expanded binding.
        /// Only one row can be expanded at a time in order to 
        /// improve UI clarity and overall performance. If all
        /// rows are collapsed (row SelectedRow == null) ignore 
        /// selected dante group. Otherwise the matrix is too wide
        /// to view. With some rewrites, this could expand
        /// if desired.
        /// </summary>
        public void UpdateAggregatedMappings()
        {
            var binderSize = 8; /* static at this point. number of ndi channels to dante. */
            var danteGroupCount = 8; /* static at this point */

            /* total num of rows in mapping list */
            var rowNum = _Rows.Count();

            // Each rebuild creates new AggregatedMapping wrappers; these hold references to the
            // rows' Mapping cells and do not copy their state.
            _Mappings = new List<List<IMapping>>();
            _Mappings.Add(new List<IMapping>()); ;
            var aggregateRowIndex = 0;
            foreach (var row in _Rows)
            {
                var isSelected = row == _SelectedRow;


                /* Some rows are individually visible, and 
                 * names are not xexpandable. */
                var numBinderForRow = new List<int>();
                // A selected row contributes eight lines, one for each row channel 0 to 7. An
                // unselected row contributes a single line with channel -1, which
                // AggregatedMapping reads as all eight channels.
                if (isSelected)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        numBinderForRow.Add(i);
                    }
                }
                else
                {
                    numBinderForRow.Add(-1);
                }


                /* Dante dividers are not expandable. */
                foreach (var columnNum in numBinderForRow)
                {
                    int aggregateColumnIndex = 0;
                    // The selected group becomes eight single-channel columns and every other
                    // group one eight-channel column, giving 15 columns, or 8 when
                    // SelectedDanteGroup is -1. For example, with group 1 selected the columns are
                    // 0-7 combined, then 8 through 15 singly, then 16-23 combined, and so on.
                    for (int i = 0; i < danteGroupCount; i++)
                    {
                        var rowOffset = i * 8;
                        var endOffset = rowOffset + binderSize - 1;
                        if (i == SelectedDanteGroup)
                        {
                            for (int j = rowOffset; j <= endOffset; j++)
                            {
                                _Mappings[aggregateRowIndex].Add(
                                    new AggregatedMapping(
                                        row,
                                        rowChannelNum: columnNum,
                                        danteChannelStart: j,
                                        danteChannelEnd: j)
                                );
                            }
                            aggregateColumnIndex++;
                        }
                        else
                        {
                            _Mappings[aggregateRowIndex].Add(
                                new AggregatedMapping(
                                    row,
                                    rowChannelNum: columnNum,
                                    danteChannelStart: rowOffset,
                                    danteChannelEnd: endOffset)
                            );
                            aggregateColumnIndex++;
                        }
                    }
                    // A new inner list is appended after each line for the next line to fill,
                    // which is why the last one stays empty.
                    aggregateRowIndex++;
                    _Mappings.Add(new List<IMapping>());
                }
            }
            NotifyPropertyChanged("Mappings");
        }

        /// <summary>
        /// This must be called at least once
        /// to initialize the data model.
        /// </summary>
        /// <param name="newListOfRows"></param>
        public void UpdateRows(List<string> newListOfRows)
        {
            //Remove old rows which are no longer present
            var toRemove = new List<Row>();
            // Rows to drop are collected first because a List cannot be modified while it is being
            // enumerated.
            foreach (var row in Rows)
            {
                if (!newListOfRows.Contains(row.NdiSource))
                {
                    toRemove.Add(row);

                }
            }

            foreach (var row in toRemove)
            {
                Rows.Remove(row);
            }

            /* Add new rows, check for deserialized mappings. */
            foreach (var newName in newListOfRows)
            {
                // A name that already has a Row keeps that row and its mappings. A name repeated
                // in the input creates one row, because the second occurrence finds the first.
                if (!_Rows.Any((r) => r.NdiSource == newName))
                {

                    var curr = new Row(newName, this);
                    _Rows.Add(curr);
                    if (_DeserializedMappings.ContainsKey(newName))
                    {
                        var channels = _DeserializedMappings[newName];
                        // Each saved value is a bitmask over Dante channels for row channel i: bit
                        // j set enables cell [i, j]. For example, 5 (binary 101) enables Dante
                        // channels 0 and 2. Saved values beyond the eighth are ignored.
                        for (int i = 0; i < channels.Count() && i < 8 /* need a global binder count */; i++)
                        {
                            ulong channelMapping = channels[i];
                            for (int j = 0; j < Row.NumMappingsPerChannel; j++)
                            {
                                if ((((ulong)1 << j) & channelMapping) != 0)
                                {
                                    curr.Mappings[i, j].IsEnabled = true;

                                }
                            }
                        }

                        // The subclass is notified of the restored row with no AggregatedMapping,
                        // since this change comes from saved data and not from a click.
                        HandleMappingsChange(curr, null);
                    }
                }
            }
            // Rows are re-sorted after additions, and since row positions may have shifted, the
            // selection bindings are refreshed and the grid rebuilt.
            _Rows.Sort();
            NotifyPropertyChanged("Rows");
            NotifyPropertyChanged("SelectedRow");
            NotifyPropertyChanged("SelectedRowIndex");
            NotifyPropertyChanged("MachineLabels");
            UpdateAggregatedMappings();
        }
        protected void Deserialize()
        {
            XElement root = null;
            // A missing, unreadable or malformed file is absorbed here, so construction continues
            // with no saved mappings.
            try
            {
                if (File.Exists(SerializationPath))
                {
                    root = XElement.Load(SerializationPath);
                }
            }
            catch
            {

            }
            if (root != null)
            {
                foreach (XElement rowElem in root.Elements("row"))
                {
                    var rowName = (string)rowElem.Attribute("name");
                    // Rows without a name are skipped; a repeated name replaces the list loaded
                    // for the earlier row.
                    if (rowName != null && !string.IsNullOrEmpty(rowName))
                    {
                        _DeserializedMappings[rowName] = new List<ulong>();
                        foreach(XElement chanElem in rowElem.Elements("channel"))
                        {
                            var chanValue = (string?)chanElem.Attribute("mappings");
                            // Empty or missing values are skipped, and text that does not parse is
                            // stored as 0, which enables nothing.
                            if(!string.IsNullOrEmpty(chanValue))
                            {
                                ulong value = 0;
                                ulong.TryParse(chanValue, out value);
                                _DeserializedMappings[rowName].Add(value);
                            }
                        }
                    }
                }
            }
        }
        public void Serialize()
        {
            XElement root = new XElement("matrix_view");
            foreach (var row in _Rows)
            {
                bool hasActiveMaps = false;
                XElement rowElem = new XElement("row", new XAttribute("name", row.NdiSource));
                // Each row channel is written as one decimal bitmask with bit j set when cell [i,
                // j] is enabled; a null (mixed) cell counts as off. For example, enabled cells 0
                // and 3 give 1 + 8 = 9.
                for (int i = 0; i < row.Mappings.GetLength(0); i++)
                {
                    ulong channelValue = 0;
                    for (int j = 0; j < row.Mappings.GetLength(1); j++)
                    {
                        bool isCheckedMapping = row.Mappings[i, j].IsEnabled ?? false;
                        channelValue += (ulong)((isCheckedMapping) ? (ulong)((ulong)1 << j) : 0);
                        if (isCheckedMapping)
                        {
                            hasActiveMaps = true;
                        }
                    }

                    rowElem.Add(new XElement("channel", new XAttribute("mappings", channelValue.ToString())));

                    // The saved entry for a row that is present is dropped, so the row's current
                    // state replaces it and the row is not written twice.
                    if(_DeserializedMappings.ContainsKey(row.NdiSource))
                    {
                        _DeserializedMappings.Remove(row.NdiSource);
                    }
                }
                // Rows with no enabled cell are left out of the file entirely.
                if(hasActiveMaps) { root.Add(rowElem); }
            }

            /* We don't want to lose state for NDI inputs
             * which are missing at the time of the save. */
            foreach(var mapping in _DeserializedMappings)
            {
                XElement rowElem = new XElement("row", new XAttribute("name", mapping.Key));
                foreach (var value in mapping.Value)
                {
                    rowElem.Add(new XElement("channel", new XAttribute("mappings", value.ToString())));
                }
                root.Add(rowElem);
            }

            try
            {
                // The folder is created first so the first save can succeed; CreateDirectory does
                // nothing when the folder already exists. A failure in either step shows a message
                // instead of throwing.
                Directory.CreateDirectory(Path.GetDirectoryName(SerializationPath)!);
                root.Save(SerializationPath);
            }
            catch
            {
                MessageBox.Show("Error saving to disk.");
            }
        }
        protected void NotifyPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}

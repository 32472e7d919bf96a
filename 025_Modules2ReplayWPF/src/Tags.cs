/*
 * Holds one named set of tag names as TagItem rows, tracks whether any row from index 10 onward
 * has a name, and loads and saves sets for a show. InsertItem, SetItem and ClearItems attach and
 * detach OnTagItemChanged on the rows, so that renames recompute HasMoreThan10Tags. SaveToDisk
 * writes each set of a collection as one TagsList.csv line through CsvFileWriter, plus an optional
 * JSON style file. The CSV LoadFromDisk reads those lines back in the same order, while the other
 * LoadFromDisk rebuilds one set from XML state held by the show.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Linq;
using System.Linq;
using System.ComponentModel;
using Microsoft.VisualBasic.FileIO;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Config2 = Components.UI.Config.Config2;


namespace Modules2.Replay.WPF
{
    public class Tags : SerializableCollection<TagItem>
    {
        public event EventHandler TagsCollectionUpdated;

        /// <summary>
        /// MinTags is the row count used when a constructor gets a negative count; NO_TAGS_ROW is
        /// the first row index that counts toward HasMoreThan10Tags.
        /// </summary>
        public static readonly int MinTags = 100;
        public static readonly int NO_TAGS_ROW = 10;
        public static readonly int NO_TAGS_COL = 10;

        private string m_Name;
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                if (m_Name != value)
                {
                    m_Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        private int m_ID;
        public int ID
        {
            get
            {
                return m_ID;
            }
            set
            {
                if (m_ID != value)
                {
                    m_ID = value;
                    OnPropertyChanged("ID");
                }
            }
        }

        /// <summary>
        /// Raised by InsertItem and SetItem, recomputed by OnTagItemChanged, and left unchanged by
        /// ClearItems.
        /// </summary>
        private bool m_HasMoreThan10Tags;
        public bool HasMoreThan10Tags
        {
            get
            { 
                return m_HasMoreThan10Tags; 
            }
            set 
            { 
                if(m_HasMoreThan10Tags == value)
                    return;
                m_HasMoreThan10Tags = value;
                OnPropertyChanged(nameof(HasMoreThan10Tags));
            }



        }

        // Loaded at runtime
        [NonSerialized]
        private Config2.Show m_show;

        [NonSerialized]
        private string m_serialize_id;

        /// <summary>
        /// Detaching first means rows that leave the set no longer affect HasMoreThan10Tags.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                // Unsubscribe from the event
                item.PropertyChanged -= OnTagItemChanged;
            }

            base.ClearItems();
        }

        /// <summary>
        /// Insertion can only raise the flag. For example, a row named "A" inserted at index 12
        /// sets it true, while an empty row leaves it as it was.
        /// </summary>
        protected override void InsertItem(int index, TagItem item)
        {
            item.PropertyChanged += OnTagItemChanged;
            if (index >= NO_TAGS_ROW && item != null && !string.IsNullOrEmpty(item.Name))
            {
                HasMoreThan10Tags = true;
            }
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Handlers are swapped only when a different instance is stored, so storing the same row
        /// again does not attach it twice.
        /// </summary>
        protected override void SetItem(int index, TagItem item)
        {
            if (this[index] != item)
            {
                // Unsubscribe from the old item and subscribe to the new item
                if (this[index] != null)
                {
                    this[index].PropertyChanged -= OnTagItemChanged;
                }

                if (item != null)
                {
                    item.PropertyChanged += OnTagItemChanged;
                }
            }
            if (index >= NO_TAGS_ROW && item != null && !string.IsNullOrEmpty(item.Name))
            {
                HasMoreThan10Tags = true;
            }
            base.SetItem(index, item);
        }

        /// <summary>
        /// Only a Name change on a row at index 10 or later triggers a rescan from row 10 to the
        /// end. The first name that is not the empty string sets the flag true and stops the scan;
        /// otherwise the flag ends false, as when rows 10 to 99 are all empty after a rename.
        /// </summary>
        private void OnTagItemChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is TagItem)
            {
                TagItem item = (TagItem)sender;
                if (e.PropertyName == "Name" && item != null && IndexOf(item) >= NO_TAGS_ROW)
                {
                    for (var i = NO_TAGS_ROW; i < Count; ++i)
                    {
                        if (this[i].Name != string.Empty)
                        {
                            HasMoreThan10Tags = true;
                            break;
                        }
                        HasMoreThan10Tags = false;
                    }
                }
            }
        }
        public void TriggerTagsCollectionUpdated()
        {
            TagsCollectionUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adds count empty rows with IDs 0 to count-1; a negative count, the default, means
        /// MinTags (100 rows), and 0 gives an empty set. Fields are assigned directly, so no change
        /// notifications fire.
        /// </summary>
        public Tags(string name, int id, int count = -1)
        {
            m_Name = name;
            m_ID = id;
            if (count < 0)
                count = MinTags;
            for (int i = 0; i < count; ++i)
                Add(new TagItem(string.Empty, i));
        }
        /// <summary>
        /// Also stores the show and state id, which SaveToDisk, RemoveFromDisk and the XML
        /// LoadFromDisk depend on.
        /// </summary>
        public Tags(string name, int id, Config2.Show show, string serialize_id, int count = -1)
        {
            m_Name = name;
            m_ID = id;
            m_show = show;
            m_serialize_id = serialize_id;
            if (count < 0)
                count = MinTags;
            for (int i = 0; i < count; ++i)
                Add(new TagItem(string.Empty, i));
        }
        /// <summary>
        /// Writes the same files to each drive that has a session path. Nothing is written without
        /// a show or without tagCollection, and this set's rows are written only if it is in
        /// tagCollection. Modified is cleared first and set again when any drive throws; the
        /// remaining drives are still tried.
        /// </summary>
        public void SaveToDisk(ObservableCollection<Tags> tagCollection = null, List<List<MainWindow.TagData>> tagsStyles = null)
        {

            Modified = false;
            if (m_show == null) return;

            for (int i = 0, count = m_show.DriveCount; i < count; ++i)
            {
                try
                {
                    var session_path = m_show.GetSessionPathOnDrive(i);
                    if (string.IsNullOrEmpty(session_path)) continue;

                    if (tagCollection != null)
                    {
                        using (CsvFileWriter writer = new(Path.Combine(session_path, "TagsList.csv")))
                        {
                            foreach (var tags in tagCollection)
                            {
                                writer.WriteTags(tags);
                            }
                        }
                        
                        // With no style entries the existing TagsStyles.json is left as it is.
                        if (tagsStyles != null && tagsStyles.Count > 0)
                        {
                            string tagStylesFilePath = Path.Combine(session_path, "TagsStyles.json");
                            string tagStylesfileContent = JsonConvert.SerializeObject(tagsStyles);
                            File.WriteAllText(tagStylesFilePath, tagStylesfileContent);
                        }
                    }
                }
                catch (Exception) { Modified = true; }
            }
        }


        public void RemoveFromDisk()
        {
            if (m_show == null) return;

            m_show.RemoveState(m_serialize_id);
        }

        /// <summary>
        /// The passed show becomes the set's show, and the set is rebuilt from the saved XML state
        /// with IDs renumbered from 0.
        /// </summary>
        public bool LoadFromDisk(Config2.Show show, string serialize_id)
        {
            // A null show changes nothing, but a missing state returns false only after the show
            // and id have already been replaced.
            if (show == null) return false;

            m_show = show;
            m_serialize_id = serialize_id;

            XElement xml = show.LoadState(serialize_id);
            if (xml == null)
                return false;

            m_Name = (string)xml.Attribute("name");
            // Name is set through its field, so no Name change fires; the row count comes from the
            // tag elements rather than MinTags, and IDs run 0, 1, 2 in document order.
            Clear();

            IEnumerable<XElement> tags_elt = xml.Elements("tag");
            int row = 0;
            foreach (XElement tag_elt in tags_elt)
            {
                Add(TagItem.Load(show, tag_elt, row++));
            }

            return true;
        }
        /// <summary>
        /// Works only while no show is attached, so a second call on the same instance returns
        /// false; the show stays attached even when loading fails. The first drive whose session
        /// folder holds TagsList.csv is used.
        /// </summary>
        public bool LoadFromDisk(Config2.Show show, ObservableCollection<Tags> tagCollection)
        {


            if (m_show != null) return false;

            m_show = show;

            string tagsDataFilePath = string.Empty;
            bool tagsListAvailableOnDrive = false;

            for (int i = 0, count = m_show.DriveCount; i < count; ++i)
            {
                var session_path = m_show.GetSessionPathOnDrive(i);

                if (!string.IsNullOrEmpty(session_path))
                {
                    tagsListAvailableOnDrive = File.Exists(Path.Combine(session_path, "TagsList.csv"));
                    if (tagsListAvailableOnDrive)
                    {
                        tagsDataFilePath = Path.Combine(session_path, "TagsList.csv");
                        break;
                    }
                }
            }

            if (tagsListAvailableOnDrive && !string.IsNullOrEmpty(tagsDataFilePath))
            {
                try
                {
                    using (TextFieldParser parser = new(tagsDataFilePath))
                    {
                        parser.TextFieldType = FieldType.Delimited;
                        parser.CommentTokens = new string[] { "#" };
                        parser.SetDelimiters(",");

                        // One row is read per set, in collection order: field 0 becomes the set's
                        // name and field i+1 the name of row i. For example, "Set A,x,,y" gives a
                        // three-row set the name "Set A" and rows "x", "" and "y". Lines starting
                        // with # are skipped, and a null row or any exception returns false.
                        while (!parser.EndOfData)
                        {
                            foreach (Tags tags in tagCollection)
                            {
                                // Processing row
                                string[] parsedFields = parser.ReadFields();

                                if (parsedFields != null)
                                {
                                    tags.Name = parsedFields[0];
                                    for (int i = 0; i < tags.Count; i++)
                                    {
                                        tags[i].Name = parsedFields[i + 1];
                                    }
                                }
                                else
                                {
                                    return false; 
                                }
                            }
                        }
                    }

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return false;
        }

    }

    public class TagItem : ObservableObject
    {
        private string m_Name = string.Empty;
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                if (m_Name != value)
                {
                    m_Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        private int m_ID = -1;
        public int ID
        {
            get
            {
                return m_ID;
            }
            set
            {
                if (m_ID != value)
                {
                    m_ID = value;
                    OnPropertyChanged("ID");
                }
            }
        }
        private TagItem()
        {
        }
        public TagItem(string name, int id)
        {
            m_Name = name;
            m_ID = id;
        }
        public void Save(Config2.Show show, XElement taglist_elt)
        {

            taglist_elt.SetAttributeValue("name", m_Name);
        }
        /// <summary>
        /// Builds a row without raising notifications; a tag element without a name attribute gives
        /// a null Name.
        /// </summary>
        public static TagItem Load(Config2.Show show, XElement tag_elt, int id)
        {
            TagItem result = new()
            {
                m_Name = (string)tag_elt.Attribute("name"),
                m_ID = id
            };
            return result;
        }


    }
    /// <summary>
    /// The filename constructor creates or overwrites the file.
    /// </summary>
    public class CsvFileWriter : StreamWriter
    {
        public CsvFileWriter(Stream stream)
            : base(stream)
        {
        }

        public CsvFileWriter(string filename)
            : base(filename)
        {
        }

       

        /// <summary>
        /// Writes the set's name, a comma, and then the row names separated by commas, all on one
        /// line. Row names containing a quote or comma are quoted with inner quotes doubled; the
        /// set's name is written as is. For example, name "T" with rows "a", "b,c" and "" gives
        /// T,a,"b,c", with the trailing comma standing for the empty row.
        /// </summary>
        public void WriteTags(Tags currentTags)
        {
            var sb = new StringBuilder();
            bool firstColumn = true;

            // Append tag title at (0, 0)
            string outputStr = currentTags.Name;

            sb.Append(outputStr);
            sb.Append(',');
            
            foreach (var currentTag in currentTags)
            {
                // Add separator if this isn't the first value
                outputStr = currentTag.Name;
                if (!firstColumn) sb.Append(',');
                // Implement special handling for values that contain comma or quote
                // Enclose in quotes and double up any double quotes
                if (outputStr.IndexOfAny(new char[] { '"', ',' }) != -1)
                    sb.AppendFormat("\"{0}\"", outputStr.Replace("\"", "\"\""));
                else
                    sb.Append(outputStr);
                firstColumn = false;
            }
            // Append new line
            WriteLine(sb.ToString());
        }
    }
}

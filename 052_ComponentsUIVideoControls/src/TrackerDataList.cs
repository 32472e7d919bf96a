/*
 * Keeps a growable list of TrackerData for one switcher source, tracks the selected entry by
 * index, and exports that entry as a switcher_update XML element. Reading SelectedData, changing
 * SelectedIndex or replacing Collection all run FindSelectedData. FindSelectedData pads the list
 * with newly named trackers until the index exists, then sets SelectedData. SelectedDataChanged is
 * raised when the selected object changes, when the selected tracker reports a property change,
 * and when IsSilent is set to false. The type string is mapped once to a ProcampType, which drives
 * both tracker save names and the XML element GetTrackerState picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Derives from DependencyObject so that SelectedIndex, Collection and SelectedData can use
    /// property-changed callbacks.
    /// </summary>
    public class TrackerDataList : DependencyObject
    {
        #region Members ---------------------------------------------------------------
        /// <summary>
        /// Handlers receive either a selection swap, where old and new are trackers, or a forwarded
        /// tracker property change, where old and new are that property's values. They can tell the
        /// two apart by e.Property.
        /// </summary>
        public event DependencyPropertyChangedEventHandler SelectedDataChanged;
        /// <summary>
        /// Defaults to 0, so the first tracker is selected as soon as a collection exists.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int),
            typeof(TrackerDataList), new UIPropertyMetadata(0, new PropertyChangedCallback(SelectedIndexChanged)));
        //
        public static readonly DependencyProperty CollectionProperty = DependencyProperty.Register("Collection", typeof(List<TrackerData>),
           typeof(TrackerDataList), new UIPropertyMetadata(null, new PropertyChangedCallback(CollectionChanged)));
        private string m_inputName;
        /// <summary>
        /// Stays -1 when the type-only constructor is used, and is then exported as the input
        /// number "-1".
        /// </summary>
        private int m_inputIndex = -1;
        private ProcampType m_procampType;
        //
        public static readonly DependencyProperty SelectedDataProperty = DependencyProperty.Register("SelectedData", typeof(TrackerData),
            typeof(TrackerDataList), new UIPropertyMetadata(null, new PropertyChangedCallback(SelectionChanged)));
        private bool m_isSilent;
        #endregion

        #region Properties ------------------------------------------------------------
        public TrackerData SelectedData
        {
            // Reading has side effects: FindSelectedData may add trackers and reassign
            // SelectedData before the value is returned.
            get { FindSelectedData(); return (TrackerData)GetValue(SelectedDataProperty); }
            private set { SetValue(SelectedDataProperty, value); }
        }
        public List<TrackerData> Collection
        {
            get { return (List<TrackerData>)GetValue(CollectionProperty); }
            private set { SetValue(CollectionProperty, value); }
        }
        /// <summary>
        /// Setting any index runs FindSelectedData. Negative values are reset to 0, and values past
        /// the end grow the list.
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }
        public string InputName { get { return m_inputName; } }
        public int InputIndex { get { return m_inputIndex; } }
        public ProcampType ProcampType { get { return m_procampType; } }
        public bool IsSilent
        {
            get { return m_isSilent; }
            // Turning silence off raises SelectedDataChanged with the same tracker as old and new
            // value, so listeners refresh from the current selection.
            set
            {
                m_isSilent = value;
                //this will allow changes to go to UI once enabled again..
                if (m_isSilent == false)
                {
                    if (this.SelectedDataChanged != null)
                        this.SelectedDataChanged(this, new DependencyPropertyChangedEventArgs(SelectedDataProperty, this.SelectedData, this.SelectedData));
                }
            }
        }
        #endregion

        #region operation -------------------------------------------------------------
        /// <summary>
        /// The fields are assigned before Collection because setting Collection triggers
        /// FindSelectedData. That call creates the first tracker and builds its name from the
        /// procamp type and input name.
        /// </summary>
        public TrackerDataList(string inputName, int inputIndex, string type)
        {
            m_inputName = inputName;
            m_inputIndex = inputIndex;
            m_procampType = NameToType(type);
            this.Collection = new List<TrackerData>();
        }
        /// <summary>
        /// The type string doubles as the input name. For example, "main" gives ProcampType.Main,
        /// and the first tracker is saved as Tracker_main_0.
        /// </summary>
        public TrackerDataList(string type)
        {
            m_inputName = type;
            m_inputIndex = -1;
            m_procampType = NameToType(type);
            this.Collection = new List<TrackerData>();
        }

        /// <summary>
        /// The size only sets capacity. The new list reference fires CollectionChanged, which at
        /// once refills the list up to SelectedIndex with fresh trackers.
        /// </summary>
        public void CreateNewList(int size)
        {
            this.Collection = new List<TrackerData>(size);
        }

        /// <summary>
        /// Reading SelectedData first runs FindSelectedData, so the tracker saved is the one at the
        /// current index.
        /// </summary>
        public void SerializeSelectedData()
        {
            this.SelectedData.SaveToSession();
        }

        public System.Xml.Linq.XElement GetTrackerState()
        {
            // Reading SelectedData here already pads the collection, so null comes back only if
            // there is no collection to select from.
            if (this.SelectedData == null)
                return null;

            // The input number attribute is the source's InputIndex, not the tracker's SelectedIndex.
            int inputnumber = InputIndex;
            // The elements below are built as follows. Colour bytes are scaled to 0..1, so R 200
            // becomes about 0.784. Each lock flag is written inverted as a track_* flag. Preview
            // is the lowercased PreviewMode only when AutoPreview is true, otherwise "none". LINQ
            // to XML writes bools as "true" or "false".
            string istr = inputnumber.ToString();

            //get color element
            XElement color = new XElement("color",
               new XAttribute("red", this.SelectedData.SelectedColor.R * 1.0 / 255),
               new XAttribute("green", this.SelectedData.SelectedColor.G * 1.0 / 255),
               new XAttribute("blue", this.SelectedData.SelectedColor.B * 1.0 / 255));

            //get crop element
            XElement crop = new XElement("crop",
               new XAttribute("top", this.SelectedData.CropTop),
               new XAttribute("left", this.SelectedData.CropLeft),
               new XAttribute("right", this.SelectedData.CropRight),
               new XAttribute("bottom", this.SelectedData.CropBottom));

            //get constraints element
            XElement constraints = new XElement("constraints",
               new XAttribute("track_rotation", (!this.SelectedData.LockTrackerRotation)),
               new XAttribute("track_size", (!this.SelectedData.LockTrackerScale)),
               new XAttribute("track_aspect", (!this.SelectedData.LockTrackerAspect)),
               new XAttribute("aspect_ratio", this.SelectedData.TrackerAspectRatio));

            //get tracking element
            XElement tracking = new XElement("tracking",
               new XAttribute("enabled", this.SelectedData.TrackerEnabled),
               new XAttribute("tolerance_c", this.SelectedData.TrackerTolerance),
               new XAttribute("smoothness", this.SelectedData.TrackerSmoothness),
               new XAttribute("preview", this.SelectedData.AutoPreview ? this.SelectedData.PreviewMode.ToLower() : "none"),
               color, crop, constraints);

            // first parent element depends on the input type
            XElement parent;
            // Only VirtualInput uses the simulated_input element; every other type, output and
            // main included, is written as physical_input.
            if (ProcampType == ProcampType.VirtualInput)
                parent = new XElement("inputs", new XElement("simulated_input", new XAttribute("simulated_input_number", istr), tracking));
            else
                parent = new XElement("inputs", new XElement("physical_input", new XAttribute("physical_input_number", istr), tracking));

            // The result nests switcher_update, then inputs, then the input element, which holds
            // tracking with its color, crop and constraints children.
            return new XElement("switcher_update", parent);
        }
        // - private -------------------------------------------------------------------
        private static void SelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Runs for any index change, including the reset to 0 done inside FindSelectedData.
            // That nested call completes the selection with a valid index.
            var data = d as TrackerDataList;
            data.FindSelectedData();
        }
        private static void CollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Runs whenever a different list object is assigned, which includes both constructors
            // and CreateNewList.
            var data = d as TrackerDataList;
            data.FindSelectedData();
        }
        private static void SelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var data = d as TrackerDataList;
            // WPF calls this only when the selected tracker reference differs, so selecting the
            // same tracker again sends nothing from here.
            if (data.SelectedDataChanged != null)
                data.SelectedDataChanged(data, e);
        }
        private void FindSelectedData()
        {
            if (this.Collection == null)
                return;
            // This assignment re-enters FindSelectedData through SelectedIndexChanged before this
            // call continues, and that nested run already selects index 0.
            if (SelectedIndex < 0)
                SelectedIndex = 0;
            //add data until selected index is fulfilled

            while (this.Collection.Count() <= this.SelectedIndex)
            {
                // For input name cam1 of type input, an empty list and SelectedIndex 2, this
                // creates Tracker_cam1_0, Tracker_cam1_1 and Tracker_cam1_2. Each suffix is the
                // count before that add.
                TrackerData newData = new TrackerData("Tracker_" + GetTrackerName() + "_" + this.Collection.Count().ToString());
                this.Collection.Add(newData);
                // Each tracker created here is subscribed so its changes reach HandleDataChanged.
                newData.DataChanged += HandleDataChanged;
            }

            // After padding, the index is in range; assigning the tracker that is already selected
            // raises no SelectionChanged.
            if (this.Collection != null && SelectedIndex < this.Collection.Count())
                this.SelectedData = this.Collection[SelectedIndex];
        }
        private string GetTrackerName()
        {
            // Source-specific types use the stored input name, the bus types use a fixed word, and
            // any other enum value gives "unknown".
            switch (ProcampType)
            {
                case ProcampType.Input:
                    return m_inputName;
                case ProcampType.VirtualInput:
                    return m_inputName;
                case ProcampType.FrameBuffer:
                    return m_inputName;
                case ProcampType.Main:
                    return "main";
                case ProcampType.Output:
                    return "output";
                case ProcampType.Preview:
                    return "preview";
                case ProcampType.Vga:
                    return "vga";
                default: return "unknown";
            }
        }
        private ProcampType NameToType(string typeName)
        {
            ProcampType type = ProcampType.Input;
            // Matching is exact and case-sensitive, so "Output" or any unlisted string, null
            // included, falls back to Input.
            switch (typeName)
            {
                case "output":
                    type = ProcampType.Output;
                    break;
                case "input":
                    type = ProcampType.Input;
                    break;
                case "virtual_input":
                    type = ProcampType.VirtualInput;
                    break;
                case "frame_buffer":
                    type = ProcampType.FrameBuffer;
                    break;
                case "preview":
                    type = ProcampType.Preview;
                    break;
                case "vga":
                    type = ProcampType.Vga;
                    break;
                case "main":
                    type = ProcampType.Main;
                    break;
            }
            return type;
        }
        private void HandleDataChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Compares references, so changes from trackers that are not currently selected are
            // dropped. Reading SelectedData here may itself run FindSelectedData.
            if (sender as TrackerData == this.SelectedData)
                if (this.SelectedDataChanged != null)
                    this.SelectedDataChanged(this, e);
        }
        #endregion
    }
}

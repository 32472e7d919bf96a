/*
 * Models one simulated input as a tree of nodes that can be serialized as XML: the root holds four
 * sources, tbar, matte, crop, procamp and a list of overlays, and sources and overlays hold their
 * own position and tbar nodes. Each constructor creates the node's CurrentXml element, assigns
 * default values, registers its child nodes in ListOfXmlPartialBuilders and then attaches a
 * PropertyChanged handler. After that, each non-silent change is written into that element as an
 * attribute and marks the node dirty. Each change is also forwarded to PropertyChangedHandler with
 * the top-level parent and a dotted path such as "simulated_input.overlay#2.tbar.speed". Overlay
 * overrides BuildAttributeXml to merge its rebuilt child elements into its own element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Components.UI.Switcher.SimulatedInputNS
{
    /// <summary>
    /// Root node of the tree; XmlRoot makes XmlSerializer read and write it as a
    /// &lt;simulated_input&gt; element, and its attributes and child elements map to the properties
    /// below.
    /// </summary>
    [XmlRootAttribute("simulated_input")]
    public class SimulatedInputDDR : ASimulatedInput, IMESimulatedInput, IDDRSimulatedInput
    {
        /// <summary>
        /// Raised only through OnAttributeChanged; the change handler attached in the constructor
        /// does not raise it.
        /// </summary>
        public event EventHandler<AttributeChangedEventArgs> AttributeChanged;
        /// <summary>
        /// XmlSerializer needs this parameterless constructor; it assigns no CurrentXml, no child
        /// builder list and no change handler itself.
        /// </summary>
        public SimulatedInputDDR() { }
        #region Constructor
        /// <summary>
        /// Builds the whole tree: four sources, one overlay per DSK plus one extra, and tbar,
        /// matte, crop and procamp. The change handler is attached last, so the defaults assigned
        /// here are not mirrored into CurrentXml by it.
        /// </summary>
        public SimulatedInputDDR(int SimulatedInputNumber, string DDRSourceA, string DDRSourceB, string c_source, string d_source, string overlay_0_source, string overlay_1_source, string overlay_2_source, string overlay_3_source, string ftb_source)
        {
            // The element name "simulated_input" is also the ParentName handed to every child, so
            // all child paths start with it.
            CurrentXml = new XElement("simulated_input");

            simulated_input_number = SimulatedInputNumber;

            // Both effect strings start empty rather than null; preload is not assigned and keeps
            // false.
            effect = string.Empty;

            default_effect = string.Empty;

            source_a = new SourceABCD(DDRSourceA, "source_a", this, CurrentXml.Name.LocalName);
            source_b = new SourceABCD(DDRSourceB, "source_b", this, CurrentXml.Name.LocalName);
            source_c = new SourceABCD(c_source, "source_c", this, CurrentXml.Name.LocalName);
            source_d = new SourceABCD(d_source, "source_d", this, CurrentXml.Name.LocalName);

            // The capacity and loop count both come from Switcher.iME_num_dsks + 1, and la has
            // five entries, so iME_num_dsks must be between 0 and 4 or ElementAt throws.
            overlay = new List<Overlay>(Switcher.iME_num_dsks + 1);
            List<string> la = new List<string> { overlay_0_source, overlay_1_source, overlay_2_source, overlay_3_source, ftb_source };
            // The last index (i == iME_num_dsks) is flagged as FTB. With iME_num_dsks = 4,
            // overlays 0 to 3 get overlay_0 to overlay_3 and overlay 4 gets ftb_source with the
            // flag. With iME_num_dsks = 2, the overlays take overlay_0, overlay_1 and
            // overlay_2_source, and index 2 carries the flag.
            foreach (int i in Enumerable.Range(0, Switcher.iME_num_dsks + 1))
                overlay.Add(new Overlay(la.ElementAt(i), i, this, CurrentXml.Name.LocalName, i == Switcher.iME_num_dsks));

            // These children get this node and "simulated_input" as parent and path prefix, so
            // their changes are reported as coming from the root.
            tbar = new MainTBar(this, CurrentXml.Name.LocalName);
            matte = new Matte(this, CurrentXml.Name.LocalName);
            crop = new Crop(this, CurrentXml.Name.LocalName);
            procamp = new ProcAmp(this, CurrentXml.Name.LocalName);

            // Children are registered in this order: sources a to d, tbar, matte, crop, procamp,
            // then the overlays in index order. Whatever walks the list to build XML sees them in
            // that order.
            ListOfXmlPartialBuilders = new List<IXmlPartialBuilder>();
            ListOfXmlPartialBuilders.Add(source_a);
            ListOfXmlPartialBuilders.Add(source_b);
            ListOfXmlPartialBuilders.Add(source_c);
            ListOfXmlPartialBuilders.Add(source_d);
            ListOfXmlPartialBuilders.Add(tbar);
            ListOfXmlPartialBuilders.Add(matte);
            ListOfXmlPartialBuilders.Add(crop);
            ListOfXmlPartialBuilders.Add(procamp);
            ListOfXmlPartialBuilders.AddRange(overlay);

            // Mirrors each change into CurrentXml and forwards it. The handlers in the other four
            // classes follow the same pattern, differing only in the path they pass on.
            this.PropertyChanged += (s, e) =>
            {
                // Property names ending in "silent", compared case-insensitively, skip the XML
                // update and the dirty flag but are still forwarded below.
                if (!e.PropertyName.EndsWith("silent", StringComparison.OrdinalIgnoreCase))
                {

                    // Only string, double, int, bool and short payloads are written. A null string
                    // value makes SetAttributeValue remove the attribute instead of writing an
                    // empty one.
                    if (e is PropertyChangedEventArgs<string>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<string>).CurrentValue);
                    else if (e is PropertyChangedEventArgs<double>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<double>).CurrentValue);
                    else if (e is PropertyChangedEventArgs<int>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<int>).CurrentValue);
                    else if (e is PropertyChangedEventArgs<bool>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<bool>).CurrentValue);
                    else if (e is PropertyChangedEventArgs<short>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<short>).CurrentValue);

                    // Set for every non-silent change, even when the payload type matched none of
                    // the branches above and no attribute was written.
                    XmlAttributeChanged = true;

                }

                // Forwarded with the root as sender; for example, a change to effect is reported
                // as "simulated_input.effect".
                PropertyChangedHandler(this, string.Concat("simulated_input", ".", e.PropertyName), e);
            };
        }
        #endregion

        #region attributes
        private int _simulated_input_number;
        [XmlAttribute("simulated_input_number")]
        public int simulated_input_number
        {
            get { return _simulated_input_number; }
            set { SetField(ref _simulated_input_number, value); }
        }

        private string _effect;
        [XmlAttribute("effect")]
        public string effect
        {
            get { return _effect; }
            set { SetField(ref _effect, value); }
        }
        /// <summary>
        /// Writes the backing field directly instead of through SetField, so the value changes
        /// without passing through the handler or CurrentXml. XmlIgnore keeps it from being
        /// serialized as a second attribute.
        /// </summary>
        [XmlIgnore]
        public string effect_Silent
        {
            get { return _effect; }
            set { var oldvalue = _effect; _effect = value; }
        }

        private bool _preload;
        [XmlAttribute("preload")]
        public bool preload
        {
            get { return _preload; }
            set { SetField(ref _preload, value); }
        }

        private string _default_effect;
        [XmlAttribute("default_effect")]
        public string default_effect
        {
            get { return _default_effect; }
            set { SetField(ref _default_effect, value); }
        }

        #endregion

        #region elements
        [XmlElement("source_a")]
        public SourceABCD source_a { get; set; }

        [XmlElement("source_b")]
        public SourceABCD source_b { get; set; }

        [XmlElement("source_c")]
        public SourceABCD source_c { get; set; }

        [XmlElement("source_d")]
        public SourceABCD source_d { get; set; }

        /// <summary>
        /// XmlElement on a list makes XmlSerializer write each overlay as its own &lt;overlay&gt;
        /// element, with no wrapping element.
        /// </summary>
        [XmlElement("overlay")]
        public List<Overlay> overlay { get; set; }

        [XmlElement("tbar")]
        public MainTBar tbar { get; set; }

        [XmlElement("matte")]
        public Matte matte { get; set; }

        [XmlElement("crop")]
        public Crop crop { get; set; }

        [XmlElement("procamp")]
        public ProcAmp procamp { get; set; }
        #endregion//elements

        /// <summary>
        /// Passes the same attrChgd, NewValue and OldValue on in a new args object, with this node
        /// as sender. Nothing happens when no handler is subscribed.
        /// </summary>
        public void OnAttributeChanged(AttributeChangedEventArgs e)
        {
            if (AttributeChanged != null)
                AttributeChanged(this, new AttributeChangedEventArgs(e.attrChgd, e.NewValue, e.OldValue));
        }
    }

    /// <summary>
    /// A source node (a, b, c or d) that holds one source attribute and one position child.
    /// </summary>
    public class SourceABCD : ASimulatedInput
    {
        public SourceABCD() { }

        #region constructor
        /// <summary>
        /// The element name comes from the name argument, so the same class produces
        /// &lt;source_a&gt; to &lt;source_d&gt;.
        /// </summary>
        public SourceABCD(string src, string name, IMESimulatedInput Parent = null, string ParentName = null)
        {
            CurrentXml = new XElement(name);

            source = src;
            // This reassigns the parameter that the handler and the Position constructor capture.
            // With "simulated_input" and "source_a", both see "simulated_input.source_a".
            ParentName = ParentName + "." + name;

            this.PropertyChanged += (s, e) =>
            {
                if (!e.PropertyName.EndsWith("silent", StringComparison.OrdinalIgnoreCase))
                {

                    if (e is PropertyChangedEventArgs<string>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<string>).CurrentValue);
                    else if (e is PropertyChangedEventArgs<double>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<double>).CurrentValue);
                    else if (e is PropertyChangedEventArgs<int>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<int>).CurrentValue);
                    else if (e is PropertyChangedEventArgs<bool>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<bool>).CurrentValue);
                    else if (e is PropertyChangedEventArgs<short>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<short>).CurrentValue);

                    XmlAttributeChanged = true;

                }

                // The sender is the parent given to this node, not the node itself. A change to
                // source on source_a is reported as "simulated_input.source_a.source".
                PropertyChangedHandler(Parent, ParentName + "." + e.PropertyName, e);
            };

            // The position is given this node's parent and its extended path, so its changes
            // appear as "simulated_input.source_a.position.<name>", reported against the root.
            position = new Position(Parent, ParentName);

            ListOfXmlPartialBuilders = new List<IXmlPartialBuilder>();
            ListOfXmlPartialBuilders.Add(position);
        }
        #endregion

        #region attribute
        private string _source;
        [XmlAttribute("source")]
        public string source
        {
            get { return _source; }
            set { SetField(ref _source, value); }
        }
        /// <summary>
        /// Changes the source without SetField, so CurrentXml and the dirty flag stay as they were.
        /// </summary>
        [XmlIgnore]
        public string sourceSilent
        {
            get { return _source; }
            set { var oldvalue = _source; _source = value; }
        }

        #endregion

        #region elements
        [XmlElement("position")]
        public Position position { get; set; }

        #endregion
    }

    /// <summary>
    /// One overlay layer, identified by its index in the parent's list; it holds tbar and position
    /// children.
    /// </summary>
    public class Overlay : ASimulatedInput
    {
        public Overlay() { }

        #region Constructor
        public Overlay(string src, int CollectionIndex, ISimulatedInput Parent = null, string ParentName = null, bool IsFTB = false)
        {
            CurrentXml = new XElement("overlay");

            source = src;
            // The index joins the path with '#'; with a parent name of "simulated_input" and index
            // 2, the path becomes "simulated_input.overlay#2".
            ParentName = ParentName + "." + CurrentXml.Name.LocalName + "#" + CollectionIndex;

            // The z-order starts equal to the list index, so overlay 0 is the lowest.
            z_order_position = CollectionIndex;
            effect = string.Empty;
            tbar = new OverlayTBar(Parent, ParentName);
            // Only the FTB overlay's position starts with layer_priority 210; all the others start
            // at 0.
            position = new Position(Parent, ParentName, IsFTB);

            ListOfXmlPartialBuilders = new List<IXmlPartialBuilder>();
            ListOfXmlPartialBuilders.Add(tbar);
            ListOfXmlPartialBuilders.Add(position);

            this.PropertyChanged += (s, e) =>
            {
                if (!e.PropertyName.EndsWith("silent", StringComparison.OrdinalIgnoreCase))
                {

                    if (e is PropertyChangedEventArgs<string>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<string>).CurrentValue);
                    else if (e is PropertyChangedEventArgs<double>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<double>).CurrentValue);
                    else if (e is PropertyChangedEventArgs<int>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<int>).CurrentValue);
                    else if (e is PropertyChangedEventArgs<bool>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<bool>).CurrentValue);
                    else if (e is PropertyChangedEventArgs<short>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<short>).CurrentValue);

                    XmlAttributeChanged = true;

                }

                PropertyChangedHandler(Parent, ParentName + "." + e.PropertyName, e);
            };
        }
        #endregion

        #region attibutes
        private int _z_order_position;
        [XmlAttribute("z_order_position")]
        public int z_order_position
        {
            get { return _z_order_position; }
            set { SetField(ref _z_order_position, value); }
        }

        private string _source;
        [XmlAttribute("source")]
        public string source
        {
            get { return _source; }
            set { SetField(ref _source, value); }
        }

        private string _effect;
        [XmlAttribute("effect")]
        public string effect
        {
            get { return _effect; }
            set { SetField(ref _effect, value); }
        }
        [XmlIgnore]
        public string effect_Silent
        {
            get { return _effect; }
            set { var oldvalue = _effect; _effect = value; }
        }

        private bool _show_on_preview;
        [XmlAttribute("show_on_preview")]
        public bool show_on_preview
        {
            get { return _show_on_preview; }
            set { SetField(ref _show_on_preview, value); }
        }

        #endregion

        #region elements
        [XmlElement("tbar")]
        public OverlayTBar tbar { get; set; }

        [XmlElement("position")]
        public Position position { get; set; }

        #endregion

        /// <summary>
        /// Rebuilds each child (tbar, then position). A changed child is swapped in for its
        /// previous element or added the first time. It reports through changeExists whether this
        /// node or any child is dirty.
        /// </summary>
        public override XElement BuildAttributeXml(out bool changeExists)
        {
            // Inside this lambda, return only skips to the next child, like continue.
            ListOfXmlPartialBuilders.ForEach(xelem =>
            {
                bool subElementChanged;
                var subnode = xelem.BuildAttributeXml(out subElementChanged);

                // Children that report no change leave their previous element, if there is one,
                // untouched in CurrentXml.
                if (subElementChanged)
                {
                    XmlAttributeChanged = true;

                    // Replacing an existing child element, instead of adding another, keeps at
                    // most one <position> and one <tbar> in the overlay element after repeated
                    // builds.
                    if (CurrentXml.Element("position") != null && subnode.Name.LocalName.Equals("position"))
                    {
                        CurrentXml.Element("position").ReplaceWith(subnode);
                        return;
                    }

                    if (CurrentXml.Element("tbar") != null && subnode.Name.LocalName.Equals("tbar"))
                    {
                        CurrentXml.Element("tbar").ReplaceWith(subnode);
                        return;
                    }

                    // Reached the first time a child changes, when CurrentXml has no element of
                    // that name yet.
                    CurrentXml.Add(subnode);
                }
            });

            // This assigns changeExists and then tests it. It is true if a child just changed or a
            // property change had already set the flag.
            if (changeExists = XmlAttributeChanged)
            {
                // Whenever there is a change, z_order_position is written again, so the output
                // carries the index even if only a child changed.
                CurrentXml.SetAttributeValue("z_order_position", z_order_position);
            }

            // The same element is returned whether or not anything changed; callers tell the cases
            // apart by changeExists.
            return CurrentXml;
        }
    }

    /// <summary>
    /// The tbar of one overlay. It has no children, so its builder list is created empty.
    /// </summary>
    public class OverlayTBar : ASimulatedInput
    {
        public OverlayTBar() { }
        #region Constructor
        public OverlayTBar(ISimulatedInput Parent = null, string ParentName = null)
        {
            CurrentXml = new XElement("tbar");

            ParentName = ParentName + "." + CurrentXml.Name.LocalName;

            ListOfXmlPartialBuilders = new List<IXmlPartialBuilder>();

            // Defaults are assigned before the handler is attached, so they do not reach
            // CurrentXml through it. barrier and smooth start at -1.0.
            position = 0.0;
            speed = 0.0;
            barrier = -1.0;
            smooth = -1.0;
            update_with_transition = 0;

            this.PropertyChanged += (s, e) =>
            {
                if (!e.PropertyName.EndsWith("silent", StringComparison.OrdinalIgnoreCase))
                {

                    if (e is PropertyChangedEventArgs<string>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<string>).CurrentValue);
                    else if (e is PropertyChangedEventArgs<double>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<double>).CurrentValue);
                    else if (e is PropertyChangedEventArgs<int>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<int>).CurrentValue);
                    else if (e is PropertyChangedEventArgs<bool>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<bool>).CurrentValue);
                    else if (e is PropertyChangedEventArgs<short>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<short>).CurrentValue);
                    XmlAttributeChanged = true;

                }
                PropertyChangedHandler(Parent, ParentName + "." + e.PropertyName, e);

            };
        }
        #endregion

        #region attributes
        private double _position;
        [XmlAttribute("position")]
        public double position
        {
            get { return _position; }
            set { SetField(ref _position, value); }
        }
        /// <summary>
        /// Writes the position field directly without SetField, so the handler and CurrentXml are
        /// not updated.
        /// </summary>
        [XmlIgnore]
        public double positionSilent
        {
            get { return _position; }
            set { var oldvalue = _position; _position = value; }
        }

        private double _speed;
        [XmlAttribute("speed")]
        public double speed
        {
            get { return _speed; }
            set { SetField(ref _speed, value); }
        }
        /// <summary>
        /// Like positionSilent, this writes the speed field without SetField.
        /// </summary>
        [XmlIgnore]
        public double speedSilent
        {
            get { return _speed; }
            set { var oldvalue = _speed; _speed = value; }
        }

        private double _barrier;
        [XmlAttribute("barrier")]
        public double barrier
        {
            get { return _barrier; }
            set { SetField(ref _barrier, value); }
        }

        private double _smooth;
        [XmlAttribute("smooth")]
        public double smooth
        {
            get { return _smooth; }
            set { SetField(ref _smooth, value); }
        }

        private short _update_with_transition;
        [XmlAttribute("update_with_transition")]
        public short update_with_transition
        {
            get { return _update_with_transition; }
            set { SetField(ref _update_with_transition, value); }
        }
        #endregion
    }

    /// <summary>
    /// Placement and cropping values for a source or overlay. It is a leaf node whose builder list
    /// stays empty.
    /// </summary>
    public class Position : ASimulatedInput
    {
        public Position() { }
        #region Constructors
        /// <summary>
        /// IsFTB only changes the starting layer_priority.
        /// </summary>
        public Position(ISimulatedInput Parent = null, string ParentName = null, bool IsFTB = false)
        {
            CurrentXml = new XElement("position");

            ParentName = ParentName + "." + CurrentXml.Name.LocalName;

            ListOfXmlPartialBuilders = new List<IXmlPartialBuilder>();

            // Scale starts at 1.0 and offsets, crops and rotations at 0.0, so a new position
            // leaves the image unscaled and unmoved.
            scale_x = 1.0;
            scale_y = 1.0;
            offset_x = 0.0;
            offset_y = 0.0;
            crop_left = 0.0;
            crop_right = 0.0;
            crop_top = 0.0;
            crop_bottom = 0.0;
            crop_smooth_horizontal = 0.0;
            crop_smooth_vertical = 0.0;
            rotation_x = 0.0;
            rotation_y = 0.0;
            rotation_z = 0.0;
            border_name = string.Empty;

            // track_from starts at -1 and tracking is disabled.
            track_from = -1;
            track_me_position_enabled = false;
            track_me_position_parallax = 0.0;

            // The FTB overlay (the last index in SimulatedInputDDR) starts at 210; every other
            // position starts at 0.
            layer_priority = IsFTB ? 210 : 0;

            // smooth starts at -1.0 and speed at 1000.0. Like every default here, they are set
            // before the handler is attached, so CurrentXml gets none of them from it.
            smooth = -1.0;
            speed = 1000.0;

            this.PropertyChanged += (s, e) =>
            {
                if (!e.PropertyName.EndsWith("silent", StringComparison.OrdinalIgnoreCase))
                {

                    if (e is PropertyChangedEventArgs<string>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<string>).CurrentValue);
                    else if (e is PropertyChangedEventArgs<double>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<double>).CurrentValue);
                    else if (e is PropertyChangedEventArgs<int>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<int>).CurrentValue);
                    else if (e is PropertyChangedEventArgs<bool>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<bool>).CurrentValue);
                    else if (e is PropertyChangedEventArgs<short>)
                        CurrentXml.SetAttributeValue(e.PropertyName, (e as PropertyChangedEventArgs<short>).CurrentValue);

                    XmlAttributeChanged = true;

                }

                // A change to speed on overlay 2 of the root is reported as
                // "simulated_input.overlay#2.position.speed", with the root as sender.
                PropertyChangedHandler(Parent, ParentName + "." + e.PropertyName, e);
            };
        }


        #endregion

        #region attributes
        private double _scale_x;
        [XmlAttribute("scale_x")]
        public double scale_x
        {
            get { return _scale_x; }
            set { SetField(ref _scale_x, value); }
        }

        private double _scale_y;
        [XmlAttribute("scale_y")]
        public double scale_y
        {
            get { return _scale_y; }
            set { SetField(ref _scale_y, value); }
        }

        private double _offset_x;
        [XmlAttribute("offset_x")]
        public double offset_x
        {
            get { return _offset_x; }
            set { SetField(ref _offset_x, value); }
        }

        private double _offset_y;
        [XmlAttribute("offset_y")]
        public double offset_y
        {
            get { return _offset_y; }
            set { SetField(ref _offset_y, value); }
        }

        private double _crop_left;
        [XmlAttribute("crop_left")]
        public double crop_left
        {
            get { return _crop_left; }
            set { SetField(ref _crop_left, value); }
        }

        private double _crop_right;
        [XmlAttribute("crop_right")]
        public double crop_right
        {
            get { return _crop_right; }
            set { SetField(ref _crop_right, value); }
        }

        private double _crop_top;
        [XmlAttribute("crop_top")]
        public double crop_top
        {
            get { return _crop_top; }
            set { SetField(ref _crop_top, value); }
        }

        private double _crop_bottom;
        [XmlAttribute("crop_bottom")]
        public double crop_bottom
        {
            get { return _crop_bottom; }
            set { SetField(ref _crop_bottom, value); }
        }

        private double _crop_smooth_horizontal;
        [XmlAttribute("crop_smooth_horizontal")]
        public double crop_smooth_horizontal
        {
            get { return _crop_smooth_horizontal; }
            set { SetField(ref _crop_smooth_horizontal, value); }
        }

        private double _crop_smooth_vertical;
        [XmlAttribute("crop_smooth_vertical")]
        public double crop_smooth_vertical
        {
            get { return _crop_smooth_vertical; }
            set { SetField(ref _crop_smooth_vertical, value); }
        }

        private double _rotation_x;
        [XmlAttribute("rotation_x")]
        public double rotation_x
        {
            get { return _rotation_x; }
            set { SetField(ref _rotation_x, value); }
        }

        private double _rotation_y;
        [XmlAttribute("rotation_y")]
        public double rotation_y
        {
            get { return _rotation_y; }
            set { SetField(ref _rotation_y, value); }
        }

        private double _rotation_z;
        [XmlAttribute("rotation_z")]
        public double rotation_z
        {
            get { return _rotation_z; }
            set { SetField(ref _rotation_z, value); }
        }

        private string _border_name;
        [XmlAttribute("border_name")]
        public string border_name
        {
            get { return _border_name; }
            set { SetField(ref _border_name, value); }
        }

        private int _track_from;
        [XmlAttribute("track_from")]
        public int track_from
        {
            get { return _track_from; }
            set { SetField(ref _track_from, value); }
        }

        private bool _track_me_position_enabled;
        [XmlAttribute("track_me_position_enabled")]
        public bool track_me_position_enabled
        {
            get { return _track_me_position_enabled; }
            set { SetField(ref _track_me_position_enabled, value); }
        }

        private double _track_me_position_parallax;
        [XmlAttribute("track_me_position_parallax")]
        public double track_me_position_parallax
        {
            get { return _track_me_position_parallax; }
            set { SetField(ref _track_me_position_parallax, value); }
        }

        /// <summary>
        /// Set from IsFTB in the constructor, so its starting value depends on where this position
        /// sits.
        /// </summary>
        private int _layer_priority;
        [XmlAttribute("layer_priority")]
        public int layer_priority
        {
            get { return _layer_priority; }
            set { SetField(ref _layer_priority, value); }
        }

        private double _smooth;
        [XmlAttribute("smooth")]
        public double smooth
        {
            get { return _smooth; }
            set { SetField(ref _smooth, value); }
        }

        private double _speed;
        [XmlAttribute("speed")]
        public double speed
        {
            get { return _speed; }
            set { SetField(ref _speed, value); }
        }
        #endregion
    }
}

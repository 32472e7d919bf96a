/*
 * Models one numbered simulated input for an ME. Its child XML builders are four sources, a tbar,
 * and a run of overlays that ends with an FTB overlay. The constructor creates CurrentXml and the
 * children, registers them in ListOfXmlPartialBuilders, and only then subscribes to its own
 * PropertyChanged. From then on, each non-silent property change is written as an attribute of
 * CurrentXml, marks the XML changed, and is forwarded as AttributeChanged. BuildAttributeXml
 * merges the children's changed elements and, when anything changed, stamps the input number.
 */
using Components.UI.Switcher.SimulatedInputNS;
using FrameWork.Data.CLR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Components.UI.Switcher.SimulatedInputNS
{
    [XmlRoot("simulated_input")]
    public class SimulatedInputME : ASimulatedInput, IMESimulatedInput
    {
        private int _simulated_input_number;
        /// <summary>
        /// 1-4  corresponds to corresponds to simulated_input_number XML element
        /// </summary>
        [XmlAttribute("simulated_input_number")]
        public int simulated_input_number { get { return this._simulated_input_number; } set { SetField(ref _simulated_input_number, value); } }

        private string _effect;
        /// <summary>
        /// effect like cut or mix etc. Corresponds to effect XML element
        /// </summary>
        [XmlAttribute("effect")]
        public string effect { get { return this._effect; } set { SetField(ref _effect, value); } }
        /// <summary>
        /// Uses the same field as effect but bypasses SetField, so no event fires and neither
        /// CurrentXml nor AttributeChanged is touched.
        /// </summary>
        [XmlIgnore]
        public string effect_Silent { get { return this._effect; } set { this._effect = value; } }

        private bool _preload;
        /// <summary>
        /// if true, the preloaded a_source and b_source will be added to the simulated input
        /// </summary>
        [XmlAttribute("preload")]
        public bool preload { get { return this._preload; } set { SetField(ref _preload, value); } }

        private string _default_effect;
        /// <summary>
        /// effect like cut or mix etc. Corresponds to effect attrb XML element
        /// </summary>
        [XmlAttribute("default_effect")]
        public string default_effect { get { return this._default_effect; } set { SetField(ref _default_effect, value); } }

        /// <summary>
        /// serialized sources xml element
        /// </summary>
        [XmlElement("source_a")]
        public SourceABCD source_a { get; set; }
        /// <summary>
        /// serialized sources xml element
        /// </summary>
        [XmlElement("source_b")]
        public SourceABCD source_b { get; set; }
        /// <summary>
        /// serialized sources xml element
        /// </summary>
        [XmlElement("source_c")]
        public SourceABCD source_c { get; set; }
        /// <summary>
        /// serialized sources xml element
        /// </summary>
        [XmlElement("source_d")]
        public SourceABCD source_d { get; set; }

        /// <summary>
        /// serialized overlay xml element
        /// </summary>
        [XmlElement("overlay")]
        public List<Overlay> overlay { get; set; }

        /// <summary>
        /// serialized tbar xml element 
        /// </summary>
        [XmlElement("tbar")]
        public MainTBar tbar { get; set; }

        /// <summary>
        /// defined for better communcation with MainViewModel
        /// </summary>
        public SimulatedInputME()
        {
        }

        /// <summary>
        /// instantiate an instance for source A for ME
        /// </summary>
        public SimulatedInputME(int SimulatedInputNumber, 
            string a_source, string b_source, string c_source, string d_source, 
            string overlay_0_source, string overlay_1_source, string overlay_2_source, string overlay_3_source, string ftb_source)
        {
            this.CurrentXml = new XElement("simulated_input");
            // These run before the PropertyChanged handler is attached below, so they only set
            // fields, without writing attributes or marking the XML changed. The number reaches
            // the XML later through BuildAttributeXml.
            this.simulated_input_number = SimulatedInputNumber;
            this.effect = string.Empty;
            this.default_effect = string.Empty;

            // Each source gets its element name, this object as parent and the parent element's
            // local name.
            this.source_a = new SourceABCD(a_source, "source_a", this, this.CurrentXml.Name.LocalName);
            this.source_b = new SourceABCD(b_source, "source_b", this, this.CurrentXml.Name.LocalName);
            this.source_c = new SourceABCD(c_source, "source_c", this, this.CurrentXml.Name.LocalName);
            this.source_d = new SourceABCD(d_source, "source_d", this, this.CurrentXml.Name.LocalName);

            this.overlay = new List<Overlay>(Switcher.iME_num_dsks+1); // + DSK + FTB
            var Overlayme_sources_List = new List<string>
            {
                overlay_0_source,
                overlay_1_source,
                overlay_2_source,
                overlay_3_source,
                ftb_source
            };
            // Indices below Switcher.iME_num_dsks take the matching overlay source, and the last
            // index takes ftb_source and is flagged as FTB. For example, if iME_num_dsks were 2,
            // indices 0 and 1 would use overlay_0 and overlay_1, index 2 would use ftb_source, and
            // overlay_2 and overlay_3 would go unused.
            foreach (var i in Enumerable.Range(0, Switcher.iME_num_dsks + 1))
            {
                var source = i != Switcher.iME_num_dsks ? Overlayme_sources_List.ElementAt(i) : Overlayme_sources_List.Last();
                var ovl = new Overlay(source, i, this, this.CurrentXml.Name.LocalName, i == Switcher.iME_num_dsks);
                this.overlay.Add(ovl);
            }

            this.tbar = new MainTBar(this, this.CurrentXml.Name.LocalName, true);

            // This order is the order in which BuildAttributeXml appends changed children:
            // sources, then tbar, then overlays.
            this.ListOfXmlPartialBuilders = new List<IXmlPartialBuilder>();
            this.ListOfXmlPartialBuilders.Add(this.source_a);
            this.ListOfXmlPartialBuilders.Add(this.source_b);
            this.ListOfXmlPartialBuilders.Add(this.source_c);
            this.ListOfXmlPartialBuilders.Add(this.source_d);
            this.ListOfXmlPartialBuilders.Add(this.tbar);
            this.ListOfXmlPartialBuilders.AddRange(this.overlay);

            this.PropertyChanged += (s, e) =>
            {
                // Names ending in silent, in any letter case, are kept out of CurrentXml but are
                // still forwarded below.
                if (!e.PropertyName.EndsWith("silent", StringComparison.OrdinalIgnoreCase)) //Silent
                {
                    if (e is PropertyChangedEventArgs<string> eString)
                        this.CurrentXml.SetAttributeValue(e.PropertyName, eString.CurrentValue);
                    else if (e is PropertyChangedEventArgs<double> eDouble)
                        this.CurrentXml.SetAttributeValue(e.PropertyName, eDouble.CurrentValue);
                    else if (e is PropertyChangedEventArgs<int> eInt)
                        this.CurrentXml.SetAttributeValue(e.PropertyName, eInt.CurrentValue);
                    else if (e is PropertyChangedEventArgs<bool> ebool)
                        this.CurrentXml.SetAttributeValue(e.PropertyName, ebool.CurrentValue);
                    else if (e is PropertyChangedEventArgs<short> eshort)
                        this.CurrentXml.SetAttributeValue(e.PropertyName, eshort.CurrentValue);

                    // The flag is set even when the value type matched none of the branches above.
                    this.XmlAttributeChanged = true;
                }
                // The prefix gives AttributeChanged listeners names such as
                // simulated_input.effect.
                this.PropertyChangedHandler(this, $"simulated_input.{e.PropertyName}", e);
            };
        }

        public event EventHandler<AttributeChangedEventArgs> AttributeChanged;
        public void OnAttributeChanged(AttributeChangedEventArgs e)
        {
            // Raises a new args object with the same name and values, with this instance as
            // sender.
            this.AttributeChanged?.Invoke(this, new AttributeChangedEventArgs(e.attrChgd, e.NewValue, e.OldValue));
        }

        /// <summary>
        /// build Xml that represents this object for sending to switcher
        /// </summary>
        public override XElement BuildAttributeXml(out bool changeExists)
        {
            this.ListOfXmlPartialBuilders.ForEach(xelem =>
            {
                var xeResult = xelem.BuildAttributeXml(out bool bChanged);
                if (bChanged)
                {
                    this.XmlAttributeChanged = true;
                    // Overlays are matched by their z_order_position attribute. When exactly one
                    // existing overlay has the same value it is replaced; otherwise the new one is
                    // appended.
                    if (xelem is Overlay)
                    {
                        var overlayIndex = xeResult.Attribute("z_order_position").Value;
                        var element = this.CurrentXml.Elements("overlay").Where(el => el.Attribute("z_order_position").Value == overlayIndex);
                        if (element.Count() == 1)
                        {
                            element.First().Remove();
                            this.CurrentXml.Add(xeResult);
                        }
                        else
                            this.CurrentXml.Add(xeResult);
                    }
                    else
                    {
                        // Other children replace the first element with the same local name, or
                        // are appended when there is none.
                        if (this.CurrentXml.Element(xeResult.Name.LocalName) != null)
                        {
                            var elem = this.CurrentXml.Elements().FirstOrDefault(xe => xe.Name.LocalName == xeResult.Name.LocalName);
                            elem.Remove();
                            this.CurrentXml.Add(xeResult);
                        }
                        else
                            this.CurrentXml.Add(xeResult);
                    }
                }

            });
            // Assigns the out value and, when it is true, adds the input number as an attribute,
            // so every build that reports a change names its input.
            if (changeExists = this.XmlAttributeChanged)
                this.CurrentXml.SetAttributeValue("simulated_input_number", this.simulated_input_number);
            return this.CurrentXml;
        }
    }
}

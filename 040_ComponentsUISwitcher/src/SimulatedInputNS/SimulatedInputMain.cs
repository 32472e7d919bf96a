/*
 * Models the main simulated input: main and preview sources, effect settings, a list of update
 * ids, a tbar, and a run of overlays that ends with an FTB overlay. As with the ME input, the
 * constructor builds CurrentXml and the child builders before subscribing to its own
 * PropertyChanged. Later non-silent changes are therefore written into CurrentXml, mark it
 * changed, and are forwarded as AttributeChanged. Ids are kept in a nested update_ids element, and
 * BuildAttributeXml nests changed overlays under a switcher_overlays element instead of placing
 * them directly in CurrentXml.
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
    public class SimulatedInputMain : ASimulatedInput, IMASimulatedInput
    {
        /// <summary>
        /// Because the field starts empty, the constructor's empty assignment raises nothing.
        /// </summary>
        private string _id = string.Empty;
        [XmlAttribute("id")]
        public string id { get { return this._id; } set { SetField(ref _id, value); } }

        private string _main_source;
        [XmlAttribute("main_source")]
        public string main_source { get { return this._main_source; } set { SetField(ref _main_source, value); } }
        [XmlIgnore]
        public string main_source_Silent { get { return this._main_source; } set { this._main_source = value; } }

        private string _preview_source;
        [XmlAttribute("preview_source")]
        public string preview_source { get { return this._preview_source; } set { SetField(ref _preview_source, value); } }
        [XmlIgnore]
        public string preview_source_Silent { get { return this._preview_source; } set { this._preview_source = value; } }

        /// <summary>
        /// The setter bypasses SetField, so replacing the list raises no event; only AddToIdArry
        /// reports id changes.
        /// </summary>
        private List<string> _update_ids = new List<string>();
        [XmlArrayItem("id", IsNullable = false)]
        public List<string> update_ids { get { return this._update_ids; } set { this._update_ids = value; } }
        /// <summary>
        /// Adds the id first, then raises with the same list as both previous and current, since
        /// SetField would see equal references and raise nothing.
        /// </summary>
        public void AddToIdArry(string guid)
        {
            _update_ids.Add(guid);
            OnPropertyChanged(_update_ids, _update_ids, nameof(this.update_ids));
        }

        private string _effect;
        /// <summary>
        /// effect like cut or mix etc. Corresponds to effect attrb XML element
        /// </summary>
        [XmlAttribute("effect")]
        public string effect { get { return this._effect; } set { SetField(ref _effect, value); } }
        [XmlIgnore]
        public string effect_Silent { get { return this._effect; } set { this._effect = value; } }

        private string _default_effect;
        /// <summary>
        /// effect like cut or mix etc. Corresponds to effect attrb XML element
        /// </summary>
        [XmlAttribute("default_effect")]
        public string default_effect { get { return this._default_effect; } set { SetField(ref _default_effect, value); } }

        private bool _preload;
        /// <summary>
        /// if true, the preloaded PVW will be added to the simulated input
        /// </summary>
        [XmlAttribute("preload")]
        public bool preload { get { return this._preload; } set { SetField(ref _preload, value); } }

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
        public SimulatedInputMain()
        {
        }

        /// <summary>
        /// instantiate an instance for source A
        /// </summary>
        public SimulatedInputMain(string main_source, string preview_source, string overlay_0_source, string overlay_1_source, string overlay_2_source, string overlay_3_source, string ftb_source)
        {
            this.CurrentXml = new XElement("simulated_input");
            // These run before the handler below is attached, so main_source and preview_source
            // are stored but stay out of CurrentXml until they are set again.
            this.main_source = main_source;
            this.preview_source = preview_source;
            this.id = string.Empty;
            this.update_ids = new List<string>();
            this.effect = string.Empty;
            this.default_effect = string.Empty;
            this.preload = false;

            this.tbar = new MainTBar(this, this.CurrentXml.Name.LocalName, true);

            this.overlay = new List<Overlay>(Switcher.iMain_num_dsks); // + DSK + FTB
            var Overlaymain_sources_List = new List<string>
            {
                overlay_0_source,
                overlay_1_source,
                overlay_2_source,
                overlay_3_source,
                ftb_source
            };
            // Same selection as the ME input: indices below Switcher.iMain_num_dsks take the
            // matching overlay source, and the final index takes ftb_source and is flagged as FTB.
            foreach (var i in Enumerable.Range(0, Switcher.iMain_num_dsks + 1))
            {
                var source = i != Switcher.iMain_num_dsks ? Overlaymain_sources_List.ElementAt(i) : Overlaymain_sources_List.Last();
                var ovl = new Overlay(source, i, this, this.CurrentXml.Name.LocalName, i == Switcher.iMain_num_dsks);
                this.overlay.Add(ovl);
            }

            // There are no source children here; the tbar is built before the overlays.
            this.ListOfXmlPartialBuilders = new List<IXmlPartialBuilder>();
            this.ListOfXmlPartialBuilders.Add(this.tbar);
            this.ListOfXmlPartialBuilders.AddRange(this.overlay);

            this.PropertyChanged += (s, e) =>
            {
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
                    else if (e is PropertyChangedEventArgs<List<string>> eGuidList)
                    {
                        // When HasElement finds an update_ids child, it is emptied and rebuilt
                        // from the whole list; otherwise a new one is made holding only the newest
                        // id. On a fresh object, adding g1 writes g1 alone, and adding g2 then
                        // rewrites g1 and g2. After ClearCurrentXml the list keeps its ids, but
                        // the next add writes only the newest. Last has an item because
                        // AddToIdArry adds before raising.
                        if (this.CurrentXml.HasElement(e.PropertyName))
                        {
                            this.CurrentXml.Element(e.PropertyName).RemoveAll();
                            foreach (var uid in eGuidList.CurrentValue)
                                this.CurrentXml.Element(e.PropertyName).Add(new XElement("id", uid));
                        }
                        else
                            this.CurrentXml.Add(new XElement(e.PropertyName, new XElement("id", eGuidList.CurrentValue.Last())));
                    }
                    // Every non-silent change marks the XML changed, including changes to the id
                    // list.
                    this.XmlAttributeChanged = true;
                }
                // PropertyChangedHandler skips the id list type, so update_ids changes never reach
                // AttributeChanged.
                this.PropertyChangedHandler(this, $"simulated_input.{e.PropertyName}", e);
            };
        }

        public event EventHandler<AttributeChangedEventArgs> AttributeChanged;
        public void OnAttributeChanged(AttributeChangedEventArgs e)
        {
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
                    if (xelem is Overlay)
                    {
                        // All changed overlays go under one switcher_overlays wrapper, created on
                        // the first change. Inside it, an overlay with the same z_order_position
                        // is replaced when exactly one matches; otherwise the new one is appended.
                        if (this.CurrentXml.Element("switcher_overlays") != null)
                        {
                            var overlayIndex = xeResult.Attribute("z_order_position").Value;
                            var element = this.CurrentXml.Elements("switcher_overlays").Elements().Where(el => el.Attribute("z_order_position").Value == overlayIndex);
                            if (element.Count() == 1)
                            {
                                element.First().Remove();
                                this.CurrentXml.Element("switcher_overlays").Add(xeResult);
                            }
                            else
                                this.CurrentXml.Element("switcher_overlays").Add(xeResult);
                        }
                        else
                        {
                            this.CurrentXml.Add(new XElement("switcher_overlays"));
                            this.CurrentXml.Element("switcher_overlays").Add(xeResult);
                        }
                    }
                    else
                    {
                        // Other children, here the tbar, replace every element of the same name.
                        this.CurrentXml.Elements(xeResult.Name).Remove();
                        this.CurrentXml.Add(xeResult);
                    }
                }

            });

            // Unlike the ME input, no number attribute is added; only the flag is reported.
            changeExists = this.XmlAttributeChanged;
            return this.CurrentXml;
        }
    }
}

namespace Components.UI.Switcher.SimulatedInputNS
{
    public class Matte : ASimulatedInput, System.ComponentModel.INotifyPropertyChanged
    {
        private bool _enabled;

        private double _tolerance_c;

        private double _tolerance_y;

        private double _smoothness;

        public Matte() : base() { }

        public Matte(IMESimulatedInput Parent = null,string ParentName=null)
        {
            CurrentXml = new System.Xml.Linq.XElement("matte");
            ParentName +=$".{CurrentXml.Name.LocalName}";
            PropertyChanged += (s, e) =>
            {
                if (!e.PropertyName.EndsWith("silent", System.StringComparison.OrdinalIgnoreCase))
                {
                    if ( e is PropertyChangedEventArgs<string> e1)
                    {
                        CurrentXml.SetAttributeValue(e.PropertyName, e1.CurrentValue);
                    }
                    else if ( e is PropertyChangedEventArgs<double> e2 )
                    {
                        CurrentXml.SetAttributeValue(e.PropertyName, e2.CurrentValue);
                    }
                    else if (e is PropertyChangedEventArgs<int> e3)
                    {
                       CurrentXml.SetAttributeValue(e.PropertyName, e3.CurrentValue);
                    }
                    else if (e is PropertyChangedEventArgs<bool> e4)
                    {
                        CurrentXml.SetAttributeValue(e.PropertyName, e4.CurrentValue);
                    }
                    else if (e is PropertyChangedEventArgs<short> e5)
                    {
                         CurrentXml.SetAttributeValue(e.PropertyName, e5.CurrentValue);
                    }
                    XmlAttributeChanged = true;
                }
                PropertyChangedHandler(Parent, $"{ParentName}.{e.PropertyName}", e);
              };
            this.enabled = false;
            this.tolerance_c = 0.226190476190476d;
            this.tolerance_y = 0;
            this.smoothness = 0.212857142857143d;

            this.color = new Color(Parent, ParentName);
            this.spill_suppression = new SpillSuppression(Parent, ParentName);
            this.garbage = new Garbage(Parent, ParentName);
            ListOfXmlPartialBuilders = new System.Collections.Generic.List<IXmlPartialBuilder>();
            ListOfXmlPartialBuilders.Add(this.color);
            ListOfXmlPartialBuilders.Add(this.spill_suppression);
            ListOfXmlPartialBuilders.Add(this.garbage);
        }

        
        [System.Xml.Serialization.XmlAttribute("enabled")]
        public bool enabled
        {
            get { return this._enabled; }
            set {  this.SetField(ref _enabled, value,"enabled"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("tolerance_c")]
        public double tolerance_c
        {
            get { return this._tolerance_c; }
            set {  this.SetField(ref _tolerance_c, value,"tolerance_c"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("tolerance_y")]
        public double tolerance_y
        {
            get { return this._tolerance_y; }
            set {  this.SetField(ref _tolerance_y, value,"tolerance_y"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("smoothness")]
        public double smoothness
        {
            get { return this._smoothness; }
            set {  this.SetField(ref _smoothness, value,"smoothness"); }
        }

        [System.Xml.Serialization.XmlElement("color")]
        public Color color
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElement("spill_suppression")]
        public SpillSuppression spill_suppression
        {
            get; set;
        }

        [System.Xml.Serialization.XmlElement("garbage")]
        public Garbage garbage
        {
            get; set;
        }
    }
}

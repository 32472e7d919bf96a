namespace Components.UI.Switcher.SimulatedInputNS
{
    public class ProcAmp : ASimulatedInput, System.ComponentModel.INotifyPropertyChanged
    {
        private int _brightness;

        private int _contrast;

        private int _saturation;

        private int _hue;

        private int _u_offset;

        private int _v_offset;

        private int _u_gain;

        private int _v_gain;

        public ProcAmp() : base() { }

        public ProcAmp(IMESimulatedInput Parent = null,string ParentName=null)
        {
            CurrentXml = new System.Xml.Linq.XElement("procamp");
            ParentName +=$".{CurrentXml.Name.LocalName}";
            ListOfXmlPartialBuilders = new System.Collections.Generic.List<IXmlPartialBuilder>();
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
            this.brightness = 0;
            this.contrast = 1;
            this.saturation = 1;
            this.hue = 0;
            this.u_offset = 0;
            this.v_offset = 0;
            this.u_gain = 1;
            this.v_gain = 1;
        }

        
        [System.Xml.Serialization.XmlAttribute("brightness")]
        public int brightness
        {
            get { return this._brightness; }
            set {  this.SetField(ref _brightness, value,"brightness"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("contrast")]
        public int contrast
        {
            get { return this._contrast; }
            set {  this.SetField(ref _contrast, value,"contrast"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("saturation")]
        public int saturation
        {
            get { return this._saturation; }
            set {  this.SetField(ref _saturation, value,"saturation"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("hue")]
        public int hue
        {
            get { return this._hue; }
            set {  this.SetField(ref _hue, value,"hue"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("u_offset")]
        public int u_offset
        {
            get { return this._u_offset; }
            set {  this.SetField(ref _u_offset, value,"u_offset"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("v_offset")]
        public int v_offset
        {
            get { return this._v_offset; }
            set {  this.SetField(ref _v_offset, value,"v_offset"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("u_gain")]
        public int u_gain
        {
            get { return this._u_gain; }
            set {  this.SetField(ref _u_gain, value,"u_gain"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("v_gain")]
        public int v_gain
        {
            get { return this._v_gain; }
            set {  this.SetField(ref _v_gain, value,"v_gain"); }
        }
    }
}

namespace Components.UI.Switcher.SimulatedInputNS
{
    public class Color : ASimulatedInput, System.ComponentModel.INotifyPropertyChanged
    {
        private int _red;

        private int _green;

        private int _blue;

        public Color() : base() { }

        public Color(IMESimulatedInput Parent = null,string ParentName=null)
        {
            CurrentXml = new System.Xml.Linq.XElement("color");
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
            this.red = 84;
            this.green = 130;
            this.blue = 54;
        }

        
        [System.Xml.Serialization.XmlAttribute("red")]
        public int red
        {
            get { return this._red; }
            set {  this.SetField(ref _red, value,"red"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("green")]
        public int green
        {
            get { return this._green; }
            set {  this.SetField(ref _green, value,"green"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("blue")]
        public int blue
        {
            get { return this._blue; }
            set {  this.SetField(ref _blue, value,"blue"); }
        }
    }
}

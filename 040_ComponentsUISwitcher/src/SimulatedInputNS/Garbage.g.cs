namespace Components.UI.Switcher.SimulatedInputNS
{
    public class Garbage : ASimulatedInput, System.ComponentModel.INotifyPropertyChanged
    {
        private int _top;

        private int _left;

        private int _right;

        private int _bottom;

        public Garbage() : base() { }

        public Garbage(IMESimulatedInput Parent = null,string ParentName=null)
        {
            CurrentXml = new System.Xml.Linq.XElement("garbage");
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
            this.top = 0;
            this.left = 0;
            this.right = 0;
            this.bottom = 0;
        }

        
        [System.Xml.Serialization.XmlAttribute("top")]
        public int top
        {
            get { return this._top; }
            set {  this.SetField(ref _top, value,"top"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("left")]
        public int left
        {
            get { return this._left; }
            set {  this.SetField(ref _left, value,"left"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("right")]
        public int right
        {
            get { return this._right; }
            set {  this.SetField(ref _right, value,"right"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("bottom")]
        public int bottom
        {
            get { return this._bottom; }
            set {  this.SetField(ref _bottom, value,"bottom"); }
        }
    }
}

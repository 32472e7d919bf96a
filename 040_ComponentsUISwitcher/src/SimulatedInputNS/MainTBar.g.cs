namespace Components.UI.Switcher.SimulatedInputNS
{
    public class MainTBar : ASimulatedInput, System.ComponentModel.INotifyPropertyChanged
    {
        private string _position;

        private string _speed;

        private bool _reverse;

        private bool _swap_at_end;

        private string _barrier;

        private string _smooth;

        private bool _auto_dirn;

        public MainTBar() : base() { }

        public MainTBar(ISimulatedInput Parent = null,string ParentName=null,bool SwapAtEnd = true)
        {
            CurrentXml = new System.Xml.Linq.XElement("tbar");
            ParentName +=$".{CurrentXml.Name.LocalName}";
            ListOfXmlPartialBuilders = new System.Collections.Generic.List<IXmlPartialBuilder>();
            this.position = "0.0";
            this.speed = "0.0";
            this.reverse = false;
            this.swap_at_end = SwapAtEnd;
            this.barrier = "-1";
            this.smooth = "0";
            this.auto_dirn = false;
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
        }

        
        [System.Xml.Serialization.XmlAttribute("position")]
        public string position
        {
            get { return this._position; }
            set {  this.SetField(ref _position, value,"position"); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string positionSilent
        {
            get { return this._position; }
            set {  this.SetField(ref _position, value, "positionSilent"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("speed")]
        public string speed
        {
            get { return this._speed; }
            set {  this.SetField(ref _speed, value,"speed"); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string speedSilent
        {
            get { return this._speed; }
            set {  this.SetField(ref _speed, value, "speedSilent"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("reverse")]
        public bool reverse
        {
            get { return this._reverse; }
            set {  this.SetField(ref _reverse, value,"reverse"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("swap_at_end")]
        public bool swap_at_end
        {
            get { return this._swap_at_end; }
            set {  this.SetField(ref _swap_at_end, value,"swap_at_end"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("barrier")]
        public string barrier
        {
            get { return this._barrier; }
            set {  this.SetField(ref _barrier, value,"barrier"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("smooth")]
        public string smooth
        {
            get { return this._smooth; }
            set {  this.SetField(ref _smooth, value,"smooth"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("auto_dirn")]
        public bool auto_dirn
        {
            get { return this._auto_dirn; }
            set {  this.SetField(ref _auto_dirn, value,"auto_dirn"); }
        }
    }
}

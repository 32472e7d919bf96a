namespace Components.UI.Switcher.SimulatedInputNS
{
    public class SpillSuppression : ASimulatedInput, System.ComponentModel.INotifyPropertyChanged
    {
        private double _tolerance;

        private double _smoothness;

        public SpillSuppression() : base() { }

        public SpillSuppression(IMESimulatedInput Parent = null,string ParentName=null)
        {
            CurrentXml = new System.Xml.Linq.XElement("spill_suppression");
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
            this.tolerance = 0.268571428571429d;
            this.smoothness = 0.201904761904761d;
        }

        
        [System.Xml.Serialization.XmlAttribute("tolerance")]
        public double tolerance
        {
            get { return this._tolerance; }
            set {  this.SetField(ref _tolerance, value,"tolerance"); }
        }

        
        [System.Xml.Serialization.XmlAttribute("smoothness")]
        public double smoothness
        {
            get { return this._smoothness; }
            set {  this.SetField(ref _smoothness, value,"smoothness"); }
        }
    }
}

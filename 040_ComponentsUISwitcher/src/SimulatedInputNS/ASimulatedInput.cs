/*
 * Base for simulated-input models that collect pending changes as one XML element. Property
 * setters go through SetField, which raises a typed PropertyChanged carrying the old and new
 * values. Subclasses listen to that event to write attributes into CurrentXml and set
 * XmlAttributeChanged. BuildAttributeXml asks each child in ListOfXmlPartialBuilders for its
 * changes and merges them in, and ClearCurrentXml resets the whole tree. CurrentXml and
 * ListOfXmlPartialBuilders must be assigned, as the subclass constructors do, before either method
 * runs.
 */
using FrameWork.Data.CLR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Components.UI.Switcher.SimulatedInputNS
{
    public abstract class ASimulatedInput : IXmlPartialBuilder
    {
        /// <summary>
        /// Set when any change has been merged; it stays true across builds until ClearCurrentXml
        /// resets it.
        /// </summary>
        [XmlIgnore]
        public bool XmlAttributeChanged { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged<T>(T previousValue, T currentValue, [CallerMemberName] String propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs<T>(propertyName, previousValue, currentValue));
        }

        protected virtual void SetField<T>(ref T field, T value, [CallerMemberName] String propertyName = null)
        {
            // Equal values raise no event, so assigning the same value again does not mark the XML
            // changed.
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            T previousValue = field;
            field = value;
            // The new and old values are traced only when Switcher.bPrintXml is true, and not when
            // either one is a string containing the namespace text.
            if (!(field is string sField && sField.Contains("Components.UI.Switcher") || previousValue is string sPrevious && sPrevious.Contains("Components.UI.Switcher")))
                System.Diagnostics.Debug.WriteLineIf(Switcher.bPrintXml, field + "," + previousValue, "SetField");
            OnPropertyChanged<T>(previousValue, field, propertyName);
        }

        [XmlIgnore]
        public XElement CurrentXml { get; set; }

        [XmlIgnore]
        public List<IXmlPartialBuilder> ListOfXmlPartialBuilders { get; set; }

        /// <summary>
        /// Turns a typed change into an AttributeChanged on Parent under AccumulatedPropChgName;
        /// for example, effect going from empty to cut reaches Parent as simulated_input.effect
        /// with new value cut and old value empty. List changes are passed over.
        /// </summary>
        protected void PropertyChangedHandler( ISimulatedInput Parent, string AccumulatedPropChgName, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e is PropertyChangedEventArgs<string> eString)
                Parent.OnAttributeChanged(new AttributeChangedEventArgs(AccumulatedPropChgName, eString.CurrentValue, eString.PreviousValue));

            else if (e is PropertyChangedEventArgs<double> eDouble)
                Parent.OnAttributeChanged(new AttributeChangedEventArgs(AccumulatedPropChgName, eDouble.CurrentValue, eDouble.PreviousValue));
            else if (e is PropertyChangedEventArgs<int> eInt)
                Parent.OnAttributeChanged(new AttributeChangedEventArgs(AccumulatedPropChgName, eInt.CurrentValue, eInt.PreviousValue));
            else if (e is PropertyChangedEventArgs<bool> eBool)
                Parent.OnAttributeChanged(new AttributeChangedEventArgs(AccumulatedPropChgName, eBool.CurrentValue, eBool.PreviousValue));
            else if (e is PropertyChangedEventArgs<short> eshort)
                Parent.OnAttributeChanged(new AttributeChangedEventArgs(AccumulatedPropChgName, eshort.CurrentValue, eshort.PreviousValue));
            else if (e is PropertyChangedEventArgs<List<string>>)
            { /* no attribute change for id lists */ }
            else
                System.Diagnostics.Debugger.Break();
        }

        /// <summary>
        /// build Xml that represents this object for sending to switcher
        /// </summary>
        public virtual XElement BuildAttributeXml(out bool changeExists)
        {
            // Each child adds its element only when it reports a change; a changed position or
            // tbar replaces the earlier element of its name so the XML holds at most one.
            ListOfXmlPartialBuilders.ForEach(xelem =>
            {
                var xeResult = xelem.BuildAttributeXml(out bool bChanged);
                if (bChanged)
                {
                    this.XmlAttributeChanged = true;
                    // A changed position replaces an existing position element instead of adding a
                    // second one.
                    if (xelem is Position)
                    {
                        var xePosition = this.CurrentXml.Element("position");
                        if (xePosition != null)
                        {
                            xePosition.Remove();
                            this.CurrentXml.Add(xeResult);
                        }
                        else
                            this.CurrentXml.Add(xeResult);
                    }
                    else
                    {
                        // Every earlier element with the tbar's name is removed before the new one
                        // goes in; other child kinds are simply appended.
                        if (xelem is MainTBar)
                            this.CurrentXml.Elements(xeResult.Name).Remove();
                        this.CurrentXml.Add(xeResult);
                    }
                }

            });

            changeExists = this.XmlAttributeChanged;
            return this.CurrentXml;
        }
        /// <summary>
        /// Clears the children first, then this level's flag, attributes and nodes, so the next
        /// BuildAttributeXml reports only changes made after the clear.
        /// </summary>
        public virtual void ClearCurrentXml()
        {
            ListOfXmlPartialBuilders.ForEach(xelem =>
            {
                xelem.ClearCurrentXml();
            });
            this.XmlAttributeChanged = false;
            this.CurrentXml.RemoveAttributes();
            this.CurrentXml.RemoveNodes();
        }
    }
}

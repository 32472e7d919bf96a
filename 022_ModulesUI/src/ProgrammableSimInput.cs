/*
 * Defines an XML-serializable object tree for a list of programmable simulated inputs, mapped
 * through XmlSerializer attributes. The root inputs element holds programmable_simulated_input
 * entries. Each entry carries a number and a base attribute plus a list of variance elements. Each
 * variance wraps one overlay with a z-order position, and each overlay wraps one tbar with
 * position and speed attributes. The outer class only scopes these nested types and holds no state
 * of its own.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;

using Modules.UI;

namespace Modules.UI
{
    public class ProgrammableSimInput
    {
        public ProgrammableSimInput()
        {

        }

        #region Serialization classes

        /// <summary>
        /// Root element with an empty namespace; each programmable_simulated_input child element
        /// becomes one entry of the list below, so repeated children become list items.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
        [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Serializable()]
        public class inputs
        {

            /// <summary>
            /// Starts null; nothing in this class creates the list, so code reading it must allow
            /// for null.
            /// </summary>
            private System.Collections.Generic.List<ProgrammableSimulatedInput> programmable_simulated_inputField;

            [System.Xml.Serialization.XmlElementAttribute("programmable_simulated_input")]
            public System.Collections.Generic.List<ProgrammableSimulatedInput> programmable_simulated_input
            {
                get
                {
                    return this.programmable_simulated_inputField;
                }
                set
                {
                    this.programmable_simulated_inputField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Serializable()]
        public class ProgrammableSimulatedInput
        {

            /// <summary>
            /// Stays 0 when the attribute is absent from the XML.
            /// </summary>
            private int simulated_input_numberField = 0;

            private string baseField;

            /// <summary>
            /// Starts null like the root's list; each variance child element adds one entry.
            /// </summary>
            private System.Collections.Generic.List<Variance> varianceField;

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public int simulated_input_number
            {
                get
                {
                    return this.simulated_input_numberField;
                }
                set
                {
                    this.simulated_input_numberField = value;
                }
            }

            /// <summary>
            /// Written with the @ prefix because base is a C# keyword; the member and XML attribute
            /// are still named base.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string @base
            {
                get
                {
                    return this.baseField;
                }
                set
                {
                    this.baseField = value;
                }
            }

            [System.Xml.Serialization.XmlElementAttribute("variance")]
            public System.Collections.Generic.List<Variance> variance
            {
                get
                {
                    return this.varianceField;
                }
                set
                {
                    this.varianceField = value;
                }
            }

            /// <summary>
            /// XmlIgnore keeps this array out of the XML, so every instance, including one built by
            /// deserialization, starts with the initializer's four true values rather than anything
            /// saved.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore()]
            public bool[] key_enabled = new bool[] { true, true, true, true };
        }

        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Serializable()]
        public class Variance
        {

            private Overlay overlayField;

            /// <summary>
            /// Has no attribute marker, so the overlay is written as a child element named overlay
            /// rather than as an attribute.
            /// </summary>
            public Overlay overlay
            {
                get
                {
                    return this.overlayField;
                }
                set
                {
                    this.overlayField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Serializable()]
        public class Overlay
        {

            private Tbar tbarField;

            /// <summary>
            /// Written as an attribute of the overlay element, while tbar is a nested child
            /// element; stays 0 when absent.
            /// </summary>
            private int z_order_positionField;

            public Tbar tbar
            {
                get
                {
                    return this.tbarField;
                }
                set
                {
                    this.tbarField = value;
                }
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public int z_order_position
            {
                get
                {
                    return this.z_order_positionField;
                }
                set
                {
                    this.z_order_positionField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Serializable()]
        public class Tbar
        {

            /// <summary>
            /// An absent position attribute leaves the default 1 and an absent speed leaves 0,
            /// since the serializer only sets the members it finds.
            /// </summary>
            private double positionField = 1;

            private double speedField = 0;

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public double position
            {
                get
                {
                    return this.positionField;
                }
                set
                {
                    this.positionField = value;
                }
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public double speed
            {
                get
                {
                    return this.speedField;
                }
                set
                {
                    this.speedField = value;
                }
            }
        }

        #endregion
    }
}

// The contracts of the simulated-input XML builders (SimulatedInputNS).
using System.Collections.Generic;
using System.Xml.Linq;

namespace Components.UI.Switcher.SimulatedInputNS
{
    /// <summary>A piece of a simulated input that builds the XML of its own changed attributes.</summary>
    public interface IXmlPartialBuilder
    {
        bool XmlAttributeChanged { get; set; }

        XElement CurrentXml { get; set; }

        List<IXmlPartialBuilder> ListOfXmlPartialBuilders { get; set; }

        XElement BuildAttributeXml(out bool changeExists);

        void ClearCurrentXml();
    }

    /// <summary>A whole simulated input: its children report their attribute changes to it.</summary>
    public interface ISimulatedInput
    {
        void OnAttributeChanged(AttributeChangedEventArgs e);
    }

    /// <summary>An M/E (virtual input) simulated input, addressed by its number.</summary>
    public interface IMESimulatedInput : ISimulatedInput
    {
        int simulated_input_number { get; set; }
    }

    /// <summary>
    /// The main (program) simulated input: it carries the message id and the ids of the updates
    /// the engine is to confirm (&lt;update_ids&gt;&lt;id&gt;..&lt;/id&gt;&lt;/update_ids&gt;).
    /// </summary>
    public interface IMASimulatedInput : ISimulatedInput
    {
        string id { get; set; }

        List<string> update_ids { get; set; }

        void AddToIdArry(string guid);
    }

    /// <summary>A DDR's simulated input.</summary>
    public interface IDDRSimulatedInput : ISimulatedInput
    {
    }
}

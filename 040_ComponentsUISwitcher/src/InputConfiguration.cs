// The switcher's input definition that the engine sends in its <config> message (022's TCHDCommand hands on each <input_config>, <switcher_column_config> and <switcher_cross_point_button_layout_config>).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Components.UI.Switcher
{
    /// <summary>
    /// Reads the input definition. Its layout:
    /// <code>
    /// &lt;input_config main_dsks="2" me_dsks="2"&gt;
    ///   &lt;physical_input internal_name="input1" type="hardware_input" long_name="Input 1" short_name="IN1"
    ///                   alias="" command_name="" response_name="" ip_source="false"&gt;&lt;audio_input index="0"/&gt;&lt;/physical_input&gt;
    ///   &lt;simulated_input internal_name="v1" type="virtualinput" long_name="V1" short_name="V1" alias=""/&gt;
    ///   &lt;audio internal_name="sound" type="audio"&gt;&lt;audio_input index="0"/&gt;&lt;/audio&gt;
    /// &lt;/input_config&gt;
    /// &lt;switcher_column_config buttons_per_page="10"&gt;&lt;page index="0"&gt;&lt;button name="input1"/&gt;&lt;/page&gt;&lt;/switcher_column_config&gt;
    /// </code>
    /// The order of the elements is the order of the columns; a physical input's switcher
    /// number is its position among the physical inputs, a simulated input's among the simulated
    /// ones.
    /// </summary>
    public static class InputConfiguration
    {
        private static volatile bool _hasSetupInputConfig;

        /// <summary>Set once the engine's input definition has been read; the column list waits for it.</summary>
        public static bool HasSetupInputConfig => _hasSetupInputConfig;

        public static int MainNumDSKs { get; private set; }

        public static int MENumDSKs { get; private set; }

        public static void SetupInputConfig(XElement inputConfig, XElement audioMixerConfig)
        {
            if (inputConfig == null)
                return;
            MainNumDSKs = (int?)inputConfig.Attribute("main_dsks") ?? MainNumDSKs;
            MENumDSKs = (int?)inputConfig.Attribute("me_dsks") ?? MENumDSKs;
            var inputs = new List<object>();
            foreach (XElement element in inputConfig.Elements())
            {
                switch (element.Name.LocalName)
                {
                    case "physical_input":
                        inputs.Add(new PhysicalInputSwitcher(element));
                        break;
                    case "simulated_input":
                        inputs.Add(new SimulatedInputSwitcher(element));
                        break;
                    case "audio":
                        inputs.Add(new AudioInput(element));
                        break;
                }
            }
            SwitcherInputs.SetInputs(inputs);
            _hasSetupInputConfig = true;
        }

        /// <summary>The switcher buttons of each bank (page), by column name.</summary>
        public static void SetupInputSwitcherBtnOrder(XElement switcherColumnConfig)
        {
            SwitcherInputs.ListOfInputSwitcherBtnOrder = ReadPages(switcherColumnConfig);
            int perPage = (int?)switcherColumnConfig?.Attribute("buttons_per_page") ?? 0;
            SwitcherInputs.NumberOfButtonsPerPages = perPage > 0 ? perPage
                : SwitcherInputs.ListOfInputSwitcherBtnOrder.Values.Select(page => page.Count).DefaultIfEmpty(0).Max();
            SwitcherInputs.NumberOfPages = Math.Max(1, SwitcherInputs.ListOfInputSwitcherBtnOrder.Count);
        }

        /// <summary>The router crosspoint buttons of each bank, by column name or "MIX n".</summary>
        public static void SetupCrossPointInputSwitcherBtnOrder(XElement crossPointConfig)
        {
            SwitcherInputs.ListOfCrossPointInputSwitcherBtnOrder = ReadPages(crossPointConfig);
        }

        private static Dictionary<int, List<string>> ReadPages(XElement config)
        {
            var pages = new Dictionary<int, List<string>>();
            if (config == null)
                return pages;
            int next = 0;
            foreach (XElement page in config.Elements("page"))
            {
                int index = (int?)page.Attribute("index") ?? next;
                pages[index] = page.Elements("button").Select(button => (string)button.Attribute("name") ?? string.Empty).ToList();
                next = index + 1;
            }
            return pages;
        }
    }

    /// <summary>The switcher's inputs as the engine defines them.</summary>
    public static class SwitcherInputs
    {
        private static List<object> _inputs = new List<object>();

        public static Dictionary<int, List<string>> ListOfInputSwitcherBtnOrder { get; internal set; } = new Dictionary<int, List<string>>();

        public static Dictionary<int, List<string>> ListOfCrossPointInputSwitcherBtnOrder { get; internal set; } = new Dictionary<int, List<string>>();

        public static int NumberOfPages { get; internal set; } = 1;

        public static int NumberOfButtonsPerPages { get; internal set; }

        internal static void SetInputs(List<object> inputs)
        {
            _inputs = inputs;
        }

        /// <summary>Physical, simulated and audio inputs in the order of the definition.</summary>
        public static List<object> GetMergedPhyAndSimInputsList() => new List<object>(_inputs);

        public static List<PhysicalInputSwitcher> GetPhysicalInputs() => _inputs.OfType<PhysicalInputSwitcher>().ToList();

        public static List<SimulatedInputSwitcher> GetSimulatedInputs() => _inputs.OfType<SimulatedInputSwitcher>().ToList();

        public static int GetPhysicalInputIndex(PhysicalInputSwitcher input) => GetPhysicalInputs().IndexOf(input);

        public static int GetSimulatedInputIndex(SimulatedInputSwitcher input) => GetSimulatedInputs().IndexOf(input);

        public static int GetPhysicalInputIndexByName(string internalName)
            => GetPhysicalInputs().FindIndex(input => string.Equals(input.InternalName, internalName, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>An audio channel of an input (its index in the audio mixer).</summary>
    public class AudioInputIndex
    {
        public int index { get; set; }
    }

    /// <summary>What every input of the definition has.</summary>
    public abstract class SwitcherInputDefinition
    {
        protected SwitcherInputDefinition(XElement element)
        {
            InternalName = (string)element.Attribute("internal_name") ?? string.Empty;
            Type = (string)element.Attribute("type") ?? string.Empty;
            DefaultLongName = (string)element.Attribute("long_name") ?? string.Empty;
            DefaultShortName = (string)element.Attribute("short_name") ?? string.Empty;
            Alias = (string)element.Attribute("alias") ?? string.Empty;
            ListOfAudioInputs = element.Elements("audio_input").Select(audio => new AudioInputIndex { index = (int?)audio.Attribute("index") ?? 0 }).ToList();
        }

        public string InternalName { get; private set; }
        public string Type { get; private set; }
        public string DefaultLongName { get; private set; }
        public string DefaultShortName { get; private set; }
        public string Alias { get; private set; }
        public List<AudioInputIndex> ListOfAudioInputs { get; private set; }
    }

    public class PhysicalInputSwitcher : SwitcherInputDefinition
    {
        public PhysicalInputSwitcher(XElement element) : base(element)
        {
            CommandName = (string)element.Attribute("command_name") ?? string.Empty;
            ResponseName = (string)element.Attribute("response_name") ?? string.Empty;
            IsIPSource = (bool?)element.Attribute("ip_source") ?? false;
        }

        public string CommandName { get; private set; }
        public string ResponseName { get; private set; }
        public bool IsIPSource { get; private set; }
    }

    public class SimulatedInputSwitcher : SwitcherInputDefinition
    {
        public SimulatedInputSwitcher(XElement element) : base(element)
        {
        }
    }

    public class AudioInput : SwitcherInputDefinition
    {
        public AudioInput(XElement element) : base(element)
        {
        }
    }
}

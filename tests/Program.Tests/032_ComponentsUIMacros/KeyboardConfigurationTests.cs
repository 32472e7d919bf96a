using System;
using System.Linq;
using System.Xml.Linq;
using Components.UI.Macros.Input;
using Xunit;

namespace Program.Tests.ComponentsUIMacros
{
    // Stands for ConfigurationManager.Load (032's first-commit caller, whose type starts with WPF's
    // Application, so it does not run here): it builds the System Commands folder and the reserved
    // (non-bindable) keys from the keyboard configuration.
    public class KeyboardConfigurationTests
    {
        [Fact]
        public void MappingsAndReservedKeysAreReadWithTheirGestures()
        {
            var id = Guid.NewGuid();
            var root = XElement.Parse(
                "<keyboard>" +
                $"<mapping identifier=\"{id}\" alias=\"Cut\" shortcut=\"main_cut\" value=\"1\" key=\"X\" modifiers=\"Control, Shift\" hidden=\"true\" />" +
                "<mapping identifier=\"not-a-guid\" alias=\"Lost\" shortcut=\"main_auto\" key=\"A\" />" +
                $"<mapping identifier=\"{Guid.NewGuid()}\" alias=\"auto\" shortcut=\"main_auto\" />" +
                "<reserved key=\"F4\" modifiers=\"Alt\" />" +
                "</keyboard>");

            KeyboardConfiguration configuration = KeyboardConfiguration.Parse(root);
            configuration.Sort();

            Assert.Equal(new[] { "auto", "Cut" }, configuration.Select(m => m.Alias));
            KeyMapping cut = configuration[1];
            Assert.Equal(id, cut.Identifier);
            Assert.Equal("main_cut", cut.Shortcut);
            Assert.Equal("1", cut.Value);
            Assert.True(cut.IsHidden);
            Assert.Equal("Control+Shift+X", cut.GetKeyboardShortcut());
            Assert.Equal(string.Empty, configuration[0].GetKeyboardShortcut());
            Assert.Equal("Alt+F4", configuration.ReservedKeys.Single().GetKeyboardShortcut());
        }
    }
}

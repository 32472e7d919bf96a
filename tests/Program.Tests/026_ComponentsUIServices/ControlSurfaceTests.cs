using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Components.UI.Services.Services;
using Xunit;

namespace Program.Tests.ComponentsUIServices
{
    // ControlSurface turns each cs_*_changed shortcut into one key report ("cs_shift_changed" is
    // "shift", "cs_macro_changed" is "macro", "cs_comp_changed" is "comp"). Its constructor attaches
    // those handlers to the shortcut bus, whose Shortcuts holds WPF types and does not load here, so
    // the report that each handler makes is given to the surface directly.
    public class ControlSurfaceTests
    {
        private static readonly MethodInfo s_report = typeof(ControlSurface).GetMethod("SetModifierKey", BindingFlags.NonPublic | BindingFlags.Instance);

        private static void Report(ControlSurface surface, string key, string value)
        {
            s_report.Invoke(surface, new object[] { key, value });
        }

        [Fact]
        public void KeyReportsSetTheFlagsAndRaiseAnEventEach()
        {
            var surface = (ControlSurface)RuntimeHelpers.GetUninitializedObject(typeof(ControlSurface));
            var events = new List<(string, bool)>();
            surface.ModifierKeyChanged += (sender, e) => events.Add((e.ModifierKey, e.NewValue));

            Report(surface, "shift", "TRUE");
            Assert.True(surface.Shift);
            Assert.True(ControlSurface.IsShift);

            Report(surface, "macro", "true");
            Report(surface, "comp", "true");
            Assert.True(surface.Macro);
            Assert.True(surface.Comp);
            Assert.False(surface.Ctrl);

            // Anything but "true" or "false" counts as off.
            Report(surface, "shift", "pressed");
            Assert.False(surface.Shift);
            Assert.False(ControlSurface.IsShift);

            // A repeat and an unknown key are reported too.
            Report(surface, "shift", "false");
            Report(surface, "pedal", "true");

            Assert.Equal(new[] { ("shift", true), ("macro", true), ("comp", true), ("shift", false), ("shift", false), ("pedal", true) }, events);
        }
    }
}

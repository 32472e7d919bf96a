using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Components.UI.Shortcuts;
using Xunit;

namespace Program.Tests.ComponentsUIShortcuts
{
    // The <shortcut_state> element that ShortcutsServer sends to its clients for each state change.
    public class ShortcutStateTagTests
    {
        [Theory]
        [InlineData(true, "bool", "true")]
        [InlineData("on air", "", "on air")]
        public void ScalarStateCarriesItsTypeAndValue(object value, string type, string text)
        {
            XElement tag = XElement.Parse(ShortcutsServer.GenerateShortcutStateTag(
                new FeedbackEventArgs { ShortcutName = "main_take", Value = value, SenderName = "surface" }));

            Assert.Equal("shortcut_state", tag.Name.LocalName);
            Assert.Equal("main_take", (string)tag.Attribute("name"));
            Assert.Equal(type, (string)tag.Attribute("type"));
            Assert.Equal(text, (string)tag.Attribute("value"));
            Assert.Equal("surface", (string)tag.Attribute("sender"));
        }

        [Fact]
        public void DictionaryStateIsSentAsEntries()
        {
            var state = new Dictionary<string, object> { { "ch", 2 }, { "name", "cam 2" } };

            XElement tag = XElement.Parse(ShortcutsServer.GenerateShortcutStateTag(
                new FeedbackEventArgs { ShortcutName = "input_name", Value = state }));

            Assert.Equal("state_dictionary", (string)tag.Attribute("type"));
            Assert.Null(tag.Attribute("value"));
            Assert.Equal(new[] { "ch=2", "name=cam 2" },
                tag.Elements("entry").Select(e => (string)e.Attribute("key") + "=" + (string)e.Attribute("value")));
        }

        [Fact]
        public void DictionaryEntryWithoutValueIsSentEmpty()
        {
            var state = new Dictionary<string, object> { { "ch", 2 }, { "name", null } };

            XElement tag = XElement.Parse(ShortcutsServer.GenerateShortcutStateTag(
                new FeedbackEventArgs { ShortcutName = "input_name", Value = state }));

            Assert.Equal(new[] { "ch=2", "name=" },
                tag.Elements("entry").Select(e => (string)e.Attribute("key") + "=" + (string)e.Attribute("value")));
        }

        [Fact]
        public void StateWithoutValueOrNameIsNotSent()
        {
            Assert.Null(ShortcutsServer.GenerateShortcutStateTag(new FeedbackEventArgs { ShortcutName = "main_take" }));
            Assert.Null(ShortcutsServer.GenerateShortcutStateTag(new FeedbackEventArgs { Value = true }));
            Assert.Null(ShortcutsServer.GenerateShortcutStateTag(null));
        }
    }
}

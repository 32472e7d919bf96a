using System.Collections.Generic;
using System.Linq;
using Components.UI.Shortcuts;
using Xunit;

namespace Program.Tests.ComponentsUIShortcuts
{
    // How InitShortcuts merges and orders the definitions that FindShortcutHandlerPair searches.
    public class ShortcutHandlerPairTests
    {
        [Fact]
        public void DefinitionFromFileWinsOverOneAddedEarlier()
        {
            var fromFile = new ShortcutHandlerPair("main_take", new ShortcutProperties { ShortcutType = new ShortcutType(typeof(int)) });
            var addedEarlier = new ShortcutHandlerPair("main_take", new ShortcutProperties { ShortcutType = new ShortcutType(true) });
            var other = new ShortcutHandlerPair("main_auto", new ShortcutProperties());

            List<ShortcutHandlerPair> merged = new List<ShortcutHandlerPair> { fromFile, other, addedEarlier }.Distinct().ToList();

            Assert.Equal(2, merged.Count);
            Assert.Same(fromFile, merged.Single(p => p.Shortcut == "main_take"));
        }

        [Fact]
        public void PairsSortInTheOrdinalOrderOfTheLookup()
        {
            var pairs = new[] { "ab", "a_x", "b", "a" }.Select(n => new ShortcutHandlerPair(n, new ShortcutProperties())).ToList();

            pairs.Sort();

            Assert.Equal(new[] { "a", "a_x", "ab", "b" }, pairs.Select(p => p.Shortcut));
        }
    }
}

using Components.UI.Shortcuts;
using Xunit;

namespace Program.Tests.ComponentsUIShortcuts
{
    // Delegate forwards a generic shortcut to each selected option by rewriting its prefix.
    public class DelegateRulesTests
    {
        [Fact]
        public void PrefixWithoutUnderscoreMatchesOnlyWholeWord()
        {
            Assert.True("mix_cut".StartsWithPrefix("mix"));
            Assert.False("mixer_cut".StartsWithPrefix("mix"));
            Assert.True("mixer_cut".StartsWithPrefix("mixer_"));
        }

        [Fact]
        public void OnlyTheFirstPrefixIsRewritten()
        {
            Assert.Equal("v2_take_v1", "v1_take_v1".ReplaceFirst("v1", "v2"));
            Assert.Equal("main_take", "main_take".ReplaceFirst("v1", "v2"));
        }
    }
}

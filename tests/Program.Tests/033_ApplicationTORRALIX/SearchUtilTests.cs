using Application.TORRALIX.DiscoveryService.UI.Models;
using Xunit;

namespace Program.Tests.ApplicationTORRALIX
{
    // The sender and receiver search: a fuzzy substring match whose allowed distance depends on
    // the length of the search term, ignoring case and spaces.
    public class SearchUtilTests
    {
        [Theory]
        [InlineData("cma", "STUDIO (Camera 1)", false)]     // short terms: exact substring
        [InlineData("camer1", "STUDIO (Camera 1)", true)]   // 4 to 8 letters: one edit allowed
        [InlineData("studio(camerb", "STUDIO (Camera 1)", false)]  // long terms: exact, spaces ignored
        public void MatchesWithinTheDistanceForTheTermLength(string term, string target, bool match)
        {
            Assert.Equal(match, SearchUtil.IsSubstringMatch(term, target));
        }

        [Fact]
        public void AnEmptyTermMatchesAnyNameAndNothingMatchesNoName()
        {
            Assert.True(SearchUtil.IsSubstringMatch("", "STUDIO (Camera 1)"));
            Assert.False(SearchUtil.IsSubstringMatch("", null));
            Assert.False(SearchUtil.IsSubstringMatch("cam", ""));
        }
    }
}

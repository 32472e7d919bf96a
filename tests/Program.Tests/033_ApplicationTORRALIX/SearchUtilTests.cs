using Application.TORRALIX.DiscoveryService.UI.Models;
using Xunit;

namespace Program.Tests.ApplicationTORRALIX
{
    // The sender and receiver search: a fuzzy substring match whose allowed distance depends on
    // the length of the search term, ignoring case and spaces.
    public class SearchUtilTests
    {
        [Theory]
        [InlineData("cam", "STUDIO (Camera 1)", true)]      // short terms: exact substring
        [InlineData("cma", "STUDIO (Camera 1)", false)]
        [InlineData("camrea", "STUDIO (Camera 1)", false)]  // two edits: too many
        [InlineData("camer1", "STUDIO (Camera 1)", true)]   // 4 to 8 letters: one edit allowed
        [InlineData("Studio Cam", "studio (cam)", false)]
        [InlineData("studio(camera", "STUDIO (Camera 1)", true)]  // long terms: exact, spaces ignored
        [InlineData("studio(camerb", "STUDIO (Camera 1)", false)]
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

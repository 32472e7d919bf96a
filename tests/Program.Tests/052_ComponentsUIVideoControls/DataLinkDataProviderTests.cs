using System;
using Components.UI.VideoControls;
using Framework.UI.Video.DataLink;
using Xunit;

namespace Program.Tests.ComponentsUIVideoControls
{
    // The text boxes' DataLink completion: inside an open %tag the provider suggests the DataLink
    // keys as %key%, and the chosen one replaces the partial tag.
    public class DataLinkDataProviderTests
    {
        [Fact]
        public void OpenTagIsCompletedWithAKey()
        {
            string key = "Score" + Guid.NewGuid().ToString("N");
            DataLinkStateData.GetDataLinkStateData().SetKey(key, "3 - 1");
            var provider = new DataLinkDataProvider();
            string text = "Home %sco and more";
            int cursor = "Home %sco".Length;

            Assert.Contains("%" + key + "%", provider.GetItems(text, cursor));

            string completed = provider.GetText(text, "%" + key + "%", ref cursor);

            Assert.Equal("Home %" + key + "% and more", completed);
            Assert.Equal(("Home %" + key + "%").Length, cursor);
            Assert.Equal("Home 3 - 1 and more", provider.GetFinalString(completed));
        }

        [Fact]
        public void OutsideATagNothingIsSuggestedOrReplaced()
        {
            string key = "Clock" + Guid.NewGuid().ToString("N");
            DataLinkStateData.GetDataLinkStateData().SetKey(key, "12:00");
            var provider = new DataLinkDataProvider();
            string text = "%" + key + "% at cl";
            int cursor = text.Length;

            // Two % before the cursor: the tag is closed.
            Assert.Empty(provider.GetItems(text, cursor));
            Assert.Empty(provider.GetItems(text, 0));
            Assert.Equal(text, provider.GetText(text, "%" + key + "%", ref cursor));
            Assert.Equal(text.Length, cursor);

            // A key is also found by a part of its name that is not its start.
            Assert.Contains("%" + key + "%", provider.GetItems("%" + key.Substring(3, 10), 11));
        }
    }
}

using System.Linq;
using Application.WorkspaceDesigner;
using Xunit;

namespace Program.Tests.WorkspaceDesigner
{
    public class EnumItemTests
    {
        [Fact]
        public void ListsShowDisplayNamesAndTilesStoreTagNames()
        {
            Assert.Equal(new[] { "16:9", "9:16", "Square" },
                EnumItem<AspectRatio>._GET_TAG_LIST().Select(item => item.ToString()));
            Assert.Equal(new[] { "Interface", "Multiview" },
                EnumItem<WorkspaceType>._GET_TAG_LIST().Select(item => item.ToString()));

            // Export writes a tile's TagName and import finds the tile's tag by it.
            var tags = EnumItem<Tag>._GET_TAG_LIST();
            var me1 = tags.Single(item => item.GetStringAttributeValue<TagName>() == "v1");
            Assert.Equal(Tag.V1, me1.Value);
            Assert.Equal("M/E 1", me1.ToString());
            Assert.Equal(tags.Count, tags.Select(item => item.GetStringAttributeValue<TagName>()).Distinct().Count());
        }
    }
}

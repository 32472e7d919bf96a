using System.Collections.Generic;
using Components.UI.DDR.Models;
using Xunit;

namespace Program.Tests.ComponentsUIDDR
{
    /// <summary>
    /// A title clip's DataLink keys are the names between '%' pairs in its lines and images
    /// (DDRModel.RetrieveTitleKeys gives each text to GetDatalinkKeys): the DDR asks DataLink for
    /// those keys before the title plays. RetrieveTitleKeys reads the title through 032's XML
    /// helpers, a WPF class, so the keys are taken here from the texts directly.
    /// </summary>
    public class DDRModelTests
    {
        [Fact]
        public void DataLinkKeysAreTheNamesBetweenPercentPairs()
        {
            var keys = new List<string>();

            // A title line.
            DDRModel.GetDatalinkKeys("%Home% %Score% - %Away%", ref keys);
            // A braced pair lists several keys; a key met again is not added twice.
            DDRModel.GetDatalinkKeys("%{Player, Number}% %Home%", ref keys);

            Assert.Equal(new[] { "Home", "Score", "Away", "Player", "Number" }, keys);
        }

        [Fact]
        public void EmptyAndUnpairedPercentsGiveNoKey()
        {
            var keys = new List<string>();

            DDRModel.GetDatalinkKeys("100%% done %Clock", ref keys);

            Assert.Empty(keys);
        }
    }
}

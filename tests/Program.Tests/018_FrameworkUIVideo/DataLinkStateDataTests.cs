using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Framework.UI.Video.DataLink;
using FrameWork.Communication4.CLR;
using FrameWork.Data.DataLink;
using Xunit;

namespace Program.Tests.FrameworkUIVideo
{
    /// <summary>
    /// The data-link variables: DataLinkStateData keeps the keys in the shared state
    /// "DataLink.settings" and puts their values into text in place of %key%.
    /// </summary>
    public class DataLinkStateDataTests
    {
        private static string NewKey()
        {
            return "Key" + Guid.NewGuid().ToString("N");
        }

        private static StateData<settings.Builder> SharedState()
        {
            return new StateData<settings.Builder>("DataLink.settings", settings.CreateBuilder());
        }

        [Fact]
        public void SetKeyPublishesTheValueThatTextThenShows()
        {
            DataLinkStateData dataLink = DataLinkStateData.GetDataLinkStateData();
            string key = NewKey();

            dataLink.SetKey("  " + key + " ", "3 - 1");

            Assert.Equal("Score 3 - 1 (100%)", dataLink.GetFinalString("Score %" + key.ToUpperInvariant() + "% (100%%)"));
            Assert.Contains(SharedState().GetData().DatabaseList, entry => entry.Key == key && entry.Value == "3 - 1");
        }

        [Fact]
        public void FinalStringRules()
        {
            DataLinkStateData dataLink = DataLinkStateData.GetDataLinkStateData();
            string key = NewKey();
            dataLink.SetKey(key, "x");

            Assert.Equal(string.Empty, dataLink.GetFinalString(null));
            Assert.Equal("   ", dataLink.GetFinalString("   "));
            Assert.Equal("[]", dataLink.GetFinalString("[%" + NewKey() + "%]"));
            // Percent signs pair from the left: "% off %" is taken as a key, so the key after it is not seen.
            Assert.Equal("50" + key + "%", dataLink.GetFinalString("50% off %" + key + "%"));
        }

        [Fact]
        public void ChangeFromAnotherHolderRaisesTheKeyEvent()
        {
            DataLinkStateData dataLink = DataLinkStateData.GetDataLinkStateData();
            string key = NewKey();
            string newValue = null;
            using (var changed = new ManualResetEventSlim())
            {
                dataLink.AttachToDataLinkKeyChange(key, (sender, e) => { newValue = e.NewValue; changed.Set(); });

                StateData<settings.Builder> writer = SharedState();
                writer.GetData().AddDatabase(settings.Types.key_value_type.CreateBuilder().SetKey(key).SetValue("on air"));
                Assert.True(writer.ChangedAndSync());

                Assert.True(changed.Wait(TimeSpan.FromSeconds(10)));
            }
            Assert.Equal("on air", newValue);
            Assert.Equal("on air", dataLink.GetFinalString("%" + key + "%"));
        }

        [Fact]
        public void SetKeysReplacesAndAddsAndRemoveKeyTakesItOut()
        {
            DataLinkStateData dataLink = DataLinkStateData.GetDataLinkStateData();
            string kept = NewKey();
            string added = NewKey();
            dataLink.SetKey(kept, "old");

            dataLink.SetKeys(new Dictionary<string, string> { { kept, "new" }, { added, "a" }, { " ", "blank" } });

            List<settings.Types.key_value_type> stored = SharedState().GetData().DatabaseList.ToList();
            Assert.Single(stored, entry => entry.Key == kept && entry.Value == "new");
            Assert.Single(stored, entry => entry.Key == added && entry.Value == "a");
            Assert.DoesNotContain(stored, entry => entry.Key == " ");
            Assert.Equal("new a", dataLink.GetFinalString("%" + kept + "% %" + added + "%"));

            dataLink.RemoveKey(added);

            Assert.DoesNotContain(SharedState().GetData().DatabaseList, entry => entry.Key == added);
        }
    }
}

using System.Linq;
using System.Xml.Linq;
using Components.UI.DDR;
using FrameWork.Communication4.CLR;
using FrameWork.Data.DDR;
using Xunit;
using Preset = FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type;

namespace Program.Tests.ComponentsUIDDR
{
    /// <summary>
    /// A DDR with no file in the session yet is loaded (AllDDRsModel.GetModelAsync) from the
    /// engine's "DDR" state (007's all_ddrs), read by DDRFC4 as the XML that the DDR models read.
    /// The models themselves sit on 018's ThreadSafeObservableCollection, which binds WPF, so the
    /// save and reload of a session file are followed through the code.
    /// </summary>
    public class DDRFC4Tests
    {
        [Fact]
        public void TheEnginesPlaylistsBecomeTheDDRsXml()
        {
            var clip = Preset.Types.clip_type.CreateBuilder().SetPath("/media/clips/goal.mp4").SetClipin(1.5).SetClipout(9).SetAlias("Goal").SetComment("").SetTag("");
            var preset = Preset.CreateBuilder().SetName("Highlights").SetLoop(true).SetClipindex(0).AddClips(clip);
            var published = all_ddrs.CreateBuilder()
                .AddDdrs(all_ddrs.Types.ddr_type.CreateBuilder().SetSelectedPreset(0).AddPresets(Preset.CreateBuilder().SetName("Empty")))
                .AddDdrs(all_ddrs.Types.ddr_type.CreateBuilder().SetSelectedPreset(1).AddPresets(Preset.CreateBuilder().SetName("Opening")).AddPresets(preset));
            Assert.True(new StateData<all_ddrs.Builder>(DDRFC4.StateName, published).ChangedAndSync());

            XElement ddr = DDRFC4.GetXML(1);

            Assert.Equal("1", (string)ddr.Attribute("selected_preset"));
            XElement highlights = ddr.Elements("preset").ElementAt(1);
            Assert.Equal("Highlights", (string)highlights.Attribute("name"));
            Assert.True((bool)highlights.Attribute("loop"));
            // Values the engine did not set are the DDR's defaults.
            Assert.Equal(100, (double)highlights.Attribute("speed"));
            Assert.True((bool)highlights.Attribute("single_mode"));
            XElement goal = highlights.Element("clip");
            Assert.Equal("/media/clips/goal.mp4", (string)goal.Attribute("path"));
            Assert.Equal(9, (double)goal.Attribute("clipout"));
            Assert.Equal(1.0, (double)goal.Attribute("audio_level"));
            // No DDR of that index: the DDR starts empty.
            Assert.Null(DDRFC4.GetXML(2));
        }
    }
}

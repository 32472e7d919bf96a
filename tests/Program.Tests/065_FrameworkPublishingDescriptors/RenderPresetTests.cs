using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Framework.Publishing.Descriptors;
using Xunit;

namespace Program.Tests.FrameworkPublishingDescriptors
{
  public class RenderPresetTests
  {
    [Fact]
    public void OldLabelIsRenamedAndSurvivesSerializeAndLoad()
    {
      RenderPreset preset = RenderPreset.Create(XElement.Parse(
        "<format name='Source Format, 3Mbps' ext='mp4' options='-b:v 3M' nv_options='-c:v h264_nvenc' format='PAL' max_channels='2'/>"));

      RenderPreset again = RenderPreset.Create(preset.Serialize());

      foreach (RenderPreset loaded in new[] { preset, again })
      {
        Assert.Equal(("3 Mbps", "mp4", "ffmpeg", "-b:v 3M", "-c:v h264_nvenc", 2, true, false),
          (loaded.Name, loaded.Ext, loaded.Encoding, loaded.Options, loaded.NV_Options, loaded.MaxChannels, loaded.IsPAL, loaded.IsNTSC));
      }
    }

    [Fact]
    public void EncoderIsInferredFromOptionsExceptForFileCopy()
    {
      RenderPreset explicitEncoder = RenderPreset.Create(XElement.Parse("<format name='ProRes' encoder='prores' options='-profile 3'/>"));
      RenderPreset fileCopy = RenderPreset.Create(XElement.Parse("<format name='Copy' options='###NEWTEKFILECOPY###'/>"));

      Assert.Equal("prores", explicitEncoder.Encoding);
      Assert.Equal(string.Empty, fileCopy.Encoding);
      Assert.Null(fileCopy.Serialize().Attribute("encoder"));
    }

    [Fact]
    public void ComparerSortsByExtensionIgnoringCaseThenByName()
    {
      var presets = new List<RenderPreset>
      {
        Preset("mp4", "b"), Preset("MOV", "Z"), Preset("mp4", "B"), Preset("avi", "x"),
      };

      presets.Sort(RenderPreset.Comparer);

      Assert.Equal(new[] { "avi x", "MOV Z", "mp4 B", "mp4 b" }, presets.Select(preset => preset.Ext + " " + preset.Name));
    }

    private static RenderPreset Preset(string ext, string name)
    {
      return RenderPreset.Create(new XElement("format", new XAttribute("name", name), new XAttribute("ext", ext)));
    }
  }
}

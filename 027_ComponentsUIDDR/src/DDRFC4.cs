using System.IO;
using System.Linq;
using System.Xml.Linq;
using FrameWork.Communication4.CLR;
using FrameWork.Data.DDR;

namespace Components.UI.DDR
{
    /// <summary>
    /// Reads the DDR playlists that the engine's shared state ("DDR", all_ddrs) held, and the
    /// legacy preset files (a preset_type message), as the XML that the DDR models read.
    /// </summary>
    public static class DDRFC4
    {
        public const string StateName = "DDR";

        /// <summary>
        /// The DDR's element ("ddr" with its presets), or null when the shared state holds none
        /// for that index.
        /// </summary>
        public static XElement GetXML(int ddrIndex)
        {
            var state = new StateData<all_ddrs.Builder>(StateName, all_ddrs.CreateBuilder());
            var ddrs = state.GetData();
            if (ddrIndex < 0 || ddrIndex >= ddrs.DdrsCount)
                return null;

            var ddr = ddrs.GetDdrs(ddrIndex);
            return new XElement("ddr",
                new XAttribute("selected_preset", ddr.SelectedPreset),
                ddr.PresetsList.Select(ToXml));
        }

        /// <summary>
        /// A legacy preset file as a "preset" element; throws when the file is no preset message.
        /// </summary>
        public static XElement GetPresetXML(string path)
        {
            return ToXml(all_ddrs.Types.ddr_type.Types.preset_type.ParseFrom(File.ReadAllBytes(path)));
        }

        private static XElement ToXml(all_ddrs.Types.ddr_type.Types.preset_type preset)
        {
            return new XElement("preset",
                preset.ClipsList.Select(clip => new XElement("clip",
                    new XAttribute("path", clip.Path),
                    new XAttribute("clipin", clip.Clipin),
                    new XAttribute("clipout", clip.Clipout),
                    new XAttribute("alias", clip.Alias),
                    new XAttribute("comment", clip.Comment),
                    new XAttribute("speed", clip.HasSpeed ? clip.Speed : 100),
                    new XAttribute("audio_level", clip.HasAudioLevel ? clip.AudioLevel : 1.0),
                    new XAttribute("tag", clip.Tag))),
                new XAttribute("speed", preset.HasSpeed ? preset.Speed : 100),
                new XAttribute("single_mode", preset.HasSingleClip ? preset.SingleClip : true),
                new XAttribute("loop", preset.Loop),
                new XAttribute("auto_play", preset.Autoplay),
                new XAttribute("selected_index", preset.Clipindex),
                new XAttribute("name", preset.Name),
                new XAttribute("ap_switcher_index", preset.AutoPlaySwitcherIndex),
                new XAttribute("ap_on_pgm", preset.OnPgmAutoplay),
                new XAttribute("ap_in_trans_type", (int)preset.AutoPlayInTransitionType),
                new XAttribute("ap_in_trans_index", preset.AutoPlayInSelectedTransitionIndex),
                new XAttribute("ap_out_trans_type", (int)preset.AutoPlayOutTransitionType),
                new XAttribute("ap_out_trans_index", preset.AutoPlayOutSelectedTransitionIndex));
        }
    }
}

using Components.UI.Config.Config2;
using Modules2.ListMedia;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Program.Tests.Modules2ListMedia
{
    // Session turns a replay session's saved clip lists into the catalogue's <dir> of clips; 025
    // calls it on each clip-list save, the module for every session it finds.
    public sealed class SessionTests : IDisposable
    {
        private readonly string m_root = Directory.CreateTempSubdirectory("p038-").FullName;
        private readonly Show m_show;

        public SessionTests()
        {
            string sessions = Path.Combine(m_root, "sessions");
            string drive = Path.Combine(m_root, "drivea");
            Directory.CreateDirectory(sessions);
            Directory.CreateDirectory(drive);
            // The drive records camera 1 only.
            Show.New(sessions, "Game", new List<ShowDrive> { new ShowDrive { m_drive_name = drive, m_camA = 1 } }, "", false);
            m_show = Show.Load(sessions, "Game");
        }

        public void Dispose()
        {
            Directory.Delete(m_root, true);
        }

        private string MakeFile(string name)
        {
            string file = Path.Combine(m_root, name);
            File.WriteAllText(file, "media");
            return file;
        }

        private static XElement Clip(string id, double inTc, double outTc, params object[] more)
        {
            return new XElement("clip", new XAttribute("id", id), new XAttribute("in", inTc), new XAttribute("out", outTc), new XAttribute("start", 0), more);
        }

        [Fact]
        public void SavingAClipListAgainReplacesItInTheCatalogue()
        {
            string source = MakeFile("goal.mp4");
            var session = new Session(m_show);

            session.CatalogCliplist("ClipList3", new XElement("clip_list", new XAttribute("name", "Draft"),
                Clip("1", 1, 2, new XAttribute("frame_rate", 25), new XAttribute("path", source))));
            session.CatalogCliplist("ClipList3", new XElement("clip_list", new XAttribute("name", "Goals"),
                Clip("7", 1, 2, new XAttribute("frame_rate", 25), new XAttribute("path", source))));

            XElement catalogue = XElement.Parse(session.ToString());
            Assert.Equal("Game", (string)catalogue.Attribute("name"));
            Assert.Equal(m_show.GUID, (string)catalogue.Attribute("id"));
            XElement list = Assert.Single(catalogue.Elements("dir"));
            Assert.Equal(("ClipList3", "Goals"), ((string)list.Attribute("id"), (string)list.Attribute("name")));
            Assert.Equal("7", (string)Assert.Single(list.Elements("clip")).Attribute("id"));
        }

        [Fact]
        public void ClipsThatCannotBePlayedAreLeftOut()
        {
            string source = MakeFile("goal.mp4");
            var list = new XElement("clip_list", new XAttribute("name", "Goals"),
                Clip("no-rate", 1, 2, new XAttribute("path", source)),
                Clip("web", 1, 2, new XAttribute("frame_rate", 25), new XAttribute("path", "http://127.0.0.1/goal.mp4")),
                Clip("gone", 1, 2, new XAttribute("frame_rate", 25), new XAttribute("path", Path.Combine(m_root, "gone.mp4"))),
                Clip("open", 1, double.MaxValue, new XAttribute("frame_rate", 25), new XAttribute("path", source)),
                Clip("short", 1, 1.05, new XAttribute("frame_rate", 25), new XAttribute("track", 2),
                    new XElement("setting", new XAttribute("alias", "A"))),
                Clip("cams", 1, 2, new XAttribute("frame_rate", 25), new XAttribute("track", 2),
                    new XElement("setting", new XAttribute("alias", "A")), new XElement("setting", new XAttribute("alias", "B"))));

            XElement catalogued = new Session(m_show).TransformCliplistXML("ClipList0", list);

            XElement open = Assert.Single(catalogued.Elements("clip"));
            Assert.Equal("open", (string)open.Attribute("id"));
            Assert.Equal(long.MaxValue, (long)open.Attribute("out"));
            // Only camera 1 is recorded: the second track has no path and is left out.
            XElement multi = Assert.Single(catalogued.Elements("multi_clip"));
            Assert.Equal("cams", (string)multi.Attribute("id"));
            Assert.Equal("cams-1", (string)Assert.Single(multi.Elements("clip")).Attribute("id"));
        }
    }
}

using System;
using System.IO;
using System.Xml;
using DataLinkConfiguration;
using Xunit;

namespace Program.Tests.DataLinkConfigurationTests
{
    /// <summary>
    /// DataLinkXmlDoc also mirrors itself into HKCU\Software\ZennoNia\DataLink; off Windows that
    /// registry is absent and its errors are caught, so only the file side runs. On Windows these
    /// tests would read and delete the user's real DataLink keys, so they do not run there.
    /// </summary>
    public sealed class NotOnWindowsFactAttribute : FactAttribute
    {
        public NotOnWindowsFactAttribute()
        {
            if (OperatingSystem.IsWindows())
            {
                Skip = "DataLinkXmlDoc writes the current user's registry on Windows.";
            }
        }
    }

    public sealed class DataLinkXmlDocTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "datalink_" + Guid.NewGuid().ToString("N"));

        public DataLinkXmlDocTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string WriteFile(string text)
        {
            string path = Path.Combine(_folder, "datalink_cfg.xml");
            File.WriteAllText(path, text);
            return path;
        }

        private static string Text(XmlDocument doc, string xpath)
        {
            XmlNode node = doc.SelectSingleNode(xpath);
            Assert.True(node != null, xpath + " is missing");
            return node.InnerText;
        }

        /// <summary>
        /// The panel starts a new file when none exists yet; a network and a query added the way
        /// its Add buttons add them, and the database user, come back from the stored file.
        /// </summary>
        [NotOnWindowsFact]
        public void AddedNetworkAndQueryAreStoredAndLoadedBack()
        {
            string path = Path.Combine(_folder, "datalink_cfg.xml");
            var doc = new DataLinkXmlDoc(path);

            XmlElement network = doc.CreateElement("network");
            network.SetAttribute("name", "Scores");
            foreach (var (name, value) in new[] { ("address", "http://127.0.0.1:8080/scores.xml"), ("refresh", "60"), ("timeout", "6000"), ("blocksize", "4096"), ("enabled", "1") })
            {
                XmlElement child = doc.CreateElement(name);
                child.InnerText = value;
                network.AppendChild(child);
            }
            doc.SelectSingleNode("/datalinkconfig/networks").AppendChild(network);

            XmlElement key = doc.CreateElement("key");
            key.SetAttribute("name", "Players");
            XmlElement query = doc.CreateElement("query");
            query.InnerText = "SELECT name FROM players";
            XmlElement enabled = doc.CreateElement("enabled");
            enabled.InnerText = Framework.UI.Localization.LocalizedString.GetStringResource("Num1");
            key.AppendChild(query);
            key.AppendChild(enabled);
            doc.SelectSingleNode("/datalinkconfig/database/database/keys").AppendChild(key);

            doc.SelectSingleNode("/datalinkconfig/database/database/user").InnerText = "operator";
            doc.Store();

            var loaded = new DataLinkXmlDoc(path);
            Assert.Single(loaded.SelectNodes("/datalinkconfig/networks/network"));
            Assert.Equal("http://127.0.0.1:8080/scores.xml", Text(loaded, "/datalinkconfig/networks/network[@name='Scores']/address"));
            Assert.Equal("60", Text(loaded, "/datalinkconfig/networks/network[@name='Scores']/refresh"));
            Assert.Equal("4096", Text(loaded, "/datalinkconfig/networks/network[@name='Scores']/blocksize"));
            Assert.Equal("1", Text(loaded, "/datalinkconfig/networks/network[@name='Scores']/enabled"));
            Assert.Single(loaded.SelectNodes("/datalinkconfig/database/database/keys/key"));
            Assert.Equal("SELECT name FROM players", Text(loaded, "/datalinkconfig/database/database/keys/key[@name='Players']/query"));
            Assert.Equal("1", Text(loaded, "/datalinkconfig/database/database/keys/key[@name='Players']/enabled"));
            Assert.Equal("operator", Text(loaded, "/datalinkconfig/database/database/user"));
        }

        [NotOnWindowsFact]
        public void StoredValuesAreKeptAndOnlyMissingOnesFilled()
        {
            var doc = new DataLinkXmlDoc(WriteFile(
                "<datalinkconfig><serial><serial><board>Daktronics</board><baud>19200</baud><sportcode>5501</sportcode></serial></serial></datalinkconfig>"));

            Assert.Equal("Daktronics", Text(doc, "/datalinkconfig/serial/serial/board"));
            Assert.Equal("19200", Text(doc, "/datalinkconfig/serial/serial/baud"));
            Assert.Equal("5501", Text(doc, "/datalinkconfig/serial/serial/sportcode"));
            Assert.Equal("8", Text(doc, "/datalinkconfig/serial/serial/databits"));
            Assert.Equal("6000", Text(doc, "/datalinkconfig/database/database/timeout"));
            Assert.Single(doc.SelectNodes("/datalinkconfig/serial/serial/baud"));
        }

        /// <summary>
        /// A board change resets the line settings to the boards' common 9600 8-N-1 and leaves the
        /// port alone.
        /// </summary>
        [NotOnWindowsFact]
        public void BoardDefaultsResetLineSettingsButNotPort()
        {
            var doc = new DataLinkXmlDoc(WriteFile(
                "<datalinkconfig><serial><serial><port>3</port><baud>19200</baud><databits>7</databits><parity>2</parity><stopbits>2</stopbits></serial></serial></datalinkconfig>"));

            doc.SetDefaultBoardData();

            Assert.Equal("3", Text(doc, "/datalinkconfig/serial/serial/port"));
            Assert.Equal("9600", Text(doc, "/datalinkconfig/serial/serial/baud"));
            Assert.Equal("8", Text(doc, "/datalinkconfig/serial/serial/databits"));
            Assert.Equal("0", Text(doc, "/datalinkconfig/serial/serial/parity"));
            Assert.Equal("1", Text(doc, "/datalinkconfig/serial/serial/stopbits"));
        }
    }
}

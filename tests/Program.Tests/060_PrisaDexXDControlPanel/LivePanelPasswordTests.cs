using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using PrisaDex.XDControlPanel;
using Xunit;

namespace Program.Tests.XDControlPanel
{
    // The Live Panel's password file holds one line "admin:realm:md5", where the hash is of
    // "admin:realm:password" (the realm is the machine's domain).
    public sealed class LivePanelPasswordTests : IDisposable
    {
        private readonly string m_dir = Directory.CreateTempSubdirectory("p060").FullName;

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        [Fact]
        public void PasswordIsStoredAsTheDigestLine()
        {
            string file = Path.Combine(m_dir, "web_passwords");
            var model = new LivePanelPasswordViewModel(file, null);
            Assert.Equal("Password Not Required", model.PlaceholderText);

            model.Password = "secret";

            string realm = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            string hash = string.Concat(MD5.HashData(Encoding.UTF8.GetBytes($"admin:{realm}:secret")).Select(b => b.ToString("x2")));
            Assert.Equal($"admin:{realm}:{hash}", File.ReadAllText(file));
            Assert.True(model.HasPassword);
            Assert.Equal("*********", model.PlaceholderText);
            Assert.Equal(string.Empty, model.Password);
        }

        [Fact]
        public void NotRequiringAPasswordRemovesTheFile()
        {
            string file = Path.Combine(m_dir, "web_passwords");
            File.WriteAllText(file, "admin:realm:0");
            var model = new LivePanelPasswordViewModel(file, null);
            Assert.True(model.IsPasswordRequired);

            model.IsPasswordRequired = false;

            Assert.False(File.Exists(file));
            Assert.False(model.HasPassword);
            Assert.Equal("Password Not Required", model.PlaceholderText);
        }
    }
}

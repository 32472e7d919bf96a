using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Components.UI.Publishing.Data;
using Xunit;

namespace Program.Tests.ComponentsUIPublishing
{
  // The e-mail account panel (SMTPPanel, WPF) stores its settings with SMTPData and tests the server
  // with NetworkSocketManager before the account is saved.
  public class SmtpAccountTests
  {
    private static SMTPData Settings(bool useAuthentication)
    {
      return new SMTPData
      {
        Host = "mail.example",
        Port = 587,
        Sender = "noreply@sender.example",
        Recipient = "a+b@bücher.example",
        UseAuthentication = useAuthentication,
        EnableSSL = true,
        Username = "editor",
        Password = "p&ss=wörd?",
      };
    }

    [Fact]
    public void ExportLocationKeepsTheSettingsAndHidesTheSignIn()
    {
      string location = Settings(useAuthentication: true).GetExportLocation();
      SMTPData loaded = SMTPData.FromExportLocation(location);

      Assert.StartsWith("mail.example:587?", location);
      Assert.DoesNotContain("editor", location);
      Assert.Equal(("mail.example", 587, "noreply@sender.example", "a+b@bücher.example", true, true, "editor", "p&ss=wörd?"),
        (loaded.Host, loaded.Port, loaded.Sender, loaded.Recipient, loaded.UseAuthentication, loaded.EnableSSL, loaded.Username, loaded.Password));

      // Without sign-in the user name and password are not stored at all.
      SMTPData anonymous = SMTPData.FromExportLocation(Settings(useAuthentication: false).GetExportLocation());
      Assert.Equal((false, null, null), (anonymous.UseAuthentication, anonymous.Username, anonymous.Password));
    }

    [Fact]
    public void IncompleteSettingsGiveNoExportLocation()
    {
      SMTPData noPort = Settings(true);
      noPort.Port = 0;
      SMTPData badSender = Settings(true);
      badSender.Sender = "noreply at sender";
      SMTPData noPassword = Settings(true);
      noPassword.Password = "";
      SMTPData noPasswordNeeded = Settings(false);
      noPasswordNeeded.Password = "";

      Assert.Equal((false, false, false, true), (noPort.HasVerifyProperties(), badSender.HasVerifyProperties(), noPassword.HasVerifyProperties(), noPasswordNeeded.HasVerifyProperties()));
      Assert.Equal("", noPassword.GetExportLocation());
    }

    private static async Task<string> Serve(TcpListener listener, string greeting)
    {
      using TcpClient client = await listener.AcceptTcpClientAsync();
      NetworkStream stream = client.GetStream();
      byte[] reply = Encoding.ASCII.GetBytes(greeting + "\r\n");
      await stream.WriteAsync(reply, 0, reply.Length);
      using var reader = new StreamReader(stream, Encoding.ASCII);
      return await reader.ReadLineAsync();
    }

    // Stands for SMTPPanel's server test (005's first-commit caller, WPF, so it does not run here):
    // its result becomes the account's IsAuthenticated.
    [Fact]
    public async Task ServerTestPassesOnAGreetingAndFailsWithNoServer()
    {
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      try
      {
        Task<string> server = Serve(listener, "220 mail.example ESMTP");

        Assert.True(await NetworkSocketManager.TestSMTP_Async(new SMTPData { Host = "127.0.0.1", Port = port }));
        Assert.Equal("QUIT", await server);
      }
      finally
      {
        listener.Stop();
      }

      Assert.False(await NetworkSocketManager.TestSMTP_Async(new SMTPData { Host = "127.0.0.1", Port = port }));
    }
  }
}

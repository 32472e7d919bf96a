using Components.UI.Publishing.Data;
using Xunit;

namespace Program.Tests.ComponentsUIPublishing
{
  // The e-mail account panel (SMTPPanel, WPF) stores its settings with SMTPData.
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
  }
}

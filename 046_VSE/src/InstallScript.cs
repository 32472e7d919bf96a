using System;
using System.IO;

namespace VSE
{
    /// <summary>
    /// The Inno Setup script of a live-set installer (InstallScript.iss in the installer's build
    /// folder), as the Installer window writes it: the #define lines of its settings, then the
    /// template. A default EULA, read-me, icon or background writes no define of its own.
    /// </summary>
    public static class InstallScript
    {
        public static void Write(string path, string InstallerEffectName, string InstallerCompanyName, string InstallerURL, string outputdirectory, string outputname,
            bool InstallerDefaultBackground, bool InstallerDefaultEULA, string tempEULAname, bool InstallerDefaultReadMe, string tempREADMEname, bool InstallerDefaultIcon, string InstallerTemplate)
        {
            StreamWriter iss = File.CreateText(path);
            // Values go between double quotes exactly as typed, with no escaping.
            iss.WriteLine(@"#define ZennoNiaAppName """ + InstallerEffectName + @"""");
            iss.WriteLine(@"#define ZennoNiaMyAppVerName """ + InstallerEffectName + @"""");
            // A new GUID is made on every build, so each generated installer gets a different
            // AppId. Braces are added around the GUID text.
            iss.WriteLine(@"#define ZennoNiaAppId_raw """ + @"{" + Guid.NewGuid().ToString() + @"}""");
            iss.WriteLine(@"#define ZennoNiaAppPublisher """ + InstallerCompanyName + @"""");
            iss.WriteLine(@"#define ZennoNiaAppURL """ + InstallerURL + @"""");
            iss.WriteLine(@"#define ZennoNiaOutputDir """ + outputdirectory + @"""");
            iss.WriteLine(@"#define ZennoNiaOutputName """ + outputname + @"""");
            // This is the literal folder text; it has the same value as EFFECTLOCATION.
            iss.WriteLine(@"#define ZennoNiaTCDir """ + @"Effects\LiveSets" + @"""");
            if (!InstallerDefaultBackground)
            {
                iss.WriteLine(@"#define UseCustomBackground 1");
            }

            if (!InstallerDefaultEULA)
            {
                iss.WriteLine(@"#define ZennoNiaLicense " + @"""" + tempEULAname + @"""");
            }
            if (!InstallerDefaultReadMe)
            {
                iss.WriteLine(@"#define ZennoNiaReadme " + @"""" + tempREADMEname + @"""");
            }
            if (!InstallerDefaultIcon)
            {
                iss.WriteLine(@"#define ZennoNiaIcon " + @"""" + @"InstallIcon.ico" + @"""");
            }
            iss.Write(InstallerTemplate);
            iss.Close();
        }
    }
}

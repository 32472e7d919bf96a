/*
 * Converts the audio files named by a project XML file into 48 kHz WAV copies with an ffmpeg.exe
 * found near the application, then points the XML at those copies. The constructor finds the
 * executable once. Convert reads the audiofile and revaudiofile attributes and calls ConvertToWav
 * once for each file that is present. All copies go to one fixed folder under the system temp
 * path, which Convert empties at the start of every call, so copies from an earlier call are
 * removed before new ones are written.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Xml.Linq;

namespace Video_Effect_Editor
{
    class AudioConverter
    {
        /// <summary>
        /// Full path of ffmpeg.exe, or empty when no candidate folder held it; in that case
        /// ConvertToWav refuses every request.
        /// </summary>
        string executable = string.Empty;

        public AudioConverter()
        {
            executable = FindEXE("ffmpeg.exe");
        }
        string FindEXE(string exename)
        {
            string exe = string.Empty;
            string path = @"C:\";

            DirectoryInfo dirInfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            if (dirInfo != null)
            {
                path = dirInfo.FullName + @"\";
            }

            // Candidate folders relative to the application base directory, tried in this order;
            // the first folder that contains the executable wins, so a copy in ..\Cmd\ is
            // preferred over one in Cmd\, and an empty string is returned if none matches.
            string[] dirlist = { @"..\Cmd\",@"Cmd\", 
            @"..\Utilities\", @"Utilities\",
            @"..\..\Common\Bin\Debug\Utilities\", @"..\Common\Bin\Debug\Utilities\", @"Common\Bin\Debug\Utilities\" };
            foreach (string dir in dirlist)
            {
                if (File.Exists(path + dir + exename))
                {
                    exe = path + dir + exename;
                    break;
                }
            }
            return exe;
        }

        public bool Convert(string xmlfile)
        {
            if (string.IsNullOrEmpty(xmlfile))
                return false;
            string temp = Path.Combine(Path.GetTempPath(), "ASCAudioConv");
            string audiofile= string.Empty;
            string revaudiofile = string.Empty;
            XElement xml = null;
            try
            {
                // Deleting the folder recursively and recreating it starts each conversion from an
                // empty folder; any failure here aborts the whole conversion with false.
                if (Directory.Exists(temp))
                    Directory.Delete(temp, true);
                Directory.CreateDirectory(temp);
            }
            catch
            {
                return false;

            }
            try
            {
                xml = XElement.Load(xmlfile);
                if (xml == null)
                    return false;
                if (xml.Attribute("audiofile") != null && !string.IsNullOrEmpty(xml.Attribute("audiofile").Value))
                {
                    audiofile = xml.Attribute("audiofile").Value;
                }
                if (xml.Attribute("revaudiofile") != null && !string.IsNullOrEmpty(xml.Attribute("revaudiofile").Value))
                {
                    revaudiofile = xml.Attribute("revaudiofile").Value;
                }
            }
            catch
            {
                return false;
            }
            // A project with neither attribute needs no conversion and counts as success, and the
            // XML file is then left untouched.
            if (string.IsNullOrEmpty(audiofile) && string.IsNullOrEmpty(revaudiofile))
                return true;
            if (!string.IsNullOrEmpty(audiofile))
            {
                string audioname = Path.GetFileName(audiofile);
                if (string.IsNullOrEmpty(audioname))
                    return false;
                // Only the file name is kept and its extension is swapped, so D:\music\theme.mp3
                // becomes theme.wav inside the temp folder.
                audioname = Path.ChangeExtension(audioname, ".wav");
                string newaudiofile = Path.Combine(temp, audioname);
                // The attribute changes only in memory here; the file is written at the very end,
                // so a failed conversion returns false without saving any changed path.
                xml.SetAttributeValue("audiofile", newaudiofile);
                if (!ConvertToWav(audiofile, newaudiofile))
                    return false;
            }
            if (!string.IsNullOrEmpty(revaudiofile))
            {
                string revaudioname = Path.GetFileName(revaudiofile);
                if (string.IsNullOrEmpty(revaudioname))
                    return false;
                revaudioname = Path.ChangeExtension(revaudioname, ".wav");
                string newrevaudiofile = Path.Combine(temp, revaudioname);
                xml.SetAttributeValue("revaudiofile", newrevaudiofile);
                if (!ConvertToWav(revaudiofile, newrevaudiofile))
                    return false;
            }
            try
            {
                xml.Save(xmlfile);
            }
            catch
            {
                return false;
            }
            return true;
        }

       /// <summary>
       /// Runs ffmpeg with -y to overwrite an existing target, -i for the source and -ar 48k to
       /// resample to 48000 Hz, with the output format taken from the target's .wav extension; it
       /// blocks until ffmpeg exits and counts only exit code 0 as success.
       /// </summary>
       public bool ConvertToWav(string srcFile, string destFile)
        {
            if (string.IsNullOrEmpty(executable))
                return false;
            if (string.IsNullOrEmpty(srcFile) || string.IsNullOrEmpty(destFile) || !File.Exists(srcFile))
                return false;

            Process proc = new Process();
            proc.StartInfo.ArgumentList.Add("-y");
            proc.StartInfo.ArgumentList.Add("-i");
            proc.StartInfo.ArgumentList.Add(srcFile);
            proc.StartInfo.ArgumentList.Add("-ar");
            proc.StartInfo.ArgumentList.Add("48k");
            proc.StartInfo.ArgumentList.Add(destFile);
            proc.StartInfo.FileName = executable;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.CreateNoWindow = true;
            proc.Start();
            proc.WaitForExit();
            if (proc.ExitCode != 0)
                return false;
            return true;
        }

    }
}

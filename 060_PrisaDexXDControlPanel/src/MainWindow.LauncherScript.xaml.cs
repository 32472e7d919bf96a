/*
 * Reads a session's stored video format, builds the launcher XML from the current format, hardware
 * and product settings, and saves it to the temp folder. RetrieveFormatFromSession loads the
 * session file (falling back to its backup copy) into the shared VideoFormat, which
 * CreateLauncherScript then reads alongside SelectedSessionDetails. CreateLauncherScript stores
 * the saved file's path in m_launcherPath. SetClockConfig later writes timecode settings from
 * m_Launcher to that same path, so it must run after CreateLauncherScript. GetContainers gathers
 * the licensing containers for the configured product codes.
 */
using FrameWork;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using Framework.Licensing.TELDEVEL;
using Framework.UI.Admin;
using MIConvexHull;
using Microsoft.Win32;
using PrisaDex.XDControlPanel.CustomControls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using Application = System.Windows.Application;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using VideoFormat = Components.UI.VideoControls.VideoFormat;
using Window = System.Windows.Window;

namespace PrisaDex.XDControlPanel
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged, ICancelsStartupEvents
    {
        /// <summary>
        /// Loads the format into the shared VideoFormat and returns its ShortTag, or null when the
        /// session file is missing or cannot be parsed even after restoring from the backup. If the
        /// XML has neither a video_format element nor a matching format attribute, the ShortTag of
        /// whatever VideoFormat already held is returned.
        /// </summary>
        private string RetrieveFormatFromSession(String sessionName)
        {
            // Plain concatenation assumes RetrieveSessionsPath ends with a separator; for example,
            // a sessions path of "C:\S\" and the name "Show1" give "C:\S\Show1\Show1.Session".
            var fullSessionXmlPath = RetrieveSessionsPath() + sessionName + "\\";
            var fullSessionXmlFileName = fullSessionXmlPath + sessionName + ".Session";
            var backupSessionXmlPath = fullSessionXmlPath + sessionName + ".LastKnownGoodSession";

            // Returns early without trying the backup, because restoring only happens when an
            // existing file fails to parse.
            if (!File.Exists(fullSessionXmlFileName))
            {
                return null;
            }

            //xml could come back null after recovering from bad session file
            //give it three attempts, the third try should get the story straight using the backup
            XElement xml = null;
            // The counter is incremented after every pass, and the loop stops once it exceeds 2,
            // so at most three reads are made; without a backup file, the same bad file is read
            // all three times.
            int attempts = 0;
            do
            {
                var reader = new StreamReader(fullSessionXmlFileName);
                try
                {
                    xml = XElement.Parse(reader.ReadToEnd());
                    // The reader is closed on both paths so that no handle is left open on the
                    // file before it is deleted and replaced in the catch block.
                    reader.Close();
                }
                catch
                {
                    reader.Close();
                    if (File.Exists(backupSessionXmlPath))
                    {
                        // The file is deleted before copying because File.Copy without the
                        // overwrite flag throws when the destination already exists.
                        File.Delete(fullSessionXmlFileName);
                        File.Copy(backupSessionXmlPath, fullSessionXmlFileName);
                    }
                }
                attempts++;
            } while (xml == null && attempts <= 2);

            if (xml == null)
            {
                // Shown only after all three passes have failed to produce XML.
                MessageBox.Show("Load from last working session failed.  Please create a new session or call customer support.");
                return null;
            }

            // A full video_format element takes priority; the bare format attribute is only used
            // when that element is absent.
            var formatMainNode = xml.Element("video_format");
            if (formatMainNode != null)
            {
                VideoFormat.LoadFromXml(formatMainNode);
            }
            else
            {
                var format = xml?.Attribute("format");

                // Fallback to an older format if the one present isn't available.
                if (format != null && !string.IsNullOrEmpty(format.Value))
                {
                    // Casting the attribute to string yields its value, which is matched
                    // case-insensitively against the known format names; the first match wins, and
                    // if nothing matches, VideoFormat is left unchanged.
                    var foundFormat = Framework.UI.Admin.XDFormats.Formats.Where(f => string.Equals(f.Name, (string)format, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                    if (foundFormat != null)
                    {
                        VideoFormat.LoadFromFormat(foundFormat);
                    }
                }
            }

            return VideoFormat.ShortTag;
        }

        #region UI Functions

        /// <summary>
        /// Starts from defaults for 1920x1080 interlaced 16:9 NTSC, then overwrites them from
        /// SelectedSessionDetails.VideoFormat when present or from the shared VideoFormat
        /// otherwise, patches the launcher XML and saves it. Returns false only when saving the
        /// file fails; an exception is raised if required attributes are missing.
        /// </summary>
        private bool CreateLauncherScript(bool isLegacy = false)
        {
            var registration = FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject();
            var codeMeterUpdateResult = true;

            string trialErrorToShow = "Format Not Available";

            string width = "1920";
            string height = "1080";
            string interlaced = "true";
            string aspectRatio = "16:9";
            // 30000 over 1001 gives about 29.97 frames per second.
            string frameRate = "30000";
            string frameRateDenom = "1001";
            string pal = "ntsc";
            string colorSpace = "ccir_709";
            string bitDepth = "8";
            string audioLatency = "0";

            bool avMode = registration.IsAvTestMode();
            // The boolean becomes a lowercase string, for example "true", and is written to each
            // version's av_test attribute.
            string xdAvTestMode = avMode.ToString().ToLower();
            string externalGenlock = string.Empty;

            if (SelectedSessionDetails?.VideoFormat != null)
            {
                audioLatency = SelectedSessionDetails.VideoFormat.AudioLatency.ToString();
                trialErrorToShow = SelectedSessionDetails.VideoFormat.ShortTag;

                // The HDR check reads the shared VideoFormat even in this branch, while the colour
                // space name comes from the session's format.
                if (VideoFormat.SupportsHDROptions)
                {
                    trialErrorToShow += " " + SelectedSessionDetails.VideoFormat.ColorSpaceNameShort;
                }

                width = SelectedSessionDetails.VideoFormat.EffectiveXRes.ToString();
                height = SelectedSessionDetails.VideoFormat.EffectiveYRes.ToString();
                interlaced = SelectedSessionDetails.VideoFormat.IsInterlaced.ToString().ToLowerInvariant();
                aspectRatio = SelectedSessionDetails.VideoFormat.AspectRatioString;
                frameRate = SelectedSessionDetails.VideoFormat.Framerate.Numerator.ToString();
                frameRateDenom = SelectedSessionDetails.VideoFormat.Framerate.Denominator.ToString();
                pal = SelectedSessionDetails.VideoFormat.BroadcastFormat.ToString().ToLowerInvariant();
                // The 10-bit Rec. 709 name is reduced to "ccir_709"; every other colour space name
                // is passed through unchanged.
                colorSpace = SelectedSessionDetails.VideoFormat.ColorSpace == "ccir_709_10bit" ? "ccir_709" : SelectedSessionDetails.VideoFormat.ColorSpace;
                bitDepth = SelectedSessionDetails.VideoFormat.BitDepth;
            }
            else
            {
                audioLatency = VideoFormat.AudioLatency.ToString();
                trialErrorToShow = VideoFormat.ShortTag;

                if (VideoFormat.SupportsHDROptions)
                {
                    trialErrorToShow += " " + VideoFormat.ColorSpaceNameShort;
                }
                width = VideoFormat.EffectiveXRes.ToString();
                height = VideoFormat.EffectiveYRes.ToString();
                interlaced = VideoFormat.IsInterlaced.ToString().ToLowerInvariant();
                aspectRatio = VideoFormat.AspectRatioString;
                frameRate = VideoFormat.Framerate.Numerator.ToString();
                frameRateDenom = VideoFormat.Framerate.Denominator.ToString();
                pal = VideoFormat.BroadcastFormat.ToString().ToLowerInvariant();
                colorSpace = VideoFormat.ColorSpace == "ccir_709_10bit" ? "ccir_709" : VideoFormat.ColorSpace;
                bitDepth = VideoFormat.BitDepth;
            }

            // Genlock is only chosen when Matrox cards are present; otherwise externalGenlock
            // stays empty and the genlock_type attributes in the template are left untouched.
            if (m_MatroxCardCount > 0)
            {
                externalGenlock = MatroxGenlockBlackburst ? "blackburst" : "internal";
            }

            int fuser_ratio_x = 16;
            int fuser_ratio_y = 9;
            // For example, "4:3" gives 4 and 3; a ratio without a colon keeps 16:9, and
            // non-numeric parts make Convert throw.
            if (aspectRatio.Contains(":"))
            {
                fuser_ratio_x = System.Convert.ToInt32(aspectRatio.Split(':')[0]);
                fuser_ratio_y = System.Convert.ToInt32(aspectRatio.Split(':')[1]);
            }

            int x_res = int.Parse(width);
            int y_res = int.Parse(height);
            // The broadcast format is compared after being lowercased, so "PAL" gives true and
            // "NTSC" gives false; this flag drives the 480/576 line swap further down.
            bool is_pal = pal.StartsWith("pal");

            m_FormatProperties = new FormatProperties(fuser_ratio_x, fuser_ratio_y, x_res, y_res, is_pal);

            var xdLauncherScript = RetrieveLauncherXML(true);

            // Legacy mode forces the Onyx palette. It requires a version element with a
            // user_interface child; otherwise userInterfaceElement is null and the attribute
            // lookup throws.
            if (isLegacy)
            {
                var userInterfaceElement = xdLauncherScript.Element("version")?.Element("user_interface");
                var paletteAttribute = userInterfaceElement.Attribute("palette");
                if (paletteAttribute != null)
                {
                    paletteAttribute.Value = "Onyx";
                }
                else
                {
                    userInterfaceElement.SetAttributeValue("palette", "Onyx");
                }
            }

            // This is a lazy query, so it is evaluated when the loop below runs, against the tree
            // as it is at that point.
            var configElements = xdLauncherScript.Descendants("config");
            // The settings nodes are collected here and given the format values only after the
            // version loop has finished.
            var modifiedOutputFormat  = new List<XElement>();

            // LOGGING PRODUCT AND LICENSE INFO //
            if (Application.Current.Properties["about01"] != null && Application.Current.Properties["about01"] is string)
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput((string)(Application.Current.Properties["about01"]), "TCXDINFO");
            }

            if (Application.Current.Properties["about02"] != null && Application.Current.Properties["about02"] is string)
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput((string)(Application.Current.Properties["about02"]), "TCXDINFO");
            }

            if (Application.Current.Properties["product_name"] != null && Application.Current.Properties["product_name"] is string)
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput((string)(Application.Current.Properties["product_name"]), "TCXDINFO");
            }

            if (FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject().IsAvTestMode())
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("AV Test Mode.", "TCXDINFO");
            }

            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Product Type: " + m_ProductConfig.ProductType.ToString(), "TCXDINFO");
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Serial: " + FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject().SerialNumber(), "TCXDINFO");
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(("HardwareId: " + FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject().HardwareId()), "TCXDINFO");
            // END LOGGING PRODUCT AND LICENSE INFO //

            foreach (XElement configElement in configElements)
            {
                // Any existing product_info is removed first so that repeated runs do not stack
                // copies; a property that is absent becomes an empty line element.
                configElement.Elements("product_info").Remove();
                configElement.Add(new XElement("product_info", new XElement("line", (string)(Application.Current.Properties["about01"])), new XElement("line", (string)Application.Current.Properties["about02"]), new XElement("line", (string)Application.Current.Properties["product_name"])));
                // Every config element must already carry a session_tag attribute, or this
                // assignment throws.
                configElement.Attribute("session_tag").Value = trialErrorToShow;

                // When no session name is set, the template's session_name is kept.
                if (!string.IsNullOrEmpty(m_SessionName))
                {
                    configElement.Attribute("session_name").Value = m_SessionName;
                }

                foreach (XElement outputFormatsNode in configElement.Descendants("output_format"))
                {
                    foreach (XElement settingsNode in outputFormatsNode.Descendants("settings"))
                    {
                        if (!String.IsNullOrEmpty(externalGenlock))
                        {
                            if (!Components.UI.Controls.ControlsHelper.IsXAttributeExist(settingsNode, "genlock_type"))
                            {
                                settingsNode.Add(new XAttribute("genlock_type", externalGenlock));
                            }
                            else
                            {
                                settingsNode.SetAttributeValue("genlock_type", externalGenlock);
                            }
                        }

                        // Every settings node is collected, whether or not genlock was written to
                        // it.
                        modifiedOutputFormat.Add(settingsNode);
                    }
                }
            }

            foreach (XElement version in xdLauncherScript.Descendants("version"))
            {
                version.SetAttributeValue("dev_only", false);
                version.SetAttributeValue("av_test", xdAvTestMode);

                foreach (XElement surface in version.Elements("surface"))
                {
                    surface.SetAttributeValue("manage_supported_surfaces", true);
                }

                foreach (XElement outputHw in version.Elements("output_hw"))
                {
                    // Hardware output is enabled only for formats that VideoFormat reports as
                    // normal.
                    outputHw.SetAttributeValue("is_enabled", VideoFormat.IsNormalVideoFormat);

                    // Card A counts are written whenever a Matrox card and the SDI helper are
                    // present, and card B counts only when there are exactly two cards.
                    if (m_MatroxCardCount > 0 && m_SdiConfigHelper != null)
                    {
                        outputHw.SetAttributeValue("no_mv_ain", m_SdiConfigHelper.CardAInputCount);
                        outputHw.SetAttributeValue("no_mv_aout", m_SdiConfigHelper.CardAOutputCount);

                        if (m_MatroxCardCount == 2)
                        {
                            outputHw.SetAttributeValue("no_mv_bin", m_SdiConfigHelper.CardBInputCount);
                            outputHw.SetAttributeValue("no_mv_bout", m_SdiConfigHelper.CardBOutputCount);
                        }


                        // Only true is written here; a false setting leaves any mv_use_blackburst
                        // attribute already in the template in place.
                        if (MatroxGenlockBlackburst)
                        {
                            outputHw.SetAttributeValue("mv_use_blackburst", "true");
                        }
                    }
                    else
                    {
                        // Without Matrox hardware, all card attributes are stripped so that counts
                        // from the template are not passed on.
                        outputHw.Attribute("no_mv_ain")?.Remove();
                        outputHw.Attribute("no_mv_aout")?.Remove();
                        outputHw.Attribute("no_mv_bin")?.Remove();
                        outputHw.Attribute("no_mv_bout")?.Remove();
                        outputHw.Attribute("mv_use_blackburst")?.Remove();
                    }
                }

                if (m_tempLimitTest)
                {
                    // Only features that already carry allow_all_4k_outputs are switched on; the
                    // attribute is never added.
                    foreach (XElement feature in version.Elements("features"))
                    {
                        if (feature.HasAttribute("allow_all_4k_outputs"))
                        {
                            feature.SetAttributeValue("allow_all_4k_outputs", "true");
                        }
                    }
                }
            }

            foreach (XElement outputFormatNode in modifiedOutputFormat)
            {
                // Each collected settings node must have the xres through color_space attributes,
                // or the assignments throw; bit_depth is optional and is only set when present.
                outputFormatNode.Attribute("xres").Value = width;
                outputFormatNode.Attribute("yres").Value = height;
                outputFormatNode.Attribute("interlaced").Value = interlaced;
                outputFormatNode.Attribute("aspect_ratio").Value = aspectRatio;
                outputFormatNode.Attribute("frame_rate_numerator").Value = frameRate;
                outputFormatNode.Attribute("frame_rate_denominator").Value = frameRateDenom;
                outputFormatNode.Attribute("encoding_system").Value = pal;
                outputFormatNode.Attribute("color_space").Value = colorSpace;
                outputFormatNode.SetAttributeValue("use_psf", VideoFormat.IsPsf.ToString().ToLower());
                var bitDepthNode = outputFormatNode.Attribute("bit_depth");
                if (bitDepthNode != null)
                {
                    bitDepthNode.Value = bitDepth;
                }
            }

            foreach (XElement dirsElement in xdLauncherScript.Descendants("directories"))
            {
                // Directories are gathered into a set and removed after the loop, because removing
                // elements while iterating Elements would break the enumeration.
                var toRemove = new HashSet<XElement>();
                foreach (XElement dir in dirsElement.Elements("dir"))
                {
                    if (string.Equals("true", (string)dir.Attribute("dev_only"), StringComparison.OrdinalIgnoreCase))
                    {
                        toRemove.Add(dir);
                    }
                    else if (string.Equals("sessions", (string)dir.Attribute("tag"), StringComparison.OrdinalIgnoreCase) && !String.IsNullOrEmpty(m_SessionsPath))
                    {
                        // The sessions entry is dropped only when a replacement path exists; it is
                        // then re-added first, pointing at m_SessionsPath.
                        toRemove.Add(dir);
                    }
                }
                toRemove.Remove();

                if (!String.IsNullOrEmpty(m_SessionsPath))
                {
                    dirsElement.AddFirst(new XElement("dir", new XAttribute("tag", "sessions"), (new XAttribute("path", m_SessionsPath))));
                }
            }

            XElement switcherModuleNode = null;
            foreach (XElement moduleNode in xdLauncherScript.Descendants("module"))
            {
                // Every module must have a filename attribute. The comparison ignores case, and if
                // several modules match, the last one is used.
                if (moduleNode.Attribute("filename").Value.ToLower() == "module.switcher.x64.dll" || moduleNode.Attribute("filename").Value.ToLower() == "module.switcher.x86.dll")
                {
                    switcherModuleNode = moduleNode;
                }
            }

            if (switcherModuleNode != null)
            {
                foreach (XElement outputNode in switcherModuleNode.Descendants("output"))
                {
                    // A PAL session turns template 480 lines into 576, and NTSC turns 576 into
                    // 480; after a change to 576 under PAL, the second check does not match, so
                    // the value does not flip back.
                    if (outputNode.Attribute("yres") != null && outputNode.Attribute("yres").Value == "480" && is_pal)
                    {
                        outputNode.Attribute("yres").Value = "576";
                    }

                    if (outputNode.Attribute("yres") != null && outputNode.Attribute("yres").Value == "576" && !is_pal)
                    {
                        outputNode.Attribute("yres").Value = "480";
                    }

                    if (outputNode.Attribute("aspect_ratio") != null)
                    {
                        outputNode.Attribute("aspect_ratio").Value = aspectRatio;
                    }

                    foreach (XElement destinationElement in outputNode.Descendants("destination"))
                    {
                        if (!VideoFormat.IsNormalVideoFormat)
                        {
                            // Destinations of the switcher are unclocked when the format is not a
                            // normal video format.
                            destinationElement.SetAttributeValue("clocked", "false");
                        }
                    }
                }
            }

            // For formats that are not normal, the HD output module is removed, along with every
            // destination whose serialised XML contains "hd_output|".
            if (!VideoFormat.IsNormalVideoFormat)
            {
                XElement xdoModuleNode = null;
                foreach (XElement moduleNode in xdLauncherScript.Descendants("module"))
                {
                    if (moduleNode.Attribute("filename").Value.ToLower() == "module.hardware.hd.output.x64.dll" || moduleNode.Attribute("filename").Value.ToLower() == "module.hardware.hd.output.x86.dll")
                    {
                        xdoModuleNode = moduleNode;
                    }
                }

                if (xdoModuleNode != null)
                {
                    xdoModuleNode.Remove();
                }

                // ToList takes a snapshot, so removing elements does not disturb the Descendants
                // enumeration.
                foreach (XElement hdOutElement in xdLauncherScript.Descendants("destination").ToList())
                {
                    if (hdOutElement.ToString().Contains("hd_output|"))
                    {
                        hdOutElement.Remove();
                    }
                }
            }

            XElement audioMixerModuleNode = null;
            foreach (XElement moduleNode in xdLauncherScript.Descendants("module"))
            {
                if (moduleNode.Attribute("filename").Value.ToLower() == "module.audiomixer.x64.dll" || moduleNode.Attribute("filename").Value.ToLower() == "module.audiomixer.x86.dll")
                {
                    audioMixerModuleNode = moduleNode;
                }
            }

            if (audioMixerModuleNode != null)
            {
                foreach (var audioMixerParameterNode in audioMixerModuleNode.Descendants("parameters"))
                {
                    // Every parameters element under the audio mixer receives the format's audio
                    // latency.
                    audioMixerParameterNode.SetAttributeValue("latency", audioLatency);
                }
            }

            if (m_ProductConfig != null)
            {
                // Bandwidth scale is written to network output modules only when the product
                // config or the override allows NDI codec quality changes.
                if (m_ProductConfig.CanConfigureNDICodecQuality || CanConfigureNdiCodecQualityOverride)
                {
                    foreach (XElement moduleNode in xdLauncherScript.Descendants("module"))
                    {
                        if (moduleNode.Attribute("filename").Value.ToLower() == "module.network.output.x64.dll" || moduleNode.Attribute("filename").Value.ToLower() == "module.network.output.x86.dll")
                        {
                            foreach (XElement parameterNode in moduleNode.Descendants("parameters"))
                            {
                                parameterNode.SetAttributeValue("bandwidth_scale", NDIOutCodecQuality.ToString());
                            }
                        }
                    }
                }
            }

            // The directories node should have been added or updated with this info already.
            foreach (XElement dir in m_Launcher.Descendants("directories").First().Descendants("dir"))
            {
                // This loop edits m_Launcher rather than xdLauncherScript; First throws if
                // m_Launcher has no directories element. %AppDir% is expanded to the application
                // base directory.
                string attributePath = (string)dir.Attribute("path");
                if (attributePath != null && attributePath.Contains("%AppDir%"))
                {
                    attributePath = attributePath.Replace("%AppDir%", AppDomain.CurrentDomain.BaseDirectory);
                }

                dir.SetAttributeValue("path", attributePath);
            }

            string tempDir = Path.GetTempPath();
            // GetTempPath returns a path ending in a separator, so the file name can be appended
            // directly.
            var qktLocation = tempDir + LAUNCH_CONFIG_FILE_NAME;

            if (!SaveWithoutXMLHeader(xdLauncherScript, qktLocation, null))
            {
                codeMeterUpdateResult = false;
            }

            // The path is recorded even when saving failed; SetClockConfig writes to this
            // location.
            m_launcherPath = qktLocation;


            // The strings are parsed back, so 30000 and 1001 give about 29.97; the double division
            // avoids integer truncation.
            TheTimecodeConfig.SetFrameRate(Convert.ToInt32(frameRate) / (double)Convert.ToInt32(frameRateDenom));
            return codeMeterUpdateResult;
        }

        /// <summary>
        /// Writes the timecode start, end and optional offset into every settings node of
        /// m_Launcher and saves the result to m_launcherPath, ignoring whether the save succeeds.
        /// </summary>
        private void SetClockConfig()
        {
            string start = TheTimecodeConfig.StartTimeXMLReady;
            string end = TheTimecodeConfig.EndTimeXMLReady;

            string toUse = null;

            // The offset of 43200 seconds is used only when the flag is set and the current hour
            // is 13 or later; at 12:xx the hour equals 12, so no offset is applied.
            if (TheTimecodeConfig.IsTimeCodeOffsetBy12)
            {
                if (DateTime.Now.TimeOfDay.Hours > 12)
                {
                    toUse = ((int)TimeSpan.FromHours(12).TotalSeconds).ToString();
                }
            }

            foreach (XElement outputFormatsNode in m_Launcher.Descendants("output_format"))
            {
                foreach (XElement settingsNode in outputFormatsNode.Descendants("settings"))
                {
                    settingsNode.SetAttributeValue("start_time", start);
                    settingsNode.SetAttributeValue("end_time", end);
                    // When toUse is null, SetAttributeValue removes timecode_offset rather than
                    // writing an empty value.
                    settingsNode.SetAttributeValue("timecode_offset", toUse);
                }
            }

            SaveWithoutXMLHeader(m_Launcher, m_launcherPath, null);
        }

        // Supports Codemeter containers with more than one product code
        public IEnumerable<Framework.Licensing.TELDEVEL.Container> GetContainers()
        {
            // Returns null, not an empty sequence, when no core product codes are configured.
            if (m_ProductConfig.CoreProductCodes == null || m_ProductConfig.CoreProductCodes.Count < 1)
            {
                return null;
            }

            // Container types from every core code are flattened into one list for the configured
            // environment.
            var containerTypes = m_ProductConfig.CoreProductCodes.SelectMany(x => x.GetContainerTypes(m_ProductConfig.UseSelrotoTestEnvironment)).ToList();

            // AdditionalProductCodes must not be null, since its Count is read directly.
            if (m_ProductConfig.AdditionalProductCodes.Count > 0)
            {
                var additionalContainerTypes = m_ProductConfig.AdditionalProductCodes.SelectMany(x => x.GetContainerTypes(m_ProductConfig.UseSelrotoTestEnvironment)).ToList();
                containerTypes.AddRange(additionalContainerTypes);
            }

            // Duplicates sharing the same Firmcode and CmActId are collapsed, keeping the first
            // occurrence.
            containerTypes = containerTypes.GroupBy(x => new { x.Firmcode, x.CmActId }).Select(x => x.First()).ToList();

            // The lookup is keyed on the first core code, and containers are de-duplicated by
            // serial before being returned.
            return Framework.Licensing.TELDEVEL.CodeMeter.GetContainers(m_ProductConfig.CoreProductCodes.First(), m_ProductConfig.UseSelrotoTestEnvironment, m_ProductConfig.SelrotoLicensingLocalOnly, containerTypes).DistinctBy(x => x.ContainerSerial).ToList();
        }
        #endregion
    }
}

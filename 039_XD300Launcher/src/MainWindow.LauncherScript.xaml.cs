/*
 * Builds the launch file for the main application, starts that application as a child process, and
 * manages the launcher's own windows while the child runs. CreateLauncherScript loads the launcher
 * XML and rewrites its format, genlock, directory, switcher and audio-mixer routing and network
 * output bandwidth settings from VideoFormat and m_ProductConfig. It then saves the file to the
 * temp folder and records the path in m_launcherPath. SetClockConfig later writes timecode
 * attributes into m_Launcher and saves it to that same path, so CreateLauncherScript must run
 * first. Start passes m_launcherPath to the new process, hides the panel, and starts background
 * threads that watch m_AppProcess under m_AppProcessLock and bring the panel back after exit. The
 * Show/Hide helpers run on the window's dispatcher and mostly do nothing once m_IsExiting is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;
using Components.UI.Controls;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;
using Framework.Licensing;
using Framework.UI;
using Framework.UI.Admin;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using Ionic.Zip;
using Microsoft.Win32;
using System.Windows.Interop;
using Components.UI.Config.Config2;
using System.Runtime.Versioning;
using Components.UI.Config;
using PrisaDex.XDControlPanel;

namespace XD300_Launcher
{
	public partial class MainWindow : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Returns false when a step inside the routing try block throws or when the save fails. In
		/// both cases the remaining edits and the save still run, and m_launcherPath is set to the
		/// temp path regardless. An exception outside that try block leaves the method instead.
		/// </summary>
		private bool CreateLauncherScript()
		{
			
			bool result = true;
			// Every literal default below is overwritten from VideoFormat before use, except
			// genlockType, which stays empty unless the genlock check further down assigns it.
			string sessionTag = "Format Not Available";
			string xRes = "1920";
			string yRes = "1080";
			string isInterlaced = "true";
			string aspectRatio = "16:9";
			string framrRateNumerator = "30000";
			string framerateDenominator = "1001";
			string broadcastFormat = "ntsc";
			string colorSpace = "ccir_709";
			string bitDepth = "8";
            string genlockType = String.Empty;
		    sessionTag = VideoFormat.ShortTag;
		
			// For HDR-capable formats the session tag becomes the short tag, a space, and the
			// short color space name.
			if (VideoFormat.SupportsHDROptions)
			{
				sessionTag += $" {VideoFormat.ColorSpaceNameShort}";
			}
			
			xRes = VideoFormat.EffectiveXRes.ToString();
			yRes = VideoFormat.EffectiveYRes.ToString();
			isInterlaced = VideoFormat.IsInterlaced.ToString().ToLowerInvariant();
			aspectRatio = VideoFormat.AspectRatioString;
			framrRateNumerator =VideoFormat.Framerate.Numerator.ToString();
			framerateDenominator = VideoFormat.Framerate.Denominator.ToString();
			broadcastFormat = VideoFormat.BroadcastFormat.ToString().ToLowerInvariant();
			// The 10-bit 709 name is written as plain "ccir_709", with depth carried separately by
			// bit_depth; any other color space passes through unchanged.
			colorSpace = VideoFormat.ColorSpace == "ccir_709_10bit" ? "ccir_709" : VideoFormat.ColorSpace;
			bitDepth = VideoFormat.BitDepth;
			// genlock_type is decided only when genlock settings exist and the product config's
			// SDI-card flag is set: "blackburst" when Genlock is on, otherwise "internal". With an
			// empty value, existing genlock_type attributes are left as they are.
			if (GenlockSettings != null)
			{
			    if (m_ProductConfig.UsingMatroxSdiCard)
			    {
			        genlockType = GenlockSettings.Genlock ? "blackburst" : "internal";
			    }
			}

			// Falls back to 16 by 9 when the ratio string has no colon. "4:3" parses to aspectX 4
			// and aspectY 3, and a non-numeric part makes Convert.ToInt32 throw out of this
			// method.
			int aspectX = 16;
			int aspectY = 9;
			if (aspectRatio.Contains(":"))
			{
				aspectX = Convert.ToInt32(aspectRatio.Split(':')[0]);
				aspectY = Convert.ToInt32(aspectRatio.Split(':')[1]);
			}

			int intXRes = int.Parse(xRes);
			int intYRes = int.Parse(yRes);
			// Any encoding name beginning with "pal" counts as PAL. The flag feeds
			// FormatProperties and the 480/576 line swap on switcher outputs.
			bool isPal = broadcastFormat.StartsWith("pal");

			m_FormatProperties = new FormatProperties(aspectX, aspectY, intXRes, intYRes, isPal);
			XElement rootXml = RetrieveLauncherXML();
			IEnumerable<XElement> configNodes = rootXml.Descendants("config");
			// Gathers every settings element under each config's output_format so the format
			// attributes can be written in one pass further down.
			List<XElement> settingNodes = new List<XElement>();
			foreach (XElement config in configNodes)
			{	
				// Each config node must already carry session_tag, and session_name when a name is
				// set, because the values are written through Attribute(...).Value. session_name
				// is left untouched when m_SessionName is empty.
				config.Attribute("session_tag").Value = sessionTag;
				if (!string.IsNullOrEmpty(m_SessionName))
				{
					config.Attribute("session_name").Value = m_SessionName;
				}
				
				foreach (XElement output in config.Descendants("output_format"))
				{
					foreach (XElement setting in output.Descendants("settings"))
					{
                        if (!string.IsNullOrEmpty(genlockType))
                        {
                            if (!ControlsHelper.IsXAttributeExist(setting, "genlock_type"))
                            {
                                setting.Add(new XAttribute("genlock_type", genlockType));
                            }
                            else
                            {
                                setting.SetAttributeValue("genlock_type", genlockType);
                            }
                        }
						
						settingNodes.Add(setting);
					}
				}
				
			}
			// Every version element gets dev_only="false", replacing any existing value.
			foreach (var version in rootXml.Descendants("version"))
			{
				version.SetAttributeValue("dev_only", false); 
			}
			// Each collected settings element must already have the attributes from xres through
			// color_space, since they are assigned through Attribute(...).Value. use_psf is
			// created if absent, and bit_depth is updated only when it exists.
			foreach (XElement setting in settingNodes)
			{
				setting.Attribute("xres").Value = xRes;
				setting.Attribute("yres").Value = yRes;
				setting.Attribute("interlaced").Value = isInterlaced;
				setting.Attribute("aspect_ratio").Value = aspectRatio;
				setting.Attribute("frame_rate_numerator").Value = framrRateNumerator;
				setting.Attribute("frame_rate_denominator").Value = framerateDenominator;
				setting.Attribute("encoding_system").Value = broadcastFormat;
				setting.Attribute("color_space").Value = colorSpace;
				setting.SetAttributeValue("use_psf", VideoFormat.IsPsf.ToString().ToLower());
				
				XAttribute bitDepthAttribute = setting.Attribute("bit_depth");
				
				if (bitDepthAttribute != null)
				{
					bitDepthAttribute.Value = bitDepth;
				}
			}

			// Matching dirs are collected first and removed after the scan, so the Elements()
			// enumeration is not disturbed by removals.
			foreach (XElement xml in rootXml.Descendants("directories"))
			{
				var removeNodes = new HashSet<XElement>();
				foreach (XElement dir in xml.Elements("dir"))
				{
					// Dirs flagged dev_only="true" (any letter case) are dropped. An existing
					// sessions dir is also dropped whenever m_SessionsPath is set, because a
					// replacement pointing at m_SessionsPath is inserted as the first dir.
					if (string.Equals("true", (string) dir.Attribute("dev_only"), StringComparison.OrdinalIgnoreCase))
					{
						removeNodes.Add(dir);
					}
					else if (string.Equals("sessions", (string)dir.Attribute("tag"), StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(m_SessionsPath))
					{
						removeNodes.Add(dir);
					}
				}

				removeNodes.Remove();

				if (!string.IsNullOrEmpty(m_SessionsPath))
				{
					XElement element = new XElement("dir", new XAttribute("tag", "sessions"), new XAttribute("path", m_SessionsPath));
					xml.AddFirst(element);
				}

			}

			// Pixel-rate test: 3840x2160 at 59.94 fps gives about 497 million, which is above the
			// threshold, so routing is rearranged. 1920x1080 at 29.97 gives about 62 million and
			// leaves routing alone. This uses XRes/YRes, not the effective resolution written to
			// the settings.
			bool requiresDualQuad = (VideoFormat.XRes*VideoFormat.YRes*VideoFormat.Framerate.DecimalValue) > 124416000;

			XElement switcherModule = null;
			XElement audioMixerModule = null;
			// Module filenames are compared in lower case, and if several modules match, the last
			// one wins. This loop is outside the try block, so every module element needs a
			// filename attribute.
			foreach (XElement xml in rootXml.Descendants("module"))
			{
				if (xml.Attribute("filename").Value.ToLower() == "module.switcher.x64.dll" ||
					xml.Attribute("filename").Value.ToLower() == "module.switcher.x86.dll")
				{
					switcherModule = xml;
				}
				else if (xml.Attribute("filename").Value.ToLower() == "module.audiomixer.x64.dll" ||
						 xml.Attribute("filename").Value.ToLower() == "module.audiomixer.x86.dll")
				{
					audioMixerModule = xml;
				}
			}
			// Any exception in the routing rewrite or the %AppDir% expansion is swallowed and only
			// makes the result false. The document is still saved with whatever edits were done
			// before the failure.
			try
			{
				List<XElement> hdSourceChanDestinations = null;
				List<XElement> previewHdSourceChanDestinations = null;
				
				if (switcherModule != null)
				{
					XElement programFrameOutput = null;
					XElement previewFrameOutput = null;

					foreach (XElement output in switcherModule.Descendants("output"))
					{

						// Output heights follow the broadcast standard: a 480-line output becomes
						// 576 under PAL, and a 576-line output becomes 480 otherwise.
						if (output.Attribute("yres") != null && output.Attribute("yres").Value == "480" && isPal)
						{
							output.Attribute("yres").Value = "576";
						}

						if (output.Attribute("yres") != null && output.Attribute("yres").Value == "576" && !isPal)
						{
							output.Attribute("yres").Value = "480";
						}

						if (output.Attribute("aspect_ratio") != null)
						{
							output.Attribute("aspect_ratio").Value = aspectRatio;
						}

						string outputBus = (string) output.Attribute("bus");

						// Routing changes only for outputs that have a bus attribute, and only
						// when the format exceeds the pixel-rate threshold.
						if (!string.IsNullOrEmpty(outputBus) && requiresDualQuad)
						{
							// Without dual quad link support, hd_output destinations are pulled
							// out of preview and clean buses and queued for the first program bus
							// output. Those preview and clean outputs skip the program check
							// through continue.
							if (!m_ProductConfig.SupportsDualQuadLink)
							{
								if (hdSourceChanDestinations == null)
								{
									hdSourceChanDestinations = new List<XElement>();
								}

								List<XElement> outputElements = output.Descendants("destination").ToList();
								if (outputBus.Contains("preview") || outputBus.Contains("clean"))
								{
									foreach (XElement element in outputElements)
									{
										if (element.Attribute("name") != null && element.Attribute("name").Value.Contains("hd_output"))
										{
											hdSourceChanDestinations.Add(element);
											element.Remove();
										}
									}

									continue;
								}
								if (outputBus.Contains("program") && programFrameOutput == null)
								{
									programFrameOutput = output;
								}
							}
							else
							{
								// With dual quad link support, destinations are sorted by the
								// single port digit in a name such as "hd_output|5:video": ports
								// 0-3 go to the program list, 4-7 to the preview list, and 8-9
								// stay where they are. Sorted destinations are removed from their
								// current output, including the program or preview output itself,
								// and re-appended after the loop.
								if (hdSourceChanDestinations == null)
								{
									hdSourceChanDestinations = new List<XElement>();
								}

								if (previewHdSourceChanDestinations == null)
								{
									previewHdSourceChanDestinations = new List<XElement>();
								}

								List<XElement> outputElements = output.Descendants("destination").ToList();
								// The first output whose bus contains "program" becomes the
								// program target; otherwise the first containing "preview" becomes
								// the preview target.
								if (outputBus.Contains("program") && programFrameOutput == null)
								{
									programFrameOutput = output;
								}
								else if (outputBus.Contains("preview") && previewFrameOutput == null)
								{
									previewFrameOutput = output;
								}

								foreach (XElement element in outputElements)
								{
									Match portDestination = Regex.Match(element.Attribute("name")?.Value??string.Empty, @"hd_output\|(\d):");
									if (portDestination.Success)
									{
										var destinationPortNumber = Components.UI.Controls.ControlsHelper.ToInteger(portDestination.Groups[1].Value);
										if(destinationPortNumber < 4)
										{
											hdSourceChanDestinations.Add(element);
										}
										else if (destinationPortNumber >= 8)
										{// we dont want to add channel II preview/program outputs to this list
											continue;
										}
										else
										{
											previewHdSourceChanDestinations.Add(element);
										}
										element.Remove();
										
									}
								}
							}
						}
					}

					// After gathering, the program output's hd_output|0:video is the only
					// destination left clocked; every other named destination there gets
					// clocked="false".
					if (programFrameOutput != null)
					{
						for (int i = 0; i < hdSourceChanDestinations.Count; i++)
						{
							programFrameOutput.Add(hdSourceChanDestinations[i]);
						}

						List<XElement> frameOutputs = programFrameOutput.Descendants("destination").ToList();
						foreach (XElement destination in frameOutputs)
						{
							if (destination.Attribute("name") != null && destination.Attribute("name").Value !=
								"hd_output|0:video")
							{
								destination.SetAttributeValue("clocked", false);
							}
						}
					}

					// The preview output keeps hd_output|4:video as its only clocked destination,
					// mirroring port 0 on the program side.
					if(previewFrameOutput != null)
					{
						for(int i = 0; i < previewHdSourceChanDestinations.Count; i++)
						{
							previewFrameOutput.Add(previewHdSourceChanDestinations[i]);
						}

						List<XElement> frameOutputs = previewFrameOutput.Descendants("destination").ToList();
						foreach (XElement destination in frameOutputs)
						{
							if (destination.Attribute("name") != null && destination.Attribute("name").Value !=
								"hd_output|4:video")
							{
								destination.SetAttributeValue("clocked", false);
							}
						}
					}
				}

				// The audio mixer gets the same regrouping, with fresh lists so that switcher
				// destinations are not appended here.
				if (requiresDualQuad && audioMixerModule != null)
				{
					XElement programFrameOutput = null;
					XElement frame2PreviewDest = null;
					hdSourceChanDestinations = new List<XElement>();
					previewHdSourceChanDestinations = new List<XElement>();
					List<XElement> outputs = audioMixerModule.Descendants("output").ToList();
					// Without dual quad link, outputs are picked by position in the list.
					// Unclocked hd_output destinations in the frame output at index 1 are moved
					// into the frame output at index 2, which becomes the target once it has any
					// destination. Matching destinations must carry a clocked attribute.
					if (!m_ProductConfig.SupportsDualQuadLink)
					{
						for (int i = 0; i < outputs.Count; i++)
						{
							string outputType = (string) outputs[i].Attribute("type");
							if (!string.IsNullOrEmpty(outputType) && outputType == "frame")
							{
								List<XElement> frameOutputs = outputs[i].Descendants("destination").ToList();
								for (int j = 0; j < frameOutputs.Count; j++)
								{
									if (frameOutputs[j].Attribute("name") != null &&
										frameOutputs[j].Attribute("name").Value.Contains("hd_output") &&
										frameOutputs[j].Attribute("clocked").Value == "false" && i == 1)
									{
										hdSourceChanDestinations.Add(frameOutputs[j]);
										frameOutputs[j].Remove();
									}
									else if (i == 2 && programFrameOutput == null)
									{
										programFrameOutput = outputs[i];
									}
								}
							}
						}
					}
					else
					{
						// With dual quad link, ports 0 and 1 are moved only when the name contains
						// "audio.sdi"; otherwise the same split as the switcher applies (0-3
						// program, 4-7 preview, 8-9 untouched). For example, "hd_output|1:video"
						// is skipped, while "hd_output|1:audio.sdi" goes to the program list.
						for (int i = 0; i < outputs.Count; i++)
						{
							string outputType = (string) outputs[i].Attribute("type");
							if (!string.IsNullOrEmpty(outputType) && outputType == "frame")
							{
								List<XElement> frameOutputs = outputs[i].Descendants("destination").ToList();
								for (int j = 0; j < frameOutputs.Count; j++)
								{
									Match portDestination = Regex.Match(frameOutputs[j].Attribute("name")?.Value??string.Empty, @"hd_output\|(\d):");
									if (portDestination.Success)
									{
										var destinationPortNumber = Components.UI.Controls.ControlsHelper.ToInteger(portDestination.Groups[1].Value);

										if(destinationPortNumber < 2 && !frameOutputs[j].Attribute("name").Value.Contains("audio.sdi"))
										{// match on Channel I, audio.sdi
											continue;
										}

										if (destinationPortNumber < 4)
										{// Match on channel I	
											hdSourceChanDestinations.Add(frameOutputs[j]);
										}
										else if (destinationPortNumber >= 8)
										{// match on any channel after channel II
											continue;
										}
										else
										{
											// match on channel II but not destProgram or destMixEffect
											previewHdSourceChanDestinations.Add(frameOutputs[j]);
										}
										frameOutputs[j].Remove();
									}
									// Targets are the first frame outputs holding a destination
									// whose name contains "preview" or "program". Destinations
									// skipped by continue above never reach this check.
									if (frame2PreviewDest == null && frameOutputs[j].Attribute("name")?.Value.Contains("preview")==true)
									{
										frame2PreviewDest = outputs[i];
									}
									else if (programFrameOutput == null && frameOutputs[j].Attribute("name")?.Value.Contains("program")==true)
									{
										programFrameOutput = outputs[i];
									}
								}
							}
						}
					}
					if (programFrameOutput != null)
					{
						for (int i = 0; i < hdSourceChanDestinations.Count; i++)
						{
							programFrameOutput.Add(hdSourceChanDestinations[i]);
						}
					}

					if (frame2PreviewDest!= null)
					{
						for (int i = 0; i < previewHdSourceChanDestinations.Count; i++)
						{
							frame2PreviewDest.Add(previewHdSourceChanDestinations[i]);
						}
					}
				}
				
				// Expands %AppDir% to the application base directory in each dir path under the
				// first directories element of m_Launcher. First() throws into the catch when
				// m_Launcher has no directories element.
				List<XElement> startupDirDescendants = m_Launcher.Descendants("directories").First().Descendants("dir").ToList();
				
				foreach (var xml in startupDirDescendants)
				{
					string dirValue = (string) xml.Attribute("path");
					if (dirValue != null && dirValue.Contains("%AppDir%"))
					{
						dirValue = dirValue.Replace("%AppDir%", AppDomain.CurrentDomain.BaseDirectory);
					}
					// A dir without a path attribute stays unchanged, since SetAttributeValue with
					// null removes an attribute that is already absent.
					xml.SetAttributeValue("path", dirValue);
				}
		
			}
			catch
			{
				result = false;
			}


			// Outside the try block: every parameters element of network output modules gets
			// bandwidth_scale from NDIOutCodecQuality, but only when the product config allows it.
			if (m_ProductConfig != null && m_ProductConfig.CanConfigureNDICodecQuality)
			{
				foreach (var xml in rootXml.Descendants("module"))
				{
					if (xml.Attribute("filename").Value.ToLower() == "module.network.output.x64.dll" ||
						xml.Attribute("filename").Value.ToLower() == "module.network.output.x86.dll")
					{
						foreach (var parameter in xml.Descendants("parameters"))
						{
							parameter.SetAttributeValue("bandwidth_scale", NDIOutCodecQuality.ToString());
						}
					}
				}
			}


			// Path.GetTempPath returns a path ending in a separator, so plain concatenation gives
			// a full file path.
			string tempPath = Path.GetTempPath() + LAUNCH_CONFIG_FILE_NAME;

			if (SaveWithoutXMLHeader(rootXml, tempPath) == false)
			{
				result = false;
			}

			// m_launcherPath is assigned even when the save failed; only the return value signals
			// the failure.
			m_launcherPath = tempPath;
			// The timecode rate is the exact ratio computed in double, for example 30000 / 1001 =
			// 29.97...
			TheTimecodeConfig.SetFrameRate(Convert.ToInt32(framrRateNumerator) / (double)Convert.ToInt32(framerateDenominator));
            return result;
		}
	

		
		/// <summary>
		/// Writes start, end and offset attributes to every settings element under output_format in
		/// m_Launcher, then saves to m_launcherPath. It relies on that path having been set by
		/// CreateLauncherScript.
		/// </summary>
		private void SetClockConfig()
		{
			// Variables to display the time from the clock.
			string startTimeAttribute = TheTimecodeConfig.StartTimeXMLReady; //"20:00:00";
			string endTimeAttribute = TheTimecodeConfig.EndTimeXMLReady; //"23:59:59";
			string timeCodeOffestValue = null;

			// Special case that forces the timecode to start at 12 hours if we're in 12-hour time zone but in the 24-hour time code debug setting.
			if (TheTimecodeConfig.IsTimeCodeOffsetBy12)
			{
				// Hours greater than 12 means 13:00 or later, and then the offset is 43200
				// seconds. Otherwise timeCodeOffestValue stays null, and SetAttributeValue removes
				// any existing timecode_offset.
				if (DateTime.Now.TimeOfDay.Hours > 12)
				{
					timeCodeOffestValue = ((int)TimeSpan.FromHours(12).TotalSeconds).ToString();
				}
			}

			foreach (XElement output in m_Launcher.Descendants("output_format"))
			{
				foreach (XElement setting in output.Descendants("settings"))
				{
					setting.SetAttributeValue("start_time", startTimeAttribute);
					setting.SetAttributeValue("end_time", endTimeAttribute);
					setting.SetAttributeValue("timecode_offset", timeCodeOffestValue);
				}
			}
			
			SaveWithoutXMLHeader(m_Launcher, m_launcherPath);
		}

		/// <summary>
		/// Stores the selected session index, plus the drive letter when the drive-based session
		/// list is showing, in the writable local machine key. Nothing is written when the key
		/// can't be opened or neither list is visible.
		/// </summary>
		private void SerializeSettings()
		{
			using (RegistryKey rk = GetLocalMachineRegistryKeyWritable(ADMIN_SCREEN_REGISTRY_PATH_VIZ, ADMIN_SCREEN_REGISTRY_PATH_NT))
			{
				if (rk != null)
				{
					if (TheOpenSessionBox.IsVisible)
					{
						rk.SetValue("session_index", TheOpenSessionBox.SelectedIndex);
					}
					else if (DriveSessionsControl_850.IsVisible)
					{
						if (DriveSessionsControl_850.currentdrive != null)
						{
							rk.SetValue("session_index", DriveSessionsControl_850.currentdrive.TheOpenSessionBox.SelectedIndex);
							rk.SetValue("session_drive", DriveSessionsControl_850.currentdrive.TheOpenSessionBox.DriveLetter);
						}
					}
				}
			}
		}

		private enum LiveTabStatus
		{// handle edge case where operator closes TC Admin Panel when the Live Page is launched but not visible (because XD is not ready for display yet) and the TC App locks up
			NotWaitingOnLiveTab,// normal state when premium co-stacking mode is off
			/// <summary>
			/// Set by Start after launching anything but a child window. The watcher thread counts
			/// time in this state, and ActivateThis or a three-minute timeout returns it to
			/// NotWaitingOnLiveTab.
			/// </summary>
			WaitingOnLiveTabToOpen,
			LiveTabOpen
		}

		/// <summary>
		/// Launches as AppType.Other: the quoted launch file path is the only argument, and the
		/// working directory is the application's folder.
		/// </summary>
		private void Start(string applicationPath)
		{
			Start(applicationPath, AppType.Other);
		}

		/// <summary>
		/// Tears down the registration object, open PDFs and drive monitoring, and saves the
		/// session selection first. This happens even when m_launcherPath is empty and nothing is
		/// launched.
		/// </summary>
		private void Start(string applicationPath, AppType appType)
		{
			var savedProductCat = FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject().ProductCategory();
			FrameWork.Versions.Base.CLR.Registration.KillRegistrationObject();

			SystemUtilities.KillAllPDFs();
			SerializeSettings();
			DiskManager.Inst.DriveMonitoring_Stop();

			if (!string.IsNullOrEmpty(m_launcherPath))
			{
				m_ProductConfig.CustomizeLauncherScript(m_launcherPath, m_SessionsPath, m_SessionName);

				if (appType != AppType.ChildWindow &&  appType != AppType.AddOn)
				{
					// show a loading screen or something
					CreateAppSplashScreen();
				}

				// The lock keeps HasAppProcessExited, called from the watcher thread, from reading
				// m_AppProcess while it is being replaced.
				lock (m_AppProcessLock)
				{
					m_AppProcess = new Process();
					m_AppProcess.StartInfo.FileName = applicationPath;
					// Argument forms: Old passes only the quoted file name and runs in the temp
					// folder. XD passes the quoted full path plus /product= and the product name.
					// All others pass the quoted full path and run in the application's folder.
					// NoLauncherXML then has its arguments cleared below.
					if (appType == AppType.Old)
					{
						m_AppProcess.StartInfo.Arguments = "\"" + Path.GetFileName(m_launcherPath) + "\"";
						m_AppProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(m_launcherPath);
					}
					else if (appType == AppType.XD)
					{
						m_AppProcess.StartInfo.Arguments = "\"" + m_launcherPath + "\"" + " /product=" + m_ProductConfig.Name;
					}
					else
					{
						m_AppProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(applicationPath);
						m_AppProcess.StartInfo.Arguments = "\"" + m_launcherPath + "\"";
					}

					if (appType == AppType.ChildWindow)
					{
						m_AppProcess.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
					}
					else
					{
						m_AppProcess.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
					}
					if (appType == AppType.NoLauncherXML)
					{
						m_AppProcess.StartInfo.Arguments = string.Empty;
					}

					// This second assignment decides the final window style: ChildWindow,
					// NoLauncherXML and AddOn start normal, and everything else starts maximized.
					if (appType == AppType.ChildWindow || appType == AppType.NoLauncherXML || appType == AppType.AddOn)
					{
						m_AppProcess.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
					}
					else
					{
						m_AppProcess.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
					}
					
					m_AppProcess.StartInfo.CreateNoWindow = false;
					m_AppProcess.Start();
				}

				// Child windows leave the panel as it is; other launches hide it and start waiting
				// for the app's live tab.
				if (appType != AppType.ChildWindow)
				{

					HideThis(1000);
					m_TimeElapsedWaitingForLiveTabToOpen = 0;
					m_LiveTabStatus = LiveTabStatus.WaitingOnLiveTabToOpen;
					IntPtr windowHandle = new WindowInteropHelper(App.Current.MainWindow).Handle;

					// The watcher thread is created only when none exists yet. As a background
					// thread, it doesn't keep the launcher process alive.
					if (m_HideWindowsThread == null)
					{
						m_HideWindowsThread = new Thread(delegate ()
						{// this thread waits for the app process to exit and then brings up the control panel again, hiding the Admin Panel temporarily so it can't be used while the app is on top
							while (HasAppProcessExited() == false)
							{
								// Each 100 ms poll adds 100 to the counter, and past 180000 ms the
								// wait for the live tab is abandoned.
								if (m_LiveTabStatus == LiveTabStatus.WaitingOnLiveTabToOpen)
								{
									m_TimeElapsedWaitingForLiveTabToOpen += 100;
									if (m_TimeElapsedWaitingForLiveTabToOpen > (TimeSpan.FromMinutes(1).TotalMilliseconds * 3))
									{// Been waiting for 3 minutes.. this state is for premium co-stack mode only, if the Live Page hasn't come up in over 3 minutes then something is wrong .. break out of this state and go back to normal operation
										m_TimeElapsedWaitingForLiveTabToOpen = 0;
										m_LiveTabStatus = LiveTabStatus.NotWaitingOnLiveTab;
									}
								}

								Thread.Sleep(100);
							}// end loop

							// After the app exits, the panel returns one second later unless the
							// launcher is shutting down.
							if (m_IsExiting == false)
							{							
								m_LiveTabStatus = LiveTabStatus.NotWaitingOnLiveTab;
								Thread.Sleep(1000);// wait for XD's shutdown process to truly finish by waiting a short time
								ActivateThis();
							}

							// This loop runs only if m_AppProcess now refers to a process that is
							// still running, since the loop above ended when it had exited. While
							// it runs, it reshows the panel and splash screens every 100 ms.
							while (HasAppProcessExited() == false)
							{
								ShowAll();
								Thread.Sleep(100);
							}

						});
						m_HideWindowsThread.Name = "AdminPanelSplashProcessor";
						m_HideWindowsThread.IsBackground = true;
						m_HideWindowsThread.Start();
					}

				}
				// Mouse input to the panel is blocked from here on. The thread below runs the
				// cleanup on the UI thread after ten seconds.
				IsHitTestVisible = false;
				Thread waitThread = new Thread(delegate ()
				{
					// Wait 10 seconds and clean up the app process so that if the operator launches the app they must go through the Admin Panel again

					// But wait! if the user goes to drive management and runs demo mode, then we are relaunching XD with demo mode as we speak, so kill this thread and don't cleanup this admin panel and the app process we are relaunching with demo mode..the demo mode button handler will relaunch XD and demo mode
					DateTime start = DateTime.Now;
					// Polls every 100 ms for up to 10 seconds. If demo mode is set meanwhile, the
					// thread returns without cleaning up.
					while ((DateTime.Now - start).TotalSeconds < 10)
					{
						// don't kill this thread if demo mode is going to restart the app with its own split xml demo mode app launch
						if (((MainWindow)App.Current.MainWindow).m_IsDemoMode)
						{
							return;
						}

						Thread.Sleep(100);
					}

					App.Current.MainWindow.Dispatcher.Invoke(DispatcherPriority.Normal,
						((Action)(() =>
						{
							// Clean up on app exit
							FrameWork.Versions.Base.CLR.Registration.KillRegistrationObject();
							CleanupAfterEXEClose();
						})));
				});

				waitThread.IsBackground = true;
				waitThread.Start();
				

			}

		}

		/// <summary>
		/// Reads Process.HasExited under m_AppProcessLock so the watcher thread sees a fully
		/// assigned process object.
		/// </summary>
		private bool HasAppProcessExited()
		{
			bool result = false;

			lock (m_AppProcessLock)
			{
				result = m_AppProcess.HasExited;
			}
			
			return result;
		}

		/// <summary>
		/// Dispatcher.Invoke blocks the caller until the window has been fitted to the primary
		/// screen and shown.
		/// </summary>
		private void ShowThis()
		{
			this.Dispatcher.Invoke(DispatcherPriority.Background,	((Action)(() =>
			{
				AdjustDisplaySetting();
				Show();

			})));

		}
		/// <summary>
		/// For each screen index, reshows active app splash windows and the other-screen splash,
		/// then the panel itself. Nothing happens once m_IsExiting is set.
		/// </summary>
		private void ShowAll()
		{
			this.Dispatcher.Invoke(DispatcherPriority.Background, ((Action)(() =>
			{

				if (m_IsExiting == false)
				{
					for (int i = 0; i < Screen.AllScreens.Count(); i++)
					{
						if (m_appSplashList[i] != null && m_appSplashList[i].IsActive)
						{
							m_appSplashList[i].Show();
						}
						if (m_otherScreensSplashList[i] != null)
						{
							m_otherScreensSplashList[i].Show();
						}
					}
					Show();
				}
			})));
		}

		/// <summary>
		/// On the primary screen, the first non-null app splash is copied into that screen's slot
		/// and moved there, so two slots can reference the same window. For example, with the
		/// splash at index 0 and the primary screen at index 1, slots 0 and 1 both hold it. Other
		/// screens show their own other-screen splash.
		/// </summary>
		private void ShowAllSplashScreens()
		{

			this.Dispatcher.Invoke(DispatcherPriority.Background, ((Action)(() =>
			{
				
				if (m_IsExiting == false)
				{
					for (int i = 0; i < Screen.AllScreens.Count(); i++)
					{
						Screen screen = Screen.AllScreens[i];
						if (screen.Primary)
						{
							if (i < m_appSplashList.Length)
							{
								for (int j = 0; j < m_appSplashList.Length; j++)
								{
									if (m_appSplashList[j] != null)
									{
										m_appSplashList[i] = m_appSplashList[j];
										IxtezoSplashWindow.MoveSplashScreen(m_appSplashList[i], screen);
										m_appSplashList[i].Show();
										break;
									}
								}
							}
						}
						else
						{
							if (i < m_otherScreensSplashList.Length && m_otherScreensSplashList[i] != null)
							{
								IxtezoSplashWindow.MoveSplashScreen(m_otherScreensSplashList[i], screen);
								m_otherScreensSplashList[i].Show();
							}
						}
					}
				}
			})));
		}
		/// <summary>
		/// Each app splash slot within range is hidden, closed and cleared, so a later ShowAll
		/// finds nothing to reshow in those slots.
		/// </summary>
		private void HideAppSplashScreen()
		{
			this.Dispatcher.Invoke(DispatcherPriority.Background, ((Action)(() =>
			{
				for (int i = 0; i < Screen.AllScreens.Count(); i++)
				{
					if (i < m_appSplashList.Length && m_appSplashList[i] != null)
					{
						m_appSplashList[i].Hide();
						m_appSplashList[i].Close();
						m_appSplashList[i] = null;
					}
				}
			})));
		}
		
		/// <summary>
		/// Blocks the calling thread, polling every 150 ms, until a primary screen is reported.
		/// </summary>
		private void AdjustDisplaySetting()
		{
			// Check if screen widget is null (has been for some customers, not sure why)
			while (Screen.PrimaryScreen == null)
			{
				System.Threading.Thread.Sleep(150);
			}

			// With the unified display manager, the window is hidden, set to normal state, placed
			// at 0,0 and sized to the primary display's current bounds.
			if (Framework.UI.UnifiedDisplayManager.DisplayManager.CanUseUdm && Framework.UI.UnifiedDisplayManager.DisplayManager.GetPrimaryDisplay != null)
			{
				this.Hide();
				m_MainWindowIsHidden = true;
				this.WindowState = WindowState.Normal;
 				
				Size size = Framework.UI.UnifiedDisplayManager.DisplayManager.GetPrimaryDisplay.GetCurrentBounds.Size;
				this.Top = 0; 
				this.Left = 0; 

				// A dimension that already matches gets 0.01 added, so the assigned value always
				// differs from the current one. A 1920-wide window on a 1920-wide display is set
				// to 1920.01.
				double oldIncrement = this.Width == size.Width ? .01 : 0;
				double newIncrement = this.Height == size.Height ? .01 : 0;

				this.Width = size.Width + oldIncrement;
				this.Height = size.Height + newIncrement;
				
			}
			else if (this.Left != Screen.PrimaryScreen.Bounds.Left || this.Top != Screen.PrimaryScreen.Bounds.Top ||
				this.Width != Screen.PrimaryScreen.Bounds.Width || this.Height != Screen.PrimaryScreen.Bounds.Height)
			{
				// This branch runs only when the window's position or size differs from the
				// primary screen's bounds. The same 0.01 rule then applies only to whichever
				// dimension already matches.
				this.Hide();
				m_MainWindowIsHidden = true;
				this.WindowState = WindowState.Normal;
				this.Left = Screen.PrimaryScreen.Bounds.Left;
				this.Top = Screen.PrimaryScreen.Bounds.Top;

				double oldIncrement = this.Width == Screen.PrimaryScreen.Bounds.Width ? .01 : 0;
				double newIncrement = this.Height == Screen.PrimaryScreen.Bounds.Height ? .01 : 0;

				this.Width = Screen.PrimaryScreen.Bounds.Width + oldIncrement;
				this.Height = Screen.PrimaryScreen.Bounds.Height + newIncrement;
				
			}
		}
		
		/// <summary>
		/// Destroys the app splash screens first. Then, on the UI thread, it fits and shows the
		/// panel, clears the hidden flag and the live-tab wait, and reloads the user from disk.
		/// </summary>
		private void ActivateThis()
		{
			DestroyAppSplashScreen();
			this.Dispatcher.Invoke(DispatcherPriority.Background, ((Action)(() =>
			{
				AdjustDisplaySetting();
				Show();
				m_MainWindowIsHidden = false;
				m_LiveTabStatus = LiveTabStatus.NotWaitingOnLiveTab;

				UserHandler.GetUserHandler().LoadUserFromDisk();
			})));
		}

		
		/// <summary>
		/// Hides the panel and every splash window within the array bounds; does nothing once
		/// m_IsExiting is set.
		/// </summary>
		private void HideAll()
		{
			this.Dispatcher.Invoke(DispatcherPriority.Background, ((Action)(() =>
			{
				if (m_IsExiting == false)
				{
					Hide();

					for (int i = 0; i < Screen.AllScreens.Count(); i++)
					{
						if (i < m_appSplashList.Length && m_appSplashList[i] != null)
						{
							m_appSplashList[i].Hide();
						}
						if (i < m_otherScreensSplashList.Length && m_otherScreensSplashList[i] != null)
						{
							m_otherScreensSplashList[i].Hide();
						}
					}
				}
			})));
		}
	}
}

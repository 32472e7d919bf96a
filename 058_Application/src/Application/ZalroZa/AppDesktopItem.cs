/*
 * Models one launchable desktop application chosen by its ApplicationType. The type-and-id
 * constructor first resolves two static base folders shared by all items. It then fills the
 * display fields and a list of candidate executables, whose folders come from registry values, the
 * user profile or fixed locations. ValidateAppDesktopItem must run next: it checks which candidate
 * files exist, applies registry or folder fallbacks for a few types when none do, moves the
 * preferred flag off a missing candidate, and records whether the app is running. The path,
 * process-name, running-check and kill methods then all act on the first candidate flagged
 * PreferredExecutable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
namespace Application.ZalroZa
{
	public class AppDesktopItem
	{
		/// <summary>
		/// Shared by every item and filled by the type-and-id constructor only while empty, so an
		/// empty result from GetNDIToolsPath is retried on the next construction; the NDI_ folders
		/// are built under it.
		/// </summary>
		public static string NDIToolsPath { get; set; } = string.Empty;
		/// <summary>
		/// User profile folder, shared and filled the same way as NDIToolsPath; GetApplicationPath
		/// builds the Zoom and Opera folders under it.
		/// </summary>
		public static string UsersDirectory { get; set; } = string.Empty;

		public int ID { get; set; }
		public ApplicationType AppType { get; set; }
		public string DisplayName { get; set; }
		/// <summary>
		/// Candidates in list order; the first entry with PreferredExecutable set is the one that
		/// every path, process and kill method uses.
		/// </summary>
		public List<AppDesktopExecutable> AppDesktopExecutables { get; set; }
		/// <summary>
		/// Set to true only by the Zoom branch of SetAllProperties.
		/// </summary>
		public bool NoExe { get; set; }
		/// <summary>
		/// ValidateAppDesktopItem only ever sets this to true, so a true value from an earlier call
		/// survives later calls.
		/// </summary>
		public bool IsAppItemValid { get; set; }
		/// <summary>
		/// Snapshot taken at the end of ValidateAppDesktopItem; the parameterless IsProcessRunning
		/// checks live and does not update it.
		/// </summary>
		public bool IsRunning { get; set; }
		public bool InitiatingNewProcess { get; set; }
		public Thickness ButtonMargin { get; set; }
		public string ImageSource { get; set; }

		/// <summary>
		/// Leaves the executable list empty and the static folders untouched, so
		/// ValidateAppDesktopItem returns false until entries are added.
		/// </summary>
		public AppDesktopItem()
		{
			AppDesktopExecutables = new List<AppDesktopExecutable>();
		}

		/// <summary>
		/// Builds a fully described item for one type; Id is stored as given, with no uniqueness
		/// check.
		/// </summary>
		public AppDesktopItem(ApplicationType appType, int Id)
		{
			AppDesktopExecutables = new List<AppDesktopExecutable>();

			AppType = appType;
			ID = Id;

			// These two static folders must be filled before SetApplicationPath runs, because
			// GetApplicationPath reads them while building each candidate's folder.
			if (string.IsNullOrEmpty(NDIToolsPath))
				NDIToolsPath = GetNDIToolsPath();

			if (string.IsNullOrEmpty(UsersDirectory))
				UsersDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

			// SetAllProperties touches only display fields, so its place relative to
			// SetApplicationPath does not matter; a type with no branch leaves DisplayName and
			// ImageSource null and adds no executables.
			SetAllProperties();
			SetApplicationPath();
		}

		/// <summary>
		/// Tries the install-folder value of an uninstall registry entry first, then scans
		/// versioned folders; any exception produces an empty string.
		/// </summary>
		public static string GetNDIToolsPath()
		{
			string keyName = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{35D49334-910D-4519-B971-C7B604214855}_is1";
			try
			{
				// Registry.GetValue returns null only when the key itself is absent, so only then
				// does the folder scan run; a key without this value returns the empty default as
				// the result.
				object value = Registry.GetValue(keyName, "Inno Setup: App Path", "");
				if (value != null)
					return value.ToString();

				string NDIDirectory = @"C:\Program Files\NDI\";
				string NDITools5Path = string.Empty;
				// Each existing folder overwrites the previous match, so the highest version wins:
				// with folders for 5 and 6 present the result is the one for 6, and with none it
				// is empty.
				for (int version = 5; version <= 12; version++)
				{
					string directory = Path.Combine(NDIDirectory, $"NDI {version} Tools");
					if (Directory.Exists(directory))
					{
						NDITools5Path = directory;
					}
				}
				return NDITools5Path;
			}
			catch { }
			return string.Empty;
		}

		/// <summary>
		/// Picks the display name, button margin and image path for the item's type; every branch
		/// uses the same margin.
		/// </summary>
		public void SetAllProperties()
		{
			if (AppType == ApplicationType.Microsoft_Teams)
			{
				DisplayName = "Microsoft® Teams";
				ButtonMargin = new Thickness(8, 0, 0, 0);
				ImageSource = "./Images/TeamsForLife.png";
			}
			else if (AppType == ApplicationType.Zoom)
			{
				NoExe = true;
				DisplayName = "Zoom Workplace";
				ButtonMargin = new Thickness(8, 0, 0, 0);
				ImageSource = "./Images/Zoom.png";
			}
			else if (AppType == ApplicationType.LAMA_Connect)
			{
				DisplayName = "LAMA® Connect";
				ButtonMargin = new Thickness(8, 0, 0, 0);
				ImageSource = "./Images/LAMAConnect3.png";
			}
			else if (AppType == ApplicationType.LAMA_Mix)
			{
				DisplayName = "LAMA® Mix";
				ButtonMargin = new Thickness(8, 0, 0, 0);
				ImageSource = "./Images/LAMAMix3.png";
			}

			else if (AppType == ApplicationType.SnsSharebrowser)
			{
				DisplayName = "SharedBrowser";
				ButtonMargin = new Thickness(8, 0, 0, 0);
				ImageSource = "./Images/SNS.png";
			}
			else if (AppType == ApplicationType.Chrome)
			{
				DisplayName = "Google® Chrome";
				ButtonMargin = new Thickness(8, 0, 0, 0);
				ImageSource = "./Images/Chrome.png";
			}
			else if (AppType == ApplicationType.Edge)
			{
				DisplayName = "Microsoft® Edge";
				ButtonMargin = new Thickness(8, 0, 0, 0);
				ImageSource = "./Images/MicrosoftEdge.png";
			}
			else if (AppType == ApplicationType.Firefox)
			{
				DisplayName = "Firefox";
				ButtonMargin = new Thickness(8, 0, 0, 0);
				ImageSource = "./Images/Firefox.png";
			}
			else if (AppType == ApplicationType.Brave)
			{
				DisplayName = "Brave";
				ButtonMargin = new Thickness(8, 0, 0, 0);
				ImageSource = "./Images/Brave.png";
			}
			else if (AppType == ApplicationType.Opera)
			{
				DisplayName = "Opera";
				ButtonMargin = new Thickness(8, 0, 0, 0);
				ImageSource = "./Images/Opera.png";
			}

			else if (AppType == ApplicationType.NDI_Tools)
			{
				DisplayName = "NDI Tools";
				ButtonMargin = new Thickness(8, 0, 0, 0);
				ImageSource = "./Images/NDI_Tools.ico";
			}
			else if (AppType == ApplicationType.NDI_Webcam)
			{
				DisplayName = "NDI Webcam";
				ButtonMargin = new Thickness(8, 0, 0, 0);
				ImageSource = "./Images/WebCam.ico";
			}
			else if (AppType == ApplicationType.NDI_StudioMonitor)
			{
				DisplayName = "NDI Studio Monitor";
				ButtonMargin = new Thickness(8, 0, 0, 0);
				ImageSource = "./Images/StudioMonitor.ico";
			}
			else if (AppType == ApplicationType.NDI_ScreenCapture)
			{
				DisplayName = "NDI Screen Capture";
				ButtonMargin = new Thickness(8, 0, 0, 0);
				ImageSource = "./Images/ScreenCapture.ico";
			}
			else if (AppType == ApplicationType.NDI_TestPatterns)
			{
				DisplayName = "NDI Test Patterns";
				ButtonMargin = new Thickness(8, 0, 0, 0);
				ImageSource = "./Images/TestPatterns.ico";
			}
			else if (AppType == ApplicationType.NDI_AccessManager)
			{
				DisplayName = "NDI Access Manager";
				ButtonMargin = new Thickness(8, 0, 0, 0);
				ImageSource = "./Images/AccessManager.ico";
			}
			else if (AppType == ApplicationType.NDI_Bridge)
			{
				DisplayName = "NDI Bridge";
				ButtonMargin = new Thickness(8, 0, 0, 0);
				ImageSource = "./Images/Bridge.ico";
			}
			else if (AppType == ApplicationType.NDI_Remote)
			{
				DisplayName = "NDI Remote";
				ButtonMargin = new Thickness(8, 0, 0, 0);
				ImageSource = "./Images/Remote.ico";
			}
			else if (AppType == ApplicationType.NDI_Router)
			{
				DisplayName = "NDI Router";
				ButtonMargin = new Thickness(8, 0, 0, 0);
				ImageSource = "./Images/Router.ico";
			}
		}

		/// <summary>
		/// Appends the candidate executables for the type, each with its folder taken from
		/// GetApplicationPath. ProcessName is the file name without .exe because
		/// Process.GetProcessesByName matches on that form. Each call appends again, so calling it
		/// twice duplicates the entries.
		/// </summary>
		public void SetApplicationPath()
		{
			if (AppType == ApplicationType.Microsoft_Teams)
			{
				AppDesktopExecutable appDesktopExecutable = new AppDesktopExecutable()
				{
					AppDesktopPath = GetApplicationPath(),
					AppExecutable = "ms-teams.exe",
					ProcessName = "ms-teams",
					PreferredExecutable = true
				};
				AppDesktopExecutables.Add(appDesktopExecutable);
			}
			else if (AppType == ApplicationType.Zoom)
			{
				AppDesktopExecutable appDesktopExecutable = new AppDesktopExecutable()
				{
					AppDesktopPath = GetApplicationPath(),
					AppExecutable = "Zoom.exe",
					ProcessName = "Zoom",
					PreferredExecutable = true
				};
				AppDesktopExecutables.Add(appDesktopExecutable);
			}
			else if (AppType == ApplicationType.LAMA_Connect)
			{
				AppDesktopExecutable appDesktopExecutable = new AppDesktopExecutable()
				{
					AppDesktopPath = GetApplicationPath(),
					AppExecutable = "LAMAConnect.exe",
					ProcessName = "LAMAConnect",
					PreferredExecutable = true
				};
				AppDesktopExecutables.Add(appDesktopExecutable);
			}
			else if (AppType == ApplicationType.LAMA_Mix)
			{
				AppDesktopExecutable appDesktopExecutable = new AppDesktopExecutable()
				{
					AppDesktopPath = GetApplicationPath(),
					AppExecutable = "LAMA Mix.exe",
					ProcessName = "LAMA Mix",
					PreferredExecutable = true
				};
				AppDesktopExecutables.Add(appDesktopExecutable);
			}
			else if (AppType == ApplicationType.SnsSharebrowser)
			{
				AppDesktopExecutable appDesktopExecutable = new AppDesktopExecutable()
				{
					AppDesktopPath = GetApplicationPath(),
					AppExecutable = "ShareBrowser.exe",
					ProcessName = "ShareBrowser",
					PreferredExecutable=true
				};
				AppDesktopExecutables.Add(appDesktopExecutable);
			}
			else if (AppType == ApplicationType.Chrome)
			{
				AppDesktopExecutable appDesktopExecutable = new AppDesktopExecutable()
				{
					AppDesktopPath = GetApplicationPath(),
					AppExecutable = "chrome.exe",
					ProcessName = "chrome",
					PreferredExecutable = true
				};
				AppDesktopExecutables.Add(appDesktopExecutable);
			}
			else if (AppType == ApplicationType.Edge)
			{
				// Only this entry gets launch arguments; every other candidate keeps the empty
				// default.
				AppDesktopExecutable appDesktopExecutable = new AppDesktopExecutable()
				{
					AppDesktopPath = GetApplicationPath(),
					AppExecutable = "msedge.exe",
					ExecutableArguments = "--profile-directory=Default",
					ProcessName = "msedge",
					PreferredExecutable = true
				};
				AppDesktopExecutables.Add(appDesktopExecutable);
			}
			else if (AppType == ApplicationType.Firefox)
			{
				AppDesktopExecutable appDesktopExecutable = new AppDesktopExecutable()
				{
					AppDesktopPath = GetApplicationPath(),
					AppExecutable = "firefox.exe",
					ProcessName = "firefox",
					PreferredExecutable = true
				};
				AppDesktopExecutables.Add(appDesktopExecutable);
			}
			else if (AppType == ApplicationType.Brave)
			{
				AppDesktopExecutable appDesktopExecutable = new AppDesktopExecutable()
				{
					AppDesktopPath = GetApplicationPath(),
					AppExecutable = "brave.exe",
					ProcessName = "brave",
					PreferredExecutable = true
				};
				AppDesktopExecutables.Add(appDesktopExecutable);
			}
			else if (AppType == ApplicationType.Opera)
			{
				AppDesktopExecutable appDesktopExecutable = new AppDesktopExecutable()
				{
					AppDesktopPath = GetApplicationPath(),
					AppExecutable = "opera.exe",
					ProcessName = "opera",
					PreferredExecutable = true
				};
				AppDesktopExecutables.Add(appDesktopExecutable);
			}
			else if (AppType == ApplicationType.NDI_Tools)
			{
				AppDesktopExecutable appDesktopExecutable = new AppDesktopExecutable()
				{
					AppDesktopPath = GetApplicationPath(),
					AppExecutable = "NDI Launcher.exe",
					ProcessName = "NDI Launcher",
					PreferredExecutable = true
				};
				AppDesktopExecutables.Add(appDesktopExecutable);
			}
			else if (AppType == ApplicationType.NDI_Webcam)
			{
				AppDesktopExecutable appDesktopExecutable = new AppDesktopExecutable()
				{
					AppDesktopPath = GetApplicationPath(),
					AppExecutable = "Webcam.exe",
					ProcessName = "Webcam",
					PreferredExecutable = true
				};
				AppDesktopExecutables.Add(appDesktopExecutable);
			}
			else if (AppType == ApplicationType.NDI_StudioMonitor)
			{
				AppDesktopExecutable appDesktopExecutable = new AppDesktopExecutable()
				{
					AppDesktopPath = GetApplicationPath(),
					AppExecutable = "Application.Network.StudioMonitor.x64.exe",
					ProcessName = "Application.Network.StudioMonitor.x64",
					PreferredExecutable = true
				};
				AppDesktopExecutables.Add(appDesktopExecutable);
			}
			else if (AppType == ApplicationType.NDI_ScreenCapture)
			{
				// Two candidates: the first starts as preferred, and the second is an alternative
				// that ValidateAppDesktopItem promotes when the first file is missing and the
				// second exists.
				AppDesktopExecutable appDesktopExecutable = new AppDesktopExecutable()
				{
					AppDesktopPath = GetApplicationPath(),
					AppExecutable = "Application.Network.ScanConverter2.x64.exe",
					ProcessName = "Application.Network.ScanConverter2.x64",
					PreferredExecutable = true
				};
				AppDesktopExecutables.Add(appDesktopExecutable);
				appDesktopExecutable = new AppDesktopExecutable()
				{
					AppDesktopPath = GetApplicationPath(),
					AppExecutable = "Application.Network.ScanConverterHX.x64.exe",
					ProcessName = "Application.Network.ScanConverterHX.x64",
					PreferredExecutable = false
				};
				AppDesktopExecutables.Add(appDesktopExecutable);
			}
			else if (AppType == ApplicationType.NDI_TestPatterns)
			{
				AppDesktopExecutable appDesktopExecutable = new AppDesktopExecutable()
				{
					AppDesktopPath = GetApplicationPath(),
					AppExecutable = "Application.Network.TestPatterns.exe",
					ProcessName = "Application.Network.TestPatterns",
					PreferredExecutable = true
				};
				AppDesktopExecutables.Add(appDesktopExecutable);
			}
			else if (AppType == ApplicationType.NDI_AccessManager)
			{
				AppDesktopExecutable appDesktopExecutable = new AppDesktopExecutable()
				{
					AppDesktopPath = GetApplicationPath(),
					AppExecutable = "Application.NdiGroupEditor.exe",
					ProcessName = "Application.NdiGroupEditor",
					PreferredExecutable = true
				};
				AppDesktopExecutables.Add(appDesktopExecutable);
			}
			else if (AppType == ApplicationType.NDI_Bridge)
			{
				AppDesktopExecutable appDesktopExecutable = new AppDesktopExecutable()
				{
					AppDesktopPath = GetApplicationPath(),
					AppExecutable = "Application.NDI.Bridge.UI.exe",
					ProcessName = "Application.NDI.Bridge.UI",
					PreferredExecutable = true
				};
				AppDesktopExecutables.Add(appDesktopExecutable);
			}
			else if (AppType == ApplicationType.NDI_Remote)
			{
				AppDesktopExecutable appDesktopExecutable = new AppDesktopExecutable()
				{
					AppDesktopPath = GetApplicationPath(),
					AppExecutable = "Application.RemoteConnectionManager.exe",
					ProcessName = "Application.RemoteConnectionManager",
					PreferredExecutable = true
				};
				AppDesktopExecutables.Add(appDesktopExecutable);
			}
			else if (AppType == ApplicationType.NDI_Router)
			{
				AppDesktopExecutable appDesktopExecutable = new AppDesktopExecutable()
				{
					AppDesktopPath = GetApplicationPath(),
					AppExecutable = "Application.NDI.Router.exe",
					ProcessName = "Application.NDI.Router",
					PreferredExecutable = true
				};
				AppDesktopExecutables.Add(appDesktopExecutable);
			}
		}

		/// <summary>
		/// Returns a folder, never the file. Microsoft_Teams and Edge read the registry App Paths
		/// entry, Zoom and Opera sit under the user profile, the NDI_ types are subfolders of
		/// NDIToolsPath, and the rest are fixed folders. If NDIToolsPath is empty, Path.Combine
		/// yields just the bare subfolder, e.g. "Webcam", which is a relative path.
		/// </summary>
		public string GetApplicationPath()
		{
			if (AppType == ApplicationType.Microsoft_Teams)
				return ReadRegistryValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\App Paths\ms-teams.exe", "Path");
			else if (AppType == ApplicationType.Zoom)
				return $@"{UsersDirectory}\AppData\Roaming\Zoom\bin\";
			else if (AppType == ApplicationType.LAMA_Connect)
				return @"C:\Program Files\LAMA\Lama Connect";
			else if (AppType == ApplicationType.LAMA_Mix)
				return @"C:\Program Files\LAMA\LAMA Mix";

			else if (AppType == ApplicationType.NDI_Tools)
				return NDIToolsPath;
			else if (AppType == ApplicationType.NDI_Webcam)
				return Path.Combine(NDIToolsPath, "Webcam");
			else if (AppType == ApplicationType.NDI_StudioMonitor)
				return Path.Combine(NDIToolsPath, "Studio Monitor");
			else if (AppType == ApplicationType.NDI_ScreenCapture)
				return Path.Combine(NDIToolsPath, "Screen Capture");
			else if (AppType == ApplicationType.NDI_TestPatterns)
				return Path.Combine(NDIToolsPath, "Test Patterns");
			else if (AppType == ApplicationType.NDI_AccessManager)
				return Path.Combine(NDIToolsPath, "Access Manager");
			else if (AppType == ApplicationType.NDI_Bridge)
				return Path.Combine(NDIToolsPath, "Bridge");
			else if (AppType == ApplicationType.NDI_Remote)
				return Path.Combine(NDIToolsPath, "Remote");
			else if (AppType == ApplicationType.NDI_Router)
				return Path.Combine(NDIToolsPath, "Router");

			else if (AppType == ApplicationType.SnsSharebrowser)
				return @"C:\Program Files\ShareBrowser\Client";

			else if (AppType == ApplicationType.Chrome)
				return @"C:\Program Files\Google\Chrome\Application";
			else if (AppType == ApplicationType.Edge)
				return ReadRegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\msedge.exe", "Path");
			else if (AppType == ApplicationType.Firefox)
				return @"C:\Program Files\Mozilla Firefox\";
			else if (AppType == ApplicationType.Brave)
				return @"C:\Program Files\BraveSoftware\Brave-Browser\Application";
			else if (AppType == ApplicationType.Opera)
				return $@"{UsersDirectory}\AppData\Local\Programs\Opera";

			// Every type handled by SetApplicationPath has a branch above, so this empty result
			// comes only from a direct call with another type.
			return string.Empty;
		}

		/// <summary>
		/// Returns the value as text, or an empty string when the key is missing (GetValue gives
		/// null), when the value is missing (the empty default), or when the read throws; callers
		/// cannot tell these cases apart.
		/// </summary>
		public string ReadRegistryValue(string registryKey, string valueName)
		{
			try
			{
				object value = Registry.GetValue(registryKey, valueName, "");
				if (value != null)
					return value.ToString();
			}
			catch { }
			return string.Empty;
		}

		/// <summary>
		/// Works in four steps that must stay in this order. It marks the candidates whose file
		/// exists, tries type-specific fallbacks if none did, moves the preferred flag off a
		/// missing candidate, and records whether the preferred process is running.
		/// </summary>
		public bool ValidateAppDesktopItem()
		{
			if (AppDesktopExecutables.Count == 0)
				return false;

			foreach (var appDesktopExecutable in AppDesktopExecutables)
			{
				// If the folder is empty, Path.Combine leaves only the file name, and File.Exists
				// resolves that against the current directory.
				if (File.Exists(Path.Combine(appDesktopExecutable.AppDesktopPath, appDesktopExecutable.AppExecutable)))
				{
					appDesktopExecutable.IsAppDesktopPathValid = true;
					IsAppItemValid = true;
				}
			}

			// Fallbacks run only when no listed file exists; each one rewrites the folder of the
			// first candidate and marks it valid and preferred.
			if (!IsAppItemValid)
			{
				if (AppType == ApplicationType.Microsoft_Teams)
				{
					// Fallback for Teams installed as a packaged app; a missing or unreadable
					// folder leaves the item invalid.
					List<string> msTeamsJsonFolders = new List<string>();
					try
					{
						// Only top-level folders are searched; an exception here, such as denied
						// access, is swallowed by the catch below and leaves the list empty.
						string[] folders = Directory.GetDirectories(@"C:\Program Files\WindowsApps\", "MSTeams_*", SearchOption.TopDirectoryOnly);
						foreach (var folder in folders)
						{
							int fileCount = Directory.GetFiles(folder, "ms-teams.exe").Length;
							if (fileCount > 0 && !msTeamsJsonFolders.Contains(folder))
								msTeamsJsonFolders.Add(folder);
						}
					}
					catch { }

					//If there's 2 folders, choose the higher number of the two
					if (msTeamsJsonFolders.Count > 0)
					{
						AppDesktopExecutable appDesktopExecutable = AppDesktopExecutables[0];

						// List.Sort uses the default string comparison, and the entry that sorts
						// last is taken.
						msTeamsJsonFolders.Sort();
						appDesktopExecutable.AppDesktopPath = msTeamsJsonFolders[msTeamsJsonFolders.Count - 1];
						appDesktopExecutable.IsAppDesktopPathValid = true;
						appDesktopExecutable.PreferredExecutable = true;
						IsAppItemValid = true;
					}
				}
				else if (AppType == ApplicationType.LAMA_Connect)
				{
					// An empty value name reads the key's default value, the open command line of
					// that file association.
					string value = ReadRegistryValue(@"HKEY_CLASSES_ROOT\LAMAConnectFile.filtergraph\shell\open\command\", "");
					if (!string.IsNullOrEmpty(value))
					{
						if (value.StartsWith("\""))
							value = value.Substring(1);
						// Example: for "C:\A\LAMAConnect.exe" wrapped in quotes and followed by
						// "%1", the leading quote is dropped, IndexOf finds the name after C:\A\,
						// and the folder becomes C:\A\ with its trailing backslash.
						int endOfLoc = value.IndexOf("LAMAConnect.exe");
						// Zero would mean the name starts the text with no folder before it, so
						// that case is skipped like a miss (-1).
						if (endOfLoc > 0)
						{
							AppDesktopExecutable appDesktopExecutable = AppDesktopExecutables[0];
							appDesktopExecutable.AppDesktopPath = value.Substring(0, endOfLoc);
							appDesktopExecutable.IsAppDesktopPathValid = true;
							appDesktopExecutable.PreferredExecutable = true;
							IsAppItemValid = true;
						}
					}
				}
				else if (AppType == ApplicationType.LAMA_Mix)
				{
					// Same derivation as the LAMA_Connect branch, using this type's file
					// association and executable name.
					string value = ReadRegistryValue(@"HKEY_CLASSES_ROOT\LAMAMixFile.lamamix\shell\open\command\", "");
					if (!string.IsNullOrEmpty(value))
					{
						if (value.StartsWith("\""))
							value = value.Substring(1);
						int endOfLoc = value.IndexOf("LAMA Mix.exe");
						if (endOfLoc > 0)
						{
							AppDesktopExecutable appDesktopExecutable = AppDesktopExecutables[0];
							appDesktopExecutable.AppDesktopPath = value.Substring(0, endOfLoc);
							appDesktopExecutable.IsAppDesktopPathValid = true;
							appDesktopExecutable.PreferredExecutable = true;
							IsAppItemValid = true;
						}
					}
				}

			}


			// Runs only for types with several candidates, which here means NDI_ScreenCapture.
			if (AppDesktopExecutables.Count > 1)
			{
				// Example with only the second NDI_ScreenCapture file present: pass 1 demotes the
				// first entry and sets this flag; pass 2 skips the invalid first entry, promotes
				// the second and clears the flag, so the outer loop exits. If no entry is valid,
				// pass 2 finds nothing and no candidate stays preferred.
				bool madePreferred = false;
				for (int i = 1; i <= 2; i++)
				{
					foreach (var appDesktopExecutable in AppDesktopExecutables)
					{
						if (madePreferred)
						{
							//Turn the next one to the preferred
							if (appDesktopExecutable.IsAppDesktopPathValid)
							{
								appDesktopExecutable.PreferredExecutable = true;
								madePreferred = false;
								break;
							}
						}
						else
						{
							// Only the first preferred-but-missing entry is demoted in a pass;
							// when the preferred entry is valid, nothing matches, madePreferred
							// stays false, and the loop ends after pass 1 with nothing changed.
							if (!appDesktopExecutable.IsAppDesktopPathValid && appDesktopExecutable.PreferredExecutable)
							{
								appDesktopExecutable.PreferredExecutable = false;
								madePreferred = true;
								break;
							}
						}
					}
					if (!madePreferred) //if we made one preferred, and it was valid, go exit
						break;
				}
			}

			// Uses the first preferred entry; if the promotion step left none, IsRunning keeps
			// whatever value it had before.
			foreach (var appDesktopExecutable in AppDesktopExecutables)
			{
				if (appDesktopExecutable.PreferredExecutable)
				{
					IsRunning = IsProcessRunning(appDesktopExecutable.ProcessName);
					break;
				}

			}

			return IsAppItemValid;

		}

		/// <summary>
		/// Path.Join, unlike Path.Combine, keeps the folder even if the file part is rooted and
		/// adds a separator only when needed, so a folder from the LAMA fallbacks that ends in a
		/// backslash gets no double separator. Returns empty when no entry is preferred.
		/// </summary>
		public string GetApplicationFullPath()
		{
			foreach (var appDesktopExecutable in AppDesktopExecutables)
			{
				if (appDesktopExecutable.PreferredExecutable)
					return Path.Join(appDesktopExecutable.AppDesktopPath, appDesktopExecutable.AppExecutable);
			}

			return string.Empty;
		}
		/// <summary>
		/// Checks the live process list for the first preferred entry; with no preferred entry the
		/// empty name makes the result false.
		/// </summary>
		public bool IsProcessRunning()
		{
			string processName = string.Empty;
			foreach (var appDesktopExecutable in AppDesktopExecutables)
			{
				if (appDesktopExecutable.PreferredExecutable)
				{
					processName = appDesktopExecutable.ProcessName;
					break;
				}
			}
			return IsProcessRunning(processName);
		}

		/// <summary>
		/// Same first-preferred rule as GetApplicationFullPath, and empty when no entry is
		/// preferred.
		/// </summary>
		public string GetProcessName()
		{
			foreach (var appDesktopExecutable in AppDesktopExecutables)
			{
				if (appDesktopExecutable.PreferredExecutable)
					return appDesktopExecutable.ProcessName;
			}

			return string.Empty;
		}

		/// <summary>
		/// Returns the first instance whose main window handle is greater than zero; instances
		/// without a main window are passed over, and null comes back when none has one.
		/// </summary>
		public Process GetProcessByName(string processName)
		{
			Process[] processes = System.Diagnostics.Process.GetProcessesByName(processName);
			foreach (Process process in processes)
			{
				if (process.MainWindowHandle.ToInt32() > 0)
				{
					return process;
				}
			}
			return null;
		}

		/// <summary>
		/// Treats an app as running only if some instance has a main window, so instances without a
		/// window report false; an empty name returns false before any lookup.
		/// </summary>
		public bool IsProcessRunning(string processName)
		{
			if (string.IsNullOrEmpty(processName))
				return false;

			Process[] processes = System.Diagnostics.Process.GetProcessesByName(processName);
			foreach (Process process in processes)
			{
				if (process.MainWindowHandle.ToInt32() > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// With foregroundOnly true, only instances that have a main window are killed; with false,
		/// every process of that name is killed, including ones without a window. Nothing happens
		/// when no entry is preferred.
		/// </summary>
		public void KillProcess(bool foregroundOnly)
		{
			string processName = string.Empty;
			foreach (var appDesktopExecutable in AppDesktopExecutables)
			{
				if (appDesktopExecutable.PreferredExecutable)
				{
					processName = appDesktopExecutable.ProcessName;
					break;
				}
			}

			if (string.IsNullOrEmpty(processName))
				return;

			Process[] processes = System.Diagnostics.Process.GetProcessesByName(processName);
			foreach (Process process in processes)
			{
				if (process.MainWindowHandle.ToInt32() > 0 || !foregroundOnly)
				{
					process.Kill();
				}
			}
		}
	}
}

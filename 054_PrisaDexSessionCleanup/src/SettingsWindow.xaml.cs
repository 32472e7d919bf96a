#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Components.UI.WindowedControls;
using Framework.Publishing;
using Framework.UI;
using Framework.UI.Localization;
using Components.UI.Styles;
using PrisaDex.SessionCleanup.Properties;
using System.Diagnostics;
using System.Windows.Media.Animation;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace PrisaDex.SessionCleanup
{
	/// <summary>
	/// Interaction logic for SettingsWindow.xaml
	/// </summary>
	public partial class SettingsWindow : Window
	{
		#region DependencyProperty Declarations

		public static readonly DependencyProperty IsSessionCleanupEnabledProperty = DependencyProperty.RegisterAttached(
			"IsSessionCleanupEnabled",
			typeof(bool),
			typeof(SettingsWindow),
			new UIPropertyMetadata(default(bool)));

		/// <summary>
		/// These defaults are replaced in the constructor by the values that were fetched or
		/// synced.
		/// </summary>
		public static readonly DependencyProperty SessionAgeLimitProperty = DependencyProperty.RegisterAttached(
			"SessionAgeLimit",
			typeof(double),
			typeof(SettingsWindow),
			new UIPropertyMetadata(10.0));

		public static readonly DependencyProperty IsExportNamedOnlyEnabledProperty = DependencyProperty.RegisterAttached(
			"IsExportNamedOnlyEnabled",
			typeof(bool),
			typeof(SettingsWindow),
			new UIPropertyMetadata(default(bool)));

		public static readonly DependencyProperty ExportLocationProperty = DependencyProperty.RegisterAttached(
			"ExportLocation",
			typeof(string),
			typeof(SettingsWindow),
			new UIPropertyMetadata(""));

		public static readonly DependencyProperty IsMonEnabledProperty = DependencyProperty.RegisterAttached(
			"IsMonEnabled",
			typeof(bool),
			typeof(SettingsWindow),
			new UIPropertyMetadata(default(bool)));

		public static readonly DependencyProperty IsTueEnabledProperty = DependencyProperty.RegisterAttached(
			"IsTueEnabled",
			typeof(bool),
			typeof(SettingsWindow),
			new UIPropertyMetadata(default(bool)));

		public static readonly DependencyProperty IsWedEnabledProperty = DependencyProperty.RegisterAttached(
			"IsWedEnabled",
			typeof(bool),
			typeof(SettingsWindow),
			new UIPropertyMetadata(default(bool)));

		public static readonly DependencyProperty IsThuEnabledProperty = DependencyProperty.RegisterAttached(
			"IsThuEnabled",
			typeof(bool),
			typeof(SettingsWindow),
			new UIPropertyMetadata(default(bool)));

		public static readonly DependencyProperty IsFriEnabledProperty = DependencyProperty.RegisterAttached(
			"IsFriEnabled",
			typeof(bool),
			typeof(SettingsWindow),
			new UIPropertyMetadata(default(bool)));

		public static readonly DependencyProperty IsSatEnabledProperty = DependencyProperty.RegisterAttached(
			"IsSatEnabled",
			typeof(bool),
			typeof(SettingsWindow),
			new UIPropertyMetadata(default(bool)));

		public static readonly DependencyProperty IsSunEnabledProperty = DependencyProperty.RegisterAttached(
			"IsSunEnabled",
			typeof(bool),
			typeof(SettingsWindow),
			new UIPropertyMetadata(default(bool)));

		public static readonly DependencyProperty StartTimeProperty = DependencyProperty.RegisterAttached(
			"StartTime",
			typeof(TimeSpan),
			typeof(SettingsWindow),
			new UIPropertyMetadata(TimeSpan.FromHours(1.0)));

		public static readonly DependencyProperty EndTimeProperty = DependencyProperty.RegisterAttached(
			"EndTime",
			typeof(TimeSpan),
			typeof(SettingsWindow),
			new UIPropertyMetadata(TimeSpan.FromHours(6.0)));

		#endregion DependencyProperty Declarations

		private SchedulingData m_scheduling_data;

		#region Constructor

		public SettingsWindow()
		{
			InitializeComponent();

			// Get Scheduling Data from the registry
			m_scheduling_data = FetchTaskSettings();
			// IsReadData is false when no task exists or the query fails. In that case the legacy
			// settings fill the data instead.
			if (!m_scheduling_data.IsReadData)
			{
				SyncFromSettings(); // Update from legacy registry values
			}

			IsSessionCleanupEnabled = m_scheduling_data.isEnabled;
			SessionAgeLimit = m_scheduling_data.SessionAge;
			IsExportNamedOnlyEnabled = m_scheduling_data.ExportNamedOnly;
			ExportLocation = m_scheduling_data.ExportLocation;

			IsMonEnabled = m_scheduling_data.CUMon;
			IsTueEnabled = m_scheduling_data.CUTue;
			IsWedEnabled = m_scheduling_data.CUWed;
			IsThuEnabled = m_scheduling_data.CUThu;
			IsFriEnabled = m_scheduling_data.CUFri;
			IsSatEnabled = m_scheduling_data.CUSat;
			IsSunEnabled = m_scheduling_data.CUSun;

			StartTime = m_scheduling_data.StartTime;
			EndTime = m_scheduling_data.EndTime;
		}

		#endregion Constructor

		#region Dependency Properties

		public bool IsSessionCleanupEnabled
		{
			get { return (bool) GetValue(IsSessionCleanupEnabledProperty); }
			set { SetValue(IsSessionCleanupEnabledProperty, value); }
		}

		public double SessionAgeLimit
		{
			get { return (double) GetValue(SessionAgeLimitProperty); }
			set { SetValue(SessionAgeLimitProperty, value); }
		}

		public bool IsExportNamedOnlyEnabled
		{
			get { return (bool) GetValue(IsExportNamedOnlyEnabledProperty); }
			set { SetValue(IsExportNamedOnlyEnabledProperty, value); }
		}

		public string ExportLocation
		{
			get { return (string) GetValue(ExportLocationProperty); }
			set { SetValue(ExportLocationProperty, value); }
		}

		public bool IsMonEnabled
		{
			get { return (bool) GetValue(IsMonEnabledProperty); }
			set { SetValue(IsMonEnabledProperty, value); }
		}

		public bool IsTueEnabled
		{
			get { return (bool) GetValue(IsTueEnabledProperty); }
			set { SetValue(IsTueEnabledProperty, value); }
		}

		public bool IsWedEnabled
		{
			get { return (bool) GetValue(IsWedEnabledProperty); }
			set { SetValue(IsWedEnabledProperty, value); }
		}

		public bool IsThuEnabled
		{
			get { return (bool) GetValue(IsThuEnabledProperty); }
			set { SetValue(IsThuEnabledProperty, value); }
		}

		public bool IsFriEnabled
		{
			get { return (bool) GetValue(IsFriEnabledProperty); }
			set { SetValue(IsFriEnabledProperty, value); }
		}

		public bool IsSatEnabled
		{
			get { return (bool) GetValue(IsSatEnabledProperty); }
			set { SetValue(IsSatEnabledProperty, value); }
		}

		public bool IsSunEnabled
		{
			get { return (bool) GetValue(IsSunEnabledProperty); }
			set { SetValue(IsSunEnabledProperty, value); }
		}

		public TimeSpan StartTime
		{
			get { return (TimeSpan) GetValue(StartTimeProperty); }
			set { SetValue(StartTimeProperty, value); }
		}

		public TimeSpan EndTime
		{
			get { return (TimeSpan) GetValue(EndTimeProperty); }
			set { SetValue(EndTimeProperty, value); }
		}

		#endregion Dependency Properties

		#region Action Handlers

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			// Cancel ends the whole application without saving anything.
			System.Windows.Application.Current.Shutdown();
		}

		private void OkayButton_Click(object sender, RoutedEventArgs e)
		{
			if ((IsMonEnabled || IsTueEnabled || IsWedEnabled || IsThuEnabled ||
				 IsFriEnabled || IsSatEnabled || IsSunEnabled) == false)
			{
				DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Scheduled Days Error",
					"You must have at least one day enabled."), this);
				return;
			}
			// The path is validated in trimmed form, and the trimmed form is also what gets stored
			// below.
			if (!ValidatePath(ExportLocation.Trim()))
			{
				DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Export Location Error",
					"Export Location is not valid, please select a valid location."), this);
				return;
			}

			m_scheduling_data.isEnabled = IsSessionCleanupEnabled;
			// Adding 0.5 before truncating rounds non-negative values to the nearest day. For
			// example, 10.5 gives 11 and 10.4 gives 10.
			m_scheduling_data.SessionAge = (int)(SessionAgeLimit + 0.5); // Round Up
			m_scheduling_data.ExportLocation = ExportLocation;
			m_scheduling_data.ExportNamedOnly = IsExportNamedOnlyEnabled;

			// Trim values that need it
			m_scheduling_data.ExportLocation = ExportLocation.Trim();

			// Days
			m_scheduling_data.CUMon = IsMonEnabled;
			m_scheduling_data.CUTue = IsTueEnabled;
			m_scheduling_data.CUWed = IsWedEnabled;
			m_scheduling_data.CUThu = IsThuEnabled;
			m_scheduling_data.CUFri = IsFriEnabled;
			m_scheduling_data.CUSat = IsSatEnabled;
			m_scheduling_data.CUSun = IsSunEnabled;

			m_scheduling_data.StartTime = StartTime;
			m_scheduling_data.EndTime = EndTime;

			// The legacy settings are saved before the task is created, so they hold the new
			// values even if schtasks fails.
			SyncToSettings();       // save off the data
			ScheduleTask();         // write the xml and schedule the task
			// The application exits only after both the settings and the task have been written.
			// It exits whether or not scheduling succeeded.
			System.Windows.Application.Current.Shutdown();
		}

		#endregion Action Handlers

		#region Public Host Access

		/// <summary>Returns whether or not the cleanup task is enabled.</summary>
		public bool GetEnabledState()
		{
			m_scheduling_data = FetchTaskSettings();
			if (!m_scheduling_data.IsReadData)
			{
				SyncFromSettings(); // Update from legacy registry values
			}
			return m_scheduling_data.isEnabled;
		}

		/// <summary>Sets whether or not the Session Cleanup task is enabled.</summary>
		/// <param name="state">Enabled state to set</param>
		/// <returns>null if state is unchanged or failed with message displayed, otherwise new enabled state</returns>
		public bool? SetEnabledState(bool state)
		{
			m_scheduling_data = FetchTaskSettings();
			if (!m_scheduling_data.IsReadData)
			{
				SyncFromSettings(); // Update from legacy registry values
			}
			if(m_scheduling_data.CUMon == false && m_scheduling_data.CUTue == false && m_scheduling_data.CUWed == false && m_scheduling_data.CUThu == false &&
				 m_scheduling_data.CUFri == false && m_scheduling_data.CUSat == false && m_scheduling_data.CUSun == false)
			{
				// The host can call this without showing the window, so warnings appear only when
				// it is visible. In either case the result is null.
				if (IsVisible)
				{
					DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Scheduled Days Error",
						"You must have at least one day enabled."), this);
				}
				return null;
			}
			if (!ValidatePath(m_scheduling_data.ExportLocation.Trim()))
			{
				if (IsVisible)
				{
					DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Export Location Error",
						"Export Location is not valid, please select a valid location."), this);
				}
				return null;
			}
			var prev = m_scheduling_data.isEnabled;
			m_scheduling_data.isEnabled = state;
			if (ScheduleTask())
			{
				return state;
			}
			// If scheduling fails, the previously stored state is returned rather than the
			// requested one.
			return prev;
		}

		#endregion Public Host Access

		private void ChoosePathButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				var fbd = new FolderBrowserDialog
				{
					Description = "Select the directory that you want to use for exporting.",
					RootFolder = System.Environment.SpecialFolder.MyComputer
				};
				// Set the initial dir only it that makes sense
				if (m_scheduling_data.ExportLocation.Length > 2)
				{
					fbd.SelectedPath = m_scheduling_data.ExportLocation;
				}

				if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					ExportLocation = fbd.SelectedPath;
				}
			}
			catch { }
		}

		// Continue with current export dir in case the setting is more restrictive
		private void RunNowButton_Click(object sender, RoutedEventArgs e)
		{
			if (!ValidatePath(ExportLocation.Trim()))
			{
				DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Export Location Error",
					"Export Location is not valid, please select a valid location."), this);
				return;
			}
			// The cleanup uses the current, unsaved window values, with the age rounded the same
			// way as on OK.
			var pw = new ProgressWindow((int)(SessionAgeLimit + 0.5), IsExportNamedOnlyEnabled, ExportLocation);// don't write registry
			if (pw.IsSafeToClean)
			{
				if (DialogModel.OpenDialog(new WarningDialogModel(LocalizedString.GetStringResource("SessionCleanup"),
					LocalizedString.GetStringResource("SessionCleanup_ConfirmRunNow"), "OK", Visibility.Visible),
					this).DialogResult.GetValueOrDefault())
				{
					pw.Owner = this;
					if (pw.StartCleanup())
					{
						pw.ShowDialog();
					}
				}
			}
			else
			{
				DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Cleanup Error",
					"A Session Cleanup is already in progress!"), this);
			}
			// This runs on every path, including when the confirmation is declined or another
			// cleanup is already in progress.
			pw.FinishCleanup();
		}

		/// <summary>Make sure that the string is not empty and that it points to either an existing directory or one that
		/// can be created</summary>
		/// <param name="path"></param>
		/// <returns>true if the path looks valid, otherwise false</returns>
		public static bool ValidatePath(string path)
		{
			// Validate path
			if (String.IsNullOrWhiteSpace(path) || path.Length < 3)
			{
				Trace.WriteLine("ValidatePath: empty or < 3");
				return false;
			}
			try
			{
				// The path must already be absolute and normalized. A relative path, or one whose
				// full form differs, is rejected.
				if (Path.GetFullPath(path) != path)
				{
					Trace.WriteLine($"ValidatePath: FullPath doesn't match: {Path.GetFullPath(path)}");
					return false;
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine($"ValidatePath: FullPath exception: {e.Message}");
				return false;
			}
			if (Directory.Exists(path))
			{
				return true;
			}
			try
			{
				// Validation creates the directory when it is missing, so checking a path can
				// leave a new folder behind.
				if (Directory.CreateDirectory(path).Exists)
				{
					return true;
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine($"ValidatePath: CreateDir exception: {e.Message}");
				return false;
			}
			Trace.WriteLine($"ValidatePath: Dir didn't exist and couldn't be created");
			return false;
		}

		/// <summary>Initializes the Scheduling Data to default from legacy settings in the registry</summary>
		private void SyncFromSettings()
		{
			try { // keep them inside one overall block in case the registry is inaccessible

				// Load UI values from previous Settings Window values (pre-task)
				m_scheduling_data.SessionAge = Settings.Default.SessionAge;
				m_scheduling_data.ExportNamedOnly = Settings.Default.ExportOnlyNamedClips;
				m_scheduling_data.ExportLocation = Settings.Default.ExportLocation ?? "";

				// ScheduleDays holds the concatenated day abbreviations written by SyncToSettings,
				// for example "MonWedFri".
				if (!String.IsNullOrWhiteSpace(Settings.Default.ScheduleDays))
				{
					m_scheduling_data.CUMon = Settings.Default.ScheduleDays.Contains("Mon");
					m_scheduling_data.CUTue = Settings.Default.ScheduleDays.Contains("Tue");
					m_scheduling_data.CUWed = Settings.Default.ScheduleDays.Contains("Wed");
					m_scheduling_data.CUThu = Settings.Default.ScheduleDays.Contains("Thu");
					m_scheduling_data.CUFri = Settings.Default.ScheduleDays.Contains("Fri");
					m_scheduling_data.CUSat = Settings.Default.ScheduleDays.Contains("Sat");
					m_scheduling_data.CUSun = Settings.Default.ScheduleDays.Contains("Sun");
				}
				// NOTE: If these values get translated during save, this code isn't going to like the resulting format
				m_scheduling_data.StartTime = TimeSpan.Parse(string.IsNullOrEmpty(Settings.Default.StartTime) ? "01:00:00" : Settings.Default.StartTime);
				m_scheduling_data.EndTime = TimeSpan.Parse(string.IsNullOrEmpty(Settings.Default.EndTime) ? "06:00:00" : Settings.Default.EndTime);
			}
			catch
			{
				// Not much to do, nothing has changed
			}
		}

		/// <summary>Saves the scheduling data from the UI values to the registry (pre-task legacy)</summary>
		private void SyncToSettings()
		{
			try {  // Keep them grouped in case the registry is inaccessible

				// Save to Application Registry
				Settings.Default.SessionAge = m_scheduling_data.SessionAge;
				Settings.Default.ExportOnlyNamedClips = m_scheduling_data.ExportNamedOnly;
				Settings.Default.ExportLocation = m_scheduling_data.ExportLocation;
				// With no days enabled this writes an empty string, and SyncFromSettings then
				// leaves the day flags untouched.
				Settings.Default.ScheduleDays = ($"{(m_scheduling_data.CUMon ? "Mon" : "")}{(m_scheduling_data.CUTue ? "Tue" : "")}{(m_scheduling_data.CUWed ? "Wed" : "")}{(m_scheduling_data.CUThu ? "Thu" : "")}{(m_scheduling_data.CUFri ? "Fri" : "")}{(m_scheduling_data.CUSat ? "Sat" : "")}{(m_scheduling_data.CUSun ? "Sun" : "")}");
				Settings.Default.StartTime = m_scheduling_data.StartTime.ToString();
				Settings.Default.EndTime = m_scheduling_data.EndTime.ToString();

				Settings.Default.Save();
			}
			catch
			{
				// Not much to do
			}
		}

		/// <summary>Constructs the XML file and invokes schtasks, overwriting the current scheduled task</summary>
		private bool ScheduleTask()
		{
			// the base is compiled into the assembly, thus no file access
			string xml_doc = Properties.Resources.cleanup_task;
			// write it to a dir we can definitely access
			string xml_path = Path.Combine(Path.GetTempPath(), "3PlaySessionCleanup.xml");

			// build up our configurable additions to the xml template
			var days = $"{(m_scheduling_data.CUMon ? "<Monday />" : "")}" +
				$"{(m_scheduling_data.CUTue ? "<Tuesday />" : "")}" +
				$"{(m_scheduling_data.CUWed ? "<Wednesday />" : "")}" +
				$"{(m_scheduling_data.CUThu ? "<Thursday />" : "")}" +
				$"{(m_scheduling_data.CUFri ? "<Friday />" : "")}" +
				$"{(m_scheduling_data.CUSat ? "<Saturday />" : "")}" +
				$"{(m_scheduling_data.CUSun ? "<Sunday />" : "")}";
			// The run window is end minus start. A window of 0 to 9 minutes is raised to 10. A
			// negative window crosses midnight and gains a day: start 23:00 and end 01:00 give
			// -22h, then +24h, which is 2h (120 minutes).
			var duration = (m_scheduling_data.EndTime - m_scheduling_data.StartTime);
			if (duration.TotalMinutes < 10 && duration.TotalMinutes >= 0)
			{
				duration = TimeSpan.FromMinutes(10);
			}
			if (duration.TotalMinutes < 0)
			{
				duration += TimeSpan.FromDays(1);
			}
			// The same minute count feeds both --timeout and %TIMELIMIT%, so the program's own
			// limit and the task's limit agree. FetchTaskSettings reads these argument prefixes
			// back, so their spelling must stay in step with fetch_arg.
			var arguments = $"--session-age={m_scheduling_data.SessionAge} --export-clips={(m_scheduling_data.ExportNamedOnly ? "named" : "all")} --timeout={(int)duration.TotalMinutes} --dest=\"{m_scheduling_data.ExportLocation}\"";
			// do arg substitutions
			var xml_to_write = xml_doc
				.Replace("%ENABLED%", m_scheduling_data.isEnabled ? "true" : "false")
				.Replace("%DAYS%", days)
				.Replace("%CMD%", System.Security.SecurityElement.Escape($"\"{Assembly.GetExecutingAssembly().Location}\""))
				.Replace("%ARGS%", System.Security.SecurityElement.Escape(arguments))
				.Replace("%STARTTIME%", m_scheduling_data.StartTime.ToString("c"))
				.Replace("%TIMELIMIT%", $"{(int)duration.TotalMinutes}M");
			var args = $"/create /tn \"3Play Session Cleanup\" /xml \"{xml_path}\"";
			// schtasks.exe doesn't seem to support /xml with a script or folder rights
			// so we gotta write temp xml and then delete it afterwards
			File.WriteAllText(xml_path, xml_to_write);
			if (File.Exists(xml_path))
			{
				// The old task is removed first, so the /create below never collides with an
				// existing task of the same name. Its output is ignored because on a first run
				// there may be nothing to delete.
				RunSchTasks($"/delete /tn \"3Play Session Cleanup\" /f"); // delete any previous task silently
				var (std_output_lines, err_output_lines) = RunSchTasks(args); // Run the task which will show UAC

				if (err_output_lines.Count > 0)
				{
					if (IsVisible)
					{
						DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Task Scheduling Error",
							err_output_lines[0]), this);
					}
				}
				else if(std_output_lines.Count == 0)
				{
					if (IsVisible)
					{
						DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Task Scheduling Error",
							"An undefined error took place creating the Scheduling Task."), this);
					}
				}
				else // only delete the temp file that we generated if successful, helps with debugging to be able to examine the xml after the fact
				{
					File.Delete(xml_path);
				}
				// Success is judged only by schtasks writing something to standard output. The
				// temp XML is deleted only when there was no error output and standard output was
				// non-empty.
				return std_output_lines.Count > 0; // success only if we're successful
			}
			return false;  // we failed
		}

		/// <summary>CLI invoker, useful for stdout and stderr</summary>
		/// <param name="args"></param>
		/// <returns>std_output_lines, err_output_lines</returns>
		private (List<string> std_output_lines, List<string> err_output_lines) RunSchTasks(string args)
		{
			// setup & run the help query
			var std_output_lines = new List<string>();
			var err_output_lines = new List<string>();
			var startInfo = new ProcessStartInfo("schtasks", args)
			{
				CreateNoWindow = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
				WindowStyle = ProcessWindowStyle.Hidden,
				// NOTE: UseShellExecute=false prevents the UAC from popping, so that must get set otherwise
			};
			startInfo.Verb = "runas";
			var process = new Process() { StartInfo = startInfo };
			process.OutputDataReceived += (sender, e) =>
			{
				// Blank lines are dropped, so the line counts that callers test reflect only lines
				// with content.
				if (!String.IsNullOrEmpty(e.Data)) std_output_lines.Add(e.Data);
			};
			process.ErrorDataReceived += (sender, e) =>
			{
				if (!String.IsNullOrEmpty(e.Data)) err_output_lines.Add(e.Data);
			};
			try
			{
				process.Start();
				process.BeginOutputReadLine();
				process.BeginErrorReadLine();
				// Output is read asynchronously and the process is awaited. Both lists are
				// complete only after WaitForExit returns. If the start fails, both lists come
				// back empty.
				process.WaitForExit();
			}
			catch
			{
				// Accept the failure
			}
			return (std_output_lines, err_output_lines);
		}

		private SchedulingData FetchTaskSettings()
		{
			var data = new SchedulingData();
			// Verbose CSV output is needed because the parsing below depends on the Status, Days,
			// Start Time, stop-limit and Task To Run columns.
			var (q_std_output, q_std_err) = RunSchTasks("/query /fo csv /v /tn \"3Play Session Cleanup\"");
			if(q_std_err.Count > 0)
			{
				return data; // default values
			}
			// Only exactly one header line plus one data line counts as a read. Any other count
			// leaves IsReadData false, so callers fall back to the legacy settings.
			if (q_std_output.Count == 2)
			{
				data.IsReadData = true;
				var Props = new Dictionary<string,string>();
				// NOTE: PowerShell ETI is injesting all this as quoted chunks, thinking it's CSV but no CRLF :/
				//       so the approach here is a convoluted way split w/o messing up quotes
				var is_it_evil = q_std_output[0].Trim('"').Replace("\",\"", "\u00A0").Split('\u00A0'); // nbsp => \u00A0
				var so_perhaps = q_std_output[1].Trim('"').Replace("\",\"", "\u00A0").Split('\u00A0');
				// The query output is a header line and a value line of quoted CSV. Splitting on
				// the "," separator between quotes (routed through a no-break space) keeps commas
				// inside values intact. The two lines are only paired when they have the same
				// number of fields.
				if (is_it_evil != null && so_perhaps != null && is_it_evil.Length == so_perhaps.Length)
				{
					string? field_val;
					// Running queries through schtasks.exe pretty-prints values, which obfuscates parsing
					for (var i = 0; i < is_it_evil.Length; i++)
					{
						// A repeated header name keeps the value of its last occurrence.
						Props[is_it_evil[i]] = so_perhaps[i];
					}
					if (Props.TryGetValue("Status", out field_val))
					{
						// They could use any status string and we'd fall-through to enabled, which seems reasonable
						data.isEnabled = !field_val.Equals("Disabled");
					}
					// Check weekday run configuration values - NOTE: Not localized
					if (Props.TryGetValue("Days", out field_val))
					{
						data.CUMon = field_val.Contains("MON");
						data.CUTue = field_val.Contains("TUE");
						data.CUWed = field_val.Contains("WED");
						data.CUThu = field_val.Contains("THU");
						data.CUFri = field_val.Contains("FRI");
						data.CUSat = field_val.Contains("SAT");
						data.CUSun = field_val.Contains("SUN");
					}
					// A task whose Days field names no weekday is treated as running every day, so
					// the window never loads with zero days selected.
					if (!data.CUMon && !data.CUTue && !data.CUWed && !data.CUThu && !data.CUFri && !data.CUSat && !data.CUSun)
					{
						data.CUMon = data.CUTue = data.CUWed = data.CUThu = data.CUFri = data.CUSat = data.CUSun = true;
					}
					// Check time range values - nothing to do if not set
					if (Props.TryGetValue("Start Time", out field_val) && field_val.Length > 7)
					{
						// A trailing AM/PM marker and the space before it are three characters, so
						// they are cut off before parsing. For example, "1:00:00 PM" becomes
						// "1:00:00", which is then shifted to 13:00.
						var as_cth = field_val.EndsWith("M", StringComparison.CurrentCultureIgnoreCase) ?
							field_val.Substring(0, field_val.Length - 3) : field_val;
						data.StartTime = TimeSpan.Parse(as_cth);
						// convert it from 12hr to 24hr
						if (field_val.EndsWith("AM", StringComparison.CurrentCultureIgnoreCase))
						{
							// 12 AM is midnight, so an hour of 12 becomes 0. For example, 12:30 AM
							// becomes 00:30.
							if (data.StartTime.Hours == 12)
							{
								data.StartTime -= TimeSpan.FromHours(12); // Just subtract out an extra 12, if it is already is 24hr it'll just go to the date before
							}
						}
						else if (field_val.EndsWith("PM", StringComparison.CurrentCultureIgnoreCase) && data.StartTime.Hours < 12)
						{
							// Only PM hours below 12 are shifted. 12 PM stays 12:00, and 3 PM
							// becomes 15:00.
							data.StartTime += TimeSpan.FromHours(12);
						}
					}

					// NOTE: For end: Because we allow user override, STRT + Duration != User End Time after reload
					if (Props.TryGetValue("Stop Task If Runs X Hours and X Mins", out field_val) && field_val.Length > 7)
					{
						// The end time is rebuilt as start plus the stop-after limit. For example,
						// a start of 23:00 plus 02:00 gives 1.01:00, and the wrap below turns that
						// into 01:00.
						data.EndTime = data.StartTime + TimeSpan.Parse(field_val);
						var duration = (data.EndTime - data.StartTime);
						if (duration.TotalMinutes < 10 && duration.TotalMinutes >= 0)
						{
							data.EndTime = data.StartTime + TimeSpan.FromMinutes(10);
						}
						// This keeps EndTime inside a single day, matching what the time picker
						// was given at construction.
						if (data.EndTime.Days > 0) // wrap dates to keep them < 24 hrs
						{
							data.EndTime -= TimeSpan.FromDays(1);
						}
					}

					// Check our custom arguments, NOTE: Not localized!
					if (Props.TryGetValue("Task To Run", out field_val))
					{
						// Append a space so that every argument value is terminated by one
						field_val += " ";
						// A value runs from just after its prefix up to the next space, or for a
						// quoted value up to the next space after its closing quote. The space
						// appended above guarantees that the last argument is terminated too. When
						// a prefix is absent, the result is an empty string.
						Func<string, string> fetch_arg = (arg) =>
						{
							int out_val_len = -1; // This artifact is never supposed to get used due to prior checks
							var val_start_at = field_val.IndexOf(arg);
							if (val_start_at >= 0) // No need to require more than the prefix ie "--dest="
							{
								val_start_at += arg.Length;
								out_val_len = field_val.IndexOf(' ', field_val[val_start_at] == '"' ?
									Math.Max(field_val.IndexOf('"', val_start_at + 1), val_start_at) : val_start_at);
								if (out_val_len > 0)
								{
									return field_val.Substring(val_start_at, out_val_len - val_start_at);
								}
							}
							return "";
						};
						try
						{
							var fetch_val = fetch_arg("--session-age=");
							if (fetch_val.Length > 0)
							{
								// If the value does not parse, the exception skips the remaining
								// reads. ExportNamedOnly and ExportLocation then keep their
								// defaults.
								data.SessionAge = Int32.Parse(fetch_val);
							}
							fetch_val = fetch_arg("--export-clips=");
							data.ExportNamedOnly = fetch_val.Equals("named");
							// The destination was written wrapped in quotes, so the quotes are
							// stripped here to get back the bare path.
							data.ExportLocation = fetch_arg("--dest=").Trim('"'); // remove those annoying imbedded quotes
						}
						catch
						{
							// nothing to do
						}
					}
				}
			}
			return data;
		}
	}
}

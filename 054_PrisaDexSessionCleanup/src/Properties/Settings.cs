using System.Configuration;

namespace PrisaDex.SessionCleanup.Properties
{
	/// <summary>
	/// The cleanup settings that the settings window saved before the scheduled task held them,
	/// kept per user by the application settings store.
	/// </summary>
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("10")]
		public int SessionAge
		{
			get { return (int)this["SessionAge"]; }
			set { this["SessionAge"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("False")]
		public bool ExportOnlyNamedClips
		{
			get { return (bool)this["ExportOnlyNamedClips"]; }
			set { this["ExportOnlyNamedClips"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("")]
		public string ExportLocation
		{
			get { return (string)this["ExportLocation"]; }
			set { this["ExportLocation"] = value; }
		}

		/// <summary>The enabled weekdays as concatenated abbreviations, for example "MonWedFri".</summary>
		[UserScopedSetting]
		[DefaultSettingValue("")]
		public string ScheduleDays
		{
			get { return (string)this["ScheduleDays"]; }
			set { this["ScheduleDays"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("")]
		public string StartTime
		{
			get { return (string)this["StartTime"]; }
			set { this["StartTime"] = value; }
		}

		[UserScopedSetting]
		[DefaultSettingValue("")]
		public string EndTime
		{
			get { return (string)this["EndTime"]; }
			set { this["EndTime"] = value; }
		}
	}
}

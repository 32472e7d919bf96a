using System;

namespace PrisaDex.SessionCleanup
{
	/// <summary>
	/// The settings of the scheduled cleanup task: whether it runs, which sessions it cleans and
	/// where it exports them, and on which weekdays between which times of day it runs.
	/// IsReadData tells whether the values were read from the scheduled task.
	/// </summary>
	public class SchedulingData
	{
		public bool IsReadData = false;

		public bool isEnabled = false;
		public int SessionAge = 10;
		public bool ExportNamedOnly = false;
		public string ExportLocation = "";

		public bool CUMon = false;
		public bool CUTue = false;
		public bool CUWed = false;
		public bool CUThu = false;
		public bool CUFri = false;
		public bool CUSat = false;
		public bool CUSun = false;

		public TimeSpan StartTime = TimeSpan.FromHours(1.0);
		public TimeSpan EndTime = TimeSpan.FromHours(6.0);
	}
}

namespace Utilities.NDI.DiskSpeedCheck;

class Program
{
	private static readonly long FILE_SIZE = 512 * 1024 * 1024; //512MB...the we read/write to test drive

	static void Main(string[] args)
	{
		// //Using cmnd prompt
		// cd "C:\Program Files (x86)\ZennoNia\NDI 5 Tools\DiskSpeedCheck"
		// diskspeedcheck.exe /path="E:\media\ndi"
		// Or
		// DiskSpeedCheck.exe


		//parse the command line
		CommandParser.ReadCommandLine(args);

		//What drive are we checking...require the path
		string? RootDrive = CommandParser.GetCommandLineArg("path"); //could be a file directory ie E:\media\ndi or just drive eg d:
		// With no path argument the test runs on the drive that holds the system directory.
		if (RootDrive == null)
			RootDrive = Directory.GetDirectoryRoot(Environment.SystemDirectory);

		long FileSize = FILE_SIZE;
		// The size argument is in megabytes and is clamped to 32 MB..512 MB, so /size=100 gives
		// 104857600 bytes and /size=1 is raised to 32 MB. Non-numeric or absent input falls back
		// to 512 MB.
		if (long.TryParse(CommandParser.GetCommandLineArg("size"), out FileSize))
			FileSize = Math.Min(FILE_SIZE, Math.Max((32 * 1024 * 1024), FileSize * 1024 * 1024));
		else
			FileSize = FILE_SIZE;


		//create the temporary file on the drive we are testing
		string TestFileLocation = GetTemporaryFileLocation(RootDrive);
		// The writer must run before the reader, because the reader only runs when the file
		// already exists and reads back what the writer left.
		Tests.DiskSpeedWriter Writer = new Tests.DiskSpeedWriter(TestFileLocation, FileSize);
		Tests.DiskSpeedReader Reader = new Tests.DiskSpeedReader(TestFileLocation, FileSize);

		Writer.Execute((float Progress) => { Console.WriteLine($"<ndidiagnostic progress=\"{Progress:0.00}\" result=\"testing\" type=\"recording\" />"); });
		Reader.Execute((float Progress) => { Console.WriteLine($"<ndidiagnostic progress=\"{Progress:0.00}\" result=\"testing\" type=\"reading\" />"); });


		//get the drive sizes
		DriveSpace Sizes = GetDriveSpaceInfo(string.IsNullOrEmpty(TestFileLocation) ? RootDrive : Directory.GetDirectoryRoot(TestFileLocation));


		//print out the results for NONMP to process...
		// <ndidiagnostic progress="100.0" result="complete" type="results" >
		Console.Write("<ndidiagnostic progress=\"100.0\" result=\"complete\" type=\"results\" >");
		// 	<driveinfo total="000000000" free="000000000" />
		Console.Write($"\t<driveinfo total=\"{Sizes.TotalSpace}\" free=\"{Sizes.FreeSpace}\" />");
		//	  <reader value="xxxx.xx" time="xx"/>
		Console.Write($"\t<reader value=\"{Reader.CalculatedSpeed:0.00}\" time=\"{Reader.TestDuration:0.00}\" />");
		//	  <recording value="xxxx.xx" time="xx"/>
		Console.Write($"\t<recording value=\"{Writer.CalculatedSpeed:0.00}\" time=\"{Writer.TestDuration:0.00}\" />");
		// </ndidiagnostic>
		Console.WriteLine($"</ndidiagnostic>");


		//this is a temporary file...please delete it after the test
		try
		{
			// Deletion failures are ignored so the report already printed still stands as the
			// result.
			File.Delete(TestFileLocation);
		}
		catch
		{
		}
	}


	/// <summary>
	/// Return a unquie path to a temporary file we can create on the drive we are testing.
	/// 
	/// Here we will try to create something to the ZennoNia/NDIDiagnostics folder on the same root folder as the drive in question...
	/// here the DirectoryName is c: or e: or f: etc...
	/// 
	/// If that fails, then we will try to put this in the TMP or USER/APPDATA/LOCAL folders...
	/// 
	/// If everything fails, then we will simply use TMP (but not the temporary file path...simply a GUID
	/// </summary>
	/// <param name="RootDrive"></param>
	/// <returns></returns>
	private static string GetTemporaryFileLocation(string RootDrive = "c:\\")
	{
		//normalize the directory name to compare it to computed drive to access
		string RootDirectory = ""; //process in the drive name or use the rootDrive passed in that might point at a file to get the Directory Drive
		string Location = "";

		// DirDrive is not read anywhere after this line.
		string DirDrive = RootDrive.Substring(0, 1).ToLower();


		foreach (string Drive in Directory.GetLogicalDrives())
		{
			string Value = Drive.ToLower();

			// The match works both ways: "e:\media\ndi" starts with the drive "e:\", and a bare
			// "e:" is a prefix of "e:\". A bare letter such as "e" with no colon also matches
			// through the second test.
			if (Value.StartsWith(RootDrive.ToLower()) || RootDrive.ToLower().StartsWith(Value))
			{
				RootDirectory = Value;
				break;
			}
		}


		if (string.IsNullOrEmpty(RootDirectory) == false)
		{
			//create a temp directory if it does not exists in the drives location
			string FileDirectory = Path.Combine(RootDirectory, "temp/Zennonia/NDIDiagnostics");
			// A fresh GUID name per run means two runs never share a test file.
			string FileName = $"{Guid.NewGuid().ToString()}.ndst";

			// If the folder cannot be created, Location is cleared, so the writer skips its test
			// and both speeds report 0.
			Location = Path.GetFullPath(Path.Combine(FileDirectory, FileName));

			if (Directory.Exists(FileDirectory) == false)
			{
				//try to create a folder...and the file
				try { Directory.CreateDirectory(FileDirectory); } catch { Location = string.Empty; }
			}
		}
		else
		{
			//try to use the temp file folder because we know our user location has a writable location...
			string TempFile = Path.GetTempFileName();

			try
			{
				// GetTempFileName creates a zero-length file. It is removed here and only its
				// unique name is reused with the .ndst extension.
				File.Delete(TempFile);
			}
			catch
			{
			}
			finally
			{
				Location = TempFile.Replace(".tmp", ".ndst");
			}
		}


		return (Location);
	}


	/// <summary>
	/// return total space and free space for the drive in question...the drivename is the value passed in that does not need to be a file, just / or D:/ or E: etc...this function will parse out the determinant of what drive we are looking for
	/// </summary>
	/// <param name="DriveName"></param>
	/// <returns></returns>
	private static DriveSpace GetDriveSpaceInfo(string DriveName)
	{
		if (string.IsNullOrEmpty(DriveName) == false)
		{
			//get the Drive Name c:, d:, e: etc
			string Value = DriveName.Substring(0, 1).ToLower();

			foreach (string Drive in Directory.GetLogicalDrives())
			{
				string DirectoryDrive = Drive.ToLower();

				// Only the first letter of the name is compared, so "D:/" and "d:" pick the same
				// drive.
				if (DirectoryDrive.StartsWith(Value) || Value.StartsWith(DirectoryDrive))
				{
					IEnumerable<DriveInfo>? Info = DriveInfo.GetDrives()?.Select(Info => Info);
					// Drives that are not ready are skipped, because reading their sizes would
					// throw.
					IEnumerable<DriveInfo> Drives = Info?.Where((Item) => Item.RootDirectory.FullName.ToLower().StartsWith(DirectoryDrive) && Item.IsReady) ?? new List<DriveInfo>();

					if (Drives == null || Drives.Count() < 1)
						break;

					DriveInfo SelectedDrive = Drives.ElementAt(0);

					return new DriveSpace()
					{
						FreeSpace = SelectedDrive.AvailableFreeSpace,
						TotalSpace = SelectedDrive.TotalSize
					};
				}
			}
		}

		// If no ready drive matches, both sizes are reported as 0.
		return (new DriveSpace());
	}

	private class DriveSpace
	{
		public long FreeSpace { get; set; }
		public long TotalSpace { get; set; }
	}
}

public static class CommandParser
{
	//a list of tag words for command line args only supports -/ as a prefix with no spaces in the name of the tags
	private static readonly Dictionary<string, string> Arguments = new Dictionary<string, string>();

	public static void ReadCommandLine(string[] args)
	{
		Arguments.Clear();

		int Index = 0;

		while (Index < args.Length)
		{
			string Tag;
			string Value;

			if (IsSwitch(args[Index]))
			{
				// For "/tag=value" this Tag still holds "=value" and is replaced by the split key
				// below.
				Tag = args[Index].Remove(0, 1).ToLower();

				//handle the case where they use tag=value or /tag="tag w/ spaces" or -tag value...in this order
				if (args[Index].Contains("="))
				{
					string[] Tokens = args[Index].Split('=');
					// Only the text between the first and second '=' is kept as the value. Quotes
					// around it are already removed by the shell.
					AddArgument(Tokens[0].Remove(0, 1).ToLower(), Tokens[1]);
				}
				else if ((Index + 1) < args.Length && IsSwitch(args[Index + 1]) == false)
				{
					// Index is moved past the value here, so the value is not read again as a
					// separate argument.
					Value = args[++Index];

					AddArgument(Tag, Value);
				}
				else
					AddArgument(Tag, string.Empty); //it is a true/false flag switch like /itest1 or /itest2
			}

			Index++;
		}
	}

	public static string? GetCommandLineArg(string ArgName)
	{
		string Value;

		// Keys are stored in lower case, so ArgName must already be lower case to match.
		if (Arguments.TryGetValue(ArgName, out Value) == false)
			return null;

		return Value;
	}

	public static bool ContainsSwitch(string Key)
	{
		string Tag = Key.ToLower();

		if (string.IsNullOrEmpty(Tag))
			return false;

		return Arguments.ContainsKey(Tag);
	}

	private static bool IsSwitch(string Value)
	{
		return (!string.IsNullOrEmpty(Value) && (Value.StartsWith("/") || Value.StartsWith("-")));
	}

	private static bool AddArgument(string Key, string Value)
	{
		if (!string.IsNullOrEmpty(Key))
		{
			if (!Arguments.ContainsKey(Key))
			{
				Arguments.Add(Key, Value);
			}
			else
			{
				// If a tag is repeated, the last value wins.
				Arguments[Key] = Value;
			}
		}

		return (true);
	}
}

namespace Utilities.NDI.DiskSpeedCheck.Tests;

public sealed class DiskSpeedReader
{
	public float TestDuration { get; private set; }
	public float CalculatedSpeed { get; private set; }

	public float MaximumTestTime { get; set; } = 5.0f;

	public string FileLocation { get; set; }
	public long DataSize { get; set; }


	public DiskSpeedReader(string InFileLocation, long InDataSize = 512 * 1024 * 1024, float InTestTime = 5.0f)
	{
		DataSize = InDataSize;
		MaximumTestTime = InTestTime;
		FileLocation = InFileLocation;
	}


	public void Execute(Action<float>? ProgressCallback = null)
	{
		//initialize the values
		TestDuration = 0;
		CalculatedSpeed = 0.0f;

		if (string.IsNullOrEmpty(FileLocation) == false && File.Exists(FileLocation))
		{
			// The buffer size is DataSize cast to int. It stays within int range only because
			// Program caps the size at 512 MB.
			using (FileStream fileStream = new FileStream(FileLocation, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, (int)DataSize, false))
			{
				int recoveredDataSize = 0;
				float lastMilestone = 0.0f;
				

				//setup the timer
				float totalTime = 0;
				System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();

				while (recoveredDataSize < DataSize && totalTime < MaximumTestTime)
				{
					//setup the buffer to hold the data for the disk test
					int length = (int)Math.Min(fileStream.Length - fileStream.Position, DataSize);
					if (length != 0)
					{
						byte[] buffer = new byte[length];

						//record the total time it takes to perform this activity and we will use the file size to determine our final transfer rate.
						timer.Start();

						//read the data from the disk
						recoveredDataSize += fileStream.Read(buffer, 0, length);

						//flush the write buffer, no need to get stream info after just to be safe
						fileStream.Flush(true);

						//stop the timer
						timer.Stop();

						totalTime = (float)timer.Elapsed.TotalSeconds;
						float Progress = recoveredDataSize / (float)DataSize;

						if (ProgressCallback != null && Progress < 1.0f && totalTime < MaximumTestTime)
						{
							//update every 66ms or so at most for performance reasons
							if ((totalTime - lastMilestone) > 0.06666667f)
							{
								lastMilestone = totalTime;

								//this will alway slow things down because i need to update every 66ms to provide the user a fluid progress bar no matter what
								float CurrentProgress = ((totalTime / MaximumTestTime) > Progress) ? (totalTime / MaximumTestTime) : Progress;

								//report back the progress as a percentage 0-100% Since we are using a write method, that is constant speed, meaning there is a determanistic end, we can create a regular timed progress
								ProgressCallback(CurrentProgress * 100.0f);
							}
						}
					}
					else
					{
						//an empty file has nothing to read, so stop the test and report 0
						if (fileStream.Length == 0)
							return;

						//just restart filling the disk over and over until we time out
						fileStream.Seek(0, SeekOrigin.Begin);
					}
				}

				//record final time span
				TestDuration = totalTime;
				// The speed is in bytes per second, measured only over the timed Read and Flush
				// calls.
				CalculatedSpeed = ((float)recoveredDataSize / totalTime);
			}
		}
	}
}

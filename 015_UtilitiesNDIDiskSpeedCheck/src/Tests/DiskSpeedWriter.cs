using System.Text;

namespace Utilities.NDI.DiskSpeedCheck.Tests;

public sealed class DiskSpeedWriter
{
	public float TestDuration { get; private set; }
	public float CalculatedSpeed { get; private set; }

	public float MaximumTestTime { get; set; } = 5.0f;

	public string FileLocation { get; set; }
	public long DataSize { get; set; }


	public DiskSpeedWriter(string InFileLocation, long InDataSize = 512 * 1024 * 1024, float InTestTime = 5.0f)
	{
		DataSize = InDataSize;
		MaximumTestTime = InTestTime;
		FileLocation = InFileLocation;
	}


	public void Execute(Action<float>? ProgressCallback = null)
	{
		//initialize the values
		TestDuration = 0.0f;
		CalculatedSpeed = 0.0f;

		if (string.IsNullOrEmpty(FileLocation) == false)
		{
			const int minBlockSize = 32 * 1024 * 1024;
			using (FileStream fileStream = new FileStream(FileLocation, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, 4096, false))
			{
				int recoveredDataSize = 0;
				float lastMilestone = 0;

				//setup the timer
				float totalTime = 0;
				System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();

				//test string
				StringBuilder testString = new StringBuilder();
				Random randomBytes = new Random((int)DateTime.Now.Ticks);

				//determine maximum buffer size to use
				int maximumSize = (int)Math.Max(4 * 1024 * 1024, Math.Min(DataSize / 60, minBlockSize));

				while (recoveredDataSize < DataSize && totalTime < MaximumTestTime)
				{
					//determine maximum buffer size to use
					int iterationSize = (int) Math.Min(DataSize - recoveredDataSize, maximumSize);
					// The file never grows past 32 MB. Blocks are cut at that size, and a zero
					// result triggers the rewind below.
					iterationSize = (int)Math.Min(minBlockSize - fileStream.Position, iterationSize);

					if (iterationSize != 0)
					{
						//setup the buffer to hold the data for the disk test
						testString.Clear();
						for (long Index = 0; Index < (long)iterationSize; Index++)
							testString.Append((char)randomBytes.Next(32, 126));

						byte[] buffer = Encoding.UTF8.GetBytes(testString.ToString());

						//record the total time it takes to perform this activity and we will use the file size to determine our final transfer rate.
						timer.Start();

						//write the data to the disk


						fileStream.Write(buffer, 0, iterationSize);


						//flush the write buffer, no need to get stream info after just to be safe
						fileStream.Flush(true);

						//stop the timer
						timer.Stop();


						recoveredDataSize += iterationSize;
						totalTime = (float)timer.Elapsed.TotalSeconds;

						//we are floating needs point math to calculate result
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
								ProgressCallback(CurrentProgress * 100);
							}
						}
					}
					else
					{
						//just restart filling the disk over and over until we time out
						fileStream.Seek(0, SeekOrigin.Begin);
					}
				}



				//record final time span
				TestDuration = totalTime;
				// The speed is in bytes per second over total bytes written. Rewritten regions
				// count again.
				CalculatedSpeed = ((float)recoveredDataSize) / totalTime;
			}
		}
	}
}

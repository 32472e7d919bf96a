/*
 * Keeps a process-wide count of instances: each constructor call atomically adds one, and
 * UnRegister atomically subtracts one and sets IsUnRegistered, unless the shared count already
 * reads zero.
 */
using System.Threading;


namespace Components.UI.Switcher
{
    public class CompBinDumbnailCounter
    {
        private int id;
        private static int Counter;

        public bool IsUnRegistered { get; set; }

        public static bool IsCounterAtZERO
        {
            get { return (CompBinDumbnailCounter.ReadCounter() == 0 ? true : false); }
        }

        public readonly int MaxCounter = 16;

        public CompBinDumbnailCounter(int id)
        {
            this.id = id;
            Interlocked.Increment(ref CompBinDumbnailCounter.Counter);
        }

        public static int ReadCounter()
        {
            // Volatile.Read returns the most recent value written by any thread's Interlocked
            // calls.
            return Volatile.Read(ref CompBinDumbnailCounter.Counter);
        }

        public void UnRegister()
        {
			// A count that already reads zero is left at zero, and IsUnRegistered stays unchanged.
			if (CompBinDumbnailCounter.ReadCounter() != 0)
			{
				IsUnRegistered = true;
				Interlocked.Decrement(ref CompBinDumbnailCounter.Counter);
			}
        }
    }
}

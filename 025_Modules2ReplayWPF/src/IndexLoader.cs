/*
 * Reads binary index files for replay media, each a fixed-size header followed by a run of
 * fixed-size item records. Each header or record is copied byte for byte from the file into an
 * explicit-layout struct. Load opens the file through Win32 and works out how many records fit
 * after the header. It then calls Read once for the header and once per item, and Read can undo an
 * XOR scramble keyed by file position. The structs decode packed bit fields through GetBitField
 * and frame-rate codes through GetFrameRate, and items order by TimeCode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace Modules2.Replay.WPF
{
	/// <summary>
	/// A 16-byte MPG index header; the field offsets fix the on-disk layout that Read copies in, so
	/// they must match the file exactly.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Pack = 1)]
	public struct MpgHeader
	{
		[FieldOffset(0)]
		public UInt64 StartTimeOffset;
		[FieldOffset(8)]
		public UInt16 xRes;
		[FieldOffset(10)]
		public UInt16 yRes;
		[FieldOffset(12)]
		private UInt16 InformationFields;
		[FieldOffset(14)]
		private UInt16 Reserved;

		/// <summary>
		/// InformationFields packs bits 0-3 aspect ratio, 4-5 chroma format, 6-9 frame-rate code
		/// and 10-12 flags. For example, 0x0485 gives (1157 &gt;&gt; 6) &amp; 0xF = 2 for the
		/// frame-rate code, which is 24 Hz.
		/// </summary>
		public UInt16 AspectRatioInformation { get { return IndexLoader.GetBitField(InformationFields, 0, 4); } }
		public UInt16 ChromaFormat { get { return IndexLoader.GetBitField(InformationFields, 4, 2); } }
		public FrameRateValueType FrameRateValue { get { return (FrameRateValueType)IndexLoader.GetBitField(InformationFields, 6, 4); } }
		public Boolean Progressive { get { return (IndexLoader.GetBitField(InformationFields, 10, 1) != 0); } }
		public Boolean IntraOnly { get { return (IndexLoader.GetBitField(InformationFields, 11, 1) != 0); } }
		public Boolean FracturedAudio { get { return (IndexLoader.GetBitField(InformationFields, 12, 1) != 0); } }

		public double FrameRate { get { bool isDropFrame; return IndexLoader.GetFrameRate(FrameRateValue, out isDropFrame); } }
	}

	/// <summary>
	/// A 24-byte MPG index record; Load keeps only records whose StreamID is 0xE0.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Pack = 1)]
	public struct MpgItem : IIndexItem, IComparable, IComparable<IIndexItem>
	{
		[FieldOffset(0)]
		private UInt32 StreamIDFields;
		[FieldOffset(4)]
		public UInt32 Size;
		[FieldOffset(8)]
		public UInt64 FileOffset;
		[FieldOffset(16)]
		private Int64 m_PTS;

		/// <summary>
		/// Builds a record that carries only a time. The input uses the same units TimeCode
		/// returns: 90 kHz ticks times 1000/9 gives ten million per second, so 100 ns. It is stored
		/// as truncated ticks, so 1500 becomes 13 ticks, which reads back as 1444.
		/// </summary>
		public MpgItem(Int64 timeCode)
		{
			this.StreamIDFields		= 0;
			this.Size			= 0;
			this.FileOffset		= 0;
			m_PTS = (timeCode * 9) / 1000;
		}

		public byte StreamID { get { return (byte)IndexLoader.GetBitField(StreamIDFields, 0, 8); } }
		public Int64 PTS { get { return (m_PTS * 1000) / 9; } }						// files contain PTS in units of 90kHz

		public Int64 TimeCode { get { return (m_PTS * 1000) / 9; } }

		/// <summary>
		/// Ordering uses TimeCode alone; comparing with an object that is not an IIndexItem throws
		/// InvalidCastException.
		/// </summary>
		int IComparable.CompareTo(object other) { return this.TimeCode.CompareTo(((IIndexItem)other).TimeCode); }
		int IComparable<IIndexItem>.CompareTo(IIndexItem other) { return this.TimeCode.CompareTo(other.TimeCode); }
	}


	[StructLayout(LayoutKind.Explicit, Pack = 1)]
	public struct MovHeader
	{
		[FieldOffset(0)]
		public UInt64 StartTimeOffset;
		[FieldOffset(8)]
		public UInt32 DataFormat;
		[FieldOffset(12)]
		public UInt16 xRes;
		[FieldOffset(14)]
		public UInt16 yRes;
		[FieldOffset(16)]
		private UInt16 InformationFields;
		[FieldOffset(18)]
		public UInt16 FrameDuration;
		[FieldOffset(20)]
		private UInt32 Reserved;

		public UInt16 AspectRatioInformation { get { return IndexLoader.GetBitField(InformationFields, 0, 4); } }
		public UInt16 ChromaFormat { get { return IndexLoader.GetBitField(InformationFields, 4, 2); } }
		public FrameRateValueType FrameRateValue { get { return (FrameRateValueType)IndexLoader.GetBitField(InformationFields, 6, 4); } }
		public Boolean Progressive { get { return IndexLoader.GetBitField(InformationFields, 10, 1) != 0; } }
		public Boolean IntraOnly { get { return IndexLoader.GetBitField(InformationFields, 11, 1) != 0; } }
		public Boolean FracturedAudio { get { return IndexLoader.GetBitField(InformationFields, 12, 1) != 0; } }

		public double FrameRate { get { bool isDropFrame; return IndexLoader.GetFrameRate(FrameRateValue, out isDropFrame); } }
	}

	/// <summary>
	/// A 24-byte MOV index record. Unlike MpgItem, it stores TimeCode directly and keeps PTS in a
	/// packed field.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Pack = 1)]
	public struct MovItem : IIndexItem, IComparable, IComparable<IIndexItem>
	{
		[FieldOffset(0)]
		public Int64 FileOffset;
		[FieldOffset(8)]
		private Int64 TimeStampSizeFields;
		[FieldOffset(16)]
		private Int64 m_TimeCode;

		public MovItem(Int64 timeCode)
		{
			this.FileOffset			= 0;
			this.TimeStampSizeFields	= 0;
			m_TimeCode = timeCode;
		}

		/// <summary>
		/// TimeStampSizeFields holds the size in bits 0-27 and a 90 kHz PTS in bits 28-63. The mask
		/// in GetBitField drops the sign bits that the arithmetic shift brings in.
		/// </summary>
		public Int64 Size { get { return IndexLoader.GetBitField(TimeStampSizeFields, 0, 28); } }
		public Int64 PTS { get { return (IndexLoader.GetBitField(TimeStampSizeFields, 28, 36) * 1000) / 9; } }

		public Int64 TimeCode { get { return m_TimeCode; } }

		int IComparable.CompareTo(object other) { return this.TimeCode.CompareTo(((IIndexItem)other).TimeCode); }
		int IComparable<IIndexItem>.CompareTo(IIndexItem other) { return this.TimeCode.CompareTo(other.TimeCode); }
	}

	/// <summary>
	/// A 44-byte header with no padding, so start_timecode sits at the unaligned offset 2 exactly
	/// as it does in the file.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Pack = 1)]
	public struct MovHeader2
	{
		[FieldOffset(0)]
		public UInt16 version;
		[FieldOffset(2)]
		public UInt64 start_timecode;
		[FieldOffset(10)]
		public UInt32 video_type;
		[FieldOffset(14)]
		public UInt16 xres;
		[FieldOffset(16)]
		private UInt16 yres;
		[FieldOffset(18)]
		public UInt32 frame_rate_n;
		[FieldOffset(22)]
		private UInt32 frame_rate_d;
		[FieldOffset(26)]
		private float aspect_ratio;
		[FieldOffset(30)]
		private UInt16 progressive;
		[FieldOffset(32)]
		private UInt32 audio_type;
		[FieldOffset(36)]
		private UInt16 no_samples;
		[FieldOffset(38)]
		private UInt16 no_channels;
		[FieldOffset(40)]
		private UInt32 sample_rate;

		/// <summary>
		/// Computes a rational rate, for example 30000 / 1001 gives 29.97; a zero denominator
		/// yields Infinity or NaN rather than an exception.
		/// </summary>
		public double FrameRate { get { return (double)frame_rate_n / (double)frame_rate_d; } }
	}


	public static class IndexLoader
	{
		/// <summary>
		/// These are Win32 access rights for CreateFile. This nested type hides
		/// System.IO.FileAccess inside the class, which is why Load qualifies the library type.
		/// </summary>
		[Flags]
		public enum FileAccess : uint
		{
			GenericRead = 0x80000000,
			GenericWrite = 0x40000000,
			GenericExecute = 0x20000000,
			GenericAll = 0x10000000
		}
		[Flags]
		public enum FileShare : uint
		{
			None = 0x00000000,
			Read = 0x00000001,
			Write = 0x00000002,
			Delete = 0x00000004
		}

		/// <summary>
		/// A repeating XOR key; each data byte uses the key byte at its absolute file position
		/// modulo the key length.
		/// </summary>
		private static readonly byte[] HashBytes = Encoding.ASCII.GetBytes("HASH_BYTES_PLACEHOLDER");

		/// <summary>
		/// System.IO.FileMode values match the Win32 creation dispositions, so FileMode.Open passes
		/// as OPEN_EXISTING.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern SafeFileHandle CreateFile(
			string lpFileName,
			FileAccess dwDesiredAccess,
			FileShare dwShareMode,
			IntPtr SecurityAttributes,
			FileMode dwCreationDisposition,
			UInt32 dwFlagsAndAttributes,
			IntPtr hTemplateFile);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool GetFileSizeEx(SafeFileHandle hFile, out long lpFileSize);


		/// <summary>
		/// XOR is its own inverse, so the same call both scrambles and unscrambles. The key index
		/// starts at position, the file offset of data[0], so a record decodes correctly wherever
		/// it is read from.
		/// </summary>
		public static void UnscrambleData(byte[] data, long position, int size)
		{
			int hashByteOffset = (int)position;
			for (int i = 0; i < size; i++)
			{
				data[i] ^= HashBytes[hashByteOffset % HashBytes.Length];
				hashByteOffset++;
			}
		}

		/// <summary>
		/// Returns length bits starting at bit offset, shifted down to bit 0.
		/// </summary>
		public static UInt16 GetBitField(UInt16 field, int offset, int length)
		{
			return (UInt16)((field >> offset) & ((1 << length) - 1));
		}

		public static Int64 GetBitField(Int64 field, int offset, int length)
		{
			return ((field >> offset) & ((1L << length) - 1L));
		}

		/// <summary>
		/// Maps the 4-bit frame-rate code to its rate, and only code 4 (29.97 Hz) is marked
		/// drop-frame. Code 0 yields 0, and codes 9-15 index past the table and throw
		/// IndexOutOfRangeException.
		/// </summary>
		public static double GetFrameRate(FrameRateValueType frv, out bool isDropFrame)
		{
			var data = new(double, bool)[]
			{
				(0,false),
				(24000.0/1001.0,	false),		// Frame rate code 1:  23.976 Hz
				(24,	false),		// Frame rate code 2:  24 Hz
				(25,	false),		// Frame rate code 3:  25 Hz
				(30000.0/1001.0, true),		// Frame rate code 4:  29.97 Hz
				(30,	false),		// Frame rate code 5:  30 Hz
				(50,	false),		// Frame rate code 6:  50 Hz
				(60000.0/1001.0, false),		// Frame rate code 7:  59.94 Hz
				(60,	false),		// Frame rate code 8:  60 Hz
			};

			isDropFrame = data[(int)frv].Item2;
			return data[(int)frv].Item1;
		}

		/// <summary>
		/// Copies Marshal.SizeOf(T) bytes into a T. A short read at end of file, or any exception,
		/// gives default(T) and false.
		/// </summary>
		public static bool Read<T>(BinaryReader stream, out T val, bool unscramble = false) where T : struct
		{
			GCHandle gch = new GCHandle();
			try
			{
				// The position is taken before reading because the unscramble key is indexed by
				// the file offset of the bytes.
				var streamPosition = stream.BaseStream.Position;
				var size = Marshal.SizeOf(typeof(T));
				var data = stream.ReadBytes(size);
				if (data.Length != size)
				{
					val = default(T);
					return false;
				}
				if (unscramble) UnscrambleData(data, streamPosition, size);
				// Pinning keeps the array in place while PtrToStructure reads through its raw
				// address, and finally releases the pin on every path.
				gch = GCHandle.Alloc(data, GCHandleType.Pinned);
				val = (T)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(T));
			}
			catch { val = default(T); return false; }
			finally { if (gch.IsAllocated) gch.Free(); }
			return true;
		}

		/// <summary>
		/// Fills header and up to numItemsToLoad items from the file at path. It returns false only
		/// when the file cannot be opened. A file no larger than the header, or a header that fails
		/// to read, still returns true without adding items.
		/// </summary>
		public static bool Load<T, U>(string path, ref T header, List<U> items, int numItemsToLoad, bool unscramble = false) where T : struct where U : struct
		{
			bool isMPG = typeof(U) == typeof(MpgItem);

			// Open the file for reading
			SafeFileHandle hFile = CreateFile(path, IndexLoader.FileAccess.GenericRead, IndexLoader.FileShare.Read | IndexLoader.FileShare.Write, IntPtr.Zero, FileMode.Open, 0, IntPtr.Zero);
			// CreateFile shares Read and Write, so the file can be opened while another handle
			// still has it open for writing.
			if (hFile == null || hFile.IsInvalid)
			{
				return false;
			}

			// Get the file size so we know how many items we have
			long fileSize;
			// The file must be strictly larger than the header.
			if (GetFileSizeEx(hFile, out fileSize) && fileSize > Marshal.SizeOf(typeof(T)))
			{
				// The FileStream takes over hFile, and disposing the reader closes it.
				using (BinaryReader stream = new BinaryReader(new FileStream(hFile, System.IO.FileAccess.Read)))
				{
					// Read in the header
					if (Read<T>(stream, out header, unscramble))
					{
					// if we don't have a list to load the items into, then we're done
					if (items == null) return true;

						// read in items
						int numItems = Math.Min((int)(fileSize - Marshal.SizeOf(typeof(T))) / Marshal.SizeOf(typeof(U)), numItemsToLoad);
						// numItems counts whole records after the header. For example, a 1000-byte
						// file with a 16-byte MpgHeader and 24-byte items gives 984 / 24 = 41,
						// which is then capped by numItemsToLoad.
						items.Capacity = numItems;
						for (int ItemsRead = 0; ItemsRead < numItems; ItemsRead++)
						{
							U i;
							// A short read at end of file ends the loop early.
							if (!Read(stream, out i)) break;
							// Non-video MPG records are skipped but still count toward numItems,
							// so fewer than numItems may be added. Casting through object is what
							// lets the generic U become an MpgItem.
							if (isMPG && ((MpgItem)(object)i).StreamID != 0xE0) continue;
							items.Add(i);
						}
						// Releases the capacity reserved for records that were skipped or never
						// read.
						items.TrimExcess();
					}
				}
			}

			return true;
		}
	}
}

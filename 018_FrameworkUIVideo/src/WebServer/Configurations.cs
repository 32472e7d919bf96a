/*
 * Web-server view models: ShortcutEntry and TimecodeEntry are child items whose properties bind to
 * lowercase protobuf field names. ShortcutStateConfiguration and TimeCodeConfiguration are roots,
 * each holding a thread-safe Entries list bound to EntriesList of its own configuration.Builder.
 * Every setter stores and notifies only on a changed value, and each bound property declares a
 * custom default through Fc4Default.
 */
using Google.ProtocolBuffers;
using FrameWork.Data.WebServer;
using System;

namespace Framework.UI.Video.WebServer
{
    public class ShortcutEntry : ViewModel
    {
		/// <summary>
		/// Each of the four string fields defaults to an empty string rather than null when the
		/// custom default applies.
		/// </summary>
		[VmBinding("name"), Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "")]
		public string Name
        {
            get { return _Name; }
            set
            {
                if (value == _Name) return;
                _Name = value;
                NotifyPropertyChanged("Name");
            }
        }
        private string _Name;

		[VmBinding("sender"), Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "")]
		public string Sender
        {
            get { return _Sender; }
            set
            {
                if (value == _Sender) return;
                _Sender = value;
                NotifyPropertyChanged("Sender");
            }
        }
        private string _Sender;

		[VmBinding("type"), Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "")]
		public string Type
        {
            get { return _Type; }
            set
            {
                if (value == _Type) return;
                _Type = value;
                NotifyPropertyChanged("Type");
            }
        }
        private string _Type;

		[VmBinding("value"), Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "")]
		public string Value
        {
            get { return _Value; }
            set
            {
                if (value == _Value) return;
                _Value = value;
                NotifyPropertyChanged("Value");
            }
        }
        private string _Value;

		public ShortcutEntry(RootViewModel owner, ViewModel parent) : base(owner, parent) { }
	}

	public class ShortcutStateConfiguration : RootViewModel<FrameWork.Data.WebServer.ShortcutState.configuration.Builder>
	{
		/// <summary>
		/// Entries is created at construction, so the list is never null unless a caller assigns
		/// null through the public setter.
		/// </summary>
		[VmBinding("EntriesList")]
		public ThreadSafeObservableCollection<ShortcutEntry> Entries { get; set; } = new ThreadSafeObservableCollection<ShortcutEntry>();

		public ShortcutStateConfiguration(String fcName) : base(fcName) { }
	}

	public class TimeCodeConfiguration : RootViewModel<FrameWork.Data.WebServer.TimeCode.configuration.Builder>
	{
		[VmBinding("EntriesList")]
		public ThreadSafeObservableCollection<TimecodeEntry> Entries { get; set; } = new ThreadSafeObservableCollection<TimecodeEntry>();

		public TimeCodeConfiguration(String fcName) : base(fcName) { }
	}

    public class TimecodeEntry : ViewModel
    {
		/// <summary>
		/// TimerID defaults to -1, not the zero an int field would otherwise hold.
		/// </summary>
		[VmBinding("timerid"), Fc4Default(Fc4Default.DefaultType.UseCustomDefault, -1)]
		public int TimerID
        {
            get { return _TimerID; }
            set
            {
                if (value == _TimerID) return;
                _TimerID = value;
                NotifyPropertyChanged("TimerID");
            }
        }
        private int _TimerID;

		/// <summary>
		/// The L and d suffixes box the defaults as long and double, matching the Timecode and
		/// FrameRate property types, since CustomDefault is stored as object.
		/// </summary>
		[VmBinding("timecode"), Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0L)]
		public long Timecode
        {
            get { return _Timecode; }
            set
            {
                if (value == _Timecode) return;
                _Timecode = value;
                NotifyPropertyChanged("Timecode");
            }
        }
        private long _Timecode;

		[VmBinding("framerate"), Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0d)]
		public double FrameRate
        {
            get { return _FrameRate; }
            set
            {
                // Double == is exact, so NaN never equals itself and setting NaN again notifies
                // every time, while 0.0 and -0.0 compare equal and do not.
                if (value == _FrameRate) return;
                _FrameRate = value;
                NotifyPropertyChanged("FrameRate");
            }
        }
        private double _FrameRate;

		public TimecodeEntry(RootViewModel owner, ViewModel parent) : base(owner, parent) { }
	}
}

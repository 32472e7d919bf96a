/*
 * Timecode input configuration: a root view model bound to configuration.Builder with a
 * thread-safe list of Input children, each carrying a timecode source and a source number bound to
 * same-named builder fields.
 */
using System;
using FrameWork.Data.Timecode.Input;
using System.Windows;

namespace Framework.UI.Video.Timecode
{
    public class Configuration : RootViewModel<configuration.Builder>
	{
		[VmBinding("InputsList")]
		public ThreadSafeObservableCollection<Input> Inputs { get; set; } = new ThreadSafeObservableCollection<Input>();

		public Configuration(string fcName) : base(fcName) { }
	}

	public class Input : ViewModel
	{
		/// <summary>
		/// When offline, Source falls back to E_TIMECODE_SOURCE_AUTO rather than the proto default,
		/// while SourceNum keeps the proto default.
		/// </summary>
		[VmBinding, Fc4Default(Fc4Default.DefaultType.UseCustomDefault, configuration.Types.e_timecode_source.E_TIMECODE_SOURCE_AUTO)]
		public configuration.Types.e_timecode_source Source
		{
			get { return _source; }
			set
			{
				if (_source == value) return;
				_source = value;
				NotifyPropertyChanged("Source");
			}
		}
		private configuration.Types.e_timecode_source _source;
		[VmBinding, Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
		public int SourceNum
		{
			get { return _sourceNum; }
			set
			{
				if (value == _sourceNum) return;
				_sourceNum = value;
				NotifyPropertyChanged("SourceNum");
			}
		}
		private Int32 _sourceNum;

		public Input(RootViewModel owner, ViewModel parent) : base(owner, parent) { }
	}
}

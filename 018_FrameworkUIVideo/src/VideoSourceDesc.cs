using Google.ProtocolBuffers;
using Framework.UI;
using SB = System.Windows;

namespace Framework.UI.Video
{
	/// <summary>
	/// <para>Class declaration for VideoSourceDesc view-model node.</para>
	/// </summary>
	public class VideoSourceDesc : ViewModel
	{
		#region Private Members

		/// <summary>
		/// The custom defaults are an empty name and row 0.
		/// </summary>
		private string _DefaultName;
		private int _SwitcherRowNumber;

		
		/// <summary>
		/// The tally child node. Its setter compares by reference, so only a different Tally
		/// instance notifies.
		/// </summary>
		private Tally _Tally;
		#endregion
		/// <summary>
		/// <para>Initializes a new instance of the <see cref="VideoSourceDesc"/> class.</para>
		/// </summary>
		/// <param name="owner">The ::RootViewModel owner of this ::ViewModel.</param>
		/// <param name="parent">The parent of this node in the user interface 
		/// tree.</param>
		public VideoSourceDesc(RootViewModel owner, ViewModel parent) :
			base(owner, parent)
		{
		}

		/// <summary>
		/// <para>The default name is a binding associated
		/// with the Video Source descriptor node of back-end components.</para>
		/// </summary>
		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, "")]
        public string DefaultName
        {
			get
			{
				return _DefaultName;
			}
			set
			{
				// Only a real change notifies, so repeated syncs of the same name stay quiet.
				if (value == _DefaultName) 
					return;
				_DefaultName = value;
				NotifyPropertyChanged("DefaultName");
            }
        }

		/// <summary>
		/// <para>The switcher row number.</para>
		/// </summary>
		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0)]
        public int SwitcherRowNumber
		{
			get
			{
				return _SwitcherRowNumber;
			}
			set
			{
				// Equal values return early without notifying.
				if (value == _SwitcherRowNumber) 
					return;
				_SwitcherRowNumber = value;
				NotifyPropertyChanged("SwitcherRowNumber");
            }
        }

		/// <summary>
		/// <para>The tally node related to this object.</para>
		/// </summary>
		[VmBinding]
        public Tally Tally
		{
			get
			{
				return _Tally;
			}
			set
			{
				if (value == _Tally) 
					return;
				_Tally = value;
				NotifyPropertyChanged("Tally");
            }
        }	

		/// <summary>
		/// The kinds of source a preview window shows: a camera's shading (colour control) view,
		/// or any other.
		/// </summary>
		public enum SourceType
		{
			NONE,
			SHADE_MAIN
		}
    }
}

using Framework.UI;
using SB = System.Windows;

namespace Framework.UI.Video
{
	/// <summary>
	/// <para>Class declaration for AudioIoDesc view-model node.</para>
	/// </summary>
	public class AudioIoDesc : ViewModel
	{
		private string _DefaultName;
		/// <summary>
		/// Bound to the back-end field AudioRowNumber, with −1 as its custom default.
		/// </summary>
		private int _AudioRowNum;

		/// <summary>
		/// <para>Initializes a new instance of the
		/// <see cref="AudioIoDesc"/> class.</para>
		/// </summary>
		/// <param name="owner">The ::RootViewModel owner of this
		/// <see cref="T:ViewModel"/>.</param>
		/// <param name="parent">The parent of this node in the user interface
		/// tree</param>
		public AudioIoDesc(RootViewModel owner, ViewModel parent) :
			base(owner, parent)
		{
		}

		/// <summary>
		/// <para>Binding for the name represented by the audio its
		/// as it should be so this value can be send to back to FC</para>
		/// </summary>
		[VmBinding]
		public string DefaultName
		{
			get
			{
				return _DefaultName;
			}
			set
			{
				// Only a real change notifies, so writing back an unchanged name raises nothing.
				if (value == _DefaultName) return;
				_DefaultName = value;
				NotifyPropertyChanged("DefaultName");
			}
		}

		/// <summary>
		/// <para>Defines a view-model relevant bindings of AudioRowNumber audio description.</para>
		/// </summary>
		[VmBinding("AudioRowNumber")]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, -1)]
		public int AudioRowNum
		{
			get
			{
				return _AudioRowNum;
			}
			set
			{
				// Equal values return early, so the binding sees no change event.
				if (value == _AudioRowNum)
					return;
                _AudioRowNum = value;
				NotifyPropertyChanged("AudioRowNum");
            }
        }
    }
}

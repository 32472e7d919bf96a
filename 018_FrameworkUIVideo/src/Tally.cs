using Google.ProtocolBuffers;

using Framework.UI;

namespace Framework.UI.Video
{
	/// <summary>
	/// <para>Class declaration for the view-model node backed by a tally
	/// protocol buffer.</para>
	/// </summary>
	public class Tally : ViewModel
	{
		#region Private Members

		/// <summary>
		/// Both flags default to false. They are independent, so a source can be on program and
		/// preview at once.
		/// </summary>
		private bool _IsOnProgram;
		private bool _IsOnPreview;
		#endregion	
		/// <summary>
		/// <para>Initializes a new instance of the <see cref="Tally"/> class.</para>
		/// </summary>
		/// <param name="owner">The root owner of this <see cref="ViewModel"/>.</param>
		/// <param name="parent">The parent of this in the user interface tree.</param>
		public Tally(RootViewModel owner, ViewModel parent) :
			base(owner, parent)
		{
		}
		
		/// <summary>
		/// <para>Gets or sets a value indicating whether [is on program].</para>
		/// <para>Binding for whether this source is a program (on-air) source.</para>
		/// </summary>
		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
		public bool IsOnProgram
		{
			get
			{
				return _IsOnProgram;
			}
			set
			{ 
				// Only a real change notifies, so a sync that writes back the same value stays
				// quiet.
				if (value == _IsOnProgram) 
					return;
				_IsOnProgram = value;
				NotifyPropertyChanged("IsOnProgram");
            }
        }

		/// <summary>
		/// <para>Gets or sets a value indicating whether [is on preview].</para>
		/// <para>Binding for whether this source is a current preview
		/// source.</para>
		/// </summary>
		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
		public bool IsOnPreview
		{
			get
			{
				return _IsOnPreview;
			}
			set
			{
				// Same rule as IsOnProgram.
				if (value == _IsOnPreview) 
					return;
				_IsOnPreview = value;
				NotifyPropertyChanged("IsOnPreview");
            }
        }
	}
}

/*
 * A WPF user control base that implements IShortcutProvider, keeping its shortcut parent and
 * prefix in the ShortcutsManager attached properties rather than in fields.
 */
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using System.Windows.Controls;

namespace Components.UI.Services.Views
{
	public class UserControl : System.Windows.Controls.UserControl, IShortcutProvider
	{
		#region PROPERTIES

		public IShortcutsService ShortcutsService { get; set; }

		#endregion PROPERTIES

		#region IShortcutProvider Interface

		public virtual IShortcutProvider ParentShortcutsProvider
		{ get => ShortcutsManager.GetParent(this); set => ShortcutsManager.SetParent(this, value); }

		public virtual string ShortcutPrefix
		{ get => ShortcutsManager.GetPrefix(this); set => ShortcutsManager.SetPrefix(this, value); }

		public virtual IShortcutProvider[] ShortcutProviderChildren
		{
			get
			{
				// Children are reported only when ListChildrenAutomatically is true, which is its
				// default, and Content is a Panel. In that case only the panel's direct children
				// that implement IShortcutProvider are returned.
				if (!ShortcutsManager.GetListChildrenAutomatically(this))
				{
					return new IShortcutProvider[0];
				}
				else if (this.Content is Panel)
				{
					return ShortcutsManager.GetShortcutProviderChildren(this.Content as Panel);
				}
				else
				{
					return new IShortcutProvider[0];
				}
			}
		}

		/// <summary>
		/// Exposes no commands by default, and the two register methods below are empty.
		/// </summary>
		public virtual ICommand[] Commands => new ICommand[0];

		public void ShortcutsRegisterBegin()
		{
		}

		public void ShortcutsRegisterEnd()
		{
		}

		#endregion IShortcutProvider Interface
	}
}

/*
 * Holds the alias and comment edited in a preset comment dialog as dependency properties, each
 * defaulting to an empty string, along with a plain Header string.
 */
using System.Windows;

using Framework.UI;

namespace Components.UI.PTZ.Models
{
	public class CommentDialogModel : DialogModel
	{
		public static readonly DependencyProperty AliasProperty = DependencyProperty.Register("Alias", typeof(string), typeof(CommentDialogModel), new PropertyMetadata(string.Empty));
		public string Alias
		{
			get
			{
				return GetValue(AliasProperty) as string;
			}
			set
			{
				SetValue(AliasProperty, value);
			}
		}

		public static readonly DependencyProperty CommentProperty = DependencyProperty.Register("Comment", typeof(string), typeof(CommentDialogModel), new PropertyMetadata(string.Empty));
		public string Comment
		{
			get
			{
				return GetValue(CommentProperty) as string;
			}
			set
			{
				SetValue(CommentProperty, value);
			}
		}

		public string Header { get; set; }

		public CommentDialogModel(string alias, string comment)
		{
			Alias = alias;
			Comment = comment;
		}

		/// <summary>
		/// Copies Alias, Comment and DialogResult into a new instance; Header is not carried over.
		/// </summary>
		public override object Clone()
		{
			return new CommentDialogModel(Alias, Comment)
			{
				DialogResult = DialogResult
			};
		}
	}
}

using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Framework.UI.Video
{
	/// <summary>
	/// One binding between a <see cref="ViewModel"/> property and a property of a protobuf builder
	/// (a field, or a field's list), as a <see cref="VmBinding"/> attribute declares it.
	/// </summary>
	public class Fc4Binding
	{
		/// <summary>
		/// What the view model side holds: a plain value, a child view model, a list of child view
		/// models (one for each message of the data list) or a list of plain values.
		/// </summary>
		public enum BindingType { Value, View, ListOfViewModel, ListOfOther }

		/// <summary>
		/// The data property is looked up without regard to case, as the bindings name the
		/// builder's properties ("name" finds Name).
		/// </summary>
		public Fc4Binding(string viewModelPropertyName, Type viewModelType, string dataPropertyName, Type dataType)
		{
			ViewModelProperty = TypeDescriptor.GetProperties(viewModelType).Find(viewModelPropertyName, false);
			DataType = dataType;
			if (dataType != null)
			{
				DataProperty = TypeDescriptor.GetProperties(dataType).Find(dataPropertyName, true);
			}

			Type propertyType = ViewModelProperty.PropertyType;
			if (typeof(ViewModel).IsAssignableFrom(propertyType))
			{
				Type = BindingType.View;
			}
			else if (typeof(IList).IsAssignableFrom(propertyType) && propertyType.GetGenericArguments().Any())
			{
				Type = typeof(ViewModel).IsAssignableFrom(propertyType.GetGenericArguments().First()) ? BindingType.ListOfViewModel : BindingType.ListOfOther;
			}
			else
			{
				Type = BindingType.Value;
			}
		}

		public PropertyDescriptor ViewModelProperty { get; private set; }

		public PropertyDescriptor DataProperty { get; private set; }

		/// <summary>The builder type that holds <see cref="DataProperty"/>.</summary>
		public Type DataType { get; private set; }

		public BindingType Type { get; private set; }

		/// <summary>True when the view model's value raises collection changes.</summary>
		public bool IsObservableCollection
		{
			get { return typeof(INotifyCollectionChanged).IsAssignableFrom(ViewModelProperty.PropertyType); }
		}

		/// <summary>
		/// True when both sides are lists of the same item type, so the view model's items can be
		/// copied into the data list as they are.
		/// </summary>
		public bool AreListArgumentsEqual()
		{
			if (DataProperty == null)
			{
				return false;
			}
			Type[] viewModelArguments = ViewModelProperty.PropertyType.GetGenericArguments();
			Type[] dataArguments = DataProperty.PropertyType.GetGenericArguments();
			return viewModelArguments.Length == 1 && dataArguments.Length == 1 && viewModelArguments[0] == dataArguments[0];
		}
	}
}

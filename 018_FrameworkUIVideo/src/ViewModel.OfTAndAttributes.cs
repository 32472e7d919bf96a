using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Google.ProtocolBuffers;
using System.Collections.Concurrent;

namespace Framework.UI.Video
{
	/// <summary>
	/// Reflection information cached for a view model class.
	/// </summary>
	public class VmClassInfo
	{
		/// <summary>
		/// Cached reflection data is keyed by property name, so the dictionaries below hold one
		/// entry per property and overloads by name cannot coexist.
		/// </summary>
		public List<PropertyInfo> Properties { get { return _Properties; } set { _Properties = value; } }
		public Dictionary<string, IEnumerable<Attribute>> PropertyAttributes { get { return _propertyAttributes; } set { _propertyAttributes = value; } }
		public Dictionary<string, MethodInfo> PropertySetters { get { return _propertySetters; } set { _propertySetters = value; } }
		public Dictionary<string, MethodInfo> PropertyGetters { get { return _propertyGetters; } set { _propertyGetters = value; } }

		private List<PropertyInfo> _Properties;
		// property name, list of attributes available on that property of the VM
		private Dictionary<string, IEnumerable<Attribute>> _propertyAttributes;
		// property name, mapped methods (for speedy access via reflection)
		private Dictionary<string, MethodInfo> _propertySetters;
		private Dictionary<string, MethodInfo> _propertyGetters;
	}

	/// <summary>
	/// <para>Shortcut settings class for <c>ViewModels</c> that implement single states.</para>
	/// </summary>
	public class ShortcutsSuffix : System.Attribute
	{
		/// <summary>
		/// Attribute carrying the suffix appended to a view model's shortcut prefix for
		/// single-state shortcuts.
		/// </summary>
		public ShortcutsSuffix(string suffix)
		{
			this.Value = suffix;
		}

		public string Value { get; set; }
	}
	/// <summary>
	/// Suffix variant applied to state-valued shortcuts; the value is stored as given, with no
	/// validation.
	/// </summary>
	public class ShortcutsStateSuffix : System.Attribute
	{
		public ShortcutsStateSuffix(string suffix)
		{
			this.Value = suffix;
		}

		public string Value { get; set; }
	}
	/// <summary>
	/// Modifier text stored as given; how it combines with the prefix is decided by the code that
	/// reads the attribute.
	/// </summary>
	public class ShortcutPrefixModifier : System.Attribute
	{
		public ShortcutPrefixModifier(string modifier)
		{
			this.Value = modifier;
		}

		public string Value { get; set; }
	}

	/// <summary>
	/// A class which describes a binding for a <see cref="ViewModel"/>. It contains information about the
	/// name of the property on both the <see cref="ViewModel"/> and the protobuf.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class VmBinding : Attribute
	{
		/// <summary>
		/// A binding naming only the protobuf field leaves DataType null, so the bound data type
		/// must be resolved elsewhere.
		/// </summary>
		public VmBinding(string dataPropertyName)
		{
			DataPropertyName = dataPropertyName;
			DataType = null;
		}
		public VmBinding(string dataPropertyName, Type dataType)
		{
			DataPropertyName = dataPropertyName;
			DataType = dataType;
		}
		/// <summary>
		/// With no field name, DataPropertyName stays null; see Input.Source and Input.SourceNum,
		/// which bind this way.
		/// </summary>
		public VmBinding()
		{
			DataPropertyName = null;
			DataType = null;
		}
		public string DataPropertyName { get; set; }
		public Type DataType { get; set; }
	}

	/// <summary>
	/// Describes how a <see cref="ViewModel"/>'s binding or property should behave when the fc4 is offline.
	/// (That is, when either the <see cref="ViewModel"/> or the binding with which it is associated is offline.)
	/// </summary>
	public class Fc4Default : Attribute
	{
		public enum DefaultType { UseProtoDefault, UseCustomDefault, None, Preset };
		/// <summary>
		/// CustomDefault is only meaningful with UseCustomDefault; the single-argument constructor
		/// leaves it null.
		/// </summary>
		public Fc4Default(DefaultType defaultType, object customDefault)
		{
			Value = defaultType;
			CustomDefault = customDefault;
		}
		public Fc4Default(DefaultType defaultType)
		{
			Value = defaultType;
		}
		public DefaultType Value { get; set; }
		public object CustomDefault { get; set; }
	}

	/// <summary>
	/// Marker attribute with no members; any behaviour comes from code that checks for its
	/// presence.
	/// </summary>
	public class IgnoreExternalChanges : Attribute { }

	public class LocalOnly : Attribute { }

    /// <summary>
    /// View model bound to a protobuf builder type T, adding prefix-routed shortcuts that set a
    /// property on a delegate view model.
    /// </summary>
    public class ViewModel<T> : ViewModel where T : IBuilderLite
    {
		/// <summary>
		/// Registers a <c>ViewModel</c>'s dependency property.
		/// </summary>
		/// <returns>a <see cref="DependencyProperty"/> object</returns>
		public static DependencyProperty Register(string propertyName, Type propertyType, Type ownerType, PropertyMetadata metadata)
		{
			return DependencyProperty.Register(propertyName, propertyType, ownerType, metadata);
		}
		/// <summary>
		/// Registers a <c>ViewModel</c>'s list dependency property.
		/// </summary>
		/// <returns>a <see cref="DependencyProperty"/> object</returns>
		public static DependencyProperty RegisterList<I>(string propertyName, Type ownerType)
		{
			return DependencyProperty.Register(propertyName, typeof(ThreadSafeObservableCollection<I>), ownerType);
		}

		/// <summary>
		/// Constructor with owner support
		/// </summary>
		/// <param name="owner">The VM's owner</param>
        public ViewModel(RootViewModel owner, ViewModel parent) : base(owner, parent) { }

		/// <summary>
		/// Subclasses override these two with the prefix and enabled flag for a route index; the
		/// defaults give an empty prefix and disabled.
		/// </summary>
		public virtual string GetRoutedPrefix(int index) { return ""; }
		public virtual bool IsRoutedPrefixEnabled(int index) { return false; }

		private Dictionary<string, object[]> _routedShortcutMappings = new Dictionary<string, object[]>();
		/// <summary>
		/// The first registration for a suffix wins; later ones with the same suffix, an empty
		/// suffix or a null delegate are silently dropped.
		/// </summary>
		protected void AddRoutedShortcut(string suffix, PropertyInfo propInfo, Func<ViewModel> DelegateVM)
		{
			if (string.IsNullOrEmpty(suffix) || DelegateVM == null || _routedShortcutMappings.ContainsKey(suffix)) { return; }

			_routedShortcutMappings.Add(suffix, new object[] { propInfo, DelegateVM });
		}

		// re-attach the routed shortcuts when the shortcut prefix changes
		protected override void ProcessShortcutsPrefixChanged(string newValue, string oldValue)
		{
			// Every routed suffix is detached from the old prefixed name and re-attached under the
			// new one, e.g. old "A." and new "B." with suffix "Gain" move "A.Gain" to "B.Gain".
			base.ProcessShortcutsPrefixChanged(newValue, oldValue);

			var newPrefix = newValue;
			var oldPrefix = oldValue;
			foreach (var mapping in _routedShortcutMappings)
			{
				var suffix = mapping.Key;
				var oldName = oldPrefix + suffix;
				var newName = newPrefix + suffix;

				Components.UI.Shortcuts.Shortcuts.GetShortcuts().RemoveFromShortcut(oldName, OnRoutedShortcutTriggered);
				Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(newName, OnRoutedShortcutTriggered);
			}
		}

		/// <summary>
		/// The handler only acts on names that start with the current prefix; the remainder must
		/// exactly match a registered suffix.
		/// </summary>
		private void OnRoutedShortcutTriggered(object sender, Components.UI.Shortcuts.ShortcutEventArgs e)
		{
			if (!e.ShortcutName.StartsWith(ShortcutsPrefix)) { return; }
			var shortcutSuffix = e.ShortcutName.Remove(0, ShortcutsPrefix.Length);

			if (!_routedShortcutMappings.ContainsKey(shortcutSuffix)) { return; }
			var mapping = _routedShortcutMappings[shortcutSuffix];
			// Each mapping is stored as an object pair of PropertyInfo and view-model factory, so
			// both slots are type-checked before use.
			if (mapping == null || mapping.Count() < 2 || !(mapping[0] is PropertyInfo) || !(mapping[1] is Func<ViewModel>)) { return; }
			var propInfo = (PropertyInfo)mapping[0];
			// The target view model is resolved at trigger time, so the delegate may return a
			// different or null instance each time.
			var DelegateVM = ((Func<ViewModel>)mapping[1]).Invoke();
			if (DelegateVM == null) { return; }
			try
			{
				if (e.Value != null && propInfo != null)
				{
					// The shortcut value is converted to the property type; conversion or setter
					// failures are swallowed, leaving the property unchanged.
					propInfo.SetValue(DelegateVM, Convert.ChangeType(e.Value, propInfo.PropertyType));
				}
			}
			catch { }
		}
    }

	public class RoutedShortcut : System.Attribute
	{
		private int _routIndex;

		public RoutedShortcut(string suffix) : this(suffix, 0) { }
		public string Suffix { get; set; }

		public RoutedShortcut(string suffix, int routIndex)
		{
			this.Suffix = suffix;
			_routIndex = routIndex;
		}

		public bool IsEnabled<T>(ViewModel<T> vm) where T : IBuilderLite { return vm.IsRoutedPrefixEnabled(_routIndex); }
		/// <summary>
		/// The full shortcut name is the routed prefix for this index followed by the suffix, e.g.
		/// prefix "Cam1." and suffix "Zoom" give "Cam1.Zoom".
		/// </summary>
		public string GetShortcut<T>(ViewModel<T> vm) where T : IBuilderLite { return vm.GetRoutedPrefix(_routIndex) + Suffix; }
	}
}

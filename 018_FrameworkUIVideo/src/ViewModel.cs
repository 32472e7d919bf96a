/*
 * Binds a WPF view model to one or more protocol-buffer builders and keeps the two in step in both
 * directions. Reflection data for each view model type (its public properties, their attributes
 * and cached accessors) is gathered once into a static cache. Init turns VmBinding attributes into
 * Fc4Binding links, creates child view models or lists for nested data, and copies the data into
 * the properties through SetNewData. Property changes flow back through NotifyPropertyChanged and
 * BaseProcessProperty into the builders, the slave view models and the shortcut state, and they
 * set RequiresSync up the parent chain so SyncProto can rebuild nested messages from the bottom
 * up. Data writes run under the owner's _ProtoDataLock and repeat until the owner's ChangedAndSync
 * returns true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Collections.Specialized;
using Google.ProtocolBuffers;
using Components.UI.Shortcuts;
using Components.UI.Controls;
using System.Windows.Input;
using Components.UI.Config;
using Framework.UI.Commands;
using System.Windows.Media;

namespace Framework.UI.Video
{
    /// <summary>
    /// Each instance holds its builders in _buffers. A view model created without data gets its
    /// builders later through AddData. Bindings exist only after Init has run.
    /// </summary>
    public class ViewModel : DependencyObject, INotifyPropertyChanged, IRestoresDefaults
    {
        private string _ViewModelClass;
        /// <summary>
        /// Holds a type name that Type.GetType can resolve to a view model class;
        /// GetTypeFromViewModelClassProperty reads the field of the same name from messages. Init
        /// binds it to every builder type that has such a property. The setter notifies only when
        /// the value actually changes.
        /// </summary>
        public string ViewModelClass
        {
            get
            {
                return _ViewModelClass;
            }
            set
            {
                if (value != _ViewModelClass)
                {
                    _ViewModelClass = value;
                    NotifyPropertyChanged("ViewModelClass");
                }
            }
        }

        #region IgnoreExternalChanges Functionality

        /// <summary>
        /// Names of view model properties marked IgnoreExternalChanges in Init. SetNewData leaves
        /// these properties alone when incoming data differs, but local changes are still written
        /// out to the data.
        /// </summary>
        private HashSet<string> _propertiesThatIgnoreExternalChanges = new HashSet<string>();

        #endregion

        #region Default Overriding

        /// <summary>
        /// Default rules for each property, keyed by view model property name. Fc4Default
        /// attributes fill it in Init and SetDefault adds to it. A property with no entry restores
        /// from the protobuf default.
        /// </summary>
        private Dictionary<string, Fc4Default> _defaults = new Dictionary<string, Fc4Default>();

        #endregion

        //do not access directly across threads, use _owner._ProtoDataLock
        protected List<IBuilderLite> _buffers = new List<IBuilderLite>();
        /// <summary>
        /// Links between view model properties and builder properties. Only SetFc4Binding adds to
        /// it, and only during Init. Most readers iterate a ToList copy, so the list can grow while
        /// it is being walked.
        /// </summary>
        private List<Fc4Binding> _bindings = new List<Fc4Binding>();
        /// <summary>
        /// View models that mirror this one. Every bound property change except ViewModelClass is
        /// forwarded to each slave through BaseProcessProperty.
        /// </summary>
        protected List<ViewModel> _slaves = new List<ViewModel>();
        /// <summary>
        /// Static reflection cache shared by all instances and keyed by the runtime view model
        /// type. ConstructClassInfo creates the entries, and an entry must exist before PropertyGet
        /// or PropertySet is used on an instance of that type.
        /// </summary>
        private static Dictionary<Type, VmClassInfo> _ClassInfo = new Dictionary<Type, VmClassInfo>();
        /// <summary>
        /// Guards writes to _ClassInfo and to the dictionaries inside each VmClassInfo.
        /// </summary>
        private static object _ClassInfoLock = new object();

        /// <summary>
        /// While false, property changes are not written back to the builders and collection
        /// changes are ignored. Internal updates turn it off so that data flowing in does not echo
        /// straight back out.
        /// </summary>
        protected bool _sendDpChangesToData = true;
        /// <summary>
        /// Exposed as SpoofChangesAsShortcuts; OnSuffixShortcutTriggered clears it while a shortcut
        /// is being applied.
        /// </summary>
        protected bool _spoofDpChangesAsShortcuts = true;

        /// <summary>
        /// Creates a view model over one builder. owner must not be null, because SetNewData locks
        /// its _ProtoDataLock. No bindings exist yet, so that call does little more than store the
        /// builder; Init copies the data into the properties later.
        /// </summary>
        public ViewModel(IBuilderLite data, RootViewModel owner, ViewModel parent)
        {
            _owner = owner;
            _parent = parent;
            _buffers.Add(data);
            // Caches the builder's public properties by type; Init looks here for a ViewModelClass
            // property.
            _dataPropInfos[data.GetType()] = data.GetType().GetProperties();
            SetNewData(null, data, false);
            ConstructClassInfo();
        }

        /// <summary>
        /// Takes several builders. Unlike AddData, this constructor makes no duplicate-type check,
        /// and SetNewData replaces every held entry of a matching type with the builder passed in.
        /// </summary>
        public ViewModel(IList<IBuilderLite> dataObjects, RootViewModel owner, ViewModel parent)
        {
            _owner = owner;
            _parent = parent;
            int count = dataObjects.Count;
            foreach (IBuilderLite d in dataObjects)
            {
                _buffers.Add(d);
                _dataPropInfos[d.GetType()] = d.GetType().GetProperties();
                SetNewData(null, d, false);
            }
            ConstructClassInfo();
        }

        /// <summary>
        /// Creates a view model with no data. The class cache is built first, and builders come
        /// later through AddData.
        /// </summary>
        public ViewModel(RootViewModel owner, ViewModel parent)
        {
            ConstructClassInfo();
            _owner = owner;
            _parent = parent;
        }

        /// <summary>
        /// Sets a CLR property by calling its cached set method.
        /// It does mean the viewmodel properties need to line up exactly with the data properties. 
        /// </summary>
        public void PropertySet( PropertyDescriptor pd, object obj, object value)
        {
            MethodInfo setMethod = null;
            // The setter is looked up on the descriptor's component type, not on the type of obj.
            PropertyInfo pi = pd.ComponentType.GetProperty(pd.Name);
            // The cache key joins the property name and the target's type name. For example,
            // property Gain on an object of type Ns.MyVm gives the key "GainNs.MyVm". The cache is
            // stored in the entry for this view model's type.
            string funcKey = pd.Name + obj.GetType().ToString();
            //add things to some dictionary if they are not already in there
            if (!_ClassInfo[GetType()].PropertySetters.ContainsKey(funcKey))
            {
                // Check, lock, then check again, so only the first caller for a key stores the
                // MethodInfo. The stored value is null when the property has no setter or does not
                // exist on the component type, and that null is cached too.
                lock (_ClassInfoLock)
                {
                    if (!_ClassInfo[GetType()].PropertySetters.ContainsKey(funcKey))
                    {
                        _ClassInfo[GetType()].PropertySetters[funcKey] = pi?.GetSetMethod(true);
                    }
                }
            }

            setMethod = _ClassInfo[GetType()].PropertySetters[funcKey];

            // Without a setter the call does nothing. GetSetMethod(true) also returns non-public
            // setters, so private setters are called as well.
            if (setMethod != null)
            {
                setMethod.Invoke(obj, new object[] { value });
            }

        }

        /// <summary>
        /// Gets a CLR property by calling its cached get method.
        /// It does mean the viewmodel properties need to line up exactly with the data properties. 
        /// </summary>
        public object PropertyGet(PropertyDescriptor pd, object obj)
        {
            MethodInfo getMethod = null;
            PropertyInfo pi = pd.ComponentType.GetProperty(pd.Name);
            string funcKey = pd.Name + obj.GetType().ToString();
            //add things to some dictionary if they are not already in there
            if (!_ClassInfo[GetType()].PropertyGetters.ContainsKey(funcKey))
            {
                lock (_ClassInfoLock)
                {
                    if (!_ClassInfo[GetType()].PropertyGetters.ContainsKey(funcKey))
                    {
                        _ClassInfo[GetType()].PropertyGetters[funcKey] = pi?.GetGetMethod(true);
                    }
                }
            }

            getMethod = _ClassInfo[GetType()].PropertyGetters[funcKey];

            // Returns null both when no getter exists and when the getter itself returns null, so
            // callers cannot tell the two cases apart.
            if (getMethod != null)
            {
                return getMethod.Invoke(obj, new object[] { });
            }

            return null;

        }

        /// <summary>
        /// Parent in the view model tree. RequiresSync and the shortcuts prefix travel along this
        /// link.
        /// </summary>
        protected ViewModel _parent;
        protected RootViewModel _owner;
        /// <summary>
        /// Runs once per instance; later calls return at once. The order of steps matters: bindings
        /// are built first, child view models are initialized next, then the data is copied into
        /// the properties, and only then is the shortcuts prefix processed, so the shortcut state
        /// starts from real values.
        /// </summary>
        public virtual void Init()
        {
            if (_isInitialized)
            {
                return;
            }

            //hook up shortcuts prefix shenanigans stuffs
            if (_parent != null)
            {
                // Starts with the parent's prefix. The handler below keeps following the parent
                // until this instance's ShortcutsPrefix setter runs, because that setter sets
                // _HasOwnShortcutsPrefix.
                _ShortcutsPrefix = _parent.ShortcutsPrefix;
                _parent.ShortcutsPrefixChanged += (sender, args) =>
                {

                    if (!_HasOwnShortcutsPrefix && ShortcutsPrefix != _parent.ShortcutsPrefix)
                    {
                        string oldval = _ShortcutsPrefix;
                        _ShortcutsPrefix = _parent.ShortcutsPrefix;
                        NotifyPropertyChanged("ShortcutsPrefix");
                        ProcessShortcutsPrefixChanged(_ShortcutsPrefix, oldval);

                    }
                };

            }

            // Usually has no effect, because the constructors already built the cache for this
            // type.
            ConstructClassInfo();
            //fill the _bindings field
            foreach (PropertyInfo vmPropInfo in _ClassInfo[GetType()].Properties)
            {
                Type dataType = null;
                // A VmBinding attribute without its own DataType uses the type of the first
                // builder. With no builders that type stays null.
                if (_buffers.Count() > 0)
                {
                    dataType = _buffers[0].GetType(); //This assumes _buffers[0] as the data type that the VM is based on.
                }
                bool localOnly = false;
                List<Attribute> attributes = new List<Attribute>();
                // Attribute lists are read through reflection once for each type and property,
                // then copied out under the lock.
                lock (_ClassInfoLock)
                {
                    if (!_ClassInfo[GetType()].PropertyAttributes.ContainsKey(vmPropInfo.Name))
                    {
                        _ClassInfo[GetType()].PropertyAttributes[vmPropInfo.Name] = vmPropInfo.GetCustomAttributes().ToList<Attribute>();
                    }
                    // A LocalOnly property gets no binding even when it also carries VmBinding,
                    // but its Fc4Default and IgnoreExternalChanges attributes still apply.
                    localOnly = _ClassInfo[GetType()].PropertyAttributes[vmPropInfo.Name].Any(p => p is LocalOnly);
                    attributes = _ClassInfo[GetType()].PropertyAttributes[vmPropInfo.Name].ToList<Attribute>();
                }
                foreach (Attribute attrib in attributes)
                {
                    //map view model properties to protobuf props
                    if (attrib is VmBinding && !localOnly)
                    {
                        VmBinding vmBinding = (VmBinding)attrib;
                        // The data property name defaults to the view model property's own name.
                        // For example, a property Gain with a bare VmBinding binds to Gain on the
                        // first builder's type.
                        SetFc4Binding(new Fc4Binding(vmPropInfo.Name, GetType(), vmBinding.DataPropertyName ?? vmPropInfo.Name, vmBinding.DataType ?? dataType));
                    }
                    else
                    if (attrib is Fc4Default)
                    {
                        Fc4Default defaultAttrib = (Fc4Default)attrib;
                        _defaults[vmPropInfo.Name] = defaultAttrib;
                    }
                    else
                    if (attrib is IgnoreExternalChanges)
                    {
                        _propertiesThatIgnoreExternalChanges.Add(vmPropInfo.Name);
                    }
                }
            }

            //infer binding info from attribute on the protocol buffer property being bound
            for (int i = 0; i < _buffers.Count(); i++)
            {
                IBuilderLite bufferbuffer = _buffers[i];
                if (bufferbuffer != null && _dataPropInfos.ContainsKey(bufferbuffer.GetType()))
                {
                    // Every builder type with a property named ViewModelClass, matched
                    // case-insensitively, gets an automatic binding to this view model's
                    // ViewModelClass.
                    if (_dataPropInfos[bufferbuffer.GetType()].Where(
                        p => "ViewModelClass".Equals(p.Name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault() != null)
                    {
                        SetFc4Binding(new Fc4Binding("ViewModelClass", GetType(), "ViewModelClass", bufferbuffer.GetType()));
                    }
                }
            }

            var port = _owner._ProtoDataLock;

            // Child view models created while binding are initialized here, depth first, before
            // this instance copies in its own data.
            foreach (Fc4Binding binding in _bindings.ToList())
            {
                if (binding.Type == Fc4Binding.BindingType.View)
                {
                    // The child is read through the cached getter. Nothing happens for a null
                    // child or one that is already initialized.
                    object val = PropertyGet(binding.ViewModelProperty, this);
                    if (val != null && val is ViewModel && !((ViewModel)val)._isInitialized)
                    {
                        ((ViewModel)val).Init();
                    }
                }
                if (binding.Type == Fc4Binding.BindingType.ListOfViewModel)
                {
                    IEnumerable listEnum = PropertyGet(binding.ViewModelProperty, this) as IEnumerable;
                    if (listEnum != null)
                    {
                        foreach (object item in listEnum)
                        {
                            if (item is ViewModel && !((ViewModel)item).IsInitialized)
                            {
                                ((ViewModel)item).Init();
                            }
                        }
                    }
                }


                if (binding.IsObservableCollection)
                {
                    INotifyCollectionChanged collectionChanged = PropertyGet(binding.ViewModelProperty, this) as INotifyCollectionChanged;
                    if (collectionChanged != null)
                    {
                        // Removing the handler before adding it keeps exactly one subscription,
                        // even if the same collection is reached twice.
                        collectionChanged.CollectionChanged -= OnCollectionChanged; collectionChanged.CollectionChanged += OnCollectionChanged;
                    }
                }
            }

            // With the bindings now in place, each builder goes through SetNewData with
            // sendChanges false. The properties take the data values without writing anything
            // back.
            lock (port)
            {
                foreach (IBuilderLite buffer in _buffers.ToList())
                {
                    SetNewData(null, buffer);
                }
            }

            // The prefix copied from the parent is processed only now that bindings and values
            // exist. A root view model registers shortcuts only when its ShortcutsPrefix is set.
            if (_parent != null && _ShortcutsPrefix != null)
            {
                NotifyPropertyChanged("ShortcutsPrefix");
                ProcessShortcutsPrefixChanged(_ShortcutsPrefix, null);
            }

            // Set before Initialized fires, so handlers already see IsInitialized as true.
            _isInitialized = true;

            if (Initialized != null)
            {
                Initialized(this, EventArgs.Empty);
            }
        }

        #region shortcuts related functionality

        private string _ShortcutsPrefix;

        public bool SpoofChangesAsShortcuts
        {
            get { return _spoofDpChangesAsShortcuts; }
            set { _spoofDpChangesAsShortcuts = value; }
        }

        /// <summary>
        /// Setting the prefix here pins it: from then on, changes to the parent's prefix are no
        /// longer copied. Shortcuts registered under the old value are removed and new ones are
        /// registered under the new value.
        /// </summary>
        public string ShortcutsPrefix
        {
            get
            {
                return _ShortcutsPrefix;
            }
            set
            {
                if (_ShortcutsPrefix != value)
                {
                    string oldval = _ShortcutsPrefix;
                    _ShortcutsPrefix = value;
                    _HasOwnShortcutsPrefix = true; NotifyPropertyChanged("ShortcutsPrefix");
                    ProcessShortcutsPrefixChanged(_ShortcutsPrefix, oldval);
                }
            }
        }

        private bool _HasOwnShortcutsPrefix = false; // if false on a change of shortcut prefix in the parent, the new prefix is copied from the parent.

        /// <summary>
        /// Raised at the end of ProcessShortcutsPrefixChanged. Children that follow their parent's
        /// prefix listen to it.
        /// </summary>
        public event EventHandler ShortcutsPrefixChanged;

        /// <summary>
        /// Passes collection changes of bound lists, hooked up in Init, to the overridable
        /// ProcessCollectionChanged.
        /// </summary>
        protected void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ProcessCollectionChanged(sender, e);
        }
        /// <summary>
        /// Moves shortcut registrations from the old prefix to the new one. Each ShortcutsSuffix on
        /// a bound property yields two shortcuts, prefix+suffix and prefix+suffix+"_delta". For
        /// example, prefix "cam1." and suffix "zoom" give "cam1.zoom" and "cam1.zoom_delta", and
        /// OnSuffixShortcutTriggered handles both.
        /// </summary>
        protected virtual void ProcessShortcutsPrefixChanged(string newValue, string oldValue) //should be exposed for component viewmodels.
        {
            string pre = newValue;
            string postPre = oldValue;
            List<Fc4Binding> Bindings = _bindings.ToList();
            // With a null old prefix, as on first registration, there is nothing to detach.
            if (postPre != null)
            {
                foreach (Fc4Binding b in Bindings)
                {
                    // This lookup expects PropertyAttributes to hold an entry for each bound
                    // property; Init fills it for every cached property before any binding is
                    // created.
                    foreach (ShortcutsSuffix suffix in _ClassInfo[GetType()].PropertyAttributes[b.ViewModelProperty.Name].OfType<ShortcutsSuffix>().ToList())
                    {
                        Shortcuts.GetShortcuts().RemoveFromShortcut(postPre + suffix.Value, OnSuffixShortcutTriggered);
                        Shortcuts.GetShortcuts().RemoveFromShortcut(postPre + suffix.Value + "_delta", OnSuffixShortcutTriggered);
                        // The map is keyed by suffix only. A suffix already mapped is registered
                        // once, for the first bound property that carries it.
                        _suffixToPropertyDict.Remove(suffix.Value);
                    }
                }
            }
            // A null new prefix only unregisters. An empty prefix is not null, so it still
            // registers shortcuts named by the bare suffix.
            if (pre != null)
            {
                foreach (Fc4Binding b in Bindings)
                {
                    if (_ClassInfo[GetType()].PropertyAttributes.ContainsKey(b.ViewModelProperty.Name))
                        foreach (ShortcutsSuffix suffix in _ClassInfo[GetType()].PropertyAttributes[b.ViewModelProperty.Name].OfType<ShortcutsSuffix>().ToList())
                        {
                            if (_suffixToPropertyDict.ContainsKey(suffix.Value))
                                continue;
                            //Register shortcuts here.
                            Shortcuts.GetShortcuts().AddShortcut(pre + suffix.Value, b.ViewModelProperty.PropertyType, b.ViewModelProperty.PropertyType);
                            Shortcuts.GetShortcuts().AddShortcut(pre + suffix.Value + "_delta", b.ViewModelProperty.PropertyType, b.ViewModelProperty.PropertyType);

                            //Attach to shortcuts here
                            Shortcuts.GetShortcuts().AttachToShortcut(pre + suffix.Value, OnSuffixShortcutTriggered);
                            Shortcuts.GetShortcuts().AttachToShortcut(pre + suffix.Value + "_delta", OnSuffixShortcutTriggered);

                            // The shortcut state starts at the property's current value. Child
                            // view model values are not stored as state.
                            var val = PropertyGet(b.ViewModelProperty, this);
                            if (!(val is ViewModel))
                                Shortcuts.GetShortcuts().SetState(pre + suffix.Value, val);
                            _suffixToPropertyDict.Add(suffix.Value, b.ViewModelProperty);
                        }

                    // ShortcutPrefixModifier gives a child view model a prefix built from this
                    // one. For example, "cam1." plus "lens." gives "cam1.lens.". Because it is set
                    // through the property, the child counts as having its own prefix from then
                    // on.
                    foreach (ShortcutPrefixModifier suffix in _ClassInfo[GetType()].PropertyAttributes[b.ViewModelProperty.Name].OfType<ShortcutPrefixModifier>().ToList())
                    {
                        //Register shortcuts here.
                        var vm = PropertyGet(b.ViewModelProperty, this) as ViewModel;
                        if (vm != null && !String.IsNullOrEmpty(this.ShortcutsPrefix))
                        {
                            vm.ShortcutsPrefix = this.ShortcutsPrefix + suffix.Value;
                        }
                    }
                }
            }

            // Raised after registration, so children that follow this prefix re-register under the
            // new value.
            if (ShortcutsPrefixChanged != null)
                ShortcutsPrefixChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Applies a triggered shortcut to its mapped property. The name is lowercased and the
        /// prefix is stripped, and a trailing "_delta" selects relative mode. For example,
        /// "cam1.zoom_delta" with prefix "cam1." becomes the command "zoom", applied as a delta.
        /// </summary>
        private void OnSuffixShortcutTriggered(object sender, ShortcutEventArgs e)
        {
            // Cleared during the update and set back at the end.
            _spoofDpChangesAsShortcuts = false;
            bool asDelta = false;
            string shortcutCommand = e.ShortcutName.ToLower().Replace(ShortcutsPrefix, "");
            if (shortcutCommand.EndsWith("_delta"))
            {
                shortcutCommand = shortcutCommand.Replace("_delta", "");
                asDelta = true;
            }

            // A bool shortcut fired without a value toggles: a stored state of true becomes false
            // and the other way round. With no stored bool state the value stays null, and
            // SetProperty turns null into the protobuf default.
            if (e.ShortcutHandlerPair.Properties.ShortcutType.Type == typeof(bool) && e.Value == null)
            {
                bool? val = Shortcuts.GetShortcuts().GetState(e.ShortcutName) as bool?;
                if (val.HasValue)
                {
                    e.Value = !val.Value;
                }
            }

            // Commands with no mapped suffix are ignored.
            string propName = _suffixToPropertyDict.ContainsKey(shortcutCommand) ? _suffixToPropertyDict[shortcutCommand].Name : null;

            if (null != propName)
            {
                SetProperty(propName, e.Value?.ToString(), asDelta);
            }

            _spoofDpChangesAsShortcuts = true;
        }
        #endregion

        #region Add/Remove Entries in lists && Modify the view model class of data in those lists

        /// <summary>
        /// Adds the given IBuilderLite object into the ViewModel. Any bindings that are created between the builder and the ViewModel using the VmBinding attribute will be filled with the appropriate view model or data
        /// </summary>
        /// <param name="data"></param>
        public bool AddData(IBuilderLite data)
        {
            var list = _buffers.ToList();
            // Adds a builder only if no builder of the same runtime type is held yet; otherwise it
            // returns false. Before Init the builder is only stored and Init copies its data in
            // later. After Init it is applied at once, with nothing written back.
            foreach (IBuilderLite b in _buffers)
            {
                if (b.GetType() == data.GetType())
                {
                    return false;
                }
            }
            lock (_owner._ProtoDataLock)
            {
                _buffers.Add(data);
            }
            // Property cache for the new type, used when Init looks for a ViewModelClass property.
            _dataPropInfos[data.GetType()] = data.GetType().GetProperties();
            if (_isInitialized)
            {
                SetNewData(null, data);
            }
            return true;
        }

        /// <summary>
        /// Registers slave so that this view model's property changes are mirrored to it. slave is
        /// accepted only if its type is this type or one of its base types, it is not already
        /// registered and it is not this instance. Returns whether it was added.
        /// </summary>
        public bool AddSlave(ViewModel slave)
        {
            var added = slave.GetType().IsAssignableFrom(this.GetType()) && !_slaves.Contains(slave) && this != slave;
            if (added)
            {
                _slaves.Add(slave);
            }
            // Pairing continues down the tree even when slave was already present. Each bound
            // child view model is paired with the slave's child at the same property, and list
            // items are paired by index up to the shorter list; for example, lists of 3 and 2
            // items pair items 0 and 1.
            foreach (Fc4Binding binding in _bindings.ToList())
            {
                if (binding.Type == Fc4Binding.BindingType.View)
                {
                    ViewModel _this = (ViewModel)PropertyGet(binding.ViewModelProperty, this);
                    ViewModel _slave = (ViewModel)PropertyGet(binding.ViewModelProperty, slave);
                    _this.AddSlave(_slave);
                }
                if (typeof(IEnumerable).IsAssignableFrom(binding.ViewModelProperty.PropertyType) && binding.ViewModelProperty.PropertyType.GetGenericArguments().Count() > 0 && typeof(ViewModel).IsAssignableFrom(binding.ViewModelProperty.PropertyType.GetGenericArguments().First()))
                {
                    IList _thisList = PropertyGet(binding.ViewModelProperty, this) as IList;
                    IList _slaveList = PropertyGet(binding.ViewModelProperty, slave) as IList;
                    if (_thisList != null && _slaveList != null)
                    {
                        for (int i = 0; i < _thisList.Count && i < _slaveList.Count; i++)
                        {
                            (_thisList[i] as ViewModel)?.AddSlave(_slaveList[i] as ViewModel);
                        }
                    }
                }
            }

            return added;
        }

        public bool RemoveSlave(ViewModel slave)
        {
            // Undoes AddSlave for slave and, recursively, for matching children and for list items
            // paired by index. Returns whether slave itself was registered here.
            bool removed = _slaves.Contains(slave);
            if (removed)
            {
                _slaves.Remove(slave);
            }
            foreach (Fc4Binding binding in _bindings.ToList())
            {
                // Unlike AddSlave, this finds child view models by property type rather than by
                // binding type.
                if (typeof(ViewModel).IsAssignableFrom(binding.ViewModelProperty.PropertyType))
                {
                    ViewModel _this = (ViewModel)PropertyGet(binding.ViewModelProperty, this);
                    ViewModel _slave = (ViewModel)PropertyGet(binding.ViewModelProperty, slave);
                    _this.RemoveSlave(_slave);
                }
                if (typeof(IEnumerable).IsAssignableFrom(binding.ViewModelProperty.PropertyType) && binding.ViewModelProperty.PropertyType.GetGenericArguments().Count() > 0 && typeof(ViewModel).IsAssignableFrom(binding.ViewModelProperty.PropertyType.GetGenericArguments().First()))
                {
                    IList _thisList = PropertyGet(binding.ViewModelProperty, this) as IList;
                    IList _slaveList = PropertyGet(binding.ViewModelProperty, slave) as IList;
                    if (_thisList != null && _slaveList != null)
                    {
                        for (int i = 0; i < _thisList.Count && i < _slaveList.Count; i++)
                        {
                            (_thisList[i] as ViewModel)?.RemoveSlave(_slaveList[i] as ViewModel);
                        }
                    }
                }
            }

            return removed;
        }

        private bool _RequiresSync;
        /// <summary>
        /// Dirty flag read by SyncProto. Setting it to true also marks every ancestor, so a change
        /// deep in the tree can be found from the root. Clearing it affects only this instance.
        /// </summary>
        public bool RequiresSync
        {
            get
            {
                return _RequiresSync;
            }
            set
            {
                if (_RequiresSync != value)
                {
                    _RequiresSync = value;
                    if (_RequiresSync && _parent != null)
                    {
                        _parent.RequiresSync = true;
                    }
                }
            }
        }

        /// <summary>
        /// Writes changed child data back into this view model's builders, from the bottom up. Each
        /// dirty child is synced first. Each of its builders is then built, and the message is
        /// stored in the parent builder's bound property or at the same index of the bound data
        /// list. Finally the flag is cleared.
        /// </summary>
        public void SyncProto()
        {
            if (!RequiresSync)
            {
                return;
            }
            // Children synced in this pass. A child reached through several bindings is synced
            // once, but its messages are copied for each binding, because its flag is already
            // clear after the first sync.
            List<ViewModel> synced = new List<ViewModel>();
            // The lock is taken again further in; Monitor locks are re-entrant for the same
            // thread, so nesting them does not block.
            lock (_owner._ProtoDataLock)
            {
                for (int i = 0; i < _bindings.Count; i++)
                {
                    Fc4Binding binding = _bindings[i];
                    if (binding.Type == Fc4Binding.BindingType.View)
                    {
                        // The parent builder is the first held builder whose type matches the
                        // binding's data type; without one the binding is skipped.
                        IBuilderLite data = _buffers.FirstOrDefault(b => b.GetType() == binding.DataType);
                        if (data != null)
                        {
                            ViewModel child = (ViewModel)PropertyGet(binding.ViewModelProperty, this);
                            if (child != null && (child.RequiresSync || synced.Contains(child)))
                            {
                                if (child.RequiresSync)
                                {
                                    child.SyncProto();
                                    synced.Add(child);
                                }
                                foreach (IBuilderLite childData in child.GetData())
                                {
                                    IMessageLite message;
                                    lock (_owner._ProtoDataLock)
                                    {
                                        message = childData.WeakBuild();
                                    }
                                    // A child message is stored only if it fits the data
                                    // property's type. A child holding builders of several types
                                    // therefore writes only the matching one.
                                    if (binding.DataProperty.PropertyType.IsAssignableFrom(message.GetType()))
                                    {
                                        PropertySet(binding.DataProperty, data, message);
                                    }
                                }
                            }
                        }
                    }
                    if (binding.Type == Fc4Binding.BindingType.ListOfViewModel)
                    {
                        lock (_owner._ProtoDataLock)
                        {
                            IList vmList = PropertyGet(binding.ViewModelProperty, this) as IList;
                            IList dataList = (IList)PropertyGet(binding.DataProperty, _buffers.FirstOrDefault(d => d.GetType() == binding.DataType));
                            if (vmList == null || dataList == null)
                            {
                                continue;
                            }
                            // Items are matched by index, up to the length of the shorter list.
                            for (int j = 0; j < vmList.Count && j < dataList.Count; j++)
                            {
                                ViewModel child = (ViewModel)vmList[j];
                                if (child.RequiresSync || synced.Contains(child))
                                {
                                    if (child.RequiresSync)
                                    {
                                        child.SyncProto();
                                        synced.Add(child);
                                    }
                                    foreach (IBuilderLite childData in child.GetData())
                                    {
                                        IMessageLite message = childData.WeakBuild();
                                        // The data list's first generic argument decides whether
                                        // the built message may be stored.
                                        if (dataList.GetType().GetGenericArguments()[0].IsAssignableFrom(message.GetType()))
                                        {
                                            dataList[j] = message;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            RequiresSync = false;
        }

        /// <summary>
        /// Returns a copy, so callers can iterate without holding the lock.
        /// </summary>
        public List<IBuilderLite> GetData()
        {
            return _buffers.ToList();
        }

        /// <summary>
        /// Removes the item at index from the view model list named listProperty, matched
        /// case-insensitively, and from its bound data lists. Returns true if any data item was
        /// removed.
        /// </summary>
        public bool RemoveFromList(int index, string listProperty)
        {
            bool removedSomething = false;
            // View model items are collected here and removed only after the lock is released,
            // each one once even when several bindings share the list. Other lists lose their item
            // immediately.
            Dictionary<ViewModel, IList> vmsToRemove = new Dictionary<ViewModel, IList>();
            lock (_owner._ProtoDataLock)
            {
                foreach (Fc4Binding binding in _bindings.ToList())
                {
                    if (String.Equals(binding.ViewModelProperty.Name, listProperty, StringComparison.OrdinalIgnoreCase))
                    {
                        IBuilderLite data = _buffers.First(b => b.GetType() == binding.DataType);
                        IList vmList = PropertyGet(binding.ViewModelProperty, this) as IList;
                        IList dataList = (IList)PropertyGet(binding.DataProperty, data);
                        if (vmList != null)
                        {
                            if (binding.Type == Fc4Binding.BindingType.ListOfViewModel)
                            {
                                if (vmList.Count > index && !vmsToRemove.ContainsKey(vmList[index] as ViewModel))
                                    vmsToRemove.Add(vmList[index] as ViewModel, vmList);
                            }
                            else
                            {
                                if (vmList.Count > index)
                                    vmList.RemoveAt(index);
                            }
                            // The data removal repeats until _owner.ChangedAndSync() returns true.
                            // Each pass removes an item only if the list is writable and still
                            // longer than index.
                            do
                            {
                                if (!dataList.IsReadOnly && dataList.Count > index)
                                {
                                    dataList.RemoveAt(index);
                                    RequiresSync = true;
                                    removedSomething = true;
                                }
                            } while (!_owner.ChangedAndSync());
                        }
                    }
                }
            }

            foreach (KeyValuePair<ViewModel, IList> kvp in vmsToRemove)
            {
                kvp.Value.Remove(kvp.Key);
            }
            return removedSomething;
        }

        /// <summary>
        /// Empties the named list by removing its last item until it is empty, so every removal
        /// goes through RemoveFromList and updates the data as well. If several bindings share the
        /// name, the list of the last one is used.
        /// </summary>
        public void Clear(string listProperty)
        {
            IList vmList = null;
            foreach (Fc4Binding binding in _bindings.ToList())
            {
                if (String.Equals(binding.ViewModelProperty.Name, listProperty, StringComparison.OrdinalIgnoreCase))
                {
                    vmList = PropertyGet(binding.ViewModelProperty, this) as IList;
                }
            }

            while (vmList != null && vmList.Count > 0)
            {
                RemoveFromList(vmList.Count - 1, listProperty);
            }
        }

        /// <summary>
        /// Adds a new ViewModel to the specified list property. Modelling Protobuf list property
        /// Corresponding data object must have set a VmBinding attribute on the list property
        /// </summary>
        /// <param name="listProperty"></param>
        public object AddDefaultItemToList(string listProperty, Type modelType = null)
        {
            // An index of -1 always appends.
            return InsertDefaultItemToList(-1, listProperty, modelType);
        }

        /// <summary>
        /// Appends default items to the named list until it holds at least newCount; for example, 2
        /// items and newCount 5 adds three items. Returns whether anything was added.
        /// </summary>
        public bool GrowToAtLeast(string listProperty, int newCount)
        {
            bool ret = false;
            foreach (Fc4Binding binding in _bindings.ToList())
            {
                if (String.Equals(binding.ViewModelProperty.Name, listProperty, StringComparison.OrdinalIgnoreCase))
                {
                    if (binding.Type == Fc4Binding.BindingType.ListOfViewModel || binding.Type == Fc4Binding.BindingType.ListOfOther)
                    {
                        IList vmList = PropertyGet(binding.ViewModelProperty, this) as IList;

                        while (vmList != null && vmList.Count < newCount)
                        {
                            AddDefaultItemToList(listProperty);
                            ret = true;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Inserts a default item into the named list at index, or appends when index is negative
        /// or past the end. For view model lists, a default message goes into the data list first
        /// and the matching view models are created afterwards; for other lists, a default value is
        /// appended. New view models are initialized and given their defaults only after the lock
        /// is released.
        /// </summary>
        public object InsertDefaultItemToList(int index, string listProperty, Type modelType = null)
        {
            // Pending changes are synced before the lists are read.
            _owner.Sync();
            object returnVal = null;
            List<ViewModel> initList = new List<ViewModel>();
            Dictionary<ViewModel, string> modelTypeMap = new Dictionary<ViewModel, string>();
            var bindingsCopy = _bindings.ToList();
            List<IList> listsToCheckLength = new List<IList>();
            lock (_owner._ProtoDataLock)
            {
                foreach (Fc4Binding binding in bindingsCopy)
                {
                    if (String.Equals(binding.ViewModelProperty.Name, listProperty, StringComparison.OrdinalIgnoreCase))
                    {
                        if (binding.Type == Fc4Binding.BindingType.ListOfViewModel)
                        {
                            IBuilderLite data = _buffers.First(b => b.GetType() == binding.DataType);
                            IList dataList = (IList)PropertyGet(binding.DataProperty, data);
                            IList vmList = PropertyGet(binding.ViewModelProperty, this) as IList;
                            // Clamps index; for example, -1 or 7 on a list of 3 becomes 3, which
                            // means an append.
                            if (index < 0 || index > dataList.Count)
                            {
                                index = dataList.Count;
                            }

                            // The data list is fetched again on each pass. The new item is the
                            // default instance of the item type, obtained through the type's
                            // static CreateBuilder method.
                            do
                            {
                                dataList = (IList)PropertyGet(binding.DataProperty, data);
                                Type[] itemTypes = binding.DataProperty.PropertyType.GetGenericArguments();
                                IBuilderLite newBuilder = (IBuilderLite)itemTypes?.First()?.GetMethod("CreateBuilder", new Type[0])?.Invoke(null, null);
                                if (dataList != null)
                                {
                                    dataList.Insert(index, newBuilder?.WeakDefaultInstanceForType);
                                }
                                RequiresSync = true;
                            } while (!_owner.ChangedAndSync());
                            
                            // The data list may now be longer than the view model list by more
                            // than one item, so view models are created until the counts match.
                            vmList = PropertyGet(binding.ViewModelProperty, this) as IList;
                            if(vmList != null && dataList != null && vmList.Count < dataList.Count)
                            {//this weird thing is here because custom setters will create multiple new entries sometimes
                                while (vmList.Count < dataList.Count) {
                                    Type modelTypeAssigned = binding.ViewModelProperty.PropertyType;
                                    string asmQualName = null;
                                    // Without an explicit modelType, the list's item type is used.
                                    // An explicit type is also remembered by name, so it can be
                                    // written to ViewModelClass after Init.
                                    if (modelType == null)
                                    {
                                        if (modelTypeAssigned != null)
                                        {
                                            modelType = modelTypeAssigned.GetGenericArguments().First();
                                        }
                                    }
                                    else
                                    {
                                        asmQualName = modelType.AssemblyQualifiedName;
                                    }
                                    // Write-back is off while the view model is inserted, so the
                                    // insertion's collection change is not copied to the data.
                                    _sendDpChangesToData = false;
                                    ViewModel vm = modelType.CreateInstance<ViewModel>(this._owner, this);
                                    // New view models go at index, or at the end when index is
                                    // past the current count.
                                    int insertAt = index < vmList.Count ? index : vmList.Count;
                                    Switcher.InputPriority.Input newInput = vm as Switcher.InputPriority.Input;
                                    if(newInput != null)
                                    {
                                        var force = newInput.ForceLowBandwidth;
                                    }
                                    // Insert is called through reflection on the property's
                                    // declared list type.
                                    modelTypeAssigned?.GetMethod("Insert")?.Invoke(PropertyGet(binding.ViewModelProperty, this), new object[] { insertAt, vm } );
                                   
                                    _sendDpChangesToData = true;
                                    if (!String.IsNullOrEmpty(asmQualName))
                                    {
                                        modelTypeMap[vmList[insertAt] as ViewModel] = asmQualName;
                                    }
                                    // Each new view model receives a builder made from the data
                                    // item at the same position and is marked dirty.
                                    initList.Add(vmList[insertAt] as ViewModel);
                                    //giving a viewmodle a default data object.
                                    if (vmList[insertAt] is ViewModel)
                                    {
                                        ((ViewModel)vmList[insertAt]).AddData(
                                            ((IMessageLite)dataList[insertAt]).WeakToBuilder()
                                            );
                                        ((ViewModel)vmList[insertAt]).RequiresSync = true;
                                        returnVal = vmList[insertAt];
                                    }
                                }
                            }
                            else if (vmList != null && vmList[index] is ViewModel)
                            {
                                //giving a viewmodle a default data object.
                                ((ViewModel)vmList[index]).AddData(
                                    ((IMessageLite)dataList?[index])?.WeakToBuilder()
                                    );
                                ((ViewModel)vmList[index]).RequiresSync = true;
                                // When a view model already existed at index, it receives the
                                // inserted data and is returned.
                                returnVal = vmList[index];
                            }

                            listsToCheckLength.Add(dataList);
                            listsToCheckLength.Add(vmList);
                        }
                        else
                        {
                            Type listTmp;
                            IList dataList;
                            IList _dataList;
                            object def;

                            lock (_owner._ProtoDataLock)
                            {
                                IBuilderLite data = _buffers.First(b => b.GetType() == binding.DataType);
                                _dataList = (IList)PropertyGet(binding.DataProperty, data);
                                dataList = PropertyGet(binding.ViewModelProperty, this) as IList;
                                // For plain lists, index matters only for this negative check; the
                                // value is always appended.
                                if (index < 0)
                                {
                                    index = _dataList.Count;
                                }
                                listTmp = binding.ViewModelProperty.PropertyType.GetGenericArguments().First();
                                // Strings default to empty; other item types are created through
                                // CreateInstance.
                                if (listTmp == typeof(string))
                                {
                                    def = String.Empty;
                                }
                                else
                                {
                                    def = listTmp.CreateInstance<object>();
                                }
                                do
                                {
                                    _dataList.Add(def);
                                    RequiresSync = true;
                                } while (!_owner.ChangedAndSync());
                            }
                            // The view model list receives the same default after the data list
                            // does, outside the inner lock.
                            if (dataList != null)
                            {
                                dataList.Add(def);
                            }
                            returnVal = def;
                        }
                    }
                }
            }

            // Init runs before RestoreDefaults(true) so that bindings exist. With isNewViewModel
            // true, properties without a custom default keep the values taken from the data.
            // ViewModelClass is set last, once bindings exist, so the change can reach the bound
            // data.
            foreach (ViewModel v in initList)
            {
                v.Init();
                v.RestoreDefaults(true);
                if (modelTypeMap.ContainsKey(v))
                {
                    v.ViewModelClass = modelTypeMap[v];
                }
            }

            return returnVal;
        }

        /// <summary>
        /// Applies newData to this view model and, recursively, to child view models and lists,
        /// comparing against oldData to find what changed. Returns whether any property changed.
        /// With sendChanges false, the resulting property sets are not written back to the
        /// builders.
        /// </summary>
        public bool SetNewData(Google.ProtocolBuffers.IBuilderLite oldData, Google.ProtocolBuffers.IBuilderLite newData, bool sendChanges = false)
        {
            // These two checks return before the try block, so NewDataSet is not raised for them.
            if (null == oldData && null == newData)
                return false;
            // Identical built messages mean there is nothing to apply.
            if (null != oldData && null != newData && oldData.WeakBuild().Equals(newData.WeakBuild()))
                return false;

            if (sendChanges)
            {
                RequiresSync = true;
            }
            try
            {
                lock (_owner._ProtoDataLock)
                {
                    // Write-back follows sendChanges for the whole update and is switched back on
                    // before returning.
                    _sendDpChangesToData = sendChanges;
                    bool changed = false;
                    // The incoming builder replaces any held builder of the same type.
                    for (int i = 0; i < _buffers.Count; i++)
                    {
                        if (_buffers[i].GetType() == newData.GetType())
                        {
                            _buffers[i] = newData;
                        }
                    }
                    List<Fc4Binding> fullList = _bindings.ToList();
                   
                    foreach (Fc4Binding b in fullList)
                    {
                        // Only bindings to newData's type are processed.
                        if (b.DataType == newData.GetType())
                        {
                            PropertyDescriptor viewModelProp = b.ViewModelProperty;
                            PropertyDescriptor dataProp = b.DataProperty;
                            if (typeof(ViewModel).IsAssignableFrom(viewModelProp.PropertyType))
                            {
                                lock (_owner._ProtoDataLock)
                                {
                                    if (PropertyGet(viewModelProp, this) is ViewModel)
                                    {
                                        // The child view model receives the nested messages of the
                                        // old and new data as builders. With no oldData, the child
                                        // treats every value as new.
                                        changed = (PropertyGet(viewModelProp, this) as ViewModel).SetNewData(oldData == null ? null : (PropertyGet(dataProp, oldData) as IMessageLite).WeakToBuilder(), (PropertyGet(dataProp, newData) as IMessageLite).WeakToBuilder(), sendChanges) || changed;
                                    }
                                }
                            }
                            else if (typeof(IList).IsAssignableFrom(viewModelProp.PropertyType))
                            {
                                IList originalList;
                                IList oldDataList;
                                IList newDataList;
                                lock (_owner._ProtoDataLock)
                                {
                                    originalList = PropertyGet(viewModelProp, this) as IList;
                                    oldDataList = (oldData == null ? null : PropertyGet(dataProp, oldData) as IList);
                                    newDataList = (newData == null ? null : PropertyGet(dataProp, newData) as IList);
                                }
                                // Lists are reconciled in three steps: grow, then shrink, then
                                // update the items index by index.
                                if (originalList != null && newDataList != null)
                                {
                                    while (originalList.Count < newDataList.Count) //add new items if new data list is longer
                                    {
                                        if (typeof(ViewModel).IsAssignableFrom(viewModelProp.PropertyType.GetGenericArguments()[0])) //item is a view model
                                        {
                                            int index = originalList.Count;
                                            // The new item's view model type comes from its
                                            // message's ViewModelClass, falling back to the list's
                                            // item type. The view model receives its data and is
                                            // initialized right away.
                                            ViewModel newViewModel = GetTypeFromViewModelClassProperty(newDataList[index] as IMessageLite, b.ViewModelProperty.PropertyType.GetGenericArguments().First()).CreateInstance<ViewModel>(this._owner, this);
                                            originalList.Add(newViewModel);
                                            (originalList[originalList.Count - 1] as ViewModel).AddData(((IMessageLite)newDataList[originalList.Count - 1]).WeakToBuilder());
                                            (originalList[originalList.Count - 1] as ViewModel).Init();
                                        }
                                        else
                                        {
                                            originalList.Add(newDataList[originalList.Count]);
                                        }
                                    }
                                    // Before an item is dropped, the other bindings of the same
                                    // view model property are checked.
                                    while (originalList.Count > newDataList.Count) //remove items if new data list is smaller
                                    {
                                        int listMax = 0;
                                        foreach (Fc4Binding subB in fullList)
                                        {
                                            if (b != subB && b.ViewModelProperty == subB.ViewModelProperty)
                                            {
                                                lock (_owner._ProtoDataLock)
                                                {
                                                    for (int x = 0; x < _buffers.Count; x++)
                                                    {
                                                        if (_buffers[x].GetType() == subB.DataType)
                                                        {
                                                            IList dataList = PropertyGet(subB.DataProperty, _buffers[x]) as IList;
                                                            listMax = Math.Max(listMax, dataList.Count);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // If another bound data list is at least as long as the
                                        // view model list, this data list is padded with default
                                        // items instead. For example, a view model list of 3, new
                                        // data of 2 and another data list of 3 pads this list to
                                        // 3, and all three view models stay.
                                        if (listMax >= originalList.Count)
                                        {
                                            do
                                            {
                                                Google.ProtocolBuffers.IBuilderLite newBuilder = (Google.ProtocolBuffers.IBuilderLite)b.DataProperty.PropertyType.GetGenericArguments().First().GetMethod("CreateBuilder", new Type[0]).Invoke(null, null);
                                                newDataList.Add(newBuilder.WeakDefaultInstanceForType);
                                                RequiresSync = true;
                                            } while (!_owner.ChangedAndSync());
                                        }
                                        else
                                        {
                                            // Otherwise the last view model item is removed.
                                            originalList.RemoveAt(originalList.Count - 1);
                                        }
                                    }
                                    for (int i = 0; i < originalList.Count; i++)
                                    {
                                        if (typeof(ViewModel).IsAssignableFrom(viewModelProp.PropertyType.GetGenericArguments()[0])) //item is a view model
                                        {
                                            ViewModel originalViewModel = originalList[i] as ViewModel;
                                            // Items beyond the old list's length have no old data
                                            // to compare against, so they are treated as new.
                                            bool nulOrEmpty = oldDataList == null || !(oldDataList.Count > i);
                                            changed = originalViewModel.SetNewData(nulOrEmpty ? null : (oldDataList[i] as IMessageLite).WeakToBuilder(), (newDataList[i] as IMessageLite).WeakToBuilder(), sendChanges) || changed;
                                        }
                                        else if (!(oldDataList != null && oldDataList.Count > i && object.Equals(oldDataList[i], newDataList[i])))
                                        {
                                            // Plain items are replaced where the old value differs
                                            // or is missing.
                                            changed = true;
                                            originalList[i] = newDataList[i];
                                        }
                                    }
                                }
                            }
                            else if (oldData == null || !Object.Equals(PropertyGet(dataProp, oldData), PropertyGet(dataProp, newData)))
                            {
                                // Scalar properties are copied when there is no old data or the
                                // value changed, unless the property ignores external changes.
                                if (!_propertiesThatIgnoreExternalChanges.Contains(viewModelProp.Name))
                                {
                                    changed = true;
                                    PropertySet(b.ViewModelProperty, this, PropertyGet(b.DataProperty, newData));
                                }
                            }
                        }
                    }
                    _sendDpChangesToData = true;
                    return changed;
                }
            }
            finally
            {
                // NewDataSet fires even when the update throws, with null event arguments.
                if (NewDataSet != null)
                    NewDataSet(this, null);
            }
        }
        #endregion
        #region restoring defaults
        /// <summary>
        /// A new command object is returned on every read.
        /// </summary>
        public ICommand RestoreDefaultsCommand
        {
            get
            {
                return new DelegateCommand(RDefaults);
            }
        }
        public void RDefaults()
        {
            RestoreDefaults();
        }

        /// <summary>
        /// Restores every bound non-dependency property inside a change block on the owner,
        /// repeating until the owner's owner reports ChangedAndSync for that block. If no property
        /// reports a restore, the method returns without that step.
        /// </summary>
        public virtual void RestoreDefaults(bool isNewViewModel = false)
        {
            bool restoredDefaults = false;
            using (RootViewModel.ChangeBlock block = new RootViewModel.ChangeBlock(_owner))
            {
                do
                {
                    foreach (PropertyDescriptor normalProp in _bindings.Where(
                        binding => binding.ViewModelProperty != null && !(binding.ViewModelProperty is DependencyPropertyDescriptor)
                        ).Select(binding => binding.ViewModelProperty).ToList())
                    {
                        restoredDefaults = RestoreDefault(normalProp, isNewViewModel) || restoredDefaults;
                    }
                    // RestoreDefault returns true for every property except one that uses the
                    // protobuf default on a new view model, so this exit happens only in that case
                    // or when nothing is bound.
                    if (!restoredDefaults)
                        return;
                }
                while (!_owner.Owner.ChangedAndSync(block));
            }
        }

        /// <summary>
        /// Sets a custom default for a class property, matched case-insensitively and stored under
        /// its declared name. Returns false if no property matches. If Init runs afterwards, an
        /// Fc4Default attribute on the same property replaces this value.
        /// </summary>
        public bool SetDefault(string propertyName, object newDefault)
        {
            PropertyInfo propInfo = _ClassInfo[GetType()].Properties.Where(p => p.Name.Equals(propertyName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (propInfo != null)
            {
                _defaults[propInfo.Name] = new Fc4Default(Fc4Default.DefaultType.UseCustomDefault, newDefault);
                return true;
            }
            return false;
        }

        public bool RestoreDefault(string propertyName, bool isNewViewModel = false)
        {
            // Matches the name case-sensitively, and only bound non-dependency properties qualify.
            PropertyDescriptor propInfo = _bindings.Where(
                        binding => binding.ViewModelProperty != null && !(binding.ViewModelProperty is DependencyPropertyDescriptor)
                        ).Select(binding => binding.ViewModelProperty).Where(
                        p => string.Equals(p.Name, propertyName)).FirstOrDefault();
            return propInfo != null && RestoreDefault(propInfo);
        }

        /// <summary>
        /// Restores one property. Child view models and lists of them restore recursively, other
        /// lists are left untouched, and scalar properties get their custom default or the value
        /// from a fresh builder of the bound data type. Returns false only when the protobuf
        /// default is skipped for a new view model.
        /// </summary>
        public bool RestoreDefault(PropertyDescriptor normalProp, bool isNewViewModel = false)
        {
            Fc4Default.DefaultType defType = Fc4Default.DefaultType.UseProtoDefault;
            Object customDefault = null;
            if (_defaults.ContainsKey(normalProp.Name))
            {
                defType = _defaults[normalProp.Name].Value;
                customDefault = _defaults[normalProp.Name].CustomDefault;
            }
            if (typeof(ViewModel).IsAssignableFrom(normalProp.PropertyType))
            {
                ViewModel vm = (ViewModel)PropertyGet(normalProp, this);
                if (vm != null)
                {
                    vm.RestoreDefaults();
                }
            }
            else if (typeof(IEnumerable).IsAssignableFrom(normalProp.PropertyType) && normalProp.PropertyType.GetGenericArguments().Count() > 0 && typeof(ViewModel).IsAssignableFrom(normalProp.PropertyType.GetGenericArguments().First()))
            {
                lock (_owner._ProtoDataLock)
                {
                    IEnumerable vmList = PropertyGet(normalProp, this) as IEnumerable;
                    if (vmList != null)
                    {
                        foreach (var item in vmList)
                        {
                            if (item is ViewModel)
                            {
                                (item as ViewModel).RestoreDefaults();
                            }
                        }
                    }
                }
            }
            else if (!typeof(IList).IsAssignableFrom(normalProp.PropertyType))
            {
                if (defType == Fc4Default.DefaultType.UseCustomDefault)
                {
                    PropertySet(normalProp, this, customDefault);
                }
                else if (defType == Fc4Default.DefaultType.UseProtoDefault)
                {
                    // A new view model from InsertDefaultItemToList already holds a default
                    // message, so the protobuf default is not applied again.
                    if(isNewViewModel) { return false; }
                    // The first binding for the property decides the data type, and a fresh
                    // builder of that type supplies the protobuf default value.
                    Fc4Binding binding = _bindings.Where(bind => bind.ViewModelProperty.Name == normalProp.Name).First();
                    IBuilderLite builder = binding.DataType.CreateInstance<IBuilderLite>();

                    PropertySet(normalProp, this, PropertyGet(binding.DataProperty, builder));
                }
            }
            return true;
        }
        #endregion // restoring defaults

        #region Helper Funcs
        /// <summary>
        /// Chooses the view model type for a message: the type named by its ViewModelClass string
        /// when Type.GetType resolves it, otherwise defaultType. An empty or unresolvable name
        /// keeps defaultType.
        /// </summary>
        private Type GetTypeFromViewModelClassProperty(IMessageLite msg, Type defaultType)
        {
            if (msg == null) { return defaultType; }
            Type type = defaultType;
            PropertyInfo vmClassInfo = msg.GetType().GetProperty("ViewModelClass");
            if (vmClassInfo != null)
            {
                // Reads ViewModelClass through its public getter. A value that is not a string
                // gives null, which keeps the default.
                string viewModelClassString = System.Delegate.CreateDelegate(typeof(Func<>).MakeGenericType(new Type[] { vmClassInfo.PropertyType }), msg, vmClassInfo.GetGetMethod()).Method.Invoke(msg, new object[0]) as string;
                if (!String.IsNullOrEmpty(viewModelClassString))
                {
                    Type foundType = Type.GetType(viewModelClassString);
                    if (foundType != null)
                    {
                        type = foundType;
                    }
                }
            }
            return type;
        }

        //This does the work of linking a data object with a view model. These are done based on the subscription info declared in a view model using the VmBinding attribute
        private void SetFc4Binding(Fc4Binding binding)
        {
            List<IBuilderLite> buffers = _buffers.ToList();
            PropertyDescriptor propInfo = binding.ViewModelProperty;
            PropertyDescriptor propData = binding.ViewModelProperty;
            // A single child view model is created if the property is null, with its type taken
            // from the nested message. It is then given that message as a builder.
            if (binding.Type == Fc4Binding.BindingType.View)
            {
                foreach (IBuilderLite bufferbuffer in buffers)
                {
                    if (bufferbuffer.GetType() == binding.DataType)
                    {
                        if (PropertyGet(binding.ViewModelProperty, this) == null)
                        {
                            Type viewModelType = GetTypeFromViewModelClassProperty(PropertyGet(binding.DataProperty, bufferbuffer) as IMessageLite, binding.ViewModelProperty.PropertyType);

                            // Write-back is suppressed while the new child is assigned.
                            _sendDpChangesToData = false;
                            ViewModel viewModel = viewModelType.CreateInstance<ViewModel>(this._owner, this);
                            PropertySet(binding.ViewModelProperty, this, viewModel);
                            _sendDpChangesToData = true;
                        }
                        // AddData refuses a second builder of the same type, so repeating this
                        // step for a child that already has data adds nothing.
                        if (PropertyGet(binding.ViewModelProperty, this) != null && PropertyGet(binding.ViewModelProperty, this) is ViewModel)
                            (PropertyGet(binding.ViewModelProperty, this) as ViewModel)?.AddData((PropertyGet(binding.DataProperty, bufferbuffer) as IMessageLite)?.WeakToBuilder());
                    }
                }
            }
            else if (binding.Type == Fc4Binding.BindingType.ListOfViewModel)
            {
                // For a list of view models, each data item becomes a builder and the list is
                // created if it is null. Missing view models are appended, each with a type
                // resolved from its own item, and item i receives builder i.
                foreach (IBuilderLite bufferbuffer in buffers)
                {
                    if (bufferbuffer.GetType() == binding.DataType)
                    {
                        IEnumerable dataSourceEnumerable = (IEnumerable)PropertyGet(binding.DataProperty, bufferbuffer);

                        List<IBuilderLite> dataListAsBuilderList = new List<IBuilderLite>();
                        
                        foreach (IMessageLite dataItem in dataSourceEnumerable)
                        {
                            dataListAsBuilderList.Add(dataItem.WeakToBuilder());
                        }
                        if (PropertyGet(binding.ViewModelProperty, this) == null)
                        {
                            // The new list has the same generic definition and item type as the
                            // property, so a List<T> property gets a new List<T>.
                            Type vmType = binding.ViewModelProperty.PropertyType.GetGenericTypeDefinition().MakeGenericType(new Type[] { binding.ViewModelProperty.PropertyType.GetGenericArguments().First() });
                            _sendDpChangesToData = false;
                            IList newVmList = vmType.CreateInstance<IList>();
                            PropertySet(binding.ViewModelProperty, this, newVmList);
                            _sendDpChangesToData = true;
                        }
                        IList vmList = PropertyGet(binding.ViewModelProperty, this) as IList;
                        for (int i = 0; i < dataListAsBuilderList.Count; i++)
                        {
                            if (vmList != null && vmList.Count <= i)
                            {
                                var port = _owner._ProtoDataLock;
                                Type modelType;

                                lock (port)
                                {
                                    // The message is built to read ViewModelClass while the
                                    // owner's lock is held.
                                    modelType = GetTypeFromViewModelClassProperty(dataListAsBuilderList[i].WeakBuild(), binding.ViewModelProperty.PropertyType.GetGenericArguments().First());
                                }
                                ViewModel obj = modelType.CreateInstance<ViewModel>(this._owner, this);
                                vmList.Add(obj);
                            }
                            (vmList?[i] as ViewModel)?.AddData(dataListAsBuilderList[i]);
                        }

                    }
                }
            }
            else if (binding.Type == Fc4Binding.BindingType.ListOfOther)
            {
                foreach (IBuilderLite bufferbuffer in buffers)
                {
                    if (bufferbuffer.GetType() == binding.DataType)
                    {
                        // For a list of plain values, the list is created if it is null and every
                        // data value is appended to it.
                        IList origList = PropertyGet(binding.DataProperty, bufferbuffer) as IList;
                        IList vmList;
                        if (PropertyGet(binding.ViewModelProperty, this) == null)
                        {
                            Type vmType = binding.ViewModelProperty.PropertyType.GetGenericTypeDefinition().MakeGenericType(new Type[] { binding.ViewModelProperty.PropertyType.GetGenericArguments().First() });
                            _sendDpChangesToData = false;
                            IList newVmList = vmType.CreateInstance<IList>();
                            PropertySet(binding.ViewModelProperty, this, newVmList);
                            _sendDpChangesToData = true;
                        }
                        vmList = PropertyGet(binding.ViewModelProperty, this) as IList;
                        foreach (object val in origList.Cast<object>().ToList())
                        {
                            if (vmList != null)
                            {
                                vmList.Add(val);
                            }
                        }
                    }
                }
            }
            // The binding is registered only after its view model side has been filled.
            _bindings.Add(binding);
        }

        #endregion

        /// <summary>
        /// Copies a bound list's contents into its data list after the view model list changes.
        /// Nothing happens while write-back is off. The data list is cleared and refilled from the
        /// view model list, and the step repeats until _owner.ChangedAndSync() returns true.
        /// </summary>
        protected virtual void ProcessCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!_sendDpChangesToData)
                return;
            do
            {
                
                Fc4Binding binding = GetBindingForViewModelObject(sender);
                if (binding != null)
                {
                    lock (_owner._ProtoDataLock)
                    {
                        IList dataList = (IList)PropertyGet(binding.DataProperty, _buffers.FirstOrDefault(d => d.GetType() == binding.DataType));
                        IList listSender = sender as IList;
                        // The copy runs only when binding.AreListArgumentsEqual() holds and both
                        // lists were found.
                        if (dataList != null && listSender != null && binding.AreListArgumentsEqual())
                        {
                            dataList.Clear();
                            foreach (object o in listSender)
                            {
                                dataList.Add(o);
                            }
                            RequiresSync = true;
                        }
                    }
                }
            }while (!_owner.ChangedAndSync());

        }

        /// <summary>
        /// Returns the binding whose current view model value is the same object as obj, compared
        /// by reference, or null if there is none.
        /// </summary>
        protected Fc4Binding GetBindingForViewModelObject(object obj)
        {
            List<Fc4Binding> bindings = _bindings.ToList();
            foreach (Fc4Binding b in bindings)
            {
                if (PropertyGet(b.ViewModelProperty, this) == obj)
                {
                    return b;
                }
            }
            return null;
        }

        protected void ConstructClassInfo()
        {
            // Builds the cache entry for this type once. A direct subclass of ViewModel lists only
            // its own public instance properties, which excludes ViewModel's members. Deeper
            // subclasses list all public instance properties, inherited ones included.
            if (!_ClassInfo.ContainsKey(GetType()))
            {
                lock (_ClassInfoLock)
                {
                    if (!_ClassInfo.ContainsKey(GetType()))
                    {
                        BindingFlags flags = GetType().BaseType == typeof(ViewModel) ? (BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance) : (BindingFlags.Public | BindingFlags.Instance);
                        VmClassInfo classInfo = new VmClassInfo();
                        classInfo.Properties = GetType().GetProperties(flags).ToList<PropertyInfo>();
                        classInfo.PropertyAttributes = new Dictionary<string, IEnumerable<Attribute>>();
                        classInfo.PropertySetters = new Dictionary<string, MethodInfo>();
                        classInfo.PropertyGetters = new Dictionary<string, MethodInfo>();
                        // ViewModelClass is added so that Init can bind it and read its
                        // attributes.
                        classInfo.Properties.Add(GetType().GetProperty("ViewModelClass"));
                        _ClassInfo[GetType()] = classInfo;
                    }
                }
            }
        }

        #region INotifyPropertyChanged Functionality

        /// <summary>
        /// Sends a bound property's current value to the data, the slaves and the shortcuts, then
        /// raises PropertyChanged. Only the first binding with that name is used; an unbound
        /// property only raises the event.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string property = null)
        {
            List<Fc4Binding> fullList = _bindings.ToList();
            foreach (Fc4Binding b in fullList)
            {
                if (b.ViewModelProperty.Name == property)
                {
                    BaseProcessProperty(property, PropertyGet(b.ViewModelProperty, this));
                    break;
                }
            }

            var prop = PropertyChanged;
            if (prop != null)
                prop(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Applies a new value for propertyName: first to each slave, then to the bound builder if
        /// write-back is on, and finally to the shortcut state.
        /// </summary>
        private void BaseProcessProperty(string propertyName, object newValue)
        {
            // ViewModelClass is never sent to peers; it is held per model.
            if (!String.Equals(propertyName, "ViewModelClass", StringComparison.OrdinalIgnoreCase))
            {
                // Slaves forward to their own slaves, so a whole chain follows the change.
                foreach (ViewModel _slave in _slaves)
                {
                    _slave.BaseProcessProperty(propertyName, newValue);
                }
            }

            var port = _owner._ProtoDataLock;
            lock (port)
            {
                
                // Write-back is off during SetNewData and during internal assignments, so values
                // that came from the data are not written back.
                if (_sendDpChangesToData)
                {
                    // Only the first matching binding and the first builder of its data type are
                    // written. The pass repeats until _owner.ChangedAndSync() returns true.
                    do
                    {
                        var bindings = _bindings.ToList();
                        var listCopy = _buffers.ToList();
                        foreach (Fc4Binding b in bindings)
                        {
                            if (b.ViewModelProperty.Name == propertyName)
                            {
                                foreach (IBuilderLite bufferbuffer in listCopy)
                                {
                                    if (bufferbuffer.GetType() == b.DataType)
                                    {
                                        // A value already equal in the data ends the work, which
                                        // also stops echo loops.
                                        if (object.Equals(PropertyGet(b.DataProperty, bufferbuffer), newValue))
                                        {
                                            break;
                                        }


                                        // Write-back stays off while the data is set and the view
                                        // model property is brought in line, so the setter's own
                                        // notification writes nothing again. A slave reached from
                                        // its master still holds the old value here; for example,
                                        // it has 3 when the master set 5, and it is updated to 5.
                                        _sendDpChangesToData = false;

                                        PropertySet(b.DataProperty, bufferbuffer, newValue);
                                        if (!object.Equals(PropertyGet(b.ViewModelProperty, this), newValue))
                                        {
                                            PropertySet(b.ViewModelProperty, this, newValue);
                                        }
                                        _sendDpChangesToData = true;
                                        // Marks this view model and its ancestors for SyncProto.
                                        RequiresSync = true;

                                        break;
                                    }
                                }
                                break;
                            }
                        }
                    }
                    while (!_owner.ChangedAndSync());
                }

                // The shortcut state is updated even when write-back is off, for every
                // ShortcutsStateSuffix on the first matching binding.
                if (!String.IsNullOrEmpty(this.ShortcutsPrefix))
                {
                    //Copy this for thread reading safety
                    List<Fc4Binding> fullList = _bindings.ToList();

                    foreach (Fc4Binding b in fullList)
                    {
                        if (b.ViewModelProperty.Name == propertyName)
                        {
                            foreach (ShortcutsStateSuffix suffix in _ClassInfo[GetType()].PropertyAttributes[b.ViewModelProperty.Name].OfType<ShortcutsStateSuffix>().ToList())
                            {
                                Shortcuts.GetShortcuts().SetState(this.ShortcutsPrefix + suffix.Value, newValue);
                            }
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        #region Other members & Storage of ViewModel instance info

        /// <summary>
        /// Sets bound properties from a shortcut value string, applying every binding with that
        /// name. Null restores the protobuf default from a fresh builder, and Color values are
        /// parsed by ColorConverter. For int, float and double in delta mode, the value is added to
        /// the current one; for example, current 10 and "-2" give 8. Any other value is converted
        /// to the property type.
        /// </summary>
        protected void SetProperty(string propertyName, string propertyValue, bool asDelta)
        {
            List<Fc4Binding> fullList = _bindings.ToList();
            foreach (Fc4Binding b in fullList)
            {
                PropertyDescriptor _prop = b.ViewModelProperty;
                if (_prop.Name == propertyName)
                {
                    // A failed conversion or cast in any branch is caught and reported through
                    // NotificationSystem, and the property keeps its value.
                    try
                    {
                        object curValue = PropertyGet(_prop, this);
                        if (propertyValue == null)
                        {
                            IBuilderLite builder = b.DataType.CreateInstance<IBuilderLite>();
                            var val = PropertyGet(b.DataProperty, builder);
                            PropertySet(_prop, this, val);
                        }
                        else if (_prop.PropertyType == typeof(System.Windows.Media.Color))
                        {
                            PropertySet(_prop, this, ColorConverter.ConvertFromString(propertyValue));
                        }
                        else if (asDelta && _prop.PropertyType == typeof(int))
                        {
                            PropertySet(_prop, this, (int)FixedConvert.ChangeType(propertyValue, _prop.PropertyType) + (int)curValue);
                        }
                        else if (asDelta && _prop.PropertyType == typeof(float))
                        {
                            PropertySet(_prop, this, (float)FixedConvert.ChangeType(propertyValue, _prop.PropertyType) + (float)curValue);
                        }
                        else if (asDelta && _prop.PropertyType == typeof(double))
                        {
                            PropertySet(_prop, this, (double)FixedConvert.ChangeType(propertyValue, _prop.PropertyType) + (double)curValue);
                        }
                        else
                        {
                            PropertySet(_prop, this, FixedConvert.ChangeType(propertyValue, _prop.PropertyType));
                        }
                    }
                    catch { NotificationSystem.Instance.AddMessage("Property Value for  " + _prop.Name + " property is wrong type, should be " + _prop.PropertyType.ToString(), false); }
                }
            }
        }

        #endregion

        /// <summary>
        /// Maps each registered shortcut suffix to its view model property;
        /// OnSuffixShortcutTriggered resolves commands through it.
        /// </summary>
        protected Dictionary<string, PropertyDescriptor> _suffixToPropertyDict = new Dictionary<string, PropertyDescriptor>();

        private object _listAddRemoveBlock = new object();

        /// <summary>
        /// This event fires whenever the set method for any properties that this viewmodel uses to keep itself in sync with it's controller are called.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fires after this view model has had it's initialize funciton called, so binding info has been gathered and all is done.
        /// </summary>

        public event EventHandler Initialized;

        /// <summary>
        /// This event is called when the view model object is synchronized to a new set of builder objects. Typically this happens only once per object, but can occur more often as the view models are syncced with their peers over the builder objects.
        /// </summary>
        public event EventHandler NewDataSet;

        public RootViewModel Owner
        {
            get { return _owner; }
        }

        public bool IsInitialized
        {
            get { return _isInitialized; }
        }

        /// <summary>
        /// Whether the model is in use; a model that is not keeps its UI-only state at its
        /// defaults (see Matte).
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Set at the end of Init; it stops Init from running twice.
        /// </summary>
        protected bool _isInitialized = false;

        /// <summary>
        /// Public properties of each builder type held here, filled whenever builders are added.
        /// </summary>
        private Dictionary<Type, PropertyInfo[]> _dataPropInfos = new Dictionary<Type, PropertyInfo[]>();

        
    }
}

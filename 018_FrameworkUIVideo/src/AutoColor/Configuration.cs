// The auto colour settings of every switcher input (040's ColumnList and Column, 011, 025), bound to the engine state "AutoColor.configuration".
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using InputType = FrameWork.Data.AutoColor.configuration.Types.input_enum;

namespace Framework.UI.Video.AutoColor
{
    /// <summary>
    /// InputTypes is the engine's list (one entry per switcher input); InputConfigs holds one
    /// InputAutoColorConfig per entry, kept in step with it.
    /// </summary>
    public class Configuration : RootViewModel<FrameWork.Data.AutoColor.configuration.Builder>
    {
        public Configuration(string fcName)
            : base(fcName)
        {
            InputTypes.CollectionChanged += OnInputTypesChanged;
            OnInputTypesChanged(InputTypes, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        [VmBinding("InputTypeList")]
        public ThreadSafeObservableCollection<InputType> InputTypes { get; set; } = new ThreadSafeObservableCollection<InputType>();

        public ObservableCollection<InputAutoColorConfig> InputConfigs { get; } = new ObservableCollection<InputAutoColorConfig>();

        private void OnInputTypesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            while (InputConfigs.Count > InputTypes.Count)
                InputConfigs.RemoveAt(InputConfigs.Count - 1);
            while (InputConfigs.Count < InputTypes.Count)
                InputConfigs.Add(new InputAutoColorConfig(this, InputConfigs.Count));
            foreach (InputAutoColorConfig config in InputConfigs)
                config.RaiseTypeChanged();
        }

        internal InputType GetType(int index) => index < InputTypes.Count ? InputTypes[index] : InputType.input_none;

        internal void SetType(int index, InputType type)
        {
            if (index >= InputTypes.Count || InputTypes[index] == type)
                return;
            using (var change = new ChangeBlock(this))
            {
                do
                {
                    InputTypes[index] = type;
                } while (ChangedAndSync(change) == false);
            }
        }
    }

    /// <summary>
    /// One input's auto colour: off (input_none), on for this input alone (input_local), shared
    /// across cameras (input_global) or following the shared colour only (input_global_read_only).
    /// Colour picking is the operator's state of the moment and is not kept in the engine.
    /// </summary>
    public class InputAutoColorConfig : INotifyPropertyChanged
    {
        private readonly Configuration _owner;
        private readonly int _index;
        private bool _isColorPicking;

        internal InputAutoColorConfig(Configuration owner, int index)
        {
            _owner = owner;
            _index = index;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler IsColorPickingChanged;

        public bool IsEnabled
        {
            get { return _owner.GetType(_index) != InputType.input_none; }
            set
            {
                if (value == IsEnabled)
                    return;
                _owner.SetType(_index, value ? InputType.input_local : InputType.input_none);
            }
        }

        public bool Multicam
        {
            get { InputType type = _owner.GetType(_index); return type == InputType.input_global || type == InputType.input_global_read_only; }
            set
            {
                if (value == Multicam)
                    return;
                _owner.SetType(_index, value ? InputType.input_global : InputType.input_local);
            }
        }

        public bool IsListenOnly
        {
            get { return _owner.GetType(_index) == InputType.input_global_read_only; }
            set
            {
                if (value == IsListenOnly)
                    return;
                _owner.SetType(_index, value ? InputType.input_global_read_only : InputType.input_global);
            }
        }

        public bool IsColorPicking
        {
            get { return _isColorPicking; }
            set
            {
                if (_isColorPicking == value)
                    return;
                _isColorPicking = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsColorPicking)));
                IsColorPickingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal void RaiseTypeChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnabled)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Multicam)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsListenOnly)));
        }
    }
}

/*
 * Defines the view models that carry the network input setup. The root InputsUi holds six lists:
 * two of SourceType records, one of RecordCommandType, one of NdiSendCommandType and two of
 * DestinationType, and each entry type exposes plain scalar values. Every settable property
 * follows one pattern: the setter compares the new value with the stored one and returns at once
 * when they are equal. Otherwise it stores the value and calls NotifyPropertyChanged with the
 * property's name as a string literal. No code in these classes relates one list to another or
 * checks that their lengths or contents agree.
 */
#region

using Framework.UI;
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

#endregion
namespace Framework.UI.Video.Network
{
    /// <summary>
    /// Holds one delay value per destination entry; InputsUi keeps two lists of these, one for
    /// switcher and one for mixer destinations.
    /// </summary>
    public class DestinationType : ViewModel
    {
        #region Fields

        /// <summary>
        /// Starts at 0, the same value the Fc4Default attribute on Delay records as its custom
        /// default.
        /// </summary>
        float _Delay;

        #endregion

        /// <summary>
        /// Owner and parent go straight to the base view model; the constructor sets no state of
        /// its own.
        /// </summary>
        public DestinationType(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }

        #region Properties

        /// <summary>
        ///  Delay in seconds
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0.0f)]
        public float Delay
        {
            get { return _Delay; }
            set
            {
                // Exact float comparison, so assigning 0.5f twice notifies once; NaN never equals
                // itself, so each NaN assignment notifies again.
                if (this._Delay == value)
                    return;

                _Delay = value;
                NotifyPropertyChanged("Delay");
            }
        }

        #endregion

    }

    /// <summary>
    /// Root of the inputs model, typed on the generated inputs_ui Builder; it carries only
    /// list-valued properties and no behaviour beyond change notification.
    /// </summary>
    public class InputsUi : RootViewModel<FrameWork.Data.Network.inputs_ui.Builder>
    {
        #region Fields

        /// <summary>
        /// All six list fields start as null and stay null until their setters run, so any reader
        /// must allow for a null list.
        /// </summary>
        List<SourceType> _SwitcherMapping;
        List<SourceType> _MixerMapping;
        List<RecordCommandType> _RecordCommand;
        List<NdiSendCommandType> _NdiSendCommand;
        List<DestinationType>    _SwitcherDestinations;
        List<DestinationType>    _MixerDestinations;

        #endregion

        /// <summary>
        /// fcName is handed to the root base class unchanged.
        /// </summary>
        public InputsUi(string fcName) : base(fcName) { }

        #region Properties

        /// <summary>
        /// For every switcher input channel, the entry contains the targeted output
        /// destination such as a corresponding SDI input source, its position and
        /// class identifier. Together with the records per mixer input a connection
        /// can be made between the switcher channel and mixer channel
        /// </summary>
        [VmBinding("SwitcherMappingList")]
        public List<SourceType> SwitcherMapping
        {
            get { return _SwitcherMapping; }
            set
            {
                // For List<T> this is a reference comparison: assigning the same instance again,
                // even after adding or removing items, returns early with no notification, while a
                // new list with identical contents does notify.
                if (value == _SwitcherMapping)
                    return;

                _SwitcherMapping = value;
                // The name is a string literal, so it must be edited by hand if the property is
                // renamed.
                NotifyPropertyChanged("SwitcherMapping");
            }
        }


        /// <summary>
        /// For each mixer input, a record defining while type of input it is and
        /// additional virtual parameters.
        /// </summary>
        [VmBinding("MixerMappingList")]
        public List<SourceType> MixerMapping
        {
            get { return _MixerMapping; }
            set
            {
                if (value == _MixerMapping)
                    return;

                _MixerMapping = value;
                NotifyPropertyChanged("MixerMapping");
            }
        }

        /// <summary>
        /// These lists associate record commands on the respective
        /// mixer or switcher input.
        /// </summary>
        [VmBinding("RecordCommandList")]
        public List<RecordCommandType> RecordCommand
        {
            get { return _RecordCommand; }
            set
            {
                if (value == _RecordCommand)
                    return;

                _RecordCommand = value;
                NotifyPropertyChanged("RecordCommand");
            }
        }


        /// <summary>
        /// These lists associate NDI command string's with their input
        /// </summary>
        [VmBinding("NdiSendCommandList")]
        public List<NdiSendCommandType> NdiSendCommand
        {
            get { return _NdiSendCommand; }
            set
            {
                if (value == _NdiSendCommand)
                    return;

                _NdiSendCommand = value;
                NotifyPropertyChanged("NdiSendCommand");
            }
        }

        /// <summary>
        /// Used during takes. Contains for every switcher input the corresponding heads destinations
        /// </summary>
        [VmBinding("SwitcherDestinationsList")]
        public List<DestinationType> SwitcherDestinations
        {
            // The binding name SwitcherDestinationsList in the attribute differs from the
            // SwitcherDestinations name sent in the notification; both are fixed strings kept
            // apart on purpose of the attribute's argument.
            get { return _SwitcherDestinations; }
            set
            {
                if (value == _SwitcherDestinations)
                    return;

                _SwitcherDestinations = value;
                NotifyPropertyChanged("SwitcherDestinations");
            }
        }

        /// <summary>
        /// Used during takes. Contains for every mixer input the corresponding heads backgrounds
        /// </summary>
        [VmBinding("MixerDestinationsList")]
        public List<DestinationType> MixerDestinations
        {
            get { return _MixerDestinations; }
            set
            {
                if (value == _MixerDestinations)
                    return;

                _MixerDestinations = value;
                NotifyPropertyChanged("MixerDestinations");
            }
        }

    #endregion
    }

    /// <summary>
    /// This message is sent used for adding a command to a set of selectors
    /// </summary>
    public class NdiSendCommandType : ViewModel
    {
        #region Fields

        /// <summary>
        /// Start at 0 and null until set.
        /// </summary>
        int _SwitcherInput;
        string _Command;

        #endregion

        public NdiSendCommandType(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }

        #region Properties

        [VmBinding]
        public int SwitcherInput
        {
            get { return _SwitcherInput; }
            set
            {
                if (this._SwitcherInput == value)
                    return;

                _SwitcherInput = value;
                NotifyPropertyChanged("SwitcherInput");
            }
        }

        [VmBinding]
        public string Command
        {
            get { return _Command; }
            set
            {
                // String == compares content, ordinal and case-sensitive, so "Go" and "go" count
                // as different while two nulls count as equal.
                if (this._Command == value)
                    return;

                _Command = value;
                NotifyPropertyChanged("Command");
            }
        }

        #endregion

    }
    /// <summary>
    /// This message is sent used for adding a command to a set of selectors
    /// </summary>
    public class RecordCommandType : ViewModel
    {
        #region Fields

        /// <summary>
        /// Start as 0, null, false and 0f; this entry adds a machine name and two parameter values
        /// to a switcher input number.
        /// </summary>
        int _SwitcherInput;
        string _MachineName;
        bool _ToggleParam;
        float _AudioGainParam;

        #endregion

        public RecordCommandType(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }

        #region Properties

        [VmBinding]
        public int SwitcherInput
        {
            get { return _SwitcherInput; }
            set
            {
                if (this._SwitcherInput == value)
                    return;

                _SwitcherInput = value;
                NotifyPropertyChanged("SwitcherInput");
            }
        }

        [VmBinding]
        public string MachineName
        {
            get { return _MachineName; }
            set
            {
                if (this._MachineName == value)
                    return;

                _MachineName = value;
                NotifyPropertyChanged("MachineName");
            }
        }

        [VmBinding]
        public bool ToggleParam
        {
            get { return _ToggleParam; }
            set
            {
                if (this._ToggleParam == value)
                    return;

                _ToggleParam = value;
                NotifyPropertyChanged("ToggleParam");
            }
        }

        [VmBinding]
        public float AudioGainParam
        {
            get { return _AudioGainParam; }
            set
            {
                // Same exact float rule as Delay: NaN never matches, so it always passes and
                // notifies.
                if (this._AudioGainParam == value)
                    return;

                _AudioGainParam = value;
                NotifyPropertyChanged("AudioGainParam");
            }
        }

        #endregion

    }

    /// <summary>
    /// One input record type used by both SwitcherMapping and MixerMapping; its Type enum comes
    /// from the generated inputs_ui source_type message.
    /// </summary>
    public class SourceType : ViewModel
    {
        #region Fields

        /// <summary>
        /// Holds default(e_type) until Type is assigned.
        /// </summary>
        FrameWork.Data.Network.inputs_ui.Types.source_type.Types.e_type _Type;
        int _HwIndex;
        string _IpAddress;
        string _MachineName;
        bool _Online;

        #endregion

        public SourceType(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }

        #region Properties

        [VmBinding]
        public FrameWork.Data.Network.inputs_ui.Types.source_type.Types.e_type Type
        {
            get { return _Type; }
            set
            {
                if (this._Type == value)
                    return;

                _Type = value;
                NotifyPropertyChanged("Type");
            }
        }

        /// <summary>
        /// HwIndex is a plain int with no range check here; negative values are stored and notified
        /// like any other.
        /// </summary>
        [VmBinding]
        public int HwIndex
        {
            get { return _HwIndex; }
            set
            {
                if (this._HwIndex == value)
                    return;

                _HwIndex = value;
                NotifyPropertyChanged("HwIndex");
            }
        }

        [VmBinding]
        public string IpAddress
        {
            get { return _IpAddress; }
            set
            {
                if (this._IpAddress == value)
                    return;

                _IpAddress = value;
                NotifyPropertyChanged("IpAddress");
            }
        }

        [VmBinding]
        public string MachineName
        {
            get { return _MachineName; }
            set
            {
                if (this._MachineName == value)
                    return;

                _MachineName = value;
                NotifyPropertyChanged("MachineName");
            }
        }

        /// <summary>
        /// Online starts false until a true value is assigned.
        /// </summary>
        [VmBinding]
        public bool Online
        {
            get { return _Online; }
            set
            {
                if (this._Online == value)
                    return;

                _Online = value;
                NotifyPropertyChanged("Online");
            }
        }

        #endregion
    }
}

/*
 * Represents one audio compressor as a view model whose threshold, ratio, attack, release and
 * level are kept in step with the shortcut system. Each setter skips unchanged values, then raises
 * property notification, writes the new value as the state of the shortcut named by
 * ShortcutsPrefix plus its suffix, and raises CompressorChanged. When the prefix changes, the
 * reset handler moves to the new prefix and the five knob states are pushed out again.
 * GetXmlAttributes turns the current settings into XML attributes.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using FrameWork.Data.AudioMixer;
using Components.UI.Macros;
using Components.UI.Shortcuts;
using Framework.UI;
using Ui = FrameWork.Data.AudioMixer.ui_configuration;
using System;

namespace Framework.UI.Video.AudioMixer
{
    public class Compressor : ViewModel
    {
        /// <summary>
        /// Raised after a bound setting actually changes, once per change, after the shortcut state
        /// has been updated.
        /// </summary>
        public event EventHandler CompressorChanged;

        public Compressor( RootViewModel owner, ViewModel parent )
            : base( owner , parent)
        {

        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// The enable flag mirrors its value to the _enable_compressor shortcut, matching its
        /// ShortcutsSuffix attribute.
        /// </summary>
        private bool _IsEnabled;
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault , false)]
        [ShortcutsSuffix("_enable_compressor")]
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                // Equal values return before notification, shortcut update or event, so writing
                // the same value again has no side effects.
                if( value == _IsEnabled ) return;
                _IsEnabled = value;
                NotifyPropertyChanged("IsEnabled");

                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_enable_compressor", value);

                if( CompressorChanged != null ) CompressorChanged(this , EventArgs.Empty);
            }
        }

        /// <summary>
        /// Knob suffixes _cl_knob_0 to _cl_knob_4 map in order to Threshold, Ratio, Attack, Release
        /// and Level; the same pairs are used again when the prefix changes.
        /// </summary>
        private float _Threshold;
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault , -10.0f)]
        [ShortcutsSuffix("_cl_knob_0")]
        public float Threshold
        {
            get { return _Threshold; }
            set
            {
                if( value == _Threshold) return;
                _Threshold = value;
                NotifyPropertyChanged("Threshold");

                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_cl_knob_0", value);

                if( CompressorChanged != null ) CompressorChanged(this , EventArgs.Empty);
            }
        }

        private float _Ratio;
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault , 4.0f)]
        [ShortcutsSuffix("_cl_knob_1")]
        public float Ratio
        {
            get { return _Ratio; }
            set
            {
                if( value == _Ratio) return;
                _Ratio = value;
                NotifyPropertyChanged("Ratio");

                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_cl_knob_1", value);

                if( CompressorChanged != null ) CompressorChanged(this , EventArgs.Empty);
            }
        }

        private float _Attack;
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault , 20.0f)]
        [ShortcutsSuffix("_cl_knob_2")]
        public float Attack
        {
            get { return _Attack; }
            set
            {
                if( value == _Attack) return;
                _Attack = value;
                NotifyPropertyChanged("Attack");

                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_cl_knob_2", value);


                if( CompressorChanged != null ) CompressorChanged(this , EventArgs.Empty);
            }
        }

        private float _Release;
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault , 0.1f)]
        [ShortcutsSuffix("_cl_knob_3")]
        public float Release
        {
            get { return _Release; }
            set
            {
                if( value == _Release) return;
                _Release = value;
                NotifyPropertyChanged("Release");

                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_cl_knob_3", value);

                if( CompressorChanged != null ) CompressorChanged(this , EventArgs.Empty);
            }
        }

        private float _Level;
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault , 0.0f)]
        [ShortcutsSuffix("_cl_knob_4")]
        public float Level
        {
            get { return _Level; }
            set
            {
                if( value == _Level) return;
                _Level = value;
                NotifyPropertyChanged("Level");

                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_cl_knob_4", value);

                if( CompressorChanged != null ) CompressorChanged(this , EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds the attribute list from current values; multichannel, channel_mask and index are
        /// fixed, makeup_gain takes Level, and Release is scaled by 1000 before output, so the
        /// default 0.1 is written as 100.
        /// </summary>
        public IEnumerable<XAttribute> GetXmlAttributes()
        {
            return new ThreadSafeList<XAttribute>
            {
                new XAttribute("multichannel", "false"),
                new XAttribute("channel_mask", -1),
                new XAttribute("index", 0),
                new XAttribute("threshold", Threshold),
                new XAttribute("attack", Attack),
                new XAttribute("release", Release*1000.0),
                new XAttribute("compression_ratio", Ratio),
                new XAttribute("makeup_gain", Level)
            };
        }

        /// <summary>
        /// Moves the reset-compressor handler from the old prefix to the current ShortcutsPrefix;
        /// removing it first keeps a handler from staying attached to the old shortcut name.
        /// </summary>
        protected override void ProcessShortcutsPrefixChanged(string newValue, string oldValue)
        {

            base.ProcessShortcutsPrefixChanged(newValue, oldValue);
            Shortcuts sc = Components.UI.Shortcuts.Shortcuts.GetShortcuts();

            if (oldValue != null)
            {
                sc.RemoveFromShortcut(oldValue + "_reset_compressor", OnResetCompressorShortcut);
            }

            // Pushing all five knob values right after attaching lets shortcuts under the new
            // prefix report the current settings without waiting for the next change.
            if (ShortcutsPrefix != null)
            {
                sc.AttachToShortcut(ShortcutsPrefix + "_reset_compressor", OnResetCompressorShortcut);

                sc.SetState(ShortcutsPrefix + "_cl_knob_0" , Threshold);
                sc.SetState(ShortcutsPrefix + "_cl_knob_1" , Ratio);
                sc.SetState(ShortcutsPrefix + "_cl_knob_2" , Attack);
                sc.SetState(ShortcutsPrefix + "_cl_knob_3" , Release);
                sc.SetState(ShortcutsPrefix + "_cl_knob_4" , Level);
            }

        }

        /// <summary>
        /// A reset shortcut calls RestoreDefaults, returning the compressor to its defaults.
        /// </summary>
        private void OnResetCompressorShortcut(object sender, ShortcutEventArgs args)
        {
            RestoreDefaults();
        }


    }
}

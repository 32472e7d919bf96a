/*
 * Represents an equalizer view model in which Bands holds one gain per entry, paired by position
 * with the fixed EqFrequencies table. Replacing Bands, changing IsEnabled or any collection change
 * raises EqChanged. Shortcut handling attaches a reset handler and one slider handler per band
 * under the current ShortcutsPrefix, and slider shortcuts write back into Bands by the index in
 * their name. GetXmlElements emits one butterworth_eq element per band.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Components.UI.Shortcuts;
using System.Xml.Linq;
using System;
using System.Collections.Specialized;

namespace Framework.UI.Video.AudioMixer
{
    public class Eq : ViewModel
    {
        /// <summary>
        /// Frequencies paired by index with Bands, from band 0 at 60 to band 6 at 12000; wrapped
        /// read-only so callers cannot alter the shared table.
        /// </summary>
        public static readonly IList<int> EqFrequencies = new ReadOnlyCollection<int>(new ThreadSafeList<int>
                {
                    60 , 150 , 400 , 1000 , 2400 , 6000 , 12000
                });

        public event EventHandler EqChanged;

        public Eq(RootViewModel owner, ViewModel parent)
            : base(owner , parent)
        {

        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Detaches the reset and per-band slider handlers from the old prefix, then attaches them
        /// under the current one, pushing each band's value as slider state before attaching its
        /// handler. Both loops use the current Bands.Count.
        /// </summary>
        protected override void ProcessShortcutsPrefixChanged(string newValue, string oldValue)
        {

            base.ProcessShortcutsPrefixChanged(newValue, oldValue);
            Shortcuts sc = Components.UI.Shortcuts.Shortcuts.GetShortcuts();

            if (oldValue != null)
            {
                sc.RemoveFromShortcut(oldValue + "_reset_equalizer", OnResetEqShortcut);

                for (int i = 0; i < Bands.Count; i++)
                {
                    var shortcutName = oldValue + "_eq_slider_" + i;
                    sc.RemoveFromShortcut(shortcutName, OnEqSliderShortcut);
                }
            }

            if (ShortcutsPrefix != null)
            {
                sc.AttachToShortcut(ShortcutsPrefix + "_reset_equalizer", OnResetEqShortcut);

                for (int i = 0; i < Bands.Count; i++)
                {
                    var shortcutName = ShortcutsPrefix + "_eq_slider_" + i;
                    sc.SetState(shortcutName , Bands[i]);
                    sc.AttachToShortcut(shortcutName, OnEqSliderShortcut);
                }


            }
        }

        private bool _IsEnabled;
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault , false)]
        [ShortcutsSuffix("_enable_equalizer")]
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                if( value == _IsEnabled ) return;
                _IsEnabled = value;
                NotifyPropertyChanged("IsEnabled");

                if( EqChanged != null ) EqChanged(this , EventArgs.Empty);
            }
        }


        private ThreadSafeObservableCollection<float> _Bands;
        [VmBinding("BandsList")]
        public ThreadSafeObservableCollection<float> Bands
        {
            get { return _Bands; }
            set
            {
                if( value == _Bands ) return;
                _Bands = value;
                NotifyPropertyChanged("Bands");

                if( EqChanged != null ) EqChanged(this , EventArgs.Empty);
            }
        }

        /// <summary>
        /// Any collection change reported to this view model, such as a single band edit, also
        /// raises EqChanged, which the Bands setter alone would miss because it fires only on
        /// replacement.
        /// </summary>
        protected override void ProcessCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.ProcessCollectionChanged(sender, e);

            if( EqChanged != null ) EqChanged(this , EventArgs.Empty);
        }

        /// <summary>
        /// After the base restore, each nonzero band is set back to 0; bands already at 0 are
        /// skipped, which avoids needless change notifications and EqChanged events.
        /// </summary>
        public override void RestoreDefaults(bool isNewViewModel = false)
        {
            base.RestoreDefaults();

            for (int i = 0; i < Bands.Count; i++)
            {
                if (Bands[i] != 0)
                    Bands[i] = 0;
            }
        }

        /// <summary>
        /// Pairs each band with EqFrequencies through a counter captured in the Select lambda;
        /// width is half the frequency, so band 3 at 1000 gets width 500, and gain uses three
        /// decimals, so 1.5 becomes 1.500.
        /// </summary>
        public IEnumerable<XElement> GetXmlElements()
        {
            int frequencyIndex = 0;
            var frequenciesAndBands = Bands.Select((band) => new { Freq = EqFrequencies[frequencyIndex++] , Value = band });
            foreach (var freq in frequenciesAndBands)
            {

                yield return new XElement("butterworth_eq" ,
                                 new XAttribute("freq" , freq.Freq),
                                 new XAttribute("order" , 3),
                                 new XAttribute("width" , freq.Freq/2),
                                 new XAttribute("gain" , string.Format( "{0:F3}" , freq.Value)));
            }
        }


        /// <summary>
        /// Takes the band index from the text after the last underscore, so a shortcut ending in
        /// _eq_slider_2 updates Bands[2]; float and double values are accepted, while other value
        /// types, unparsable text and indices not below Bands.Count are ignored.
        /// </summary>
        private void OnEqSliderShortcut(object sender, ShortcutEventArgs args)
        {
            var shortcutParts = args.ShortcutName.Split('_');
            var indStr = shortcutParts.Last();

            int ind = -1;


            if (int.TryParse(indStr, out ind) && ind < Bands.Count)
            {

                if (args.Value is float)
                {
                    Bands[ind] = (float)args.Value;
                }
                else if (args.Value is double)
                {
                    Bands[ind] = (float)(double)args.Value;                
                }


            }
        }

        private void OnResetEqShortcut(object sender, ShortcutEventArgs args)
        {
            RestoreDefaults();
        }

        /// <summary>
        /// Sets the shortcut state and, only when SetState reports success, forwards the same value
        /// to macros; returns whether the state was set.
        /// </summary>
        protected bool SetStateAndSpoof(string shortcut, object state_value)
        {
            Shortcuts sc = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
            if (sc.SetState(shortcut, state_value))
            {
                sc.SendShortcutToMacro(shortcut, state_value);
                return true;
            }

            return false;
        }

    }
}

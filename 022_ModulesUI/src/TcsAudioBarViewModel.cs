/*
 * Supplies the item names for an audio bar and one command that turns a chosen item into a
 * shortcut trigger. Names come from TcsAudioDelegate.TCSptions in upper case when that list has
 * entries. Otherwise they come from the mixer's input names followed by AUX 1, PHONES and MASTER.
 * The command accepts an item position or an item name, and while IsActive is true it triggers the
 * tcs_audio_delegate_flags shortcut with one bit set for that position.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using System;

using Components.UI.Shortcuts;
using Components.UI.AudioMixer;

namespace Modules.UI
{
    public class TcsAudioBarViewModel
    {
        private readonly ObservableCollection<string> _itemHandler;
        public ObservableCollection<string> Items
        {
            get
            {
                return _itemHandler;
            }
        }


        ICommand _command;

        Shortcuts m_ShortCuts;

        public bool IsActive { get; set; }

        public TcsAudioBarViewModel(AudioMixer4 AudioMixer)
        {
            m_ShortCuts = Shortcuts.GetShortcuts();
            _itemHandler = new ObservableCollection<string>();
            if(TcsAudioDelegate.TCSptions != null && TcsAudioDelegate.TCSptions.Count!=0)
            {
                foreach(string s in TcsAudioDelegate.TCSptions)
                {
                    _itemHandler.Add(s.ToUpper());
                }
            }
            else
            {
                foreach (string s in AudioMixer.InputNames)
                {
                    _itemHandler.Add(s);
                }
                _itemHandler.Add("AUX 1");
                _itemHandler.Add("PHONES");
                _itemHandler.Add("MASTER");
            }
        }

        public ICommand Command
        {
            get
            {
                // The command is created on first read and reused after that; arguments that are
                // neither int nor string are ignored.
                return _command ?? (_command= new RelayCommand(x =>
                {
                    if (x is int)
                    {
                        int otu = (int)x;
                        TriggerDelFlag(otu);
                    }
                    else if (x is string)
                    {
                        string dxu = (string)x;
                        TriggerDel(dxu);
                    }
                }));
            }
        }

        /// <summary>
        /// The position is sent as a one-bit mask, 2 to the power of Index; for example, Index 3
        /// gives 8.
        /// </summary>
        void TriggerDelFlag(int Index)
        {
            if (IsActive)
                m_ShortCuts.TriggerShortcut("tcs_audio_delegate_flags", (int)Math.Pow(2, Index));
        }
        /// <summary>
        /// The lookup is an exact, case-sensitive match, so when the names were upper-cased a
        /// lower-case argument finds nothing and no trigger is sent.
        /// </summary>
        void TriggerDel(string Del)
        {
            if (!string.IsNullOrEmpty(Del))
            {
                int Index = _itemHandler.IndexOf(Del);
                if (Index != -1)
                    TriggerDelFlag(Index);
            }
        }
    }
}

using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Components.UI.Record;
using Components.UI.Shortcuts;


namespace Modules.UI
{
    public class TcsJoystickDelegateModel
    {
        private readonly ObservableCollection<string> _itemHandler;
        private ICommand _command;
        private Shortcuts m_ShortCuts;
        public TcsJoystickDelegateModel()
        {
            m_ShortCuts = Shortcuts.GetShortcuts();
            _itemHandler = new ObservableCollection<string>() { "Pos/Scale", "Rotation", "Crop", "Reset" };
            
        }
        public bool IsActive { get; set; } = false;
        public ObservableCollection<string> Items
        {
            get { return _itemHandler; }
        }

        public ICommand Command
        {
            get
            {
                return _command ?? (_command = new RelayCommand(
                    param =>
                    {
                        if (param is int)
                        {
                            int paramIndex = (int)param;
                            TriggerDelFlag(paramIndex);
                        }
                        else
                        {
                            string param2 = param as string;
                            if (param2 != null)
                            {
                                TriggerDel(param2);
                            }
                        }
                    }
                ));
            }
        }
        
        private void TriggerDelFlag(int Index)
        {
            if (IsActive)
            {
                if (_itemHandler.IndexOf("Reset") == Index)
                {
                    m_ShortCuts.TriggerShortcut("joystickmode_reset");
                }
                else
                {
                    m_ShortCuts.TriggerShortcut("joystickmode_delegate_flags", (int)(Math.Pow(2, Index)));
                }
            }
        }

        private void TriggerDel(string Del)
        {
            if (!string.IsNullOrEmpty(Del))
            {
                int KeyIndex = _itemHandler.IndexOf(Del);
                if (KeyIndex != -1)
                {
                    TriggerDelFlag(KeyIndex);
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Components.UI.Record;
using Components.UI.Shortcuts;


namespace Modules.UI
{
    public class TcsMAMEBarViewModel
    {
        private readonly ObservableCollection<string> _itemHandler;
        private ICommand _command;
        private static Shortcuts m_ShortCuts;

        //the delegate options, named by mixeffect
        private static List<(string, string)> MaMesToVIOptions = new List<(string, string)>(); 

        static TcsMAMEBarViewModel()
        {
            m_ShortCuts = Shortcuts.GetShortcuts();
            MaMesToVIOptions = new List<(string, string)>() { ("MAIN", "main"), ("M/E 1", "v1"), ("M/E 2", "v2"), ("M/E 3", "v3"), ("M/E 4", "v4") };
        }
            
            
        public TcsMAMEBarViewModel()
        {
            _itemHandler = new ObservableCollection<string>( MaMesToVIOptions.Select(kk => kk.Item1) );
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
                TcsMAMEBarViewModel.m_ShortCuts.TriggerShortcut("tcs_delegate_flags", (int)Math.Pow(2, Index));
                TcsMAMEBarViewModel.SetVirtualInputsDelFlag(Index);
            }
        }


        public static void SetVirtualInputsDelFlag(int Index)
        {
            if(Index < MaMesToVIOptions.Count)
            {
                string ColumnToFind = MaMesToVIOptions.ElementAt(Index).Item2;

                if(VirtualInputsDelegate.VirtualInputsOptions.Count() != 0)
                {
                    var viOptions = VirtualInputsDelegate.VirtualInputsOptions;

                    int ColumtIndexOf = viOptions.ToList().IndexOf(ColumnToFind);

                    if(ColumtIndexOf != -1)
                    {
                        var flag = (long)(Math.Pow(2, ColumtIndexOf));
                        

                        TcsMAMEBarViewModel.m_ShortCuts.TriggerShortcut("virtualinputs_delegate_flags", flag);

                        if (ColumnToFind.Equals("main"))
                        {
                            TcsMAMEBarViewModel.m_ShortCuts.TriggerShortcut("follow_preview", true);
                        }
                    }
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

/*
 * Translates per-strip numeric crosspoint shortcuts into switcher source names and back, depending
 * on the currently selected Gemini bank. The constructor wires each outpoint suffix twice. The
 * strip-prefixed shortcut goes to HandleShortcut, and state changes of the bare suffix go to
 * TranslateStateChange. HandleShortcut looks the pressed position up in OutTable or MixTable for
 * bank 1–3 and re-fires the unprefixed shortcut with the source name. TranslateStateChange does
 * the reverse lookup and sets the prefixed shortcut's state to the list position. Both tables are
 * built once in the constructor from the column list, so positions follow the column order at that
 * moment.
 */
using Components.UI.Services.Interfaces;
using Components.UI.Services.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Modules.UI.Shortcut_Delegates.Gemini
{
    public class GeminiOutCrosspoint : Components.UI.Shortcuts.Delegate
    {
        /// <summary>
        /// Combined with the index, this forms both the delegate name and the prefix removed from
        /// incoming shortcut names.
        /// </summary>
        public const string BaseName = "strip";

        private int _Index;
        public int Index { get => _Index; set => _Index = value; }
        public string Prefix { get { return BaseName + Index.ToString(); } }

        private System.Text.StringBuilder sbGeminiMixOutShortcut = new System.Text.StringBuilder();
        private System.Text.StringBuilder sbMixOutShortcut = new();
        private System.Text.StringBuilder sbMixOutState = new();
        private System.Text.StringBuilder sbMixOutName = new();

        /// <summary>
        /// Field initializers run before this body, so m_shortCuts and m_columnList are already set
        /// when subscriptions and tables are built below.
        /// </summary>
        public GeminiOutCrosspoint(int index, List<string> outpoints ) : base( BaseName + index.ToString(), BaseName + index.ToString() + "_out_crosspoint" )
        {
            this.Index = index;
            
            Init();
            
            outpoints.ForEach(suf=>{

                // For index 2 and suffix x this registers strip2_x, while state changes arrive
                // under the bare x and TranslateStateChange adds the prefix back.
                var sh = this.Prefix + "_" + suf;
                
                m_shortCuts.AttachToShortcut(sh, this.HandleShortcut);
                
                m_shortCuts.AttachToStateChange(suf, this.TranslateStateChange);
            });
            this.PrepareTheTables();

            Switcher.GeminiChanged += Switcher_GeminiChanged;

         
            _controlSurf.ModifierKeyChanged += (o,e)=>{
                    if (Switcher.bLoadedAllSwitcherPreset == false)
                    {
                        return;
                    }
                    var cs = o as ControlSurface;
                    if (cs != null)
                    {
                        if (cs.Shift == true)
                        {
                            _ = cs.Ctrl;
                        }
                    }
                };
        }

        private void Switcher_GeminiChanged(object sender, GeminiEventArgs e)
        {
            // Only Gemini_1 sets the flag; any other value clears it.
            this._geminiConnected = e.GeminiConnected == GeminiEventArgs.Geminis.Gemini_1;
        }

        /// <summary>
        /// Each table is keyed by bank 1–3, and a source's position in its bank's list is the
        /// numeric value carried by the shortcut.
        /// </summary>
        private void PrepareTheTables()
        {
            
            OutTable = new();

            // Positions 0–3 are the MIX labels, so the first input column sits at position 4.
            OutTable.Add(1, new List<string> { "MIX 1", "MIX 2", "MIX 3", "MIX 4" });
            m_columnList.GetColumnByType(ColumnType.Input).Take(16).ToList().ForEach(c => { OutTable[1].Add(c.Id); });

            m_columnList.GetColumnByType(ColumnType.IsoInput).ToList().ForEach(c => { OutTable[1].Add(c.Id); });
            m_columnList.GetColumnByType(ColumnType.PixelInput).ToList().ForEach(c => { OutTable[1].Add(c.Id); });

            OutTable.Add(2, new List<string> { "MIX 1", "MIX 2", "MIX 3", "MIX 4" });
            // Bank 2 holds inputs 17 to 36 after the MIX labels, so position 5 is the 18th input.
            m_columnList.GetColumnByType(ColumnType.Input).Skip(16).Take(20).ToList().ForEach(c => { OutTable[2].Add(c.Id); });


            // Bank 3 has no fixed labels: inputs from the 37th on, then all outputs, then Black
            // last.
            OutTable.Add(3, new List<string>() ); 
            m_columnList.GetColumnByType(ColumnType.Input).Skip(36).ToList().ForEach(c => { OutTable[3].Add(c.Id); });
            m_columnList.GetColumnByType(ColumnType.Output).ToList().ForEach(c => { OutTable[3].Add(c.Id); });
            OutTable[3].Add("Black");


            // Mirrors OutTable, but bank 1 starts with Program, Program (Clean), Preview and
            // color:0. Bank 2 starts with the first four mix-effects columns, and bank 3 has only
            // twelve outputs, followed by the remaining mix-effects.
            MixTable = new();
            MixTable.Add(1, new List<string> { "Program", "Program (Clean)", "Preview", "color:0" });
            m_columnList.GetColumnByType(ColumnType.Input).Take(16).ToList().ForEach(c => { MixTable[1].Add(c.Id); });

            m_columnList.GetColumnByType(ColumnType.IsoInput).ToList().ForEach(c => { MixTable[1].Add(c.Id); });
            m_columnList.GetColumnByType(ColumnType.PixelInput).ToList().ForEach(c => { MixTable[1].Add(c.Id); });



            MixTable.Add(2, new List<string>()); 
            m_columnList.GetColumnByType(ColumnType.MixEffects).Take(4).ToList().ForEach(c => { MixTable[2].Add(c.Id);  });
            m_columnList.GetColumnByType(ColumnType.Input).Skip(16).Take(20).ToList().ForEach(c => { MixTable[2].Add(c.Id); });
           
            MixTable.Add(3, new List<string>()); 
            m_columnList.GetColumnByType(ColumnType.Input).Skip(36).ToList().ForEach(c => { MixTable[3].Add(c.Id); });
            m_columnList.GetColumnByType(ColumnType.Output).Take(12).ToList().ForEach(c => { MixTable[3].Add(c.Id); });

            m_columnList.GetColumnByType(ColumnType.MixEffects).Skip(4).ToList().ForEach(c => { MixTable[3].Add(c.Id); });

        }


        /// <summary>
        /// A single empty entry.
        /// </summary>
        public override string[] Options
        {
            get
            {
                return new string[] { string.Empty };
            }
        }

        public override string[] ClientShortcuts => new string[] { string.Empty };

        static readonly string[] _stripe_mix_out_middle = new string[] {"mix4", "mix3", "mix2", "mix1","out8", "out7", "out6", "out5", "out4", "out3", "out2", "out1" };
        static readonly string[] _stripe_output_crosspoint_suffix = new string[] {"_output_source", "_crosspoint_source" };
      
        protected void HandleShortcut( object sender, ShortcutEventArgs args )
        {
            // Throws if the value is null or not an integer.
            int index = int.Parse(args.Value as string);

            // Without a selected bank in 1–3 the press is dropped.
            int? geminiIndex = Switcher.GeminiBank;
            if (geminiIndex == null )
            {
                return;
            }
            else if (geminiIndex < 1 || geminiIndex >3)
            {
                return;
            }

            string value = string.Empty;
            // Crosspoint-source shortcuts resolve through OutTable, all others through MixTable.
            if (args.ShortcutName.EndsWith("_crosspoint_source"))
            {
                // ElementAt throws when the position is past the end of the bank's list.
                value = this.OutTable[geminiIndex.Value].ElementAt(index);
            }
            else
            {
                value = this.MixTable[geminiIndex.Value].ElementAt(index);
            }

            var newArgs = args.Clone();
            // Replace removes every occurrence of the prefix, turning strip2_x_crosspoint_source
            // into x_crosspoint_source.
            var newShortCut = args.ShortcutName.Replace(Prefix + "_", string.Empty);
            newArgs.ShortcutName= newShortCut;
            newArgs.CreatedByDelegate = true;
            newArgs.Value = value;
            // The copy carries the resolved source name, while the original is flagged as
            // delegated.
            args.Delegated = true;

            m_shortCuts.TriggerShortcut(newArgs.ShortcutName, newArgs, ShortcutProcessing.GeminiShortcutHandler, args.IsLogged);
        }

        /// <summary>
        /// Maps table labels to shorter text, e.g. Program (Clean) to Prg Clean.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> dictMixOutSpecial = new() { { "Program", "Prg"} , { "Program (Clean)", "Prg Clean" }, { "Preview",  "Prv"}, { "color:0",  "FX"}, { "MIX 1", "MIX 1"}, { "MIX 2", "MIX 2" }, { "MIX 3", "MIX 3" },{ "MIX 4", "MIX 4" }} ;

        protected void TranslateStateChange(object sender, FeedbackEventArgs args)
        {
            if (!(args.Value is string))
                return;

            int? geminiIndex = Switcher.GeminiBank;
            
            // A null bank passes this test, because lifted comparisons with null are false, and
            // then falls through to the search over all banks.
            if (geminiIndex < 1 || geminiIndex > 3)
            {
                return;
            }
            int index = -1;
            var value = (string)args.Value;
            if (geminiIndex != null)
            {
                if (args.ShortcutName.EndsWith("_crosspoint_source"))
                {
                    index = this.OutTable[geminiIndex.Value].IndexOf(value);
                }
                else
                {
                    index = this.MixTable[geminiIndex.Value].IndexOf(value);
                }
            }
            else
            {
                // Banks are tried in order 1, 2, 3 and the first hit wins. MIX 1 appears in both
                // bank 1 and bank 2, so it resolves to bank 1's position, 0.
                foreach(var idx in Enumerable.Range(1, 3))
                {
                    if (args.ShortcutName.EndsWith("_crosspoint_source"))
                    {
                        index = this.OutTable[idx].IndexOf(value);
                    }
                    else
                    {
                        index = this.MixTable[idx].IndexOf(value);
                    }

                    if (index != -1)
                    {
                        break;
                    }
                }
            }
            
            // Names absent from every table leave the strip state unchanged.
            if (index == -1)
            {
                return;
            }
            
            // Restores the strip prefix so the state lands on the shortcut this strip registered.
            var sh = Prefix + "_" + args.ShortcutName;
            m_shortCuts.SetState(sh, index);
        }
       
        /// <summary>
        /// Maps keys 1–4 to lists of control-surface names.
        /// </summary>
        private static Dictionary<int, List<string>> dictStripesMapped2GeminiCSes = new Dictionary<int, List<string>>() { { 1, new List<string>() { "CS-gemini", "CS-gemini_26", "CS-gemini_Jr" } }, { 2, new List<string>() { "CS-gemini", "CS-gemini_26", "CS-gemini_Jr" } }, { 3, new List<string>() { "CS-gemini_23" } }, { 4, new List<string>() { "CS-gemini_23" } } };
        /// <summary>
        /// Filled by PrepareTheTables; keys 1–3 only, so lookups depend on the bank range checks
        /// above.
        /// </summary>
        private Dictionary<int, List<string>> OutTable = new();
        private Dictionary<int, List<string>> MixTable = new();

        /// <summary>
        /// Shared instances taken when the object is created.
        /// </summary>
        private ControlSurface _controlSurf = Components.UI.Controls.Utilities.LazySingleton<ControlSurface>.Instance;
        private Shortcuts m_shortCuts = Shortcuts.GetShortcuts();
        private ColumnList m_columnList = ColumnList.GetColumnList();
        private bool _geminiConnected;
    }
}

/*
 * Tracks which downstream keyer is delegated to the control surface by decoding
 * tcs_dsk_src_delegate_flags feedback into two booleans. The handler is attached before Init, and
 * no client shortcuts are relayed. The option order none, dsk1, dsk2 fixes each option's bit
 * position.
 */
using Components.UI.AudioMixer;
using Components.UI.Shortcuts;
using Framework.Licensing;
using Modules.UI.Shortcut_Delegates.VUMetersToSurface;
using System;
using System.Collections.Generic;
using System.Linq;
using Delegate = Components.UI.Shortcuts.Delegate;

namespace Modules.UI
{
    public class TcsDskSrcDelegate : Delegate
    {
        #region Definitions

        private static readonly string Prefix = "tcs";

        private static readonly string delegateName = "tcs_dsk_src_delegate";

        /// <summary>
        /// Order matters: index n corresponds to flag value 2 to the power n.
        /// </summary>
        private static readonly string[] TCSptions = { "none", "dsk1", "dsk2" };

        private static readonly string[] Suffixes = { "_dsk_src_delegate_flags", "_dsk_src_delegate" };
        #endregion

        #region Properties

        /// <summary>
        /// Property that controls whether DSK1 is delegated for the TCS
        /// </summary>
        public bool IsDsk1Selected { get; set; }

        /// <summary>
        /// Property that controls whether DSK2 is delegated for the TCS
        /// </summary>
        public bool IsDsk2Selected { get; set; }

        #endregion

        public TcsDskSrcDelegate()
            : base(Prefix, delegateName)
        {
            ms_shortcuts.AttachToStateChange("tcs_dsk_src_delegate_flags", OnStateTcsTransDelegateChanged);
            Init();
        }

        public override string[] Options { get { return TCSptions; } }

        public override string[] ClientShortcuts
        {
            get
            {
                List<string> shortcuts = new List<string>();
                // Always empty, because this delegate only listens for state changes.
                return shortcuts.ToArray();
            }
        }

        private void OnStateTcsTransDelegateChanged(object sender, FeedbackEventArgs e)
        {
            int index = -1;
            if (e.Value is long)
            {
                var x = (long)e.Value;

                // ln(x)/ln(2) is log2, so truncation maps 1, 2 and 4 to indices 0, 1 and 2.
                index = (int)(Math.Log(x) / Math.Log(2));
            }
            else if (e.Value is int)
            {
                var x = (int)e.Value;
                index = (int)(Math.Log(x) / Math.Log(2));
            }

            // Out-of-range indices and non-integer values leave both properties as they were;
            // index 0 ("none") clears both.
            if (index != -1 && index >= 0 && index < TCSptions.Count())
            {
                string ddrName = TCSptions[index];
                if (ddrName.Equals("dsk1"))
                {
                    IsDsk1Selected = true;
                    IsDsk2Selected = false;
                }
                else if (ddrName.Equals("dsk2"))
                {
                    IsDsk1Selected = false;
                    IsDsk2Selected = true;
                }
                else
                {
                    IsDsk1Selected = false;
                    IsDsk2Selected = false;
                }
            }
        }
    }
}

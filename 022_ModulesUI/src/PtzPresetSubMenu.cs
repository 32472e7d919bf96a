/*
 * Offers 100 preset buttons that store or recall camera presets through shortcuts. The
 * ptzs_delegate_flags state is cached as a bit mask, and delegatedPtzs turns its low eight bits
 * into camera numbers; the first of these fills the {del} placeholder in every label. The
 * cs_alt_changed shortcut switches between storing and recalling, and a press sends the option
 * index to the matching preset shortcut.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using static Modules.UI.SurfaceMenu;
using Components.UI.Shortcuts;

namespace Modules.UI
{
    //Subclass this for a platform - configurable list of preset menu option 
    public class PtzPresetSubMenu : SubMenu
    {
        private const Int32 NumPresets = 100;

        protected int ptzsDelegateFlags;

        /// <summary>
        /// Starts in Recall until the Alt shortcut reports otherwise.
        /// </summary>
        protected PresetMode _presetMode = PresetMode.Recall;

        public enum PresetMode
        {
            Store,
            Recall
        }

        public PtzPresetSubMenu(int selectedIndexFlags, ButtonType buttonType, params object[] options)
            : base(selectedIndexFlags, buttonType, options)
        {

            for (int ii = 0; ii < NumPresets; ++ii)
            {
                // Labels are 1-based while ids are 0-based: option 0 reads "{del} P1" and sends
                // preset index 0.
                Options.Add(new Option(ii, "{del} P" + (ii + 1).ToString()));
            }

            Shortcuts.GetShortcuts().AttachToStateChange("ptzs_delegate_flags", new EventHandler<FeedbackEventArgs>((sender, args) =>
                {
                    // Only Int64 values are taken; a value of any other type leaves the cached
                    // flags as they were.
                    if (args.Value is Int64)
                    {
                        if (ptzsDelegateFlags != Convert.ToInt32(args.Value))
                        {
                            ptzsDelegateFlags = Convert.ToInt32(args.Value);
                        }
                    }
                }));


            // Alt key switches between storing and recalling camera presets on the panel. This subscriber gets triggered when the Alt key gets pressed.
            Shortcuts.GetShortcuts().AttachToShortcut("cs_alt_changed", new EventHandler<ShortcutEventArgs>((sender, args) =>
            {
                // Only a string equal to "true", ignoring case, selects Store; anything else,
                // including null or a non-string, goes back to Recall.
                if (string.Equals(args.Value as string, "true", StringComparison.OrdinalIgnoreCase))
                {
                    _presetMode = PresetMode.Store;
                }
                else
                {
                    _presetMode = PresetMode.Recall;
                }
            }));
        }

        public override Dictionary<string, string> GetReplacementTable()
        {           
            string delegateString = "";
            if (this.delegatedPtzs.Count() > 0)
            {
                // With flags 6 (bits 1 and 2), the first delegated camera is 1, shown as IN 2. No
                // delegated camera gives an empty replacement.
                delegateString = "IN " + (this.delegatedPtzs.First() + 1).ToString();
            }

            Dictionary<string, string> replacements = new Dictionary<string, string>()
                {
                    { "{del}", delegateString }
                };

            return replacements;
        }

        public override bool HandleOptionPressed(int selectedOption)
        {
            if (selectedOption >= 0)
            {
                // Presses send nothing for negative indexes and always return false.
                Shortcuts.GetShortcuts().TriggerShortcut(this._presetMode == PresetMode.Recall? "ptzs_select_preset": "ptzs_save_preset", selectedOption);
            }
            return false;
        }

        public IEnumerable<int> delegatedPtzs
        {
            get
            {
                int cameraNum = 0;
                while (cameraNum < 8)
                {
                    // Tests bits 0 to 7 and yields camera numbers in ascending order; higher bits
                    // are ignored.
                    int flag = (int)Math.Pow(2, cameraNum);
                    if ((this.ptzsDelegateFlags & flag) == flag)
                    {
                        yield return cameraNum;
                    }
                    ++cameraNum;
                }
            }
        }
    }
}

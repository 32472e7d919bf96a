/*
 * Declares the display contract for a surface, with block counts and stripe type held as settable
 * state, and calls that clear, lay out and refresh button and macro-name rows.
 */
namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public interface IDisplayManager
    {
        int TotalColumnBlocks { get; set; }
        int TotalWordBlocks { get; set; }
        FlexPro.StripeRow.StripeRowType StripeType { get; set; }

        /// <summary>
        /// Because ids is params, callers may pass any number of ids, and passing none arrives as
        /// an empty array.
        /// </summary>
        void Init(params int[] ids);
        void ClearOutLCDs();
        void ModeCheck();
        void SetPrgPrvDskKeyButtonLayout(IFlexCS iflexcs);
        void UpdateUtilityRowAndSwitcherRows();
        void UpdateSwitcherButtons(bool SendToFlexRightAway = false);
        void UpdateUtilityRowButtons(bool SendToFlexRightAway = false);
        void ShowMacroNames(bool ProcessOutgoingMessage = false);
        void ShowMappableUtilDelegatesMacroNames(bool ProcessOutgoingMessage = false);
    }
}

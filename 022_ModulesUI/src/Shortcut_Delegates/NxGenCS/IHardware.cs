/*
 * Describes one surface control by its stripe row, index, name, owner and hardware mode.
 */
namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public interface IHardware<T> where T : struct
    {
        FlexPro.StripeRow.StripeRowType StripeRow { get; set; }
        int Index { get; set; }
        string Name { get; set; }
        IFlexCS Owner { get; set; }

        NxGenCS.HWType HWMode { get; set; }

        /// <summary>
        /// The struct constraint rules out nullable types, so this always returns a non-null value.
        /// </summary>
        T GetShortCutValue();
    }
}

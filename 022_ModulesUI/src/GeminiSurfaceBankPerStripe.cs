/*
 * Gives a stripe its active bank: the shared static GlobalBank while IsGlobalBank is set,
 * otherwise its own StripeBank, which starts as a copy of GlobalBank.
 */
namespace Modules.UI
{
    public class GeminiSurfaceBankPerStripe
    {
        public bool IsGlobalBank = true;
        public static int GlobalBank = 1;
        public int Bank
        {
            get
            {
                return IsGlobalBank ? GlobalBank : StripeBank;
            }
        }
        public int StripeBank;
        public GeminiSurfaceBankPerStripe()
        {
            IsGlobalBank = true;
            StripeBank = GlobalBank;
        }
    }
}

/*
 * Key for the surface lookup tables, naming a product, surface, row type and bank number; two keys
 * are equal when only the letter case of their strings differs.
 */
using System;

namespace Modules.UI
{
    public struct SurfaceBank
    {
        public readonly string Product;
        public readonly string Surface;
        public readonly string RowType;
        public readonly int Bank;
        public SurfaceBank(string product, string surface, string rowType, int bank)
        {
            Product = product;
            Surface = surface;
            RowType = rowType;
            Bank = bank;
        }

        public static bool operator ==(SurfaceBank b1, SurfaceBank b2)
        {
            // Strings compare ordinally ignoring case and Bank compares exactly, so
            // ("P","CS850","row",1) equals ("p","cs850","ROW",1); a null string equals only null.
            return  b1.Bank == b2.Bank &&
                    string.Equals(b1.Product, b2.Product, StringComparison.OrdinalIgnoreCase) && 
                    string.Equals(b1.Surface, b2.Surface, StringComparison.OrdinalIgnoreCase) && 
                    string.Equals(b1.RowType, b2.RowType, StringComparison.OrdinalIgnoreCase);
        }

        public static bool operator !=(SurfaceBank b1, SurfaceBank b2)
        {
            return  b1.Bank != b2.Bank ||
                    !string.Equals(b1.Product, b2.Product, StringComparison.OrdinalIgnoreCase) ||                    
                    !string.Equals(b1.Surface, b2.Surface, StringComparison.OrdinalIgnoreCase) ||
                    !string.Equals(b1.RowType, b2.RowType, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return obj is SurfaceBank && this == (SurfaceBank)obj;
        }
        public override int GetHashCode()
        {
            int h = 13;
            // Lowercasing lets case variants such as "CS850" and "cs850" hash alike, in line with
            // the case-insensitive equality. Any key with a null string hashes to the fixed 13, so
            // all such keys share one hash.
            if (Product != null && Surface != null && RowType != null)
            {

                h = h * 7 + Product.ToLower().GetHashCode();
                h = h * 7 + Surface.ToLower().GetHashCode();
                h = h * 7 + RowType.ToLower().GetHashCode();
                h = h * 7 + Bank.GetHashCode();
            }

            return h;
        }
    }
}

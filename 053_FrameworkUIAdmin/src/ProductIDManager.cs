/*
 * Works out which product is installed by reading values under one local-machine registry key.
 * GetProductName reads the product string and adds "_sw" when the install is flagged
 * software-only. GetProductType matches that name case-insensitively against a fixed list. For two
 * names it asks GetProductVariant, which builds a lookup key from another registry value. Any
 * registry failure or unknown name gives ProductType.UNKNOWN.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using FrameWork.Versions.Base.CLR;

public class ProductIDManager
{
    /// <summary>
    /// Returns the product name, an empty string when the key is missing, or null when the key
    /// exists but has no string "product" value.
    /// </summary>
    public static string GetProductName()
    {
        var productName = string.Empty;

        try
        {
            RegistryKey versionParent = Registry.LocalMachine.OpenSubKey(@"Software\ZennoNia\Version\");
            if (versionParent != null)
            {
                productName = versionParent.GetValue("product") as string;
                // Only a DWORD value reads back as an int. A missing value or one of another type
                // gives null, and no suffix is added.
                var is_software_only = versionParent?.GetValue("is_software_only") as int?;
                // Example: product "TCMINIS" with flag 1 becomes "TCMINIS_sw", which
                // GetProductType matches as "TCMINIS_SW". A name that already ends in "_sw" in any
                // case is not suffixed again.
                if (is_software_only.HasValue && is_software_only > 0 && !productName.ToLowerInvariant().EndsWith("_sw"))
                {
                    productName += "_sw";
                }
            }
        }
        catch
        {
            return productName;
        }

        return productName;
    }

    /// <summary>
    /// Returns the entry whose key matches the rebuilt sub_header; no match or any failure gives
    /// UNKNOWN.
    /// </summary>
    static ProductType GetProductVariant()
    {
        ProductType variant = ProductType.UNKNOWN;
        Dictionary<string, ProductType> noteProductStrings = new Dictionary<string, ProductType>
        {
            ["MgQ2FybGpiZqdXUgRX"] = ProductType.TC_DESIGNEDBY_CARLJABBE,
            ["FjIENhcmxq5tcmR2IE"] = ProductType.TC_DESIGNEDBY_NTEMBELAY,
            ["NhcmxqYmNuMiIEVyaW"] = ProductType.TC_DESIGNEDBY_ERIKBUCHERT
        };

        try
        {
            RegistryKey notesKey = Registry.LocalMachine.OpenSubKey(@"Software\ZennoNia\Version\");
            if (notesKey != null)
            {
                string subHeader = notesKey.GetValue("sub_header") as string;
                var subHeaderLength = subHeader?.Length;
                // Requiring more than 30 characters keeps both Substring calls in range, since the
                // first needs at least 24. A missing value has a null length and fails this test.
                if (subHeaderLength > 30)
                {
                    // The lookup key is 18 characters: ten characters from position 14, then eight
                    // from position 2.
                    subHeader = subHeader.Substring(14, 10) + subHeader.Substring(2, 8);
                    if (noteProductStrings.ContainsKey(subHeader))
                    {
                        variant = noteProductStrings[subHeader];
                    }
                }
            }
        }
        catch
        {
            return ProductType.UNKNOWN;
        }

        return variant;
    }

    static bool OrdinalIgnoreCaseCompare(string a, string b)
    {
        return String.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Checks run in order, and the first case-insensitive match wins. A null or empty name matches
    /// nothing and gives UNKNOWN.
    /// </summary>
    public static ProductType GetProductType()
    {
        var value = ProductIDManager.GetProductName();

        if (OrdinalIgnoreCaseCompare(value, "3P1"))
            return ProductType.REPLAY_3P1;
        else if (OrdinalIgnoreCaseCompare(value, "3P2"))
            return ProductType.REPLAY_3P2;
        else if (OrdinalIgnoreCaseCompare(value, "3P2_SW"))
            return ProductType.REPLAY_3P2_SW;
        else if (OrdinalIgnoreCaseCompare(value, "3P2PRO"))
            return ProductType.REPLAY_3P2_PRO;
        else if (OrdinalIgnoreCaseCompare(value, "TC1"))
            return ProductType.TC1;
        else if (OrdinalIgnoreCaseCompare(value, "TC1PRO"))
            return ProductType.TC1PRO;
        else if (OrdinalIgnoreCaseCompare(value, "TC2ELITE"))
            return ProductType.TC2ELITE;
        else if (OrdinalIgnoreCaseCompare(value, "TCVIZION"))
            return ProductType.TC_VIZION;
        else if (OrdinalIgnoreCaseCompare(value, "TCMINIX"))
            return ProductType.TC_MINIX;
        else if (OrdinalIgnoreCaseCompare(value, "TCMINIGO"))
            return ProductType.TC_MINIGO;
        else if (OrdinalIgnoreCaseCompare(value, "TC410PLUS"))
            return ProductType.TC_PLUS_SERIES;
        else if (OrdinalIgnoreCaseCompare(value, "TCMINI4K"))
            return ProductType.TC_MINI_4K;
        else if (OrdinalIgnoreCaseCompare(value, "TCMINIS_SW"))
            return ProductType.TC_MINI_S;
        else if (OrdinalIgnoreCaseCompare(value, "TCMINIS_SUB_SW"))
            return ProductType.TC_MINI_S_OS;
        else if (OrdinalIgnoreCaseCompare(value, "TCNOW") || OrdinalIgnoreCaseCompare(value, "TCNOW_SW"))
            return ProductIDManager.GetProductVariant();
        else if (OrdinalIgnoreCaseCompare(value, "VMC1"))
            return ProductType.VMC1;
        else if (OrdinalIgnoreCaseCompare(value, "Vectar"))
            return ProductType.VECTAR;
        else if (OrdinalIgnoreCaseCompare(value, "Vectar_SW"))
            return ProductType.VECTAR_SW;
        else if (OrdinalIgnoreCaseCompare(value, "vPCR_SW"))
            return ProductType.VPCR_SW;
        else if (OrdinalIgnoreCaseCompare(value, "Verdi"))
            return ProductType.VERDI;

        return ProductType.UNKNOWN;
    }
}

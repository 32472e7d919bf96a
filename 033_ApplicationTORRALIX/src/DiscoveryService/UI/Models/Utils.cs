/*
 * Rebuilds an identifier string at run time from four character arrays, each stored XORed with a
 * fixed key character. X applies the key when the arrays are built during type initialisation.
 * Because XORing twice with the same key restores a character, XORing again recovers the text, and
 * GetId joins the four pieces in order.
 */
using System.Text;

namespace Application.TORRALIX.DiscoveryService.UI.Models;

public class Utils
{
    /// <summary>
    /// Both X and the reversing loop must use this same key, or GetId returns different text.
    /// </summary>
    private const char _key = '5';

    private static readonly char[] _part1Id = [X('A'), X('P'), X('P'), X('_'), X('I'), X('D'), X('_'), X('P'), X('T'), X('_'), X('1')];

    private static readonly char[] _part2Id = [X('A'), X('P'), X('P'), X('_'), X('I'), X('D'), X('_'), X('P'), X('T'), X('_'), X('2')];

    private static readonly char[] _part3Id = [X('A'), X('P'), X('P'), X('_'), X('I'), X('D'), X('_'), X('P'), X('T'), X('_'), X('3')];

    private static readonly char[] _part4Id = [X('A'), X('P'), X('P'), X('_'), X('I'), X('D'), X('_'), X('P'), X('T'), X('_'), X('4')];

    public static string GetId()
    {
        var result = new StringBuilder();

        result.Append(DeObfuscate(_part1Id));
        result.Append(DeObfuscate(_part2Id));
        result.Append(DeObfuscate(_part3Id));
        result.Append(DeObfuscate(_part4Id));

        return result.ToString();
    }

    public static string DeObfuscate(char[] text)
    {
        var result = new StringBuilder();

        foreach (var item in text)
        {
            // Each character is XORed with _key, which undoes X. An empty array gives an empty
            // string.
            result.Append((char)(item ^ _key));
        }

        return result.ToString();
    }

    public static char X(char c)
    {
        return (char)(c ^ _key);
    }
}

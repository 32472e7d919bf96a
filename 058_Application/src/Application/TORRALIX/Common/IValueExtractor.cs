/*
 * For each key, returns a string-to-string function that extracts that key's value.
 */
using Application.TORRALIX.Common.ValueConverters;
using System;

namespace Application.TORRALIX.Common
{
    /// <summary>
    /// value extraction contract
    /// </summary>
    public interface IValueExtractor
    {
        Func<string, string> ExtractionFunction(string key);
    }
}

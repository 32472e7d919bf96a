/*
 * Contract that returns, for a given key, a function mapping one string to another.
 */
using System;

namespace Application.TORRALIX.Common;

public interface IValueExtractor
{
    Func<string, string> ExtractionFunction(string key);
}

using System.Collections.Generic;

namespace Utilities.WebDriver
{
    /// <summary>
    ///     List of Element search types
    /// </summary>
    public enum ElementType
    {
        /// <summary>
        ///     Search for Element based on its Class Name.
        /// </summary>
        ClassName,
        /// <summary>
        ///     Search for Element based on its CSS selector.
        /// </summary>
        CssSelector,
        /// <summary>
        ///     Search for Element based on its Html element id.
        /// </summary>
        Id,
        /// <summary>
        ///     Search for Element based on its LINK text.
        /// </summary>
        LinkText,
        /// <summary>
        ///     Search for Element based on its Html name.
        /// </summary>
        Name,
        /// <summary>
        ///     Search for Element based on its partial LINK text.
        /// </summary>
        PartialLinkText,
        /// <summary>
        ///     Search for Element based on its Html tag name.
        /// </summary>
        TagName,
        /// <summary>
        ///     Search for Element based on its XPath.
        /// </summary>
        XPath
    }
}

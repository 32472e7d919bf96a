/*
 * Defines element kinds, such as folders and macros with their session variants, and the sources a
 * gesture can come from.
 */
using System.IO.Packaging;

namespace Components.UI.Macros
{
    public enum ElementType
    {
        SystemFolder,
        SessionFolder,
        Folder,
        Macro,
        SessionMacro,
        None
    }
    public enum GestureType
    {
        Surface,
        Keyboard,
        External,
        None
    }
}

/*
 * Lists four compile states: waiting, compiling, finished without error, or failed.
 */
using Framework.UI;
using System.Windows;
using System.Windows.Controls;
using Video_Effect_Editor;

namespace Video_Effect_Editor
{
    internal enum CompileStatus
    {
        Waiting, Compiling, Complete, Error
    }
}

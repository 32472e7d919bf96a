using System;
using System.Windows.Input;
using Components.UI.Shortcuts;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// A command that a view's button binds to: executing it triggers the named shortcut on the
    /// shortcut bus (with the command parameter as its value), so the button acts as the keyboard,
    /// the control surface and the macros do.
    /// </summary>
    public class ExecuteShortcutCommand : ICommand
    {
        public ExecuteShortcutCommand(string shortcutName)
        {
            ShortcutName = shortcutName;
        }

        public string ShortcutName { get; private set; }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return !string.IsNullOrEmpty(ShortcutName);
        }

        public void Execute(object parameter)
        {
            if (parameter == null)
                Shortcuts.GetShortcuts().TriggerShortcut(ShortcutName);
            else
                Shortcuts.GetShortcuts().TriggerShortcut(ShortcutName, new ShortcutEventArgs { Value = parameter });
        }
    }
}

namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>
    /// State passed to command handlers; Handled is the only member callers can set.
    /// </summary>
    public interface ICommandState
    {
        string CommandName { get; }

        string SenderName { get; }

        object Key { get; }

        /// <summary>
        /// Объект обработан командой
        /// </summary>
        bool Handled { get; set; }

        /// <summary>
        /// Объект стора создан через делегирование в дочернем объекте или напрямую через IShortcutsProvider
        /// </summary>
        bool CreatedByDelegate { get; }

        /// <summary>
        /// Объект делегирует другому объекту ViewsSetText[i]
        /// </summary>
        bool Delegated { get; }
        object Value { get; }
    }
}

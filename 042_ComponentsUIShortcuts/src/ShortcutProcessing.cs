namespace Components.UI.Shortcuts
{
    /// <summary>
    /// Where a triggered shortcut runs. Immediate runs it on the UI thread before the trigger
    /// returns; Threaded queues it for the shortcut thread; ThreadedAndInvoke queues it, then runs
    /// it on the UI thread. NotSpecified takes the shortcut's own setting, else the file's default.
    /// Sync is another name for Immediate.
    /// </summary>
    public enum ShortcutProcessing
    {
        NotSpecified,
        Immediate,
        Threaded,
        ThreadedAndInvoke,
        Sync = Immediate,
        // Other names the parts give these: Auto and AllowProcessing leave it to the shortcut,
        // ProcessWithMacro too (the trigger is logged for the macro recorder), Background queues it.
        Auto = NotSpecified,
        AllowProcessing = NotSpecified,
        ProcessWithMacro = NotSpecified,
        Background = Threaded,
        // The other names the callers give the same modes: on the UI thread, waited for;
        // queued for the one shortcut thread without waiting; and the shortcut's own setting
        // (passed through; a forwarded call that must not be delegated again is marked by its
        // ShortcutEventArgs.CreatedByDelegate).
        RUN_IN_UI_THREAD = Immediate,
        NonBlocking = Threaded,
        SingleThread = Threaded,
        SingleThreaded = Threaded,
        passthru = NotSpecified,
        ExcludeDelegates = NotSpecified,
        // 022's names: run on the UI thread and waited for (Synchronous), queued for the
        // shortcut thread (Asynchronous, Sequential, AsyncUsingCommand); the routing and origin
        // names of its delegates and surfaces leave the running to the shortcut's own setting.
        Synchronous = Immediate,
        Asynchronous = Threaded,
        Sequential = Threaded,
        AsyncUsingCommand = Threaded,
        None = NotSpecified,
        Router = NotSpecified,
        All = NotSpecified,
        Handle = NotSpecified,
        Input = NotSpecified,
        Local = NotSpecified,
        Request = NotSpecified,
        Special = NotSpecified,
        OnlyListeners = NotSpecified,
        ProcessOriginal = NotSpecified,
        AfterRevisit = NotSpecified,
        CreatedByLogic = NotSpecified,
        GeminiShortcutHandler = NotSpecified,
        ePrimary = NotSpecified
    }
}

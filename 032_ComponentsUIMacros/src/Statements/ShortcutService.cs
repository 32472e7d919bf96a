using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Components.UI.Shortcuts;

namespace Components.UI.Macros.Statements
{
    /// <summary>
    /// The commands and queries that parts offer to scripted (C#) macros: each is registered under
    /// its name, with a description and the signature the macro editor shows; a macro runs a
    /// command or reads a query by name.
    /// </summary>
    public sealed class ShortcutService
    {
        private static readonly ShortcutService ms_instance = new ShortcutService();
        private readonly Dictionary<string, Command> _commands = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Query> _queries = new Dictionary<string, Query>(StringComparer.OrdinalIgnoreCase);

        public static ShortcutService Instance
        {
            get { return ms_instance; }
        }

        /// <summary>
        /// A command registered again under the same name replaces the earlier one.
        /// </summary>
        public void RegisterCommand(Command command)
        {
            lock (_commands)
                _commands[command.Name] = command;
        }

        public void RegisterQuery(Query query)
        {
            lock (_queries)
                _queries[query.Name] = query;
        }

        public IEnumerable<Command> Commands
        {
            get { lock (_commands) return _commands.Values.ToArray(); }
        }

        /// <summary>
        /// Runs the command with the data; false when no command has the name.
        /// </summary>
        public bool Execute(string name, ShortcutEventArgs data)
        {
            Command command;
            lock (_commands)
                if (!_commands.TryGetValue(name, out command)) return false;
            command.Execute(data);
            return true;
        }

        /// <summary>
        /// The query's current value; null when no query has the name.
        /// </summary>
        public object Ask(string name)
        {
            Query query;
            lock (_queries)
                if (!_queries.TryGetValue(name, out query)) return null;
            return query.Ask();
        }
    }

    /// <summary>
    /// A command of a part (its owner): run with the command itself and the macro's arguments.
    /// </summary>
    public sealed class Command
    {
        private readonly Action<Command, ShortcutEventArgs> _run;

        public Command(object owner, string name, string description, Action<ShortcutEventArgs> run, string signature, ShortcutSequence shortcut = null)
            : this(owner, name, description, (command, args) => run(args), signature, shortcut)
        {
        }

        public Command(object owner, string name, string description, Action<Command, ShortcutEventArgs> run, string signature, ShortcutSequence shortcut = null)
        {
            Owner = owner;
            Name = name;
            Description = description;
            _run = run;
            Signature = signature;
            Shortcut = shortcut;
        }

        public object Owner { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public string Signature { get; private set; }

        /// <summary>
        /// The keys that also run the command, if any.
        /// </summary>
        public ShortcutSequence Shortcut { get; private set; }

        public void Execute(ShortcutEventArgs data)
        {
            _run?.Invoke(this, data);
        }
    }

    /// <summary>
    /// A value a part offers to macros.
    /// </summary>
    public sealed class Query
    {
        private readonly Func<object> _ask;

        public Query(string name, string description, Func<object> ask, string signature)
        {
            Name = name;
            Description = description;
            _ask = ask;
            Signature = signature;
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public string Signature { get; private set; }

        public object Ask()
        {
            return _ask?.Invoke();
        }
    }

    /// <summary>
    /// Key gestures pressed one after the other.
    /// </summary>
    public sealed class ShortcutSequence
    {
        public ShortcutSequence(params ShortcutGesture[] gestures)
        {
            Gestures = gestures ?? new ShortcutGesture[0];
        }

        public IReadOnlyList<ShortcutGesture> Gestures { get; private set; }
    }

    public sealed class ShortcutGesture
    {
        public ShortcutGesture(KeyGesture gesture)
        {
            Gesture = gesture;
        }

        public KeyGesture Gesture { get; private set; }
    }
}

using System;
using System.Reactive.Subjects;
using Microsoft.Extensions.Logging;

namespace Application.TORRALIX.Bridge.Common.Data;

/// <summary>
/// Where the integrated bridge's log entries go (the hosted apps add <see cref="LogSinkProvider"/>
/// to their logging and register <see cref="_Instance"/> as a service): each entry is published as
/// one line "level category: message" to the subscribers of <see cref="Entries"/>.
/// </summary>
public sealed class LogSink
{
    private readonly Subject<string> m_entries = new();

    public static LogSink _Instance { get; } = new();

    public IObservable<string> Entries => m_entries;

    public void Write(LogLevel level, string category, string message)
    {
        m_entries.OnNext($"{level} {category}: {message}");
    }
}

/// <summary>
/// A logger provider whose loggers write to <see cref="LogSink._Instance"/>.
/// </summary>
public sealed class LogSinkProvider : ILoggerProvider
{
    public ILogger CreateLogger(string categoryName)
    {
        return new SinkLogger(categoryName);
    }

    public void Dispose()
    {
    }

    private sealed class SinkLogger(string category) : ILogger
    {
        public IDisposable BeginScope<TState>(TState state) where TState : notnull => null;

        public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (!IsEnabled(logLevel))
            {
                return;
            }
            var message = formatter(state, exception);
            if (exception != null)
            {
                message += Environment.NewLine + exception;
            }
            LogSink._Instance.Write(logLevel, category, message);
        }
    }
}

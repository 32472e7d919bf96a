using System;
using System.Linq;
using System.Reflection;
using Application.TORRALIX.Common.Attributes;
using ReactiveUI;

namespace Application.TORRALIX.Common;

/// <summary>
/// Base of the view models. It creates every ReactiveCommand property that is still unset when it
/// is constructed: from the method that [Handler] names, or else, for a command whose input and
/// output types are the same, one that passes its input on, so that subscribers receive every
/// execution. A derived constructor may replace a command with its own.
/// </summary>
public abstract class BaseViewModel : ReactiveObjectBase
{
    /// <summary>
    /// Executed with an error text; the window that shows the view model subscribes and shows it.
    /// </summary>
    public ReactiveCommand<string, string> ErrorCommand { get; set; }

    protected BaseViewModel()
    {
        foreach (var property in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            var type = property.PropertyType;
            if (!type.IsGenericType || type.GetGenericTypeDefinition() != typeof(ReactiveCommand<,>) ||
                property.GetSetMethod(true) == null || property.GetIndexParameters().Length != 0 || property.GetValue(this) != null)
            {
                continue;
            }

            var arguments = type.GetGenericArguments();
            var handler = property.GetCustomAttribute<HandlerAttribute>();
            object command = null;
            if (handler != null)
            {
                var method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == handler.MethodName && m.ReturnType == arguments[1] &&
                                         m.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[] { arguments[0] }));
                if (method == null)
                {
                    throw new MissingMethodException(GetType().FullName, handler.MethodName);
                }
                var execute = method.CreateDelegate(typeof(Func<,>).MakeGenericType(arguments), this);
                command = typeof(BaseViewModel).GetMethod(nameof(FromHandler), BindingFlags.Static | BindingFlags.NonPublic)
                    .MakeGenericMethod(arguments).Invoke(null, new object[] { execute });
            }
            else if (arguments[0] == arguments[1])
            {
                command = typeof(BaseViewModel).GetMethod(nameof(PassOn), BindingFlags.Static | BindingFlags.NonPublic)
                    .MakeGenericMethod(arguments[0]).Invoke(null, null);
            }

            if (command != null)
            {
                property.SetValue(this, command);
                ((IDisposable)command).AddToDisposables(this);
            }
        }
    }

    private static ReactiveCommand<TParam, TResult> FromHandler<TParam, TResult>(Func<TParam, TResult> execute)
    {
        return ReactiveCommand.Create(execute);
    }

    private static ReactiveCommand<T, T> PassOn<T>()
    {
        return ReactiveCommand.Create<T, T>(value => value);
    }
}

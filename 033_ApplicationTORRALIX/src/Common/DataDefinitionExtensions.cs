using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reflection;

namespace Application.TORRALIX.Common;

/// <summary>
/// Copies and binds the values that two objects share through a data definition: the properties
/// of every interface derived from IDataDefinition that both implement (a settings model and the
/// view model that edits it).
/// </summary>
public static class DataDefinitionExtensions
{
    /// <summary>
    /// Sets each shared property of the target to the source's value.
    /// </summary>
    public static void CopyTo(this IDataDefinition source, IDataDefinition target)
    {
        foreach (var property in SharedProperties(source, target))
        {
            property.SetValue(target, property.GetValue(source));
        }
    }

    /// <summary>
    /// From now on a change of a shared property on either side is set on the other; disposing the
    /// result ends the binding.
    /// </summary>
    public static IDisposable ReactiveBindTwoWay(this IDataDefinition source, IDataDefinition target)
    {
        var properties = SharedProperties(source, target).ToDictionary(p => p.Name);
        var bindings = new CompositeDisposable();
        Follow(source, target, properties, bindings);
        Follow(target, source, properties, bindings);
        return bindings;
    }

    private static void Follow(IDataDefinition from, IDataDefinition to, System.Collections.Generic.Dictionary<string, PropertyInfo> properties, CompositeDisposable bindings)
    {
        if (from is not INotifyPropertyChanged notifier)
        {
            return;
        }

        PropertyChangedEventHandler handler = (_, e) =>
        {
            if (e.PropertyName != null && properties.TryGetValue(e.PropertyName, out var property))
            {
                var value = property.GetValue(from);
                if (!Equals(value, property.GetValue(to)))
                {
                    property.SetValue(to, value);
                }
            }
        };
        notifier.PropertyChanged += handler;
        bindings.Add(Disposable.Create(() => notifier.PropertyChanged -= handler));
    }

    private static PropertyInfo[] SharedProperties(IDataDefinition source, IDataDefinition target)
    {
        return source.GetType().GetInterfaces()
            .Intersect(target.GetType().GetInterfaces())
            .Where(i => typeof(IDataDefinition).IsAssignableFrom(i))
            .SelectMany(i => i.GetProperties())
            .Where(p => p.CanRead && p.CanWrite)
            .ToArray();
    }
}

using System;

namespace Application.TORRALIX.Common.Attributes;

/// <summary>
/// Names the method of the view model that a ReactiveCommand property executes; BaseViewModel
/// creates the command from it.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class HandlerAttribute : Attribute
{
    public HandlerAttribute(string methodName)
    {
        MethodName = methodName;
    }

    public string MethodName { get; }
}

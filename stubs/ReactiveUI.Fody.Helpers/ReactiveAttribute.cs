// Replacement for ReactiveUI.Fody's [Reactive] attribute, written from its callers.
using System;

namespace ReactiveUI.Fody.Helpers
{
    /// <summary>
    /// Marks an auto-property of a ReactiveObject whose setter raises PropertyChanged. The weaver
    /// in stubs/ReactiveUI.Fody rewrites the setter when the marked assembly is built.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}

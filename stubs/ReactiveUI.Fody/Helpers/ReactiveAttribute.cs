// Replacement for ReactiveUI.Fody's [Reactive] marker (the package is not served), written from its callers.
using System;

namespace ReactiveUI.Fody.Helpers
{
    /// <summary>
    /// Marks an auto-property whose setter raises the change notification. The weaving is done by
    /// PropertyChanged.Fody in the projects that use it: it makes each setter of a class that
    /// notifies call the class's RaisePropertyChanged(string), which hands the change to ReactiveUI.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}

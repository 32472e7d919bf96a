/*
 * A column in a switcher input list with change notification. Only ColumnIndex is settable, and
 * Column supplies ShortName and LongName as its computed names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Components.UI.Switcher.Interfaces.Constants;

namespace Components.UI.Switcher.Interfaces.Entities
{
    public interface IColumn : INotifyPropertyChanged
    {
        Int32 ColumnIndex { get; set; }

        string Id { get; }

        ColumnType Type { get; }

        string ShortName { get; }

        string LongName { get; }

        string SwitcherModuleId { get; }

        int? SwitcherInputNumber { get; }

        IDictionary<string, Object> Params { get; }
    }
}

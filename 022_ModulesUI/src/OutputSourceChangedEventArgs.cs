/*
 * Event data for an output source change that carries the affected configuration row.
 */
using System;

namespace Modules.UI
{
    public class OutputSourceChangedEventArgs : EventArgs
    {
        public OutputSourceChangedEventArgs(OutputConfig.OutputConfigRow row)
        {
            Row = row;
        }

        public OutputConfig.OutputConfigRow Row { get; private set; }
    }
}

/*
 * Holds one timecode snapshot for a DDR channel and a small record of a named client with a
 * failure count. The snapshot carries clip and playlist elapsed and remaining seconds, clip index
 * and count, and other clip parameters. Its Equals overload decides whether two snapshots differ.
 */
using System;
using FrameWork.Communication3.CLR;
using Microsoft.Win32;
using System.Collections.Concurrent;
using System.Windows.Controls;
using System.Windows;
using FrameWork.Win32Utilities;
using Framework.UI.Localization;

namespace Components.UI.DDR
{
    public class DdrTcUpdate
    {
        /// <summary>
        /// Sets the index, count and IsMandatory fields to the values C# would give anyway; every
        /// double stays 0 and DdrName stays null.
        /// </summary>
        public DdrTcUpdate()
        {
            ClipIndex = 0;
            NumClips = 0;
            DdrIndex = 0;
            IsMandatory = false;
        }

        /// <summary>
        /// Compares only the five time values, each within 1e-9 seconds, plus ClipIndex, NumClips
        /// and IsMandatory. Updates that differ only in other properties count as equal. Example:
        /// elapsed 10.0 against 10.0000000005 differs by 5e-10, so the two match. A null argument
        /// throws on the first property access.
        /// </summary>
        public bool Equals(DdrTcUpdate otherUpdate)
        {
            if ((Math.Abs(ClipSecondsElapsed - otherUpdate.ClipSecondsElapsed) > 0.000000001) ||
                (Math.Abs(ClipSecondsRemaining - otherUpdate.ClipSecondsRemaining) > 0.000000001) ||
                (Math.Abs(PlaylistSecondsElapsed - otherUpdate.PlaylistSecondsElapsed) > 0.000000001) ||
                (Math.Abs(PlaylistSecondsRemaining - otherUpdate.PlaylistSecondsRemaining) > 0.000000001) ||
                (Math.Abs(FileDurationInSeconds - otherUpdate.FileDurationInSeconds) > 0.000000001) ||
                (ClipIndex != otherUpdate.ClipIndex) ||
                (NumClips != otherUpdate.NumClips) ||
                (IsMandatory != otherUpdate.IsMandatory))
            {
                return false;
            }

            return true;
        }

        public string DdrName { get; set; }

        public int DdrIndex { get; set; }

        public double ClipSecondsElapsed { get; set; }

        public double ClipSecondsRemaining { get; set; }

        public double ClipEmbeddedTimecode { get; set; }

        public double ClipIn { get; set; }

        public double ClipOut { get; set; }

        public double FileDurationInSeconds { get; set; }

        public double ClipFrameRate { get; set; }

        public double PlaylistSecondsElapsed { get; set; }

        public double PlaylistSecondsRemaining { get; set; }

        public int ClipIndex { get; set; }

        public int NumClips { get; set; }

        public bool IsMandatory { get; set; }
        public int PresetIndex { get; set; }
        public double PlaySpeed { get; set; }
    }

    public class DdrTcClient
    {
        public string Name { get; set; }

        public int NumFailures { get; set; }

        public DdrTcClient(string name)
        {
            Name = name;
            NumFailures = 0;
        }
    }
}

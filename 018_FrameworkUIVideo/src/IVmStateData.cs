/*
 * Contract for state data that exposes its protocol buffer builder, signals changes and tracks
 * synchronization.
 */
using Google.ProtocolBuffers;
using System;

namespace Framework.UI.Video
{
    public interface IVmStateData
    {
        event EventHandler DataChanged;
        IBuilderLite GetBuilder();
        bool Sync();
        bool SyncNeeded();
        bool ChangedAndSync();
        bool RequiresRestoreDefaults();
    }
}

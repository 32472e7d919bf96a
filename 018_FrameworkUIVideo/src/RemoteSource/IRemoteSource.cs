/*
 * Describes a remote source by description, source category and an IP address stored as a UInt32.
 */
using SourceTypes = FrameWork.Data.RemoteSource.identify_sources.Types;
using System;


namespace Framework.UI.Video.RemoteSource
{
    public interface IRemoteSource
    {
        string Description { get; set; }

        SourceTypes.source_type.Types.source_category SourceType { get; set; }

        UInt32 IPAddress { get; set; }
    }
}

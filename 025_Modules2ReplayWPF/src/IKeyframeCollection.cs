/*
 * Contract for a collection of PtzKeyframe items: add, add-or-update, remove and clear members,
 * read them through a ReadOnlyCollection, check flags for content and load errors, and subscribe
 * to a change event.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;

namespace Modules2.Replay.WPF;

public interface IKeyframeCollection
{
    Guid KfSwapId { get; }
    bool HasKeyframes { get; }
    bool KeyframeLoadingError { get; }  // error loading keyframes
    Guid KeyframeCollectionID { get; }


    void ClearAllKeyFrames();

    void InvalidateKfIconState();
    void AddKeyframe(PtzKeyframe keyframe);
    void AddOrUpdateKeyframe(PtzKeyframe keyframe, bool manualInsert);
    void RemoveKeyframe(PtzKeyframe keyframe);
    ReadOnlyCollection<PtzKeyframe> GetKeyframes();

    event EventHandler KeyFrameChangedEvent;
}

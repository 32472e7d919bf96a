using Modules2.Replay.WPF;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Xunit;

namespace Program.Tests.Modules2ReplayWPF
{
    // The keyframe store shared by clips and playlist items: an item that takes over another's
    // keyframe list (same KeyframeCollectionID, as an undo snapshot brings back) takes over its
    // subscribers too.
    public class KeyframeCollectionTests
    {
        private sealed class Item : IKeyframeCollection
        {
            public Item(Guid id) { KeyframeCollectionID = id; }
            public Guid KfSwapId { get; } = Guid.NewGuid();
            public bool HasKeyframes => GetKeyframes().Count > 0;
            public bool KeyframeLoadingError => false;
            public Guid KeyframeCollectionID { get; }
            public void ClearAllKeyFrames() { }
            public void InvalidateKfIconState() { }
            public void AddKeyframe(PtzKeyframe keyframe) => KeyframeCollection.AddKeyframe(this, keyframe);
            public void AddOrUpdateKeyframe(PtzKeyframe keyframe, bool manualInsert) { }
            public void RemoveKeyframe(PtzKeyframe keyframe) { }
            public ReadOnlyCollection<PtzKeyframe> GetKeyframes() => KeyframeCollection.GetOrInstantiateKeyframes(this);
            public event EventHandler KeyFrameChangedEvent { add { } remove { } }
        }

        [Fact]
        public void EverySubscriberFollowsTheListToItsNewItem()
        {
            Guid id = Guid.NewGuid();
            var first = new Item(id);
            var restored = new Item(id);
            var notified = new List<object>();
            first.GetKeyframes();
            KeyframeCollection.SubscribeCollectionChanged((keyframes, sender) => notified.Add(sender), first, "output A");
            KeyframeCollection.SubscribeCollectionChanged((keyframes, sender) => notified.Add(sender), first, "output B");

            restored.GetKeyframes();
            // A keyframe's constructor reads the live output's timecode (WPF), so it is made bare.
            restored.AddKeyframe((PtzKeyframe)RuntimeHelpers.GetUninitializedObject(typeof(PtzKeyframe)));

            Assert.Equal(new object[] { restored, restored }, notified);
        }
    }
}

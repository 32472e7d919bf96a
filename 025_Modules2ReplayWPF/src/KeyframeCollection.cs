/*
 * Keeps, per keyframe owner, a live observable list of PTZ keyframes and a separate plain list
 * holding the saved state, both in one lazily created instance that is reached only through static
 * methods. Edits go to the live list, and its change events are passed on to callbacks registered
 * for that owner. DumpCache copies the live list into the saved list, and RetoreCache brings the
 * live list back to it. For clips, most operations touch only one camera angle's keyframes, taken
 * from the active output's playback HUD when not given. Owners are matched by reference first and
 * then by KeyframeCollectionID, so a new owner object with the same ID takes over the existing
 * lists and subscriptions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

using Components.UI.Controls;

namespace Modules2.Replay.WPF
{
    public sealed class KeyframeCollection
    {
        private static readonly Lazy<KeyframeCollection> lazy = new Lazy<KeyframeCollection>(() => new KeyframeCollection());
        private static KeyframeCollection Instance { get { return lazy.Value; } }

        /// <summary>
        /// Saved snapshot per owner; RetoreCache restores live lists from it, and RemoveKeyframe
        /// and AddOrUpdateKeyframe put keyframes here so they can be brought back.
        /// </summary>
        private ConcurrentDictionary<IKeyframeCollection, List<PtzKeyframe>> m_keyframeCache = new ConcurrentDictionary<IKeyframeCollection, List<PtzKeyframe>>();
        /// <summary>
        /// Live keyframes per owner; each list created here has Collection_CollectionChanged
        /// attached, which is how subscribers hear about edits.
        /// </summary>
        private ConcurrentDictionary<IKeyframeCollection, ObservableCollection<PtzKeyframe>> m_keyframeDict = new ConcurrentDictionary<IKeyframeCollection, ObservableCollection<PtzKeyframe>>();
        /// <summary>
        /// Each entry is (callback, owner, tRef); every access locks this list because it is a
        /// plain List shared by all callers.
        /// </summary>
        private List<Tuple<Action<ReadOnlyCollection<PtzKeyframe>, Object>, IKeyframeCollection, Object>> m_subscribers = new List<Tuple<Action<ReadOnlyCollection<PtzKeyframe>, Object>, IKeyframeCollection, Object>>();

        private KeyframeCollection()
        {
        }

        public static Boolean Error { get; set; }

        /// <summary>
        /// Looks up the live list by reference. On a miss, an entry whose key has the same
        /// KeyframeCollectionID is moved under obj, together with its saved list and subscriptions.
        /// Only when nothing matches is a fresh list created.
        /// </summary>
        private static ObservableCollection<PtzKeyframe> getOrInstantiateKeyframes(IKeyframeCollection obj)
        {
            if (obj == null) return null;
            ConcurrentDictionary<IKeyframeCollection, ObservableCollection<PtzKeyframe>> As = Instance.m_keyframeDict;
            if (As.ContainsKey(obj))
            {
                return As[obj];
            }
            else
            {
                // The filter leaves at most one ID, so grouping gives at most one group; this
                // yields the last matching entry, or a default pair with a null key when none
                // match.
                KeyValuePair<IKeyframeCollection, ObservableCollection<PtzKeyframe>> kv = As.Where(x => x.Key.KeyframeCollectionID == obj.KeyframeCollectionID).
                GroupBy(x => x.Key.KeyframeCollectionID).Select(g => g.Last()).SingleOrDefault();

                if (kv.Key.NotNullAndEmpty())
                {
                    // Adding under the new key before removing the old one keeps the collection
                    // reachable throughout.
                    As[obj] = kv.Value;
                    As.Remove(kv.Key);

                    //
                    // Update the other caches as well
                    //
                    KeyValuePair<IKeyframeCollection, List<PtzKeyframe>> ckv =
                        Instance.m_keyframeCache.Where(x => x.Key.KeyframeCollectionID == obj.KeyframeCollectionID).LastOrDefault();

                    // ckv.Key is null when no saved list has that ID; the cache is then left
                    // alone, and a later call creates an empty one.
                    if (ckv.Key != null)
                    {
                        List<PtzKeyframe> oldCache;
                        Instance.m_keyframeCache.TryRemove(ckv.Key, out oldCache);
                        Instance.m_keyframeCache[obj] = ckv.Value;
                    }

                    // Update the subscribers

                    lock (Instance.m_subscribers)
                    {
                        List<Tuple<Action<ReadOnlyCollection<PtzKeyframe>, Object>, IKeyframeCollection, Object>> subscribers = Instance.m_subscribers;
                        for (Int32 i = 0; i < subscribers.Count; i++)
                        {
                            Tuple<Action<ReadOnlyCollection<PtzKeyframe>, Object>, IKeyframeCollection, Object> s = subscribers[i];
                            // Subscribers are matched by ID here but by Equals in
                            // Collection_CollectionChanged, so Item2 must be replaced with obj or
                            // those callbacks would stop firing.
                            if (s.Item2.KeyframeCollectionID == obj.KeyframeCollectionID)
                            {
                                subscribers[i] = new Tuple<Action<ReadOnlyCollection<PtzKeyframe>, Object>, IKeyframeCollection, Object>(s.Item1, obj, s.Item3);
                            }
                        }
                    }
                    //
                    // -- Done updating
                    //

                    return As[obj];
                }

                ObservableCollection<PtzKeyframe> kfs = new ObservableCollection<PtzKeyframe>();
                kfs.CollectionChanged += Collection_CollectionChanged;
                // If another caller added obj in the meantime, GetOrAdd returns the list that was
                // stored first.
                return As.GetOrAdd(obj, kfs);
            }
        }


        private static List<PtzKeyframe> getOrInstantiateKeyframeCache(IKeyframeCollection obj)
        {
            if (obj == null) return null;
            ConcurrentDictionary<IKeyframeCollection, List<PtzKeyframe>> As = Instance.m_keyframeCache;
            if (As.ContainsKey(obj))
            {
                return As[obj];
            }
            // The saved list gets no event handler, so changes to it notify nobody.
            return As.GetOrAdd(obj, new List<PtzKeyframe>());
        }

        /// <summary>
        /// Reverse lookup from a live list to its owner key by scanning the values; a collection
        /// not held here gives null.
        /// </summary>
        private static Object GetCrossReference(ObservableCollection<PtzKeyframe> collection)
        {
            if (Instance.m_keyframeDict.Values.Contains(collection))
            {
                return Instance.m_keyframeDict.Single(x => x.Value.Equals(collection)).Key;
            }

            return null;
        }

        /// <summary>
        /// Runs on every add and remove in a live list, so a bulk removal such as ClearKeyframes
        /// calls each matching subscriber once per removed keyframe, each time with a fresh
        /// read-only view and the owner.
        /// </summary>
        private static void Collection_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            ObservableCollection<PtzKeyframe> collection = sender as ObservableCollection<PtzKeyframe>;

            Object pli = GetCrossReference(collection);
            if (pli != null)
            {
                lock (Instance.m_subscribers)
                {
                    // ToList copies the matches before any callback runs, and the lock stays held
                    // while the callbacks execute.
                    Instance.m_subscribers.Where(x => x.Item2.Equals(pli)).ToList().
                        ForEach(x => x.Item1(new ReadOnlyCollection<PtzKeyframe>(collection), pli));
                }
            }
        }

        /// <summary>
        /// Drops live lists whose owner's KfSwapId is not found among the items of any clip or
        /// playlist in the main model; saved lists are left untouched.
        /// </summary>
        private static void CleanStaleKeyframeCollections()
        {
            List<Guid> kfks = new List<Guid>();
            MainModel mm = ((MainWindow)System.Windows.Application.Current.MainWindow).GetMainModel;
            // Clips and Playlists are each walked two levels deep, collecting the KfSwapId of
            // every inner item.
            mm.Clips.ForEach(x => x.ForEach(y => kfks.Add(y.KfSwapId)));
            mm.Playlists.ForEach(x => x.ForEach(y => kfks.Add(y.KfSwapId)));

            Instance.m_keyframeDict.Keys.Where(x => !kfks.Contains(x.KfSwapId)).ToList().
                ForEach(x =>
                {
                    ObservableCollection<PtzKeyframe> o;
                    Instance.m_keyframeDict.TryRemove(x, out o);
                });
        }

        /// <summary>
        /// Looks up by KfSwapId rather than by owner; if several owners share the id, the entry
        /// enumerated last wins. An unknown id returns an empty collection and skips cleanup.
        /// </summary>
        public static ReadOnlyCollection<PtzKeyframe> GetKeyframes(Guid id)
        {
            if(!Instance.m_keyframeDict.Any(x => x.Key.KfSwapId.Equals(id)))
            {
                return new ReadOnlyCollection<PtzKeyframe>(new List<PtzKeyframe>());
            }
            // The view is built before cleanup, so it still wraps the list even if cleanup removes
            // that list's entry.
            ReadOnlyCollection<PtzKeyframe> collection =
                    new ReadOnlyCollection<PtzKeyframe>(
                    Instance.m_keyframeDict.Last(x => x.Key.KfSwapId.Equals(id)).Value);

            CleanStaleKeyframeCollections();

            return collection;
        }


        public static ReadOnlyCollection<PtzKeyframe> GetOrInstantiateKeyframes(IKeyframeCollection obj)
        {
            if (obj == null) return null;
            // The read-only wrapper sits over the live list, so later edits show through it while
            // the caller cannot edit.
            return new ReadOnlyCollection<PtzKeyframe>(getOrInstantiateKeyframes(obj));
        }

        /// <summary>
        /// No duplicate check: subscribing the same callback twice makes it run twice per change.
        /// </summary>
        public static void SubscribeCollectionChanged(Action<ReadOnlyCollection<PtzKeyframe>, Object> action, IKeyframeCollection obj, Object tRef)
        {
            lock (Instance.m_subscribers)
            {
                Instance.m_subscribers.Add(new Tuple<Action<ReadOnlyCollection<PtzKeyframe>, Object>, IKeyframeCollection, Object>(action, obj, tRef));
            }
        }

        public static void UnsubscribeCollectionChanged(IKeyframeCollection obj, Object tRef)
        {
            lock (Instance.m_subscribers)
            {
                Instance.m_subscribers.RemoveRange(obj, tRef);
            }
        }

        /// <summary>
        /// For a Clip, removes only one angle's keyframes (-2 means the HUD's current playback
        /// angle) from both the live and saved lists. Any other owner loses all keyframes in both.
        /// Because the saved list is emptied too, RetoreCache cannot bring them back.
        /// </summary>
        public static void ClearKeyframes(IKeyframeCollection obj, Int32 angle = -2)
        {
            if (obj is Clip)
            {
                MainModel mm = ((MainWindow)System.Windows.Application.Current.MainWindow).GetMainModel;
                if (angle == -2) angle = mm.OutputModels[mm.ActiveOutput].HUD.PlaybackCameraAngle;

                ObservableCollection<PtzKeyframe> collection = getOrInstantiateKeyframes(obj);
                // Matches are copied first, so removing from the collection does not disturb the
                // enumeration.
                collection.Where(x => x.Angle == angle).ToList().
                    ForEach(x => collection.Remove(x));

                List<PtzKeyframe> cache = getOrInstantiateKeyframeCache(obj);
                cache.Where(x => x.Angle == angle).ToList().
                    ForEach(x => cache.Remove(x));
            }
            else
            {
                getOrInstantiateKeyframes(obj).Clear();
                getOrInstantiateKeyframeCache(obj).Clear();
            }
            obj.InvalidateKfIconState();
        }

        public static void AddOrUpdateKeyframe(IKeyframeCollection obj, PtzKeyframe pkf, Boolean manualInsert)
        {
            List<PtzKeyframe> cacheActual = getOrInstantiateKeyframeCache(obj);
            ObservableCollection<PtzKeyframe> keyframesActual = getOrInstantiateKeyframes(obj);
            // Copies are taken so the angle filter below leaves the real lists intact; only the
            // Actual references are edited.
            List<PtzKeyframe> cache = getOrInstantiateKeyframeCache(obj).ToList();
            List<PtzKeyframe> keyframes = getOrInstantiateKeyframes(obj).ToList();

            MainModel mm = ((MainWindow)System.Windows.Application.Current.MainWindow).GetMainModel;
            if (obj is Clip)
            {
                Int32 angle = mm.OutputModels[mm.ActiveOutput].HUD.PlaybackCameraAngle;
                cache = cache.Where(x => x.Angle == angle).ToList();
                keyframes = keyframes.Where(x => x.Angle == angle).ToList();
            }

            // Example during playback: the live list has 10, 20 and 30 for this angle and pkf is
            // at 15, so postKfs is 20 and 30. The saved entries for this angle give way to 20 and
            // 30, and both leave the live list, which then holds 10 and 15.
            if (!manualInsert && mm.OutputModels[mm.ActiveOutput].HUD.PlaybackState == HeadsUpDisplayModel.PBStateEnum.ePlay)
            {
                List<PtzKeyframe> postKfs = keyframes.Where(x => x.Timecode >= pkf.Timecode).ToList();

                if (postKfs.Any())
                {
                    cache.ForEach(x => cacheActual.Remove(x));
                    cacheActual.AddRange(postKfs);
                    postKfs.ForEach(x => keyframesActual.Remove(x));
                }
            }
            else if (manualInsert)
            {
                cache.ForEach(x => cacheActual.Remove(x));
                cacheActual.AddRange(keyframes);
            }

            // Removing the equal entry first keeps a single copy of pkf, which is then placed at
            // the end.
            if (keyframesActual.Any(x => x.Equals(pkf))) keyframesActual.Remove(keyframesActual.Single(x => x.Equals(pkf)));
            keyframesActual.Add(pkf);

            obj.InvalidateKfIconState();

            ((MainWindow)System.Windows.Application.Current.MainWindow).SetSaveKeyframeBtnState(true);
        }

        /// <summary>
        /// Reverts the live list to the saved list, for a Clip only for one angle (-2 meaning the
        /// HUD's playback angle).
        /// </summary>
        public static void RetoreCache(IKeyframeCollection obj, Int32 angle = -2)
        {
            if (obj == null) return;

            List<PtzKeyframe> cache = getOrInstantiateKeyframeCache(obj);
            ObservableCollection<PtzKeyframe> keyframesActual = getOrInstantiateKeyframes(obj);
            List<PtzKeyframe> keyframes = getOrInstantiateKeyframes(obj).ToList();

            if (obj is Clip)
            {
                MainModel mm = ((MainWindow)System.Windows.Application.Current.MainWindow).GetMainModel;
                if (angle == -2) angle = mm.OutputModels[mm.ActiveOutput].HUD.PlaybackCameraAngle;
                cache = cache.Where(x => x.Angle == angle).ToList();
                keyframes = keyframes.Where(x => x.Angle == angle).ToList();
            }

            // Compares the filtered saved list with the whole live list, in order; when they are
            // equal there is nothing to revert.
            if (cache.SequenceEqual(keyframesActual))
            {
                obj.InvalidateKfIconState();
                return;
            }

            // With an empty saved list, only this angle's live keyframes are removed, so other
            // angles stay.
            if (!cache.Any())
            {
                keyframes.ForEach(x => keyframesActual.Remove(x));
                ((MainWindow)System.Windows.Application.Current.MainWindow).SetSaveKeyframeBtnState(false);

                obj.InvalidateKfIconState();
                return;
            }

            // Live keyframes not in the saved list are removed, then missing saved ones are
            // appended. Example: saved A,B and live B,C give B,A, so order can differ from the
            // saved list.
            keyframes.Where(x => !cache.Contains(x)).ToList().
                ForEach(x => keyframesActual.Remove(x));


            cache.ForEach(x =>
            {
                if (!keyframesActual.Contains(x)) keyframesActual.Add(x);
            });

            obj.InvalidateKfIconState();

            ((MainWindow)System.Windows.Application.Current.MainWindow).SetSaveKeyframeBtnState(false);
        }

        /// <summary>
        /// Commits live to saved: the saved list is replaced by all live keyframes of every angle,
        /// and the save button is disabled.
        /// </summary>
        public static void DumpCache(IKeyframeCollection obj)
        {
            List<PtzKeyframe> cache = getOrInstantiateKeyframeCache(obj);
            cache.Clear();
            ObservableCollection<PtzKeyframe> keyframesActual = getOrInstantiateKeyframes(obj);
            cache.AddRange(keyframesActual);

            // Clearing Temp makes RemoveKeyframe treat these as saved keyframes later.
            keyframesActual.ForEach(x => x.Temp = false);

            obj.InvalidateKfIconState();
            ((MainWindow)System.Windows.Application.Current.MainWindow).SetSaveKeyframeBtnState(false);
        }

        /// <summary>
        /// The keyframe is marked non-temp and added to both lists, so it counts as saved; the live
        /// add notifies subscribers, and the save button is left as it is.
        /// </summary>
        public static void AddKeyframe(IKeyframeCollection obj, PtzKeyframe pkf)
        {
            pkf.Temp = false;

            List<PtzKeyframe> cache = getOrInstantiateKeyframeCache(obj);
            if (!cache.Contains(pkf)) cache.Add(pkf);

            ObservableCollection<PtzKeyframe> keyframes = getOrInstantiateKeyframes(obj);
            keyframes.Add(pkf);

            obj.InvalidateKfIconState();
        }

        /// <summary>
        /// Removes pkf from the live list. A non-temp keyframe is first stored in the saved list if
        /// missing, so RetoreCache can restore it. A temp keyframe is not stored, and the save
        /// button is disabled only when the saved list again equals the live list in order.
        /// </summary>
        public static void RemoveKeyframe(IKeyframeCollection obj, PtzKeyframe pkf)
        {
            List<PtzKeyframe> cache = getOrInstantiateKeyframeCache(obj);
            if (!cache.Contains(pkf) && !pkf.Temp) cache.Add(pkf);

            ObservableCollection<PtzKeyframe> keyframes = getOrInstantiateKeyframes(obj);
            keyframes.Remove(pkf);

            obj.InvalidateKfIconState();

            if (!pkf.Temp)
            {
                ((MainWindow)System.Windows.Application.Current.MainWindow).SetSaveKeyframeBtnState(true);
            }
            else
            {
                if (cache.SequenceEqual(keyframes))
                {
                    ((MainWindow)System.Windows.Application.Current.MainWindow).SetSaveKeyframeBtnState(false);
                }
            }
        }
    }
}

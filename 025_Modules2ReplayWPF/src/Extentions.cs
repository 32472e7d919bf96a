/*
 * Removes each callback tuple whose collection and reference both match the given pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Modules2.Replay.WPF
{
    public static class Extentions
    {
        public static void RemoveRange(this List<Tuple<Action<System.Collections.ObjectModel.ReadOnlyCollection<PtzKeyframe>, object>, IKeyframeCollection, object>> pairs, IKeyframeCollection obj,object tRef)
        {
			// ToArray snapshots the matches so removing from the list doesn't break the
			// enumeration.
			foreach (var e in pairs.Where(x => x.Item2.Equals(obj) && x.Item3.Equals(tRef)).ToArray())
			{
				pairs.Remove(e);
			}
        }
    }
}

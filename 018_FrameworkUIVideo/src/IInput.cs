/*
 * Declares the settings a video input view model exposes: procamp, matte, cropping, frame sync
 * with a type-to-name dictionary, alpha source and premultiplication, image transform, freeze,
 * hotspots, tally-event macros keyed by trigger, object tracking, AI and the shortcut prefix.
 */
using FrameWork.Data.Switcher;
using System.Collections.Generic;

namespace Framework.UI.Video
{
    public interface IInput
    {
        Procamp Procamp { get; set; }
        Matte Matte { get; set; }
        Cropping Crop { get; set; }

        bool FrameSync { get; set; }
        input_settings.Types.physical_input_type.Types.frame_sync_type_enum FrameSyncType { get; set; }
        Dictionary<input_settings.Types.physical_input_type.Types.frame_sync_type_enum, string>
            FrameSyncTypes { get; }

        int ActAsAlphaFor { get; set; }
        bool PremultipliedAlpha { get; set; }

        ImageTransform Transform { get; set; }

        bool Frozen { get; set; }

        /// <summary>
        /// Returns a bool, so callers can tell whether a hotspot was added.
        /// </summary>
        bool AddHotSpot();
        ThreadSafeObservableCollection<HotSpot> HotSpots { get; set; }

        Dictionary<InputTallyMacros.InputTallyMacrosTriggers, InputTallyMacros> InputTallyMacrosS { get; set; }

        ObjectTracking ObjectTracking { get; set; }

        bool AreAnyTallyEventsEnabled { get; set; }

        bool HotspotsEnabled { get; set; }
        bool IsAtLeastOneHotspotEnabled { get; set; }
        bool HotspotsEnabledGlobally { get; set; }

        bool AiEnabled { get; set; }

        string ShortcutsPrefix { get; set; }
        bool SupportsAutoColor { get; }
    }
}

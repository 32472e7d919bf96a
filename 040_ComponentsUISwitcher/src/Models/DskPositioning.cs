/*
 * Adapts positioning for a DskModel view: indicator updates go to its PositionIndicator, and
 * feature support comes from a setting and the model's IsME flag.
 */
using System;

namespace Components.UI.Switcher.Models
{
    internal class DskPositioning : PositioningHandler
    {
        public DskPositioning(DskModel model) : base(model)
        {
        }

        protected override void UpdateIndicator(bool on)
        {
            (View as DskModel).PositionIndicator = on;
        }

        /// <summary>
        /// True unless the setting is exactly "false"; any other value, including null, yields
        /// true.
        /// </summary>
        public override bool SupportsZIndex => !string.Equals(FrameWork.Versions.CLR.Access.Setting("/features/supports_z_index"), "false");

        public override bool SupportsAugmentedReality => View is DskModel skm && skm.IsME;
    }
}

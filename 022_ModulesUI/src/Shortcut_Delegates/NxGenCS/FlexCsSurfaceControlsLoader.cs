/*
 * Starts a surface loader with empty control lists so lookups work before InitConfig runs.
 */
using System.Collections.Generic;

using Components.UI.Controls;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public class FlexCsSurfaceControlsLoader : AbstractSurfaceControlsLoader
    {
        public FlexCsSurfaceControlsLoader()
        {
            ListOfRotaries = new();
            ListOfButtons = new();
            ListOfAnalogs = new();
        }

        /// <summary>
        /// Every lock mode yields two empty lists, so no button is ever reported as lockable or
        /// left active.
        /// </summary>
        public override List<ButtonCS> GetLOCKableButtons(ISurfaceControlsLoader.LockSurface lockSrf,
                        out List<ButtonCS> NonLOCKableBtns)
        {
            NonLOCKableBtns = new List<ButtonCS>();
            return new List<ButtonCS>();
        }
    }
}

/*
 * Starts a surface loader with empty control lists and sorts its buttons for surface locks.
 * GetLOCKableButtons walks ListOfButtons once and puts each button in exactly one of two lists, by
 * lock mode. In LockSurfExceptNav the shift and multipurpose1 buttons stay active. In LockAll,
 * buttons with IsGetOutOfLockAllModeBtn set stay active, and any other mode locks every button.
 */
using Components.UI.Controls;

using System.Collections.Generic;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public class FlexDualSurfaceControlsLoader : AbstractSurfaceControlsLoader
    {
        public FlexDualSurfaceControlsLoader()
        {
            ListOfRotaries = new List<Rotary>();
            ListOfButtons = new List<ButtonCS>();
            ListOfAnalogs = new List<Analog>();
        }

        public override List<ButtonCS> GetLOCKableButtons(ISurfaceControlsLoader.LockSurface lockSrf,
                        out List<ButtonCS> NonLOCKableBtns)
        {
            var LOCKableBtns = new List<ButtonCS>();
            NonLOCKableBtns = new List<ButtonCS>();
            foreach (var item in ListOfButtons)
            {
                if (lockSrf == ISurfaceControlsLoader.LockSurface.LockSurfExceptNav)
                {
                    if (item.Name.FastEquals("shift") || item.Name.FastEquals("multipurpose1"))
                    {
                        NonLOCKableBtns.Add(item);
                        if (item.Name.FastEquals("multipurpose1"))
                        {
                            // The flag is written on every call in this mode: multipurpose1 is
                            // marked and shift is cleared; the other modes leave it as it was.
                            item.IsGetOutOfLockBtnModeBtn = true;
                        }
                        else
                        {
                            item.IsGetOutOfLockBtnModeBtn = false;
                        }
                    }
                    else
                    {
                        LOCKableBtns.Add(item);
                    }
                }
                else if (lockSrf == ISurfaceControlsLoader.LockSurface.LockAll)
                {
                    // This flag is only read here; this file never sets it.
                    if (item.IsGetOutOfLockAllModeBtn)
                    {
                        NonLOCKableBtns.Add(item);
                    }
                    else
                    {
                        LOCKableBtns.Add(item);
                    }
                }
                else
                {
                    LOCKableBtns.Add(item);
                }
            }

            return LOCKableBtns;
        }
    }
}

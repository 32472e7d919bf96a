using System;

namespace XD300_Launcher
{
    /// <summary>
    /// A decoder ring's jewels when one is selected, left or run: the selected one, the one the
    /// ring turns to and the one just left (-1 for none).
    /// </summary>
    public class JewelEventArgs : EventArgs
    {
        public JewelEventArgs(int selectedJewel, int targetJewel, int unselectedJewel)
        {
            SelectedJewel = selectedJewel;
            TargetJewel = targetJewel;
            UnselectedJewel = unselectedJewel;
        }

        public int SelectedJewel { get; private set; }

        public int TargetJewel { get; private set; }

        public int UnselectedJewel { get; private set; }
    }

    /// <summary>The jewels of the start ring, by their place on it.</summary>
    public static class Jewel
    {
        public const int New = 0;
    }
}

/*
 * Names the primary and secondary screen with fixed values 0 and 1.
 */
using Framework.UI.Admin;
using System.Windows;

namespace PrisaDex.XDControlPanel {
    public enum ScreenTarget {
        Primary = 0,
        Secondary = 1,
    }
}
